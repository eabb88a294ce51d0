/*
 * Handles the buttons of the add-action popup for the selected waypoint. Instant actions (rescue,
 * hold, bomb pick-up or put-down, jump) are built here and appended to
 * StrategyManager.instance.selectedWaypoint through AddAction. Targeted ones (rotate, kill,
 * grenades, strafe) only store a pending target on EditorWaypointInput.instance and leave the rest
 * to that object. Group buttons move the FSM into a sub-state of AddActionPopup instead of
 * closing, and most other handlers end with ClosePopup. On enable, either the incendiary or the
 * molotov button is shown, depending on the selected path's side.
 */
using UnityEngine;
using UnityEngine.UI;

public class AddActionPopup_Page : FSMPage<KatanaBuilderFSM>
{
    /// <summary>
    /// Button objects for the grenade types; of these, only the incendiary and molotov objects are
    /// switched, in OnEnable.
    /// </summary>
    public GameObject grenadeHE;
    public GameObject grenadeSmoke;
    public GameObject grenadeMolotov;
    public GameObject grenadeIncediary;
    public GameObject grenadeDecoy;
    public GameObject grenadeFlashbang;

    private void OnEnable()
    {
        UnityEngine.Debug.Log("Addaction enabled");

        // Runs each time the popup object is activated, so the choice follows the currently
        // selected path: CT shows incendiary and hides molotov, and any other side does the
        // reverse. selectedPath is read without a null check, so a path must be selected before
        // the popup opens.
        if (StrategyManager.instance.selectedPath.side == PlayerSide.CT)
        {
            grenadeIncediary.SetActive(true);
            grenadeMolotov.SetActive(false);
        }
        else
        {
            grenadeIncediary.SetActive(false);
            grenadeMolotov.SetActive(true);
        }
    }

    private void ClosePopup()
    {
        // Leaves only when the AddActionPopup state reports active, so a call made after the FSM
        // has already moved elsewhere does not jump back to pages.Main.None.none.
        if (fsm.GetState(fsmHierarchy.App.pages.Main.None.AddActionPopup.node).isActive)
            fsmHierarchy.App.pages.Main.None.none.node.TraverseHereNonPersistent(fsm);
    }


    #region FSM State Transition Methods

    [FSMButtonEvent]
    public void OnFSM_ClosePopup()
    {
        ClosePopup();
    }

    private void AddAction(WaypointAction action)
    {
        // The popups branch is returned to None before the action is added, whether or not a
        // waypoint is selected.
        fsmHierarchy.App.popups.None.node.TraverseHereNonPersistent(fsm);

        // Both a selected path and a selected waypoint are required; otherwise the action object
        // is dropped and nothing is added.
        if (StrategyManager.instance.selectedPath != null && StrategyManager.instance.selectedWaypoint != null)
        {
            var wp = StrategyManager.instance.selectedWaypoint;
            wp.AddAction(action);
        }
    }

    [FSMButtonEvent]
    private void OnFSM_Button_Rescue()
    {
        AddAction(new WaypointActions.Rescue());
        ClosePopup();
    }

    [FSMButtonEvent]
    private void OnFSM_Button_Rotate()
    {
        // No action is created yet: targetAction tells EditorWaypointInput which kind of action to
        // build next, and the popup then closes.
        EditorWaypointInput.instance.targetAction = EditorWaypointInput.TargetAction.NewRotate;
        ClosePopup();
    }

    [FSMButtonEvent]
    private void OnFSM_Button_Kill()
    {
        EditorWaypointInput.instance.targetAction = EditorWaypointInput.TargetAction.NewKill;
        ClosePopup();
    }

    [FSMButtonEvent]
    private void OnFSM_Button_Hold()
    {
        AddAction(new WaypointActions.HoldPosition());
        ClosePopup();
    }

    [FSMButtonEvent]
    private void OnFSM_Button_GroupBomb()
    {
        // Group buttons open a sub-state under AddActionPopup and do not call ClosePopup, so the
        // popup stays open for the next choice.
        fsmHierarchy.App.pages.Main.None.AddActionPopup.Bomb.node.TraverseHereNonPersistent(fsm);
    }

    [FSMButtonEvent]
    private void OnFSM_Button_BombPickup()
    {
        AddAction(new WaypointActions.PickUpBomb());
        ClosePopup();
    }

    [FSMButtonEvent]
    private void OnFSM_Button_BombPickupDefuse()
    {
        // Adds the same PickUpBomb action as the plain pick-up button.
        AddAction(new WaypointActions.PickUpBomb());
        ClosePopup();
    }

    [FSMButtonEvent]
    private void OnFSM_Button_BombPutdown()
    {
        AddAction(new WaypointActions.PutDownBomb());
        ClosePopup();
    }

