using System;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using WaypointActions;
using Xunit;

// Saving, opening strategies, playbooks and lobbies by the website's links, leaving the builder, and a server that fails.
public class ServerFlowTests : IDisposable
{
	/// <summary>
	/// Paths handed to App.Active; popups ends in a slash so that a popup's name can be appended,
	/// as Save does.
	/// </summary>
	const string builder = "Katana/main/Editor/Builder";
	const string viewer = "Katana/main/Editor/Viewer";
	const string popups = "Katana/popups/Popup/";

	// Ends the program, so that its socket does not outlive the test.
	public void Dispose()
	{
		// xUnit disposes each test's instance after the test, so every test ends with this quit.
		PlayerLoop.Quit();
	}

	/// <summary>
	/// Starts the program with the builder bought or not, then logs in; BuildStrategy needs true,
	/// as StartTests shows that a plain start has no create button.
	/// </summary>
	static void LogIn(bool builderBought)
	{
		App.Start(builderBought);
		LogInWithEmail();
	}

	static void LogInWithEmail()
	{
		// "katana" is the password the server accepts here; StartTests shows that another one
		// brings up InfoLoginFailed.
		App.Run("click UI/Login_Page/OnFSM_Button_LoginEmail", "type UI/DialogLogin_Page/email player@example.com", "type UI/DialogLogin_Page/password katana", "click UI/DialogLogin_Page/OnFSM_Button_Login");
		// The server answers the login, so the step waits for the online home instead of asserting
		// at once.
		App.WaitFor(() => App.Active("Katana/main/Home/Online"));
	}

	// A new strategy in the builder: a CT player with two waypoints and a hold, a T player, a note and an area.
	static void BuildStrategy(string name)
	{
		// The two frames let the strategy dialog appear before its fields are typed into.
		App.Run("click UI/MainLoggedIn_Page/btnCreateStrategy", "frame 2", "type UI/DialogStrategy_Page/strategyname " + name, "type UI/DialogStrategy_Page/strategycomment Rush B", "click UI/DialogStrategy_Page/OnFSM_Button_Create");
		App.WaitFor(() => App.Active(builder));
		// Once the CT path is added, each mouse move plus tap places a waypoint at that ground
		// point, so (-30,0,-30) and (-30,0,-10) become waypoints 0 and 1 of the selected path.
		App.Run("click UI/Edit_Page/OnFSM_Button_AddPathCT", "frame", "mouse -30 0 -30", "tap 1", "mouse -30 0 -10", "tap 1", "frame");
		var manager = StrategyManager.instance;
		// Index 1 is the second tap's waypoint; the hold and the Cautious behaviour are set on the
		// manager's objects directly, not through the UI.
		manager.selectedPath.waypoints[1].AddAction(new HoldPosition { waitTime = 3 });
		manager.selectedPath.defaultPlayerSettings.behaviour = PlayerBehaviour.Cautious;
		manager.AddPath(PlayerSide.Terrorist);
		manager.AddCallout(new Vector3(0, 0, 10), "Smoke here", "");
		manager.AddAnnotation(new Vector3(10, 0, 10));
		App.Run("frame 2");
	}

	/// <summary>
	/// Returns the name of the save popup shown, or null when some other popup opened.
	/// </summary>
	static string Save()
	{
		App.Run("click UI/EditorBuilder_Page/OnFSM_Button_SaveStrategy");
		// The wait ends at the first popup of any kind, so the loop below checks which of the
		// three it is.
		App.WaitFor(() => !App.Active("Katana/popups/None"));
		foreach (var popup in new[] { "InfoSaveSuccessAndValid", "InfoSaveSuccessButInvalid", "InfoSaveFailed" })
			if (App.Active(popups + popup))
				return popup;
		return null;
	}

	// The website's link, as the browser hands it to the program's socket once that listens; then the frames of its answers.
	static void SendLink(string link, Func<bool> until)
	{
		App.SendLink(link);
		App.WaitFor(until);
	}

	static string StrategyName()
	{
		return StrategyManager.instance.strategy.name;
	}

	// What a strategy holds, less the icons' scale (it follows the camera) and the validity (the viewer checks it anew).
	static string Content(string serialized)
	{
		// The first alternative removes a "transform_scale" object with no braces inside it, with
		// its trailing comma; the second removes a leading comma with the isValid pair, so the
		// JSON stays well formed. Example: {"n":"a","isValid":true} becomes {"n":"a"}.
		return Regex.Replace(serialized, "\"transform_scale\":\\{[^}]*\\},|,\"isValid\":(true|false)", "");
	}

	/// <summary>
	/// The restart sits in finally, so an assertion failing inside during still leaves the server
	/// listening for the rest of the test and the next one.
	/// </summary>
	static void ServerDown(Action during)
	{
		var server = App.server;
		server.Stop();
		try
		{
			during();
		}
		finally
		{
			server.Start(App.port);
		}
	}

