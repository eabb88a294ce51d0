/*
 * One-way binding that shows a bound Texture on the sibling RawImage. The RawImage is fetched on
 * first update, and any non-Texture value is logged and ignored.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
[AddComponentMenu("RenraTo/FSM/Raw image data binding")]
public class FSMRawImageBinding : FSMDataBindingBase {
    RawImage image;

    void Start()
    {
        UpdateBindingSource();
    }

    protected override void UpdateBinding(object value)
    {
        if (image == null)
            image = GetComponent<RawImage>();
        if (!(value is Texture))
        {
            Debug.LogError("Only can bind to texture");
            return;
        }
        image.texture = (Texture)value;
    }
}
