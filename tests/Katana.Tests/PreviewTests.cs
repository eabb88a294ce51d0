/*
 * Drives the whole app through scripted UI commands. Each test logs in, creates a strategy on a
 * map, places players by clicks, opens the preview and scrubs its timeline slider. It then checks
 * avatar positions, facing, dumped UI text, per-waypoint errors and the validity of the strategy.
 * Helpers wrap the recurring command sequences. Timings in the assertions are derived from
 * waypoint distances divided by the preview's walking speeds plus each action's fixed duration, so
 * the expected numbers follow the layout that the clicks produced.
 */
using System.Linq;
using UnityEngine;
using WaypointActions;
using Xunit;

public class PreviewTests
{
	public PreviewTests()
	{
		// Starts the app fresh for every test.
		App.Start(true);
	}

	// Logs in, creates a strategy on the map (de_dust2 first) and waits for the builder.
	static void Builder(MapList map = MapList.de_dust2)
	{
		// Logs in by email and waits until the online home page is active.
		App.Run("click UI/Login_Page/OnFSM_Button_LoginEmail", "type UI/DialogLogin_Page/email player@example.com", "type UI/DialogLogin_Page/password katana", "click UI/DialogLogin_Page/OnFSM_Button_Login");
		App.WaitFor(() => App.Active("Katana/main/Home/Online"));
		// The map enum's integer value serves as the dropdown index; the frame commands give the
		// pages time to open before the next command.
		App.Run("click UI/MainLoggedIn_Page/btnCreateStrategy", "frame 2", "type UI/DialogStrategy_Page/strategyname Mine", "select UI/DialogStrategy_Page/mapSelectObject/mapSelectDropdown " + (int)map, "click UI/DialogStrategy_Page/OnFSM_Button_Create");
		App.WaitFor(() => App.Active("Katana/main/Editor/Builder"));
		App.Run("frame 3");
	}

	// Adds a player of the side with a waypoint at each point (x z pairs) and answers its path.
	static Path AddPlayer(string side, params string[] points)
	{
		// `side` selects the AddPath button for CT or T.
		App.Run("click UI/Edit_Page/OnFSM_Button_AddPath" + side);
		foreach (var point in points)
			App.Run("mouse " + point.Replace(" ", " 0 "), "tap 1");
		// The new player is the selected path right after the clicks.
		return StrategyManager.instance.selectedPath;
	}

	static void Preview()
	{
		App.Run("click UI/EditorBuilder_Page/OnFSM_Button_Preview", "frame 2");
	}

	static string Slide(float time)
	{
		// Moves the timeline slider to `time` and returns the dumped state of the preview objects
		// and the viewer page, for text assertions.
		return App.Run("slide UI/EditorViewer_Page/OnTimeLineSliderChanged " + time, "show PreviewManager", "show UI/EditorViewer_Page");
	}

	static float Time()
	{
		return PreviewManager.instance.timeLineSlider.value;
	}

	static Vector3 Avatar(string side, int player = 1)
	{
		// Avatars are found by name as "Player n" under the side's container in PreviewManager.
		return GameObject.Find("PreviewManager/" + side + "/Player " + player).transform.position;
	}

	static float Facing()
	{
		// The yaw in degrees of the first CT avatar.
		return GameObject.Find("PreviewManager/CT/Player 1").transform.eulerAngles.y;
	}

	static Player Playing(Path path)
	{
		// Maps a builder path to the player the preview plays for it.
		return PreviewManager.instance.players[path].player;
	}

	// A second player of the side from the spawn point to a waypoint beside the given one (a click there would pick that waypoint).
	static Path Partner(string side, string spawn, Vector3 beside)
	{
		Path partner = AddPlayer(side, spawn);
		// The waypoint is added in code, 1 unit along z from the given one, because a click at
		// that spot would select the existing waypoint.
		partner.AddWaypoint(beside + new Vector3(0f, 0f, 1f));
		App.Run("frame");
		return partner;
	}

	static void Back()
	{
		App.Run("click UI/EditorViewer_Page/Preview/OnFSM_Button_Builder", "frame 2");
	}

	static Vector3 At(Path path, int waypoint)
	{
		return path.waypoints[waypoint].transform.position;
	}