	[Fact]
	public void SaveTellsSavedAndValidSavedButNotValidOrFailedWhenTheServerIsDown()
	{
		LogIn(true);
		BuildStrategy("Saved");
		// A freshly built strategy saves as not valid; the preview round trip below makes the next
		// save valid.
		Assert.Equal("InfoSaveSuccessButInvalid", Save());

		App.Run("click UI/AlertsPage/OnFSM_Button_OK", "click UI/EditorBuilder_Page/OnFSM_Button_Preview", "frame 2", "click UI/EditorViewer_Page/Preview/OnFSM_Button_Builder", "frame 2");
		Assert.Equal("InfoSaveSuccessAndValid", Save());

		App.Run("click UI/AlertsPage/OnFSM_Button_OK");
		// With the server stopped the save reports InfoSaveFailed, and no overlay appears.
		ServerDown(() => Assert.Equal("InfoSaveFailed", Save()));
		Assert.True(App.Active("Katana/overlays/None"));

		// a strategy that could not be created is not saved over the one before
		App.Run("click UI/AlertsPage/OnFSM_Button_OK", "click UI/Edit_Page/OnFSM_Button_ExitBuilder", "click UI/AskSaveStrategyOnExit_Page/OnFSM_Button_NoSave");
		// The new strategy is created while the server is down; after the restart its save still
		// fails.
		ServerDown(() =>
		{
			App.Run("click UI/MainLoggedIn_Page/btnCreateStrategy", "frame 2", "type UI/DialogStrategy_Page/strategyname Unsaved", "click UI/DialogStrategy_Page/OnFSM_Button_Create");
			App.WaitFor(() => App.Active(builder));
		});
		Assert.Equal("InfoSaveFailed", Save());
	}

