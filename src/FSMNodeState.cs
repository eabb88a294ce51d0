using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runtime state of a node of an FSM.
/// </summary>
public class FSMNodeState
{
	public FSM fsm;
	public FSMNode model;

	/// <summary>
	/// The state of the container this node lives in.
	/// </summary>
	public FSMContainerState container;

	/// <summary>
	/// The states of this node's regions.
	/// </summary>
	public List<FSMContainerState> containers = new List<FSMContainerState>();

	public bool isActive;

	/// <summary>
	/// True during an exit animation, so that the UI stays visible.
	/// </summary>
	public bool isExiting;

	public List<FSMNodeBinding> bindings = new List<FSMNodeBinding>();

	public void TraverseHereNonPersistent()
	{
		fsm.traverse.TraverseTo(this, noHistory: true);
	}

	public void TraverseHerePersistent()
	{
		fsm.traverse.TraverseTo(this);
	}

	/// <summary>
	/// True when this node is the target or one of its parents.
	/// </summary>
	internal bool IsOnPathTo(FSMNodeState target)
	{
		// Climbs through the container parents. A null parent ends the walk.
		for (var n = target; n != null; n = n.container.parent)
		{
			if (n == this)
				return true;
		}
		return false;
	}

	int exitsRunning;

	/// <summary>
	/// The node is exiting while the exit of one of its bindings or of their attached ones (an easer's ease-out) runs.
	/// </summary>
	IEnumerator Exiting(IEnumerator exit)
	{
		exitsRunning++;
		isExiting = true;
		yield return exit;
		// Counts overlapping exits, so isExiting stays true until the last one ends. Two running
		// exits give 2, and the flag clears only at 0.
		isExiting = --exitsRunning > 0;
	}

	/// <summary>
	/// Runs the OnEnter or OnExit of the bindings and of their attached bindings; the blocking ones are waited for.
	/// </summary>
	internal IEnumerator RunBindings(bool enter, bool noAnimations, bool exitToParent)
	{
		foreach (var binding in bindings)
		{
			// The main binding's blocking flag also decides for its attached bindings.
			bool blocking = enter ? binding.isBlockingEnter : exitToParent ? binding.isBlockingExitToParent : binding.isBlockingExit;

			var all = new List<FSMNodeBinding> { binding };
			foreach (var attached in binding.attachedBindings)
				all.Add(attached);

			foreach (var b in all)
			{
				// Blocking routines run one after another in order. Non-blocking ones are started
				// and the loop moves on at once.
				var routine = enter ? b.OnEnter(noAnimations) : Exiting(b.OnExit(noAnimations));
				if (blocking)
					yield return routine;
				else
					fsm.traverse.StartCoroutineStrict(routine);
			}
		}
	}
}
