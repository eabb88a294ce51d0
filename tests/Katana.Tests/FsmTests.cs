/*
 * Builds a small FSM by hand and checks how states are traversed, how fallback works, how
 * node-bound objects switch and how bindings tie a page to UI controls. The constructor creates
 * named node and container ScriptableObjects, hangs node-bound children under an inactive UI
 * object, and hands the Hierarchy over as generatedHierarchy. Each test adds its own bindings and
 * then calls Start, which activates UI and runs one frame so every component starts with
 * everything attached. States and ActiveChildren read the results, and Click presses buttons
 * without any input.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

// A small FSM built as a scene holds one: UI (FSM) with the pages Home, Edit and Alert on nodes of
// App { pages: Home | Edit { modes: Build | Preview }, popups: None | Alert }.
public class FsmTests
{
	public class Hierarchy : ScriptableObject
	{
		public FSMNode home, edit, build, preview, none, alert;
	}

	public class Item : INotifyPropertyChanged
	{
		/// <summary>
		/// Add and remove ignore handlers, so items never report changes. The list box only
		/// refreshes when the page notifies "items".
		/// </summary>
		public event PropertyChangedEventHandler PropertyChanged { add { } remove { } }
	}

	public enum Side { CT, T, Spectator }

	public class HomePage : FSMPage<Hierarchy>
	{
		[Bindable] public string title { get; set; } = "first";
		[Bindable] public List<Item> items = new List<Item>();
		[Bindable] public Side side { get; set; }
		public Item picked;
		/// <summary>
		/// Nullable, so "never called" (null) differs from a call with false.
		/// </summary>
		public bool? sound;

		[FSMButtonEvent] void OnFSM_Button_Edit() { fsmHierarchy.edit.TraverseHereNonPersistent(fsm); }
		[FSMButtonEvent] void OnPick(Item item) { picked = item; }
		[FSMToggleEvent] void OnFSM_Toggle_Sound(bool on) { sound = on; }
	}

	readonly Hierarchy h = ScriptableObject.CreateInstance<Hierarchy>();
	readonly GameObject ui;
	readonly FSM fsm;
	readonly HomePage page;

	public FsmTests()
	{
		Scene.Reset();
		h.home = Node("Home");
		// Edit holds the region Build | Preview. The fields are assigned inside the call so the
		// Hierarchy reaches the same nodes.
		h.edit = Node("Edit", Container<FSMContainer>("modes", h.build = Node("Build"), h.preview = Node("Preview")));
		// Pages and popups are parallel regions of App. The tests show the first node of each
		// container is entered by default.
		var app = Node("App", Container<FSMContainer>("pages", h.home, h.edit), Container<FSMContainer>("popups", h.none = Node("None"), h.alert = Node("Alert")));
		ui = new GameObject("UI");
		ui.SetActive(false);
		fsm = ui.AddComponent<FSM>();
		fsm.rootContainer = Container<FSMRootContainer>("root", app);
		// This is what lets HomePage's fsmHierarchy fields reach the nodes built here.
		fsm.generatedHierarchy = h;
		page = Child(ui, "Home", h.home).AddComponent<HomePage>();
		Child(ui, "Edit", h.edit);
		Child(ui, "Alert", h.alert);
	}

	static T Named<T>(string name) where T : ScriptableObject
	{
		var o = ScriptableObject.CreateInstance<T>();
		o.name = name;
		return o;
	}

	static FSMNode Node(string name, params FSMContainer[] regions)
	{
		var node = Named<FSMNode>(name);
		node.containers.AddRange(regions);
		return node;
	}

	static T Container<T>(string name, params FSMNode[] nodes) where T : FSMContainer
	{
		var container = Named<T>(name);
		container.nodes.AddRange(nodes);
		return container;
	}

	static GameObject Child(GameObject parent, string name, FSMNode node = null)
	{
		var go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		if (node != null)
			go.AddComponent<FSMUINodeBinding>().source = node;
		return go;
	}

	static T Bind<T>(GameObject parent, string name, string member = null) where T : FSMDataBindingBase
	{
		var binding = Child(parent, name).AddComponent<T>();
		// Each binding gets a page data context and at most one reflection step, which looks up
		// the member by name.
		binding.dataContext = new PageDataContext();
		if (member != null)
			binding.bindingSteps.Add(new MemberReflectionBindingStep { memberName = member });
		return binding;
	}

	ListBox MakeListBox(int showTrailerBelow)
	{
		var binding = Bind<FSMListBoxBinding>(page.gameObject, "items", "items");
		// The trailer is shown while the item count is below this value.
		binding.showTrailerIfItemCountLessThan = showTrailerBelow;
		var listBox = binding.GetComponent<ListBox>();
		listBox.scrollable = Child(binding.gameObject, "content").transform;
		listBox.template = Child(listBox.scrollable.gameObject, "template").transform;
		// The template and trailer stay inactive. The list shows clones of them, which
		// ActiveChildren lists by their "(Clone)" names.
		listBox.template.gameObject.AddComponent<ListBoxItem>();
		// Each item's "pick" button calls the page's OnPick with that item's data.
		Bind<FSMButtonBinding>(listBox.template.gameObject, "pick").methodName = "OnPick";
		listBox.template.gameObject.SetActive(false);
		listBox.trailer = Child(listBox.scrollable.gameObject, "trailer").transform;
		listBox.trailer.gameObject.SetActive(false);
		return listBox;
	}

	void Start()
	{
		ui.SetActive(true);
		PlayerLoop.Frame();
	}

	bool[] States(params FSMNode[] nodes)
	{
		return nodes.Select(n => fsm.GetState(n).isActive).ToArray();
	}

	static void Click(UnityEngine.Component button)
	{
		// Calls the Button's click handler directly with fresh pointer data, so no input system is
		// involved.
		button.GetComponent<Button>().OnPointerClick(new PointerEventData(EventSystem.current));
	}

	static string[] ActiveChildren(ListBox listBox)
	{
		return listBox.scrollable.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToArray();
	}

	[Fact]
	public void TraverseSwitchesExclusiveSiblingsAndLeavesParallelRegions()
	{
		Start();
		// At start the default nodes Home and None are active.
		Assert.Equal(new[] { true, false, true, false }, States(h.home, h.edit, h.none, h.alert));
		h.alert.TraverseHereNonPersistent(fsm);
		// Alert replaces None in the popups region, and the pages region keeps Home.
		Assert.Equal(new[] { true, false, false, true }, States(h.home, h.edit, h.none, h.alert));
		h.edit.TraverseHereNonPersistent(fsm);
		Assert.Equal(new[] { false, true, false, true }, States(h.home, h.edit, h.none, h.alert));
	}

	[Fact]
	public void EnteringANodeEntersItsDefaultChildrenAndATargetItsParents()
	{
		Start();
		h.edit.TraverseHereNonPersistent(fsm);
		// Entering Edit also enters its default child, Build.
		Assert.Equal(new[] { false, true, true, false }, States(h.home, h.edit, h.build, h.preview));
		h.home.TraverseHereNonPersistent(fsm);
		// Targeting Preview from Home also enters its parent, Edit.
		h.preview.TraverseHereNonPersistent(fsm);
		Assert.Equal(new[] { false, true, false, true }, States(h.home, h.edit, h.build, h.preview));
	}

	[Fact]
	public void FallbackReturnsToTheLastPersistentState()
	{
		Start();
		h.edit.TraverseHerePersistent(fsm);
		h.home.TraverseHereNonPersistent(fsm);
		// The non-persistent Home is skipped, and Fallback goes back to the persistent Edit.
		fsm.Fallback();
		Assert.Equal(new[] { false, true }, States(h.home, h.edit));
	}

	[Fact]
	public void UINodeBindingObjectIsActiveExactlyWhileItsStateIsAndAnEventBindingCallsItsEvents()
	{
		var events = Child(ui, "EditEvents").AddComponent<FSMEventNodeBinding>();
		events.source = h.edit;
		var log = new List<string>();
		events.onEnterEvent.AddListener(() => log.Add("enter"));
		events.onExitEvent.AddListener(() => log.Add("exit"));
		Start();
		foreach (var node in new[] { h.edit, h.alert, h.home })
		{
			node.TraverseHereNonPersistent(fsm);
			PlayerLoop.Frame();
			foreach (var binding in ui.GetComponentsInChildren<FSMUINodeBinding>(true))
				Assert.Equal(binding.sourceState.isActive, binding.gameObject.activeSelf);
		}
		Assert.Equal(new[] { true, false, true }, new[] { "Home", "Edit", "Alert" }.Select(n => ui.transform.Find(n).gameObject.activeSelf));
		// Edit is entered once and left once, when Home replaces it. Alert is in a parallel
		// region, so traversing to it leaves Edit alone.
		Assert.Equal(new[] { "enter", "exit" }, log);
		events.OnRefresh();
	}

	[Fact]
	public void ButtonEventRunsThePageMethodAndAListBoxItemHandsItsData()
	{
		var edit = Bind<FSMButtonBinding>(page.gameObject, "OnFSM_Button_Edit");
		edit.methodName = "OnFSM_Button_Edit";
		var listBox = MakeListBox(0);
		page.items.AddRange(new[] { new Item(), new Item() });
		Start();
		PlayerLoop.Frame();
		// The second clone's pick button hands over the second item.
		Click(listBox.scrollable.GetComponentsInChildren<ListBoxItem>()[1].transform.Find("pick"));
		Assert.Same(page.items[1], page.picked);
		Assert.Same(h.home, page.node);
		Click(edit);
		Assert.Equal(new[] { false, true }, States(h.home, h.edit));
	}

	[Fact]
	public void TextFollowsABindablePropertyThroughNotifyPropertyChanged()
	{
		var text = Bind<FSMTextBinding>(page.gameObject, "title", "title").GetComponent<Text>();
		Start();
		Assert.Equal("first", text.text);
		page.title = "second";
		// The text changes as soon as the page notifies, without a frame.
		page.NotifyPropertyChanged("title");
		Assert.Equal("second", text.text);
	}

	[Fact]
	public void ListBoxMakesAChildPerItemAndItsTrailerBelowTheSetCount()
	{
		var listBox = MakeListBox(3);
		page.items.AddRange(new[] { new Item(), new Item() });
		Start();
		// Two items are below the count of 3, so the trailer shows after them. With a third item,
		// notified and framed, it goes away.
		Assert.Equal(new[] { "template(Clone)", "template(Clone)", "trailer(Clone)" }, ActiveChildren(listBox));
		page.items.Add(new Item());
		page.NotifyPropertyChanged("items");
		PlayerLoop.Frame();
		Assert.Equal(Enumerable.Repeat("template(Clone)", 3), ActiveChildren(listBox));
	}

	[Fact]
	public void DropdownBoundToAnEnumWritesTheChoiceBack()
	{
		var dropdown = Bind<FSMDropdownBinding>(page.gameObject, "side", "side").GetComponent<Dropdown>();
		dropdown.options = new List<Dropdown.OptionData> { new Dropdown.OptionData("CT"), new Dropdown.OptionData("T"), new Dropdown.OptionData("Spectator") };
		page.side = Side.T;
		Start();
		// The enum value T is index 1. Setting the dropdown to 2 writes Spectator back to the
		// page.
		Assert.Equal(1, dropdown.value);
		dropdown.value = 2;
		Assert.Equal(Side.Spectator, page.side);
	}

	[Fact]
	public void ToggleInEventModeCallsItsMethodAndEventBindingsWithoutOneDoNothing()
	{
		var binding = Bind<FSMToggleBinding>(page.gameObject, "OnFSM_Toggle_Sound");
		binding.mode = FSMToggleBinding.Mode.Event;
		binding.methodName = "OnFSM_Toggle_Sound";
		var unnamed = Bind<FSMToggleBinding>(page.gameObject, "unnamed");
		unnamed.mode = FSMToggleBinding.Mode.Event;
		// This button names a method the page does not have.
		Bind<FSMButtonBinding>(page.gameObject, "missing").methodName = "OnFSM_Button_Missing";
		var log = new System.IO.StringWriter();
		var before = Debug.log;
		// Debug output is captured to check that nothing logs an exception. The earlier writer is
		// put back in finally.
		Debug.log = log;
		try
		{
			Start();
			unnamed.GetComponent<Toggle>().isOn = true;
		}
		finally
		{
			Debug.log = before;
		}
		// Neither the toggle without a method nor the button with a missing method logs an
		// exception.
		Assert.DoesNotContain("Exception", log.ToString());
		binding.GetComponent<Toggle>().isOn = true;
		Assert.Equal(true, page.sound);
	}
}