	[Fact]
	public void ThePreviewSetsAvatarsOnTheirPathsPlaysAtTheChosenSpeedAndTheBuilderRemovesThem()
	{
		Builder();
		Path ct = AddPlayer("CT", "-30 -30", "-30 -10");
		Path t = AddPlayer("T", "30 30", "30 20");
		// Before the preview, the builder's valid text is not active.
		Assert.False(App.Active("EditorBuilder_Page/text_valid"));
		Preview();

		string shown = App.Run("show UI/EditorViewer_Page");
		// At time 0 each avatar stands on its first waypoint.
		Assert.Equal(At(ct, 0), Avatar("CT"));
		Assert.Equal(At(t, 0), Avatar("T"));
		float length = PreviewManager.instance.timeLine.length;
		// The timeline lasts as long as the CT walk at 5 units per second, within 0.01 s.
		Assert.InRange(length, (At(ct, 1) - At(ct, 0)).magnitude / 5f - 0.01f, (At(ct, 1) - At(ct, 0)).magnitude / 5f + 0.01f);
		Assert.Contains("lengthText [Text \"" + DateTimeExtensions.ToString(System.TimeSpan.FromSeconds(length), "mm:ss.f") + "\"]", shown);
		Assert.Contains("timeText [Text \"00:00.0\"]", shown);

		shown = Slide(1f);
		// After 1 s both avatars have covered 5 units.
		Assert.InRange((Avatar("CT") - At(ct, 0)).magnitude, 4.99f, 5.01f);
		Assert.InRange((Avatar("T") - At(t, 0)).magnitude, 4.99f, 5.01f);
		Assert.Contains("timeText [Text \"00:01.0\"]", shown);

		// From time 0, with the speed slider at 1, two seconds of playing advance the timeline by
		// about one second.
		App.Run("slide UI/EditorViewer_Page/OnTimeLineSliderChanged 0", "click UI/EditorViewer_Page/OnFSM_Button_MenuSpeed", "slide UI/EditorViewer_Page/speedSlider 1", "toggle UI/EditorViewer_Page/OnFSM_Toggle_Play on", "wait 2");
		Assert.True(App.Active("Katana/menus/Menu/Speed"));
		Assert.InRange(Time(), 0.9f, 1.1f);
		// Pausing stops the timeline: another second of waiting leaves it at about 1.
		App.Run("toggle UI/EditorViewer_Page/OnFSM_Toggle_Play off", "wait 1");
		Assert.InRange(Time(), 0.9f, 1.1f);

		// Quick play from about 1 s reaches about 2 s after half a second of waiting.
		App.Run("click UI/EditorViewer_Page/OnFSM_Button_QuickPlay", "wait 0.5");
		Assert.InRange(Time(), 1.9f, 2.2f);
		App.Run("wait 1");
		// Playing stops at the timeline's length, with the avatar on its last waypoint and the
		// play toggle off.
		Assert.Equal(length, Time());
		Assert.True(At(ct, 1) == Avatar("CT"), Avatar("CT").ToString());
		Assert.Contains("playPlauseToggle [Toggle off]", App.Run("show UI/EditorViewer_Page"));

		Assert.True(StrategyManager.instance.strategy.isValid);
		// Tab after closing the speed menu returns to the builder, which shows the strategy as
		// valid and no longer holds preview avatars.
		App.Run("click UI/Katana/menus/Menu/Speed/Close", "key Tab", "frame 2");
		Assert.True(App.Active("Katana/main/Editor/Builder"));
		Assert.True(App.Active("EditorBuilder_Page/text_valid"));
		Assert.DoesNotContain("Player 1", App.Run("show PreviewManager"));
	}

	static string Errors(string side)
	{
		return App.Run("show StrategyManager/" + side + "/Player 1");
	}

