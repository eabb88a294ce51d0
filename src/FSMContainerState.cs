using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runtime state of a container (region) of an FSM: its nodes are exclusive.
/// </summary>
public class FSMContainerState
{
	public FSM fsm;
	public FSMContainer model;

	/// <summary>
	/// The state of the node owning this container (null at the root).
	/// </summary>
	public FSMNodeState parent;

	public List<FSMNodeState> nodes = new List<FSMNodeState>();

	public FSMNodeState activeNode;

	/// <summary>
	/// The traverse that holds this container, or null.
	/// </summary>
	public FSMTraverse.TraverseInfo lockedBy { get; private set; }

	public FSMContainerState(FSMContainer model)
	{
		this.model = model;
	}

	/// <summary>
	/// Creates the states of the nodes and containers below and registers them in the fsm.
	/// </summary>
	public void Initialize()
	{
		foreach (var node in model.nodes)
		{
			var nodeState = new FSMNodeState { fsm = fsm, model = node, container = this };
			fsm.nodeStates.Add(node, nodeState);
			nodes.Add(nodeState);

			foreach (var child in node.containers)
			{
				var childState = new FSMContainerState(child) { fsm = fsm, parent = nodeState };
				fsm.containerStates.Add(child, childState);
				nodeState.containers.Add(childState);
				childState.Initialize();
			}
		}
	}

	/// <summary>
	/// True when this container, one above it or one below it is held by another traverse.
	/// </summary>
	internal bool IsLockedFor(FSMTraverse.TraverseInfo info)
	{
		for (var c = this; c != null; c = c.parent == null ? null : c.parent.container)
		{
			if (c.lockedBy != null && c.lockedBy != info)
				return true;
		}
		return IsLockedBelow(info);
	}

	bool IsLockedBelow(FSMTraverse.TraverseInfo info)
	{
		foreach (var node in nodes)
		{
			foreach (var child in node.containers)
			{
				if ((child.lockedBy != null && child.lockedBy != info) || child.IsLockedBelow(info))
					return true;
			}
		}
		return false;
	}

	internal void Lock(FSMTraverse.TraverseInfo info)
	{
		lockedBy = info;
	}

	internal void Release()
	{
		lockedBy = null;
		fsm.traverse.OnLockReleased();
	}
}
