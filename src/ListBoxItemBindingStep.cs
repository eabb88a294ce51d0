/*
 * Binding step whose input is a ListBoxItem: its source is the item's data source, its design-time
 * type is the element type of the list that the enclosing list box is bound to, and changes to the
 * item's data source are forwarded to the owning binding through OnBindingStepChanged.
 */
using System;
using UnityEngine;

/// <summary>
/// A step in a data binding path.
/// Example: Input: List<Person>, Source: ListBoxItem[x]
/// </summary>
[Serializable]
public class ListBoxItemBindingStep : BindingStep
{
	public override object GetSourceObject()
	{
		// Any other input, including null, gives null.
		if (input is ListBoxItem)
		{
			return ((ListBoxItem)input).dataSource;
		}

		return null;
	}
	
	public override object GetSourceObjectOrType()
	{
		if (input is ListBoxItem)
		{
			return GetListBoxDataContextType((ListBoxItem)input);
		}

		return null;
	}

	/// <summary>
	/// Goes two transform levels up to the list box, initialises its binding, and returns the
	/// single generic argument of the bound value or type; for example, List&lt;Person&gt; yields
	/// Person, while an array or Dictionary&lt;K,V&gt; logs an error and returns null.
	/// </summary>
	public static Type GetListBoxDataContextType(ListBoxItem listBoxItem)
	{
		// The item must have a parent and a grandparent transform.
		var listBoxBinding = listBoxItem.transform.parent.parent.GetComponent<FSMListBoxBinding>();
		if(listBoxBinding == null)
		{
			Debug.LogError("The parent of the parent of a ListBoxItem must be a ListBox with ListBoxBinding!");
			return null;
		}

		listBoxBinding.InitBinding();

		// Try getting binding type
		var bind = listBoxBinding.GetBindingSourceOrType();
		if (bind == null)
		{
			Debug.LogError("There was a problem in the binding of the parent list box!");
			return null;
		}

		// Check for list
		Type type;
		if (bind is Type)
			type = (Type)bind;
		else
			type = bind.GetType();
		if (type == null)
			return null;
		
		var genericArguments = type.GetGenericArguments();

		if(genericArguments.Length != 1)
		{
			Debug.LogError("The parent ListBoxBinding is not bound to a list");
			return null;
		}

		return genericArguments[0];
	}

	/// <summary>
	/// Moving the handler from the old item to the new one means a replaced item no longer notifies
	/// this step.
	/// </summary>
	public override void OnInputChanged(object oldInput, object newInput)
	{
		if (oldInput is ListBoxItem)
		{
			((ListBoxItem)oldInput).onDataSourceChanged -= Input_onDataSourceChanged;
		}
		if (newInput is ListBoxItem)
		{
			((ListBoxItem)newInput).onDataSourceChanged += Input_onDataSourceChanged;
		}
	}

	void Input_onDataSourceChanged()
	{
		binding.OnBindingStepChanged(this);
	}
}
