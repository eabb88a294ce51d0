/*
 * Covers the builder screen: the player dialog, role presets, notes, annotations, storeys,
 * filters, settings and the camera. Every test starts a fresh scene with the builder bought, and
 * Builder logs in and opens a new strategy. "mouse" puts the pointer over a world point, so later
 * taps and drags act there. Some settings live in KeyBindings and are written with Serialize, so
 * they outlast a scene. Tests that change them set them back in a finally block.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class EditorTests
{
	public EditorTests()
	{
		App.Start(true);
	}

	// Logs in, creates a strategy on the map of that index (de_dust2) and waits for the builder.
	static void Builder(int map = 0)
	{
		App.Run("click UI/Login_Page/OnFSM_Button_LoginEmail", "type UI/DialogLogin_Page/email player@example.com", "type UI/DialogLogin_Page/password katana", "click UI/DialogLogin_Page/OnFSM_Button_Login");
		App.WaitFor(() => App.Active("Katana/main/Home/Online"));
		// The map comes from the dropdown index, de_dust2 by default.
		App.Run("click UI/MainLoggedIn_Page/btnCreateStrategy", "frame 2", "type UI/DialogStrategy_Page/strategyname Mine", "select UI/DialogStrategy_Page/mapSelectObject/mapSelectDropdown " + map, "click UI/DialogStrategy_Page/OnFSM_Button_Create");
		// The builder node appears only after the server answers, so frames run until it does.
		App.WaitFor(() => App.Active("Katana/main/Editor/Builder"));
		App.Run("frame 3");
	}

	[Fact]
	public void ADoubleClickOnTheSelectedPathOpensThePlayerDialogWhoseDeleteRemovesThePath()
	{
		Builder();
		// -30,0,-20 lies on the segment between the two waypoints. A double left tap there opens
		// the path's player dialog.
		App.Run("click UI/Edit_Page/OnFSM_Button_AddPathCT", "mouse -30 0 -30", "tap 1", "mouse -30 0 -10", "tap 1", "mouse -30 0 -20", "frame", "doubletap 0", "frame 2");

		string shown = App.Run("show UI/DialogPlayer_Page");
		Assert.True(App.Active("Katana/dialogs/Dialog/Player/General"));
		// The CT player's dialog offers the defuse kit option but no bomb option.
		Assert.Contains("currentPlayerName [Text \"CT Player 1\"]", shown);
		Assert.Contains("hasKitOption", shown);
		Assert.DoesNotContain("hasBombOption", shown);

		// The presets tab moves the dialog to its Roles node without closing it.
		App.Run("toggle UI/DialogPlayer_Page/OnFSM_Toggle_TabPresets on", "frame");
		Assert.True(App.Active("Katana/dialogs/Dialog/Player/Roles"));
		App.Run("click UI/DialogPlayer_Page/OnFSM_Button_Delete", "frame");
		Assert.True(App.Active("Katana/dialogs/None"));
		Assert.Empty(StrategyManager.instance.GetAllPaths());
	}

	// Adds a T player with two waypoints and opens its dialog by a double click on the path.
	static void OpenTPlayer()
	{
		// The T path is placed at positive x and z, and the double tap at 30,0,20 lies between its
		// two waypoints.
		App.Run("click UI/Edit_Page/OnFSM_Button_AddPathT", "mouse 30 0 30", "tap 1", "mouse 30 0 10", "tap 1", "mouse 30 0 20", "frame", "doubletap 0", "frame 3");
	}

	[Fact]
	public void ThePlayerDialogPricesTheLayoutRefusesTooManyGrenadesSavesAndCancels()
	{
		Builder();
		// The CT player is edited through the ShowPlayer controller and closed with Escape before
		// the T dialog opens.
		App.Run("click UI/Edit_Page/OnFSM_Button_AddPathCT", "click UI/UIDialogController/ShowPlayer", "frame 3", "select UI/DialogPlayer_Page/mainWeapon 14", "key Escape", "frame");
		OpenTPlayer();
		string shown = App.Run("show UI/DialogPlayer_Page");
		// The T dialog offers no M4A4 and no kit option, and the first T player's bomb toggle is
		// on.
		Assert.Contains("mainWeapon [Dropdown 14 \"AWP\"]", shown);
		Assert.Contains("hasBomb [Toggle on]", shown);
		Assert.DoesNotContain("hasKitOption", shown);
		Assert.DoesNotContain("M4A4", shown);

		// Weapon index 11 is the AK-47 asserted later. Both grenade slots take index 1, and the
		// total is shown as $4300.
		App.Run("select UI/DialogPlayer_Page/mainWeapon 11", "toggle UI/DialogPlayer_Page/helmet on", "select UI/DialogPlayer_Page/grenade1 1", "select UI/DialogPlayer_Page/grenade2 1", "frame 2");
		Assert.Contains("\"$4300\"", App.Run("show UI/DialogPlayer_Page/totalCostText"));
		// Two HE grenades exceed the limit of one, so Save shows the overlay listing the limit and
		// the dialog stays on General.
		App.Run("click UI/DialogPlayer_Page/OnFSM_Button_Save", "frame");
		Assert.True(App.Active("Katana/overlays/Overlay/InfoMaximumGrenadesReached"));
		string overlay = App.Run("show UI/Katana/overlays/Overlay/InfoMaximumGrenadesReached/greandeLimits/items");
		Assert.Contains("name [Text \"HE Grenade\"]", overlay);
		Assert.Contains("maximum [Text \"1\"]", overlay);
		Assert.True(App.Active("Katana/dialogs/Dialog/Player/General"));

		// Index 3 gives a Smoke in the second slot, and Return saves like the Save button.
		App.Run("click UI/Katana/overlays/Overlay/InfoMaximumGrenadesReached/Close", "select UI/DialogPlayer_Page/grenade2 3", "key Return", "frame");
		Assert.True(App.Active("Katana/dialogs/None"));
		Assert.False(StrategyManager.instance.strategy.isValid);
		var player = StrategyManager.instance.selectedPath.defaultPlayerSettings;
		Assert.Equal("AK-47", player.layout.mainWeapon.identifier);
		Assert.Equal(new[] { "High Explosive", "Smoke" }, player.layout.grenades.Select(g => g.identifier));

		// Cancel drops the weapon change, so the saved AK-47 stays.
		App.Run("mouse 30 0 20", "doubletap 0", "frame 3", "select UI/DialogPlayer_Page/mainWeapon 0", "click UI/DialogPlayer_Page/OnFSM_Button_Cancel", "frame");
		Assert.Equal("AK-47", StrategyManager.instance.selectedPath.defaultPlayerSettings.layout.mainWeapon.identifier);
	}

	[Fact]
	public void ARolePresetIsSavedThroughItsPopupAppliedKeepingBombAndColourAndDeleted()
	{
		Builder();
		OpenTPlayer();
		// The preset stores the current layout under the name typed in the popup.
		App.Run("select UI/DialogPlayer_Page/mainWeapon 11", "click UI/DialogPlayer_Page/OnFSM_Button_NewPreset", "frame");
		Assert.True(App.Active("Katana/popups/Popup/AskSavenewpreset"));
		App.Run("type UI/Katana/popups/Popup/AskSavenewpreset/name Entry", "click UI/Katana/popups/Popup/AskSavenewpreset/Save", "frame 2");
		Assert.True(App.Active("Katana/popups/None"));

		try
		{
			// Weapon and colour are changed before applying the preset. It restores the weapon but
			// keeps the bomb and the colour (index 2, green).
			App.Run("select UI/DialogPlayer_Page/mainWeapon 0", "select UI/DialogPlayer_Page/playerColor 2", "toggle UI/DialogPlayer_Page/OnFSM_Toggle_TabPresets on", "frame 2");
			string role = "UI/DialogPlayer_Page/tRolePresets/roles/items/item(Clone)";
			Assert.Contains("name [Text \"Entry\"]", App.Run("show " + role));
			// Applying a role returns the dialog to its General tab.
			App.Run("click " + role + "/OnFSM_Button_SelectRole", "frame 2");
			var player = StrategyManager.instance.selectedPath.defaultPlayerSettings;
			Assert.Equal("AK-47", player.layout.mainWeapon.identifier);
			Assert.True(player.hasBomb);
			Assert.Equal("green", player.playerColor.identifier);
			Assert.True(App.Active("Katana/dialogs/Dialog/Player/General"));

			// Deleting the role removes it from KeyBindings and from the list.
			App.Run("toggle UI/DialogPlayer_Page/OnFSM_Toggle_TabPresets on", "frame 2", "click " + role + "/OnFSM_Button_DeleteRole", "frame 2");
			Assert.Empty(KeyBindings.instance.tCustomRoles);
			Assert.Null(GameObject.Find(role));
		}
		finally
		{
			// The role list is stored through KeyBindings, so it is emptied and written back for
			// later starts.
			KeyBindings.instance.tCustomRoles.Clear();
			KeyBindings.instance.Serialize();
		}
	}

	[Fact]
	public void InNoteModeARightClickAddsANoteThatATapOpensAgainAndTheViewerShowsAsAFloater()
	{
		Builder();
		// In note mode a right click on the ground opens the Add note dialog.
		App.Run("click UI/EditorBuilder_Page/SwitchBuilderToNotes", "mouse 0 0 0", "tap 1", "frame 2");
		Assert.True(App.Active("Katana/dialogs/Dialog/Note/Add"));

		// An empty note is refused: the dialog stays, with its text image tinted.
		App.Run("click UI/DialogNote_Page/OnFSM_Button_Save");
		Assert.True(App.Active("Katana/dialogs/Dialog/Note/Add"));
		Assert.NotEqual(Color.white, GameObject.Find("UI/DialogNote_Page/noteTextValiImage").GetComponent<Image>().color);

		App.Run("type UI/DialogNote_Page/note_text Smoke here", "type UI/DialogNote_Page/note_url example.com/x", "click UI/DialogNote_Page/OnFSM_Button_Save", "frame");
		Assert.True(App.Active("Katana/dialogs/None"));
		var note = Assert.Single(StrategyManager.instance.GetCallouts());
		Assert.Equal("http://example.com/x", note.link);
		// The note lands near the clicked ground point.
		Assert.InRange(note.transform.position.z, -1f, 1f);

		// A left tap on an existing note opens it in the Edit dialog.
		App.Run("mouse 0 0 0", "tap 0", "frame 2");
		Assert.True(App.Active("Katana/dialogs/Dialog/Note/Edit"));
		Assert.Contains("[InputField \"Smoke here\"]", App.Run("show UI/DialogNote_Page/note_text"));
		// Enter in the edit dialog updates the note
		App.Run("type UI/DialogNote_Page/note_text Smoke there", "key Return", "frame");
		Assert.Equal("Smoke there", Assert.Single(StrategyManager.instance.GetCallouts()).text);

		// After switching to preview, the same tap shows the note as a floater instead of a
		// dialog.
		App.Run("mouse 0 0 0", "tap 0", "frame 2", "click UI/DialogNote_Page/OnFSM_Button_Cancel", "click UI/EditorBuilder_Page/SwitchToPreview", "frame 3", "mouse 0 0 0", "tap 0", "frame 2");
		Assert.True(App.Active("Katana/floaters/Note"));
	}

	[Fact]
	public void InAnnotationModeARightClickAddsAnAreaThatALeftDragMoves()
	{
		Builder();
		// The annotation mode is set directly on EditorManager, not through the UI.
		EditorManager.instance.editorMode = EditorManager.EditorMode.Annotations;
		App.Run("mouse 10 0 10", "tap 1", "frame 2");
		var area = StrategyManager.instance.GetAnnotations().Last();
		Assert.True(area.editable);

		// The drag starts on the new area and ends 10 further along x, so the area moves from x 10
		// to about 20.
		App.Run("mouse 10 1 10", "drag 0 20 1 10", "frame");
		Assert.InRange(area.transform.position.x, 19f, 21f);
	}

	[Fact]
	public void TheUpperStoreysItemsShowOnlyFromThatStoreyInTopDown()
	{
		// de_nuke brings one annotation, which is hidden in top-down view until the upper storey
		// is shown.
		Builder((int)MapList.de_nuke);
		var area = Assert.Single(StrategyManager.instance.GetAnnotations());
		Assert.False(area.gameObject.activeSelf);
		App.Run("click UI/Edit_Page/OnFSM_Button_StoreyUp", "frame");
		Assert.True(area.gameObject.activeSelf);
		App.Run("click UI/Edit_Page/OnFSM_Button_StoreyDown", "frame");
		Assert.False(area.gameObject.activeSelf);

		// The 3D view shows every storey's items. The 30 frames let the view change finish.
		App.Run("toggle UI/Edit_Page/OnFSM_Toggle_3DView on", "frame 30");
		Assert.True(area.gameObject.activeSelf);
	}

	[Fact]
	public void AFilterHidesItsObjectsAtOnceAndStaysOffInTheNextStart()
	{
		Builder();
		// Turning the filter off removes the bomb areas at once, without another frame.
		App.Run("toggle UI/Edit_Page/OnFSM_Toggle_ShowFilters on", "frame", "toggle UI/EditFiltersPage/showBombAreas off");
		Assert.True(App.Active("Katana/menus/Menu/Filter"));
		Assert.Null(GameObject.Find("Map/BombAreas"));

		try
		{
			// A second start in the same test rebuilds the scene. The filter stays off because
			// KeyBindings kept it.
			App.Start(true);
			Builder();
			Assert.Null(GameObject.Find("Map/BombAreas"));
			App.Run("toggle UI/Edit_Page/OnFSM_Toggle_ShowFilters on", "frame");
			Assert.Contains("showBombAreas [Toggle off]", App.Run("show UI/EditFiltersPage"));
		}
		finally
		{
			// Turns the filter back on and writes it, so later tests start with bomb areas shown.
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

		// Turning InvertY on also sets perspectiveYFactor to -1.
		App.Run("toggle UI/DialogConfig_Page/OnFSM_Toggle_TabColors on", "toggle UI/DialogConfig_Page/InvertY on", "frame");
		Assert.True(App.Active("Katana/dialogs/Dialog/Config/Colors"));
		Assert.True(KeyBindings.instance.invertY);
		Assert.Equal(-1f, KeyBindings.instance.perspectiveYFactor);

		App.Run("key Escape");
		Assert.True(App.Active("Katana/dialogs/None"));
		// Toggling off then on reopens the dialog, and it comes back on the Colors tab it showed
		// last.
		App.Run("toggle UI/Edit_Page/OnFSM_Toggle_ShowConfigure off", "toggle UI/Edit_Page/OnFSM_Toggle_ShowConfigure on", "frame 2", "toggle UI/DialogConfig_Page/OnFSM_Toggle_TabColors on", "frame");
		Assert.True(App.Active("Katana/dialogs/Dialog/Config/Colors"));
		KeyBindings.instance.invertY = false;
	}

	[Fact]
	public void TheViewTogglesBetweenTopDownAnd3DAndBackToTopDown()
	{
		Builder();
		Assert.True(Camera.main.orthographic);

		// The 30 frames let the camera blend into a perspective view.
		App.Run("toggle UI/Edit_Page/OnFSM_Toggle_3DView on", "frame 30");
		Assert.False(Camera.main.orthographic);
		App.Run("click UI/Edit_Page/OnFSM_Button_3DTopDown", "frame 30");
		// Top-down leaves the camera looking straight down, at a 90 degree pitch.
		Assert.Equal(90f, Camera.main.transform.eulerAngles.x, 1);
	}

	[Fact]
	public void ScrollingZoomsAfterWhichALeftDragPansAndScaleToFitReturns()
	{
		Builder();
		// once the view has blended to top-down, a wheel step keeps the map point under the pointer
		App.Run("wait 1", "mouse 0 0 0", "scroll 5", "scroll 5", "frame 2");
		Assert.True(CameraControl.instance.zoom > 1.5f);
		App.Run("mouse -10 0 10", "scroll 1", "frame");
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		// Intersects the pointer ray with the ground plane y = 0, at origin - direction *
		// (origin.y / direction.y). That point staying at -10,0,10 shows the wheel step zoomed
		// about the pointer.
		Assert.True((ray.origin - ray.direction * (ray.origin.y / ray.direction.y) - new Vector3(-10, 0, 10)).magnitude < 0.01f);

		var before = Camera.main.transform.position;
		App.Run("mouse 0 0 0", "drag 0 10 0 0", "frame 2");
		// A left drag after zooming pans the camera sideways.
		Assert.NotEqual(before.x, Camera.main.transform.position.x, 1);

		App.Run("click UI/Edit_Page/OnFSM_Button_ScaleToFit", "frame 2");
		// Scale-to-fit sets the zoom back to 1.
		Assert.Equal(1f, CameraControl.instance.zoom, 2);
	}
}
