/*
 * Builds the FSM's nodes by reflection over the nested Katana classes, then points the App names
 * at the nodes just made. CreateRootContainer drives it. AddNode walks each level's public fields,
 * turning a Node value into a child node and any other value into a named region whose fields are
 * nodes. It records each new FSMNode in its level's node field, which LinkAppNames then reads, so
 * that step can only come after the walk.
 */
using System.Reflection;
using UnityEngine;

/// <summary>
/// [FSMHierarchy] of the builder's FSM. A level with a node holds its child nodes in one region;
/// a level without a node is a named region of its parent. The App names are the older pages' names
/// for the same screens: each leads to the Katana node that shows that screen.
/// </summary>
public class KatanaBuilderFSM : ScriptableObject
{
	/// <summary>
	/// One level; node stays null until AddNode creates its FSMNode, or Same copies one in for an
	/// App name.
	/// </summary>
	public class Node { public FSMNode node; }

	#region Katana

	/// <summary>
	/// Only region fields, so the Katana node gets seven regions named after the fields (main,
	/// dialogs...), all entered together whenever Katana is entered.
	/// </summary>
	public class KatanaNode : Node
	{
		public MainRegion main = new MainRegion();
		public DialogsRegion dialogs = new DialogsRegion();
		public FloatersRegion floaters = new FloatersRegion();
		public MenusRegion menus = new MenusRegion();
		public OverlaysRegion overlays = new OverlaysRegion();
		public PopupsRegion popups = new PopupsRegion();
		public TopmostRegion topmost = new TopmostRegion();
	}

	/// <summary>
	/// Worked example: main becomes a region holding Home and Editor; HomeNode has Node fields, so
	/// Home gets one region, itself named Home, holding Offline, Online and CreateNew.
	/// </summary>
	public class MainRegion { public HomeNode Home = new HomeNode(); public EditorNode Editor = new EditorNode(); }
	public class HomeNode : Node { public Node Offline = new Node(); public OnlineNode Online = new OnlineNode(); public Node CreateNew = new Node(); }
	public class OnlineNode : Node { public Node BuilderNo = new Node(); public Node BuilderYes = new Node(); }
	public class EditorNode : Node { public BuilderNode Builder = new BuilderNode(); public ViewerNode Viewer = new ViewerNode(); }
	public class BuilderNode : Node { public Node Path = new Node(); public NoteModeNode Note = new NoteModeNode(); public BuilderActionNode Action = new BuilderActionNode(); }
	public class NoteModeNode : Node { public Node NotSelected = new Node(); public Node Selected = new Node(); }
	public class BuilderActionNode : Node { public Node Grenade = new Node(); public Node KillTarget = new Node(); public Node Rotate = new Node(); public Node SpecialStrafe = new Node(); }
	public class ViewerNode : Node { public Node Preview = new Node(); public Node View = new Node(); public Node Playbook = new Node(); public LobbyNode Lobby = new LobbyNode(); }
	public class LobbyNode : Node { public Node Captain = new Node(); public Node Member = new Node(); }

	/// <summary>
	/// A container has one active node, so switching from None to Dialog exits None before entering
	/// Dialog.
	/// </summary>
	public class DialogsRegion { public Node None = new Node(); public DialogNode Dialog = new DialogNode(); }
	/// <summary>
	/// This Note, the builder's Note and the floaters' Note are three separate FSMNodes sharing a
	/// name, since AddNode names nodes after fields.
	/// </summary>
	public class DialogNode : Node { public Node Strategy = new Node(); public Node Login = new Node(); public PlayerDialogNode Player = new PlayerDialogNode(); public NoteDialogNode Note = new NoteDialogNode(); public ConfigDialogNode Config = new ConfigDialogNode(); }
	public class PlayerDialogNode : Node { public Node General = new Node(); public Node Roles = new Node(); }
	public class NoteDialogNode : Node { public Node Add = new Node(); public Node Edit = new Node(); }
	public class ConfigDialogNode : Node { public Node Hotkeys = new Node(); public Node Colors = new Node(); public Node Control = new Node(); }

