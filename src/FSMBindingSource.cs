/*
 * A data binding component that ignores every value passed to UpdateBinding.
 */
using UnityEngine;
using UnityEngine.UI;

[AddComponentMenu("RenraTo/FSM/Binding source")]
public class FSMBindingSource : FSMDataBindingBase
{
	protected override void UpdateBinding(object value)
	{ }
}
