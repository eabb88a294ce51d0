/*
 * Base for components that connect a UI or renderer property to a value in the state machine's
 * data. The dataContext supplies a root IBindingContext, and the ordered bindingSteps walk from it
 * to the bound value, each step's output becoming the next step's input. Subclasses call
 * UpdateBindingSource to pull the value into their UpdateBinding override. They call
 * SetBindingSource to write user changes back through the last step. InitBinding runs in Awake and
 * hands this component to the context and to every step, so it must precede any resolution.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class FSMDataBindingBase : PSMonoBehaviour {

    /// <summary>
    /// Nearest ListBoxItem on this object or its ancestors, captured once in InitBinding. Toggle
    /// bindings use it to pass the item's data.
    /// </summary>
    public ListBoxItem parentListBoxItem { get; private set; }
    public DataContext dataContext;
    public List<BindingStep> bindingSteps = new List<BindingStep>();
    /// <summary>
    /// Last value pulled by UpdateBindingSource. Subclasses read it to decide how to convert user
    /// input.
    /// </summary>
    protected object currentSource;

    protected override void Awake()
    {
        base.Awake();
        InitBinding();
    }

    void OnDestroy()
    {
        if (dataContext != null) dataContext.OnDestroy();
        foreach (BindingStep bindingStep in bindingSteps)
        {
            if(bindingStep!=null)
                bindingStep.OnDestroy();
        }
    }

    public void InitBinding()
    {
        parentListBoxItem = transform.GetComponentsInParent<ListBoxItem>(true).PSFirstOrDefault();
        if (dataContext != null) dataContext.Init(this);
        foreach (var bindingStep in bindingSteps)
        {
            if (bindingStep != null)
                bindingStep.Init(this);
        }
    }

    /// <summary>
    /// Used by PageDataContext: a context matches when the whole chain resolves on it.
    /// </summary>
    public bool IdentifyCurrentContext(IBindingContext context)
    {
        return GetBindingSourceOrType(context) != null;
    }

    public object GetBindingSource()
    {
        if (dataContext == null)
        {
            Debug.LogError("No data context set!", this);
            return null;
        }

        var source = dataContext.GetCurrentContext();
        return GetBindingSource(source);
    }
    /// <summary>
    /// With no steps the context itself is the value. Otherwise the first step takes the context,
    /// each step's output feeds the next, and any null output ends the walk with null. For three
    /// steps, s0 gets the context, s0's output goes to s1, s1's output goes to s2, and s2's output
    /// is returned.
    /// </summary>
    private object GetBindingSource(IBindingContext source)
    {
        if (source == null)
            return null;

        if (bindingSteps.Count == 0)
            return source;

        bindingSteps[0].SetInput(source);

        object sourceObject;
        for (int i = 0; i < bindingSteps.Count - 1; i++)
        {
            sourceObject = bindingSteps[i].GetSourceObject();
            if (sourceObject == null)
                return null;
            bindingSteps[i + 1].SetInput(sourceObject);
        }

        return bindingSteps[bindingSteps.Count - 1].GetSourceObject();
    }

    public object GetBindingSourceOrType()
    {
        if (dataContext == null)
        {
            Debug.LogError("No data context set!", this);
            return null;
        }

        var source = dataContext.GetCurrentContext();
        return GetBindingSourceOrType(source);
    }
    /// <summary>
    /// Same walk, but each step may report a Type instead of a value. FSMDropdownBinding relies on
    /// the last step returning a Type here.
    /// </summary>
    private object GetBindingSourceOrType(IBindingContext source)
    {
        if (source == null)
            return null;

        if (bindingSteps.Count == 0)
            return source;

        bindingSteps[0].SetInput(source);

        object sourceObject;
        for (int i = 0; i < bindingSteps.Count - 1; i++)
        {
            sourceObject = bindingSteps[i].GetSourceObjectOrType();
            if (sourceObject == null)
                return null;
            bindingSteps[i + 1].SetInput(sourceObject);
        }

        return bindingSteps[bindingSteps.Count - 1].GetSourceObjectOrType();
    }

    /// <summary>
    /// Skips the write when the new value equals the current one. Requires a non-null value and at
    /// least one step, since only the last step receives the value.
    /// </summary>
    protected void SetBindingSource(object value)
    {
        var current = GetBindingSource();
        if (value.Equals(current))
            return;

        bindingSteps[bindingSteps.Count - 1].SetSourceObject(value);
    }

    public void OnBindingStepChanged(BindingStep step)
    {
        UpdateBindingSource();
    }

    /// <summary>
    /// Caches the resolved value even when it is null, but calls UpdateBinding only with a non-null
    /// value.
    /// </summary>
    protected void UpdateBindingSource()
    {
        currentSource = GetBindingSource();
        if (currentSource != null)
            UpdateBinding(currentSource);
    }

    protected abstract void UpdateBinding(object value);
}
