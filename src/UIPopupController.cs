/*
 * Owns the popups branch of the Katana FSM. ResetUI returns it to None, IsClosed reports whether
 * None is active, and each capitalised Show method moves to one popup under Popup. The lower-case
 * internal methods change no FSM state and only write a warning to the Unity log. Other code
 * reaches it through the static instance that Awake sets.
 */
using UnityEngine;
using BestHTTP;
using Vectrosity;
using System.Security.Cryptography;
using System.Diagnostics;
using UnityEngine.UI;

using Debug = UnityEngine.Debug;

public class UIPopupController : FSMPage<KatanaBuilderFSM> {

    #region Singleton

    public static UIPopupController instance { get; private set; }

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
        // A persistent traversal, unlike the non-persistent one used by the Show methods below.
        fsmHierarchy.Katana.popups.None.node.TraverseHerePersistent(fsm);
    }

    public bool IsClosed()
    {
        return fsm.GetState(fsmHierarchy.Katana.popups.None.node).isActive;
    }



    public void ShowAskSaveStrategy()
    {
        fsmHierarchy.Katana.popups.Popup.AskSaveStrategy.node.TraverseHereNonPersistent(fsm);
    }
    public void ShowAskPressButton()
    {
        fsmHierarchy.Katana.popups.Popup.AskPressButton.node.TraverseHereNonPersistent(fsm);
    }

    public void ShowAskSavenewpreset()
    {
        fsmHierarchy.Katana.popups.Popup.AskSavenewpreset.node.TraverseHereNonPersistent(fsm);
    }

    public void ShowInfoLoginFailed()
    {
        fsmHierarchy.Katana.popups.Popup.InfoLoginFailed.node.TraverseHereNonPersistent(fsm);
    }
    public void ShowInfoSaveSuccessfulAndValid()
    {
        fsmHierarchy.Katana.popups.Popup.InfoSaveSuccessAndValid.node.TraverseHereNonPersistent(fsm);
    }
    public void ShowInfoSaveSuccessfulButInvalid()
    {
        fsmHierarchy.Katana.popups.Popup.InfoSaveSuccessButInvalid.node.TraverseHereNonPersistent(fsm);
    }
    public void ShowInfoSaveFailed()
    {
        fsmHierarchy.Katana.popups.Popup.InfoSaveFailed.node.TraverseHereNonPersistent(fsm);
    }

    /// <summary>
    /// These internal methods share names with the show methods of AlertsPage but only log a
    /// warning, so callers get no popup from them.
    /// </summary>
    internal void showErrorNoPathSelected()
    {
        Debug.LogWarning("Missing popup: showErrorNoPathSelected");
    }

    internal void showInfoSaveSuccess()
    {
        Debug.LogWarning("Missing popup: showInfoSaveSuccess");
    }

    internal void showInfoSaveFail()
    {
        Debug.LogWarning("Missing popup: showInfoSaveFail");
    }

    internal void showErrorNoPathToWaypoint()
    {
        Debug.LogWarning("Missing popup: showErrorNoPathToWaypoint");
    }

    internal void showErrorTeleportToFar()
    {
        Debug.LogWarning("Missing popup: showErrorTeleportToFar");
    }

    internal void showErrorToMuchResues()
    {
        Debug.LogWarning("Missing popup: showErrorToMuchResues");
    }

    internal void ShowMaximumActionsReached()
    {
    }
}
