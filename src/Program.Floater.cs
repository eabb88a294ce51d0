using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

// The waypoint floater's panels and the older edit-action popup's list of actions, which the Unity scene held.
static partial class Program
{
	/// <summary>
	/// The panels sit on the FSM's node objects, so each is there while its state is active: the add-action panels
	/// have a button per action type that opens its panel; an action's panel has a widget per parameter of its
	/// SetAction* method, named by the parameter, and an OK that calls it; the behaviour panel has a button per
	/// behaviour; the floater has a close button; the modify panel has a button per action of the selected waypoint that opens it for editing.
	/// </summary>
	static void FloaterPanels(GameObject ui, StrategyManager strategyManager)
	{
		var floater = ui.transform.Find("UIFloaterActionController").GetComponent<UIFloaterActionController>();
		Transform waypoint = ui.transform.Find("Katana/floaters/Waypoint");
		foreach (UIFloaterActionController.ActionEditType type in Enum.GetValues(typeof(UIFloaterActionController.ActionEditType)))
		{
			string name = type.ToString();
			// Only public methods are found; a type with no SetAction method of its own name gets
			// no button and no panel.
			MethodInfo set = typeof(UIFloaterActionController).GetMethod("SetAction" + name);
			if (set == null)
				continue;
			// The prefix picks the add panel: types starting with "Grenade" go to
			// AddActionGrenade, those starting with "Bomb" to AddActionBomb, and the rest to
			// AddAction.
			string addPanel = name.StartsWith("Grenade") ? "AddActionGrenade" : name.StartsWith("Bomb") ? "AddActionBomb" : "AddAction";
			// type is a fresh variable on each foreach pass, so each button opens its own type.
			PanelButton(waypoint.Find(addPanel), name, () => floater.OpenAction(null, UIFloaterActionController.ActionEditMode.Add, type));

			// Every "Grenade" in the name becomes "Gren" in the panel's path.
			GameObject panel = waypoint.Find("Action/type/" + name.Replace("Grenade", "Gren")).gameObject;
			// Widgets are made in parameter order, so the values passed to Invoke line up with the
			// parameters; a Slider answers a float, so any non-bool parameter must be a float for
			// Invoke to accept it.
			var parameters = set.GetParameters().Select(p => ParameterWidget(panel, p)).ToArray();
			PanelButton(panel.transform, "OK", () => set.Invoke(floater, parameters.Select(p => p()).ToArray()));
		}

		PanelButton(waypoint, "Close", () => UIFloaterController.instance.ResetUI());

		foreach (PlayerBehaviour behaviour in Enum.GetValues(typeof(PlayerBehaviour)))
			PanelButton(waypoint.Find("Behavior"), behaviour.ToString(), () =>
			{
				Waypoint selected = StrategyManager.instance.selectedWaypoint;
				if (selected == null)
					return;
				selected.SetBehaviour(behaviour);
				selected.parent.isPathDirty = true;
				StrategyManager.instance.InvalidateStrategy();
			});

		// There are eight fixed buttons, "Action 1" to "Action 8"; actions after the eighth get
		// none.
		for (int i = 0; i < 8; i++)
		{
			// This copy is for the closure; the for variable is shared by all iterations and would
			// read 8 in every click.
			int index = i;
			PanelButton(waypoint.Find("ModifyAction"), "Action " + (i + 1), () =>
			{
				Waypoint selected = StrategyManager.instance.selectedWaypoint;
				// An index past the waypoint's actions gives null, and the click then does
				// nothing.
				WaypointAction action = selected == null ? null : selected.AllActions().ElementAtOrDefault(index);
				if (action != null)
					floater.OpenAction(action, UIFloaterActionController.ActionEditMode.EditFromMenu, UIFloaterActionController.ActionEditType.Dontcare);
			});
		}

		// the edit-action popup lists the selected waypoint's actions; a toggle selects one
		var popup = ui.transform.Find("EditActionPopup_Page").GetComponent<EditActionPopup_Page>();
		var listBox = Bound<FSMListBoxBinding>(popup.actionContainer.gameObject, "actions", new PageDataContext(), "currentWaypoint", "actions").GetComponent<ListBox>();
		listBox.scrollable = Child(listBox.gameObject, "items").transform;
		listBox.template = Child(listBox.scrollable.gameObject, "item").transform;
		listBox.template.gameObject.AddComponent<ListBoxItem>();
		Bound<FSMTextBinding>(listBox.template.gameObject, "name", new ListBoxItemDataContext(), "dataSource", "displayName");
		EventWidget(listBox.template.gameObject, "OnFSM_Button_OnSelectAction", false);
		listBox.template.gameObject.SetActive(false);
		listBox.trailer = Child(listBox.scrollable.gameObject, "trailer").transform;
		listBox.trailer.gameObject.SetActive(false);
		// the list stays open with the floater, so it follows the actions added or removed and another player's waypoint
		strategyManager.pathsChanged += () => popup.NotifyPropertyChanged("currentWaypoint");
		strategyManager.selectedPathChanged += () => popup.NotifyPropertyChanged("currentWaypoint");
	}

	static void PanelButton(Transform panel, string name, UnityEngine.Events.UnityAction click)
	{
		((Button)Widget(panel.gameObject, name, typeof(Button))).onClick.AddListener(click);
	}

	// A Toggle for a bool, a Slider for a number; answers its value.
	static Func<object> ParameterWidget(GameObject panel, ParameterInfo parameter)
	{
		if (parameter.ParameterType == typeof(bool))
		{
			var toggle = (Toggle)Widget(panel, parameter.Name, typeof(Toggle));
			return () => toggle.isOn;
		}
		var slider = (Slider)Widget(panel, parameter.Name, typeof(Slider));
		return () => slider.value;
	}
}
