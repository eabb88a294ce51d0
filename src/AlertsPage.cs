/*
 * Shows error, warning, info and help popups in the App.popups branch of the FSM, one method per
 * popup, and closes them again from the shared OK button. Other code reaches it through the static
 * instance. Awake sets that instance after base.Awake, so this page must have woken before any
 * caller uses it, and a later Awake on another copy would replace it.
 */
using UnityEngine;

public class AlertsPage : FSMPage<KatanaBuilderFSM>
{

    #region Singleton

    /// <summary>Static singleton property</summary>
    public static AlertsPage instance { get; private set; }

    #endregion
    #region Unity Functions

    /// <summary>
    /// Unity Awake
    /// </summary>
    protected override void Awake()
    {
        #region Framework Initiation

        // Base
        base.Awake();

        #endregion

        // Assigned after base.Awake, so the framework setup has finished before the page is
        // exposed through instance.
        instance = this;
    }
    #endregion

    /// <summary>
    /// Each show method is a single non-persistent traversal to its own popup node and passes no
    /// data along.
    /// </summary>
    public void showErrorWaypointMustBeInTSpawnArea()
    {
        fsmHierarchy.App.popups.Error_NotInTSpawnArea.node.TraverseHereNonPersistent(fsm);
    }

    public void showErrorWaypointMustBeInCTSpawnArea()
    {
        fsmHierarchy.App.popups.Error_NotInCTSpawnArea.node.TraverseHereNonPersistent(fsm);
    }

    public void showErrorNoPathToWaypoint()
    {
        fsmHierarchy.App.popups.Error_NoPathToWaypoint.node.TraverseHereNonPersistent(fsm);
    }
    public void showErrorTeleportToFar()
    {
        fsmHierarchy.App.popups.Error_WaypointTooFar.node.TraverseHereNonPersistent(fsm);
    }

    public void showErrorNoPathSelected()
    {
        fsmHierarchy.App.popups.Error_NoPathSelected.node.TraverseHereNonPersistent(fsm);
    }

    internal void showErrorCannotDeleteFirstWaypoint()
    {
        fsmHierarchy.App.popups.Error_CannotDeleteFirstWayoint.node.TraverseHereNonPersistent(fsm);
    }

    public void showWarningKillSelectTarget()
    {
        fsmHierarchy.App.popups.Warning_KillSelectTarget.node.TraverseHereNonPersistent(fsm);
    }

    public void showErrorNotImplementedMW()
    {
        fsmHierarchy.App.popups.Error_NotImplementedMW.node.TraverseHereNonPersistent(fsm);
    }

    public void showAskSaveStrategyOnExit()
    {
        fsmHierarchy.App.popups.Ask_SaveStrategyOnExit.node.TraverseHereNonPersistent(fsm);
    }
    public void showInfoSaveSuccess()
    {
        fsmHierarchy.App.popups.Info_SaveSuccessful.node.TraverseHereNonPersistent(fsm);
    }
    public void showInfoSaveFail()
    {
        fsmHierarchy.App.popups.Info_SaveFailed.node.TraverseHereNonPersistent(fsm);
    }

    public void showErrorToMuchResues()
    {
        fsmHierarchy.App.popups.Error_TooMuchRescued.node.TraverseHereNonPersistent(fsm);
    }

    public void showHelpKeys()
    {
        fsmHierarchy.App.popups.Help_Keys.node.TraverseHereNonPersistent(fsm);
    }

    #region FSM State Transition Methods

    /// <summary>
    /// Close popup
    /// </summary>
    [FSMButtonEvent]
    private void OnFSM_Button_OK()
    {
        // OK is shared by every popup here: it returns the popups branch to None, whichever popup
        // is open.
        fsmHierarchy.App.popups.None.node.TraverseHereNonPersistent(fsm);
    }
    #endregion
}
