/*
 * Maps each value of enum T to a sprite and puts the matching sprite on a given Image. The static
 * constructor rejects a non-enum T on first use of each closed type.
 */
using FullInspector;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnumImage<T> : PSMonoBehaviour where T : struct, IComparable, IFormattable, IConvertible
{
    public Dictionary<T, Sprite> sprites;
    static EnumImage()
    {
        if (!typeof(T).IsEnum)
        {
            throw new ArgumentException("T must be an enumerated type");
        }
    }

    public void SetImageSprite(Image image, T value)
    {
        if (sprites != null && sprites.ContainsKey(value))
        {
            // A value missing from the map leaves the Image's current sprite unchanged.
            image.sprite = sprites[value];
        }
    }
}
