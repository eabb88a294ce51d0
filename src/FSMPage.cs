using System.ComponentModel;
using UnityEngine;

/// <summary>
/// A page of the FSM UI: the first binding context of the widgets below it.
/// </summary>
public class FSMPage : PSMonoBehaviour, IBindingContext, INotifyPropertyChanged
{
	public event PropertyChangedEventHandler PropertyChanged;

	/// <summary>
	/// The FSM node this page belongs to.
	/// </summary>
	public FSMNode node
	{
		// Looked up on every read. It is null when this object has no FSMNodeBinding.
		get
		{
			var binding = GetComponent<FSMNodeBinding>();
			return binding != null ? binding.source : null;
		}
	}

	public void NotifyPropertyChanged(string propertyName)
	{
		if (PropertyChanged != null)
			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
	}
}

/// <summary>
/// A page that reaches its FSM and the FSM's generated hierarchy.
/// </summary>
public class FSMPage<T> : FSMPage where T : ScriptableObject
{
	FSM _fsm;

	/// <summary>
	/// The FSM above this page.
	/// </summary>
	public FSM fsm
	{
		get
		{
			// Caches the first FSM among the parents, inactive ones included. A null result is
			// searched again on the next read.
			if (_fsm == null)
				_fsm = GetComponentsInParent<FSM>(true).PSFirstOrDefault();
			return _fsm;
		}
	}

	public T fsmHierarchy
	{
		// Null when the generated hierarchy is not a T.
		get { return fsm.generatedHierarchy as T; }
	}
}
