using System.Collections;
using UnityEngine;

public static class FSMNodeTraverse
{
	/// <summary>
	/// Makes the parent chain of the target active, exits the active sibling on the way and enters the target with its default children.
	/// With info.checkOnly it only tells whether a needed container is locked (info.collision) or is info.checkedContainer.
	/// </summary>
	public static IEnumerator TraverseFromParent(FSMNodeState target, FSMTraverse.TraverseInfo info)
	{
		// the highest inactive node on the way: its container is where the switch happens
		var top = target;
		// Climbs while the parent node is inactive. For target C under inactive B under active A,
		// it stops at B, and B's container does the switch.
		while (top.container.parent != null && !top.container.parent.isActive)
			top = top.container.parent;
		var container = top.container;

		if (container.IsLockedFor(info))
		{
			info.collision = true;
			yield break;
		}
		if (container == info.checkedContainer)
			info.checkedContainerWouldBeLocked = true;
		// A check, or a top that is already active, goes no further and takes no lock.
		if (info.checkOnly || top.isActive)
			yield break;

		var from = container.activeNode;
		// Without freeTraverseAmongChildren, a switch needs a declared transition from the active
		// node. Otherwise the traverse ends with a warning and no history entry.
		if (from != null && !container.model.freeTraverseAmongChildren && container.model.GetTransition(from.model, top.model) == null)
		{
			Debug.LogWarning("No transition from " + from.model.name + " to " + top.model.name);
			yield break;
		}

		// The container stays locked across both exit and enter. Other traverses needing it then
		// see a collision.
		container.Lock(info);
		if (from != null)
			yield return Exit(from, info, false);
		yield return Enter(top, info);
		container.Release();

		if (!info.noHistory)
			target.fsm.AddToHistory(target);
	}

	/// <summary>
	/// Enters the node, then in each region the node on the way to the traverse target, or else the default one.
	/// </summary>
	internal static IEnumerator Enter(FSMNodeState node, FSMTraverse.TraverseInfo info)
	{
		// The node is marked active before its bindings run, so they already see the new state.
		node.isActive = true;
		node.container.activeNode = node;
		yield return node.RunBindings(true, info.noAnimations, false);

		foreach (var child in node.containers)
		{
			var next = child.nodes.Find(n => n.IsOnPathTo(info.target));
			if (next != null)
				yield return Enter(next, info);
			else
				yield return FSMContainerTraverse.TraverseToDefaultChildren(child, info);
		}
	}

	/// <summary>
	/// Exits the active nodes of the regions first, then the node.
	/// </summary>
	internal static IEnumerator Exit(FSMNodeState node, FSMTraverse.TraverseInfo info, bool toParent)
	{
		// Active children exit before the node itself, deepest first, and always with toParent
		// true.
		foreach (var child in node.containers)
		{
			if (child.activeNode != null)
				yield return Exit(child.activeNode, info, true);
		}

		node.isActive = false;
		node.container.activeNode = null;
		yield return node.RunBindings(false, info.noAnimations, toParent);
	}
}
