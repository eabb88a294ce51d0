/*
 * Turns a map click into an action on the selected waypoint. The pending action kind is not stored
 * here but in UIMasterController's builder flags, and targetAction reads and writes it.
 * selectTargetMode tells callers whether a path or a position is expected. SelectTargetPath and
 * SelectTargetPosition call the matching Finish method and then set targetAction to None. Each
 * Finish method acts only when both a path and a waypoint are selected.
 */
using UnityEngine;

public class EditorWaypointInput : PSMonoBehaviour
{
	public enum TargetMode
	{
		None,
		Path,
		Position
	}
	public static EditorWaypointInput instance { get; private set; }

	public static TargetMode selectTargetMode
	{
		get
		{
			// No instance or no active builder action gives None; a kill target expects a path,
			// and every other action expects a position.
			if (instance == null || instance.targetAction == TargetAction.None)
				return TargetMode.None;
			if (instance.targetAction == TargetAction.NewKill)
				return TargetMode.Path;
			return TargetMode.Position;
		}
	}

	public WaypointAction selectActionAfterEnable;

	public enum TargetAction
	{
		None,
		NewKill,
		NewGrenade,
		NewRotate,
		NewSpecialStrafe
	}

	public TargetAction targetAction
	{
		get
		{
			// The flags are tested in this order, so if several are set, grenade wins, then kill,
			// then rotate.
			if (UIMasterController.instance.isBuilderActionGrenade)
				return TargetAction.NewGrenade;
			if (UIMasterController.instance.isBuilderActionKillTarget)
				return TargetAction.NewKill;
			if (UIMasterController.instance.isBuilderActionRotate)
				return TargetAction.NewRotate;
			if (UIMasterController.instance.isBuilderActionSpecialStrafe)
				return TargetAction.NewSpecialStrafe;
			return TargetAction.None;
		}

		set
		{
			// Exactly one branch matches each value; None leaves builder mode through
			// ExitBuilderAction.
			if (value == TargetAction.NewGrenade)
			{
				UIMasterController.instance.SwitchBuilderActionGrenade();
			}
			if (value == TargetAction.NewKill)
			{
				UIMasterController.instance.SwitchBuilderActionKillTarget();
			}
			if (value == TargetAction.NewRotate)
			{
				UIMasterController.instance.SwitchBuilderActionRotate();
			}
			if (value == TargetAction.NewSpecialStrafe)
			{
				UIMasterController.instance.SwitchBuilderActionSpecialStrafe();
			}
			if (value == TargetAction.None)
			{
				UIMasterController.instance.ExitBuilderAction();
			}
		}
	}

	/// <summary>
	/// Used as the length of a new special strafe move.
	/// </summary>
	public float actionParamFloat;

	public Transform actionContainer;

	static public bool isInSpecialMode
	{
		get
		{
			return UIMasterController.instance.isBuilderActionMode;
		}
	}

	/// <summary>
	/// For a grenade, newAction must already hold a ThrowGranade before a position is picked,
	/// because FinishAddGrenade casts it.
	/// </summary>
	internal WaypointAction selectedAction, newAction;

	protected override void Awake()
	{
		base.Awake();

		instance = this;
	}

	public void SelectTargetPosition(Vector3 position)
	{
		if (targetAction == TargetAction.NewGrenade)
		{
			FinishAddGrenade(position);
		}
		if (targetAction == TargetAction.NewRotate)
		{
			FinishAddRotate(position);
		}
		if (targetAction == TargetAction.NewSpecialStrafe)
		{
			FinishAddSpecialStrafe(position);
		}

		// This runs even when the action did not match or the Finish method returned early.
		targetAction = TargetAction.None;
	}

	public void SelectTargetPath(Path path)
	{
		if (targetAction == TargetAction.NewKill)
		{
			FinishAddKillAction(path);
		}

		targetAction = TargetAction.None;
	}

	private void FinishAddKillAction(Path path)
	{
		if (path == null)
			return;

		if (StrategyManager.instance.selectedPath != null && StrategyManager.instance.selectedWaypoint != null)
		{
			var w = StrategyManager.instance.selectedWaypoint;
			// A CounterTerrorist waypoint looks for the target among Ally paths, and any other
			// side among Opponent paths. The target is then stored as the path's index in that
			// list, so a path missing from the list adds nothing.
			var side = w.side == PlayerSide.CounterTerrorist ? PlayerSide.Ally : PlayerSide.Opponent;
			var playerIndex = StrategyManager.instance.GetPaths(side).IndexOf(path);
			if (playerIndex == -1)
				return;

			var killTargetAction = new WaypointActions.KillTarget()
			{
				playerId = playerIndex,
			};
			// When EditInPlace returns false, the action is appended to the waypoint as a new one.
			if (!UIFloaterActionController.instance.EditInPlace(killTargetAction))
				w.AddAction(killTargetAction);
		}
	}

	private void FinishAddGrenade(Vector3 position)
	{
		if (StrategyManager.instance.selectedPath != null && StrategyManager.instance.selectedWaypoint != null)
		{
			var w = StrategyManager.instance.selectedWaypoint;
			// An explicit cast throws InvalidCastException if newAction holds another action type.
			var throwAction = (WaypointActions.ThrowGranade)newAction;
			throwAction.target = position;
			if (!UIFloaterActionController.instance.EditInPlace(newAction))
				w.AddAction(newAction);

			StrategyManager.instance.selectedPath.OnGrenadeActionAdded(w, throwAction);
		}
	}

	private void FinishAddRotate(Vector3 position)
	{
		if (StrategyManager.instance.selectedPath != null && StrategyManager.instance.selectedWaypoint != null)
		{
			var w = StrategyManager.instance.selectedWaypoint;
			var rotateAction = new WaypointActions.RotatePlayer();
			rotateAction.strafe = true;
			var targetVector = position - w.transform.position;
			// Atan2(z, x) measures from +x toward +z, so 90 minus it gives a heading measured from
			// +z toward +x. A target along +x gives 90, a target along +z gives 0, and a target
			// along -x gives -90.
			rotateAction.angle = 90f - Mathf.Atan2(targetVector.z, targetVector.x) * Mathf.Rad2Deg;
			// Rotations are always appended, without trying EditInPlace.
			w.AddAction(rotateAction);
		}
	}

	private void FinishAddSpecialStrafe(Vector3 position)
	{
		if (StrategyManager.instance.selectedPath != null && StrategyManager.instance.selectedWaypoint != null)
		{
			var w = StrategyManager.instance.selectedWaypoint;
			var strafeAction = new WaypointActions.SpecialMove();
			strafeAction.length = actionParamFloat;
			strafeAction.target = position;
			if (!UIFloaterActionController.instance.EditInPlace(strafeAction))
				w.AddAction(strafeAction);
		}
	}
}
