/*
 * Pushes each bound value into the currentValue property of an EnumSprite<> subclass on the same
 * object, using reflection because the enum type is not known here.
 */
using FullInspector;
using System.Reflection;
using UnityEngine;

public class EnumSpriteBinding : FSMDataBindingBase
{
	private MonoBehaviour enumSprite;
	private PropertyInfo currentValueInfo;

	private void Start()
	{
		var monoes = GetComponents<MonoBehaviour>();
		foreach(var mono in monoes)
		{
			var type = mono.GetType();
			// Only the immediate base type is checked, so the component must directly derive from
			// a closed EnumSprite<T>; if several match, the last one found is kept.
			if(type.BaseType.IsGenericType && type.BaseType.GetGenericTypeDefinition() == typeof(EnumSprite<>))
			{
				enumSprite = mono;
				currentValueInfo = type.GetProperty("currentValue");
			}
		}
		if(enumSprite == null)
		{
			Debug.LogError("Could not find an EnumSprite component!");
		}

		UpdateBindingSource();
	}

    [InspectorButton]
    protected override void UpdateBinding(object value)
	{
		// Does nothing when Start found no matching component.
		if(currentValueInfo != null)
		{
			currentValueInfo.SetValue(enumSprite, value, null);
		}

    }
}
