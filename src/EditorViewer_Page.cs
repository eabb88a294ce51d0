/*
 * Runs the strategy viewer. It spawns preview players on enable and despawns them on disable,
 * shows the path rosters, and drives PreviewManager playback from the slider, play toggle and
 * quick-play button. The slider callback sets the preview time and redraws the length, current
 * time and a countdown. That countdown runs toward round end before the bomb plant and toward
 * detonation after it. currentTimeCached keeps the last slider time for starting a lobby, and
 * PreviewManager's playback changes are mirrored onto the play toggle.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

public class EditorViewer_Page : FSMPage<KatanaBuilderFSM>
{
    private bool isApplicationExiting;

    public Text lengthText;
    public Text timeText;
    public Text countDown;
    public Slider speedSlider;
    public FSMListBoxBinding rosterTListboxBind;
    public FSMListBoxBinding rosterCTListboxBind;
    [Bindable] public System.Collections.Generic.List<Path> ctPaths { get { return StrategyManager.instance.GetPaths(PlayerSide.CounterTerrorist); } }
    [Bindable] public System.Collections.Generic.List<Path> tPaths { get { return StrategyManager.instance.GetPaths(PlayerSide.Terrorist); } }
    public UnityEngine.UI.Button unlockBuilder;

	private float currentTimeCached;

    public UnityEngine.UI.Toggle playPlauseToggle;

    public Color normalTextColor = Color.black;
    public Color bombTextColor = Color.magenta;
    public Color negativeTextColor = Color.red;

    void Start()
    {
        // Subscriptions are made once in Start and stay active while the page is disabled.
        PreviewManager.instance.onPlaybackChanged += PreviewManager_onPlaybackChanged;
        // a strategy read while the viewer is open (the next of a playbook or lobby) is shown as on entering
        StrategyManager.instance.onStrategyChanged += () => { if (isActiveAndEnabled) OnEnable(); };
    }

    private void PreviewManager_onPlaybackChanged()
    {
        playPlauseToggle.isOn = PreviewManager.instance.isPlaying;
    }

	private void Update() {
	
		// Do nothing when true.
		if (UIMasterController.instance == null) return;
		
		HandleKeybinds();
	}
	
	private void OnEnable() {
		
		// Do nothing when true.
		if (UIMasterController.instance == null) return;

        PreviewManager.instance.SpawnPlayers();
        PreviewManager.instance.followCamera = false;
		
		UpdateRosterUsageForViewer();
		UpdateUnlockBuilder();
	}

	private void OnDisable() {
		
		// Do nothing when true.
		if (UIMasterController.instance == null) return;
		
		// Stop confliction errors.
		if(isApplicationExiting) return;

        // Skipped once OnApplicationQuit has set the flag; otherwise leaving the viewer removes
        // the preview players and re-announces the path.
        PreviewManager.instance.DespawnPlayers();
        StrategyManager.instance.OnPathChanged();
	}

	private void OnApplicationQuit() {
		isApplicationExiting = true;
	}




	// Callback from preview slider.
	public void OnTimeLineSliderChanged(float time) {
		
		// Set and pause. 
		PreviewManager.instance.SetTime(time);
		// Kept for OnFSM_Button_LobbyCaptainGo.
		currentTimeCached = time;


		lengthText.text = DateTimeExtensions.ToString(TimeSpan.FromSeconds(PreviewManager.instance.timeLine.length), "mm:ss.f");
        timeText.text = DateTimeExtensions.ToString(TimeSpan.FromSeconds(time), "mm:ss.f");

        if (StrategyManager.instance.strategy != null)
        {
            // Example without a plant (bombPlantTime below zero): with roundDuration 115 and time
            // 20, 95 s shows as 01:35 in the normal colour. Once time passes 115 the value is
            // negative and red.
            var timeToBomb = PreviewManager.instance.bombPlantTime - time;
            //the bomb has not been planted or is not planter yet
            if (PreviewManager.instance.bombPlantTime < 0.0f || timeToBomb > 0)
            {
                //elapsed time over the whole round
                var roundTime = StrategyManager.instance.strategy.roundDuration - time;
                countDown.text = DateTimeExtensions.ToString(TimeSpan.FromSeconds(roundTime), "mm:ss");
                if (roundTime >= 0)
                {
                    countDown.color = normalTextColor;
                }
                else
                {
                    //round is over (negative tile since we subtract)
                    countDown.color = negativeTextColor;
                }
            }
            else
            {
                //the is already planted, the time is reseted to zero and timeToBomb is the negative time since then
                var elapsedTime = StrategyManager.instance.strategy.bombCountdownDuration + timeToBomb;
                countDown.text = DateTimeExtensions.ToString(TimeSpan.FromSeconds(elapsedTime), "mm:ss");
                if (elapsedTime < 0)
                {
                    countDown.color = negativeTextColor;
                }
                else
                {
                    countDown.color = bombTextColor;
                }
            }
        }
    }

	// Callback from preview slider.
	public void OnTimeLineSliderPause() {
		PreviewManager.instance.Pause(true);
	}

	private void HandleKeybinds() {

		if(UIMasterController.instance.IsAllParallelUIClosed()) {
			
			// The preview key returns to the builder only in viewer-preview mode with no parallel
			// UI open.
			if(UIMasterController.instance.isViewerPreview) {
			
				if(KeyBindings.instance.modePreview.TestDown()) {
					OnFSM_Button_Builder();
				}
			}
		}
	}
	
	// Manages the button visibility for new roster entries. Only display this on the viewer.
	private void UpdateRosterUsageForViewer() {
		
		// Logically this should be a render events.
		
		rosterCTListboxBind.showTrailerIfItemCountLessThan = 0;
		// The viewer uses 0 here, where the builder page uses 5.
		rosterTListboxBind.showTrailerIfItemCountLessThan = 0;
		
		NotifyPropertyChanged("ctPaths");
		NotifyPropertyChanged("tPaths");
	}
	
	private void UpdateUnlockBuilder() {
		
		// The unlock button appears only while the server reports the builder as unusable.
		if(UIDataAccess.instance.server.isBuilderUsable) {
			unlockBuilder.gameObject.SetActive(false);
		} else {
			unlockBuilder.gameObject.SetActive(true);
		}
	}
		
	[FSMButtonEvent]
	private void OnFSM_Button_UnlockBuilder() {
		UIDataAccess.instance.WebUnlockBuilder();
	}
	
	[FSMButtonEvent]
	private void OnFSM_Button_MenuSpeed() {
		UIMenuController.instance.ShowSpeed();
	}
	
	[FSMButtonEvent]
	private void OnFSM_Button_Builder() {
		UIMasterController.instance.SwitchToBuilder();
	}

	[FSMButtonEvent]
	private void OnFSM_Button_QuickPlay() {
        // Rewinds through the slider, sets the speed from GetSpeed(4) and unpauses.
        PreviewManager.instance.timeLineSlider.value = 0;
        PreviewManager.instance.playbackSpeed = UIDataAccess.instance.GetSpeed(4);
        PreviewManager.instance.Pause(false);
	}

    [FSMToggleEvent]
    private void OnFSM_Toggle_Play(bool isset)
    {
        if(isset)
        {
            // Resumes at the speed for the rounded stored speedValue; unchecking pauses.
            PreviewManager.instance.playbackSpeed = UIDataAccess.instance.GetSpeed(Mathf.RoundToInt(UIDataAccess.instance.speedValue));
            PreviewManager.instance.Pause(false);
        }
        else
        {
            PreviewManager.instance.Pause(true);
        }
    }

    [FSMButtonEvent]
    private void OnFSM_Button_PlaybookPrev() {
        PMServer.OpenPreviousPlaybookStrategy();
    }

    [FSMButtonEvent]
    private void OnFSM_Button_PlaybookNext() {
        PMServer.OpenNextPlaybookStrategy();
    }

    [FSMButtonEvent]
	private void OnFSM_Button_LobbyCaptainPrev() {
		PMServer.OpenPreviousLobbyStrategy();
	}
	
	[FSMButtonEvent]
	private void OnFSM_Button_LobbyCaptainNext() {
		PMServer.OpenNextLobbyStrategy();
	}
	
	[FSMButtonEvent]
	private void OnFSM_Button_LobbyCaptainGo() {

        // Starts the lobby at the last slider time, which stays 0 until the slider has moved.
        PMServer.StartLobbyFrom(currentTimeCached);
	}
}
