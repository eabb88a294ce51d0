/*
 * Drives the waypoint-action floater of the builder UI through KatanaBuilderFSM nodes and turns
 * the user's choices into waypoint actions. OpenAction records the action to edit in UIDataAccess,
 * enters one of three mode nodes, places the floater near the mouse and enters the type node
 * matching the action. The isActionMode* and isActionType* properties read those same nodes back.
 * The SetAction* methods build actions from the chosen values: most go through AddAction, which
 * first tries EditInPlace and otherwise appends to StrategyManager's selected waypoint, while
 * kill, peek-strafe and grenade choices are handed to EditorWaypointInput instead.
 */
using System;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TouchScript;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;


public class UIFloaterActionController : FSMPage<KatanaBuilderFSM>
{
    /// <summary>
    /// Null until an instance's Awake runs; a second instance would replace the first.
    /// </summary>
    public static UIFloaterActionController instance { get; private set; }

    protected override void Awake()
    {
        base.Awake();

        instance = this;
    }

	/// <summary>
	/// Opens the floater for an existing action or, with a null action, for the type given. The
	/// mode is switched first, so EditInPlace sees the edit mode when the user later confirms. A
	/// non-null action's runtime class decides the page and action_type is ignored, except when the
	/// class or grenade id is not recognised: then the passed type is kept after a log. Example: a
	/// PutDownBomb with setBomb true opens BombPlant whatever action_type says.
	/// </summary>
	public void OpenAction(WaypointAction action, ActionEditMode mode, ActionEditType action_type)
	{
		// Stored even when null, which clears any earlier target so EditInPlace returns false and
		// AddAction appends instead.
		UIDataAccess.instance.actionToEdit = action; 

		SwitchUIToActionEditMode(mode);

		ActionEditType type = action_type;

		if(action != null)
		{
			// The is-checks run in order and the first match wins, so a class deriving from one
			// tested earlier would map to that earlier type.
			if(action is WaypointActions.HoldPosition)
			{
				type = ActionEditType.Hold;
			}
			else
			if(action is WaypointActions.RotatePlayer)
			{
				type = ActionEditType.Rotate;
			}
			else
			if(action is WaypointActions.KillTarget)
			{
				type = ActionEditType.Kill;
			}
			else
			if(action is WaypointActions.SpecialMove)
			{
				type = ActionEditType.PeekStrafe;
			}
			else
			if(action is WaypointActions.SpecialJump)
			{
				type = ActionEditType.PeekJump;
			}
			else
			if(action is WaypointActions.ThrowGranade)
			{
				WaypointActions.ThrowGranade grenadeAction = (WaypointActions.ThrowGranade)action;

				// Ids are matched by exact, case-sensitive string comparison; these are the same
				// strings the SetActionGrenade* methods write into newAction.
				if(grenadeAction.grenadeId.Equals("High Explosive"))
				{
					type = ActionEditType.GrenadeHE;
				}
				else
				if(grenadeAction.grenadeId.Equals("Smoke"))
				{
					type = ActionEditType.GrenadeSmoke;
				}
				else
				if(grenadeAction.grenadeId.Equals("Incendiary"))
				{
					type = ActionEditType.GrenadeIncendiary;
				}
				else
				if(grenadeAction.grenadeId.Equals("Molotov"))
				{
					type = ActionEditType.GrenadeMolotov;
				}
				else
				if(grenadeAction.grenadeId.Equals("Decoy"))
				{
					type = ActionEditType.GrenadeDecoy;
				}
				else
				if(grenadeAction.grenadeId.Equals("Flashbang"))
				{
					type = ActionEditType.GrenadeFlashbang;
				}
				else
				{
					Debug.Log("Error: invalid ThrowGranade action");
				}
			}
			else
			if(action is WaypointActions.Rescue)
			{
				type = ActionEditType.Rescue;
			}
			else
			if(action is WaypointActions.PickUpBomb)
			{
				// PickUpBomb serves two choices: on a counter-terrorist waypoint it is shown as a
				// defuse, otherwise as a pickup, matching SetActionBombDefuse and
				// SetActionBombPickup, which both create PickUpBomb.
				if(action.waypoint.side == PlayerSide.CounterTerrorist)
				{
					type = ActionEditType.BombDefuse;
				}
				else
				{
					type = ActionEditType.BombPickup;
				}
			}
			else
			if(action is WaypointActions.PutDownBomb)
			{
				WaypointActions.PutDownBomb bombAction = (WaypointActions.PutDownBomb)action;

				// setBomb is what separates a plant from a drop.
				if(bombAction.setBomb)
				{
					type = ActionEditType.BombPlant;
				}
				else
				{
					type = ActionEditType.BombDropdown;
				}
			}
			else
			if(action is WaypointActions.BoostPlayer)
			{
				type = ActionEditType.Boost;
			}
			else
			if(action is WaypointActions.TeleportPlayer)
			{
				type = ActionEditType.Teleport;
			}
			else
			{
				Debug.Log("Error: invalid action");
			}
		}	

	    Vector2 localPos;

	    // Mouse position converted into the local space of the floater's parent; the null camera
	    // is what Unity expects for a screen-space-overlay canvas.
	    RectTransformUtility.ScreenPointToLocalPointInRectangle(UIFloaterController.instance.floaterWaypointEdit.parent as RectTransform, Input.mousePosition, null, out localPos);

	    // Clamped only on the right and bottom: x at most Screen.width - 200, y at least
	    // -(Screen.height - 300). On a 1920x1080 screen maxX is 1720 and maxY 780, so a local
	    // point (1800, -900) becomes (1720, -780); overflow to the left or top is not limited.
	    float maxY = Screen.height - 300;
	    float maxX = Screen.width - 200;

	    if (localPos.x > maxX)
	    {
	        localPos.x = maxX;
	    }

	    if (localPos.y < -maxY)
	    {

	        localPos.y = -maxY;
	    }

	    UIFloaterController.instance.floaterWaypointEdit.anchoredPosition = localPos;
        // The same position is kept in UIDataAccess; UIFloaterController.ResetUI sets it back to
        // zero.
        UIDataAccess.instance.floaterPos = localPos;

		// Dontcare has no page, so a null action opened with Dontcare only logs and leaves no type
		// node entered.
		if(type == ActionEditType.Hold)
		{
			ShowActionHold();
		}
		else
		if(type == ActionEditType.Rotate)
		{
			ShowActionRotate();
		}
		else
		if(type == ActionEditType.Kill)
		{
			ShowActionKill();
		}
		else
		if(type == ActionEditType.PeekStrafe)
		{
			ShowActionPeekStrafe();
		}
		else
		if(type == ActionEditType.PeekJump)
		{
			ShowActionPeekJump();
		}
		else
		if(type == ActionEditType.Boost)
		{
			ShowActionBoost();
		}
		else
		if(type == ActionEditType.Teleport)
		{
			ShowActionTeleport();
		}
		else
		if(type == ActionEditType.GrenadeHE)
		{
			ShowActionGrenadeHE();
		}
		else
		if(type == ActionEditType.GrenadeSmoke)
		{
			ShowActionGrenadeSmoke();
		}
		else
		if(type == ActionEditType.GrenadeMolotov)
		{
			ShowActionGrenadeMolotov();
		}
		else
		if(type == ActionEditType.GrenadeIncendiary)
		{
			ShowActionGrenadeIncendiary();
		}
		else
		if(type == ActionEditType.GrenadeDecoy)
		{
			ShowActionGrenadeDecoy();
		}
		else
		if(type == ActionEditType.GrenadeFlashbang)
		{
			ShowActionGrenadeFlashbang();
		}
		else
		if(type == ActionEditType.BombPickup)
		{
			ShowActionBombPickup();
		}
		else
		if(type == ActionEditType.BombDropdown)
		{
			ShowActionBombDropdown();
		}
		else
		if(type == ActionEditType.BombDefuse)
		{
			ShowActionBombDefuse();
		}
		else
		if(type == ActionEditType.BombPlant)
		{
			ShowActionBombPlant();
		}
		else
		if(type == ActionEditType.Rescue)
		{
			ShowActionRescue();
		}
		else
		{
			Debug.Log("Error: invalid action type");
		}		
	}

