using UnityEngine;

public abstract class FSMNodeBindingAttach : FSMNodeBinding
{
	public override bool InitializeBinding(FSM fsm)
	{
		var success = base.InitializeBinding(fsm);

		if (!success && sourceFSM == fsm)
		{
			// Find first parent with available source
			var parentBinding = transform.GetComponentsInParent<FSMNodeBinding>(true);
			foreach (var bin in parentBinding)
			{
				if (bin.source == null)
					continue;

				bin.attachedBindings.Add(this);
				break;
			}
		}

		return success;
	}
}
