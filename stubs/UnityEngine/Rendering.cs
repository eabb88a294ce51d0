// Stand-in for UnityEngine (rendering assets): Animator, Sprite, Texture, Texture2D, Material and Font keep their values and draw nothing.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public struct AnimatorStateInfo
	{
		public float normalizedTime { get; internal set; }
	}

	// Nothing animates: a state that is played or triggered is reached at once.
	public sealed class Animator : Behaviour
	{
		string state;

		public void Play(string stateName)
		{
			state = stateName;
		}

		public void SetTrigger(string name)
		{
			state = name;
		}

		public bool IsInTransition(int layerIndex)
		{
			return false;
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { normalizedTime = 1f };
		}
	}

	public sealed class Sprite : Object
	{
	}

	public class Texture : Object
	{
	}

	public sealed class Texture2D : Texture
	{
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> properties = new Dictionary<string, object>();

		public Color color { get; set; } = Color.white;
		public Texture mainTexture { get; set; }
		public int renderQueue { get; set; } = 2000;

		// There is no shader to say otherwise: a material has every property.
		public bool HasProperty(string propertyName)
		{
			return true;
		}

		public void SetColor(string propertyName, Color color) { properties[propertyName] = color; }

		public void SetFloat(string propertyName, float value) { properties[propertyName] = value; }

		public void SetInt(string propertyName, int value) { properties[propertyName] = value; }

		public void SetVector(string propertyName, Vector4 vector) { properties[propertyName] = vector; }
	}

	public sealed class Font : Object
	{
		public static event Action<Font> textureRebuilt;

		public Material material { get; set; }
	}
}
