using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Gives each test a fresh scene: the engine's objects and the lazily made task manager.
static class Scene
{
	public static void Reset()
	{
		PlayerLoop.Reset();
		typeof(TaskManager).GetField("initialized", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
	}
}
