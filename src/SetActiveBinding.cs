/*
 * FSM binding that sets its GameObject active from a bool value. Start pulls the current source
 * value, and a value that is not a bool logs an error.
 */
using UnityEngine;
using FullInspector;
using FullInspector.Internal;

[AddComponentMenu("PSCore/FSM/Set active binding")]
public class SetActiveBinding : FSMDataBindingBase
{
    void Start()
    {
        UpdateBindingSource();
    }

    protected override void UpdateBinding(object value)
    {
        if (value is bool)
        {
            gameObject.SetActive((bool)value);
        }
        else
        {
            Debug.LogError("Value must be bool!", gameObject);
        }
    }
}
