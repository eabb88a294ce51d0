// Stand-in for UnityEngine (engine core): Component and Behaviour, the parts a GameObject holds.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject gameObjectValue;

		public GameObject gameObject { get { return gameObjectValue; } }

		public Transform transform { get { return gameObjectValue.transform; } }

		public override string name { get { return gameObjectValue.name; } set { gameObjectValue.name = value; } }

		public string tag { get { return gameObjectValue.tag; } set { gameObjectValue.tag = value; } }

		/// <summary>
		/// Any tag string is only compared here, and a tag the project never defined is simply
		/// unequal; Unity reports an error for such a tag.
		/// </summary>
		public bool CompareTag(string tag) { return gameObjectValue.tag == tag; }

		public T GetComponent<T>() { return gameObjectValue.GetComponent<T>(); }

		public Component GetComponent(Type type) { return gameObjectValue.GetComponent(type); }

		public T[] GetComponents<T>() { return gameObjectValue.GetComponents<T>(); }

		public T GetComponentInChildren<T>() { return gameObjectValue.GetComponentInChildren<T>(); }

		public T GetComponentInChildren<T>(bool includeInactive) { return gameObjectValue.GetComponentInChildren<T>(includeInactive); }

		public T[] GetComponentsInChildren<T>() { return gameObjectValue.GetComponentsInChildren<T>(); }

		public T[] GetComponentsInChildren<T>(bool includeInactive) { return gameObjectValue.GetComponentsInChildren<T>(includeInactive); }

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) { gameObjectValue.GetComponentsInChildren(includeInactive, result); }

		public T GetComponentInParent<T>() { return gameObjectValue.GetComponentInParent<T>(); }

		public T[] GetComponentsInParent<T>(bool includeInactive) { return gameObjectValue.GetComponentsInParent<T>(includeInactive); }

		internal override void DestroyNow()
		{
			if (destroyed)
				return;
			if (this is Behaviour b && b.isActiveAndEnabled)
				b.SetEnabledState(false);
			if (this is MonoBehaviour mb && mb.awoken)
				mb.SendMessageTo("OnDestroy");
			destroyed = true;
			gameObjectValue.components.Remove(this);
		}
	}

	public class Behaviour : Component
	{
		internal bool enabledValue = true;

		public bool enabled
		{
			get { return enabledValue; }
			set
			{
				if (value == enabledValue)
					return;
				bool wasActive = isActiveAndEnabled;
				enabledValue = value;
				if (gameObjectValue != null && gameObjectValue.activeInHierarchy && wasActive != isActiveAndEnabled)
					SetEnabledState(value);
			}
		}

		public bool isActiveAndEnabled { get { return enabledValue && !destroyed && gameObjectValue != null && gameObjectValue.activeInHierarchy; } }

		// Called when the behaviour starts or stops taking part in the frame (OnEnable/OnDisable).
		internal virtual void SetEnabledState(bool on)
		{
		}
	}
}