	public class FloatersRegion { public Node None = new Node(); public Node Note = new Node(); public WaypointFloaterNode Waypoint = new WaypointFloaterNode(); }
	public class WaypointFloaterNode : Node
	{
		public Node Edit = new Node();
		public Node AddAction = new Node();
		public Node AddActionBomb = new Node();
		public Node AddActionGrenade = new Node();
		public Node AddActionSpecial = new Node();
		public Node Behavior = new Node();
		public Node ModifyAction = new Node();
		public ActionFloaterNode Action = new ActionFloaterNode();
	}
	/// <summary>
	/// Two region fields and no Node fields, so Action gets the regions mode and type and no own
	/// region, with one node of each active at once.
	/// </summary>
	public class ActionFloaterNode : Node { public ActionModeRegion mode = new ActionModeRegion(); public ActionTypeRegion type = new ActionTypeRegion(); }
	/// <summary>
	/// Entering Edit also enters EditFromMenu or EditFromWaypoint, whichever lies on the way to the
	/// target, else the region's first node.
	/// </summary>
	public class ActionModeRegion { public Node Add = new Node(); public ActionEditNode Edit = new ActionEditNode(); }
	public class ActionEditNode : Node { public Node EditFromMenu = new Node(); public Node EditFromWaypoint = new Node(); }
	public class ActionTypeRegion
	{
		public Node Hold = new Node();
		public Node Rotate = new Node();
		public Node Kill = new Node();
		public Node PeekStrafe = new Node();
		public Node PeekJump = new Node();
		public Node GrenDecoy = new Node();
		public Node GrenFlashbang = new Node();
		public Node GrenHE = new Node();
		public Node GrenIncendiary = new Node();
		public Node GrenMolotov = new Node();
		public Node GrenSmoke = new Node();
		public Node BombPickup = new Node();
		public Node BombDropdown = new Node();
		public Node BombPlant = new Node();
		public Node BombDefuse = new Node();
		public Node Rescue = new Node();
		public Node Boost = new Node();
		public Node Teleport = new Node();
	}

	public class MenusRegion { public Node None = new Node(); public MenuNode Menu = new MenuNode(); }
	public class MenuNode : Node { public Node Camera = new Node(); public Node Filter = new Node(); public Node Notes = new Node(); public Node Profile = new Node(); public Node Speed = new Node(); }

	public class OverlaysRegion { public Node None = new Node(); public OverlayNode Overlay = new OverlayNode(); }
	public class OverlayNode : Node
	{
		public Node AskSaveStrategyOnQuit = new Node();
		public Node InfoMaximumGrenadesReached = new Node();
		public Node InfoNotAvailableInViewer = new Node();
		public Node LoggedOut = new Node();
		public Node NetworkError = new Node();
		public Node WaitForLoading = new Node();
		public Node WaitForServer = new Node();
	}

	public class PopupsRegion { public Node None = new Node(); public PopupNode Popup = new PopupNode(); }
	public class PopupNode : Node
	{
		public Node AskPressButton = new Node();
		public Node AskSaveStrategy = new Node();
		public Node AskSavenewpreset = new Node();
		public Node InfoLoginFailed = new Node();
		public Node InfoSaveFailed = new Node();
		public Node InfoSaveSuccessAndValid = new Node();
		public Node InfoSaveSuccessButInvalid = new Node();
		public Node Error_CannotDeleteFirstWayoint = new Node();
		public Node Error_NoPathSelected = new Node();
		public Node Error_NoPathToWaypoint = new Node();
		public Node Error_NotImplementedMW = new Node();
		public Node Error_NotInCTSpawnArea = new Node();
		public Node Error_NotInTSpawnArea = new Node();
		public Node Error_TooMuchRescued = new Node();
		public Node Error_WaypointTooFar = new Node();
		public Node Help_Keys = new Node();
		public Node Warning_KillSelectTarget = new Node();
	}

	public class TopmostRegion { public Node None = new Node(); public Node UpdateAvailable = new Node(); }

	#endregion

	#region App

