/*
 * Moves the KatanaBuilderFSM between the dialog nodes under Katana.dialogs and reports which node
 * is active. Each Show or TabTo method traverses fsm to one node, and the matching Is method reads
 * whether that node's state is active. ResetUI enters the None node persistently, while dialogs
 * and tabs are entered non-persistently. IsClosed is true exactly when None is active.
 */
using UnityEngine;

public class UIDialogController : FSMPage<KatanaBuilderFSM> {

    #region Singleton

    public static UIDialogController instance { get; private set; }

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

        // Null until this Awake runs; a second controller's Awake replaces it.
        instance = this;
    }

    #endregion

    public void ResetUI()
    {
        fsmHierarchy.Katana.dialogs.None.node.TraverseHerePersistent(fsm);
    }

    public bool IsClosed()
    {
        return fsm.GetState(fsmHierarchy.Katana.dialogs.None.node).isActive;
    }

    public void ShowPlayer()
    {
        fsmHierarchy.Katana.dialogs.Dialog.Player.node.TraverseHereNonPersistent(fsm);
    }

    public void ShowNote(bool isAdd)
    {
        // Add and Edit are separate nodes, and IsNoteAdd later tells which of them is active.
        if (isAdd)
            fsmHierarchy.Katana.dialogs.Dialog.Note.Add.node.TraverseHereNonPersistent(fsm);
        else
            fsmHierarchy.Katana.dialogs.Dialog.Note.Edit.node.TraverseHereNonPersistent(fsm);
    }

    public void ShowNoteWithPosition(bool isAdd, RaycastHit hit)
    {
        // Stored before the traversal, so the hit is already on UIDataAccess by the time the note
        // node is entered.
        UIDataAccess.instance.hitValue = hit;
        ShowNote(isAdd);
    }

    public bool IsNoteAdd()
    {
        return fsm.GetState(fsmHierarchy.Katana.dialogs.Dialog.Note.Add.node).isActive;
    }

    public void ConfigTabToHotkeys()
    {
        fsmHierarchy.Katana.dialogs.Dialog.Config.Hotkeys.node.TraverseHereNonPersistent(fsm);
    }
    public void ConfigTabToColors()
    {
        fsmHierarchy.Katana.dialogs.Dialog.Config.Colors.node.TraverseHereNonPersistent(fsm);
    }
    public void ConfigTabToControl()
    {
        fsmHierarchy.Katana.dialogs.Dialog.Config.Control.node.TraverseHereNonPersistent(fsm);
    }

    public bool IsConfigTabHotkeys()
    {
        return fsm.GetState(fsmHierarchy.Katana.dialogs.Dialog.Config.Hotkeys.node).isActive;
    }
    public bool IsConfigTabColors()
    {
        return fsm.GetState(fsmHierarchy.Katana.dialogs.Dialog.Config.Colors.node).isActive;
    }
    public bool IsConfigTabControl()
    {
        return fsm.GetState(fsmHierarchy.Katana.dialogs.Dialog.Config.Control.node).isActive;
    }

    public void PlayerTabToGeneral()
    {
        fsmHierarchy.Katana.dialogs.Dialog.Player.General.node.TraverseHereNonPersistent(fsm);
    }
    public void PlayerTabToRoles()
    {
        fsmHierarchy.Katana.dialogs.Dialog.Player.Roles.node.TraverseHereNonPersistent(fsm);
    }

    public bool IsPlayerTabGeneral()
    {
        return fsm.GetState(fsmHierarchy.Katana.dialogs.Dialog.Player.General.node).isActive;
    }
    public bool IsPlayerTabRoles()
    {
        return fsm.GetState(fsmHierarchy.Katana.dialogs.Dialog.Player.Roles.node).isActive;
    }
}
