/*
 * Runtime entry point for saving and loading MonoBehaviour-based objects. It holds one shared
 * fsSerializer with the MonoBehaviour converter added and a registry of prefabs by type. Serialize
 * and Deserialize first record a root Transform, and the converter uses that root during the call
 * to express parent paths relative to it. The root stays set after the call returns.
 */
using System;
using UnityEngine;
using FullSerializer;
using System.Collections.Generic;

public static class PSRuntimeSerializerHelper {
	public readonly static fsSerializer serializer = new fsSerializer();
	internal readonly static Dictionary<Type, GameObject> prefabs = new Dictionary<Type, GameObject>();

	#region static gameObjects
	private static Transform _currentRoot;
	/// <summary>
	/// The root's full path is cached alongside the root, for the prefix checks in GetRelativePath.
	/// </summary>
	internal static Transform currentRoot { get { return _currentRoot; } private set {
			_currentRoot = value;
			if (value == null) {
				currentRootPath = null;
			} else {
				currentRootPath = GetGameObjectPath(value);
			}
		} }
	internal static string currentRootPath { get; private set; }

	/// <summary>
	/// Builds a slash path from the scene root: "C" under "B" under "A" gives "A/B/C".
	/// </summary>
	public static string GetGameObjectPath(Transform transform) {
		var path = transform.name;
		while (transform.parent != null) {
				transform = transform.parent;
				path = transform.name + "/" + path;
		}
		return path;
	}

	public static string GetRelativePath(Transform transform) {
		if (transform.parent == null && currentRoot == null) return null;
		if (transform.parent == null) throw new Exception("Object is not relative to current root");
		if (transform.parent == currentRoot) return string.Empty;
		var path = GetGameObjectPath(transform.parent);
		// The trailing "/" keeps a root named "Level" from matching a sibling path such as
		// "Level2/...". With root "Level" and parent "Level/Props/Crates", the result is
		// "Props/Crates".
		if (!path.StartsWith(currentRootPath + "/")) throw new Exception("Object is not relative to current root");
		return path.Substring(currentRootPath.Length+1);
	}

	/// <summary>
	/// Inverse of GetRelativePath: null means no parent, "" means the root itself, and anything
	/// else is found below the root.
	/// </summary>
	public static Transform GetRelativeTransform(string relativePath) {
		if (relativePath == null) return null;
		if (relativePath.Equals(string.Empty)) return currentRoot;
		return currentRoot.Find(relativePath);
	}
	#endregion

	/// <summary>
	/// The first prefab registered for a type is kept; later ones are ignored.
	/// </summary>
	public static void RegisterPrefab(Type type, GameObject prefab) {
		if (!prefabs.ContainsKey(type))
			prefabs.Add(type, prefab);
	}

	static PSRuntimeSerializerHelper() {
		serializer.AddConverter(new PSMonoBehaviourConverter());
	}
	
	#region Api
	public static string Serialize<T>(T value, Transform root = null) where T : class {
		currentRoot = root;
		fsData data;
		// Any error or warning fails the assertion instead of returning partial JSON.
		serializer.TrySerialize(value, out data).AssertSuccessWithoutWarnings();
		return fsJsonPrinter.CompressedJson(data);
	}

	public static T Deserialize<T>(string serializedState, Transform root = null) where T : class {
		currentRoot = root;
		// step 1: parse the JSON data
		fsData data = fsJsonParser.Parse(serializedState);

		// step 2: deserialize the data
		T deserialized = null;
		serializer.TryDeserialize(data, ref deserialized).AssertSuccessWithoutWarnings();
		return deserialized;
	}
	#endregion
}
