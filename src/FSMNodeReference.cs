using System;

/// <summary>
/// Names a node of an FSM in the inspector.
/// </summary>
[Serializable]
public class FSMNodeReference
{
	public FSM fsm;
	public FSMNode node;

	/// <summary>
	/// The runtime state of the referenced node, or null when it is unset.
	/// </summary>
	public FSMNodeState state
	{
		get
		{
			if (fsm == null || node == null)
				return null;
			// Looked up on every read. Nothing is cached.
			return fsm.GetState(node);
		}
	}
}
