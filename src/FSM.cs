/*
 * Runs a state machine described by a root FSMContainer asset on this GameObject. Awake links the
 * container tree and builds runtime state objects keyed by node and container. It then adds an
 * FSMTraverse component and gathers child FSMNodeBinding components, keeping only those whose
 * InitializeBinding succeeds, and Update refreshes them every frame. OnEnable starts a traversal
 * from the root state. States passed to AddToHistory form a bounded history that Fallback uses to
 * return to the newest entry, and an editor path previews a node by toggling bindings without
 * runtime state.
 */
using System.Collections.Generic;
using UnityEngine;

[AddComponentMenu("RenraTo/FSM/FSM")]
public class FSM : PSMonoBehaviour {

    [System.Serializable]
    public class FSMBoolParameter {
        public string name;
        public bool value;
    }

    #region Variables

    public bool logTraverseInfo;

    #endregion

    #region Properties

    public FSMRootContainer rootContainer;

    /// <summary>
    /// Created in Awake only when a root container exists, and left null otherwise, which is what
    /// OnEnable checks.
    /// </summary>
    public FSMTraverse traverse { get; private set; }

    private FSMRootContainerState rootContainerState;

    /// <summary>
    /// Newest state first, capped at 20 entries by AddToHistory.
    /// </summary>
    private LinkedList<FSMNodeState> history = new LinkedList<FSMNodeState>();

    /// <summary>
    /// Filled in Awake with child bindings that initialized successfully. SetActiveInEditor refills
    /// it with every child binding, unfiltered.
    /// </summary>
    private List<FSMNodeBinding> nodeBindings = new List<FSMNodeBinding>();

    #region State

    /// <summary>
    /// Runtime state per asset node, cleared and rebuilt by InitializeFSMStates.
    /// </summary>
    internal Dictionary<FSMNode, FSMNodeState> nodeStates = new Dictionary<FSMNode, FSMNodeState>();

    internal Dictionary<FSMContainer, FSMContainerState> containerStates = new Dictionary<FSMContainer, FSMContainerState>();

    #endregion //> Ends Region State

    #region Editor Editing Data

    #region Hierarchy generate data

    /// <summary>
    /// [FSMHierarchy]
    /// </summary>
    public UnityEngine.ScriptableObject generatedHierarchy;

    [HideInInspector]
    public bool mustGenerateHierarchyAsset;

    [HideInInspector]
    public bool mustGenerateHierarchyAssetManually;

    [HideInInspector]
    public int generatedHierarchyHash;

    [HideInInspector]
    public string generatedName;

    #endregion //> Ends Region Hierarchy generate data

    #endregion //> Ends Region Editor Editing Data

    #endregion //> Ends Region Properties

    #region Functional Method

    /// <summary>
    /// Returns null when no runtime state is registered for the container, for example before
    /// InitializeFSMStates.
    /// </summary>
    public FSMContainerState GetState(FSMContainer container)
    {
        FSMContainerState result = null;

        this.containerStates.TryGetValue(container, out result);

        return result;
    }

    /// <summary>
    /// Returns null when the node has no registered runtime state.
    /// </summary>
    public FSMNodeState GetState(FSMNode node)
    {
        FSMNodeState result = null;

        this.nodeStates.TryGetValue(node, out result);

        return result;
    }

    /// <summary>
    /// Combines the GameObject name with the container tree's hash, so renaming the object or
    /// editing the tree changes the result. Without a root container it returns 0.
    /// </summary>
    public int GetPSHash()
    {
        if (rootContainer == null) return 0;
        return gameObject.name.GetHashCode().CombineHash(rootContainer.GetPSHash());
    }

    #endregion //> Ends Region Functional Method

    #region Unity's methods

