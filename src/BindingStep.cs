using System;
using UnityEngine;

/// <summary>
/// A step in a data binding path.
/// Example: Input: List<Person>, Source: ListBoxItem[x]
/// </summary>
[Serializable]
public abstract class BindingStep
{
	protected bool dirty;

	public object input { get; private set; }

	public void Init(FSMDataBindingBase binding)
	{
		this.binding = binding;
	}
	

	public virtual void OnDestroy()
	{ }

	public void SetInput(object input)
	{
		// OnInputChanged runs before the property is updated, so an override sees the previous
		// value both in oldInput and in input.
		OnInputChanged(this.input, input);
		this.input = input;
	}

	/// <summary>
	/// Used to retrieve information about the source object - if it's a type - if it's a listboxitem it will return the specified datatype
	/// </summary>
	public virtual object GetSourceObjectOrType()
	{
		return GetSourceObject();
	}

	protected FSMDataBindingBase binding;

	/// <summary>
	/// The source . For example, a ListBoxItem, in "Person(3).DogAge" the ListBoxItem would be returned.
	/// </summary>
	public abstract object GetSourceObject();

	public abstract void OnInputChanged(object oldInput, object newInput);

	/// <summary>
	/// The default throws; only step types that override this support two-way bindings.
	/// </summary>
	public virtual void SetSourceObject(object value)
	{
		throw new Exception("This binding step type (" + GetType().Name + ") does not support two way bindings!");
	}
}
