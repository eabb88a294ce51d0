/*
 * FSM binding that shows the bound Weapon's icon on the required Image. The Image is fetched on
 * the first update, and a value that is not a Weapon logs an error and leaves the sprite
 * unchanged.
 */
using UnityEngine;
using FullInspector;
using FullInspector.Internal;
using UnityEngine.UI;

[AddComponentMenu("PSCore/FSM/Image weapon data binding")]
[RequireComponent(typeof(Image))]
public class WeaponSpriteBinding : FSMDataBindingBase
{
    Image image;

    void Start()
    {
        UpdateBindingSource();
    }

    protected override void UpdateBinding(object value)
    {
        if (image == null)
            image = GetComponent<Image>();
        if (!(value is Weapon))
        {
            Debug.LogError("Can only bind to Color");
            return;
        }
        image.sprite = ((Weapon)value).icon;
    }
}