	/// <summary>
	/// How the floater was reached; each value has its own FSM node under Action.mode, entered by
	/// SwitchUIToActionEditMode.
	/// </summary>
	public enum ActionEditMode
	{
		Add,
		EditFromMenu,
		EditFromWaypoint
	};

	/// <summary>
	/// Page to show inside the floater. Dontcare has no page of its own; OpenAction logs for it
	/// unless an action supplies a real type.
	/// </summary>
	public enum ActionEditType
	{
		Dontcare,
		Hold,
		Rotate,
		Kill,
		PeekStrafe,
		PeekJump,
		Boost,
		Teleport,
		GrenadeHE,
		GrenadeSmoke,
		GrenadeMolotov,
		GrenadeIncendiary,
		GrenadeDecoy,
		GrenadeFlashbang,
		BombPickup,
		BombDropdown,
		BombDefuse,
		BombPlant,
		Rescue
	};

	/// <summary>
	/// Enters one mode node; a value outside the three leaves the FSM unchanged.
	/// </summary>
	public void SwitchUIToActionEditMode(ActionEditMode ui_mode)
	{
		if(ui_mode == ActionEditMode.Add)
		{
			fsmHierarchy.Katana.floaters.Waypoint.Action.mode.Add.node.TraverseHereNonPersistent(fsm);
		}
		else
		if(ui_mode == ActionEditMode.EditFromMenu)
		{
			fsmHierarchy.Katana.floaters.Waypoint.Action.mode.Edit.EditFromMenu.node.TraverseHereNonPersistent(fsm);
		}
		else
		if(ui_mode == ActionEditMode.EditFromWaypoint)
		{
			fsmHierarchy.Katana.floaters.Waypoint.Action.mode.Edit.EditFromWaypoint.node.TraverseHereNonPersistent(fsm);
		}
	}

