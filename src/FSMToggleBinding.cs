/*
 * Connects a Toggle either to a bool value in both directions or to a method on the bound object.
 * The method is found by name through reflection and invoked with the new state. In event mode it
 * may take a second argument, which receives the data source of the nearest parent ListBoxItem.
 * Start pulls the bound object before looking up the method, because the lookup uses its runtime
 * type.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Reflection;

[AddComponentMenu("RenraTo/FSM/Toggle event binding")]
[RequireComponent(typeof(Toggle))]
public class FSMToggleBinding : FSMDataBindingBase {

    public enum Mode { 
        DataBinding,
        Event
    }

    public Mode mode;

    Toggle toggle;

    [HideInInspector]
    public string methodName;
    MethodInfo methodInfo;
    bool useListBoxItemParameter;

    bool initialized = false;

    /// <summary>
    /// In data-binding mode, Start and every later OnEnable push the toggle's state into the source
    /// instead of reading from it.
    /// </summary>
    public bool updateSourceOnEnable;

    void Start()
    {
        toggle = GetComponent<Toggle>();
        toggle.onValueChanged.AddListener(ToggleValueChanged);

        // In event mode this pull only caches currentSource, which InitMethodInfo then uses.
        if (updateSourceOnEnable && mode == Mode.DataBinding)
            SetBindingSource(toggle.isOn);
        else
            UpdateBindingSource();

        if (mode == Mode.Event)
            InitMethodInfo();
        // A method with exactly two parameters receives the ListBoxItem data as its second
        // argument.
        if (mode == Mode.Event)
            useListBoxItemParameter = methodInfo != null && methodInfo.GetParameters().Length == 2;

        initialized = true;
    }
    void OnEnable()
    {
        // Unity calls OnEnable before Start, so the first call is skipped until toggle has been
        // assigned.
        if (!initialized) return;
        if (mode == Mode.DataBinding)
        {
            if (updateSourceOnEnable)
                SetBindingSource(toggle.isOn);
            else
                UpdateBindingSource();
        }
    }

    void InitMethodInfo()
    {
        if (string.IsNullOrEmpty(methodName))
            return;

        if (currentSource == null)
            return;
        // Looked up once, public or not, on the runtime type of the bound object. A missing name
        // leaves methodInfo null, and toggle events are then ignored.
        if(methodInfo == null)
            methodInfo = currentSource.GetType().GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public | BindingFlags.FlattenHierarchy);
    }
    bool disableUpdateToSource; 

    void ToggleValueChanged(bool value)
    {
        if (disableUpdateToSource)
            return;

        if (mode == Mode.Event)
        {
            if (methodInfo == null)
                return;
            // Falls back to the one-argument call when there is no parent ListBoxItem.
            if(parentListBoxItem != null && useListBoxItemParameter)
                methodInfo.Invoke(currentSource, new object[]{ value, parentListBoxItem.dataSource });
            else
                methodInfo.Invoke(currentSource, new object[] { value });
        }
        else {
            SetBindingSource(value);
        }
    }

    protected override void UpdateBinding(object value)
    {
        if (mode == Mode.DataBinding)
        {
            if (value is bool)
            {
                // Setting isOn raises onValueChanged, and the flag keeps that echo from being
                // written back to the source.
                disableUpdateToSource = true;
                toggle.isOn = (bool)value;
                disableUpdateToSource = false;
            }
            else if (value == null)
                Debug.LogError("Unexpected type: null");
            else Debug.LogError("Unexpected type: " + value.GetType().Name);
        }
    }
}

/// <summary>
/// Attribute with no members that can be applied only to methods.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Method)]
public class FSMToggleEventAttribute : System.Attribute
{
}
