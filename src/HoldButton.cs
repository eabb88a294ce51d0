/*
 * A selectable that invokes one event when the left button is pressed over it and another when
 * that press is released. It tracks hover and press state, so each down is matched by at most one
 * up.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;

//Works like a normal button, but calls 2 methods: OnDown and OnUp.
public class HoldButton : Selectable
{
	bool isPointerInside {get; set;}
	bool isPointerDown {get; set;}

	[SerializeField]
	private UnityEvent m_OnDown = new UnityEvent();

	[SerializeField]
	private UnityEvent m_OnUp = new UnityEvent();
	

	// Call Pointer Down/Up Events
	public override void OnPointerDown(PointerEventData eventData)
	{
		base.OnPointerDown (eventData);

		// A press counts only after the pointer has entered and while no press is held; the up
		// handler does not check hover.
		if (eventData.button != PointerEventData.InputButton.Left || isPointerDown || !isPointerInside)
			return;
		isPointerDown = true;
		m_OnDown.Invoke();
	}

	public override void OnPointerUp(PointerEventData eventData)
	{
		base.OnPointerUp (eventData);

		if (eventData.button != PointerEventData.InputButton.Left)
			return;
		else if (!isPointerDown)
			return;

		isPointerDown = false;
		m_OnUp.Invoke();
	}

	//Pointer Enter/Exit check
	public override void OnPointerEnter(PointerEventData eventData)
	{
		base.OnPointerEnter (eventData);
		isPointerInside = true;
	}
	
	public override void OnPointerExit(PointerEventData eventData)
	{
		base.OnPointerExit (eventData);
		isPointerInside = false;
	}
}
