/*
 * Shows and edits the loadout of the player that belongs to the selected path. Start fills the
 * pistol, knife and grenade dropdowns from StaticData and subscribes to selectedPathChanged, which
 * refreshes the bound name and player and then the cost text. Weapon lists bound through dropdown
 * bindings are filtered by ShouldInclude, so only weapons usable by the current player's side are
 * offered.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class EditPlayerPage : FSMPage<KatanaBuilderFSM>, FSMDropdownBinding.IFilter {

	#region Settings
	
	[Bindable]
	public string currentPlayerName {
		get {
			if (StrategyManager.instance.selectedPath == null)
				return "None";
			if (StrategyManager.instance.selectedPath.side == PlayerSide.CounterTerrorist) {
				return "CT " + StrategyManager.instance.selectedPath.pathName;
			} else if (StrategyManager.instance.selectedPath.side == PlayerSide.Terrorist) {
				return "T " + StrategyManager.instance.selectedPath.pathName;
			}
			throw new System.Exception("Cannot be.");
		}
	}
			
	[Bindable]
	public Player currentPlayer {
		// Gives the selected path's default player settings, or null when no path is selected.
		get {
			if (StrategyManager.instance.selectedPath == null)
				return null;
			return StrategyManager.instance.selectedPath.defaultPlayerSettings;
		}
	}

	public Dropdown mainWeapon;

	public Dropdown pistol;

	public Dropdown knife;

	public List<Dropdown> grenades = new List<Dropdown>();

	public Text totalCost;

	public Dropdown playerRole;

	#endregion

	void Start() {
		{
			var options = new List<Dropdown.OptionData>();
			foreach (var item in StaticData.instance.weaponsPistol) {
				options.Add(new Dropdown.OptionData(item.displayName, item.icon));
			}
			pistol.options = options;
		}
		{
			var options = new List<Dropdown.OptionData>();
			foreach (var item in StaticData.instance.weaponsKnife) {
				options.Add(new Dropdown.OptionData(item.displayName, item.icon));
			}
			knife.options = options;
		}
		{
			// Grenade lists begin with a "None" entry, so each grenade's option index is one more
			// than its position in weaponsGrenade; all grenade dropdowns share this one list.
			var options = new List<Dropdown.OptionData>();
			options.Add(new Dropdown.OptionData("None"));
			foreach (var item in StaticData.instance.weaponsGrenade) {
				options.Add(new Dropdown.OptionData(item.displayName, item.icon));
			}
			foreach (var grenade in grenades) {
				grenade.options = options;
			}
		}
		// Subscribed here and never removed in this class.
		StrategyManager.instance.selectedPathChanged += StrategyManager_selectedPathChanged;
	}

	void Update() {
		if (Input.GetKeyDown(KeyCode.Escape)) {
			OnFSM_Button_Close();
		}
	}

	void StrategyManager_selectedPathChanged () {
		NotifyPropertyChanged("currentPlayerName");
		NotifyPropertyChanged("currentPlayer");
		OnLayoutChanged();
	}


	/// <summary>
	/// Coroutines cannot start on an inactive object, so the refresh is skipped while the page is
	/// hidden.
	/// </summary>
	public void OnLayoutChanged() {
		if (gameObject.activeInHierarchy)
			StartCoroutine(OnLayoutChangedCoroutine());
	}

	public IEnumerator OnLayoutChangedCoroutine() {
		// Waits one frame before reading the price, then stops if no path is selected by then.
		yield return null;
		if (currentPlayer == null)
			yield break;
		totalCost.text = currentPlayer.layout.priceFormated;
	}

	#region FSM Events

	[FSMButtonEvent]
	void OnFSM_Player_Delete() {
		StrategyManager.instance.RemoveSelectedPath();
		fsmHierarchy.App.dialogs.None.node.TraverseHereNonPersistent(fsm);
	}

	/// <summary>
	/// Raised on Button.OnButton event.
	/// </summary>
	[FSMButtonEvent]
	void OnFSM_Button_Close() {
		fsmHierarchy.App.dialogs.None.node.TraverseHereNonPersistent(fsm);
	}
	#endregion

	#region FSMDropdownBinding.IFilter implementation

	/// <summary>
	/// Items that are not weapons are always included. Weapons are excluded when no player is
	/// selected or when the player's side cannot use them; players of any other side see all
	/// weapons.
	/// </summary>
	public bool ShouldInclude (object item, System.Collections.IList itemList) {
		if (item is Weapon) {
			Weapon weapon = (Weapon)item;
			Player player = currentPlayer;
			if (player == null)
				return false;
			if (player.side == PlayerSide.CounterTerrorist) {
				if (!weapon.CTCanUse)
					return false;
			} else if (player.side == PlayerSide.Terrorist) {
				if (!weapon.TCanUse)
					return false;
			}
		}
		return true;
	}

	#endregion
}