	/// <summary>
	/// The three mode properties report whether the node entered by SwitchUIToActionEditMode is
	/// active; EditInPlace relies on the two edit ones.
	/// </summary>
	public bool isActionModeAdd
	{
		get
		{
			return fsm.GetState(fsmHierarchy.Katana.floaters.Waypoint.Action.mode.Add.node).isActive;
		}
	}

	public bool isActionModeEditFromMenu
	{
		get
		{
			return fsm.GetState(fsmHierarchy.Katana.floaters.Waypoint.Action.mode.Edit.EditFromMenu.node).isActive;
		}
	}

	public bool isActionModeEditFromWaypoint
	{
		get
		{
			return fsm.GetState(fsmHierarchy.Katana.floaters.Waypoint.Action.mode.Edit.EditFromWaypoint.node).isActive;
		}
	}


	/// <summary>
	/// Each ShowAction* enters one node under Action.type and the isActionType* property after it
	/// reports whether that node is active; OpenAction picks which ShowAction* to call.
	/// </summary>
	public void ShowActionHold()
	{
		fsmHierarchy.Katana.floaters.Waypoint.Action.type.Hold.node.TraverseHereNonPersistent(fsm);
	}

	public bool isActionTypeHold
	{
		get
		{
			return fsm.GetState(fsmHierarchy.Katana.floaters.Waypoint.Action.type.Hold.node).isActive;
		}
	}

	public void ShowActionRotate()
	{
		fsmHierarchy.Katana.floaters.Waypoint.Action.type.Rotate.node.TraverseHereNonPersistent(fsm);
	}

	public bool isActionTypeRotate
	{
		get
		{
			return fsm.GetState(fsmHierarchy.Katana.floaters.Waypoint.Action.type.Rotate.node).isActive;
		}
	}

	public void ShowActionKill()
	{
		fsmHierarchy.Katana.floaters.Waypoint.Action.type.Kill.node.TraverseHereNonPersistent(fsm);
	}

	public bool isActionTypeKill
	{
		get
		{
			return fsm.GetState(fsmHierarchy.Katana.floaters.Waypoint.Action.type.Kill.node).isActive;
		}
	}

	public void ShowActionPeekStrafe()
	{
		fsmHierarchy.Katana.floaters.Waypoint.Action.type.PeekStrafe.node.TraverseHereNonPersistent(fsm);
	}

	public bool isActionTypePeekStrafe
	{
		get
		{
			return fsm.GetState(fsmHierarchy.Katana.floaters.Waypoint.Action.type.PeekStrafe.node).isActive;
		}
	}

	public void ShowActionPeekJump()
	{
		fsmHierarchy.Katana.floaters.Waypoint.Action.type.PeekJump.node.TraverseHereNonPersistent(fsm);
	}

