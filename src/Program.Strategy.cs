using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// The online home's create button, the strategy dialogs' team choice and the editor's rosters, which the Unity scene wired.
static partial class Program
{
	/// <summary>
	/// The online home's create button (there where the builder is bought) opens the strategy dialog.
	/// </summary>
	static void CreateButton(GameObject ui)
	{
		// Holders later moves the create event's widget into this object, so it must exist before
		// then.
		ui.transform.Find("MainLoggedIn_Page/btnCreateStrategy").gameObject.AddComponent<Button>().onClick.AddListener(() => UIMasterController.instance.StartUIHomeOnlineCreateNew());
	}

	/// <summary>
	/// The team dropdown (CT, T) sets the side of the strategy being made or edited and calls the page's OnTeamChanged.
	/// </summary>
	static void TeamDropdowns(GameObject ui)
	{
		var dialog = ui.transform.Find("DialogStrategy_Page").GetComponent<DialogStrategy_Page>();
		TeamDropdown(dialog.gameObject, "teamSelect", "currentStrategy").onValueChanged.AddListener(dialog.OnTeamChanged);
		// On this page the dropdown is the object named OnTeamChanged, which Holders later moves
		// into popupAllowed; it is bound before that move, because afterwards Find would make a
		// new object.
		TeamDropdown(ui.transform.Find("CreateNew_Page").gameObject, "OnTeamChanged", "newStrategy");
	}

	static Dropdown TeamDropdown(GameObject page, string name, string strategy)
	{
		var dropdown = Bound<FSMDropdownBinding>(page, name, new PageDataContext(), strategy, "side").GetComponent<Dropdown>();
		// Index 0 is CT and index 1 is T.
		dropdown.options = new List<Dropdown.OptionData> { new Dropdown.OptionData("CT"), new Dropdown.OptionData("T") };
		return dropdown;
	}

	/// <summary>
	/// The builder's and viewer's CT and T rosters are their ctPaths and tPaths lists: an entry shows its player's name and selects its path,
	/// the builder's trailer (shown below five players) adds one.
	/// </summary>
	static void Rosters(GameObject ui)
	{
		var edit = ui.transform.Find("Edit_Page").GetComponent<Edit_Page>();
		var builder = ui.transform.Find("EditorBuilder_Page").GetComponent<EditorBuilder_Page>();
		var viewer = ui.transform.Find("EditorViewer_Page").GetComponent<EditorViewer_Page>();
		builder.rosterCTListboxBind = Roster(builder, "rosterCTListboxBind", "ctPaths", edit, "OnFSM_Button_AddPathCT");
		builder.rosterTListboxBind = Roster(builder, "rosterTListboxBind", "tPaths", edit, "OnFSM_Button_AddPathT");
		// The viewer passes no add method, so its trailers get no button.
		viewer.rosterCTListboxBind = Roster(viewer, "rosterCTListboxBind", "ctPaths", edit, null);
		viewer.rosterTListboxBind = Roster(viewer, "rosterTListboxBind", "tPaths", edit, null);
		// the builder's valid mark shows while the current strategy is valid
		Bound<SetActiveBinding>(builder.gameObject, "text_valid", new ReferenceContext { targetContext = edit }, "currentStrategy", "isValid");
	}

	static FSMListBoxBinding Roster(FSMPage page, string field, string list, Edit_Page edit, string add)
	{
		// The child FillFields made for the field is destroyed at once, and the field takes the
		// binding of the list's own ListBox instead.
		Object.DestroyImmediate(page.transform.Find(field).gameObject);
		var roster = page.transform.Find(list).GetComponent<ListBox>();
		foreach (var member in new[] { "dataSource", "pathName" })
			roster.template.Find("name").GetComponent<FSMTextBinding>().bindingSteps.Add(new MemberReflectionBindingStep { memberName = member });
		Bound<FSMButtonBinding>(roster.template.gameObject, "OnFSM_Button_SelectPath", new ReferenceContext { targetContext = edit }).methodName = "OnFSM_Button_SelectPath";
		// During play an entry shows its player dead, with the bomb or the hostage, and his grenades.
		foreach (var flag in new[] { "isDead", "hasBomb", "hasHostage" })
			Bound<SetActiveBinding>(roster.template.gameObject, flag, new ListBoxItemDataContext(), "dataSource", flag);
		for (int slot = 1; slot <= WeaponLayout.grenadeSlots; slot++)
			Bound<WeaponSpriteBinding>(roster.template.gameObject, "grenade" + slot, new ListBoxItemDataContext(), "dataSource", "grenade" + slot);
		// Only the builder's trailer gets the add button.
		if (add != null)
			Bound<FSMButtonBinding>(roster.trailer.gameObject, add, new ReferenceContext { targetContext = edit }).methodName = add;
		return roster.GetComponent<FSMListBoxBinding>();
	}
}
