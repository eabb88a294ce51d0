using System.Reflection;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

// Gives each test a fresh scene: the program before it quits (its socket closes), then the engine's objects and the lazily made task manager go.
static class Scene
{
	public static void Reset()
	{
		PlayerLoop.Quit();
		PlayerLoop.Reset();
		typeof(TaskManager).GetField("initialized", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
	}
}
