using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Gives each test a fresh scene: the program before it quits (its socket closes), then the engine's objects, the lazily made task manager,
// the prefabs the serializer keeps and the server's session and user of the program before go.
static class Scene
{
	public static void Reset()
	{
		PlayerLoop.Quit();
		PlayerLoop.Reset();
		// The flag and the server fields are private statics, so reflection is the only way to set
		// them back.
		typeof(TaskManager).GetField("initialized", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
		PSRuntimeSerializerHelper.prefabs.Clear();
		foreach (var field in new[] { "sessionId", "user" })
			typeof(PMServer).GetField(field, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
	}
}
