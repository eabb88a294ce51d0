/*
 * Shows a bound value on the sibling Text. Floats and ints use numberFormat when it is set, so
 * 3.14159f with F2 becomes 3.14. Everything else uses ToString.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
[AddComponentMenu("RenraTo/FSM/Text data binding")]
public class FSMTextBinding : FSMDataBindingBase {

    Text text;

    public string numberFormat;

    void Start()
    {
        text = GetComponent<Text>();

        UpdateBindingSource();
    }

    protected override void UpdateBinding(object value)
    {
        if (value is float && !string.IsNullOrEmpty(numberFormat))
            this.text.text = ((float)value).ToString(numberFormat);
        else if (value is int && !string.IsNullOrEmpty(numberFormat))
            this.text.text = ((int)value).ToString(numberFormat);
        else
            this.text.text = value.ToString();
    }
}
