// Stand-in for UnityEngine (engine core): Object, the base of everything the scene holds.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		internal bool destroyPending;

		public virtual string name { get; set; }

		public static implicit operator bool(Object exists)
		{
			return !ReferenceEquals(exists, null) && !exists.destroyed;
		}

		public static bool operator ==(Object x, Object y)
		{
			bool xNull = !x, yNull = !y;
			if (xNull || yNull)
				return xNull && yNull;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y)
		{
			return !(x == y);
		}

		public override bool Equals(object other)
		{
			return other is Object o ? this == o : other == null && !this;
		}

		public override int GetHashCode()
		{
			return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
		}

		public override string ToString()
		{
			return name + " (" + GetType().Name + ")";
		}

		// Destroys at the end of the current frame, as Unity does.
		public static void Destroy(Object obj)
		{
			if (!obj || obj.destroyPending)
				return;
			obj.destroyPending = true;
			PlayerLoop.pendingDestroy.Add(obj);
		}

		public static void DestroyImmediate(Object obj)
		{
			if (!obj)
				return;
			obj.DestroyNow();
		}

		internal virtual void DestroyNow()
		{
			destroyed = true;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Instantiate((Object)original);
		}

		public static Object Instantiate(Object original)
		{
			if (original is GameObject go)
				return Cloner.CloneGameObject(go);
			if (original is Component c)
			{
				GameObject copy = Cloner.CloneGameObject(c.gameObject);
				return copy.GetComponents<Component>()[Array.IndexOf(c.gameObject.GetComponents<Component>(), c)];
			}
			// An asset with a copy constructor (a Material) copies itself; others copy their fields.
			ConstructorInfo copyConstructor = original.GetType().GetConstructor(new[] { original.GetType() });
			Object clone = copyConstructor != null ? (Object)copyConstructor.Invoke(new object[] { original }) : (Object)original.MemberwiseClone();
			clone.destroyPending = false;
			clone.name = original.name + "(Clone)";
			return clone;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			foreach (GameObject root in GameObject.roots)
			{
				T found = root.GetComponentInChildren<T>();
				if (found != null)
					return found;
			}
			return null;
		}
	}

	// Copies serialized fields as Unity's Instantiate does, remapping references that point inside the clone.
	static class Cloner
	{
		internal static GameObject CloneGameObject(GameObject original)
		{
			var map = new Dictionary<Object, Object>();
			GameObject clone = CloneHierarchy(original, null, map);
			foreach (KeyValuePair<Object, Object> pair in map)
				if (pair.Key is Component && !(pair.Key is Transform))
					CopyFields(pair.Key, pair.Value, map);
			clone.name = original.name + "(Clone)";
			clone.transform.SetParent(null, false);
			clone.transform.localPosition = original.transform.position;
			clone.transform.localRotation = original.transform.rotation;
			clone.transform.localScale = original.transform.localScale;
			PlayerLoop.Wake(clone);
			return clone;
		}

		static GameObject CloneHierarchy(GameObject original, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject clone = new GameObject(original.name, false);
			clone.activeSelfValue = original.activeSelf;
			clone.layer = original.layer;
			clone.tag = original.tag;
			map[original] = clone;
			foreach (Component component in original.components)
			{
				Component copy;
				if (component is Transform t)
				{
					copy = clone.transform;
					if (t.GetType() != typeof(Transform))
						copy = clone.ReplaceTransform(t.GetType());
					clone.transform.localPosition = t.localPosition;
					clone.transform.localRotation = t.localRotation;
					clone.transform.localScale = t.localScale;
				}
				else
					copy = clone.AttachComponent(component.GetType(), false);
				if (component is Behaviour b)
					((Behaviour)copy).enabledValue = b.enabled;
				map[component] = copy;
			}
			if (parent != null)
				clone.transform.SetParentRaw(parent);
			foreach (Transform child in original.transform.children)
				CloneHierarchy(child.gameObject, clone.transform, map);
			return clone;
		}

		internal static bool IsSerialized(FieldInfo field)
		{
			if (field.IsStatic || field.IsInitOnly || field.IsNotSerialized || field.IsLiteral)
				return false;
			// Judges by the field alone, so any public or [SerializeField] instance field counts
			// whatever its type; Unity also skips fields whose type it cannot serialize, such as a
			// Dictionary or a delegate, and leaves them at the new instance's default.
			return field.IsPublic || field.IsDefined(typeof(SerializeField), true);
		}

		internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			for (Type type = source.GetType(); type != null && type != typeof(Object) && type != typeof(object); type = type.BaseType)
				foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
					if (IsSerialized(field))
						field.SetValue(target, CopyValue(field.GetValue(source), map, 0));
		}

		static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
		{
			if (value == null || value is string || value.GetType().IsPrimitive || value.GetType().IsEnum || value is Delegate)
				return value;
			if (value is Object obj)
				return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
			if (depth > 7)
				return value;
			Type type = value.GetType();
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(type.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
				return copy;
			}
			if (value is IList list && type.IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(type);
				foreach (object item in list)
					copy.Add(CopyValue(item, map, depth + 1));
				return copy;
			}
			// Plain objects are serialized by value (as FullInspector does), so each clone gets its own.
			bool plain = type.IsDefined(typeof(SerializableAttribute), false) || type.Assembly != typeof(object).Assembly;
			if (type.IsClass && plain && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
			{
				object copy = Activator.CreateInstance(type, true);
				CopyFields(value, copy, map);
				return copy;
			}
			return value;
		}
	}
}
