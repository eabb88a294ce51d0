// Stand-in for UnityEngine (engine core): the player loop that Unity runs; the host calls Frame() once a frame.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class PlayerLoop
	{
		internal static readonly List<Object> pendingDestroy = new List<Object>();

		// Handlers of the pointer (gestures), run at the start of each frame before Update.
		internal static event System.Action pointerInput;

		// Runs one frame: Start, Update, coroutines, LateUpdate, then the destroys of the frame.
		public static void Frame()
		{
			// What the host did between frames (a click) belongs to the frame before.
			DestroyPending();
			Time.Advance();
			pointerInput?.Invoke();
			MonoBehaviour[] behaviours = ActiveBehaviours();
			foreach (MonoBehaviour b in behaviours)
				if (!b.started && b.isActiveAndEnabled)
				{
					b.started = true;
					b.SendMessageTo("Start");
				}
			Send(behaviours, "Update");
			foreach (MonoBehaviour b in ActiveBehaviours())
				foreach (Coroutine c in b.coroutines.ToArray())
					if (!c.done && b.gameObject.activeInHierarchy && c.Ready())
						c.Step();
			Send(ActiveBehaviours(), "LateUpdate");
			DestroyPending();
			Input.EndFrame();
		}

		public static void Frames(int count)
		{
			for (int i = 0; i < count; i++)
				Frame();
		}

		// Sends a message to every active behaviour of the scene, as Unity does for OnApplicationQuit and the like.
		public static void SendToAll(string message, params object[] args)
		{
			foreach (MonoBehaviour b in ActiveBehaviours())
				if (b.isActiveAndEnabled)
					b.SendMessageTo(message, args);
		}

		// Asks the scene to quit; false when a behaviour called Application.CancelQuit.
		public static bool Quit()
		{
			Application.quitCancelled = false;
			SendToAll("OnApplicationQuit");
			return !Application.quitCancelled;
		}

		// Clears the scene and the clock (between tests).
		public static void Reset()
		{
			foreach (GameObject root in GameObject.roots.ToArray())
				root.DestroyNow();
			GameObject.roots.Clear();
			pendingDestroy.Clear();
			Time.Reset();
			Input.Reset();
			Application.quitRequested = false;
		}

		static MonoBehaviour[] ActiveBehaviours()
		{
			return GameObject.roots.ToArray().Where(r => r.activeInHierarchy).SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>()).ToArray();
		}

		static void Send(MonoBehaviour[] behaviours, string message)
		{
			foreach (MonoBehaviour b in behaviours)
				if (b.isActiveAndEnabled && b.started && b.HasMessage(message))
					b.SendMessageTo(message);
		}

		internal static void DestroyPending()
		{
			while (pendingDestroy.Count > 0)
			{
				Object[] batch = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object obj in batch)
					obj.DestroyNow();
			}
		}

		// Awake and OnEnable for a new or newly active hierarchy.
		internal static void Wake(GameObject go)
		{
			if (!go.activeInHierarchy)
				return;
			foreach (Component c in go.components.ToArray())
				Wake(c);
			foreach (Transform child in go.transform.children.ToArray())
				Wake(child.gameObject);
		}

		internal static void Wake(Component component)
		{
			if (!(component is MonoBehaviour b) || b.destroyed || !b.gameObject.activeInHierarchy)
				return;
			if (!b.awoken)
			{
				b.awoken = true;
				b.SendMessageTo("Awake");
			}
			if (b.enabled && b.gameObject.activeInHierarchy)
				b.SetEnabledState(true);
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			if (active)
			{
				Wake(go);
				return;
			}
			foreach (Component c in go.components.ToArray())
				if (c is MonoBehaviour b && b.awoken)
				{
					if (b.enabled)
						b.SetEnabledState(false);
					b.StopAllCoroutines();
				}
			foreach (Transform child in go.transform.children.ToArray())
				if (child.gameObject.activeSelf)
					ActivationChanged(child.gameObject, false);
		}
	}
}
