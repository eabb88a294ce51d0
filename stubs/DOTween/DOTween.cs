// Stand-in for DOTween (DG.Tweening): tweens of a value over engine time with their ease, advanced each frame by a "[DOTween]" object as the asset does.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
	public delegate T DOGetter<out T>();

	public delegate void DOSetter<in T>(T pNewValue);

	/// <summary>
	/// Only eleven of DOTween's Ease values exist here; DOTween also has the quart, quint, expo,
	/// circ, elastic, back, bounce and flash eases.
	/// </summary>
	public enum Ease
	{
		Unset, Linear, InSine, OutSine, InOutSine, InQuad, OutQuad, InOutQuad, InCubic, OutCubic, InOutCubic
	}

	public abstract class Tween
	{
		internal float duration, elapsed;
		internal Ease ease = Ease.OutQuad;
		internal bool isRelative, isFrom, started;

		internal abstract void Startup();

		internal abstract void Apply(float t);

		// Moves the tween on by dt; true once it has reached its end.
		internal bool Advance(float dt)
		{
			if (!started)
			{
				started = true;
				Startup();
			}
			elapsed = Mathf.Min(elapsed + dt, duration);
			Apply(Evaluate(ease, duration > 0f ? elapsed / duration : 1f));
			return elapsed >= duration;
		}

		static float Evaluate(Ease ease, float t)
		{
			switch (ease)
			{
				case Ease.Linear: return t;
				case Ease.InSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
				case Ease.OutSine: return Mathf.Sin(t * Mathf.PI / 2f);
				case Ease.InOutSine: return -(Mathf.Cos(Mathf.PI * t) - 1f) / 2f;
				case Ease.InQuad: return Power(t, 2, 0);
				case Ease.InOutQuad: return Power(t, 2, 1);
				case Ease.InCubic: return Power(t, 3, 0);
				case Ease.OutCubic: return Power(t, 3, 2);
				case Ease.InOutCubic: return Power(t, 3, 1);
				default: return Power(t, 2, 2);
			}
		}

		// mode 0 eases in, 1 in and out, 2 out.
		static float Power(float t, int power, int mode)
		{
			if (mode == 0)
				return Mathf.Pow(t, power);
			if (mode == 2)
				return 1f - Mathf.Pow(1f - t, power);
			return t < 0.5f ? Mathf.Pow(2f * t, power) / 2f : 1f - Mathf.Pow(2f - 2f * t, power) / 2f;
		}
	}

	public abstract class Tweener : Tween
	{
		internal abstract void SetFrom(bool relative);
	}

	sealed class Tweener<T> : Tweener
	{
		readonly DOGetter<T> getter;
		readonly DOSetter<T> setter;
		readonly Func<T, T, T> add;
		readonly Func<T, T, float, T> lerp;
		T start, end;

		internal Tweener(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, T> add, Func<T, T, float, T> lerp)
		{
			this.getter = getter;
			this.setter = setter;
			this.add = add;
			this.lerp = lerp;
			end = endValue;
			this.duration = duration;
		}

		internal override void Startup()
		{
			if (isFrom)
				return;
			start = getter();
			if (isRelative)
				end = add(start, end);
		}

		// The target jumps to the given value at once and tweens back to where it was.
		internal override void SetFrom(bool relative)
		{
			isFrom = true;
			T current = getter();
			start = relative ? add(current, end) : end;
			end = current;
			setter(start);
		}

		internal override void Apply(float t)
		{
			setter(lerp(start, end, t));
		}
	}

	public static class DOTween
	{
		public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
		{
			return TweenRunner.Add(new Tweener<float>(getter, setter, endValue, duration, (a, b) => a + b, Mathf.LerpUnclamped));
		}

		/// <summary>
		/// This overload is internal here, unlike DOTween, where DOTween.To for Vector3 getters and
		/// setters is public.
		/// </summary>
		internal static Tweener To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
		{
			return TweenRunner.Add(new Tweener<Vector3>(getter, setter, endValue, duration, (a, b) => a + b, Vector3.LerpUnclamped));
		}
	}

	public static class ShortcutExtensions
	{
		/// <summary>
		/// snapping is ignored here; in DOTween, true rounds the moved position to whole numbers.
		/// </summary>
		public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
		{
			return DOTween.To(() => target.localPosition, v => target.localPosition = v, endValue, duration);
		}

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
		{
			return DOTween.To(() => target.localScale, v => target.localScale = v, endValue, duration);
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T From<T>(this T t) where T : Tweener
		{
			t.SetFrom(false);
			return t;
		}

		public static T From<T>(this T t, bool isRelative) where T : Tweener
		{
			t.SetFrom(isRelative);
			return t;
		}

		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			return t;
		}

		// The end value counts from the start value; no effect once started or on a From tween.
		public static T SetRelative<T>(this T t) where T : Tween
		{
			if (!t.started && !t.isFrom)
				t.isRelative = true;
			return t;
		}
	}

	public static class TweenExtensions
	{
		public static YieldInstruction WaitForCompletion(this Tween t)
		{
			return TweenRunner.Instance().StartCoroutine(TweenRunner.Instance().WaitFor(t));
		}
	}

	sealed class TweenRunner : MonoBehaviour
	{
		static TweenRunner instance;
		readonly List<Tween> tweens = new List<Tween>();

		internal static TweenRunner Instance()
		{
			if (!instance)
				instance = new GameObject("[DOTween]").AddComponent<TweenRunner>();
			return instance;
		}

		internal static T Add<T>(T tween) where T : Tween
		{
			Instance().tweens.Add(tween);
			return tween;
		}

		void Update()
		{
			foreach (Tween tween in tweens.ToArray())
				if (tween.Advance(Time.deltaTime))
					tweens.Remove(tween);
		}

		internal IEnumerator WaitFor(Tween t)
		{
			while (tweens.Contains(t))
				yield return null;
		}
	}
}