    [FSMButtonEvent]
    private void OnFSM_Button_BombPutdownPlant()
    {
        // setBomb = true is the only difference from the plain put-down button.
        AddAction(new WaypointActions.PutDownBomb() { setBomb = true });
        ClosePopup();
    }

    [FSMButtonEvent]
    private void OnFSM_Button_GroupGrenade()
    {
        fsmHierarchy.App.pages.Main.None.AddActionPopup.Grenade.node.TraverseHereNonPersistent(fsm);
    }

    [FSMButtonEvent]
    private void OnFSM_Button_GrenadeSmoke()
    {
        // Every grenade button follows one pattern: targetAction is set to NewGrenade and
        // newAction holds a ThrowGranade whose grenadeId names the type, e.g. "Smoke" here and
        // "Molotov" further down.
        EditorWaypointInput.instance.targetAction = EditorWaypointInput.TargetAction.NewGrenade;
        EditorWaypointInput.instance.newAction = new WaypointActions.ThrowGranade() { grenadeId = "Smoke" };

        ClosePopup();
    }

    [FSMButtonEvent]
    private void OnFSM_Button_GrenadeHE()
    {
        EditorWaypointInput.instance.targetAction = EditorWaypointInput.TargetAction.NewGrenade;
        EditorWaypointInput.instance.newAction = new WaypointActions.ThrowGranade() { grenadeId = "High Explosive" };
        ClosePopup();
    }

    [FSMButtonEvent]
    private void OnFSM_Button_GrenadeIncendietary()
    {
        EditorWaypointInput.instance.targetAction = EditorWaypointInput.TargetAction.NewGrenade;
        EditorWaypointInput.instance.newAction = new WaypointActions.ThrowGranade() { grenadeId = "Incendiary" };
        ClosePopup();
    }

    [FSMButtonEvent]
    private void OnFSM_Button_GrenadeMolotov()
    {
        EditorWaypointInput.instance.targetAction = EditorWaypointInput.TargetAction.NewGrenade;
        EditorWaypointInput.instance.newAction = new WaypointActions.ThrowGranade() { grenadeId = "Molotov" };
        ClosePopup();
    }

    [FSMButtonEvent]
    private void OnFSM_Button_GrenadeDecoy()
    {
        EditorWaypointInput.instance.targetAction = EditorWaypointInput.TargetAction.NewGrenade;
        EditorWaypointInput.instance.newAction = new WaypointActions.ThrowGranade() { grenadeId = "Decoy" };
        ClosePopup();
    }

    [FSMButtonEvent]
    private void OnFSM_Button_GrenadeFlashbang()
    {
        EditorWaypointInput.instance.targetAction = EditorWaypointInput.TargetAction.NewGrenade;
        EditorWaypointInput.instance.newAction = new WaypointActions.ThrowGranade() { grenadeId = "Flashbang" };
        ClosePopup();
    }

    [FSMButtonEvent]
    private void OnFSM_Button_GroupBehavior()
    {
        fsmHierarchy.App.pages.Main.None.AddActionPopup.Behavior.node.TraverseHereNonPersistent(fsm);
    }

    [FSMButtonEvent]
    private void OnFSM_Button_BehaviorNormal()
    {
        // Each behavior button only marks the selected path dirty when a path exists and then
        // closes; none of them adds an action.
        if(StrategyManager.instance.selectedPath != null)
            StrategyManager.instance.selectedPath.isPathDirty = true;

        ClosePopup();
    }

    [FSMButtonEvent]
    private void OnFSM_Button_BehaviorFast()
    {
        if (StrategyManager.instance.selectedPath != null)
            StrategyManager.instance.selectedPath.isPathDirty = true;

        ClosePopup();
    }

    [FSMButtonEvent]
    private void OnFSM_Button_BehaviorCautious()
    {
        if (StrategyManager.instance.selectedPath != null)
            StrategyManager.instance.selectedPath.isPathDirty = true;

        ClosePopup();
    }

    [FSMButtonEvent]
    private void OnFSM_Button_GroupSpecial()
    {
        fsmHierarchy.App.pages.Main.None.AddActionPopup.Special.node.TraverseHereNonPersistent(fsm);
    }

    [FSMButtonEvent]
    private void OnFSM_Button_SpecialStrafe()
    {
        // Seeds the strafe parameter with the default length of a freshly constructed SpecialMove
        // before switching EditorWaypointInput to NewSpecialStrafe.
        EditorWaypointInput.instance.actionParamFloat = new WaypointActions.SpecialMove().length;
        EditorWaypointInput.instance.targetAction = EditorWaypointInput.TargetAction.NewSpecialStrafe;
        ClosePopup();
    }

    [FSMButtonEvent]
    private void OnFSM_Button_SpecialJump()
    {
        AddAction(new WaypointActions.SpecialJump());
        ClosePopup();
    }
    #endregion


}
