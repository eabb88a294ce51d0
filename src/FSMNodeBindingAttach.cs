/*
 * Lets a binding without its own source hook onto the nearest ancestor binding that has one, by
 * adding itself to that binding's attachedBindings.
 */
using UnityEngine;

public abstract class FSMNodeBindingAttach : FSMNodeBinding
{
	public override bool InitializeBinding(FSM fsm)
	{
		var success = base.InitializeBinding(fsm);

		if (!success && sourceFSM == fsm)
		{
			// Find first parent with available source
			var parentBindings = transform.GetComponentsInParent<FSMNodeBinding>(true);
			foreach (var binding in parentBindings)
			{
				if (binding.source == null)
					continue;

				binding.attachedBindings.Add(this);
				break;
			}
		}

		return success;
	}
}