	[Fact]
	public void ACautiousPlayerHoldsWithACountdownThenWalksSlowerFacingItsWay()
	{
		Builder();
		Path ct = AddPlayer("CT", "-30 -30", "-30 -20");
		ct.waypoints[0].behaviour = PlayerBehaviour.Cautious;
		ct.waypoints[0].AddAction(new HoldPosition { waitTime = 3f });
		Preview();

		// The length is the 3 s hold plus the walk at cautious speed.
		float walk = (At(ct, 1) - At(ct, 0)).magnitude / PreviewManager.instance.cautiousSpeed;
		Assert.InRange(PreviewManager.instance.timeLine.length, 3f + walk - 0.01f, 3f + walk + 0.01f);
		Slide(1.2f);
		// At 1.2 s, 1.8 s of the hold remain and the countdown shows 2 while the avatar stays put.
		Assert.Contains("[TextMesh \"Hold: 2\"]", App.Run("show StrategyManager/CT/Player 1/Waypoint 1/CountDownText"));
		Assert.Equal(At(ct, 0), Avatar("CT"));

		Slide(5f);
		// At 5 s the avatar has walked 2 s (5 minus the 3 s hold) at cautious speed.
		Assert.InRange((Avatar("CT") - At(ct, 0)).magnitude, 2f * PreviewManager.instance.cautiousSpeed - 0.01f, 2f * PreviewManager.instance.cautiousSpeed + 0.01f);
		Vector3 way = At(ct, 1) - At(ct, 0);
		// The yaw matches atan2(x, z) of the walking direction within half a degree.
		Assert.InRange(Mathf.Abs(Mathf.DeltaAngle(GameObject.Find("PreviewManager/CT/Player 1").transform.eulerAngles.y, Mathf.Atan2(way.x, way.z) * Mathf.Rad2Deg)), 0f, 0.5f);
		// Once the hold is over, the waypoint's countdown text is gone.
		Assert.DoesNotContain("CountDownText", App.Run("show StrategyManager/CT/Player 1/Waypoint 1"));
	}

	[Fact]
	public void AHeldGrenadeFliesAndPlaysItsEffectWhileAMissingOneFailsAndTakesNoTime()
	{
		Builder();
		Path ct = AddPlayer("CT", "-30 -30", "-30 -20");
		// The layout has a Smoke but no Flashbang, so only the first throw can succeed.
		ct.defaultPlayerSettings.layout.grenades.Add(StaticData.instance.GetWeaponById("Smoke"));
		ct.waypoints[0].AddAction(new ThrowGranade { grenadeId = "Smoke", target = new Vector3(-20f, 0f, -30f) });
		ct.waypoints[0].AddAction(new ThrowGranade { grenadeId = "Flashbang", target = new Vector3(-30f, 0f, -40f) });
		Preview();

		// One throw delay plus the walk puts the avatar on waypoint 2, which shows that the failed
		// Flashbang adds no time.
		Slide(ThrowGranade.throwDelay + (At(ct, 1) - At(ct, 0)).magnitude / PreviewManager.instance.normalSpeed);
		Assert.Equal(At(ct, 1), Avatar("CT"));
		Assert.Contains("You don't have this grenade.", Errors("CT"));
		Assert.False(StrategyManager.instance.strategy.isValid);

		Slide(0.25f);
		// At 0.25 s the avatar is part way through turning toward the smoke's target, at about 45
		// degrees.
		Assert.InRange(GameObject.Find("PreviewManager/CT/Player 1").transform.eulerAngles.y, 44f, 46f);
		string shown = Slide(0.6f);
		// A grenade is in flight at 0.6 s; by 3 s it has landed and the smoke effect sits at the
		// target.
		Assert.Contains("Grenade(Clone)", shown);
		shown = Slide(3f);
		Assert.DoesNotContain("Grenade(Clone)", shown);
		Assert.Equal(new Vector3(-20f, 0f, -30f), GameObject.Find("PreviewManager/CT/GrenadeSmoke(Clone)").transform.position);
		// By 20 s the smoke effect is gone.
		Assert.DoesNotContain("GrenadeSmoke", Slide(20f));
	}