	public bool isActionTypePeekJump
	{
		get
		{
			return fsm.GetState(fsmHierarchy.Katana.floaters.Waypoint.Action.type.PeekJump.node).isActive;
		}
	}

	public void ShowActionGrenadeHE()
	{
		fsmHierarchy.Katana.floaters.Waypoint.Action.type.GrenHE.node.TraverseHereNonPersistent(fsm);
	}

	public bool isActionTypeGrenadeHE
	{
		get
		{
			return fsm.GetState(fsmHierarchy.Katana.floaters.Waypoint.Action.type.GrenHE.node).isActive;
		}
	}

	public void ShowActionGrenadeSmoke()
	{
		fsmHierarchy.Katana.floaters.Waypoint.Action.type.GrenSmoke.node.TraverseHereNonPersistent(fsm);
	}

	public bool isActionTypeGrenadeSmoke
	{
		get
		{
			return fsm.GetState(fsmHierarchy.Katana.floaters.Waypoint.Action.type.GrenSmoke.node).isActive;
		}
	}

	public void ShowActionGrenadeIncendiary()
	{
		fsmHierarchy.Katana.floaters.Waypoint.Action.type.GrenIncendiary.node.TraverseHereNonPersistent(fsm);
	}

	public bool isActionTypeGreandeIncendiary
	{
		get
		{
			return fsm.GetState(fsmHierarchy.Katana.floaters.Waypoint.Action.type.GrenIncendiary.node).isActive;
		}
	}

	public void ShowActionGrenadeMolotov()
	{
		fsmHierarchy.Katana.floaters.Waypoint.Action.type.GrenMolotov.node.TraverseHereNonPersistent(fsm);
	}

	public bool isActionTypeGrenadeMolototov
	{
		get
		{
			return fsm.GetState(fsmHierarchy.Katana.floaters.Waypoint.Action.type.GrenMolotov.node).isActive;
		}
	}

	public void ShowActionGrenadeDecoy()
	{
		fsmHierarchy.Katana.floaters.Waypoint.Action.type.GrenDecoy.node.TraverseHereNonPersistent(fsm);
	}

	public bool isActionTypeGrenadeDecoy
	{
		get
		{
			return fsm.GetState(fsmHierarchy.Katana.floaters.Waypoint.Action.type.GrenDecoy.node).isActive;
		}
	}

	public void ShowActionGrenadeFlashbang()
	{
		fsmHierarchy.Katana.floaters.Waypoint.Action.type.GrenFlashbang.node.TraverseHereNonPersistent(fsm);
	}

	public bool isActionTypeGrenadeFlashbang
	{
		get
		{
			return fsm.GetState(fsmHierarchy.Katana.floaters.Waypoint.Action.type.GrenFlashbang.node).isActive;
		}
	}

	public void ShowActionBombPickup()
	{
		fsmHierarchy.Katana.floaters.Waypoint.Action.type.BombPickup.node.TraverseHereNonPersistent(fsm);
	}

	public bool isActionTypeBombPickup
	{
		get
		{
			return fsm.GetState(fsmHierarchy.Katana.floaters.Waypoint.Action.type.BombPickup.node).isActive;
		}
	}

	public void ShowActionBombDropdown()
	{
		fsmHierarchy.Katana.floaters.Waypoint.Action.type.BombDropdown.node.TraverseHereNonPersistent(fsm);
	}

	public bool isActionTypeBombDropdown
	{
		get
		{
			return fsm.GetState(fsmHierarchy.Katana.floaters.Waypoint.Action.type.BombDropdown.node).isActive;
		}
	}

	public void ShowActionBombPlant()
	{
		fsmHierarchy.Katana.floaters.Waypoint.Action.type.BombPlant.node.TraverseHereNonPersistent(fsm);
	}

	public bool isActionTypeBombPlant
	{
		get
		{
			return fsm.GetState(fsmHierarchy.Katana.floaters.Waypoint.Action.type.BombPlant.node).isActive;
		}
	}

	public void ShowActionBombDefuse()
	{
		fsmHierarchy.Katana.floaters.Waypoint.Action.type.BombDefuse.node.TraverseHereNonPersistent(fsm);
	}

	public bool isActionTypeBombDefuse
	{
		get
		{
			return fsm.GetState(fsmHierarchy.Katana.floaters.Waypoint.Action.type.BombDefuse.node).isActive;
		}
	}

