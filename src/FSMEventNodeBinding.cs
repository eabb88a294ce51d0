/*
 * Raises inspector-assigned UnityEvents when its FSM node is entered or exited; both coroutines
 * end at once without waiting a frame.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

[AddComponentMenu("RenraTo/FSM/Event node binding")]
public class FSMEventNodeBinding : FSMNodeBinding
{
	public UnityEvent onEnterEvent;
	public UnityEvent onExitEvent;

	public override void UpdateBinding()
	{ }

	public override void UpdateInEditor(bool isActive)
	{ }

	/// <summary>
	/// noAnimations is ignored, so the events fire either way.
	/// </summary>
	public override IEnumerator OnEnter(bool noAnimations)
	{
		onEnterEvent.Invoke();
		yield break;
	}

	public override IEnumerator OnExit(bool noAnimations)
	{
		onExitEvent.Invoke();
		yield break;
	}
}
