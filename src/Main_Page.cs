/*
 * Creation page for a new strategy. The map dropdown is filled from the MapList enum, and the team
 * dropdown switches which mode dropdown is visible. Create clears the old strategy data and
 * installs a fresh Strategy with the chosen map and name. It then loads the map, creates and saves
 * the strategy on the server, and enters edit mode.
 */
using System;
using System.Collections;
using System.IO;
using FullInspector;
using UnityEngine;
using UnityEngine.UI;

public class Main_Page : FSMPage<KatanaBuilderFSM> {
	public Button loadButton;
	public Dropdown mapListDropdown;
	public InputField strategyName;

	[BindableAttribute]
	Strategy newStrategy;

	public GameObject dropdownModeT,dropdownModeCT;

	// Use this for initialization
	void Start() {
		// The load button is disabled only when there is no pending map and no save file in
		// persistentDataPath.
		if (StrategyManager.instance.mapToLoad == null) {
			if (!File.Exists(Application.persistentDataPath + "/test.data")) {
				loadButton.interactable = false;
			}
		}
		UpdateMaps();

	}
	/// <summary>
	/// Index 0 shows the CT mode dropdown; any other index shows the T one.
	/// </summary>
	public void OnTeamChanged(int val) {
		if (val == 0) {
			dropdownModeCT.SetActive(true);
			dropdownModeT.SetActive(false);
		} else {
			dropdownModeCT.SetActive(false);
			dropdownModeT.SetActive(true);
		}
	}
	/// <summary>
	/// A fresh Strategy on every activation, so leaving and reopening the page discards unsaved
	/// input.
	/// </summary>
	void OnEnable () {
		newStrategy = new Strategy();
	}
	/// <summary>
	/// Options follow enum order, and the selected index is cast straight back to MapList, which
	/// only works while the enum values run consecutively from 0.
	/// </summary>
	void UpdateMaps() {
		mapListDropdown.options.Clear();
		var maps = Enum.GetValues(typeof(MapList));
		foreach (var item in maps) {
			mapListDropdown.options.Add(new Dropdown.OptionData(item.ToString()));
		}
	}



	[FSMButtonEvent]
	void OnFSM_Button_CreateStrategy() {
		StartCoroutineStrict(OnFSM_Button_CreateStrategyCoroutine());
	}

	/// <summary>
	/// The order matters: data is cleared before the new strategy is assigned, and the map finishes
	/// loading before the change event. The server creation completes before the save, and edit
	/// mode is entered last.
	/// </summary>
	IEnumerator OnFSM_Button_CreateStrategyCoroutine() {
		
		MapList map = (MapList)mapListDropdown.value;
		StrategyManager.instance.ClearStrategyData();
		StrategyManager.instance.strategy = newStrategy;
		StrategyManager.instance.strategy.map = map;
		StrategyManager.instance.strategy.name = strategyName.text;
		yield return MapManager.instance.LoadMap(map, true);
		StrategyManager.instance.StrategyChanged();
		yield return PMServer.CreateStrategy();
		PMServer.SaveStrategyData(false);

		fsmHierarchy.App.pages.Main.modes.Edit.node.TraverseHereNonPersistent(fsm);
	}


}