	public void ShowActionBoost()
	{
		fsmHierarchy.Katana.floaters.Waypoint.Action.type.Boost.node.TraverseHereNonPersistent(fsm);
	}

	public bool isActionTypeBoost
	{
		get
		{
			return fsm.GetState(fsmHierarchy.Katana.floaters.Waypoint.Action.type.Boost.node).isActive;
		}
	}

	public void ShowActionTeleport()
	{
		fsmHierarchy.Katana.floaters.Waypoint.Action.type.Teleport.node.TraverseHereNonPersistent(fsm);
	}

	public bool isActionTypeTeleport
	{
		get
		{
			return fsm.GetState(fsmHierarchy.Katana.floaters.Waypoint.Action.type.Teleport.node).isActive;
		}
	}

	public void ShowActionRescue()
	{
		fsmHierarchy.Katana.floaters.Waypoint.Action.type.Rescue.node.TraverseHereNonPersistent(fsm);
	}

	public bool isActionTypeRescue
	{
		get
		{
			return fsm.GetState(fsmHierarchy.Katana.floaters.Waypoint.Action.type.Rescue.node).isActive;
		}
	}

	/// <summary>
	/// Hold, rotate and peek-jump build their action here and pass it to AddAction, so in an edit
	/// mode they overwrite the edited action instead of adding one. Example: SetActionHold(2.5f)
	/// while editing a HoldPosition sets its waitTime to 2.5.
	/// </summary>
	public void SetActionHold(float duration)
	{
        this.AddAction(new WaypointActions.HoldPosition
        {
            waitTime = duration
        });

		// Called even when AddAction found no path or waypoint and added nothing.
		StrategyManager.instance.InvalidateStrategy();
	}

	public void SetActionRotate(float newangle, bool isstrafing)
	{
        this.AddAction(new WaypointActions.RotatePlayer
        {
            strafe = isstrafing,
            angle = newangle
        });

		StrategyManager.instance.InvalidateStrategy();
	}

	/// <summary>
	/// Nothing is added here: EditorWaypointInput.targetAction is set to NewKill and creation is
	/// left to EditorWaypointInput. EditInPlace is not consulted. With no selected path or waypoint
	/// it returns before invalidating the strategy.
	/// </summary>
	public void SetActionKill()
	{
		if (StrategyManager.instance.selectedPath == null)
		{
			return;
		}

		if (StrategyManager.instance.selectedWaypoint == null)
		{
			return;
		}

		EditorWaypointInput.instance.targetAction = EditorWaypointInput.TargetAction.NewKill;

		StrategyManager.instance.InvalidateStrategy();
	}

	/// <summary>
	/// Like kill, the strafe is handed to EditorWaypointInput, with the duration passed through
	/// actionParamFloat rather than set on an action object.
	/// </summary>
	public void SetActionPeekStrafe(float duration)
	{
		if (StrategyManager.instance.selectedPath == null)
		{
			return;
		}

		if (StrategyManager.instance.selectedWaypoint == null)
		{
			return;
		}

        EditorWaypointInput.instance.actionParamFloat = duration;
		EditorWaypointInput.instance.targetAction = EditorWaypointInput.TargetAction.NewSpecialStrafe;

		StrategyManager.instance.InvalidateStrategy();
	}

	/// <summary>
	/// Unlike peek strafe, peek jump builds its SpecialJump here, with length set to the duration.
	/// </summary>
	public void SetActionPeekJump(float duration)
	{
        this.AddAction(new WaypointActions.SpecialJump
        {
            length = duration
        });

		StrategyManager.instance.InvalidateStrategy();
	}

	/// <summary>
	/// Each grenade method puts a ThrowGranade carrying its id into EditorWaypointInput.newAction
	/// and sets targetAction to NewGrenade; the id must match the strings OpenAction compares, or
	/// reopening the action logs an error.
	/// </summary>
	public void SetActionGrenadeHE()
	{
		if (StrategyManager.instance.selectedPath == null)
		{
			return;
		}

		if (StrategyManager.instance.selectedWaypoint == null)
		{
			return;
		}

		EditorWaypointInput.instance.targetAction = EditorWaypointInput.TargetAction.NewGrenade;
        EditorWaypointInput.instance.newAction = new WaypointActions.ThrowGranade
        {
            grenadeId = "High Explosive"
        };

		StrategyManager.instance.InvalidateStrategy();
	}

