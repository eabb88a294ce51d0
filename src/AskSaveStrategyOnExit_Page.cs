/*
 * Handles the three answers to the save-on-exit question: save and then leave, leave without
 * saving, or stay.
 */
using UnityEngine;
using UnityEngine.UI;

public class AskSaveStrategyOnExit_Page : FSMPage<KatanaBuilderFSM>
{
    #region Unity Functions

    void Start ()
    {
    }
	
	void Update ()
    {
    }

    #endregion
    #region FSM State Transition Methods

    /// <summary>
    /// Save and go to the main page
    /// </summary>
    [FSMButtonEvent]
    private void OnFSM_Button_Save()
    {
        // The save runs first; the popup branch is then cleared before the page moves to
        // MainLoggedIn.
        Edit_Page.instance.DoSave();

        fsmHierarchy.App.popups.None.node.TraverseHereNonPersistent(fsm);
        fsmHierarchy.App.pages.Start.MainLoggedIn.node.TraverseHereNonPersistent(fsm);
    }

    [FSMButtonEvent]
    private void OnFSM_Button_NoSave()
    {
        fsmHierarchy.App.popups.None.node.TraverseHereNonPersistent(fsm);
        fsmHierarchy.App.pages.Start.MainLoggedIn.node.TraverseHereNonPersistent(fsm);
    }

    [FSMButtonEvent]
    private void OnFSM_Button_Cancel()
    {
        // Cancel clears only the popup and leaves the current page as it is.
        fsmHierarchy.App.popups.None.node.TraverseHereNonPersistent(fsm);
    }
    #endregion
}
