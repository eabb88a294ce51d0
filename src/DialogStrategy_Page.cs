/*
 * Runs the strategy dialog for creating a new strategy, or for editing or viewing the current
 * one's name, comment, side and map. UIMasterController's create-new, builder and viewer flags
 * pick the behaviour. On enable, a coroutine waits a frame and focuses the name field outside
 * viewer mode. In create mode it replaces the strategy with a blank one. It then sets the side
 * dropdowns, map row and viewer input blocker, fills the fields, and lastly snapshots the strategy
 * for Cancel. Create loads the chosen map and, outside debug mode, registers and saves on the
 * server before opening the builder. Save only writes name and comment locally.
 */
using System;
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class DialogStrategy_Page : FSMPage<KatanaBuilderFSM>
{
	public InputField strategyname;
	public InputField strategycomment;
	public Dropdown teamSelect;
	public GameObject dropdownModeT;
	public GameObject dropdownModeCT;
	public GameObject mapSelectObject;
	public Dropdown mapSelectDropdown;
	public GameObject mapSelectSeparator;
	public Image strategyNameImage;
	public Image strategyCommentImage;
    public GameObject viewer_eatinput;

	#region Bindables ------------------------------------------------------------------------------
	
	[Bindable]
	public Strategy currentStrategy {
		get {
			return StrategyManager.instance.strategy;
		}
	}

	#endregion ---------------------------------------------------------------------------------
	
	private void Update() {
	
		HandleKeyboardInput();
	}
	
	private void OnEnable() {	
		
		// Do nothing when true.
		if (UIMasterController.instance == null) return;

		// Start coroutine to have correct initialization
		InitializeDelayed();
	}
	
	private void InitializeDelayed() {
		StartCoroutine(InitializeDelayedCoroutine());
	}
	
	private IEnumerator InitializeDelayedCoroutine() {
		
		// Itentionally wait one frame for the layout system to build up all inputs.
		yield return null;
		
		InitializeFocus();
		InitializeValidFieldsColor();
        // Runs before UpdateTeamMode and the field fill, so in create mode both use the new blank
        // strategy.
        InitializeStrategyForCreateNew();
        UpdateTeamMode();
        DisableMapSelectForBuilderAndViewer();
        DisableInteractionForViewer();
        UpdateMaplistForCreateNew();
        UpdateStrategyforBuilderAndViewer();

        // Taken last, after create mode may have replaced the strategy, so DeserializeFromTemp in
        // Cancel returns to this state.
        StrategyManager.instance.strategy.SerializeToTemp();
		
		// Trigger binding refresh. 
		NotifyPropertyChanged("currentStrategy");
	}
	
	private void InitializeFocus() {

        if (!UIMasterController.instance.isViewerMode)
        {
            strategyname.Select();
            strategyname.ActivateInputField();
        }
	}

	private bool IsInputfieldFocused()
	{
		var selected = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;

		// Lets Enter stay inside the name or comment field instead of submitting the dialog while
		// either is being edited.
		if((strategyname.gameObject) == selected)
			return true;

		if((strategycomment.gameObject) == selected)
			return true;

		return false;
	}

	private void InitializeValidFieldsColor() {
		strategyNameImage.color = Color.white;
		strategyCommentImage.color = Color.white;
	}

    /// <summary>
    /// Creates a new clear strategy.
    /// </summary>
    private void InitializeStrategyForCreateNew()
    {
        if (UIMasterController.instance.isUIHomeOnlineCreateNew)
        {
            StrategyManager.instance.strategy = new Strategy();
            strategyname.text = string.Empty;
            strategycomment.text = string.Empty;
        }
    }

    private void UpdateStrategyforBuilderAndViewer()
    {
        if (UIMasterController.instance.isEditorBuilder || UIMasterController.instance.isEditorViewer)
        {
            strategyname.text = currentStrategy.name;
            strategycomment.text = currentStrategy.comment;
        }
    }

    private void UpdateTeamMode()
    {
        // CT maps to index 0 and every other side to 1, matching the branches in OnTeamChanged.
        this.OnTeamChanged((currentStrategy.side == PlayerSide.CounterTerrorist) ? 0 : 1); 
    }

    private void DisableMapSelectForBuilderAndViewer()
    {
        //always enable default
        mapSelectObject.SetActive(true);
        mapSelectSeparator.SetActive(true);

        // In builder or viewer mode the map row is hidden, so the map can only be picked while
        // creating.
        if (UIMasterController.instance.isEditorBuilder || UIMasterController.instance.isEditorViewer)
        {
            mapSelectObject.SetActive(false);
            mapSelectSeparator.SetActive(false);
        }
    }

    private void DisableInteractionForViewer()
    {
        // The blocker object is active only in viewer mode and hidden in every other mode.
        viewer_eatinput.SetActive(false);
        if (UIMasterController.instance.isEditorViewer)
        {
            viewer_eatinput.SetActive(true);
        }
    }

    private void UpdateMaplistForCreateNew()
    {
        if (UIMasterController.instance.isUIHomeOnlineCreateNew)
        {
            // Options are rebuilt in Enum.GetValues order each time create mode opens, and the
            // selection starts at the first map.
            mapSelectDropdown.options.Clear();
            var values = Enum.GetValues(typeof(MapList));
            foreach (var v in values)
            {
                mapSelectDropdown.options.Add(new Dropdown.OptionData(v.ToString()));
            }

            mapSelectDropdown.value = 0;
        }
    }
		
	private void HandleKeyboardInput() {
	
		if(!IsInputfieldFocused())
		{
			if(Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) {
				
				// Enter creates, saves or closes the dialog depending on the mode flag.
				if(UIMasterController.instance.isUIHomeOnlineCreateNew)
				{
					// Same as creat button
					OnFSM_Button_Create();
				}

				if(UIMasterController.instance.isEditorBuilder)
				{
					//Same as save button
					OnFSM_Button_Save();
				}

				if(UIMasterController.instance.isEditorViewer)
				{
					//Same as cancel button (cancel button trigger ui_menupage render event)
					OnFSM_Button_Cancel();
				}
			}
		}
	
		if(Input.GetKeyDown(KeyCode.Escape)) {
			
			if(UIMasterController.instance.isUIHomeOnlineCreateNew)
			{
				// Same as cancel create button
				OnFSM_Button_CancelCreate();
			}
			
			if(UIMasterController.instance.isEditorBuilder)
			{
				//Same as cancel button
				OnFSM_Button_Cancel();
			}
		
			if(UIMasterController.instance.isEditorViewer)
			{
				//Same as cancel button (cancel button trigger ui_menupage render event)
				OnFSM_Button_Cancel();
			}
		}
	}

	// Create and Save new map.
	private void CreateStrategy() {
		
		if(ValidateData()) {
			
			UIOverlayController.instance.ShowWaitForLoading();
			StartCoroutineStrict(CreateStrategyCoroutine());
		}
	}
	
	private IEnumerator CreateStrategyCoroutine() {

        // The dropdown index is cast straight to MapList, relying on the option order built in
        // UpdateMaplistForCreateNew.
        MapList map = (MapList)mapSelectDropdown.value;
        StrategyManager.instance.ClearStrategyData();

        StrategyManager.instance.strategy = currentStrategy;
        StrategyManager.instance.strategy.map = map;
        StrategyManager.instance.strategy.name = strategyname.text;
        StrategyManager.instance.strategy.comment = strategycomment.text;
	
		// Waits for the map load before StrategyChanged and any server call.
		yield return MapManager.instance.LoadMap(map, true);
		
		//this needs to be invoked, otherwise the new strategy wont be inclued in OnGui Drawing
		StrategyManager.instance.StrategyChanged();

		// Debug mode skips both server steps, leaving the strategy local. Otherwise the strategy
		// is created on the server before its data is saved.
		if(!UIMasterController.instance.isDebugMode) {
			
			yield return PMServer.CreateStrategy();
		}
		
		if(!UIMasterController.instance.isDebugMode) {
			PMServer.SaveStrategyData(false);
		}
		
		UIMasterController.instance.StartUIEditorBuilder();
	}
	
	// Save local changes for an existing strategy.
	private void SaveStrategy() {
		
		if(ValidateData()) {
			
			StrategyManager.instance.strategy.name = strategyname.text;
			StrategyManager.instance.strategy.comment = strategycomment.text;
			
			//this needs to be invoked, otherwise the new strategy wont be inclued in OnGui Drawing
			StrategyManager.instance.StrategyChanged();
			
			UIDialogController.instance.ResetUI();
		}
	}
	
	// Common data validation.
	private bool ValidateData() {
		
		bool isValid = true;

		// Only an empty name fails, tinting its field light red; the comment is never checked.
		if(strategyname.text.Length == 0) {
			isValid = false;
			strategyNameImage.color = new Color(1f, 0.84f, 0.84f);
		} else {
			strategyNameImage.color = Color.white;
		}
		
		return isValid;	
	}
	
	// Callback for ui events.
	public void OnTeamChanged(int val) {
		
		// 0 shows the CT mode dropdown; any other value shows the T one.
		if(val == 0) {
			
			dropdownModeT.SetActive(false);
			dropdownModeCT.SetActive(true);
			
		} else {
			
			dropdownModeT.SetActive(true);
			dropdownModeCT.SetActive(false);
		}
	}

	// FSM Events ---------------------------------------------------------------------------------
	
	[FSMButtonEvent]
	private void OnFSM_Button_Save() {

		// The strategy is invalidated before validation, so this also happens when an empty name
		// keeps the dialog open.
		StrategyManager.instance.InvalidateStrategy();
		SaveStrategy();
	}

	[FSMButtonEvent]
	private void OnFSM_Button_Cancel() {

		// Restores the snapshot taken at the end of InitializeDelayedCoroutine.
		StrategyManager.instance.strategy.DeserializeFromTemp();
        UIDialogController.instance.ResetUI();
	}
	
	[FSMButtonEvent]
	private void OnFSM_Button_CancelCreate() {
		UIMasterController.instance.StartUIHomeOnline();
	}
	
	[FSMButtonEvent]
	private void OnFSM_Button_Create() {

        StrategyManager.instance.InvalidateStrategy();
		CreateStrategy();
    }
}
