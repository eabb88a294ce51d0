/*
 * Shows one of two sprites on the sibling Image, depending on a bound bool value. Start asks the
 * binding base to refresh from its source.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("PSCore/FSM/Bool image data binding")]
[RequireComponent(typeof(Image))]
public class BoolImageBinding : FSMDataBindingBase {

    private Image image;

    public Sprite ifTrue;
    public Sprite ifFalse;

    // Use this for initialization
    void Start () {
        UpdateBindingSource();
    }

    protected override void UpdateBinding(object value)
    {
        // The Image is looked up on first use and cached, because nothing else assigns this field.
        if (image == null) 
        {
            image = GetComponent<Image>();
        }

        if (!(value is bool))
        {
            Debug.LogError("Only can bind to bool");
            return;
        }

        image.sprite = ((bool)value) ? ifTrue : ifFalse;
    }
}