	[Fact]
	public void ThePlantSwitchesTheCountdownToTheBombAndTheDefuseTakesLessWithAKit()
	{
		Builder();
		Path t = AddPlayer("T", "30 30", "0 30");
		Path ct = AddPlayer("CT", "-30 -30", "0 20");
		// a click beside the bomb would pick the other player's waypoint
		ct.waypoints[1].transform.position = At(t, 1) + new Vector3(0.5f, 0f, 0f);
		// The T player plants at his second waypoint.
		t.waypoints[1].AddAction(new PutDownBomb { setBomb = true });
		var defuse = new PickUpBomb();
		ct.waypoints[1].AddAction(defuse);
		// A plant ordered for the CT player produces the "no-go for CT" error below.
		ct.waypoints[0].AddAction(new PutDownBomb());
		Preview();

		// The plant finishes after the T walk plus the set time.
		float plant = (At(t, 1) - At(t, 0)).magnitude / PreviewManager.instance.normalSpeed + PutDownBomb.setTime;
		Assert.InRange(PreviewManager.instance.bombPlantTime, plant - 0.01f, plant + 0.01f);
		// Without a kit the defuse lasts 10 s.
		Assert.Equal(10f, PreviewManager.instance.actionToTimeLine[defuse].length);
		Assert.Contains("It's a no-go for CT team.", Errors("CT"));
		// At 1 s the round countdown shows 01:54; after the plant it switches to the bomb's
		// countdown.
		Assert.Contains("countDown [Text \"01:54\"]", Slide(1f));
		Assert.Contains("countDown [Text \"00:39\"]", Slide(plant + 1f));
		// Half a second past the end of the bomb's countdown is when an explosion would show.
		float explosion = plant + StrategyManager.instance.strategy.bombCountdownDuration + 0.5f;
		// defused before the countdown ends: no explosion
		Assert.DoesNotContain("BombExplosion(Clone)", Slide(explosion));

		// Returns to the builder to give the CT player a kit.
		App.Run("click UI/EditorViewer_Page/Preview/OnFSM_Button_Builder", "frame 2");
		ct.defaultPlayerSettings.layout.kit = true;
		Preview();
		// With the kit the defuse takes 5 s.
		Assert.Equal(5f, PreviewManager.instance.actionToTimeLine[defuse].length);

		Back();
		// With CT 5 units from the bomb, the defuse fails and the bomb explodes.
		ct.waypoints[1].transform.position = At(t, 1) + new Vector3(5f, 0f, 0f);
		Preview();
		Assert.Contains("The bomb is elsewhere.", Errors("CT"));
		Assert.Contains("BombExplosion(Clone)", Slide(explosion));
	}

	[Fact]
	public void AKillEndsTheEnemysTimelineThereAndHisBombDropsWhereHeWas()
	{
		Builder();
		Path ct = AddPlayer("CT", "-30 -30", "-30 -20");
		Path t = AddPlayer("T", "30 30", "30 10");
		// The kill is ordered at CT's second waypoint against target 0.
		ct.waypoints[1].AddAction(new KillTarget { playerId = 0 });
		Preview();

		// The kill happens when CT reaches waypoint 2, after the walk time at normal speed.
		float kill = (At(ct, 1) - At(ct, 0)).magnitude / PreviewManager.instance.normalSpeed;
		Slide(kill - 0.5f);
		Assert.False(t.isDead);
		Assert.True(t.hasBomb);
		string roster = App.Run("show UI/EditorViewer_Page/tPaths", "show UI/EditorViewer_Page/ctPaths");
		// Before the kill only the bomb flag shows among the roster markers.
		Assert.Equal(new[] { "hasBomb" }, new[] { "isDead", "hasBomb", "hasHostage" }.Where(roster.Contains));
		string shown = Slide(kill + 1f);
		Assert.Contains("isDead", App.Run("show UI/EditorViewer_Page/tPaths"));
		Vector3 fallen = Avatar("T");
		// The T avatar stops where it was at the kill, kill × normal speed from its start.
		Assert.InRange((fallen - At(t, 0)).magnitude, kill * PreviewManager.instance.normalSpeed - 0.1f, kill * PreviewManager.instance.normalSpeed + 0.1f);
		Assert.True(t.isDead);
		Assert.False(t.hasBomb);
		// The bomb drops within 0.1 of the fallen avatar.
		Assert.InRange((GameObject.Find("PreviewManager/T/Bomb(Clone)").transform.position - fallen).magnitude, 0f, 0.1f);

		// Sliding back to 0 undoes the kill and returns the bomb.
		Slide(0f);
		Assert.False(t.isDead);
		Assert.True(t.hasBomb);
	}

