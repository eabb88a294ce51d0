using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

// Builder widgets that the Unity scene held: the player dialog's settings and layout, grenade slots, the role presets
// of each side with the popup that names a new one, and the input of the selected area's label.
static partial class Program
{
	/// <summary>
	/// On DialogPlayer_Page: a Dropdown per weapon of the layout over StaticData's list of that kind, filtered by the
	/// page (ShouldInclude), and for the colour and role icon; Toggles for armour and helmet, the kit inside
	/// hasKitOption and the bomb inside hasBombOption; four grenade slots ("None" or a grenade of the player's side).
	/// A change of the layout, and the dialog's opening, refresh the price (OnLayoutChanged). ctRolePresets and
	/// tRolePresets list KeyBindings' presets of their side, each with its name, SelectRole and DeleteRole.
	/// </summary>
	static void EditorWidgets(GameObject ui, List<GameObject> roots)
	{
		var page = ui.transform.Find("DialogPlayer_Page").GetComponent<DialogPlayer_Page>();
		// First throws when no root holds the component, so StaticData and KeyBindings must be
		// among the managers.
		var staticData = roots.Select(r => r.GetComponent<StaticData>()).First(c => c != null);
		var keyBindings = roots.Select(r => r.GetComponent<KeyBindings>()).First(c => c != null);

		// The trailing names are the member path from the page, here
		// currentPlayer.layout.mainWeapon.
		ItemDropdown(page, "mainWeapon", staticData, "weaponsMain", "currentPlayer", "layout", "mainWeapon");
		ItemDropdown(page, "pistol", staticData, "weaponsPistol", "currentPlayer", "layout", "pistol");
		ItemDropdown(page, "knife", staticData, "weaponsKnife", "currentPlayer", "layout", "knife");
		ItemDropdown(page, "playerColor", staticData, "playerColors", "currentPlayer", "playerColor");
		var roleIcon = Bound<FSMDropdownBinding>(page.gameObject, "roleIcon", new PageDataContext(), "currentPlayer", "roleIcon").GetComponent<Dropdown>();
		// The options follow Enum.GetNames, which orders the names by value.
		roleIcon.options = Enum.GetNames(typeof(PlayerRoleIcon)).Select(n => new Dropdown.OptionData(n)).ToList();

		var toggles = new[]
		{
			Bound<FSMToggleBinding>(page.gameObject, "armor", new PageDataContext(), "currentPlayer", "layout", "armor"),
			Bound<FSMToggleBinding>(page.gameObject, "helmet", new PageDataContext(), "currentPlayer", "layout", "helmet"),
			Bound<FSMToggleBinding>(page.hasKitOption, "kit", new PageDataContext(), "currentPlayer", "layout", "kit"),
			Bound<FSMToggleBinding>(page.hasBombOption, "hasBomb", new PageDataContext(), "currentPlayer", "hasBombBinding"),
		};
		// Every toggle change refreshes the price.
		foreach (var toggle in toggles)
			toggle.GetComponent<Toggle>().onValueChanged.AddListener(v => page.OnLayoutChanged());

		// The slots are named grenade1 to grenadeN, counting from 1.
		var slots = Enumerable.Range(1, WeaponLayout.grenadeSlots).Select(i => (Dropdown)Widget(page.gameObject, "grenade" + i, typeof(Dropdown))).ToArray();
		// Setting a Dropdown's value raises onValueChanged, so this flag stops the slot listener
		// from rewriting the layout while the slots are refilled one by one.
		bool refreshing = false;
		// The list is read afresh each time because the filter depends on the page and its current
		// player.
		Func<List<Weapon>> grenades = () => staticData.weaponsGrenade.Where(g => page.ShouldInclude(g, staticData.weaponsGrenade)).ToList();
		foreach (var slot in slots)
			slot.onValueChanged.AddListener(v =>
			{
				if (refreshing || page.currentPlayer == null)
					return;
				var choices = grenades();
				// Value 0 means "None" and value k picks choices[k - 1]; empty slots are dropped,
				// so slots set to 2, 0 and 1 give choices[1] then choices[0].
				page.currentPlayer.layout.grenades = slots.Where(s => s.value > 0).Select(s => choices[s.value - 1]).ToList();
				page.OnLayoutChanged();
			});
		page.PropertyChanged += (sender, e) =>
		{
			if (e.PropertyName != "currentPlayer" || page.currentPlayer == null)
				return;
			var choices = grenades();
			var playerGrenades = page.currentPlayer.layout.grenades;
			refreshing = true;
			for (int i = 0; i < slots.Length; i++)
			{
				slots[i].options = new[] { "None" }.Concat(choices.Select(g => g.displayName)).Select(n => new Dropdown.OptionData(n)).ToList();
				// A grenade missing from choices gives IndexOf -1, so its slot shows "None"; slots
				// past the player's grenade count also show "None".
				slots[i].value = i < playerGrenades.Count ? choices.IndexOf(playerGrenades[i]) + 1 : 0;
			}
			refreshing = false;
			// The price is refreshed once, after all slots are set.
			page.OnLayoutChanged();
		};

		RoleList(page.ctRolePresets, keyBindings, "ctCustomRoles");
		RoleList(page.tRolePresets, keyBindings, "tCustomRoles");
		NewPresetPopup(ui, page, keyBindings);

		// the builder's area text is typed into; its end of edit sets the selected area's label
		var editPage = ui.transform.Find("Edit_Page").GetComponent<Edit_Page>();
		((InputField)Widget(editPage.gameObject, "areaText", typeof(InputField))).onEndEdit.AddListener(v => editPage.areaText = v);
	}

