/*
 * Drives the popup for editing the selected waypoint's actions and for picking a target when a new
 * action is added. The targetAction setter is the central switch: it moves the FSM to the matching
 * popup, sets the select-target mode that the static properties expose, and sets the prompt text.
 * SelectTargetPosition and SelectTargetPath take the picked target, call the matching Finish
 * method to build and attach the action, and then always reset targetAction to None. The single
 * live page is kept in the static instance from Awake, so the static properties report None until
 * a page has awoken.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditActionPopup_Page : FSMPage<KatanaBuilderFSM> {

	public static EditActionPopup_Page instance { get; private set; }

	/// <summary>
	/// Which kind of new action is waiting for a target; None means no target is being picked.
	/// </summary>
	public enum TargetAction {
		None,
		NewKill,
		NewGrenade,
		NewRotate,
		NewSpecialStrafe
	}

	/// <summary>
	/// Which kind of click a pending action needs: Path for a player's path, Position for a map
	/// point.
	/// </summary>
	public enum TargetMode {
		None,
		Path,
		Position
	}

	/// <summary>
	/// Static, so other code can check the pick mode without a page reference; it reports None when
	/// no page has awoken.
	/// </summary>
	public static TargetMode selectTargetMode {
		get {
			if (instance == null)
				return TargetMode.None;
			else
				return instance._selectTargetMode;
		}
	}

	public static bool isInSpecialMode {
		get {
			return selectTargetMode != TargetMode.None;
		}
	}

	public Text selectTargetInfoText;

	private TargetMode _selectTargetMode;

	private TargetAction _targetAction;

	public TargetAction targetAction {
		get {
			return _targetAction;
		}
		// Each non-None value shows the same select-target warning popup and differs only in mode
		// and prompt; None hides popups and clears the mode. The new value is stored only after
		// the popup and text are updated.
		set {
			if (value == TargetAction.None) {
				fsmHierarchy.App.popups.None.node.TraverseHereNonPersistent(fsm);
				_selectTargetMode = TargetMode.None;
			}
			if (value == TargetAction.NewKill) {
				fsmHierarchy.App.popups.Warning_KillSelectTarget.node.TraverseHereNonPersistent(fsm);
				_selectTargetMode = TargetMode.Path;
				selectTargetInfoText.text = "KILL TARGET: Please select a target by clicking on an enemy player's path.";
			}
			if (value == TargetAction.NewGrenade) {
				fsmHierarchy.App.popups.Warning_KillSelectTarget.node.TraverseHereNonPersistent(fsm);
				_selectTargetMode = TargetMode.Position;
				selectTargetInfoText.text = "THROW GRENADE: Please select a target by clicking on the map.";
			}
			if (value == TargetAction.NewRotate) {
				fsmHierarchy.App.popups.Warning_KillSelectTarget.node.TraverseHereNonPersistent(fsm);
				_selectTargetMode = TargetMode.Position;
				selectTargetInfoText.text = "STRAFE: Please select a direction.";
			}
			if (value == TargetAction.NewSpecialStrafe) {
				fsmHierarchy.App.popups.Warning_KillSelectTarget.node.TraverseHereNonPersistent(fsm);
				_selectTargetMode = TargetMode.Position;
				selectTargetInfoText.text = "SPECIAL STRAFE: Please select a target position.";	
			}
			_targetAction = value;
		}
	}

	protected override void Awake() {
		base.Awake();
		instance = this;
	}

	public WaypointAction selectActionAfterEnable;

	public Transform actionContainer;

	internal WaypointAction selectedAction;

	internal WaypointAction newAction;

	/// <summary>
	/// Position picks serve grenade, rotate and special-strafe actions; for any other pending
	/// action the click only cancels the pick.
	/// </summary>
	public void SelectTargetPosition(Vector3 position) {
		if (targetAction == TargetAction.NewGrenade) {
			FinishAddGrenade(position);
		}
		if (targetAction == TargetAction.NewRotate) {
			FinishAddRotate(position);
		}
		if (targetAction == TargetAction.NewSpecialStrafe) {
			FinishAddSpecialStrafe(position);
		}
		targetAction = TargetAction.None;
	}

	/// <summary>
	/// A path click only completes a kill action; otherwise it just ends the pick.
	/// </summary>
	public void SelectTargetPath(Path path) {
		if (targetAction == TargetAction.NewKill) {
			FinishAddKillAction(path);
		}
		targetAction = TargetAction.None;
	}

	[Bindable]
	public Waypoint currentWaypoint {
		get {
			if (StrategyManager.instance.selectedPath == null) {
				return null;
			} else {
				return StrategyManager.instance.selectedWaypoint;
			}
		}
	}

	/// <summary>
	/// Refreshes the waypoint binding on each show. If an action was queued in
	/// selectActionAfterEnable, it is selected once and its list toggle is switched on; otherwise
	/// the previous selection is cleared.
	/// </summary>
	void OnEnable() {
		NotifyPropertyChanged("currentWaypoint");
		if (selectActionAfterEnable != null) {
			OnFSM_Button_OnSelectAction(true, selectActionAfterEnable);
			selectActionAfterEnable = null;
			foreach (var tgl in actionContainer.GetComponentsInChildren<Toggle>()) {
				// Assumes every toggle sits two levels below a ListBoxItem whose dataSource is the
				// listed action.
				if (tgl.transform.parent.parent.GetComponent<ListBoxItem>().dataSource == selectedAction) {
					tgl.isOn = true;
				}
			}
		} else {
			selectedAction = null;
		}
	}


	#region FSM Events

	/// <summary>
	/// Raised on Button.OnButton event.
	/// </summary>
	[FSMButtonEvent]
	public void OnFSM_ClosePopup() {
		fsmHierarchy.App.pages.Main.None.none.node.TraverseHereNonPersistent(fsm);
	}

	/// <summary>
	/// Raised on Button.OnButton event.
	/// </summary>
	[FSMButtonEvent]
	void OnFSM_Button_AddAction() {
		fsmHierarchy.App.pages.Main.None.AddActionPopup.None.node.TraverseHereNonPersistent(fsm);
	}

	/// <summary>
	/// Raised on Button.OnButton event.
	/// </summary>
	[FSMButtonEvent]
	void OnFSM_Button_DeleteWaypoint() {
		fsmHierarchy.App.pages.Main.None.none.node.TraverseHereNonPersistent(fsm);
		if (StrategyManager.instance.selectedPath != null) {
			StrategyManager.instance.selectedPath.RemoveSelectedWaypoint();
		}
	}


	[FSMButtonEvent]
	void OnFSM_Button_DeleteAction() {
		fsmHierarchy.App.pages.Main.None.none.node.TraverseHereNonPersistent(fsm);
		// Refreshing the binding afterwards makes the action list rebuild without the removed
		// entry.
		currentWaypoint.RemoveAction(selectedAction);
		NotifyPropertyChanged("currentWaypoint");
	}

	[FSMToggleEvent]
	void OnFSM_Button_OnSelectAction(bool value, WaypointAction action) {
		// Only the toggle turning on selects an action, so turning off the previous toggle leaves
		// the new selection alone.
		if (value) {
			selectedAction = action;
			fsmHierarchy.App.pages.Main.None.EditActionPopup.SelectedSimple.node.TraverseHereNonPersistent(fsm);
		}
	}

	#endregion

	#region Implementation

	void FinishAddKillAction(Path path) {
		if (path == null) {
			return;
		}
		if (StrategyManager.instance.selectedPath != null && StrategyManager.instance.selectedWaypoint != null) {
			Waypoint waypoint = StrategyManager.instance.selectedWaypoint;
			// A kill target is always a path of the opposite side from the waypoint's own side.
			PlayerSide playerSide = waypoint.side == PlayerSide.CounterTerrorist ? PlayerSide.Terrorist : PlayerSide.CounterTerrorist;
			// The target's index in that side's path list is stored as playerId; a path not in the
			// list gives -1 and no action is added.
			var id = StrategyManager.instance.GetPaths(playerSide).IndexOf(path);
			if (id == -1) {
				return;
			}
			var action = new WaypointActions.KillTarget();
			action.playerId = id;
			waypoint.AddAction(action);
		}
	}

	void FinishAddGrenade(Vector3 position) {
		fsmHierarchy.App.popups.None.node.TraverseHereNonPersistent(fsm);
		if (StrategyManager.instance.selectedPath != null && StrategyManager.instance.selectedWaypoint != null) {
			Waypoint waypoint = StrategyManager.instance.selectedWaypoint;
			// Requires newAction to have been set to a ThrowGranade before the pick; the cast
			// throws for any other type.
			WaypointActions.ThrowGranade action = (WaypointActions.ThrowGranade)newAction;
			action.target = position;
			waypoint.AddAction(newAction);
			StrategyManager.instance.selectedPath.OnGrenadeActionAdded(waypoint, action);
		}
	}

	void FinishAddRotate(Vector3 position) {
		fsmHierarchy.App.popups.None.node.TraverseHereNonPersistent(fsm);
		if (StrategyManager.instance.selectedPath != null && StrategyManager.instance.selectedWaypoint != null) {
			Waypoint waypoint = StrategyManager.instance.selectedWaypoint;
			WaypointActions.RotatePlayer action = new WaypointActions.RotatePlayer();
			action.strafe = true;
			var dirVector = position - waypoint.transform.position;
			// The direction becomes a yaw measured clockwise from +Z: a click along +X gives
			// atan2(0,1)=0 and then 90−0=90; a click along +Z gives 90−90=0.
			var angle = Mathf.Atan2(dirVector.z, dirVector.x) * Mathf.Rad2Deg;
			angle = 90 - angle; 
			action.angle = angle;
			waypoint.AddAction(action);
		}
	}

	void FinishAddSpecialStrafe(Vector3 position) {
		fsmHierarchy.App.popups.None.node.TraverseHereNonPersistent(fsm);
		if (StrategyManager.instance.selectedPath != null && StrategyManager.instance.selectedWaypoint != null) {
			Waypoint waypoint = StrategyManager.instance.selectedWaypoint;
			WaypointActions.SpecialMove action = new WaypointActions.SpecialMove();
			action.target = position;
			waypoint.AddAction(action);
		}
	}


	#endregion
}
