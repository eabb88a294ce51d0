/*
 * Calls a named method on the binding's current source when the attached Button is clicked,
 * passing the parent list box item's data source when that method takes one parameter.
 */
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
[AddComponentMenu("RenraTo/FSM/Button event binding")]
public class FSMButtonBinding : FSMDataBindingBase
{
	[HideInInspector]
	public string methodName;

	private MethodInfo methodInfo;

	private bool useListBoxItemParameter;

	private void Start()
	{
		GetComponent<Button>().onClick.AddListener(Invoke);

		// Runs before InitMethodInfo, which needs currentSource and returns early while it is
		// null.
		UpdateBindingSource();

		InitMethodInfo();

		// Decided once: a one-parameter method gets parentListBoxItem.dataSource when a parent
		// item exists, otherwise the method is invoked with no arguments.
		useListBoxItemParameter = methodInfo != null && methodInfo.GetParameters().Length == 1;
	}

	private void InitMethodInfo()
	{
		if (currentSource == null)
			return;

		// Resolved only once, so a later change of source keeps the first MethodInfo.
		if (methodInfo == null)
			methodInfo = currentSource.GetType().GetMethod(methodName, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.FlattenHierarchy | BindingFlags.Public);
	}

	private void Invoke()
	{
		if (methodInfo != null)
		{
			if (parentListBoxItem != null && useListBoxItemParameter)
				methodInfo.Invoke(currentSource, new[] { parentListBoxItem.dataSource });
			else
				methodInfo.Invoke(currentSource, null);
		}
	}

	protected override void UpdateBinding(object value)
	{ }
}
