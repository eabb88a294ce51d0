// Stand-in for TouchScript (8.x gestures): tap, pan and scale gestures fed from the engine's pointer.
// A press goes to the gestures of the nearest collider under the pointer and of its parents; when it hits nothing,
// to the gestures of objects without colliders (full-screen). Press and release is a tap, press and move a pan.
using System;
using System.Collections.Generic;
using System.Linq;
using TouchScript.Gestures;
using UnityEngine;

namespace TouchScript
{
	public class DebuggableMonoBehaviour : MonoBehaviour
	{
	}

	// Hands the pointer's presses, moves and releases of each button to the gestures that own them.
	static class Pointer
	{
		static readonly Dictionary<int, List<Gesture>> owners = new Dictionary<int, List<Gesture>>();
		static Vector2 lastPosition;

		internal static void Update()
		{
			Vector2 position = Input.mousePosition;
			for (int button = 0; button < 2; button++)
			{
				if (Input.GetMouseButtonDown(button))
				{
					owners[button] = GesturesAt(position).Where(g => g.Button == button).ToList();
					foreach (Gesture g in owners[button])
						g.Pressed(position);
				}
				else if (owners.TryGetValue(button, out List<Gesture> gestures))
				{
					List<Gesture> live = gestures.Where(g => g.isActiveAndEnabled).ToList();
					if (position != lastPosition)
						foreach (Gesture g in live)
							g.Moved(lastPosition, position);
					if (!Input.GetMouseButton(button))
					{
						owners.Remove(button);
						foreach (Gesture g in live)
							g.Released(position);
						TapGesture.Recognize(live.OfType<TapGesture>().ToList());
					}
				}
			}
			lastPosition = position;
		}

		static IEnumerable<Gesture> GesturesAt(Vector2 position)
		{
			Camera camera = Camera.main;
			RaycastHit hit;
			if (camera != null && Physics.Raycast(camera.ScreenPointToRay(position), out hit))
				return hit.transform.GetComponentsInParent<Gesture>(false).Where(g => g.isActiveAndEnabled);
			return GameObject.roots.ToArray().SelectMany(r => r.GetComponentsInChildren<Gesture>())
				.Where(g => g.isActiveAndEnabled && g.GetComponentInChildren<Collider>(true) == null);
		}
	}
}

namespace TouchScript.Gestures
{
	public abstract class Gesture : DebuggableMonoBehaviour
	{
		[SerializeField] List<Gesture> friendlyGestures = new List<Gesture>();

		static Gesture()
		{
			PlayerLoop.pointerInput += Pointer.Update;
		}

		// The mouse button the gesture reacts to: 0 left, 1 right.
		[field: SerializeField] public int Button { get; set; }

		public Vector2 ScreenPosition { get; protected set; }

		public Vector2 PreviousScreenPosition { get; protected set; }

		public Vector2 NormalizedScreenPosition { get { return Normalized(ScreenPosition); } }

		public Vector2 PreviousNormalizedScreenPosition { get { return Normalized(PreviousScreenPosition); } }

		// Friendly gestures may be recognised with this one on the same press.
		public void AddFriendlyGesture(Gesture gesture)
		{
			if (gesture == null || gesture == this || friendlyGestures.Contains(gesture))
				return;
			friendlyGestures.Add(gesture);
			gesture.AddFriendlyGesture(this);
		}

		internal bool IsFriendly(Gesture gesture)
		{
			return friendlyGestures.Contains(gesture);
		}

		internal virtual void Pressed(Vector2 position)
		{
			PreviousScreenPosition = ScreenPosition = position;
		}

		internal virtual void Moved(Vector2 previous, Vector2 position)
		{
		}

		internal virtual void Released(Vector2 position)
		{
		}

