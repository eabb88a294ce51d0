/*
 * Two-way binding for an InputField. The bound value is shown as text, and text the user commits
 * is parsed to the type of the last pulled value (int, float or string) before being written to
 * the source.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("RenraTo/FSM/Input field data binding")]
[RequireComponent(typeof(InputField))]
public class FSMInputFieldBinding : FSMDataBindingBase {

    InputField input;

    void Start()
    {
        input = GetComponent<InputField>();

        // onEndEdit fires when editing finishes, not on each keystroke.
        input.onEndEdit.AddListener(OnTextChanged);

        UpdateBindingSource();
    }
    void OnTextChanged(string value)
    {
        // Parse failures, such as letters for an int, are logged and leave the source unchanged.
        try
        {
            if (currentSource is int)
                SetBindingSource(int.Parse(value));
            else if (currentSource is float)
                SetBindingSource(float.Parse(value));
            else if (currentSource is string)
                SetBindingSource(value);
            else Debug.LogError("Input field binding cannot handle type: " + currentSource.GetType().Name);

        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    protected override void UpdateBinding(object value)
    {
        input.text = value.ToString();
    }
}
