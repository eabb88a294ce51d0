using System;
using UnityEngine;

/// <summary>
/// A step in a data binding path.
/// </summary>
[Serializable]
public class PageNodeDataBindingStep : BindingStep
{
	public override object GetSourceObject()
	{
		// Any input that is not an FSMPage yields null.
		if (input is FSMPage)
		{
			var page = (FSMPage)input;

			return page.node.data;
		}

		return null;
	}

	public override object GetSourceObjectOrType()
	{
		if (input is FSMPage)
		{
			var page = (FSMPage)input;

			// Null when the page has no FSMNodeBinding.
			var bind = page.GetComponent<FSMNodeBinding>();
			if (bind != null)
				return bind.source.data;
		}

		return null;
	}

	public override void OnInputChanged(object oldInput, object newInput)
	{
		// nothing to do
	}
}