		// As TouchScript, a handler's exception is logged and the others still run.
		protected void Raise(EventHandler<EventArgs> handler)
		{
			if (handler == null)
				return;
			foreach (EventHandler<EventArgs> h in handler.GetInvocationList())
				try
				{
					h(this, EventArgs.Empty);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
		}

		static Vector2 Normalized(Vector2 position)
		{
			return new Vector2(position.x / Screen.width, position.y / Screen.height);
		}
	}

	// A press and release without moving; NumberOfTapsRequired taps within TimeLimit seconds make one.
	public class TapGesture : Gesture
	{
		int taps;
		float firstPressTime;
		bool moved;

		public event EventHandler<EventArgs> Tapped;

		[field: SerializeField] public int NumberOfTapsRequired { get; set; } = 1;

		[field: SerializeField] public float TimeLimit { get; set; } = float.PositiveInfinity;

		[field: SerializeField] public float DistanceLimit { get; set; } = float.PositiveInfinity;

		internal override void Pressed(Vector2 position)
		{
			base.Pressed(position);
			moved = false;
			if (taps > 0 && Time.unscaledTime - firstPressTime > TimeLimit)
				taps = 0;
			if (taps == 0)
				firstPressTime = Time.unscaledTime;
		}

		internal override void Moved(Vector2 previous, Vector2 position)
		{
			moved = true;
		}

		internal override void Released(Vector2 position)
		{
			if (moved || Time.unscaledTime - firstPressTime > TimeLimit)
				taps = 0;
			else
				taps++;
		}

		// The taps of one release that reach their count are recognised; those that still wait for taps
		// fail unless they are friendly with a recognised one, as in TouchScript.
		internal static void Recognize(List<TapGesture> gestures)
		{
			List<TapGesture> recognized = gestures.Where(g => g.taps >= g.NumberOfTapsRequired).ToList();
			foreach (TapGesture r in recognized)
				foreach (TapGesture other in gestures)
					if (!recognized.Contains(other) && !r.IsFriendly(other))
						other.taps = 0;
			foreach (TapGesture r in recognized)
			{
				r.taps = 0;
				r.Raise(r.Tapped);
			}
		}
	}

	// Screen points are projected onto the plane through the object that faces the camera.
	public abstract class Transform2DGestureBase : Gesture
	{
		public Vector3 WorldTransformCenter { get { return Project(ScreenPosition); } }

		public Vector3 WorldDeltaPosition { get { return Project(ScreenPosition) - Project(PreviousScreenPosition); } }

		Vector3 Project(Vector2 screenPosition)
		{
			Camera camera = Camera.main;
			if (camera == null)
				return Vector3.zero;
			Ray ray = camera.ScreenPointToRay(screenPosition);
			Plane plane = new Plane(camera.transform.forward, transform.position);
			float enter;
			plane.Raycast(ray, out enter);
			return ray.GetPoint(enter);
		}
	}
}

namespace TouchScript.Gestures.Simple
{
	// Starts at the first move of a press (PanStarted, then Panned), Panned at each further move, PanCompleted at the release.
	public class SimplePanGesture : Transform2DGestureBase
	{
		bool panning;

		public event EventHandler<EventArgs> PanStarted;
		public event EventHandler<EventArgs> Panned;
		public event EventHandler<EventArgs> PanCompleted;

		internal override void Pressed(Vector2 position)
		{
			base.Pressed(position);
			panning = false;
		}

		internal override void Moved(Vector2 previous, Vector2 position)
		{
			PreviousScreenPosition = previous;
			ScreenPosition = position;
			if (!panning)
			{
				panning = true;
				Raise(PanStarted);
			}
			Raise(Panned);
		}

		internal override void Released(Vector2 position)
		{
			if (!panning)
				return;
			panning = false;
			Raise(PanCompleted);
		}
	}

	// Scaling takes two pointers; the engine has one, so a scale is never recognised.
	public class SimpleScaleGesture : Transform2DGestureBase
	{
		public event EventHandler<EventArgs> Scaled;
		public event EventHandler<EventArgs> ScaleCompleted;

		public float LocalDeltaScale { get { return 1f; } }
	}
}
