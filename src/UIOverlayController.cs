/*
 * Owns the overlays branch of the Katana FSM. ResetUI returns it to None, IsClosed reports whether
 * None is active, and each Show method moves to one overlay under Overlay, with two of them
 * storing data on UIDataAccess.instance first. UIMasterController reaches it through instance for
 * resets, quit checks and the not-available-in-viewer notice.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIOverlayController : FSMPage<KatanaBuilderFSM> {

    #region Singleton

    public static UIOverlayController instance { get; private set; }

    #endregion

    #region Unity Functions

    /// <summary>
    /// Unity Awake
    /// </summary>
    protected override void Awake() {
        #region Framework Initiation

        // Base
        base.Awake();

        #endregion

        instance = this;
    }
    
    #endregion
    
    public void ResetUI()
    {
        // ResetUI uses the persistent form of traversal, while the Show methods use the
        // non-persistent one.
        fsmHierarchy.Katana.overlays.None.node.TraverseHerePersistent(fsm);
    }

    public bool IsClosed()
    {
        return fsm.GetState(fsmHierarchy.Katana.overlays.None.node).isActive;
    }

    public void ShowWaitForServer()
    {
        fsmHierarchy.Katana.overlays.Overlay.WaitForServer.node.TraverseHereNonPersistent(fsm);
    }
    public void ShowWaitForLoading()
    {
        fsmHierarchy.Katana.overlays.Overlay.WaitForLoading.node.TraverseHereNonPersistent(fsm);
    }
    public void ShowAskSaveStrategyOnQuit()
    {
        fsmHierarchy.Katana.overlays.Overlay.AskSaveStrategyOnQuit.node.TraverseHereNonPersistent(fsm);
    }
    public void ShowMaximumGrenadesReached(List<System.Tuple<string, int>> grenadeMessages)
    {
        // The list is stored before the state change, so it is already on UIDataAccess when the
        // overlay state is entered; each tuple pairs a string with an int.
        UIDataAccess.instance.greandeLimits = grenadeMessages;
        fsmHierarchy.Katana.overlays.Overlay.InfoMaximumGrenadesReached.node.TraverseHereNonPersistent(fsm);
    }

    public void ShowNotAvailableInViewer()
    {
        fsmHierarchy.Katana.overlays.Overlay.InfoNotAvailableInViewer.node.TraverseHereNonPersistent(fsm);
    }
    public void ShowNetworkError(string message)
    {
        // Same order as above: the message is stored first, then the overlay is entered.
        UIDataAccess.instance.networkError = message;
        fsmHierarchy.Katana.overlays.Overlay.NetworkError.node.TraverseHereNonPersistent(fsm);
    }
    public void ShowLoggedOut()
    {
        fsmHierarchy.Katana.overlays.Overlay.LoggedOut.node.TraverseHereNonPersistent(fsm);
    }
}
