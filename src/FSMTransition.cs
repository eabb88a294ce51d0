using System;

/// <summary>
/// An allowed move between two nodes of a container.
/// </summary>
[Serializable]
public class FSMTransition
{
	/// <summary>
	/// Read through the container's GetTransition when freeTraverseAmongChildren is off.
	/// </summary>
	public FSMNode from;
	public FSMNode to;
}