	/// <summary>
	/// The App classes are never passed to AddNode, so they create no FSMNodes; LinkAppNames fills
	/// their node fields with Katana nodes.
	/// </summary>
	public class AppTree { public AppDialogs dialogs = new AppDialogs(); public AppPages pages = new AppPages(); public AppPopups popups = new AppPopups(); }
	/// <summary>
	/// Declared without initializers, these stay null until LinkAppNames runs.
	/// </summary>
	public class AppDialogs { public Node None, ConfigureEdit, PlayerEdit, StrategyEdit; }
	public class AppPages { public AppMain Main = new AppMain(); public AppStart Start = new AppStart(); }
	public class AppStart { public Node Login, WaitForServer, MainLoggedIn, CreateNew; }
	public class AppMain { public AppMainNone None = new AppMainNone(); public AppModes modes = new AppModes(); }
	/// <summary>
	/// AppMainNone is not a Node, so the three levels below it each take their own node: the
	/// waypoint floater, the builder's Note and the waypoint's Edit.
	/// </summary>
	public class AppMainNone { public Node none, ProfileMenu; public AppAddActionPopup AddActionPopup = new AppAddActionPopup(); public AppCalloutEdit CalloutEdit = new AppCalloutEdit(); public AppEditActionPopup EditActionPopup = new AppEditActionPopup(); }
	public class AppAddActionPopup : Node { public Node None, Behavior, Bomb, Grenade, Special; }
	public class AppCalloutEdit : Node { public Node NotSelected, Selected; }
	public class AppEditActionPopup : Node { public Node SelectedSimple; }
	public class AppModes { public AppEdit Edit = new AppEdit(); public Node Preview; }
	public class AppEdit : Node { public AppMenus menus = new AppMenus(); }
	public class AppMenus { public Node FiltersEdit, new_node; }
	public class AppPopups
	{
		public Node None, Ask_SaveStrategyOnExit, Info_SaveFailed, Info_SaveSuccessful, Help_Keys, Warning_KillSelectTarget,
			Error_CannotDeleteFirstWayoint, Error_NoPathSelected, Error_NoPathToWaypoint, Error_NotImplementedMW,
			Error_NotInCTSpawnArea, Error_NotInTSpawnArea, Error_TooMuchRescued, Error_WaypointTooFar;
	}

	#endregion

	public KatanaNode Katana = new KatanaNode();
	public AppTree App = new AppTree();

	/// <summary>
	/// Creates the FSM's nodes and regions from this hierarchy, then leads the App names to them.
	/// </summary>
	public FSMRootContainer CreateRootContainer()
	{
		// The root container holds the single node Katana.
		var root = CreateInstance<FSMRootContainer>();
		root.name = "Root";
		AddNode(root, "Katana", Katana);
		// Must follow AddNode: Same copies katanaNode.node, which is null until AddNode has set
		// it.
		LinkAppNames();
		return root;
	}

	/// <summary>
	/// Recursively adds the node for one level to container and builds that node's regions from the
	/// level's public fields.
	/// </summary>
	static void AddNode(FSMContainer container, string name, Node level)
	{
		level.node = CreateInstance<FSMNode>();
		level.node.name = name;
		container.nodes.Add(level.node);
		// Made only when the first Node-typed field is met, so a level without Node fields gets no
		// own region, and all its Node fields share this one.
		FSMContainer ownRegion = null;
		// GetFields also returns the inherited node field; the order it gives sets each
		// container's node order, and TraverseToDefaultChildren enters nodes[0] as the default.
		foreach (FieldInfo field in level.GetType().GetFields())
		{
			object child = field.GetValue(level);
			// Skips the inherited node field, just set above, so it is not read as a region.
			if (child is FSMNode)
				continue;
			// A child node goes into the level's own region, which is named after the level
			// itself.
			if (child is Node)
			{
				if (ownRegion == null)
					level.node.containers.Add(ownRegion = CreateContainer(name));
				AddNode(ownRegion, field.Name, (Node)child);
				continue;
			}
			// Any other value is taken as a region: it must be non-null, since GetType is called
			// on it, and each of its public fields must hold a Node.
			var region = CreateContainer(field.Name);
			level.node.containers.Add(region);
			foreach (FieldInfo regionField in child.GetType().GetFields())
				AddNode(region, regionField.Name, (Node)regionField.GetValue(child));
		}
	}

	static FSMContainer CreateContainer(string name)
	{
		var container = CreateInstance<FSMContainer>();
		container.name = name;
		return container;
	}

	/// <summary>
	/// The App entry wraps the same FSMNode object, so either name reaches one node and, through
	/// fsm.GetState, one runtime state.
	/// </summary>
	static Node Same(Node katanaNode)
	{
		return new Node { node = katanaNode.node };
	}

