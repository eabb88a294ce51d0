// Stand-in for UnityEngine (engine core): Time, Screen, Application, Debug, PlayerPrefs and the inspector attributes.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public sealed class Time
	{
		public const float frameLength = 1f / 30f;

		public static int frameCount { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get { return frameSeconds; } }
		/// <summary>
		/// This stub returns the simulated unscaled time, not real wall-clock seconds as Unity
		/// does.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeScale = 1f;

		// A frame lasts 1/Application.targetFrameRate s; frameLength when no rate is set.
		static float frameSeconds { get { return Application.targetFrameRate > 0 ? 1f / Application.targetFrameRate : frameLength; } }

		/// <summary>
		/// Each frame adds a fixed 1/targetFrameRate s, or frameLength (1/30 s) when no rate is
		/// set, where Unity measures real elapsed time; for example, targetFrameRate 60 with
		/// timeScale 0.5 gives deltaTime 1/60 × 0.5 = 1/120 s.
		/// </summary>
		internal static void Advance()
		{
			frameCount++;
			deltaTime = frameSeconds * timeScale;
			time += deltaTime;
			unscaledTime += frameSeconds;
		}

		internal static void Reset()
		{
			frameCount = 0;
			time = unscaledTime = deltaTime = 0;
			timeScale = 1f;
		}
	}

	public sealed class Screen
	{
		public static int width = 1280;
		public static int height = 720;
		public static float dpi = 96;
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
		LinuxPlayer = 13,
		LinuxEditor = 16,
		WebGLPlayer = 17
	}

	public sealed class Application
	{
		internal static bool quitRequested;
		internal static bool quitCancelled;
		static string dataPath;

		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// Always LinuxPlayer in this stub; Unity reports the platform that is actually running.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.LinuxPlayer; } }
		public static int targetFrameRate { get; set; }

		// A folder of the user's; KATANA_DATA points it elsewhere (tests use their own).
		public static string persistentDataPath
		{
			get
			{
				string path = Environment.GetEnvironmentVariable("KATANA_DATA");
				if (string.IsNullOrEmpty(path))
					path = dataPath ?? System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "KatanaBuilder");
				Directory.CreateDirectory(path);
				return path;
			}
			set { dataPath = value; }
		}

		/// <summary>
		/// Here this is a flag that Quit sets; in Unity, wantsToQuit is an event whose handlers can
		/// cancel quitting.
		/// </summary>
		public static bool wantsToQuit { get { return quitRequested; } }

		public static void Quit()
		{
			quitRequested = true;
		}

		public static void CancelQuit()
		{
			quitCancelled = true;
			quitRequested = false;
		}

		public static void OpenURL(string url)
		{
			// Only writes the URL to the console player's output; Unity opens it with the system's
			// default handler.
			ConsolePlayer.output.WriteLine("OpenURL " + url);
		}

		// The host registers a builder for each level name; loading runs it, unloading destroys what it made (Scenes.cs).
		public static void RegisterLevel(string name, Action build) { Levels.Register(name, build); }

		public static void LoadLevelAdditive(string name) { Levels.Load(name); }

		public static bool UnloadLevel(string scenePath) { return Levels.Unload(scenePath); }
	}

	public sealed class Debug
	{
		// Where the log goes; the console player keeps it apart from what it shows.
		public static TextWriter log = Console.Error;

		public static void Log(object message) { log.WriteLine(message); }

		public static void Log(object message, Object context) { Log(message); }

		public static void LogWarning(object message) { log.WriteLine("Warning: " + message); }

		public static void LogWarning(object message, Object context) { LogWarning(message); }

		public static void LogError(object message) { log.WriteLine("Error: " + message); }

		public static void LogError(object message, Object context) { LogError(message); }

		public static void LogException(Exception exception) { log.WriteLine("Exception: " + exception); }

		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }

		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	// Kept as lines of key=value in the user's data folder.
	public sealed class PlayerPrefs
	{
		static Dictionary<string, string> values;

		static string file { get { return System.IO.Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		static Dictionary<string, string> Values()
		{
			if (values == null)
			{
				values = new Dictionary<string, string>();
				if (File.Exists(file))
					foreach (string line in File.ReadAllLines(file))
					{
						int eq = line.IndexOf('=');
						if (eq > 0)
							values[line.Substring(0, eq)] = line.Substring(eq + 1);
					}
			}
			return values;
		}

		public static string GetString(string key, string defaultValue)
		{
			return Values().TryGetValue(key, out string value) ? value : defaultValue;
		}

		public static void SetString(string key, string value)
		{
			Values()[key] = value;
		}

		public static bool HasKey(string key)
		{
			return Values().ContainsKey(key);
		}

		public static void Save()
		{
			var lines = new List<string>();
			foreach (KeyValuePair<string, string> pair in Values())
				lines.Add(pair.Key + "=" + pair.Value);
			File.WriteAllLines(file, lines);
		}
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class SerializeField : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HeaderAttribute : Attribute
	{
		public HeaderAttribute(string header) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public RangeAttribute(float min, float max) { }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class TooltipAttribute : Attribute
	{
		public TooltipAttribute(string tooltip) { }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0;
		public Type m_Type1;

		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }

		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
	}

	[AttributeUsage(AttributeTargets.Class)]
	public sealed class ExecuteInEditMode : Attribute
	{
	}
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field)]
	public class FormerlySerializedAsAttribute : Attribute
	{
		public FormerlySerializedAsAttribute(string oldName) { }
	}
}
