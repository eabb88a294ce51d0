/*
 * One-way binding that shows a bound Sprite on the sibling Image. The Image is fetched on first
 * update, and any non-Sprite value is logged and ignored.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
[AddComponentMenu("RenraTo/FSM/Image data binding")]
public class FSMImageBinding : FSMDataBindingBase {

    Image image;

    void Start()
    {
        UpdateBindingSource();
    }

    protected override void UpdateBinding(object value)
    {
        if (image == null)
            image = GetComponent<Image>();
        if (!(value is Sprite))
        {
            Debug.LogError("Only can bind to sprite");
            return;
        }
        image.sprite = (Sprite)value;
    }
}