	/// <summary>
	/// The dialogs' tab fields are their tab toggles, one widget each as in the scene.
	/// </summary>
	static void Tabs(GameObject ui)
	{
		var player = ui.transform.Find("DialogPlayer_Page").GetComponent<DialogPlayer_Page>();
		player.tabGeneralToggle = Tab(player, "tabGeneralToggle", "OnFSM_Toggle_TabGeneral");
		player.tabRoleToggle = Tab(player, "tabRoleToggle", "OnFSM_Toggle_TabPresets");
		var config = ui.transform.Find("DialogConfig_Page").GetComponent<DialogConfig_Page>();
		config.tabHotkeys = Tab(config, "tabHotkeys", "OnFSM_Toggle_TabHotkeys");
		config.tabColors = Tab(config, "tabColors", "OnFSM_Toggle_TabColors");
		config.tabControl = Tab(config, "tabControl", "OnFSM_Toggle_TabControl");
	}

	/// <summary>
	/// This removes the child FillFields made for the field and answers the toggle of the tab's FSM
	/// event in its place.
	/// </summary>
	static Toggle Tab(FSMPage page, string field, string toggle)
	{
		// DestroyImmediate, not Destroy, so the object is gone before the next Find on the same
		// page.
		UnityEngine.Object.DestroyImmediate(page.transform.Find(field).gameObject);
		return page.transform.Find(toggle).GetComponent<Toggle>();
	}

	// A Dropdown bound to the page's member path over one of StaticData's lists (an FSMBindingSource), filtered by the page.
	static void ItemDropdown(DialogPlayer_Page page, string name, StaticData staticData, string list, params string[] path)
	{
		var dropdown = Bound<FSMDropdownBinding>(page.gameObject, name, new PageDataContext(), path);
		dropdown.filterContainer = page;
		Bound<FSMBindingSource>(page.gameObject, name, new ReferenceContext { targetContext = staticData }, list);
		dropdown.GetComponent<Dropdown>().onValueChanged.AddListener(v => page.OnLayoutChanged());
		// a player without a weapon of that kind gives the binding no value: the list is filtered anew for each player
		page.PropertyChanged += (sender, e) =>
		{
			if (e.PropertyName == "currentPlayer")
				dropdown.gameObject.SendMessage("RefreshObjectList");
		};
	}

	// A ListBox on the presets object, bound to a list of KeyBindings; an item shows the name and has the two buttons.
	static void RoleList(GameObject presets, KeyBindings keyBindings, string list)
	{
		var listBox = Bound<FSMListBoxBinding>(presets, "roles", new ReferenceContext { targetContext = keyBindings }, list).GetComponent<ListBox>();
		listBox.scrollable = Child(listBox.gameObject, "items").transform;
		listBox.template = Child(listBox.scrollable.gameObject, "item").transform;
		listBox.template.gameObject.AddComponent<ListBoxItem>();
		Bound<FSMTextBinding>(listBox.template.gameObject, "name", new ListBoxItemDataContext(), "dataSource", "name");
		EventWidget(listBox.template.gameObject, "OnFSM_Button_SelectRole", true);
		EventWidget(listBox.template.gameObject, "OnFSM_Button_DeleteRole", true);
		listBox.template.gameObject.SetActive(false);
	}

	// The popup asks for the new preset's name; Save keeps the player's settings under it for the player's side.
	static void NewPresetPopup(GameObject ui, DialogPlayer_Page page, KeyBindings keyBindings)
	{
		Transform popup = ui.transform.Find("Katana/popups/Popup/AskSavenewpreset");
		var name = (InputField)Widget(popup.gameObject, "name", typeof(InputField));
		PanelButton(popup, "Save", () =>
		{
			if (string.IsNullOrEmpty(name.text) || page.currentPlayer == null)
				return;
			// Any side other than CounterTerrorist saves to the T list.
			bool ct = page.currentPlayer.side == PlayerSide.CounterTerrorist;
			(ct ? keyBindings.ctCustomRoles : keyBindings.tCustomRoles).Add(new KeyBindings.CustomRole { name = name.text, layout = page.currentPlayer.Clone() });
			// The name raised must be the list's field name, the one RoleList bound.
			keyBindings.NotifyPropertyChanged(ct ? "ctCustomRoles" : "tCustomRoles");
			keyBindings.Serialize();
			// The name is cleared only after a save; Cancel leaves the typed text as it is.
			name.text = "";
			UIPopupController.instance.ResetUI();
		});
		PanelButton(popup, "Cancel", () => UIPopupController.instance.ResetUI());
	}
}
