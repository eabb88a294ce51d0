/*
 * Edits the default player settings of the selected path: weapon layout, role preset, and the bomb
 * and kit options. When enabled with a path selected, a coroutine waits a frame and snapshots the
 * path with SerializeToTemp. It then syncs the tabs and the side-dependent option rows and
 * refreshes the bindings. Save checks grenade limits before committing, and Cancel restores the
 * snapshot with DeserializeFromTemp; both leave through ResetUI. The ignoreToggle flag is raised
 * whenever code sets the tab toggles, so the toggle callbacks do not write the tab state back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class DialogPlayer_Page : FSMPage<KatanaBuilderFSM>, FSMDropdownBinding.IFilter
{
	public Toggle tabGeneralToggle;
	public Toggle tabRoleToggle;

	public GameObject	ctRolePresets;
	public GameObject	tRolePresets;

	public GameObject	hasBombOption;
	public GameObject	hasBombOptionSeparator;

	public GameObject	hasKitOption;
	public GameObject	hasKitOptionSeparator;

	public Text totalCostText;

    // Flag to ignore visual feedback for tab switching. Caused by toggle onen methods.
	private bool ignoreToggle;

	#region Bindables ------------------------------------------------------------------------------
	
	/// <summary>
	/// Gives the side prefix plus the path name, or "None" without a selection; a side other than
	/// CT or T throws.
	/// </summary>
	[Bindable]
	public string currentPlayerName {
		get {

			if(StrategyManager.instance.selectedPath == null) {
				return "None";
			}
			
			if(StrategyManager.instance.selectedPath.side == PlayerSide.CounterTerrorist) {
				return "CT " + StrategyManager.instance.selectedPath.pathName; 
				
			} else if(StrategyManager.instance.selectedPath.side == PlayerSide.Terrorist) {
				return "T " + StrategyManager.instance.selectedPath.pathName;
				
			} else {
				throw new System.Exception("Cannot be.");
			}
		}
	}

	/// <summary>
	/// Null when no path is selected; the helpers below that read it or selectedPath directly
	/// assume a path exists.
	/// </summary>
	[Bindable]
	public Player currentPlayer {
		get {
		
			if(StrategyManager.instance.selectedPath == null) {
				return null;
			}
			
			return StrategyManager.instance.selectedPath.defaultPlayerSettings;
		}
	}
	
	#endregion ---------------------------------------------------------------------------------

	private void Update() {

		// Setting Toggle.isOn fires its value-changed event, so the flag keeps OnFSM_Toggle_* from
		// calling PlayerTabTo* while the tabs are synced from UIDialogController each frame.
		ignoreToggle = true; 
		UpdateTabs();
		ignoreToggle = false;

		HandleKeyboardInput();
	}
	
	private void OnEnable() {	
		
		// Do nothing when true.
		if (UIMasterController.instance == null) return;

		// Nullcheck
		if (currentPlayer == null) return;

		// Start coroutine to have correct initialization
		InitializeDelayed();
	}
	
	private void InitializeDelayed() {
		StartCoroutine(InitializeDelayedCoroutine());
	}
	
	/// <summary>
	/// The snapshot is taken before any edit, so Cancel rolls the path back to its state when the
	/// dialog opened.
	/// </summary>
	private IEnumerator InitializeDelayedCoroutine() {
		
		// Itentionally wait one frame for the layout system to build up all inputs.
		yield return null;

        // Serialize current layout to temp.
        StrategyManager.instance.selectedPath.SerializeToTemp();

		// Set initial values. 
		ignoreToggle = true; 
		UpdateTabs();
		UpdateRolePresetVisibility();
		UpdateHasBombVisibility();
		UpdateHasKitVisibility();
		ignoreToggle = false;
		
		// Trigger binding refresh. 
		NotifyPropertyChanged("currentPlayerName");
		NotifyPropertyChanged("currentPlayer");
	}

	private void UpdateTabs() {

		// If neither tab check holds, the toggles keep their current state.
		if(UIDialogController.instance.IsPlayerTabGeneral()) {

			tabGeneralToggle.isOn = true;
			tabRoleToggle.isOn = false;

		} else if(UIDialogController.instance.IsPlayerTabRoles()) {
		
			tabGeneralToggle.isOn = false;
			tabRoleToggle.isOn = true;
		}
	}

	private void UpdateRolePresetVisibility() {

		tRolePresets.SetActive(currentPlayer.side == PlayerSide.Terrorist);
		ctRolePresets.SetActive(currentPlayer.side == PlayerSide.CounterTerrorist);
	}

	private void UpdateHasBombVisibility() {

		// The bomb row shows only for the T side in casual mode; every other combination hides it
		// and its separator.
		if(MapManager.instance.currentMap.mode == MapMode.casual) {

			if(StrategyManager.instance.selectedPath.side == PlayerSide.CounterTerrorist) {

				hasBombOption.SetActive(false);
				hasBombOptionSeparator.SetActive(false);

			} else {

				hasBombOption.SetActive(true);
				hasBombOptionSeparator.SetActive(true);
			}

		} else {

			hasBombOption.SetActive(false);
			hasBombOptionSeparator.SetActive(false);
		}
	}

	private void UpdateHasKitVisibility() {
		// The kit row and its separator show only for the CT side.
		if(StrategyManager.instance.selectedPath.side == PlayerSide.CounterTerrorist) {
			
			hasKitOption.SetActive(true);
			hasKitOptionSeparator.SetActive(true);
			
		} else {
			
			hasKitOption.SetActive(false);
			hasKitOptionSeparator.SetActive(false);
		}
	}

	private void HandleKeyboardInput() {
	
		// Keys are ignored while an overlay is open, such as the grenade-limit popup that Save can
		// show.
		if(UIOverlayController.instance.IsClosed()) {
		
			if(Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter)) {
				OnFSM_Button_Save();
			}
			
			if(Input.GetKeyDown(KeyCode.Escape)) {
				OnFSM_Button_Cancel();
			}
		}
	}

	// Callback from @PlayerLayout.OnLayoutChange.
	public void OnLayoutChanged() {
	
		// Unity does not allow StartCoroutine on an inactive GameObject, so layout changes while
		// the page is hidden do not update the cost text.
		if(gameObject.activeInHierarchy) {
			StartCoroutine(OnLayoutChangedCoroutine());
		}
	}

	// Sync method from Listbox with some delay.
	public IEnumerator OnLayoutChangedCoroutine() {
		
		// Itentionally wait one frame for the layout system to build up all inputs.
		yield return null;
		
		if(currentPlayer == null) {
			yield break;
		}
		
		// Update total price per player (on player page).
		totalCostText.text = currentPlayer.layout.priceFormated;
	}
	
	// FSM Events ---------------------------------------------------------------------------------

	[FSMToggleEvent]
	private void OnFSM_Toggle_TabGeneral(bool isset) {
		if(ignoreToggle) return;
		if(isset) UIDialogController.instance.PlayerTabToGeneral();
	}

	[FSMToggleEvent]
	private void OnFSM_Toggle_TabPresets(bool isset) {
		if(ignoreToggle) return;
		if(isset) UIDialogController.instance.PlayerTabToRoles();
	}

	[FSMButtonEvent]
	private void OnFSM_Button_NewPreset() {
		UIPopupController.instance.ShowAskSavenewpreset();
	}

	[FSMButtonEvent]
	private void OnFSM_Button_Save() {

		// Check for prohibited grenade count per layout. -------------------------------------------------
		WeaponLayout layoutToCheck = StrategyManager.instance.selectedPath.defaultPlayerSettings.layout;

		// Mapping from weapon to a count.
		Dictionary<Weapon, int> weaponCounts = new Dictionary<Weapon, int>();
		// Counts entries per Weapon key, so three of the same grenade in the list gives a count of
		// 3.
		foreach(Weapon weapon in layoutToCheck.grenades) {
			
			if(weaponCounts.ContainsKey(weapon))
				weaponCounts[weapon]++;
			else
				weaponCounts.Add(weapon, 1);
		}

		// Are there weapon exceeding.
		List<System.Tuple<string, int>> weaponExceedingMaxQuantity = new List<System.Tuple<string, int>>();
		foreach(KeyValuePair<Weapon, int> weaponCountTuple in weaponCounts) {

			// No limit for this weapon.
			if(weaponCountTuple.Key.maxQuantity <= 0) continue;
			
			// A maxQuantity of zero or less means no limit. With maxQuantity 2 and a count of 3,
			// the weapon's display name and 2 are added and the loop stops, so at most one entry
			// reaches the popup.
			if(weaponCountTuple.Key.maxQuantity < weaponCountTuple.Value) {
				weaponExceedingMaxQuantity.Add(new System.Tuple<string, int>(weaponCountTuple.Key.displayName, weaponCountTuple.Key.maxQuantity));
				break;
			}
		}

		// Easier to deal with one exceed per popup. (We should have an list popup)
		if(weaponExceedingMaxQuantity.Count > 0) {

			// The path is not committed and the dialog stays open while the popup is shown.
			UIOverlayController.instance.ShowMaximumGrenadesReached(weaponExceedingMaxQuantity);

		} else {

			// On success the strategy is invalidated and the path change announced before the
			// dialog closes.
			StrategyManager.instance.InvalidateStrategy();
			StrategyManager.instance.OnPathChanged();
			UIDialogController.instance.ResetUI();
		}
	}

	[FSMButtonEvent]
	private void OnFSM_Button_Cancel() {

		// Restores the snapshot taken in InitializeDelayedCoroutine.
		StrategyManager.instance.selectedPath.DeserializeFromTemp();
		UIDialogController.instance.ResetUI();
	}

	[FSMButtonEvent]
	private void OnFSM_Button_Delete() {

		StrategyManager.instance.RemoveSelectedPath();
		UIDialogController.instance.ResetUI();
	}

	[FSMButtonEvent]
	private void OnFSM_Button_SelectRole(KeyBindings.CustomRole role) {
	
		// Bomb flag and colour are read first because the whole settings object is replaced by a
		// clone of the role's layout. The clone keeps later edits from changing the stored role.
		// The side is then set from the path.
		bool hasBomb = StrategyManager.instance.selectedPath.defaultPlayerSettings.hasBomb;
		KatanaColor playerColor = StrategyManager.instance.selectedPath.defaultPlayerSettings.playerColor;

		StrategyManager.instance.selectedPath.defaultPlayerSettings = role.layout.Clone();

		StrategyManager.instance.selectedPath.defaultPlayerSettings.hasBomb =hasBomb;
		StrategyManager.instance.selectedPath.defaultPlayerSettings.playerColor = playerColor;

		StrategyManager.instance.selectedPath.defaultPlayerSettings.side = StrategyManager.instance.selectedPath.side;

		UIDialogController.instance.PlayerTabToGeneral();

		// Update ui.
		NotifyPropertyChanged("currentPlayer");
	}

	[FSMButtonEvent]
	private void OnFSM_Button_DeleteRole(KeyBindings.CustomRole role) {

		// Removes the role from the list of the path's side, where any side other than CT uses the
		// T list. The notified name must match the list so bound views refresh.
		if(StrategyManager.instance.selectedPath.side == PlayerSide.CounterTerrorist) {
			KeyBindings.instance.ctCustomRoles.Remove(role);
			KeyBindings.instance.NotifyPropertyChanged("ctCustomRoles");
		} else {
			KeyBindings.instance.tCustomRoles.Remove(role);
			KeyBindings.instance.NotifyPropertyChanged("tCustomRoles");
		}
	}

	#region FSMDropdownBinding.IFilter impl. -----------------------------------------------------
	/// <summary>
	/// Dropdown filter: non-weapon items always pass, and weapons pass only when a player exists
	/// and its side may use them.
	/// </summary>
	public bool ShouldInclude(object item, System.Collections.IList itemList) {

		if(item is Weapon) {
			Weapon weapon = (Weapon)item;

			Player player = currentPlayer;

			// No player no weapons!
			if(player == null) return false;

			// Track weapon restrictions.
			if(player.side == PlayerSide.CounterTerrorist && !weapon.CTCanUse) {
				return false;
			}
			if(player.side == PlayerSide.Terrorist && !weapon.TCanUse) {
				return false;
			}
		}
		
		return true;
	}
	#endregion -----------------------------------------------------------------------------------
}
