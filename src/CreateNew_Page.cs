/*
 * Lets the user name a new strategy, pick a map and a team, and then create it. A fresh Strategy
 * is made each time the page is enabled. OnFSM_Button_CreateStrategy runs a coroutine that
 * installs that Strategy in StrategyManager, loads the map, registers the strategy with the
 * server, saves it and switches to Edit mode. Whether the form or the not-allowed popup shows
 * depends on server.isBuilderUsable.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class CreateNew_Page : FSMPage<KatanaBuilderFSM>
{
    public Button loadButton;
    public Dropdown mapListDropdown;
    public InputField strategyName;

    public GameObject popupAllowed;
    public GameObject popupNotAllowed;

    public PMServer server;
    [Bindable]
    private Strategy newStrategy;

    public GameObject dropdownModeT;
    public GameObject dropdownModeCT;

    #region Unity Functions

    private void Start()
    {

        // Load stays usable if either a map is queued for loading or a test.data file exists in
        // persistentDataPath; it is disabled only when both are missing.
        if (StrategyManager.instance.mapToLoad == null && !System.IO.File.Exists(Application.persistentDataPath + "/test.data"))
        {
            loadButton.interactable = false;
        }

        UpdateMaps();
    }

    public void OnTeamChanged(int val)
    {
        // Team index 0 shows the CT mode dropdown; any other index shows the T one.
        if (val == 0)
        {
            dropdownModeCT.SetActive(true);
            dropdownModeT.SetActive(false);
        }
        else
        {
            dropdownModeCT.SetActive(false);
            dropdownModeT.SetActive(true);
        }
    }
    #endregion

    private void OnEnable()
    {
        newStrategy = new Strategy();

        UnityEngine.Debug.Log("create new - " + server.isBuilderUsable);
        popupAllowed.SetActive(server.isBuilderUsable);
        popupNotAllowed.SetActive(!server.isBuilderUsable);
    }

    private void UpdateMaps()
    {
        mapListDropdown.options.Clear();
        // The options follow the order that Enum.GetValues returns, which is ascending by value.
        var maps = Enum.GetValues(typeof(MapList));
        foreach (var map in maps)
        {
            mapListDropdown.options.Add(new Dropdown.OptionData(map.ToString()));
        }
    }


    [FSMButtonEvent]
    private void OnFSM_Button_CreateStrategy()
    {
        StartCoroutineStrict(OnFSM_Button_CreateStrategyCoroutine());
    }

    private IEnumerator OnFSM_Button_CreateStrategyCoroutine()
    {
        // The dropdown index is cast straight to MapList, so it matches the chosen option only
        // while the enum values run 0, 1, 2 and so on; e.g. the third option, index 2, becomes
        // (MapList)2.
        MapList map = ((MapList)mapListDropdown.value);

        // Old strategy data is cleared before newStrategy is installed, and StrategyChanged fires
        // only after the map load has finished.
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

    [FSMButtonEvent]
    private void OnFSM_Button_BuyBuilder()
    {
        Application.OpenURL("http://strategy-builder.example/fe/en/subscribe");
    }


    [FSMButtonEvent]
    private void OnFSM_Button_Notnow()
    {
        fsmHierarchy.App.pages.Start.MainLoggedIn.node.TraverseHereNonPersistent(fsm);
    }
}
