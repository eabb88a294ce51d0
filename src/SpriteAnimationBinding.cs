/*
 * Selects a frame of the sibling SpriteAnimation from the bound value. The value must be a boxed
 * int, since it is cast directly.
 */
using UnityEngine;

[RequireComponent(typeof(SpriteAnimation))]
public class SpriteAnimationBinding : FSMDataBindingBase {

    SpriteAnimation spriteAnimation;

    void Start()
    {
        spriteAnimation = GetComponent<SpriteAnimation>();

        UpdateBindingSource();
    }

    protected override void UpdateBinding(object value)
    {
        spriteAnimation.SelectFrame((int)value);
    }
}
