/*
 * Shows a UI object while its FSM node is active or exiting, optionally playing "Enter" and "Exit"
 * animator states and waiting for them to finish. OnExit sets isExiting for the duration, so
 * UpdateBinding keeps the object visible until the exit animation ends.
 */
using System.Collections;
using UnityEngine;

[AddComponentMenu("RenraTo/FSM/UI node binding")]
public class FSMUINodeBinding : FSMNodeBinding
{
	Animator animator;

	public override void UpdateBinding()
	{
		if (source == null)
			return;

		gameObject.SetActive(sourceState.isActive || sourceState.isExiting);
	}

	public override void UpdateInEditor(bool isActive)
	{
		gameObject.SetActive(isActive);
	}

	public override bool InitializeBinding(FSM fsm)
	{
		var value = base.InitializeBinding(fsm);
		
		animator = GetComponent<Animator>();

		return value;
	}

	public override IEnumerator OnEnter(bool noAnimations)
	{
		gameObject.SetActive(true);

		if (animator != null)
		{
			// Play jumps straight into the state with no transition, so nothing is awaited.
			if (noAnimations)
			{
				animator.Play("Enter");
			}
			else
			{
				animator.SetTrigger("Enter");

				// One frame is skipped so the trigger can start its transition before layer 0 is
				// checked.
				yield return null;

				// Waits while layer 0 is transitioning or its current state has not yet played
				// through once.
				while (animator.IsInTransition(0) || animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
					yield return null;
			}
		}
	}

	public override IEnumerator OnExit(bool noAnimations)
	{
		sourceState.isExiting = true;

		if (animator != null)
		{
			if (noAnimations)
			{
				animator.Play("Exit");
			}
			else
			{

				animator.SetTrigger("Exit");

				yield return null;

				while (animator.IsInTransition(0) || animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1)
					yield return null;
			}
		}

		// Cleared only after the animation, so the next UpdateBinding can deactivate the object.
		sourceState.isExiting = false;
	}

}