	[Fact]
	public void ABoostWaitsForThePartnerThenLiftsThePlayerToTheNextWaypointAndWithoutAPartnerShowsItsMessage()
	{
		Builder();
		Path ct = AddPlayer("CT", "-33 -33", "-40 -40", "-40 -30");
		// The partner walks from its own spawn to 1 unit beside CT's second waypoint.
		Path partner = Partner("CT", "-26 -26", At(ct, 1));
		ct.waypoints[1].AddAction(new BoostPlayer());
		Preview();

		float meet = (At(partner, 1) - At(partner, 0)).magnitude / PreviewManager.instance.normalSpeed;
		// The timeline is the partner's walk plus half a second of lift.
		Assert.InRange(PreviewManager.instance.timeLine.length, meet + 0.49f, meet + 0.51f);
		Slide(meet - 0.3f);
		// Before the partner arrives, CT waits on waypoint 2.
		Assert.Equal(At(ct, 1), Avatar("CT"));
		Slide(meet + 0.25f);
		// A quarter second into the lift, CT is halfway to waypoint 3.
		Assert.InRange((Avatar("CT") - Vector3.Lerp(At(ct, 1), At(ct, 2), 0.5f)).magnitude, 0f, 0.05f);
		Slide(meet + 2f);
		Assert.Equal(At(ct, 2), Avatar("CT"));
		// The partner stays where it stopped.
		Assert.Equal(At(partner, 1), Avatar("CT", 2));
		Assert.True(StrategyManager.instance.strategy.isValid);

		Back();
		// With the partner 5 units away, the boost fails with its message and CT stays on waypoint
		// 2.
		partner.waypoints[1].transform.position = At(ct, 1) + new Vector3(0f, 0f, -5f);
		Preview();
		Slide(10f);
		Assert.Equal(At(ct, 1), Avatar("CT"));
		Assert.Contains("You cannot boost, no buddy around.", Errors("CT"));
		Assert.False(StrategyManager.instance.strategy.isValid);
	}

	[Fact]
	public void ASuperJumpMovesThePlayerToTheNextWaypointButNotFromTheLast()
	{
		Builder();
		Path ct = AddPlayer("CT", "-30 -30", "-30 -20", "-20 -20");
		ct.waypoints[1].AddAction(new TeleportPlayer());
		ct.waypoints[2].AddAction(new TeleportPlayer());
		Preview();

		float walk = (At(ct, 1) - At(ct, 0)).magnitude / PreviewManager.instance.normalSpeed;
		Slide(walk + 0.25f);
		// A quarter second after arrival, the jump is halfway to the next waypoint.
		Assert.InRange((Avatar("CT") - Vector3.Lerp(At(ct, 1), At(ct, 2), 0.5f)).magnitude, 0f, 0.05f);
		Slide(walk + 2f);
		Assert.Equal(At(ct, 2), Avatar("CT"));
		// The jump ordered on the last waypoint has no next waypoint and reports an error.
		Assert.Contains("You cannot super jump on the last waypoint.", Errors("CT"));
	}

	[Fact]
	public void ARescueAtTheHostageTakesFourSecondsOrOneWithAKitThenThePlayerHasTheHostage()
	{
		// cs_office is used for the hostage.
		Builder(MapList.cs_office);
		Path ct = AddPlayer("CT", "-30 -30", "0 30", "0 20");
		var rescue = new Rescue();
		ct.waypoints[1].AddAction(rescue);
		Preview();

		float walk = (At(ct, 1) - At(ct, 0)).magnitude / PreviewManager.instance.normalSpeed;
		// Without a kit the rescue lasts `rescueTime`.
		Assert.Equal(Rescue.rescueTime, PreviewManager.instance.actionToTimeLine[rescue].length);
		// At walk + 3.9 s the avatar is at the hostage, but the hostage is not yet taken.
		Slide(walk + 3.9f);
		Assert.InRange((Avatar("CT") - At(ct, 1)).magnitude, 0f, 0.01f);
		Assert.False(Playing(ct).hasHostage);
		Slide(walk + 4.1f);
		Assert.True(Playing(ct).hasHostage);
		// Sliding back to 0 undoes the rescue.
		Slide(0f);
		Assert.False(Playing(ct).hasHostage);

		Back();
		ct.defaultPlayerSettings.layout.kit = true;
		Preview();
		// With a kit the rescue lasts `rescueTimeWithKit`.
		Assert.Equal(Rescue.rescueTimeWithKit, PreviewManager.instance.actionToTimeLine[rescue].length);
	}

