using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class FSMNode : PSScriptableObject
{
	#region Variables

	/// <summary>
	/// The regions of this node: all of them are active while the node is.
	/// </summary>
	public List<FSMContainer> containers = new List<FSMContainer>();

	/// <summary>
	/// Payload for the page bindings of this node.
	/// </summary>
	public object data;

	#endregion //> Ends Region Variables

	#region Properties

	/// <summary>
	/// The node that owns this node's container (null at the root).
	/// </summary>
	public FSMNode parent { get; set; }

	#endregion //> Ends Region Properties

	#region Functional Methods

	/// <summary>
	/// Moves here without adding this node to the history.
	/// </summary>
	public void TraverseHereNonPersistent(FSM fsm)
	{
		fsm.GetState(this).TraverseHereNonPersistent();
	}

	public void TraverseHerePersistent(FSM fsm)
	{
		fsm.GetState(this).TraverseHerePersistent();
	}

	/// <summary>
	/// Combines the name with each container's hash in list order, so reordering containers changes
	/// the result.
	/// </summary>
	public int GetPSHash()
	{
		int hash = name.GetHashCode();
		foreach (var container in containers)
		{
			hash = hash.CombineHash(container.GetPSHash());
		}
		return hash;
	}

	#endregion //> Ends Region Functional Methods
}
