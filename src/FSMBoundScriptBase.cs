/*
 * Base for scripts that run only while their FSM node is active: disabled at initialisation,
 * enabled by OnEnter and disabled again by OnExit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class FSMBoundScriptBase : FSMNodeBinding
{
	public override bool InitializeBinding(FSM fsm)
	{
		var value = base.InitializeBinding(fsm);
		// Disabled whether or not registration succeeded.
		enabled = false;
		return value;
	}

	public override void UpdateBinding() { }

	public override void UpdateInEditor(bool isActive) { }

	public override IEnumerator OnEnter(bool noAnimations)
	{
		enabled = true;
		yield break;
	}

	public override IEnumerator OnExit(bool noAnimations)
	{
		enabled = false;
		yield break;
	}
}
