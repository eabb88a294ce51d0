/*
 * Shows the sprite mapped to an enum value: setting currentValue stores the value and, when the
 * sprites dictionary has an entry for it, puts that sprite on the sibling SpriteRenderer.
 */
using UnityEngine;
using FullInspector;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

/// <summary>
/// Chooses a sprite based on its enum value.
/// T should be an enum.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
public class EnumSprite<T> : PSMonoBehaviour where T:struct, IComparable, IConvertible, IFormattable
{
	/// <summary>
	/// Runs once per closed type, so a non-enum T fails when that type is first used, not at
	/// compile time.
	/// </summary>
	static EnumSprite()
	{
		if (!typeof(T).IsEnum)
		{
			throw new ArgumentException("T must be an enumerated type");
		}
	}
	
	SpriteRenderer renderer;
	T _currentValue;
	[SerializeField]
	public T currentValue
	{
		get
		{
			return _currentValue;
		}

		set
		{
			_currentValue = value;

			// A value with no entry is still stored but leaves the shown sprite unchanged.
			if(sprites != null && sprites.ContainsKey(value))
			{
				// Fetched here too in case the setter runs before Awake has cached the renderer.
				if (renderer == null)
					renderer = GetComponent<SpriteRenderer>();

				renderer.sprite = sprites[value];
			}
		}
	}
	public Dictionary<T, Sprite> sprites;
	
	protected override void Awake()
	{
		base.Awake();

		renderer = GetComponent<SpriteRenderer>();
	}
}
