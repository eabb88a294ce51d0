/*
 * Base for components tied to one FSM node. InitializeBinding finds the nearest FSM on this object
 * or an ancestor, and when that is the FSM being initialised and source is set, adds this binding
 * to the node state's bindings list and returns true. Bindings without a source return false;
 * attach subclasses then hook onto an ancestor binding through attachedBindings. Subclasses supply
 * the refresh and enter/exit coroutines.
 */
using FullInspector;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public abstract class FSMNodeBinding : PSMonoBehaviour
{
	protected FSM sourceFSM = null;
	
	[UnityEngine.Serialization.FormerlySerializedAs("target")]
	public FSMNode source = null;

	/// <summary>
	/// Looked up on every access, so InitializeBinding must have found sourceFSM first.
	/// </summary>
	public FSMNodeState sourceState
	{
		get
		{
			var state = sourceFSM.GetState(source);
			if (state == null)
				Debug.LogError("Cannot get state!", gameObject);
			return state;
		}
	}

	public bool isBlockingEnter = false;
	public bool isBlockingExit = false;
	public bool isBlockingExitToParent = false;

	/// <summary>
	/// Filled by FSMNodeBindingAttach descendants that have no source of their own.
	/// </summary>
	internal List<FSMNodeBindingAttach> attachedBindings = new List<FSMNodeBindingAttach>();

	public virtual bool InitializeBinding(FSM fsm)
	{
		// The search runs only once; the found FSM is reused on later calls for other FSMs.
		if(sourceFSM == null)
		{
			// Find parent FSM
			var el = transform;
			while(el != null)
			{
				var parentFSM = el.GetComponent<FSM>();
				if(parentFSM != null)
				{
					sourceFSM = parentFSM;
					break;
				}
				el = el.parent;
			}
		}

		if (sourceFSM == null)
			Debug.LogError("No FSM parent found", gameObject);

		// A binding belonging to another FSM is left untouched and reports false.
		if (fsm != sourceFSM)
			return false;

		if (source == null)
		{
			// Attach bindings may lack a source, so only other types are disabled and logged.
			if (!(this is FSMNodeBindingAttach))
			{
				enabled = false;
				Debug.LogError("UI Binding target cannot be null", gameObject);
			}
			return false;
		}
		else
		{
			sourceFSM.GetState(source).bindings.Add(this);
			return true;
		}

	}

	public UnityEngine.Events.UnityEvent onRefreshEvent;

	public void OnRefresh()
	{
		onRefreshEvent.Invoke();
	}

	public abstract void UpdateBinding();
	public abstract void UpdateInEditor(bool isActive);
	public abstract IEnumerator OnEnter(bool noAnimations);
	public abstract IEnumerator OnExit(bool noAnimations);
}
