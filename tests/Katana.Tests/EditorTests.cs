using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EditorTests
{
	public EditorTests()
	{
		App.Start(true);
	}

	// Logs in, creates a strategy on de_dust2 and waits for the builder.
	static void Builder()
	{
		App.Run("click UI/Login_Page/OnFSM_Button_LoginEmail", "type UI/DialogLogin_Page/email player@example.com", "type UI/DialogLogin_Page/password katana", "click UI/DialogLogin_Page/OnFSM_Button_Login");
		App.WaitFor(() => App.Active("Katana/main/Home/Online"));
		App.Run("click UI/UIMasterController/StartUIHomeOnlineCreateNew", "frame 2", "type UI/DialogStrategy_Page/strategyname Mine", "click UI/DialogStrategy_Page/OnFSM_Button_Create");
		App.WaitFor(() => App.Active("Katana/main/Editor/Builder"));
		App.Run("frame 3");
	}

	[Fact]
	public void ADoubleClickOnTheSelectedPathOpensThePlayerDialogWhoseDeleteRemovesThePath()
	{
		Builder();
		App.Run("click UI/Edit_Page/OnFSM_Button_AddPathCT", "mouse -30 0 -30", "tap 1", "mouse -30 0 -10", "tap 1", "mouse -30 0 -20", "frame", "doubletap 0", "frame 2");

		string shown = App.Run("show UI/DialogPlayer_Page");
		Assert.True(App.Active("Katana/dialogs/Dialog/Player/General"));
		Assert.Contains("currentPlayerName [Text \"CT Player 1\"]", shown);
		Assert.Contains("hasKitOption", shown);
		Assert.DoesNotContain("hasBombOption", shown);

		App.Run("toggle UI/DialogPlayer_Page/OnFSM_Toggle_TabPresets on", "frame");
		Assert.True(App.Active("Katana/dialogs/Dialog/Player/Roles"));
		App.Run("click UI/DialogPlayer_Page/OnFSM_Button_Delete", "frame");
		Assert.True(App.Active("Katana/dialogs/None"));
		Assert.Empty(StrategyManager.instance.GetAllPaths());
	}

	[Fact]
	public void InNoteModeARightClickAddsANoteThatATapOpensAgainAndTheViewerShowsAsAFloater()
	{
		Builder();
		App.Run("click UI/UIMasterController/SwitchBuilderToNotes", "mouse 0 0 0", "tap 1", "frame 2");
		Assert.True(App.Active("Katana/dialogs/Dialog/Note/Add"));

		App.Run("click UI/DialogNote_Page/OnFSM_Button_Save");
		Assert.True(App.Active("Katana/dialogs/Dialog/Note/Add"));
		Assert.NotEqual(Color.white, GameObject.Find("UI/DialogNote_Page/noteTextValiImage").GetComponent<Image>().color);

		App.Run("type UI/DialogNote_Page/note_text Smoke here", "type UI/DialogNote_Page/note_url example.com/x", "click UI/DialogNote_Page/OnFSM_Button_Save", "frame");
		Assert.True(App.Active("Katana/dialogs/None"));
		var note = Assert.Single(StrategyManager.instance.GetCallouts());
		Assert.Equal("http://example.com/x", note.link);
		Assert.InRange(note.transform.position.z, -1f, 1f);

		App.Run("mouse 0 0 0", "tap 0", "frame 2");
		Assert.True(App.Active("Katana/dialogs/Dialog/Note/Edit"));
		Assert.Contains("[InputField \"Smoke here\"]", App.Run("show UI/DialogNote_Page/note_text"));

		App.Run("click UI/DialogNote_Page/OnFSM_Button_Cancel", "click UI/UIMasterController/SwitchToPreview", "frame 3", "mouse 0 0 0", "tap 0", "frame 2");
		Assert.True(App.Active("Katana/floaters/Note"));
	}

	[Fact]
	public void AFilterHidesItsObjectsAtOnceAndStaysOffInTheNextStart()
	{
		Builder();
		App.Run("toggle UI/Edit_Page/OnFSM_Toggle_ShowFilters on", "frame", "toggle UI/EditFiltersPage/showBombAreas off");
		Assert.True(App.Active("Katana/menus/Menu/Filter"));
		Assert.Null(GameObject.Find("Map/BombAreas"));

		try
		{
			App.Start(true);
			Builder();
			Assert.Null(GameObject.Find("Map/BombAreas"));
			App.Run("toggle UI/Edit_Page/OnFSM_Toggle_ShowFilters on", "frame");
			Assert.Contains("showBombAreas [Toggle off]", App.Run("show UI/EditFiltersPage"));
		}
		finally
		{
			KeyBindings.instance.showBombAreas = true;
			KeyBindings.instance.Serialize();
		}
	}

	[Fact]
	public void TheSettingsDialogSwitchesTabsSetsInvertYAndClosesOnEscape()
	{
		Builder();
		App.Run("toggle UI/Edit_Page/OnFSM_Toggle_ShowConfigure on", "frame 2");
		Assert.True(App.Active("Katana/dialogs/Dialog/Config/Hotkeys"));

		App.Run("toggle UI/DialogConfig_Page/OnFSM_Toggle_TabColors on", "toggle UI/DialogConfig_Page/InvertY on", "frame");
		Assert.True(App.Active("Katana/dialogs/Dialog/Config/Colors"));
		Assert.True(KeyBindings.instance.invertY);
		Assert.Equal(-1f, KeyBindings.instance.perspectiveYFactor);

		App.Run("key Escape");
		Assert.True(App.Active("Katana/dialogs/None"));
		KeyBindings.instance.invertY = false;
	}

	[Fact]
	public void TheViewTogglesBetweenTopDownAnd3DAndBackToTopDown()
	{
		Builder();
		Assert.True(Camera.main.orthographic);

		App.Run("toggle UI/Edit_Page/OnFSM_Toggle_3DView on", "frame 30");
		Assert.False(Camera.main.orthographic);
		App.Run("click UI/Edit_Page/OnFSM_Button_3DTopDown", "frame 30");
		Assert.Equal(90f, Camera.main.transform.eulerAngles.x, 1);
	}
}
