/*
 * FullSerializer converter for MonoBehaviour types carrying PSSerializable, which stores a
 * component's GameObject together with its marked members. A Singleton-mode object is written as
 * its full scene path only and is looked up again with GameObject.Find. Any other object is
 * written with its name, its parent path relative to PSRuntimeSerializerHelper's current root, and
 * its transform. On load, CreateInstance builds an inactive object (from a registered prefab or a
 * new GameObject). TryDeserialize then restores the transform and members, activates the object,
 * and runs its parameterless PSOnSerialized methods.
 */
using UnityEngine;
using System;
using FullSerializer;
using System.Reflection;

public class PSMonoBehaviourConverter : fsConverter {
	public override bool CanProcess(Type type) {
		// Applies to MonoBehaviour and every type derived from it.
		return typeof(MonoBehaviour).IsAssignableFrom(type);
	}

	#region instance creation
	public override object CreateInstance(fsData data, Type storageType) {
		var attr = storageType.GetCustomAttributes(typeof(PSSerializableAttribute), false).PSFirstOrDefault() as PSSerializableAttribute;
		if (attr == null) throw new Exception("Class " + storageType.Name + " must have the attribute PSSerializable!");
		// Singletons are not created here; TryDeserialize finds the existing one from its stored
		// go_path.
		if (attr.mode == PSSerializationMode.Singleton) return null;

		Component component;
		GameObject prefab;
		// Prefabs come from PSRuntimeSerializerHelper.RegisterPrefab. The object is kept inactive
		// until TryDeserialize has restored its state and activates it.
		if (PSRuntimeSerializerHelper.prefabs.TryGetValue(storageType, out prefab)) {
			var go = UnityEngine.Object.Instantiate(prefab);
			go.SetActive(false);
			component = go.GetComponent(storageType);
		} else {
			// The placeholder name is replaced when go_name is present in the data.
			var go = new GameObject("des");
			go.SetActive(false);
			component = go.AddComponent(storageType);
		}
		return component;
	}
	#endregion

	/// <summary>
	/// Opts these types out of FullSerializer's cycle tracking, so the object is always written
	/// inline.
	/// </summary>
	public override bool RequestCycleSupport(Type storageType) {
		return false;
	}
	/// <summary>
	/// Opts these types out of FullSerializer's inheritance (type) metadata; the storage type
	/// decides what is built.
	/// </summary>
	public override bool RequestInheritanceSupport(Type storageType) {
		return false;
	}

	#region serialization
	/// <summary>
	/// A failed member is left out of the dictionary, but its messages still go into the shared
	/// result, and later members are still written.
	/// </summary>
	private void SerializeMember(ref fsResult result, ref fsData parent, string name, Type storageType, object obj) {
        fsData data;

        // attempt to serialize the given member
        var itemResult = Serializer.TrySerialize(storageType, obj, out data);
        
        // accumulate all of the messages
        result.AddMessages(itemResult);
        
        // skip members that failed to serialize
        if (itemResult.Failed) {
            return;
        }

        // store the member data into our serialized object
        parent.AsDictionary[name] = data;
    }

	public override fsResult TrySerialize(object instance, out fsData serialized, Type storageType) {
		var attr = storageType.GetCustomAttributes(typeof(PSSerializableAttribute), false).PSFirstOrDefault() as PSSerializableAttribute;
		if (attr == null) throw new Exception("Class " + storageType.Name + " must have the attribute PSSerializable!");
		serialized = fsData.CreateDictionary();
		fsResult result = fsResult.Success;

		// first handle the transform 
		var mb = (MonoBehaviour)instance;
		var mbt = mb.transform;

		if (attr.mode == PSSerializationMode.Singleton) {
			var goPath = PSRuntimeSerializerHelper.GetGameObjectPath(mbt);
			// The full path is written from the scene root, so it does not depend on the current
			// root.
			SerializeMember(ref result, ref serialized, "go_path", typeof(string), goPath);
		}

		if (attr.mode != PSSerializationMode.Singleton) {
			// Throws when the object is outside the current root. It yields null for a root-level
			// object when no root is set, and "" for a direct child of the root.
			var goRelativePath = PSRuntimeSerializerHelper.GetRelativePath(mbt);
			SerializeMember(ref result, ref serialized, "go_name", typeof(string), mb.gameObject.name);
			SerializeMember(ref result, ref serialized, "go_path", typeof(string), goRelativePath);
			// Position and rotation are stored in world space, while scale is stored as
			// localScale.
			SerializeMember(ref result, ref serialized, "transform_position", typeof(Vector3), mbt.position);
			SerializeMember(ref result, ref serialized, "transform_rotation", typeof(Quaternion), mbt.rotation);
			SerializeMember(ref result, ref serialized, "transform_scale", typeof(Vector3), mbt.localScale);
		}

		// then we handle every member of instance
		var members = instance.GetType().GetPSMembers();
		foreach (var member in members) {
			var attrs = member.GetCustomAttributes(typeof(PSSerializeAttribute), true);
			// Only members carrying PSSerialize are written, whatever the class's mode.
			if (attrs.Length == 0) continue;

			// try to serialize
			SerializeMember(ref result, ref serialized, member.Name, member.MemberType, member.GetValue(instance));
		}

		// all done!
		return result;
	}
	#endregion

