// Stand-in for UnityEngine (scenes): levels are built in code by the builders the host registers under their names.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	static class Levels
	{
		static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
		static readonly Dictionary<string, List<GameObject>> loaded = new Dictionary<string, List<GameObject>>();

		internal static void Register(string name, Action build)
		{
			builders[name] = build;
		}

		// Runs the level's builder and remembers the root objects it made.
		internal static void Load(string name)
		{
			if (!builders.TryGetValue(name, out Action build))
			{
				Debug.LogError("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			var before = new HashSet<GameObject>(GameObject.roots);
			build();
			if (!loaded.TryGetValue(name, out List<GameObject> made))
				loaded[name] = made = new List<GameObject>();
			made.AddRange(GameObject.roots.Where(root => !before.Contains(root)));
		}

		// Destroys what the level's loads made, at once.
		internal static bool Unload(string name)
		{
			if (!loaded.TryGetValue(name, out List<GameObject> made))
				return false;
			loaded.Remove(name);
			foreach (GameObject root in made)
				Object.DestroyImmediate(root);
			return true;
		}
	}
}
