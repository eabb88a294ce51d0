// Stand-in for FullInspector (an inspector asset): its attributes and base classes; editor-only calls do nothing.
using System;
using UnityEngine;

namespace FullInspector
{
	public abstract class BaseSerializer
	{
	}

	public sealed class FullSerializerSerializer : BaseSerializer
	{
	}

	public abstract class CommonBaseBehavior : MonoBehaviour
	{
	}

	public abstract class BaseBehavior : CommonBaseBehavior
	{
		protected virtual void Awake()
		{
		}
	}

	public abstract class BaseBehavior<TSerializer> : BaseBehavior where TSerializer : BaseSerializer
	{
	}

	public abstract class BaseScriptableObject : ScriptableObject
	{
	}

	public abstract class BaseScriptableObject<TSerializer> : BaseScriptableObject where TSerializer : BaseSerializer
	{
	}

	[AttributeUsage(AttributeTargets.Method)]
	public sealed class InspectorButtonAttribute : Attribute
	{
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class InspectorHeaderAttribute : Attribute
	{
		/// <summary>
		/// The header and tooltip texts are dropped here; FullInspector's attributes keep them
		/// (Header, Tooltip) for the inspector to draw.
		/// </summary>
		public InspectorHeaderAttribute(string header) { }
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class InspectorTooltipAttribute : Attribute
	{
		public InspectorTooltipAttribute(string tooltip) { }
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
	public sealed class ShowInInspectorAttribute : Attribute
	{
	}
}

namespace FullInspector.Internal
{
	public static class fiLateBindings
	{
		public static class AssetDatabase
		{
			// There is no asset database outside the editor.
			public static UnityEngine.Object LoadAssetAtPath(string path, Type type)
			{
				return null;
			}
		}

		public static class EditorUtility
		{
			public static void SetDirty(UnityEngine.Object obj)
			{
			}
		}
	}
}