    protected override void Awake()
    {
        base.Awake();

        // Without a root the component stays inert: no traverse is added, so OnEnable does nothing
        // and nodeBindings stays empty.
        if (rootContainer == null)
        {
            Debug.LogWarning("FSM root container is null");
            return;
        }

        // add traverse to handle fsm traverse between states
        this.traverse = this.gameObject.AddComponent<FSMTraverse>();

        // Order here is: link the container tree, build the states, then initialize bindings
        // against this FSM.
        InitializeFSM();
        InitializeFSMStates();

        nodeBindings.Clear();
        transform.GetComponentsInChildren<FSMNodeBinding>(true, nodeBindings);

        for (int i = 0; i < nodeBindings.Count; i++)
        {
            var nodeBinding = nodeBindings[i];
            // A binding that fails to initialize is dropped, and i steps back so the element
            // shifted into slot i is not skipped. For example, with [a,b,c] and b failing, removal
            // at 1 gives [a,c] and i returns to 1 to check c.
            if (!nodeBinding.InitializeBinding(this))
            {
                nodeBindings.RemoveAt(i);
                i--;
            }
        }
    }

    void OnEnable() {
        // Unity calls Awake before OnEnable, so traverse is null here only when Awake found no
        // root. Every re-enable restarts traversal from the root state.
        if (this.traverse == null) return;

        this.traverse.InitialTraverse(this.rootContainerState);
    }

    public void InitializeFSM()
    {
        if (rootContainer == null)
        {
            Debug.LogWarning("FSM root container is null");
            return;
        }

        // The root has no parent node, and InitializeContainer receives the root as its own root.
        rootContainer.parent = null;

        rootContainer.InitializeContainer(rootContainer);
    }

    public void InitializeFSMStates()
    {
        // Clearing first lets a repeat call rebuild from scratch, because Dictionary.Add throws on
        // a duplicate key.
        nodeStates.Clear();
        containerStates.Clear();

        rootContainerState = new FSMRootContainerState(rootContainer);
        rootContainerState.fsm = this;
        containerStates.Add(rootContainer, rootContainerState);

        rootContainerState.Initialize();
    }

    void Update()
    {
        foreach (var nodeBinding in nodeBindings)
        {
            nodeBinding.UpdateBinding();
        }
    }

    #endregion //> Ends Region Unity's methods

    #region Editor methods

    /// <summary>
    /// Versão simplificada do método de ativar os nodos dado que essa implementação é feita na
    /// memória pelo próprio layout de gameobjects do fsm.
    /// </summary>
    public void SetActiveInEditor(FSMNode node)
    {
        // Re-collects every child binding, without the InitializeBinding filter that Awake
        // applies.
        nodeBindings.Clear();
        transform.GetComponentsInChildren<FSMNodeBinding>(true, nodeBindings);

        List<FSMNode> activeNodes = new List<FSMNode>();

        // Walks parent links up to the root, so a node is active together with all its ancestors.
        // For C under B under A, the list is C, B, A.
        for (FSMNode n = node; n != null; n = n.parent)
        {
            activeNodes.Add(n);
        }

        foreach (var item in nodeBindings)
        {
            var contains = activeNodes.Contains(item.source);

            item.UpdateInEditor(contains);
        }
    }

    #endregion //> Ends Region Editor methods

    #region Historic Methods

    /// <summary>
    /// Add state to be part of the fsm history
    /// </summary>
    public void AddToHistory(FSMNodeState node)
    {
        // The newest entry goes to the front, and beyond 20 entries the oldest one, at the back,
        // is dropped.
        history.AddFirst(node);

        if (history.Count > 20)
            history.RemoveLast();
    }

    /// <summary>
    /// Execute a fallback action, previewing the state stack and transitioning to the last valid state
    /// </summary>
    public void Fallback()
    {
        if (history.Count == 0) return;
        // Uses the newest entry without removing it from history.
        var fallbackState = history.First.Value;
        traverse.TraverseTo(fallbackState, noHistory: true);
    }

    public void FallBackVoid()
    {
        Fallback();
    }

    #endregion
}
