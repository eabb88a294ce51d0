/*
 * Binding step that reads or writes one named field or property of its input through PSReflection,
 * and reports PropertyChanged events from its input to the owning binding. The member lookup is
 * cached in memberInfo and cleared whenever the input changes, so a new input type is resolved
 * again. GetSourceObjectOrType accepts either an instance or a Type as input.
 */
using FullInspector;
using System;
using System.ComponentModel;
using UnityEngine;

/// <summary>
/// A step in a data binding path.
/// Example: Input: Person[x], Source: DogAgeInYears
/// </summary>
[Serializable]
public class MemberReflectionBindingStep : BindingStep
{
	[HideInInspector]
	public string memberName;

	PSMemberInfo memberInfo = null;

	public override object GetSourceObject()
	{
		if (string.IsNullOrEmpty(memberName))
		{
			return null;
		}

		// Lazy lookup needs a non-null input, because its runtime type is used.
		if (memberInfo == null)
			memberInfo = PSReflection.GetPSMember(input.GetType(), memberName);

		if (memberInfo == null)
			return null;

		return memberInfo.GetValue(input);
	}

	public override object GetSourceObjectOrType()
	{
		Type inputType;
		if (input is Type)
			inputType = (Type)input;
		else
			inputType = input.GetType();

		if (string.IsNullOrEmpty(memberName))
		{
			return null;
		}

		// Always re-resolved here, overwriting the cached lookup.
		memberInfo = PSReflection.GetPSMember(inputType, memberName);
		
		if (memberInfo == null)
			return null;

		// Returns the member's declared type; for example, an int property gives typeof(int).
		return memberInfo.MemberType;
	}

	public override void OnInputChanged(object oldInput, object newInput)
	{
		// Cleared first because the new input may have a different type.
		memberInfo = null;
		if (oldInput is INotifyPropertyChanged)
		{
			((INotifyPropertyChanged)oldInput).PropertyChanged -= Source_PropertyChanged;
		}
		if (newInput is INotifyPropertyChanged)
		{
			((INotifyPropertyChanged)newInput).PropertyChanged += Source_PropertyChanged;
		}
	}

	/// <summary>
	/// Unsubscribes from the current input so the input no longer references this step.
	/// </summary>
	public override void OnDestroy()
	{
		base.OnDestroy();

		if (input is INotifyPropertyChanged)
		{
			((INotifyPropertyChanged)input).PropertyChanged -= Source_PropertyChanged;
		}
	}

	void Source_PropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		// A null or empty PropertyName means all properties changed, so it also triggers a
		// refresh.
		if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName.Equals(memberName))
		{
			binding.OnBindingStepChanged(this);
		}
	}

	/// <summary>
	/// Two-way write that does nothing when there is no member name or the member cannot be
	/// resolved.
	/// </summary>
	public override void SetSourceObject(object value)
	{
		if (string.IsNullOrEmpty(memberName))
		{
			return;
		}

		if (memberInfo == null)
			memberInfo = PSReflection.GetPSMember(input.GetType(), memberName);

		if (memberInfo == null)
			return;

		memberInfo.SetValue(input, value);
	}
}
