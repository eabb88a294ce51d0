/*
 * Drives the strategy builder the way a player would, with console commands through App.Run
 * against the local strategy server that App starts. xUnit builds a new instance for each test, so
 * the constructor gives every test a fresh scene, logged in, on the online home page. Create opens
 * a new strategy in the builder's path mode, and Player finds a path by side and number.
 * ServerData reads back the server's copy of the strategy over its own HTTP session. Assertions
 * check the scene, StrategyManager and the text that "show" prints.
 */
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class BuilderTests
{
	/// <summary>
	/// The trailing slash lets child names be appended directly. TrimEnd drops it when the dialog
	/// object itself is shown.
	/// </summary>
	const string dialog = "UI/DialogStrategy_Page/";

	public BuilderTests()
	{
		// App.Start sets the builder purchase at the server before the scene is built, so the
		// program sees it as bought from its first request.
		App.Start(builderBought: true);
		// The four commands run in order in one call: open the email login, fill both fields, then
		// submit.
		App.Run("click UI/Login_Page/OnFSM_Button_LoginEmail", "type UI/DialogLogin_Page/email player@example.com", "type UI/DialogLogin_Page/password katana", "click UI/DialogLogin_Page/OnFSM_Button_Login");
		// The login answer comes from the server, so frames run until the Online node's object
		// exists.
		App.WaitFor(() => App.Active("Katana/main/Home/Online"));
	}

	// The strategy data the server holds for the strategy the program made last.
	static string ServerData()
	{
		// strategyId is a private static field, so it is read by reflection, with GetValue(null)
		// because there is no instance.
		int id = (int)typeof(PMServer).GetField("strategyId", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		using (var http = new HttpClient())
		{
			string api = "http://127.0.0.1:" + App.port + "/v1.0/";
			// The data request uses a fresh session that logs in first, the same two steps as
			// App.LoggedInSession.
			var session = JsonNode.Parse(http.GetStringAsync(api + "users/session").Result)["body"][0]["session_token"].ToString();
			http.PostAsync(api + "users/login?session_token=" + session, new StringContent("{\"email\":\"player@example.com\",\"password\":\"katana\"}", Encoding.UTF8)).Result.EnsureSuccessStatusCode();
			return http.GetStringAsync(api + "strategies/" + id + "/data?session_token=" + session).Result;
		}
	}

	[Fact]
	public void TheCreateButtonOpensTheStrategyDialogWhichNeedsANameThenMakesTheStrategyOnTheChosenMapAndSide()
	{
		// Two frames let the dialog open before "show" prints its tree. Both text fields start
		// empty.
		string shown = App.Run("click UI/MainLoggedIn_Page/btnCreateStrategy", "frame 2", "show " + dialog.TrimEnd('/'));
		Assert.Contains("strategyname [InputField \"\"]", shown);
		Assert.Contains("strategycomment [InputField \"\"]", shown);
		// The map dropdown offers ten options.
		Assert.Equal(10, GameObject.Find(dialog + "mapSelectObject/mapSelectDropdown").GetComponent<Dropdown>().options.Count);

		// Creating with an empty name is refused. The name field's image is tinted away from
		// white, the CreateNew node stays active and no map is loaded.
		App.Run("click " + dialog + "OnFSM_Button_Create", "frame 2");
		Assert.NotEqual(Color.white, GameObject.Find(dialog + "strategyNameImage").GetComponent<Image>().color);
		Assert.True(App.Active("Katana/main/Home/CreateNew"));
		Assert.Null(GameObject.Find("Map"));

		// Map index 9 is the map whose data later holds cs_italy, and team index 1 gives the
		// Terrorist side asserted below.
		App.Run("type " + dialog + "strategyname Rush B", "type " + dialog + "strategycomment Fast", "select " + dialog + "mapSelectObject/mapSelectDropdown 9", "select " + dialog + "teamSelect 1", "click " + dialog + "OnFSM_Button_Create");
		App.WaitFor(() => App.Active("Katana/main/Editor/Builder/Path"));
		Assert.NotNull(GameObject.Find("Map/Hostages/Hostage"));
		Assert.Equal(PlayerSide.Terrorist, StrategyManager.instance.strategy.side);
		// Saving to the server can lag behind the builder opening, so frames run until the
		// server's data holds the new name.
		App.WaitFor(() => ServerData().Contains("Rush B"));
		Assert.Contains("cs_italy", ServerData());
	}

	// A new strategy on de_dust2, in the builder's path mode.
	static void Create()
	{
		// No map is selected here, so the dropdown keeps its default index.
		App.Run("click UI/MainLoggedIn_Page/btnCreateStrategy", "frame 2", "type " + dialog + "strategyname Mid", "click " + dialog + "OnFSM_Button_Create");
		App.WaitFor(() => App.Active("Katana/main/Editor/Builder/Path"));
		App.Run("wait 1");
	}

	static Path Player(string side, int number)
	{
		// Paths are children named "Player n" under StrategyManager/CT or /T. A missing one makes
		// GetComponent throw on the null from Find.
		return GameObject.Find("StrategyManager/" + side + "/Player " + number).GetComponent<Path>();
	}

	[Fact]
	public void AddedPlayersGetFreeColoursAndTheBombListInTheRostersAndDeletingOneRenumbersTheRest()
	{
		Create();
		// Six CT adds leave only five CT players (asserted below), so the sixth add is turned
		// down.
		for (int i = 0; i < 6; i++)
			App.Run("click UI/Edit_Page/OnFSM_Button_AddPathCT");
		// The second T player comes from the trailer in the T roster. The full CT roster shows no
		// trailer.
		App.Run("click UI/Edit_Page/OnFSM_Button_AddPathT", "frame", "click UI/EditorBuilder_Page/tPaths/items/trailer(Clone)/OnFSM_Button_AddPathT", "frame");

		Assert.Equal(5, GameObject.Find("StrategyManager/CT").transform.childCount);
		// All five CT players get different colours.
		Assert.Equal(5, Enumerable.Range(1, 5).Select(n => Player("CT", n).defaultPlayerSettings.playerColor).Distinct().Count());
		// The first T player gets the bomb, and the latest added path becomes the selection.
		Assert.True(Player("T", 1).defaultPlayerSettings.hasBomb);
		Assert.Same(Player("T", 2), StrategyManager.instance.selectedPath);
		string roster = App.Run("show UI/EditorBuilder_Page/ctPaths");
		Assert.Contains("Player 5", roster);
		Assert.DoesNotContain("trailer", roster);

		// The first item in the CT roster is Player 1, and clicking it moves the selection there.
		App.Run("click UI/EditorBuilder_Page/ctPaths/items/item(Clone)/OnFSM_Button_SelectPath");
		Assert.Same(Player("CT", 1), StrategyManager.instance.selectedPath);

		// Kill targets hold T player indices. After T Player 1 (index 0) is deleted below, the
		// target of index 1 shifts to 0 and the target of the deleted player becomes -1.
		Player("CT", 1).AddWaypoint(new Vector3(-30, 0, -30));
		var killsSecond = new WaypointActions.KillTarget { playerId = 1 };
		var killsFirst = new WaypointActions.KillTarget { playerId = 0 };
		StrategyManager.instance.selectedWaypoint.AddAction(killsSecond);
		StrategyManager.instance.selectedWaypoint.AddAction(killsFirst);

		// Deletes the first T player, the bomb holder. The survivor takes the bomb and is renamed
		// Player 1.
		App.Run("click UI/EditorBuilder_Page/tPaths/items/item(Clone)/OnFSM_Button_SelectPath", "click UI/UIDialogController/ShowPlayer", "frame", "click UI/DialogPlayer_Page/OnFSM_Button_Delete", "frame 2");
		Transform t = GameObject.Find("StrategyManager/T").transform;
		Assert.Equal(1, t.childCount);
		Assert.True(t.GetChild(0).GetComponent<Path>().defaultPlayerSettings.hasBomb);
		Assert.Equal(0, killsSecond.playerId);
		Assert.Equal(-1, killsFirst.playerId);
		Assert.True(App.Active("Katana/dialogs/None"));
		Assert.Equal("Player 1", t.GetChild(0).name);
	}

	[Fact]
	public void RightClicksAddAndInsertWaypointsOnTheGroundAndTheCheckedMistakesShowTheirMessages()
	{
		Create();
		// tap 1 is a right click at the world point set by "mouse". With no path selected it only
		// raises an error popup.
		App.Run("mouse -30 0 -30", "tap 1", "frame");
		Assert.True(App.Active("Katana/popups/Popup/Error_NoPathSelected"));

		// The ground point 0,0,0 lies outside the CT spawn area, so the new CT path gets no
		// waypoint.
		App.Run("click UI/AlertsPage/OnFSM_Button_OK", "click UI/Edit_Page/OnFSM_Button_AddPathCT", "frame", "mouse 0 0 0", "tap 1", "frame");
		Assert.True(App.Active("Katana/popups/Popup/Error_NotInCTSpawnArea"));
		Assert.Empty(StrategyManager.instance.selectedPath.waypoints);

		// Waypoints go at x -30 and then -20, and the right click at -25 falls between them. The
		// list comes out -30, -25, -20, so the click inserted rather than appended.
		App.Run("click UI/AlertsPage/OnFSM_Button_OK", "mouse -30 0 -30", "tap 1", "mouse -20 0 -20", "tap 1", "frame", "mouse -25 0 -25", "frame", "tap 1", "frame");
		var path = StrategyManager.instance.selectedPath;
		Assert.Equal(new[] { -30.0, -25, -20 }, path.waypoints.Select(w => System.Math.Round(w.transform.position.x, 3)));
		// Waypoints sit waypointGap above the ground they were placed on.
		Assert.Equal(StrategyManager.instance.waypointGap, path.waypoints[0].transform.position.y, 3);

		// A left drag from the last waypoint moves it to 0,0,-10, still at waypointGap height.
		// That waypoint is still selected, so Delete removes it.
		App.Run("mouse -20 0 -20", "frame", "drag 0 0 0 -10", "frame");
		Assert.True((new Vector3(0, StrategyManager.instance.waypointGap, -10) - path.waypoints[2].transform.position).magnitude < 0.01f);
		App.Run("key Delete", "frame");
		Assert.Equal(2, path.waypoints.Count);

		// Selecting the first waypoint and pressing Delete only shows an error, and both waypoints
		// stay.
		App.Run("mouse -30 0 -30", "frame", "tap 0", "frame", "key Delete", "frame");
		Assert.True(App.Active("Katana/popups/Popup/Error_CannotDeleteFirstWayoint"));
		Assert.Equal(2, path.waypoints.Count);
	}

	[Fact]
	public void TheStrategyDialogFromTheBuilderCancelsToWhatWasThereAndSavesNameAndComment()
	{
		Create();
		// Typed and selected values only reach the strategy on save. Cancel keeps the old name and
		// side.
		App.Run("click UI/Edit_Page/OnFSM_Button_ShowStrategy", "frame 2", "type " + dialog + "strategyname Long", "select " + dialog + "teamSelect 1", "click " + dialog + "OnFSM_Button_Cancel", "frame");
		Assert.Equal("Mid", StrategyManager.instance.strategy.name);
		Assert.Equal(PlayerSide.CounterTerrorist, StrategyManager.instance.strategy.side);

		// Escape closes the dialog like Cancel.
		App.Run("click UI/Edit_Page/OnFSM_Button_ShowStrategy", "frame 2", "type " + dialog + "strategyname Long", "key Escape", "frame");
		Assert.True(App.Active("Katana/dialogs/None"));
		Assert.Equal("Mid", StrategyManager.instance.strategy.name);

		// The tree is printed before typing, so it shows the current name. Opened from the
		// builder, the dialog has no map dropdown.
		string shown = App.Run("click UI/Edit_Page/OnFSM_Button_ShowStrategy", "frame 2", "show " + dialog.TrimEnd('/'), "type " + dialog + "strategyname Long", "type " + dialog + "strategycomment Slow", "click " + dialog + "OnFSM_Button_Save", "frame");
		Assert.Contains("\"Mid\"", shown);
		Assert.DoesNotContain("mapSelectDropdown", shown);
		Assert.Equal("Long", StrategyManager.instance.strategy.name);
		Assert.Equal("Slow", StrategyManager.instance.strategy.comment);
		Assert.True(App.Active("Katana/dialogs/None"));
	}
}
