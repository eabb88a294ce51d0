/*
 * Builds the program's scene in code and then hands control to a console player that reads
 * standard input. Each manager gets its own inactive root object. FillFields then wires their
 * empty public fields by reflection, either to the first root holding a component of the field's
 * type or to a child named after the field. The UI tree mirrors the KatanaBuilderFSM hierarchy,
 * with one page object per pageNodes entry. Each page's widgets come from its [Bindable] members,
 * its FSM button and toggle event methods, and its public callbacks. Order matters: roots must
 * exist before they are searched, widgets must exist before they are moved into holders, and
 * everything is activated only at the end.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;

/// <summary>
/// The start: builds in code the scene that the Unity project held, then plays it from the standard input.
/// </summary>
public static partial class Program
{
	public static void Main(string[] args)
	{
		// The scene, including its first frame, is finished before any input line is read.
		BuildScene();
		ConsolePlayer.Run(Console.In, Console.Out);
	}

	/// <summary>
	/// Everything is made inactive and woken at the end, as a scene is when it loads; then the first frame runs.
	/// </summary>
	public static void BuildScene()
	{
		RegisterMaps();
		var roots = new List<GameObject>();

		// FillFields takes the first root in this list that has a component of a field's type, so
		// every manager must be added here before the fill pass.
		var drawLine = Manager<DrawLine>(roots);
		var strategyManager = Manager<StrategyManager>(roots);
		// These children exist before FillFields runs. A GameObject or Transform field on
		// StrategyManager that has one of these names is then given the existing child rather than
		// a new one.
		foreach (var container in new[] { "CT", "T", "Annotations", "Callouts", "BoostAreas" })
			Child(strategyManager.gameObject, container);
		var mapManager = Manager<MapManager>(roots);
		var previewManager = Manager<PreviewManager>(roots);
		// Fields set by hand are skipped by FillFields, which fills only fields that are still
		// empty.
		previewManager.ctContainer = Child(previewManager.gameObject, "CT").transform;
		previewManager.tContainer = Child(previewManager.gameObject, "T").transform;
		previewManager.fpsCamera = Child(previewManager.gameObject, "FpsCamera").AddComponent<Camera>();
		// The preview camera starts disabled, leaving the MainCamera below as the only enabled
		// camera at start.
		previewManager.fpsCamera.enabled = false;
		var waypointManager = Manager<WaypointManager>(roots);
		LoadStaticData(Manager<StaticData>(roots));
		Manager<KeyBindings>(roots);
		Manager<EditorManager>(roots);
		Manager<EditorInput>(roots);
		Manager<EditorWaypointInput>(roots);
		var cameraControl = Manager<CameraControl>(roots);
		var camera = Child(cameraControl.gameObject, "Camera");
		camera.tag = "MainCamera";
		// The camera sits 80 units up and 40 back, and its 90° pitch makes it look straight down
		// onto the map plane.
		camera.transform.position = new Vector3(0, 80, -40);
		camera.transform.rotation = Quaternion.Euler(90, 0, 0);
		camera.AddComponent<Camera>();
		camera.AddComponent<MatrixBlender>();
		cameraControl.leftTap = cameraControl.gameObject.AddComponent<TapGesture>();
		cameraControl.rightTap = cameraControl.gameObject.AddComponent<TapGesture>();
		// Button 1 separates the right-button gestures from the left ones, which keep the default
		// button.
		cameraControl.rightTap.Button = 1;
		cameraControl.doubleTap = cameraControl.gameObject.AddComponent<TapGesture>();
		cameraControl.doubleTap.NumberOfTapsRequired = 2;
		// Making the double tap friendly with leftTap lets both gestures recognise the same taps,
		// so a double tap does not block the single one.
		cameraControl.doubleTap.AddFriendlyGesture(cameraControl.leftTap);
		cameraControl.leftPan = cameraControl.gameObject.AddComponent<SimplePanGesture>();
		cameraControl.rightPan = cameraControl.gameObject.AddComponent<SimplePanGesture>();
		cameraControl.rightPan.Button = 1;
		cameraControl.gameObject.AddComponent<SimpleScaleGesture>();
		var dataAccess = Manager<UIDataAccess>(roots);
		Manager<PMServer>(roots);
		Manager<EventSystem>(roots);
		// CreatePrefabs receives the managers directly because their fields have not been filled
		// yet at this point.
		CreatePrefabs(strategyManager, waypointManager, previewManager, mapManager, drawLine);
		// With widgets false, managers receive only other managers, GameObjects and Transforms,
		// never UI widgets. Every MonoBehaviour on each root is filled, not just the one Manager
		// returned.
		foreach (var root in roots.ToArray())
			foreach (var manager in root.GetComponents<MonoBehaviour>())
				FillFields(manager, roots, false);

		// The UI is not yet in roots, so the page fill pass inside BuildUI finds only the
		// managers.
		var ui = BuildUI(roots);
		FloaterPanels(ui, strategyManager);
		EditorWidgets(ui, roots);
		TeamDropdowns(ui);
		CreateButton(ui);
		Rosters(ui);
		Tabs(ui);
		Overlays(ui, dataAccess);
		// Holders runs last because MoveInto finds widgets by path, and the earlier steps are what
		// create several of them.
		Holders(ui);
		// Added only now so that it is activated together with the managers below; BuildUI created
		// it inactive.
		roots.Add(ui);
		// This Slider is the widget CallbackWidget makes for a page method of this name taking a
		// float. If that method is absent, Find returns null and GetComponent throws.
		previewManager.timeLineSlider = ui.transform.Find("EditorViewer_Page/OnTimeLineSliderChanged").GetComponent<Slider>();
		dataAccess.timelineSlider = previewManager.timeLineSlider;
		var speedSlider = ui.transform.Find("EditorViewer_Page/speedSlider").GetComponent<Slider>();
		// The value is set before the listener is added, so this initial assignment is not written
		// back into speedValue.
		speedSlider.value = dataAccess.speedValue;
		speedSlider.onValueChanged.AddListener(v => dataAccess.speedValue = v);
		foreach (var root in roots)
			root.SetActive(true);
		PlayerLoop.Frame();
	}

	/// <summary>
	/// The object is deactivated before AddComponent, so the component's Awake waits until the
	/// final activation loop.
	/// </summary>
	static T Manager<T>(List<GameObject> roots) where T : Component
	{
		var go = new GameObject(typeof(T).Name);
		go.SetActive(false);
		roots.Add(go);
		return go.AddComponent<T>();
	}

	static GameObject Child(GameObject parent, string name)
	{
		var go = new GameObject(name);
		// Passing false keeps the child's local position, rotation and scale at identity under its
		// parent.
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	#region UI

	/// <summary>
	/// The node each page and controller sits on. Controllers sit on the root node, which is always active.
	/// </summary>
	static readonly Dictionary<Type, Func<KatanaBuilderFSM, KatanaBuilderFSM.Node>> pageNodes = new Dictionary<Type, Func<KatanaBuilderFSM, KatanaBuilderFSM.Node>>
	{
		{ typeof(UIMasterController), h => h.Katana },
		{ typeof(UIMenuController), h => h.Katana },
		{ typeof(UIPopupController), h => h.Katana },
		{ typeof(UIOverlayController), h => h.Katana },
		{ typeof(UITopmostController), h => h.Katana },
		{ typeof(UIDialogController), h => h.Katana },
		{ typeof(UIFloaterController), h => h.Katana },
		{ typeof(UIFloaterActionController), h => h.Katana },
		{ typeof(ServerDispatcher), h => h.Katana },
		{ typeof(SocketServer), h => h.Katana },
		{ typeof(AlertsPage), h => h.Katana },
		{ typeof(Login_Page), h => h.Katana.main.Home.Offline },
		{ typeof(MainLoggedIn_Page), h => h.Katana.main.Home.Online },
		{ typeof(CreateNew_Page), h => h.Katana.main.Home.CreateNew },
		{ typeof(Main_Page), h => h.Katana.main.Editor },
		{ typeof(Edit_Page), h => h.Katana.main.Editor.Builder },
		{ typeof(EditorBuilder_Page), h => h.Katana.main.Editor.Builder },
		{ typeof(EditorViewer_Page), h => h.Katana.main.Editor.Viewer },
		{ typeof(Dialog_Page), h => h.Katana.dialogs.Dialog },
		{ typeof(DialogStrategy_Page), h => h.Katana.dialogs.Dialog.Strategy },
		{ typeof(DialogPlayer_Page), h => h.Katana.dialogs.Dialog.Player },
		{ typeof(EditPlayerPage), h => h.Katana.dialogs.Dialog.Player },
		{ typeof(DialogNote_Page), h => h.Katana.dialogs.Dialog.Note },
		{ typeof(DialogConfig_Page), h => h.Katana.dialogs.Dialog.Config },
		{ typeof(ConfigureEdit_Page), h => h.Katana.dialogs.Dialog.Config },
		{ typeof(DialogLogin_Page), h => h.Katana.dialogs.Dialog.Login },
		{ typeof(AddActionPopup_Page), h => h.Katana.floaters.Waypoint },
		{ typeof(EditActionPopup_Page), h => h.Katana.floaters.Waypoint },
		{ typeof(EditFiltersPage), h => h.Katana.menus.Menu.Filter },
		{ typeof(InfoPage), h => h.Katana.menus.Menu.Profile },
		{ typeof(AskSaveStrategyOnExit_Page), h => h.Katana.popups.Popup.AskSaveStrategy },
	};

	static GameObject BuildUI(List<GameObject> roots)
	{
		var ui = new GameObject("UI");
		ui.SetActive(false);
		// The hierarchy created here is also stored on the FSM, which lets Holders find the
		// viewer's state nodes later.
		var hierarchy = ScriptableObject.CreateInstance<KatanaBuilderFSM>();
		var fsm = ui.AddComponent<FSM>();
		fsm.rootContainer = hierarchy.CreateRootContainer();
		fsm.generatedHierarchy = hierarchy;

		AddNodeObjects(ui, fsm.rootContainer);
		foreach (var pair in pageNodes)
		{
			var pageObject = Child(ui, pair.Key.Name);
			pageObject.AddComponent<RectTransform>();
			var node = pair.Value(hierarchy).node;
			// Only the controllers and servers bound to the root Katana node start active; every
			// other page starts hidden.
			pageObject.SetActive(node == hierarchy.Katana.node);
			pageObject.AddComponent<FSMUINodeBinding>().source = node;
			// The cast requires every pageNodes key to derive from FSMPage, controllers and
			// servers included; any other type throws here.
			var page = (FSMPage)pageObject.AddComponent(pair.Key);
			AddWidgets(page, roots);
		}
		return ui;
	}

	/// <summary>
	/// The FSM's own layout: an object per node, active while its state is, below its region.
	/// </summary>
	static void AddNodeObjects(GameObject parent, FSMContainer container)
	{
		// Nodes of the root container, or of a container named like its parent, go straight under
		// the parent; otherwise a child named after the container is added first. That is how
		// paths such as Katana/menus/Menu/Speed are formed.
		var region = container is FSMRootContainer || container.name == parent.name ? parent : Child(parent, container.name);
		foreach (var node in container.nodes)
		{
			var nodeObject = Child(region, node.name);
			nodeObject.AddComponent<FSMUINodeBinding>().source = node;
			foreach (var child in node.containers)
				AddNodeObjects(nodeObject, child);
		}
	}

	/// <summary>
	/// Widget types a page field may be given as a child of the field's name; on managers only
	/// Transform and GameObject fields get children.
	/// </summary>
	static readonly Type[] widgetTypes = { typeof(Text), typeof(InputField), typeof(Dropdown), typeof(Toggle), typeof(Slider), typeof(Button), typeof(Image), typeof(RawImage), typeof(RectTransform), typeof(Transform) };

	/// <summary>
	/// Covers both public and non-public instance members, so private [Bindable] fields and event
	/// methods are found too.
	/// </summary>
	const BindingFlags members = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

	/// <summary>
	/// Widgets by one rule: bound members, widget fields, FSM events, then the callbacks the scene wired.
	/// </summary>
	static void AddWidgets(FSMPage page, List<GameObject> roots)
	{
		var type = page.GetType();
		var listBoxes = new List<ListBox>();

		// Bound members are handled first so that their ListBoxes exist when event methods are
		// matched to list items below.
		foreach (var member in type.GetMembers(members).Where(m => m.IsDefined(typeof(BindableAttribute), true)))
		{
			var valueType = member is FieldInfo ? ((FieldInfo)member).FieldType : member is PropertyInfo ? ((PropertyInfo)member).PropertyType : null;
			var listBox = BindMember(page.gameObject, member.Name, valueType);
			if (listBox != null)
				listBoxes.Add(listBox);
		}

		// Runs after binding, so a field named like a bound member reuses that member's widget,
		// because Widget finds existing children by name.
		FillFields(page, roots, true);

		foreach (var method in type.GetMethods(members))
		{
			var parameters = method.GetParameters();
			// A method with neither attribute only gets a widget if it is public, declared on this
			// page type, returns void and has a scene-callback prefix. ServerDispatcher is
			// excluded from this.
			bool button = method.IsDefined(typeof(FSMButtonEventAttribute), true);
			bool toggle = method.IsDefined(typeof(FSMToggleEventAttribute), true);
			if (button || toggle)
			{
				// A button event with one parameter, or a toggle event with two, is taken to act
				// on a list item. For example, a button method taking a Player has an itemType of
				// Player.
				var itemType = parameters.Length == (button ? 1 : 2) ? parameters.Last().ParameterType : null;
				// Item events are placed on the template of every ListBox whose item type fits, so
				// each list row gets its own widget. If no list fits, no widget is made.
				var parents = itemType == null ? new[] { page.gameObject }
					: listBoxes.Where(l => ItemType(l) != null && itemType.IsAssignableFrom(ItemType(l))).Select(l => l.template.gameObject).ToArray();
				foreach (var parent in parents)
					EventWidget(parent, method.Name, button);
			}
			else if (method.IsPublic && method.DeclaringType == type && method.ReturnType == typeof(void) && IsSceneCallback(method.Name) && type != typeof(ServerDispatcher))
				CallbackWidget(page, method);
		}
	}

	/// <summary>
	/// An empty public field gets the manager of its type, or a child of its name: an object, a transform and, on a page, a widget.
	/// </summary>
	static void FillFields(MonoBehaviour owner, List<GameObject> roots, bool widgets)
	{
		foreach (var field in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			// Fields that are already set, and fields whose type is not a Unity object, are left
			// alone.
			if (field.GetValue(owner) as UnityEngine.Object != null || !typeof(UnityEngine.Object).IsAssignableFrom(field.FieldType))
				continue;
			// Transform types are kept out of the manager search because every root has a
			// Transform, so the first root would always match.
			var manager = typeof(Transform).IsAssignableFrom(field.FieldType) ? null : roots.Select(r => r.GetComponent(field.FieldType)).FirstOrDefault(c => c != null);
			if (manager != null)
				field.SetValue(owner, manager);
			else if (field.FieldType == typeof(GameObject))
				field.SetValue(owner, Widget(owner.gameObject, field.Name));
			else if (field.FieldType == typeof(Transform) || widgets && widgetTypes.Contains(field.FieldType))
				field.SetValue(owner, Widget(owner.gameObject, field.Name, field.FieldType));
			else if (widgets && typeof(FSMDataBindingBase).IsAssignableFrom(field.FieldType))
				field.SetValue(owner, Bound(owner.gameObject, field.Name, field.FieldType, new PageDataContext()));
		}
	}

	/// <summary>
	/// Widgets that the scene held inside an object that their page shows and hides, or on the page of the state they belong to.
	/// The viewer's way back to the builder is there in its Preview state only, as its key is; the playbook's and the lobby captain's buttons in their states.
	/// </summary>
	static void Holders(GameObject ui)
	{
		// MoveInto reparents existing page widgets into a holder that the page shows and hides.
		// Each holder path and widget must already exist.
		MoveInto(ui, "MainLoggedIn_Page/btnCreateStrategy", "MainLoggedIn_Page", "OnFSM_Button_CreateNewStartegy");
		MoveInto(ui, "MainLoggedIn_Page/btnBuyBuilder", "MainLoggedIn_Page", "OnFSM_Button_BuyBuilder");
		MoveInto(ui, "CreateNew_Page/popupAllowed", "CreateNew_Page", "strategyName", "mapListDropdown", "OnTeamChanged", "dropdownModeCT", "dropdownModeT", "loadButton", "OnFSM_Button_CreateStrategy");
		MoveInto(ui, "CreateNew_Page/popupNotAllowed", "CreateNew_Page", "OnFSM_Button_BuyBuilder", "OnFSM_Button_Notnow");
		MoveInto(ui, "AddActionPopup_Page/grenadeIncediary", "AddActionPopup_Page", "OnFSM_Button_GrenadeIncendietary");
		MoveInto(ui, "AddActionPopup_Page/grenadeMolotov", "AddActionPopup_Page", "OnFSM_Button_GrenadeMolotov");
		MoveInto(ui, "DialogStrategy_Page/mapSelectObject", "DialogStrategy_Page", "mapSelectDropdown");
		MoveInto(ui, "UIMasterController/debug_panel", "UIMasterController", "StartUIHomeOffline", "StartUIHomeOnline", "SwitchOnlineToBuilderYes", "SwitchOnlineToBuilderNo",
			"StartUIHomeOnlineCreateNew", "StartUIEditorBuilder", "StartUIEditorViewer", "StartUIEditorPlaybook", "StartUIEditorLobby", "SwitchToBuilder");
		// The debug switch widgets made on UIMasterController end up inside the builder page, so
		// they are visible only while that page is.
		MoveInto(ui, "EditorBuilder_Page", "UIMasterController", "SwitchBuilderToPath", "SwitchBuilderToNotes", "SwitchBuilderActionKillTarget", "SwitchBuilderActionGrenade",
			"SwitchBuilderActionRotate", "SwitchBuilderActionSpecialStrafe", "SwitchToPreview");
		var viewer = ((KatanaBuilderFSM)ui.GetComponent<FSM>().generatedHierarchy).Katana.main.Editor.Viewer;
		StateHolder(ui, "Preview", viewer.Preview, "OnFSM_Button_Builder");
		StateHolder(ui, "Playbook", viewer.Playbook, "OnFSM_Button_PlaybookPrev", "OnFSM_Button_PlaybookNext");
		StateHolder(ui, "LobbyCaptain", viewer.Lobby.Captain, "OnFSM_Button_LobbyCaptainPrev", "OnFSM_Button_LobbyCaptainNext", "OnFSM_Button_LobbyCaptainGo");
	}

	/// <summary>
	/// For example, "Preview" creates EditorViewer_Page/Preview. It is inactive, bound to
	/// viewer.Preview, and given OnFSM_Button_Builder.
	/// </summary>
	static void StateHolder(GameObject ui, string name, KatanaBuilderFSM.Node state, params string[] widgets)
	{
		var holder = Child(ui.transform.Find("EditorViewer_Page").gameObject, name);
		holder.SetActive(false);
		holder.AddComponent<FSMUINodeBinding>().source = state.node;
		MoveInto(ui, "EditorViewer_Page/" + name, "EditorViewer_Page", widgets);
	}

	/// <summary>
	/// The maximum-grenades overlay and the speed menu close as the floater does; the overlay lists each grenade over its maximum, the network-error overlay shows its message.
	/// </summary>
	static void Overlays(GameObject ui, UIDataAccess dataAccess)
	{
		// This path exists because AddNodeObjects laid out the FSM's nodes as objects under the UI
		// root.
		Transform grenades = ui.transform.Find("Katana/overlays/Overlay/InfoMaximumGrenadesReached");
		PanelButton(grenades, "Close", () => UIOverlayController.instance.ResetUI());
		// the list box's binding takes items that tell their changes, and the limits are plain pairs: the list is filled when they are set
		var listBox = Child(grenades.gameObject, "greandeLimits").AddComponent<ListBox>();
		listBox.scrollable = Child(listBox.gameObject, "items").transform;
		listBox.template = Child(listBox.scrollable.gameObject, "item").transform;
		Widget(listBox.template.gameObject, "name", typeof(Text));
		Widget(listBox.template.gameObject, "maximum", typeof(Text));
		// The template stays hidden, and the items CreateTemplateChild makes from it hold the
		// visible rows.
		listBox.template.gameObject.SetActive(false);
		// Each change to greandeLimits rebuilds the list completely: the old rows are cleared,
		// then one row is added per pair, with Item1 as the name and Item2 as the maximum.
		dataAccess.PropertyChanged += (sender, e) =>
		{
			if (e.PropertyName != "greandeLimits")
				return;
			listBox.ClearChildren();
			foreach (var limit in dataAccess.greandeLimits)
			{
				Transform item = listBox.CreateTemplateChild();
				item.Find("name").GetComponent<Text>().text = limit.Item1;
				item.Find("maximum").GetComponent<Text>().text = limit.Item2.ToString();
			}
		};
		PanelButton(ui.transform.Find("Katana/menus/Menu/Speed"), "Close", () => UIMenuController.instance.ResetUI());
		// The text reads dataAccess.networkError through a single reflection step.
		Bound<FSMTextBinding>(ui.transform.Find("Katana/overlays/Overlay/NetworkError").gameObject, "networkError", new ReferenceContext { targetContext = dataAccess }, "networkError");
	}

	static void MoveInto(GameObject ui, string holder, string page, params string[] widgets)
	{
		// A missing holder or widget path makes Find return null and the reparenting throws. The
		// false argument keeps each widget's local transform.
		Transform into = ui.transform.Find(holder);
		foreach (string widget in widgets)
			ui.transform.Find(page + "/" + widget).SetParent(into, false);
	}

	static bool IsSceneCallback(string name)
	{
		// For example, OnTeamChanged matches through "On", while a method called Reset matches no
		// prefix and gets no widget.
		return new[] { "On", "Show", "Start", "Switch", "SetAction" }.Any(name.StartsWith);
	}

	static GameObject Widget(GameObject parent, string name)
	{
		// Find with a plain name searches direct children only, so a widget is reused only when it
		// sits directly under this parent.
		var existing = parent.transform.Find(name);
		return existing != null ? existing.gameObject : Child(parent, name);
	}

	static Component Widget(GameObject parent, string name, Type type)
	{
		var go = Widget(parent, name);
		return go.GetComponent(type) ?? go.AddComponent(type);
	}

	static T Bound<T>(GameObject parent, string name, DataContext context, params string[] path) where T : FSMDataBindingBase
	{
		return (T)Bound(parent, name, typeof(T), context, path);
	}

	static FSMDataBindingBase Bound(GameObject parent, string name, Type type, DataContext context, params string[] path)
	{
		var binding = (FSMDataBindingBase)Widget(parent, name, type);
		binding.dataContext = context;
		// Each path name becomes one reflection step, in order. A reused widget keeps the steps it
		// already has and receives these after them.
		foreach (var member in path)
			binding.bindingSteps.Add(new MemberReflectionBindingStep { memberName = member });
		return binding;
	}

	/// <summary>
	/// A page's [Bindable] member gets the widget that shows it; a list gets a ListBox, returned for its item widgets.
	/// </summary>
	static ListBox BindMember(GameObject page, string name, Type valueType)
	{
		// Fields and properties have a type; other members such as methods do not, and they get no
		// widget.
		if (valueType == null)
			return null;
		if (valueType == typeof(bool))
			Bound<FSMToggleBinding>(page, name, new PageDataContext(), name).mode = FSMToggleBinding.Mode.DataBinding;
		else if (valueType.IsEnum)
		{
			var dropdown = Bound<FSMDropdownBinding>(page, name, new PageDataContext(), name).GetComponent<Dropdown>();
			// The dropdown shows one option per enum name, in the order Enum.GetNames returns
			// them.
			dropdown.options = Enum.GetNames(valueType).Select(n => new Dropdown.OptionData(n)).ToList();
		}
		else if (valueType != typeof(string) && typeof(IEnumerable).IsAssignableFrom(valueType))
		{
			var listBox = Bound<FSMListBoxBinding>(page, name, new PageDataContext(), name).GetComponent<ListBox>();
			listBox.scrollable = Child(listBox.gameObject, "items").transform;
			listBox.template = Child(listBox.scrollable.gameObject, "item").transform;
			// Each row is bound through a ListBoxItem context, and its name text has no member
			// steps. The template and the trailer start hidden.
			listBox.template.gameObject.AddComponent<ListBoxItem>();
			Bound<FSMTextBinding>(listBox.template.gameObject, "name", new ListBoxItemDataContext());
			listBox.template.gameObject.SetActive(false);
			listBox.trailer = Child(listBox.scrollable.gameObject, "trailer").transform;
			listBox.trailer.gameObject.SetActive(false);
			return listBox;
		}
		else if (valueType.IsPrimitive || valueType == typeof(string))
			Bound<FSMTextBinding>(page, name, new PageDataContext(), name);
		// Types outside these cases, such as other structs or classes, get no widget.
		return null;
	}

	static Type ItemType(ListBox listBox)
	{
		// The list's member is named by the last reflection step, and its page is the nearest
		// FSMPage among the ancestors, inactive ones included.
		var member = listBox.GetComponent<FSMListBoxBinding>().bindingSteps.OfType<MemberReflectionBindingStep>().Last();
		var page = listBox.GetComponentsInParent<FSMPage>(true).First();
		var info = page.GetType().GetMember(member.memberName, members).First();
		var listType = info is FieldInfo ? ((FieldInfo)info).FieldType : ((PropertyInfo)info).PropertyType;
		// Arrays give their element type, and generic lists their first type argument. A
		// non-generic collection gives null, so item events never match it.
		return listType.IsArray ? listType.GetElementType() : listType.GetGenericArguments().FirstOrDefault();
	}

	static void EventWidget(GameObject parent, string method, bool button)
	{
		// The widget and the method it calls share one name.
		if (button)
			Bound<FSMButtonBinding>(parent, method, new PageDataContext()).methodName = method;
		else
		{
			var toggle = Bound<FSMToggleBinding>(parent, method, new PageDataContext());
			toggle.mode = FSMToggleBinding.Mode.Event;
			toggle.methodName = method;
		}
	}

	/// <summary>
	/// A public callback that the scene wired through a UnityEvent gets the widget that calls it.
	/// </summary>
	static void CallbackWidget(FSMPage page, MethodInfo method)
	{
		// The widget follows the single parameter type: none gives a Button, int a Dropdown, float
		// a Slider, bool a Toggle, and string an InputField that fires on end of edit. Any other
		// signature gets no widget. Each widget invokes the method on the page by reflection.
		var parameters = method.GetParameters();
		var argument = parameters.Length == 1 ? parameters[0].ParameterType : null;
		if (parameters.Length == 0)
			((Button)Widget(page.gameObject, method.Name, typeof(Button))).onClick.AddListener(() => method.Invoke(page, null));
		else if (argument == typeof(int))
			((Dropdown)Widget(page.gameObject, method.Name, typeof(Dropdown))).onValueChanged.AddListener(v => method.Invoke(page, new object[] { v }));
		else if (argument == typeof(float))
			((Slider)Widget(page.gameObject, method.Name, typeof(Slider))).onValueChanged.AddListener(v => method.Invoke(page, new object[] { v }));
		else if (argument == typeof(bool))
			((Toggle)Widget(page.gameObject, method.Name, typeof(Toggle))).onValueChanged.AddListener(v => method.Invoke(page, new object[] { v }));
		else if (argument == typeof(string))
			((InputField)Widget(page.gameObject, method.Name, typeof(InputField))).onEndEdit.AddListener(v => method.Invoke(page, new object[] { v }));
	}

	#endregion
}
