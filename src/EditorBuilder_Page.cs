/*
 * Runs the builder screen: it binds the CT and T path rosters, switches the hint text between
 * adding a player and adding waypoints, and goes to preview on its keybind. Rosters are re-bound
 * on enable and whenever StrategyManager reports changed paths. Each re-bind also sets the
 * listboxes' trailer threshold. Enabling the page also turns the preview camera out of FPS mode.
 */
using UnityEngine;

public class EditorBuilder_Page : FSMPage<KatanaBuilderFSM>
{
    public GameObject text_valid;
    public FSMListBoxBinding rosterTListboxBind;
    public FSMListBoxBinding rosterCTListboxBind;
    public GameObject helperAddWaypointText;
    public GameObject helperAddPlayerText;
    [Bindable] public System.Collections.Generic.List<Path> ctPaths { get { return StrategyManager.instance.GetPaths(PlayerSide.CounterTerrorist); } }
    [Bindable] public System.Collections.Generic.List<Path> tPaths { get { return StrategyManager.instance.GetPaths(PlayerSide.Terrorist); } }

	private void Update() {
	
		// Do nothing when true.
		if (UIMasterController.instance == null) return;

        UpdateHelper();
        HandleKeybinds();
	}

	private void Start() {
		// Subscribed once in Start, so the roster refresh also runs on path changes while the page
		// is inactive.
		StrategyManager.instance.pathsChanged += UpdateRosterUsageForBuilder;
	}

	private void OnEnable() {
		
		// Do nothing when true.
		if (UIMasterController.instance == null) return;
		
		UpdateRosterUsageForBuilder();
        UpdateCameraModeForBuilder();
	}
	
	private void HandleKeybinds() {

		// The preview key acts only while no parallel UI is open.
		if(UIMasterController.instance.IsAllParallelUIClosed()) {

			if(KeyBindings.instance.modePreview.TestDown()) {
				OnFSM_Button_Preview();
			}
		}
	}

    private void UpdateHelper()
    {
        // Without a selected path the hint asks for a player; otherwise it asks for waypoints.
        if(StrategyManager.instance.selectedPath == null)
        {
            helperAddPlayerText.SetActive(true);
            helperAddWaypointText.SetActive(false);
        }
        else
        {
            helperAddPlayerText.SetActive(false);
            helperAddWaypointText.SetActive(true);
        }
    }
	

	// Manages the button visibility for new roster entries. Only display this on the builder.
	private void UpdateRosterUsageForBuilder() {

		// Logically this should be a render events.
		
		rosterCTListboxBind.showTrailerIfItemCountLessThan = 5;
		// The builder uses 5 here, while the viewer page sets its listboxes to 0.
		rosterTListboxBind.showTrailerIfItemCountLessThan = 5;
		
		NotifyPropertyChanged("ctPaths");
		NotifyPropertyChanged("tPaths");
	}

    private void UpdateCameraModeForBuilder()
    {
        PreviewManager.instance.SetFpsMode(false);
    }

    [FSMButtonEvent]
    private void OnFSM_Button_Preview() {
        UIMasterController.instance.SwitchToPreview();
    }

	[FSMButtonEvent]
	private void OnFSM_Button_SaveStrategy() {
		
		PMServer.SaveStrategyData(true);
	}
}