	public void SetActionGrenadeSmoke()
	{
		if (StrategyManager.instance.selectedPath == null)
		{
			return;
		}

		if (StrategyManager.instance.selectedWaypoint == null)
		{
			return;
		}

		EditorWaypointInput.instance.targetAction = EditorWaypointInput.TargetAction.NewGrenade;
        EditorWaypointInput.instance.newAction = new WaypointActions.ThrowGranade
        {
            grenadeId = "Smoke"
        };

		StrategyManager.instance.InvalidateStrategy();
	}

	public void SetActionGrenadeIncendiary()
	{
		if (StrategyManager.instance.selectedPath == null)
		{
			return;
		}

		if (StrategyManager.instance.selectedWaypoint == null)
		{
			return;
		}

		// Incendiary is allowed only on counter-terrorist paths and Molotov below only on
		// terrorist paths; the other grenades have no side check.
		if(StrategyManager.instance.selectedPath.side != PlayerSide.CounterTerrorist)
		{
			return;
		}

		EditorWaypointInput.instance.targetAction = EditorWaypointInput.TargetAction.NewGrenade;
        EditorWaypointInput.instance.newAction = new WaypointActions.ThrowGranade
        {
            grenadeId = "Incendiary"
        };

		StrategyManager.instance.InvalidateStrategy();
	}

	public void SetActionGrenadeMolotov()
	{
		if (StrategyManager.instance.selectedPath == null)
		{
			return;
		}

		if (StrategyManager.instance.selectedWaypoint == null)
		{
			return;
		}

		if(StrategyManager.instance.selectedPath.side != PlayerSide.Terrorist)
		{
			return;
		}

		EditorWaypointInput.instance.targetAction = EditorWaypointInput.TargetAction.NewGrenade;
        EditorWaypointInput.instance.newAction = new WaypointActions.ThrowGranade
        {
            grenadeId = "Molotov"
        };

		StrategyManager.instance.InvalidateStrategy();
	}

	public void SetActionGrenadeDecoy()
	{
		if (StrategyManager.instance.selectedPath == null)
		{
			return;
		}

		if (StrategyManager.instance.selectedWaypoint == null)
		{
			return;
		}

		EditorWaypointInput.instance.targetAction = EditorWaypointInput.TargetAction.NewGrenade;
        EditorWaypointInput.instance.newAction = new WaypointActions.ThrowGranade
        {
            grenadeId = "Decoy"
        };

		StrategyManager.instance.InvalidateStrategy();
	}

	public void SetActionGrenadeFlashbang()
	{
		if (StrategyManager.instance.selectedPath == null)
		{
			return;
		}

		if (StrategyManager.instance.selectedWaypoint == null)
		{
			return;
		}

		EditorWaypointInput.instance.targetAction = EditorWaypointInput.TargetAction.NewGrenade;
        EditorWaypointInput.instance.newAction = new WaypointActions.ThrowGranade
        {
            grenadeId = "Flashbang"
        };

		StrategyManager.instance.InvalidateStrategy();
	}

	/// <summary>
	/// Rescue needs a counter-terrorist path on a loaded map in Hostage mode. It does not check for
	/// a selected waypoint; AddAction then logs and adds nothing.
	/// </summary>
	public void SetActionRescue()
	{
		if (StrategyManager.instance.selectedPath == null)
		{
			return;
		}

		if (StrategyManager.instance.selectedPath.side != PlayerSide.CounterTerrorist)
		{
			return;
		}

		if(MapManager.instance.currentMap == null)
		{
			return;
		}

		if(MapManager.instance.currentMap.mode != MapMode.Hostage)
		{
			return;
		}

        this.AddAction(new WaypointActions.Rescue());

		StrategyManager.instance.InvalidateStrategy();
	}

	/// <summary>
	/// Pickup, drop and plant need a terrorist path on a Defuse-mode map, and defuse a
	/// counter-terrorist one. Pickup and defuse both create PickUpBomb, so only the waypoint's side
	/// tells them apart in OpenAction.
	/// </summary>
	public void SetActionBombPickup()
	{
		if (StrategyManager.instance.selectedPath == null)
		{
			return;
		}

		if (StrategyManager.instance.selectedPath.side != PlayerSide.Terrorist)
		{
			return;
		}

		if(MapManager.instance.currentMap == null)
		{
			return;
		}

		if(MapManager.instance.currentMap.mode != MapMode.Defuse)
		{
			return;
		}

        this.AddAction(new WaypointActions.PickUpBomb());

		StrategyManager.instance.InvalidateStrategy();
	}

