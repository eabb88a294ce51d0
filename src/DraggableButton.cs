/*
 * A button that fires onDrag once per press, when the pointer moves more than 30 pixels along
 * enabled axes from where it went down. It forwards drag callbacks to an optional scroll view and
 * skips clicks while dragging. OnPointerDown resets the state that OnDrag reads.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

[AddComponentMenu("UI/Draggable Button")]
[RequireComponent (typeof (RectTransform))]
public class DraggableButton : Button, IDragHandler, IBeginDragHandler, IEndDragHandler

{
	private bool dragAlreadyInvoked;
	private Vector2 startPosition;

	public ScrollRect giveDragTo;

	[SerializeField]
	private UnityEvent m_OnDrag = new UnityEvent();
	public UnityEvent onDrag
	{
		get { return m_OnDrag; }

		set { m_OnDrag = value; }
	}

	public bool enableHorizontal = true;
	public bool enableVertical = true;
	
	public override void OnPointerClick(PointerEventData eventData)
	{
		if (!eventData.dragging)
			base.OnPointerClick(eventData);
	}
	
	//This moment will be called when the object is dragged.
	public void OnDrag(PointerEventData eventData)
	{
		if (giveDragTo != null)
			giveDragTo.OnDrag(eventData);

		if (!IsActive() || !IsInteractable() || dragAlreadyInvoked)
			return;

		Vector2 delta = eventData.position - startPosition;
		// Moving past 30 on a disabled axis marks this press as used, so that press can no longer
		// fire onDrag.
		if (Mathf.Abs(delta.x) > 30 && !enableHorizontal)
			dragAlreadyInvoked = true;
		else if (Mathf.Abs(delta.y) > 30 && !enableVertical)
			dragAlreadyInvoked = true;
		else {
			if (!enableHorizontal)
				delta.x = 0;
			if (!enableVertical)
				delta.y = 0;
			// With horizontal only, delta (25, 40) is caught above, but delta (35, 10) becomes
			// (35, 0) with magnitude 35, so onDrag fires once.
			if (delta.magnitude > 30) {
				m_OnDrag.Invoke();
				dragAlreadyInvoked = true;
			}
		}
	}

	public override void OnPointerDown(PointerEventData eventData)
	{
		startPosition = eventData.position;
		dragAlreadyInvoked = false;
		base.OnPointerDown(eventData);
	}
	
	//This moment will be called when the object Drag starts.
	public void OnBeginDrag(PointerEventData eventData)
	{
		if (giveDragTo != null)
			giveDragTo.OnBeginDrag(eventData);
	}

	//This moment will be called when the object Drag stops.
	public void OnEndDrag(PointerEventData eventData)
	{
		if (giveDragTo != null)
			giveDragTo.OnEndDrag(eventData);
	}
}
