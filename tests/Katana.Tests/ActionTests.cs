/*
 * These tests drive the whole app through App.Run script commands (click, type, select, slide,
 * mouse, tap, key, frame, wait, show) and then check the waypoints' action lists, which UI states
 * are active and the text that show prints for a subtree. The helpers build the common start: log
 * in, create a strategy, place waypoints by right taps and open one. Each step must wait for the
 * state that the next click needs, so the helpers wait, or run frames, before going on.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ActionTests
{
	/// <summary>
	/// This prefix is joined with panel and button names to form the floater's UI paths, for
	/// example floater + "AddAction/Hold".
	/// </summary>
	const string floater = "UI/Katana/floaters/Waypoint/";

	/// <summary>
	/// xUnit makes a new instance for each test, so every test starts from its own App.Start.
	/// </summary>
	public ActionTests()
	{
		App.Start(builderBought: true);
	}

	// A new strategy on the map of that index (0 de_dust2, 8 cs_office), in path mode.
	static void NewStrategy(int map)
	{
		// The later clicks need the logged-in home page, so the helper waits until it is online.
		App.Run("click UI/Login_Page/OnFSM_Button_LoginEmail", "type UI/DialogLogin_Page/email player@example.com", "type UI/DialogLogin_Page/password katana", "click UI/DialogLogin_Page/OnFSM_Button_Login");
		App.WaitFor(() => App.Active("Katana/main/Home/Online"));
		// select takes the dropdown index that the caller passes as map. The helper returns only
		// once path mode is active, which every caller relies on.
		App.Run("click UI/MainLoggedIn_Page/btnCreateStrategy", "frame 2", "type UI/DialogStrategy_Page/strategyname Mine", "select UI/DialogStrategy_Page/mapSelectObject/mapSelectDropdown " + map, "click UI/DialogStrategy_Page/OnFSM_Button_Create");
		App.WaitFor(() => App.Active("Katana/main/Editor/Builder/Path"));
	}

	// A new de_dust2 strategy with a T player of three waypoints; the third, at (20,0,30), is right-tapped open in path mode.
	static Waypoint ThirdWaypointOpen()
	{
		NewStrategy(0);
		// Three right taps on the ground at y 0 place waypoints at (30,0,30), (25,0,30) and
		// (20,0,30). The fourth right tap, at y 0.3 over the third waypoint, opens that waypoint
		// instead of adding another.
		App.Run("click UI/Edit_Page/OnFSM_Button_AddPathT", "mouse 30 0 30", "tap 1", "mouse 25 0 30", "tap 1", "mouse 20 0 30", "tap 1", "mouse 20 0.3 30", "tap 1", "frame 2");
		return GameObject.Find("StrategyManager/T/Player 1/Waypoint 3").GetComponent<Waypoint>();
	}

	static string[] Actions(Waypoint waypoint)
	{
		// The names come in the waypoint's action order, which the array asserts compare against.
		return waypoint.AllActions().Select(a => a.displayName).ToArray();
	}

	// Right-taps the waypoint at (x,z) open and clicks each action's button and OK in the floater's add-action panels.
	static void AddThroughPanels(float x, float z, params string[] types)
	{
		App.Run("mouse " + x + " 0.3 " + z, "tap 1");
		foreach (string type in types)
		{
			// Types that start with "Bomb" go through the bomb panel: "BombPlant" uses
			// AddActionBomb, while "Kill" and "Rescue" use AddAction.
			string panel = type.StartsWith("Bomb") ? "AddActionBomb" : "AddAction";
			// Each type takes three clicks: open the panel, pick the type, then confirm OK on that
			// type's Action panel.
			App.Run("click UI/UIFloaterController/ShowWaypointEdit" + panel, "click " + floater + panel + "/" + type, "click " + floater + "Action/type/" + type + "/OK");
		}
		App.Run("frame 2");
	}

	// A CT player of two waypoints from the CT spawn: (-30,0,-30) and (x,0,z).
	static Waypoint CTPath(float x, float z)
	{
		// The first tap is at the CT spawn, so the waypoint that comes back is the second one, at
		// (x,0,z).
		App.Run("click UI/Edit_Page/OnFSM_Button_AddPathCT", "wait 1", "mouse -30 0 -30", "tap 1", "mouse " + x + " 0 " + z, "tap 1", "frame 2");
		return GameObject.Find("StrategyManager/CT/Player 1/Waypoint 2").GetComponent<Waypoint>();
	}

	[Fact]
	public void FloaterPanelsAddActionsWithTheirValuesAndTargetsAndEditOneInPlace()
	{
		Waypoint waypoint = ThirdWaypointOpen();
		Assert.True(App.Active("Katana/floaters/Waypoint/Edit"));

		// The hold duration comes from the slider (5). Incendiary is added, then Molotov, and a
		// left tap at (10,0,10) gives the grenade's target.
		App.Run("click UI/UIFloaterController/ShowWaypointEditAddAction", "click " + floater + "AddAction/Hold", "slide " + floater + "Action/type/Hold/duration 5", "click " + floater + "Action/type/Hold/OK",
			"click UI/UIFloaterController/ShowWaypointEditAddActionGrenade", "click " + floater + "AddActionGrenade/GrenadeIncendiary", "click " + floater + "Action/type/GrenIncendiary/OK",
			"click UI/UIFloaterController/ShowWaypointEditAddActionGrenade", "click " + floater + "AddActionGrenade/GrenadeMolotov", "click " + floater + "Action/type/GrenMolotov/OK", "mouse 10 0 10", "tap 0", "frame 2");
		// Three adds leave two actions: the Molotov stands where the incendiary was, and no third
		// action is kept.
		Assert.Equal(new[] { "Hold position", "Grenade Molotov" }, Actions(waypoint));
		// The precision argument 1 compares to one decimal place, so the target's z must round to
		// 10.0.
		Assert.Equal(10f, waypoint.GetAction<WaypointActions.ThrowGranade>().target.z, 1);

		// "Action 1" is the hold. Editing it must change its value in place, so the count stays 2
		// and the wait becomes 9.
		App.Run("click UI/UIFloaterController/ShowWaypointEditModifyAction", "click " + floater + "ModifyAction/Action 1", "slide " + floater + "Action/type/Hold/duration 9", "click " + floater + "Action/type/Hold/OK");
		Assert.Equal(2, waypoint.actionCount);
		Assert.Equal(9f, waypoint.GetAction<WaypointActions.HoldPosition>().waitTime);
	}

	[Fact]
	public void BehaviourPanelSetsTheWaypointAndTheFollowingOnesThatSharedItsBehaviour()
	{
		Waypoint third = ThirdWaypointOpen();
		Waypoint first = third.parent.waypoints[0];
		// A right tap at (25,0.3,30) opens the second waypoint before Fast is clicked.
		App.Run("mouse 25 0.3 30", "tap 1", "click UI/UIFloaterController/ShowWaypointEditBehaviour", "click " + floater + "Behavior/Fast");

		// The third waypoint shared the second's Normal behaviour, so it follows to Fast; the
		// first does not.
		Assert.Equal(new[] { PlayerBehaviour.Normal, PlayerBehaviour.Fast, PlayerBehaviour.Fast }, third.parent.waypoints.Select(w => w.behaviour));
		Assert.Equal(PlayerBehaviour.Normal, first.behaviour);
	}

	[Fact]
	public void OlderPopupsTakeATargetClickOnceListSelectAndDeleteActions()
	{
		Waypoint waypoint = ThirdWaypointOpen();
		string grenades = App.Run("show UI/AddActionPopup_Page");
		Assert.Contains("OnFSM_Button_GrenadeMolotov", grenades);
		Assert.DoesNotContain("OnFSM_Button_GrenadeIncendietary", grenades);
		// The left tap at (10,0,10) is the smoke's target, and the editor must stay in path mode
		// afterwards.
		App.Run("click UI/AddActionPopup_Page/OnFSM_Button_GrenadeSmoke", "mouse 10 0 10", "tap 0", "frame 2");
		Assert.Equal(new[] { "Grenade Smoke" }, Actions(waypoint));
		Assert.True(App.Active("Katana/main/Editor/Builder/Path"));
		// A right tap reopens the third waypoint. The strafe's target tap at (15,0,25) must leave
		// its length at the default of a new SpecialMove.
		App.Run("mouse 20 0.3 30", "tap 1", "frame 2", "click UI/AddActionPopup_Page/OnFSM_Button_SpecialStrafe", "mouse 15 0 25", "tap 0", "frame 2");
		Assert.Equal(new WaypointActions.SpecialMove().length, waypoint.AllActions().OfType<WaypointActions.SpecialMove>().Single().length);

		string shown = App.Run("mouse 20 0.3 30", "tap 1", "frame 2", "show UI/EditActionPopup_Page/actionContainer");
		Assert.Contains("[Text \"Grenade Smoke\"]", shown);
		// Toggling the listed item on selects the smoke, and Delete removes it.
		App.Run("toggle UI/EditActionPopup_Page/actionContainer/actions/items/item(Clone)/OnFSM_Button_OnSelectAction on", "click UI/EditActionPopup_Page/OnFSM_Button_DeleteAction");
		Assert.Equal(new[] { "Peek-strafe" }, Actions(waypoint));
		// the smoke's target is gone with it: a right tap there adds a waypoint
		App.Run("click UI/Katana/floaters/Waypoint/Close", "mouse 10 0 10", "frame", "tap 1", "frame");
		// The count is the three placed waypoints plus the one that the right tap adds.
		Assert.Equal(4, waypoint.parent.waypoints.Count);
	}

	[Fact]
	public void HotkeysInPathModeAddAtTheCursorOnce()
	{
		Waypoint waypoint = ThirdWaypointOpen();
		// A left tap selects the third waypoint, and the cursor then moves to (0,0,40). Each key
		// press must add just once: four actions and one more waypoint.
		App.Run("click " + floater + "Close", "mouse 20 0.3 30", "tap 0", "mouse 0 0 40", "key H", "key Alpha1", "key Alpha5", "key R", "key Space", "frame 2");

		Assert.Equal(new[] { "Hold position", "Grenade High Explosive", "Grenade Molotov", "Set angle" }, Actions(waypoint));
		Assert.Equal(4, waypoint.parent.waypoints.Count);
	}

	[Fact]
	public void ANinthActionIsRefusedAndActionsOutOfPlaceShowTheirMessage()
	{
		Waypoint waypoint = ThirdWaypointOpen();
		// Plant and boost are set on a waypoint away from a bomb site and with no buddy. With
		// eight hold keys after them, the adds go past the limit.
		App.Run("click UI/UIFloaterController/ShowWaypointEditAddActionBomb", "click " + floater + "AddActionBomb/BombPlant", "click " + floater + "Action/type/BombPlant/OK",
			"click UI/UIFloaterActionController/SetActionBoost", "click " + floater + "Close", "mouse 20 0.3 30", "tap 0");
		for (int i = 0; i < 8; i++)
			App.Run("key H");
		string shown = App.Run("frame 2", "show StrategyManager/T/Player 1/Waypoint 3");

		// Ten adds give eight actions and eight icons, so each add past the eighth is refused.
		Assert.Equal(8, waypoint.actionCount);
		Assert.Equal(8, shown.Split('\n').Count(l => l.Contains("IconTemplate(Clone)")));
		// The text from show writes line breaks as \n, so the expected string holds an escaped \\n
		// between the two messages.
		Assert.Contains("You must plant the bomb in a bomb area.\\nYou cannot boost, no buddy around.", shown);
	}

	[Fact]
	public void KillTakesAClickOnAnEnemyPathAndShowsWhenItsTargetWasDeleted()
	{
		Waypoint waypoint = ThirdWaypointOpen();
		CTPath(-25, -30);
		AddThroughPanels(20, 30, "Kill");
		Assert.True(App.Active("Katana/main/Editor/Builder/Action/KillTarget"));
		// (-27.5,-30) lies midway between the CT waypoints at (-30,-30) and (-25,-30), so the
		// click falls on the enemy path. The first CT player's id is 0.
		App.Run("mouse -27.5 0.3 -30", "frame 1", "tap 0", "frame 2");
		Assert.Equal(0, waypoint.GetAction<WaypointActions.KillTarget>().playerId);

		// Tapping and double-tapping a CT waypoint opens the player dialog, and Delete removes
		// that player. The T waypoint's kill then shows that its target is gone.
		string shown = App.Run("mouse -25 0.3 -30", "tap 0", "doubletap 0", "click UI/DialogPlayer_Page/OnFSM_Button_Delete", "wait 1", "show StrategyManager/T/Player 1/Waypoint 3");
		Assert.Contains("[TextMesh \"Target was deleted\\n\"]", shown);
	}

	[Fact]
	public void BombActionsFollowTheSideAndRescueTheMapModeAndTheOpenListFollows()
	{
		Waypoint t = ThirdWaypointOpen();
		Waypoint ct = CTPath(-25, -30);
		string[] all = { "BombPickup", "BombDropdown", "BombDefuse", "BombPlant", "Rescue" };
		AddThroughPanels(20, 30, all);
		AddThroughPanels(-25, -30, all);

		// Every type is tried on both sides. T keeps only pickup, drop and plant; CT keeps only
		// defuse; Rescue is kept on neither on this map (index 0).
		Assert.Equal(new[] { "Pick up bomb", "Drop down bomb", "Plant bomb" }, Actions(t));
		Assert.Equal(new[] { "Defuse bomb" }, Actions(ct));
		// The list shows the waypoint opened last, which is CT's, so defuse is listed and plant is
		// not.
		string listed = App.Run("show UI/EditActionPopup_Page/actionContainer");
		Assert.Contains("[Text \"Defuse bomb\"]", listed);
		Assert.DoesNotContain("[Text \"Plant bomb\"]", listed);
	}

	[Fact]
	public void RescueNeedsAHostageNearAndAtMostTwoAreInAStrategy()
	{
		NewStrategy(8);
		Waypoint atHostage = CTPath(0, 30);
		// The first CT waypoint, at the spawn, is far from the hostages. Its rescue is still
		// added, but it shows the message checked below.
		AddThroughPanels(-30, -30, "Rescue");
		AddThroughPanels(0, 30, "Rescue", "Rescue");

		// With the rescue at waypoint 1, the first rescue here makes two. The second is refused
		// with the popup, so this waypoint holds one action.
		Assert.Equal(1, atHostage.actionCount);
		Assert.True(App.Active("Katana/popups/Popup/Error_TooMuchRescued"));
		Assert.Contains("[TextMesh \"There are no hostages here.\\n\"]", App.Run("show StrategyManager/CT/Player 1/Waypoint 1"));
	}
}
