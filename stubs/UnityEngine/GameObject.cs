// Stand-in for UnityEngine (engine core): GameObject, a named node of the scene holding components.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.Events;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		// Root objects of the loaded scenes, in creation order.
		internal static readonly List<GameObject> roots = new List<GameObject>();

		internal readonly List<Component> components = new List<Component>();
		internal bool activeSelfValue = true;
		string nameValue;

		public int layer;
		/// <summary>
		/// This is a plain field in this stub, so any string is accepted; Unity throws when the tag
		/// is not defined in the project's tag list.
		/// </summary>
		public string tag = "Untagged";

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, true)
		{
		}

		public GameObject(string name, params Type[] components) : this(name, true)
		{
			foreach (Type type in components)
				AddComponent(type);
		}

		internal GameObject(string name, bool wake)
		{
			nameValue = name;
			Transform t = new Transform();
			t.gameObjectValue = this;
			components.Add(t);
			roots.Add(this);
		}

		public override string name { get { return nameValue; } set { nameValue = value; } }

		public GameObject gameObject { get { return this; } }

		public Transform transform { get { return (Transform)components[0]; } }

		public bool activeSelf { get { return activeSelfValue; } }

		public bool activeInHierarchy
		{
			get { return activeSelfValue && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		// Calls the method of that name on each behaviour of the object that has it.
		public void SendMessage(string methodName)
		{
			foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
				behaviour.SendMessageTo(methodName);
		}

		public void SetActive(bool value)
		{
			if (value == activeSelfValue)
				return;
			bool parentActive = transform.parent == null || transform.parent.gameObject.activeInHierarchy;
			activeSelfValue = value;
			if (parentActive)
				PlayerLoop.ActivationChanged(this, value);
		}

		public bool CompareTag(string tag)
		{
			return this.tag == tag;
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type componentType)
		{
			if (typeof(Transform).IsAssignableFrom(componentType))
				return ReplaceTransform(componentType);
			foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (Type required in new[] { require.m_Type0, require.m_Type1 })
					if (required != null && GetComponent(required) == null)
						AddComponent(required);
			return AttachComponent(componentType, true);
		}

		internal Component AttachComponent(Type componentType, bool wake)
		{
			Component component = (Component)Activator.CreateInstance(componentType, true);
			component.gameObjectValue = this;
			// as Unity's serializer does, a serialized event that the class leaves empty is an empty event
			for (Type type = componentType; type != typeof(Component); type = type.BaseType)
				foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
					if (typeof(UnityEventBase).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract && Cloner.IsSerialized(field) && field.GetValue(component) == null)
						field.SetValue(component, Activator.CreateInstance(field.FieldType));
			components.Add(component);
			if (wake && activeInHierarchy)
				PlayerLoop.Wake(component);
			return component;
		}

		// Adding a RectTransform replaces the plain Transform, as in Unity.
		internal Transform ReplaceTransform(Type type)
		{
			Transform old = transform;
			if (old.GetType() == type)
				return old;
			Transform t = (Transform)Activator.CreateInstance(type, true);
			t.gameObjectValue = this;
			t.localPosition = old.localPosition;
			t.localRotation = old.localRotation;
			t.localScale = old.localScale;
			t.children.AddRange(old.children);
			foreach (Transform child in t.children)
				child.parentValue = t;
			if (old.parentValue != null)
				old.parentValue.children[old.parentValue.children.IndexOf(old)] = t;
			t.parentValue = old.parentValue;
			components[0] = t;
			return t;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in components)
				if (c is T t && !c.destroyed)
					return t;
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in components)
				if (type.IsInstanceOfType(c) && !c.destroyed)
					return c;
			return null;
		}

		public T[] GetComponents<T>()
		{
			return components.Where(c => !c.destroyed).OfType<T>().ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		public T GetComponentInChildren<T>(bool includeInactive)
		{
			return GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var result = new List<T>();
			GetComponentsInChildren(includeInactive, result);
			return result.ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			result.Clear();
			Collect(this, includeInactive, result);
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> result)
		{
			if (!includeInactive && !go.activeInHierarchy)
				return;
			result.AddRange(go.GetComponents<T>());
			foreach (Transform child in go.transform.children.ToArray())
				Collect(child.gameObject, includeInactive, result);
		}

		public T GetComponentInParent<T>()
		{
			return GetComponentsInParent<T>(false).FirstOrDefault();
		}

		public T[] GetComponentsInParent<T>(bool includeInactive)
		{
			var result = new List<T>();
			for (Transform t = transform; t != null; t = t.parent)
				if (includeInactive || t.gameObject.activeInHierarchy)
					result.AddRange(t.gameObject.GetComponents<T>());
			return result.ToArray();
		}

		// Finds an active object by name, or by a path of names ("A/B/C"; a leading '/' anchors at the root).
		public static GameObject Find(string name)
		{
			string[] parts = name.TrimStart('/').Split('/');
			foreach (GameObject root in roots.ToArray())
			{
				if (!root.activeInHierarchy)
					continue;
				if (parts.Length > 1 || name.StartsWith("/"))
				{
					if (root.name != parts[0])
						continue;
					Transform found = root.transform.Find(string.Join("/", parts.Skip(1)));
					if (parts.Length == 1)
						return root;
					if (found != null && found.gameObject.activeInHierarchy)
						return found.gameObject;
				}
				else
				{
					GameObject found = FindDeep(root, name);
					if (found != null)
						return found;
				}
			}
			return null;
		}

		static GameObject FindDeep(GameObject go, string name)
		{
			if (!go.activeInHierarchy)
				return null;
			if (go.name == name)
				return go;
			foreach (Transform child in go.transform.children)
			{
				GameObject found = FindDeep(child.gameObject, name);
				if (found != null)
					return found;
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			// An undefined tag just gives null here, where Unity throws; as in Unity, only active
			// objects are searched.
			return roots.SelectMany(r => r.GetComponentsInChildren<Transform>()).Select(t => t.gameObject).FirstOrDefault(g => g.tag == tag);
		}

		internal override void DestroyNow()
		{
			if (destroyed)
				return;
			if (activeInHierarchy)
				PlayerLoop.ActivationChanged(this, false);
			foreach (Transform child in transform.children.ToArray())
				child.gameObject.DestroyNow();
			foreach (Component c in components.ToArray())
			{
				if (c is MonoBehaviour mb && mb.awoken)
					mb.SendMessageTo("OnDestroy");
				c.destroyed = true;
			}
			destroyed = true;
			if (transform.parentValue != null)
				transform.parentValue.children.Remove(transform);
			roots.Remove(this);
		}
	}
}