	public void SetActionBombDropdown()
	{
		if (StrategyManager.instance.selectedPath == null)
		{
			return;
		}

		if (StrategyManager.instance.selectedPath.side != PlayerSide.Terrorist)
		{
			return;
		}

		if(MapManager.instance.currentMap == null)
		{
			return;
		}

		if(MapManager.instance.currentMap.mode != MapMode.Defuse)
		{
			return;
		}

        this.AddAction(new WaypointActions.PutDownBomb());

		StrategyManager.instance.InvalidateStrategy();
	}

	public void SetActionBombPlant()
	{
		if (StrategyManager.instance.selectedPath == null)
		{
			return;
		}

		if (StrategyManager.instance.selectedPath.side != PlayerSide.Terrorist)
		{
			return;
		}

		if(MapManager.instance.currentMap == null)
		{
			return;
		}

		if(MapManager.instance.currentMap.mode != MapMode.Defuse)
		{
			return;
		}

        // Differs from the drop only by setBomb being true, which OpenAction maps to BombPlant.
        this.AddAction(new WaypointActions.PutDownBomb
        {
            setBomb = true
        });

		StrategyManager.instance.InvalidateStrategy();
	}

	public void SetActionBombDefuse()
	{
		if (StrategyManager.instance.selectedPath == null)
		{
			return;
		}

		if (StrategyManager.instance.selectedPath.side != PlayerSide.CounterTerrorist)
		{
			return;
		}

		if(MapManager.instance.currentMap == null)
		{
			return;
		}

		if(MapManager.instance.currentMap.mode != MapMode.Defuse)
		{
			return;
		}

        this.AddAction(new WaypointActions.PickUpBomb());

		StrategyManager.instance.InvalidateStrategy();
	}

	/// <summary>
	/// Boost and teleport take no parameters and have no guards beyond those in AddAction.
	/// </summary>
	public void SetActionBoost()
	{
        this.AddAction(new WaypointActions.BoostPlayer());

		StrategyManager.instance.InvalidateStrategy();
	}

	public void SetActionTeleport()
	{
        this.AddAction(new WaypointActions.TeleportPlayer());

		StrategyManager.instance.InvalidateStrategy();
	}    

	// In an edit mode the action being edited takes the new values in place; answers whether it did.
	internal bool EditInPlace(WaypointAction action)
	{
		WaypointAction edited = UIDataAccess.instance.actionToEdit;
		// The types must match exactly: because GetType is compared, a subclass counts as
		// different. For example, confirming a rotate while editing a HoldPosition adds a new
		// RotatePlayer rather than replacing the hold.
		if (!(isActionModeEditFromMenu || isActionModeEditFromWaypoint) || edited == null || edited.GetType() != action.GetType())
			return false;
		// Every public field is copied into the existing object, so it ends with the freshly built
		// action's public state while references to the edited object stay valid.
		foreach (var field in action.GetType().GetFields())
			field.SetValue(edited, field.GetValue(action));
		// Uses the path owning the edited action's waypoint, which need not be StrategyManager's
		// selected path.
		edited.waypoint.parent.isPathDirty = true;
		StrategyManager.instance.OnPathChanged();
		return true;
	}

    /// <summary>
    /// Single entry for directly built actions: it edits in place when in an edit mode and
    /// otherwise appends to the selected waypoint. With no selected path or waypoint it only logs.
    /// </summary>
    private void AddAction(WaypointAction action)
    {
        if (EditInPlace(action))
            return;
        if (StrategyManager.instance.selectedPath != null)
        {
            if (StrategyManager.instance.selectedWaypoint != null)
            {
                Waypoint waypoint = StrategyManager.instance.selectedWaypoint;
                waypoint.AddAction(action);
            }
            else
            {
                Debug.Log("UIFloaterActionController: no selected waypoint");
            }
        }
        else
        {
            Debug.Log("UIFloaterActionController: no selected path");
        }
    }
}
