using UnityEngine;

[System.Serializable]
public class FSMRootContainer : FSMContainer
{
	/// <summary>
	/// Sets the parent links down the tree: a container's parent is the node owning it, a node's parent is its container's parent.
	/// </summary>
	public void InitializeContainer(FSMRootContainer root)
	{
		LinkChildren(this);
	}

	/// <summary>
	/// A node's parent is the node owning its container. Nodes directly in the root therefore take
	/// the root's own parent.
	/// </summary>
	static void LinkChildren(FSMContainer container)
	{
		foreach (var node in container.nodes)
		{
			node.parent = container.parent;
			foreach (var child in node.containers)
			{
				child.parent = node;
				LinkChildren(child);
			}
		}
	}
}
