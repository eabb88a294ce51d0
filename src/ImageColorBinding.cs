/*
 * Sets the sibling Image's tint to a bound Color value. Start asks the binding base to refresh
 * from its source.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("PSCore/FSM/Image color data binding")]
[RequireComponent(typeof(Image))]
public class ImageColorBinding : FSMDataBindingBase {
    private Image image;

    // Use this for initialization
    void Start () {
        UpdateBindingSource();
    }

    protected override void UpdateBinding(object value)
    {
        if (image == null) 
        {
            image = GetComponent<Image>();
        }
        // A non-Color value, including null, is logged and leaves the current color.
        if (!(value is Color))
        {
            Debug.LogError("Can only bind to Color");
            return;
        }
        image.color = (Color)value;
    }
}