	[Fact]
	public void GiveBombPassesTheBombToThePartnerWhenBothAreThere()
	{
		Builder();
		Path t = AddPlayer("T", "30 30", "10 30");
		// The partner starts from its own spawn and walks to 1 unit beside T's second waypoint.
		Path partner = Partner("T", "34.5 25.5", At(t, 1));
		t.waypoints[1].AddAction(new GiveBomb());
		Preview();

		float meet = (At(partner, 1) - At(partner, 0)).magnitude / PreviewManager.instance.normalSpeed;
		// The handover happens when the partner arrives, between meet - 0.1 s and meet + 0.1 s.
		Slide(meet - 0.1f);
		Assert.True(Playing(t).hasBomb);
		Assert.False(Playing(partner).hasBomb);
		Slide(meet + 0.1f);
		Assert.False(Playing(t).hasBomb);
		Assert.True(Playing(partner).hasBomb);
	}

	[Fact]
	public void PeekStrafeAndPeekJumpGoBackAndForthForTheirLength()
	{
		Builder();
		Path ct = AddPlayer("CT", "-30 -30", "-30 -20");
		Vector3 aside = At(ct, 0) + new Vector3(5f, 0f, 0f);
		ct.waypoints[0].AddAction(new SpecialMove { target = aside, length = 2f });
		ct.waypoints[0].AddAction(new SpecialJump { length = 2f });
		Preview();

		// The two moves add 4 s to the walk.
		Assert.InRange(PreviewManager.instance.timeLine.length - (At(ct, 1) - At(ct, 0)).magnitude / PreviewManager.instance.normalSpeed, 3.99f, 4.01f);
		Slide(1f);
		// The strafe reaches its target at 1 s and is back at 2 s.
		Assert.Equal(aside, Avatar("CT"));
		Slide(2f);
		Assert.Equal(At(ct, 0), Avatar("CT"));
		Slide(2.5f);
		// The jump rises 1.5 and lands twice, at 1 s intervals.
		Assert.Equal(At(ct, 0) + Vector3.up * 1.5f, Avatar("CT"));
		Slide(3f);
		Assert.Equal(At(ct, 0), Avatar("CT"));
		Slide(3.5f);
		Assert.Equal(At(ct, 0) + Vector3.up * 1.5f, Avatar("CT"));
		Slide(4f);
		Assert.Equal(At(ct, 0), Avatar("CT"));
	}

	[Fact]
	public void RotateTurnsThePlayerAndStrafeKeepsItsFacingOnTheNextSegment()
	{
		Builder();
		Path ct = AddPlayer("CT", "-30 -30", "-30 -20", "-30 -10");
		ct.waypoints[0].AddAction(new RotatePlayer { angle = 90f });
		ct.waypoints[1].AddAction(new RotatePlayer { angle = 90f, strafe = true });
		Preview();

		float walk = (At(ct, 1) - At(ct, 0)).magnitude / PreviewManager.instance.normalSpeed;
		// Halfway through the first turn the yaw is 45; by 1.5 s the avatar faces its walking
		// direction again.
		Slide(0.25f);
		Assert.InRange(Facing(), 44.5f, 45.5f);
		Slide(1.5f);
		Assert.InRange(Mathf.Abs(Mathf.DeltaAngle(Facing(), 0f)), 0f, 0.5f);
		// A quarter second after reaching waypoint 2, the second turn is again at 45.
		Slide(0.75f + walk);
		Assert.InRange(Facing(), 44.5f, 45.5f);
		Slide(1f + walk + (At(ct, 2) - At(ct, 1)).magnitude / PreviewManager.instance.normalSpeed / 2f);
		Assert.InRange((Avatar("CT") - Vector3.Lerp(At(ct, 1), At(ct, 2), 0.5f)).magnitude, 0f, 0.05f);
		// Halfway along the strafed segment the avatar keeps the 90 degree facing.
		Assert.InRange(Facing(), 89.5f, 90.5f);
	}
}
