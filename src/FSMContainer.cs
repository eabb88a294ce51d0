/*
 * Serializable asset for one level of the state machine. It holds a list of nodes, the allowed
 * transitions between them, editor display data, and a runtime parent link set during
 * initialization. Transitions are looked up by endpoint pair, and an empty transition list marks
 * free traversal among children.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[System.Serializable]
public class FSMContainer : PSScriptableObject
{
    #region Variables

    public List<FSMNode> nodes = new List<FSMNode>();
    public List<FSMTransition> transitions = new List<FSMTransition>();

    public bool isFolded;
    public string lastGeneratedPath;

    public float size = 1;

    #endregion //> Ends Region Variables

    #region Properties

    /// <summary>
    /// An auto-property, so Unity does not serialize it. FSM.InitializeFSM sets the root's parent
    /// to null.
    /// </summary>
    public FSMNode parent { get; set; }


    #region Getters derivados

    public bool freeTraverseAmongChildren { get { return transitions.Count == 0; } }

    #endregion //> Ends Region Getters derivados

    #endregion //> Ends Region Properties

    #region Functional Methods

    /// <summary>
    /// Linear scan that returns the first transition whose endpoints match by reference, in the
    /// from-to direction only. Returns null if none matches.
    /// </summary>
    public FSMTransition GetTransition(FSMNode from, FSMNode to)
    {
        for (int i = 0; i < transitions.Count; i++)
        {
            var transition = transitions[i];
            if (transition.from == from && transition.to == to)
                return transition;
        }
        return null;
    }

    #region Hash methods

    public int GetPSHash()
    {
        // Starts from the asset name and folds in each node's hash in list order.
        int hash = name.GetHashCode();
        foreach (var node in nodes)
        {
            hash = hash.CombineHash(node.GetPSHash());
        }
        return hash;
    }

    #endregion //> Ends Region Hash methods

    #endregion //> Ends Region Functional Methods
}
