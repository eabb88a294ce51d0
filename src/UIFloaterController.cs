/*
 * Switches the builder's floater panels through KatanaBuilderFSM nodes: the note, the waypoint
 * editor and its behaviour, add-action, bomb, grenade and modify-action pages. The two
 * _atMousePosition methods enter their node, record the raw mouse position in popupPosition and
 * place the floater at the mouse in its parent's local space. ResetUI returns to the None node and
 * IsClosed tests it.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TouchScript;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;


public class UIFloaterController : FSMPage<KatanaBuilderFSM>
{
    public static UIFloaterController instance { get; private set; }

    protected override void Awake()
    {
        base.Awake();

        instance = this;
    }

    /// <summary>
    /// Raw screen-space mouse position of the last popup, shared across instances because it is
    /// static; it is not the clamped local position.
    /// </summary>
    public static Vector3 popupPosition;

    public RectTransform floaterWaypointEdit;
    public RectTransform floaterNote;

	/// <summary>
	/// Unlike the Show* methods this uses the persistent traversal, and it zeroes the floater
	/// position stored by OpenAction and ShowWaypointEdit_atMousePosition.
	/// </summary>
	public void ResetUI()
	{
		fsmHierarchy.Katana.floaters.None.node.TraverseHerePersistent(fsm);
		UIDataAccess.instance.floaterPos = Vector2.zero;
	}

	public bool IsClosed()
	{
		return fsm.GetState(fsmHierarchy.Katana.floaters.None.node).isActive;
	}
			
    public void ShowNote_atMousePosition()
    {
        this.ShowNote();

        popupPosition = Input.mousePosition;

        Vector2 localPos;
        RectTransformUtility.ScreenPointToLocalPointInRectangle(this.floaterNote.parent as RectTransform, Input.mousePosition, null, out localPos);

        // The note uses margins swapped from the waypoint floater: x is capped at Screen.width -
        // 300 and y floored at -(Screen.height - 200). Its position is not stored in UIDataAccess.
        float maxY = Screen.height - 200;
        float maxX = Screen.width - 300;

        if (localPos.x > maxX)
        {
            localPos.x = maxX;
        }

        if (localPos.y < -maxY)
        {

            localPos.y = -maxY;
        }

        this.floaterNote.anchoredPosition = localPos;
    }

    public void ShowNote()
    {
		fsmHierarchy.Katana.floaters.Note.node.TraverseHereNonPersistent(fsm);
    }

    public void ShowWaypointEdit_atMousePosition()
    {
		// Does nothing unless the builder is in path mode, so neither popupPosition nor floaterPos
		// is updated.
		if(UIMasterController.instance.isBuilderPath == false)
		{
			return;
		}

	    this.ShowWaypointEdit();

	    popupPosition = Input.mousePosition;

	    Vector2 localPos;

	    RectTransformUtility.ScreenPointToLocalPointInRectangle(this.floaterWaypointEdit.parent as RectTransform, Input.mousePosition, null, out localPos);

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

	    this.floaterWaypointEdit.anchoredPosition = localPos;

        UIDataAccess.instance.floaterPos = localPos;
    }

    public void ShowWaypointEdit()
    {
		fsmHierarchy.Katana.floaters.Waypoint.Edit.node.TraverseHereNonPersistent(fsm);
    }

	public void ShowWaypointEditBehaviour()
	{
		fsmHierarchy.Katana.floaters.Waypoint.Behavior.node.TraverseHereNonPersistent(fsm);
	}

	public void ShowWaypointEditAddAction()
	{
		fsmHierarchy.Katana.floaters.Waypoint.AddAction.node.TraverseHereNonPersistent(fsm);
	}

	public void ShowWaypointEditAddActionBomb()
	{
		fsmHierarchy.Katana.floaters.Waypoint.AddActionBomb.node.TraverseHereNonPersistent(fsm);
	}

	public void ShowWaypointEditAddActionGrenade()
	{
		fsmHierarchy.Katana.floaters.Waypoint.AddActionGrenade.node.TraverseHereNonPersistent(fsm);
	}

	public void ShowWaypointEditModifyAction()
	{
		fsmHierarchy.Katana.floaters.Waypoint.ModifyAction.node.TraverseHereNonPersistent(fsm);
	}
}