	#region deserialization
	/// <summary>
	/// Returns true only when the key exists and FullSerializer succeeds. A missing key leaves
	/// instance untouched and adds no message; the incoming instance is the value FullSerializer
	/// fills or replaces.
	/// </summary>
	public bool DeserializeMember(ref fsResult result, ref fsData parent, string name, Type storageType, ref object instance) {
	    fsData memberData;

	    // attempt to get the member
	    if (parent.AsDictionary.TryGetValue(name, out memberData)) {
	    	// deserialize the member
	    	var itemResult = Serializer.TryDeserialize(memberData, storageType, ref instance);
	    	// accumulate all of the messages
	    	result.AddMessages(itemResult);

	    	// if it failed, return
	    	if (itemResult.Failed)
	    		return false;
            return true;
	    }
	    return false;
	}

	public override fsResult TryDeserialize(fsData data, ref object instance, Type storageType) {
		var attr = storageType.GetCustomAttributes(typeof(PSSerializableAttribute), false).PSFirstOrDefault() as PSSerializableAttribute;
		if (attr == null) throw new Exception("Class " + storageType.Name + " must have the attribute PSSerializable!");
		var result = fsResult.Success;

		// Verify that we indeed have an object to deserialize
		if ((result += CheckType(data, fsDataType.Object)).Failed)
			return result;

		// For a singleton whose go_path is absent, mbt stays null and the instance stays as
		// CreateInstance left it.
		Transform mbt = null; // mb transform
		if (attr.mode == PSSerializationMode.Singleton) {
			object goPath = string.Empty;
			if (DeserializeMember(ref result, ref data, "go_path", typeof(string), ref goPath)) {
				// The stored path is the full scene path written by TrySerialize.
				var go = GameObject.Find((string)goPath);
				instance = go.GetComponent(storageType);
				mbt = go.transform;
			}
		}

		if (attr.mode != PSSerializationMode.Singleton) {
			// For non-singletons the instance is the inactive component built by CreateInstance.
			var mb = (MonoBehaviour)instance;
			mbt = mb.transform;
			object value = string.Empty;
			if (DeserializeMember(ref result, ref data, "go_name", typeof(string), ref value)) mbt.gameObject.name = (string)value;

			value = string.Empty;
			// The parent is restored before the transform values, so the world position and
			// rotation are applied under the new parent. A null path puts the object at scene root
			// and "" puts it under the current root.
			if (DeserializeMember(ref result, ref data, "go_path", typeof(string), ref value)) mbt.parent = PSRuntimeSerializerHelper.GetRelativeTransform((string)value);
			
			// Each default is preset because DeserializeMember passes the current value into
			// FullSerializer.
			value = Vector3.zero;
			if (DeserializeMember(ref result, ref data, "transform_position", typeof(Vector3), ref value)) mbt.position = (Vector3)value;
			
			value = Quaternion.identity;
			if (DeserializeMember(ref result, ref data, "transform_rotation", typeof(Quaternion), ref value)) mbt.rotation = (Quaternion)value;

			value = Vector3.one;
			if (DeserializeMember(ref result, ref data, "transform_scale", typeof(Vector3), ref value)) mbt.localScale = (Vector3)value;
		}

		// then handle the rest
		var members = instance.GetType().GetPSMembers();
		foreach (var member in members) {
			var attrs = member.GetCustomAttributes(typeof(PSSerializeAttribute), true);
			if (attrs.Length == 0) continue;

			// The existing member value is passed in so FullSerializer can fill it. It is written
			// back only on success, so a missing key keeps the field as it was.
			object deserialized = member.GetValue(instance);
			if (DeserializeMember(ref result, ref data, member.Name, member.MemberType, ref deserialized)) {
				member.SetValue(instance, deserialized);
			}
		}

		// Activation comes after every field is restored, and the PSOnSerialized callbacks below
		// run after activation.
		mbt.gameObject.SetActive(true);

		// call all OnSerialized methods
		foreach (var methodInfo in instance.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)) {
			var attrs = methodInfo.GetCustomAttributes(typeof(PSOnSerializedAttribute), true);
			if (attrs.Length == 0) continue;
			// Methods that take parameters are skipped because they are invoked with no arguments.
			if (methodInfo.GetParameters().Length != 0) continue;

			methodInfo.Invoke(instance, null);
		}
		
		// Success!
		return result;
	}
	#endregion
}
