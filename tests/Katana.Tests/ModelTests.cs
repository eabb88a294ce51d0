/*
 * Tests the strategy model against a hand-built scene that mirrors the editor's: a
 * `StrategyManager` with side containers and a waypoint prefab. Paths are players under a side
 * container, with waypoint children cloned from that prefab. The tests cover the JSON round trip
 * of a strategy, nearest-segment queries on a path, the temporary snapshot used by a dialog, key
 * bindings persisted across a scene reset, grenade slots, timeline lengths and HSL colour
 * arithmetic. The constructor resets the scene so each test starts empty.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ModelTests
{
	public ModelTests() { Scene.Reset(); }

	/// <summary>
	/// The prefab stays inactive so clones stay inert until `AddPath` positions and activates them;
	/// its CountDown child carries the text mesh the waypoint writes its countdown to.
	/// </summary>
	static GameObject WaypointPrefab()
	{
		var prefab = new GameObject("Waypoint");
		prefab.SetActive(false);
		prefab.AddComponent<SpriteRenderer>();
		var text = new GameObject("CountDown");
		text.transform.SetParent(prefab.transform);
		text.AddComponent<MeshRenderer>();
		var countDown = text.AddComponent<TextMesh>();
		countDown.font = new Font { material = new Material() };
		prefab.AddComponent<Waypoint>().countDownText = countDown;
		return prefab;
	}

	// StrategyManager with its containers and the waypoint prefab, as the scene holds it.
	static StrategyManager Strategies()
	{
		// `DrawLine` and `WaypointManager` are created before the `StrategyManager` is activated.
		new GameObject("DrawLine").AddComponent<DrawLine>();
		new GameObject("WaypointManager").AddComponent<WaypointManager>();
		var root = new GameObject("StrategyManager");
		// The root is inactive while the children, the material and the prefab are set, so the
		// manager wakes with them in place.
		root.SetActive(false);
		foreach (string name in new[] { "CT", "T", "Annotations", "Callouts", "BoostAreas" })
			new GameObject(name).transform.SetParent(root.transform);
		var manager = root.AddComponent<StrategyManager>();
		manager.areaTextMaterial = new Material();
		manager.waypointPrefab = WaypointPrefab();
		root.SetActive(true);
		return manager;
	}

	/// <summary>
	/// Creates a player under the side container and adds one waypoint per point, each positioned
	/// before it is activated.
	/// </summary>
	static Path AddPath(StrategyManager manager, string side, string name, params Vector3[] points)
	{
		var player = new GameObject(name);
		player.transform.SetParent(manager.transform.Find(side));
		var path = player.AddComponent<Path>();
		foreach (Vector3 point in points)
		{
			var waypoint = (GameObject)Object.Instantiate(manager.waypointPrefab);
			waypoint.transform.SetParent(player.transform);
			waypoint.transform.position = point;
			waypoint.SetActive(true);
		}
		return path;
	}

	[Fact]
	public void AStrategyComesBackWithItsPathsAndWaypointsUnderStrategyManager()
	{
		var manager = Strategies();
		var ct = AddPath(manager, "CT", "Player 1", new Vector3(0, 0, 0), new Vector3(5, 0, 0), new Vector3(5, 0, 5));
		ct.waypoints[1].behaviour = PlayerBehaviour.Fast;
		ct.defaultPlayerSettings.behaviour = PlayerBehaviour.Cautious;
		AddPath(manager, "T", "Player 1", new Vector3(-3, 0, 2));
		var strategy = new Strategy { name = "B rush", comment = "fast", map = MapList.de_inferno, side = PlayerSide.Terrorist };
		string json = PSRuntimeSerializerHelper.Serialize(strategy, manager.transform);

		// The paths are destroyed, so everything asserted below has to be rebuilt from the JSON.
		foreach (var path in manager.GetAllPaths())
			Object.DestroyImmediate(path.gameObject);
		var back = PSRuntimeSerializerHelper.Deserialize<Strategy>(json, manager.transform);

		Assert.Equal("B rush", back.name);
		Assert.Equal(MapList.de_inferno, back.map);
		Assert.Equal(PlayerSide.Terrorist, back.side);
		// `Single` shows that deserializing recreated exactly one CT path rather than adding to a
		// leftover one.
		var ctBack = manager.GetPaths(PlayerSide.CounterTerrorist).Single();
		Assert.Equal("Player 1", ctBack.pathName);
		// The side was never set on this path in the test, yet it comes back as CounterTerrorist.
		Assert.Equal(PlayerSide.CounterTerrorist, ctBack.defaultPlayerSettings.side);
		Assert.Equal(PlayerBehaviour.Cautious, ctBack.defaultPlayerSettings.behaviour);
		Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(5, 0, 0), new Vector3(5, 0, 5) }, ctBack.waypoints.Select(w => w.transform.position));
		Assert.Equal(PlayerBehaviour.Fast, ctBack.waypoints[1].behaviour);
		Assert.Equal(new Vector3(-3, 0, 2), manager.GetPaths(PlayerSide.Terrorist).Single().waypoints.Single().transform.position);
	}

	[Fact]
	public void ThePathFindsTheSegmentNearestToAPoint()
	{
		var path = AddPath(Strategies(), "CT", "Player 1", new Vector3(0, 0, 0), new Vector3(10, 0, 0), new Vector3(10, 0, 10));

		using (PSMath.IgnoreY)
		{
			// With y ignored, the point (11,5,4) is 1 from the second segment (x = 10, z from 0 to
			// 10), which starts at index 1.
			Assert.Equal(1f, path.DistanceFromPath(new Vector3(11, 5, 4)), 4);
			Assert.Equal(1, path.nearestControlPointIndex);
			// The point (4,0,-2) projects straight onto the first segment at (4,0,0).
			Assert.Equal(new Vector3(4, 0, 0), path.NearestPointOnPath(new Vector3(4, 0, -2)));
			Assert.Equal(0, path.nearestControlPointIndex);
		}
	}

	[Fact]
	public void TheDialogCancelRestoresThePlayerSettings()
	{
		var path = AddPath(Strategies(), "T", "Player 2");
		path.defaultPlayerSettings.hasBomb = true;
		// Snapshots the player settings, as a dialog does before edits that Cancel may undo.
		path.SerializeToTemp();
		path.defaultPlayerSettings.hasBomb = false;
		path.defaultPlayerSettings.roleIcon = PlayerRoleIcon.Sniper;

		// Both the bomb flag and the role icon return to the snapshot, and the side stays
		// Terrorist.
		path.DeserializeFromTemp();

		Assert.True(path.defaultPlayerSettings.hasBomb);
		Assert.Equal(PlayerRoleIcon.None, path.defaultPlayerSettings.roleIcon);
		Assert.Equal(PlayerSide.Terrorist, path.defaultPlayerSettings.side);
	}

	[Fact]
	public void SettingsAreKeptInPlayerPrefsAndReadAtTheStart()
	{
		// A fixed temp folder stands in for the per-user data path, so the saved settings are not
		// written to the real one.
		Application.persistentDataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "katana-model-tests");
		var settings = new GameObject("KeyBindings").AddComponent<KeyBindings>();
		settings.invertY = true;
		settings.showTPaths = false;
		settings.addWaypoint.key = KeyCode.K;
		settings.ctCustomRoles.Add(new KeyBindings.CustomRole { name = "Entry" });
		settings.Serialize();

		// The reset removes the first `KeyBindings`, so the values below can only come from what
		// `Serialize` stored.
		Scene.Reset();
		var again = new GameObject("KeyBindings").AddComponent<KeyBindings>();
		// One frame lets the new component load the saved settings.
		PlayerLoop.Frame();

		Assert.True(again.invertY);
		// `invertY` being true yields a perspective factor of -1.
		Assert.Equal(-1f, again.perspectiveYFactor);
		Assert.False(again.showTPaths);
		Assert.Equal(KeyCode.K, again.addWaypoint.key);
		Assert.Equal("Entry", again.ctCustomRoles.Single().name);

		// Restoring the defaults puts the add-waypoint key back to Space.
		again.DefaultKeyBindings();
		Assert.Equal(KeyCode.Space, again.addWaypoint.key);
	}

	[Fact]
	public void AGrenadeTakenOutForTheTimelineGoesBackIntoItsSlot()
	{
		var smoke = new Weapon { identifier = "Smoke" };
		var flash = new Weapon { identifier = "Flashbang" };
		var layout = new WeaponLayout { grenades = { flash, smoke, flash } };

		Weapon removed;
		// Smoke is in slot 1 of (flash, smoke, flash); the call returns that index and hands out
		// the weapon.
		Assert.Equal(1, layout.RemoveGrenadeSlot("Smoke", out removed));
		// No Smoke is left, so a plain removal reports false.
		Assert.False(layout.RemoveGrenade("Smoke"));
		// Putting the weapon back at index 1 restores the original order.
		layout.SetGrenade(removed, 1);

		Assert.Equal(new[] { flash, smoke, flash }, layout.grenades);
	}

	/// <summary>
	/// A fixed-length event: each instance lasts 2 s.
	/// </summary>
	class Wait : TimeLineEventBase
	{
		protected override float CalculateLength(TimeLine timeLine) { return 2f; }
	}

	[Fact]
	public void ASequenceBegunLaterIsAsLongAsItsEventsAndEndsTheTimelineThen()
	{
		var timeLine = new TimeLine();
		var sequence = new TimeLineSequence { beginTime = 5f };
		sequence.events.Add(new Wait());
		sequence.events.Add(new Wait());
		timeLine.sequences.Add(sequence);
		// The sequence lasts 2 + 2 = 4 s, and since it begins at 5 s the timeline ends at 9 s.
		timeLine.Build();
		Assert.Equal(4f, sequence.length);
		Assert.Equal(9f, timeLine.length);
	}

	[Fact]
	public void AnUnselectedPathsColourIsLighterAndPaler()
	{
		// For (0.8, 0.2, 0.2): max 0.8, min 0.2, so l = 0.5, s = 0.6/(1 - |2·0.5 - 1|) = 0.6, and
		// the hue of pure red is 0.
		ColorHSL c = new Color(0.8f, 0.2f, 0.2f);
		Assert.Equal(0f, c.h, 4);
		Assert.Equal(0.6f, c.s, 4);
		Assert.Equal(0.5f, c.l, 4);
		c.l += 0.2f;
		c.s -= 0.35f;
		// With l = 0.7 and s = 0.25: chroma = (1 - |1.4 - 1|)·0.25 = 0.15 and m = 0.7 - 0.075 =
		// 0.625, so r = 0.775 and g = b = 0.625.
		Color lighter = c;
		Assert.Equal(0.775f, lighter.r, 3);
		Assert.Equal(0.625f, lighter.g, 3);
		Assert.Equal(0.625f, lighter.b, 3);
	}
}
