using System.Collections;
using UnityEngine;

public static class FSMContainerTraverse
{
	/// <summary>
	/// Enters the default (first) node of the container, with its own default children.
	/// </summary>
	public static IEnumerator TraverseToDefaultChildren(FSMContainerState container, FSMTraverse.TraverseInfo info)
	{
		if (container.activeNode == null && container.nodes.Count > 0)
			yield return FSMNodeTraverse.Enter(container.nodes[0], info);
	}
}