	[Fact]
	public void EditLinkLoadsTheSavedStrategyIntoTheViewerWithoutTheBuilderAndIntoTheBuilderWithIt()
	{
		LogIn(true);
		BuildStrategy("Linked");
		Save();
		// Kept to compare with what the link loads later.
		string saved = StrategyManager.instance.Serialize();
		// The links address a strategy by id, so the id the save got is read from PMServer's
		// private static strategyId.
		int id = (int)typeof(PMServer).GetField("strategyId", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

		// Restarted without the builder, the edit link opens the viewer instead, with no builder,
		// playbook or lobby captain controls.
		App.Start();
		SendLink("katana://" + App.LoggedInSession() + "/editstrategy/" + id, () => App.Active(viewer + "/View"));
		Assert.True(App.Active(viewer + "/View"));
		Assert.Equal(Content(saved), Content(StrategyManager.instance.Serialize()));
		Assert.Contains("Player 1", App.Run("show StrategyManager/CT"));
		Assert.False(App.Active("EditorViewer_Page/Preview/OnFSM_Button_Builder"));
		Assert.False(App.Active("EditorViewer_Page/Playbook"));
		Assert.False(App.Active("EditorViewer_Page/LobbyCaptain"));

		// Restarted with the builder, a new session opens the same edit link in the builder, and
		// the view link switches to the viewer.
		App.Start(true);
		string session = App.LoggedInSession();
		SendLink("katana://" + session + "/editstrategy/" + id, () => App.Active(builder));
		Assert.True(App.Active(builder + "/Path"));
		SendLink("katana://" + session + "/viewstrategy/" + id, () => App.Active(viewer));
		Assert.True(App.Active(viewer + "/View"));
	}

	[Fact]
	public void PlaybookLinkOpensItsFirstStrategyAndNextAndPreviousWalkItsStrategies()
	{
		App.Start();
		// The playbook opens on its first strategy with the playbook controls and without the
		// captain's.
		SendLink("katana://" + App.LoggedInSession() + "/viewplaybook/1", () => App.Active(viewer));
		Assert.True(App.Active(viewer + "/Playbook"));
		Assert.False(App.Active("EditorViewer_Page/LobbyCaptain"));
		Assert.Equal("Example strategy 1", StrategyName());

		App.Run("click UI/EditorViewer_Page/Playbook/OnFSM_Button_PlaybookNext");
		// Loading the next strategy is asynchronous, so the test waits for its name.
		App.WaitFor(() => StrategyName() == "Example strategy 2");
		// the viewer shows the strategy read while it is open: at the end its CT player stands at his own last waypoint
		App.Run("wait 1", "slide UI/EditorViewer_Page/OnTimeLineSliderChanged 20");
		Assert.True(new Vector3(-10, 0.3f, -30) == GameObject.Find("PreviewManager/CT/Player 1").transform.position);
		// Next pressed on Example strategy 2 leaves it shown a second later.
		App.Run("click UI/EditorViewer_Page/Playbook/OnFSM_Button_PlaybookNext", "wait 1");
		Assert.Equal("Example strategy 2", StrategyName());
		App.Run("click UI/EditorViewer_Page/Playbook/OnFSM_Button_PlaybookPrev");
		App.WaitFor(() => StrategyName() == "Example strategy 1");
		Assert.Equal("Example strategy 1", StrategyName());
		Assert.True(App.Active(viewer + "/Playbook"));
	}

	[Fact]
	public void LobbyLinkOpensAsCaptainWhoseGoPlaysFromTheCurrentTimeAndAsMember()
	{
		App.Start();
		string session = App.LoggedInSession();
		SendLink("katana://" + session + "/viewlobby/1", () => App.Active(viewer));
		Assert.True(App.Active(viewer + "/Lobby/Captain"));
		Assert.Equal("Example strategy 1", StrategyName());

		// The slider is set to time 2 before Go; half a second later the time lies between 2.1 and
		// 4, which shows play went on from 2 and not from the start.
		App.Run("slide UI/EditorViewer_Page/OnTimeLineSliderChanged 2", "click UI/EditorViewer_Page/LobbyCaptain/OnFSM_Button_LobbyCaptainGo", "wait 0.5");
		float time = PreviewManager.instance.timeLineSlider.value;
		Assert.True(PreviewManager.instance.isPlaying);
		Assert.InRange(time, 2.1f, 4f);
		Assert.Contains("[Toggle on]", App.Run("show UI/EditorViewer_Page/playPlauseToggle"));

		App.Run("click UI/EditorViewer_Page/LobbyCaptain/OnFSM_Button_LobbyCaptainNext");
		App.WaitFor(() => StrategyName() == "Example strategy 2");
		App.Run("click UI/EditorViewer_Page/LobbyCaptain/OnFSM_Button_LobbyCaptainPrev");
		App.WaitFor(() => StrategyName() == "Example strategy 1");
		App.Run("wait 1");
		Assert.True(App.Active(viewer + "/Lobby/Captain"));

		// A second lobby link, while the first is open, switches to lobby 2 as a member, without
		// the captain's controls.
		SendLink("katana://" + session + "/viewlobby/2", () => App.Active(viewer + "/Lobby/Member"));
		Assert.True(App.Active(viewer + "/Lobby/Member"));
		Assert.False(App.Active("EditorViewer_Page/LobbyCaptain"));
		Assert.Equal("Example strategy 2", StrategyName());
	}

	[Fact]
	public void ExitingTheBuilderAsksToSaveAndQuittingThereAsksFirst()
	{
		LogIn(true);
		BuildStrategy("Leaving");
		App.Run("click UI/Edit_Page/OnFSM_Button_ExitBuilder");
		// Exiting asks to save; Cancel closes the popup and keeps the builder.
		Assert.True(App.Active(popups + "AskSaveStrategy"));
		App.Run("click UI/AskSaveStrategyOnExit_Page/OnFSM_Button_Cancel");
		Assert.True(App.Active("Katana/popups/None"));
		Assert.True(App.Active(builder));

		// Quit in the builder returns false and asks the same question; after NoSave leads home,
		// Quit returns true.
		Assert.False(PlayerLoop.Quit());
		Assert.True(App.Active(popups + "AskSaveStrategy"));
		App.Run("click UI/AskSaveStrategyOnExit_Page/OnFSM_Button_NoSave");
		Assert.True(App.Active("Katana/main/Home/Online"));
		Assert.True(PlayerLoop.Quit());
	}

	[Fact]
	public void AnUnreachableServerShowsTheNetworkErrorAndAStaleSessionTheLoggedOutOverlayThenLoginWorks()
	{
		App.Start();
		ServerDown(() =>
		{
			// A login with the server stopped ends in the NetworkError overlay, whose text starts
			// with the refused connection, and no popup.
			App.Run("click UI/Login_Page/OnFSM_Button_LoginEmail", "type UI/DialogLogin_Page/email player@example.com", "type UI/DialogLogin_Page/password katana", "click UI/DialogLogin_Page/OnFSM_Button_Login");
			App.WaitFor(() => App.Active("Katana/overlays/Overlay/NetworkError"));
			Assert.Contains("networkError [Text \"Connection refused", App.Run("wait 1", "show UI/Katana/overlays/Overlay/NetworkError"));
			Assert.True(App.Active("Katana/popups/None"));
			// A condition that never holds just lets the wait run; the NetworkError overlay stays.
			SendLink("katana://any-session/viewstrategy/1", () => false);
			Assert.True(App.Active("Katana/overlays/Overlay/NetworkError"));
		});

		// An unknown session in a link brings the LoggedOut overlay and the offline home; an email
		// login then goes online again.
		SendLink("katana://no-longer-known/editstrategy/1", () => App.Active("Katana/overlays/Overlay/LoggedOut"));
		App.Run("wait 1");
		Assert.True(App.Active("Katana/overlays/Overlay/LoggedOut"));
		Assert.True(App.Active("Katana/main/Home/Offline"));
		LogInWithEmail();
		Assert.True(App.Active("Katana/main/Home/Online"));
	}
}