	/// <summary>
	/// The App names differ from the Katana ones, so each mapping is spelled out, e.g. Start.Login
	/// leads to Home.Offline.
	/// </summary>
	void LinkAppNames()
	{
		var k = Katana;
		var dialogs = App.dialogs;
		dialogs.None = Same(k.dialogs.None);
		dialogs.ConfigureEdit = Same(k.dialogs.Dialog.Config);
		dialogs.PlayerEdit = Same(k.dialogs.Dialog.Player);
		dialogs.StrategyEdit = Same(k.dialogs.Dialog.Strategy);

		var start = App.pages.Start;
		start.Login = Same(k.main.Home.Offline);
		// WaitForServer leads into the overlays region, so traversing to it leaves main's active
		// node as it is.
		start.WaitForServer = Same(k.overlays.Overlay.WaitForServer);
		start.MainLoggedIn = Same(k.main.Home.Online);
		start.CreateNew = Same(k.main.Home.CreateNew);

		var main = App.pages.Main;
		var waypoint = k.floaters.Waypoint;
		main.None.none = Same(k.floaters.None);
		main.None.ProfileMenu = Same(k.menus.Menu.Profile);
		// AddActionPopup itself leads to the Waypoint floater, and its five children lead to nodes
		// in Waypoint's own region.
		main.None.AddActionPopup.node = waypoint.node;
		main.None.AddActionPopup.None = Same(waypoint.AddAction);
		main.None.AddActionPopup.Behavior = Same(waypoint.Behavior);
		main.None.AddActionPopup.Bomb = Same(waypoint.AddActionBomb);
		main.None.AddActionPopup.Grenade = Same(waypoint.AddActionGrenade);
		main.None.AddActionPopup.Special = Same(waypoint.AddActionSpecial);
		main.None.CalloutEdit.node = k.main.Editor.Builder.Note.node;
		main.None.CalloutEdit.NotSelected = Same(k.main.Editor.Builder.Note.NotSelected);
		main.None.CalloutEdit.Selected = Same(k.main.Editor.Builder.Note.Selected);
		// SelectedSimple leads to ModifyAction, which sits beside Edit in the same region rather
		// than below it.
		main.None.EditActionPopup.node = waypoint.Edit.node;
		main.None.EditActionPopup.SelectedSimple = Same(waypoint.ModifyAction);
		// The Edit mode leads to the whole Builder node, while its menus lead into Katana's
		// separate menus region.
		main.modes.Edit.node = k.main.Editor.Builder.node;
		main.modes.Edit.menus.FiltersEdit = Same(k.menus.Menu.Filter);
		main.modes.Edit.menus.new_node = Same(k.menus.None);
		main.modes.Preview = Same(k.main.Editor.Viewer.Preview);

		var popups = App.popups;
		var popup = k.popups.Popup;
		popups.None = Same(k.popups.None);
		// Ask_SaveStrategyOnExit maps to the popup AskSaveStrategy, not to the overlay
		// AskSaveStrategyOnQuit.
		popups.Ask_SaveStrategyOnExit = Same(popup.AskSaveStrategy);
		popups.Info_SaveFailed = Same(popup.InfoSaveFailed);
		// Info_SaveSuccessful maps to InfoSaveSuccessAndValid; InfoSaveSuccessButInvalid and three
		// other popups have no App name.
		popups.Info_SaveSuccessful = Same(popup.InfoSaveSuccessAndValid);
		popups.Help_Keys = Same(popup.Help_Keys);
		popups.Warning_KillSelectTarget = Same(popup.Warning_KillSelectTarget);
		popups.Error_CannotDeleteFirstWayoint = Same(popup.Error_CannotDeleteFirstWayoint);
		popups.Error_NoPathSelected = Same(popup.Error_NoPathSelected);
		popups.Error_NoPathToWaypoint = Same(popup.Error_NoPathToWaypoint);
		popups.Error_NotImplementedMW = Same(popup.Error_NotImplementedMW);
		popups.Error_NotInCTSpawnArea = Same(popup.Error_NotInCTSpawnArea);
		popups.Error_NotInTSpawnArea = Same(popup.Error_NotInTSpawnArea);
		popups.Error_TooMuchRescued = Same(popup.Error_TooMuchRescued);
		popups.Error_WaypointTooFar = Same(popup.Error_WaypointTooFar);
	}
}
