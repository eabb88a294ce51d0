// Stand-in for UnityEngine.Resources and TextAsset: assets load from the Resources folder beside the program; every file is a TextAsset.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public sealed class Resources
	{
		static string root { get { return System.IO.Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		// The assets of a folder below Resources, named by their file name without its extension.
		public static Object[] LoadAll(string path)
		{
			string folder = System.IO.Path.Combine(root, path);
			if (!Directory.Exists(folder))
				return new Object[0];
			return Directory.GetFiles(folder).Where(f => !f.EndsWith(".meta")).OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => (Object)new TextAsset(System.IO.Path.GetFileNameWithoutExtension(f), File.ReadAllBytes(f))).ToArray();
		}

		public static void UnloadAsset(Object assetToUnload)
		{
		}
	}

	public sealed class TextAsset : Object
	{
		public byte[] bytes { get; private set; }

		internal TextAsset(string name, byte[] bytes)
		{
			this.name = name;
			this.bytes = bytes;
		}
	}
}
