// Stand-in for UnityEngine (engine core): MonoBehaviour with its messages and coroutines, and ScriptableObject.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal bool awoken;
		internal bool started;
		internal readonly List<Coroutine> coroutines = new List<Coroutine>();

		static readonly Dictionary<Type, Dictionary<string, MethodInfo>> messageCache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		public bool useGUILayout { get; set; }

		internal static MethodInfo FindMessage(Type type, string message)
		{
			Dictionary<string, MethodInfo> methods;
			lock (messageCache)
			{
				if (!messageCache.TryGetValue(type, out methods))
					messageCache[type] = methods = new Dictionary<string, MethodInfo>();
				if (!methods.TryGetValue(message, out MethodInfo found))
				{
					for (Type t = type; t != null && t != typeof(MonoBehaviour) && found == null; t = t.BaseType)
						found = t.GetMethod(message, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly);
					methods[message] = found;
				}
				return methods[message];
			}
		}

		internal bool HasMessage(string message)
		{
			return FindMessage(GetType(), message) != null;
		}

		// Calls a Unity message by name, if the behaviour has it; an IEnumerator result runs as a coroutine.
		internal void SendMessageTo(string message, params object[] args)
		{
			MethodInfo method = FindMessage(GetType(), message);
			if (method == null)
				return;
			try
			{
				object result = method.Invoke(this, method.GetParameters().Length == 0 ? null : args);
				if (result is IEnumerator routine)
					StartCoroutine(routine);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
			}
		}

		internal override void SetEnabledState(bool on)
		{
			if (on)
				SendMessageTo("OnEnable");
			else
				SendMessageTo("OnDisable");
		}

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			Coroutine coroutine = new Coroutine(this, routine);
			coroutines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		public Coroutine StartCoroutine(string methodName)
		{
			// A name with no such method throws here, where Unity logs an error instead.
			MethodInfo method = FindMessage(GetType(), methodName);
			return StartCoroutine((IEnumerator)method.Invoke(this, null));
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null)
				routine.Stop();
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine coroutine in coroutines.ToArray())
				coroutine.Stop();
		}

		/// <summary>
		/// Runs as a coroutine in this stub, so StopAllCoroutines cancels it too; in Unity, only
		/// CancelInvoke does.
		/// </summary>
		public void Invoke(string methodName, float time)
		{
			StartCoroutine(InvokeLater(methodName, time));
		}

		IEnumerator InvokeLater(string methodName, float time)
		{
			yield return new WaitForSeconds(time);
			SendMessageTo(methodName);
		}

		public static void print(object message)
		{
			Debug.Log(message);
		}
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			ScriptableObject instance = (ScriptableObject)Activator.CreateInstance(type, true);
			instance.name = "";
			MethodInfo awake = MonoBehaviour.FindMessage(type, "Awake");
			if (awake != null)
				awake.Invoke(instance, null);
			MethodInfo onEnable = MonoBehaviour.FindMessage(type, "OnEnable");
			if (onEnable != null)
				onEnable.Invoke(instance, null);
			return instance;
		}
	}
}
