/*
 * Drives the top-level Katana state machine. It switches between home, create-new, editor builder
 * and viewer modes, keeps callout interactivity in step with each mode, and answers queries about
 * which state is active. Most Start methods first close the five parallel UI layers (overlay,
 * dialog, popup, menu, floater) through ResetAllParallelUI; the topmost layer is reset only by
 * ResetAllUI at startup. Viewer mode blocks the editing modes and shows an overlay instead. On
 * quit, while the builder is active, it cancels the quit and may ask whether to save.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class UIMasterController : FSMPage<KatanaBuilderFSM>
{
    /// <summary>
    /// When true, create-new, the builder and preview are refused and the not-available overlay is
    /// shown instead.
    /// </summary>
    public bool isViewerMode = false;
    /// <summary>
    /// Read in Start to show or hide debug_panel, and checked by each mode switch before it logs.
    /// </summary>
    public bool isDebugMode = false;
    public GameObject debug_panel;
    /// <summary>
    /// Reset to false in Start. OnApplicationQuit sets it to true outside the builder, and a true
    /// value lets the quit through.
    /// </summary>
    public bool allowQuitting;
    #region Singleton
    /// <summary>Static singleton property</summary>
    public static UIMasterController instance { get; private set; }
    #endregion

    /// <summary>
    /// Unity Awake
    /// </summary>
    protected override void Awake()
    {
        // Base
        base.Awake();

        instance = this;
    }

    private void Start()
    {
        // Asks Unity to render the whole application at 30 frames per second.
        UnityEngine.Application.targetFrameRate = 30;


        allowQuitting = false;
        debug_panel.SetActive(isDebugMode);

        ResetAllUI();
    }

    private void OnApplicationQuit()
    {
        // Trace: in the builder with the overlay closed, the save question is shown and the quit
        // is cancelled. In the builder with an overlay open, the quit is cancelled and no question
        // is shown. Outside the builder, allowQuitting becomes true and Quit is called.
        if(!allowQuitting)
        {
            if (isEditorBuilder)
            {
                if (UIOverlayController.instance.IsClosed())
                    AlertsPage.instance.showAskSaveStrategyOnExit();
            }
            else
            {
                allowQuitting = true;
            }
        }


        if(!allowQuitting)
            UnityEngine.Application.CancelQuit();
        else
            UnityEngine.Application.Quit();
    }

    public void StartUIHomeOffline()
    {
        if (isDebugMode) Debug.Log("UIMasterController: StartUIHomeOffline");

        // The parallel layers are closed before the home state is entered.
        ResetAllParallelUI();

        fsmHierarchy.Katana.main.Home.Offline.node.TraverseHereNonPersistent(fsm);
    }

    public void StartUIHomeOnline()
    {
        if (isDebugMode) Debug.Log("UIMasterController: StartUIHomeOnline");

        ResetAllParallelUI();

        // Online home branches on the server flag: BuilderYes when the builder is usable,
        // otherwise BuilderNo.
        if (UIDataAccess.instance.server.isBuilderUsable)
            SwitchOnlineToBuilderYes();
        else
            SwitchOnlineToBuilderNo();
    }

    public void SwitchOnlineToBuilderYes()
    {
        fsmHierarchy.Katana.main.Home.Online.BuilderYes.node.TraverseHereNonPersistent(fsm);
    }
    public void SwitchOnlineToBuilderNo()
    {
        fsmHierarchy.Katana.main.Home.Online.BuilderNo.node.TraverseHereNonPersistent(fsm);
    }

    public void StartUIHomeOnlineCreateNew()
    {
        if (isDebugMode) Debug.Log("UIMasterController: StartUIHomeOnlineCreateNew");

        ResetAllParallelUI();

        // The reset above has already run, so even a refused request closes any open overlay,
        // dialog, popup, menu or floater before the not-available overlay appears.
        if (isViewerMode)
        {
            UIOverlayController.instance.ShowNotAvailableInViewer();
            return;
        }

        // Hides the debug panel for create-new; within this class, only Start can turn it back on.
        debug_panel.SetActive(false);

        // Two traversals in separate branches: the main branch goes to CreateNew and the dialogs
        // branch goes to the Strategy dialog.
        fsmHierarchy.Katana.main.Home.CreateNew.node.TraverseHereNonPersistent(fsm);
        fsmHierarchy.Katana.dialogs.Dialog.Strategy.node.TraverseHereNonPersistent(fsm);
    }

    public bool isUIHomeOnlineCreateNew
    {
        get { return fsm.GetState(fsmHierarchy.Katana.main.Home.CreateNew.node).isActive; }
    }

    public void StartUIEditorBuilder()
    {
        if (isDebugMode) Debug.Log("UIMasterController: StartUIEditorBuilder");

        ResetAllParallelUI();

        if (isViewerMode)
        {
            UIOverlayController.instance.ShowNotAvailableInViewer();
            return;
        }

        // Entering the builder lands directly in its Path sub-state, and callout states are left
        // unchanged here, unlike in SwitchToBuilder.
        fsmHierarchy.Katana.main.Editor.Builder.Path.node.TraverseHereNonPersistent(fsm);
    }
    public bool isEditorBuilder
    {
        get { return fsm.GetState(fsmHierarchy.Katana.main.Editor.Builder.node).isActive; }
    }
    public bool isEditorViewer
    {
        get { return fsm.GetState(fsmHierarchy.Katana.main.Editor.Viewer.node).isActive; }
    }
    public void StartUIEditorViewer()
    {
        if (isDebugMode) Debug.Log("UIMasterController: StartUIEditorViewer");

        ResetAllParallelUI();

        fsmHierarchy.Katana.main.Editor.Viewer.View.node.TraverseHereNonPersistent(fsm);
        
        // Viewer, playbook, lobby and preview all make every callout Selectable; builder and path
        // make them Unselectable, and notes makes them Editable.
        foreach (var c in StrategyManager.instance.GetCallouts())
            c.state = Callout.CalloutState.Selectable;
    }
    public void StartUIEditorPlaybook()
    {
        if (isDebugMode) Debug.Log("UIMasterController: StartUIEditorPlaybook");

        ResetAllParallelUI();

        fsmHierarchy.Katana.main.Editor.Viewer.Playbook.node.TraverseHereNonPersistent(fsm);

        foreach (var c in StrategyManager.instance.GetCallouts())
            c.state = Callout.CalloutState.Selectable;
    }
    public void StartUIEditorLobby(bool captain_is_me)
    {
        if (isDebugMode) Debug.Log("UIMasterController: StartUIEditorLobby " + captain_is_me);

        ResetAllParallelUI();

        // captain_is_me picks the Captain or the Member lobby sub-state.
        if (captain_is_me)
            fsmHierarchy.Katana.main.Editor.Viewer.Lobby.Captain.node.TraverseHereNonPersistent(fsm);
        else
            fsmHierarchy.Katana.main.Editor.Viewer.Lobby.Member.node.TraverseHereNonPersistent(fsm);

        foreach (var c in StrategyManager.instance.GetCallouts())
            c.state = Callout.CalloutState.Selectable;
    }
    /// <summary>
    /// Unlike the Start methods, the Switch methods do not reset the parallel layers, so any open
    /// popup or menu stays open.
    /// </summary>
    public void SwitchToBuilder()
    {
        if (isDebugMode) Debug.Log("UIMasterController: SwitchToBuilder");

        if (isViewerMode)
        {
            UIOverlayController.instance.ShowNotAvailableInViewer();
            return;
        }

        fsmHierarchy.Katana.main.Editor.Builder.node.TraverseHereNonPersistent(fsm);

        foreach (var c in StrategyManager.instance.GetCallouts())
            c.state = Callout.CalloutState.Unselectable;
    }
    public void SwitchToPreview()
    {
        if (isDebugMode) Debug.Log("UIMasterController: SwitchToPreview");

        if (isViewerMode)
        {
            UIOverlayController.instance.ShowNotAvailableInViewer();
            return;
        }

        fsmHierarchy.Katana.main.Editor.Viewer.Preview.node.TraverseHereNonPersistent(fsm);

        foreach (var c in StrategyManager.instance.GetCallouts())
            c.state = Callout.CalloutState.Selectable;
    }
    public bool isViewerPreview
    {
        get { return fsm.GetState(fsmHierarchy.Katana.main.Editor.Viewer.Preview.node).isActive; }
    }
    public void SwitchBuilderToPath()
    {
        if (isDebugMode) Debug.Log("UIMasterController: SwitchBuilderToPath");

        fsmHierarchy.Katana.main.Editor.Builder.Path.node.TraverseHereNonPersistent(fsm);

        foreach (var c in StrategyManager.instance.GetCallouts())
            c.state = Callout.CalloutState.Unselectable;

    }
    public void SwitchBuilderToNotes()
    {
        if (isDebugMode) Debug.Log("UIMasterController: SwitchBuilderToNotes");

        fsmHierarchy.Katana.main.Editor.Builder.Note.node.TraverseHereNonPersistent(fsm);

        foreach (var c in StrategyManager.instance.GetCallouts())
            c.state = Callout.CalloutState.Editable;
    }
    public void SwitchBuilderActionKillTarget()
    {
        if (isDebugMode) Debug.Log("UIMasterController: SwitchBuilderActionKillTarget");

        fsmHierarchy.Katana.main.Editor.Builder.Action.KillTarget.node.TraverseHereNonPersistent(fsm);
    }
    public void SwitchBuilderActionGrenade()
    {
        if (isDebugMode) Debug.Log("UIMasterController: SwitchBuilderActionGrenade");

        fsmHierarchy.Katana.main.Editor.Builder.Action.Grenade.node.TraverseHereNonPersistent(fsm);
    }
    public void SwitchBuilderActionRotate()
    {
        if (isDebugMode) Debug.Log("UIMasterController: SwitchBuilderActionRotate");

        fsmHierarchy.Katana.main.Editor.Builder.Action.Rotate.node.TraverseHereNonPersistent(fsm);
    }
    public void SwitchBuilderActionSpecialStrafe()
    {
        if (isDebugMode) Debug.Log("UIMasterController: SwitchBuilderActionSpecialStrafe");

        fsmHierarchy.Katana.main.Editor.Builder.Action.SpecialStrafe.node.TraverseHereNonPersistent(fsm);
    }



    public void ExitBuilderAction()
    {
        if (isDebugMode) Debug.Log("UIMasterController: ExitBuilderAction");

        // Leaving any action sub-state goes back through SwitchBuilderToPath, which also makes the
        // callouts Unselectable.
        SwitchBuilderToPath();
    }
    /// <summary>
    /// The is* properties only read whether a node is active; isBuilderActionMode checks the Action
    /// node itself rather than any one of its sub-states.
    /// </summary>
    public bool isBuilderPath
    {
        get { return fsm.GetState(fsmHierarchy.Katana.main.Editor.Builder.Path.node).isActive; }
    }
    public bool isBuilderNote
    {
        get { return fsm.GetState(fsmHierarchy.Katana.main.Editor.Builder.Note.node).isActive; }
    }
    public bool isBuilderActionMode
    {
        get { return fsm.GetState(fsmHierarchy.Katana.main.Editor.Builder.Action.node).isActive; }
    }
    public bool isBuilderActionKillTarget
    {
        get { return fsm.GetState(fsmHierarchy.Katana.main.Editor.Builder.Action.KillTarget.node).isActive; }
    }
    public bool isBuilderActionGrenade
    {
        get { return fsm.GetState(fsmHierarchy.Katana.main.Editor.Builder.Action.Grenade.node).isActive; }
    }
    public bool isBuilderActionRotate
    {
        get { return fsm.GetState(fsmHierarchy.Katana.main.Editor.Builder.Action.Rotate.node).isActive; }
    }
    public bool isBuilderActionSpecialStrafe
    {
        get { return fsm.GetState(fsmHierarchy.Katana.main.Editor.Builder.Action.SpecialStrafe.node).isActive; }
    }



    public void ResetAllUI()
    {
        ResetAllParallelUI();
        // Topmost is reset only here, so an update notice survives the mode changes that call
        // ResetAllParallelUI alone.
        UITopmostController.instance.ResetUI();
    }
    public void ResetAllParallelUI()
    {
        UIOverlayController.instance.ResetUI();
        UIDialogController.instance.ResetUI();
        UIPopupController.instance.ResetUI();
        UIMenuController.instance.ResetUI();
        UIFloaterController.instance.ResetUI();
    }

    public bool IsAllParallelUIClosed()
    {
        bool res = false;
        // True only when all five layers are at None; the && chain stops at the first layer that
        // is open.
        if (UIOverlayController.instance.IsClosed()
            && UIDialogController.instance.IsClosed()
            && UIPopupController.instance.IsClosed()
            && UIMenuController.instance.IsClosed()
            && UIFloaterController.instance.IsClosed())
        {
            res = true;
        }
        else
        {
            res = false;
        }
        return res;
    }

}
