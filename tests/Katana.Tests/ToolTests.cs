/*
 * Each test starts from Scene.Reset and drives one component frame by frame. State with no public
 * setter is set through reflection: input through private static methods of UnityEngine.Input, the
 * scatter tool's private Spawn, a mesh's private submeshes field and the properties of a boxed
 * RaycastHit.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

// The framework's smaller tools: input, quality, scattering, sprite animation and the submesh of a raycast hit.
public class ToolTests
{
	/// <summary>
	/// A level carries only a name; Quality lists low, medium and high in that order and records
	/// the level it is set to in current.
	/// </summary>
	public class QualityLevel : QualityManagerBase<QualityLevel>.QualityLevelBase
	{
		public string name;
	}

	public class Quality : QualityManagerBase<QualityLevel>
	{
		public string current;

		protected override void InitializeLevels(List<QualityLevel> levels)
		{
			levels.AddRange(new[] { "low", "medium", "high" }.Select(n => new QualityLevel { name = n }));
		}

		protected override void SetLevel(QualityLevel level) { current = level.name; }
	}

	public ToolTests()
	{
		Scene.Reset();
	}

	// Sets the engine's input state, as the console player does.
	static void Input(string member, params object[] args)
	{
		typeof(UnityEngine.Input).GetMethod(member, BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
	}

	[Fact]
	public void PSInputReportsAPressAndItsDelta()
	{
		new GameObject("EventSystem").AddComponent<EventSystem>();
		new GameObject("Input").AddComponent<PSInput>();
		Input("SetMousePosition", new Vector3(100, 100, 0));
		PlayerLoop.Frame();

		Input("SetKey", KeyCode.Mouse0, true);
		Input("SetMousePosition", new Vector3(110, 120, 0));
		// The press frame moves the mouse from (100,100) to (110,120), so the delta is (10,20).
		PlayerLoop.Frame();
		Assert.True(PSInput.isMousePressed && PSInput.isMouseDown);
		Assert.Equal(new Vector3(10, 20, 0), PSInput.mouseDelta);

		// The next frame moves 5 more in x: the press is no longer new, and the sum since it is
		// (10,20)+(5,0) = (15,20).
		Input("SetMousePosition", new Vector3(115, 120, 0));
		PlayerLoop.Frame();
		Assert.False(PSInput.isMousePressed);
		Assert.Equal(new Vector3(15, 20, 0), PSInput.mouseDeltaSum);
	}

	[Fact]
	public void QualityStepsDownWhenFramesAreSlow()
	{
		new GameObject("Camera", typeof(Camera)).tag = "MainCamera";
		var quality = new GameObject("Quality").AddComponent<Quality>();
		try
		{
			// With a target of 20 frames per second the first frame selects medium, and 40 frames
			// later the manager has stepped down to low.
			Application.targetFrameRate = 20;
			PlayerLoop.Frame();
			Assert.Equal("medium", quality.current);
			PlayerLoop.Frames(40);
			Assert.Equal("low", quality.current);
		}
		finally
		{
			// Reset in finally so that later tests do not run capped.
			Application.targetFrameRate = 0;
		}
	}

	[Fact]
	public void ScatterToolSpawnsItsQuantityOfCopiesAndLetsThemCollideLater()
	{
		var prefab = new GameObject("Crate", typeof(Rigidbody));
		// Copies start on layer 27 and return to the prefab's layer 8 after 61 frames.
		prefab.layer = 8;
		var tool = new GameObject("Scatter").AddComponent<ObjectScatterTool>();
		tool.prefabs = new List<GameObject> { prefab };
		tool.quantity = 5;

		// a tool turned on its side throws its copies in a cone around its own up
		tool.transform.rotation = Quaternion.Euler(0, 0, 90);
		tool.angle = 10;

		typeof(ObjectScatterTool).GetMethod("Spawn", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tool, null);
		var copies = tool.transform.Cast<Transform>().ToArray();
		Assert.Equal(5, copies.Length);
		Assert.All(copies, c => Assert.Equal(27, c.gameObject.layer));
		// Every velocity lies within the 10 degree cone around the tool's up, with half a degree
		// of slack.
		Assert.All(copies, c => Assert.InRange(Vector3.Angle(tool.transform.up, c.GetComponent<Rigidbody>().velocity), 0f, 10.5f));
		PlayerLoop.Frames(61);
		Assert.All(copies, c => Assert.Equal(8, c.gameObject.layer));

		// scattered copies lie around the tool
		tool.spawnMode = ObjectScatterTool.SpawnMode.Scatter;
		typeof(ObjectScatterTool).GetMethod("Spawn", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tool, null);
		// Skip(5) leaves the five copies of this second spawn, each within 0.2 of the tool in x.
		Assert.All(tool.transform.Cast<Transform>().Skip(5), c => Assert.InRange(c.localPosition.x, -0.2f, 0.2f));
	}

	[Fact]
	public void SpriteAnimationLoopsFromLoopBegin()
	{
		var animation = new GameObject("Flame").AddComponent<SpriteAnimation>();
		animation.frames = new[] { new Sprite(), new Sprite(), new Sprite(), new Sprite() };
		animation.fps = 10;
		// Four frames at 10 per second with loopBegin 2: after frame 3 the animation jumps back to
		// frame 2, giving 0, 1, 2, 3, 2, 3, 2, 3.
		animation.loopBegin = 2;
		var renderer = animation.GetComponent<SpriteRenderer>();

		animation.Play();
		var shown = new List<int> { 0 };
		for (int i = 0; i < 30; i++)
		{
			PlayerLoop.Frame();
			int frame = System.Array.IndexOf(animation.frames, renderer.sprite);
			// Only changes of sprite are recorded, however many engine frames each lasts.
			if (frame != shown[shown.Count - 1])
				shown.Add(frame);
		}
		Assert.Equal(new[] { 0, 1, 2, 3, 2, 3, 2, 3 }, shown.Take(8));
	}

	[Fact]
	public void RaycastFindsTheSubmeshMaterialOfTheHitTriangle()
	{
		var quad = new GameObject("Quad", typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider));
		var mesh = new Mesh { vertices = new Vector3[4] };
		// Two submeshes, one triangle each (the mesh's submeshes as a mesh asset holds them).
		typeof(Mesh).GetField("submeshes", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(mesh, new[] { new[] { 0, 1, 2 }, new[] { 0, 2, 3 } });
		quad.GetComponent<MeshFilter>().sharedMesh = mesh;
		quad.GetComponent<MeshRenderer>().sharedMaterials = new[] { new Material { name = "grass" }, new Material { name = "stone" } };
		// Boxed so that both SetValue calls change the same copy; passing the struct itself would
		// box a new copy each time.
		object hit = new RaycastHit();
		typeof(RaycastHit).GetProperty("collider").SetValue(hit, quad.GetComponent<BoxCollider>());
		// Triangle 1 is the second triangle, which belongs to submesh 1 and so to the stone
		// material.
		typeof(RaycastHit).GetProperty("triangleIndex").SetValue(hit, 1);

		Assert.Equal(1, PSRaycast.GetMaterialIndexFromHit((RaycastHit)hit));
		Assert.StartsWith("stone", PSRaycast.GetMaterialFromHit((RaycastHit)hit).name);

		// a hit on the box collider itself has no triangle
		RaycastHit boxHit;
		// A ray straight down from (0,5,0) meets the quad's collider; the result is index -1 and
		// no material.
		Assert.True(Physics.Raycast(new Ray(new Vector3(0, 5, 0), Vector3.down), out boxHit));
		Assert.Equal(-1, PSRaycast.GetMaterialIndexFromHit(boxHit));
		Assert.Null(PSRaycast.GetMaterialFromHit(boxHit));
	}
}
