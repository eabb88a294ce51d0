/*
 * The strategy builder's edit-mode page. It mirrors StrategyManager, MapManager and KeyBindings
 * state through bindable properties, and it re-raises change notifications when those managers
 * fire their events. Each frame, Update raycasts under the mouse to find the hovered callout,
 * waypoint, waypoint icon or nearby path, and stores it in lastHover and lastHoverPosition. Unless
 * another input handler is active, Update then turns hotkeys into waypoint edits at the cursor.
 * Map tap handlers, attached to the camera's gestures and detached before a map unloads, read the
 * stored hover to select paths, insert waypoints or pass target picks to EditActionPopup_Page. FSM
 * button and toggle handlers switch editor modes, camera views and FSM states.
 */
using System.Collections.Generic;
using System.ComponentModel;
using FullInspector;
using UnityEngine;
using UnityEngine.UI;

public class Edit_Page : FSMPage<KatanaBuilderFSM> {

	/// <summary>
	/// Popups that OpenWaypointPopup places under the mouse.
	/// </summary>
	public RectTransform waypointPopupAdd, waypointPopupEdit, mapPopup;
	/// <summary>
	/// Screen position of the mouse when the waypoint popup was last opened.
	/// </summary>
	public static Vector3 popupPosition;
	public Transform waypointHover;
	/// <summary>
	/// Result of the last hover scan: a Callout, Waypoint, SpriteRenderer (waypoint icon), Path, or
	/// null. It is rescanned only while no mouse button is held, so during a drag it keeps the
	/// value from before the press.
	/// </summary>
	internal object lastHover;
	/// <summary>
	/// Control point index of the hovered path; right-click uses it as the insert position.
	/// </summary>
	internal int lastPathHoverWaypointIndex;
	/// <summary>
	/// World position of the hover marker; for a path, the nearest point on that path to the mouse.
	/// </summary>
	internal Vector3 lastHoverPosition;

	public Transform filters;
	public Toggle filterToggle;

	public Toggle view3dToggle;
	/// <summary>
	/// View mode that OnEnable applies to the 3D toggle and to the camera.
	/// </summary>
	bool editMode_isView3d = false;





	/// <summary>
	/// Assigned in Awake; the right-click handler reads lastHover through it.
	/// </summary>
	public static Edit_Page instance {
		get; private set;
	}

	[BindableAttribute]
	public bool InvertY {
		get {
			return KeyBindings.instance.invertY;
		}
		set {
			KeyBindings.instance.invertY = value;
		}
	}
	[BindableAttribute]
	public List<Path> ctPaths {
		get {
			return StrategyManager.instance.GetPaths(PlayerSide.CounterTerrorist);
		}
	}
	[BindableAttribute]
	public List<Path> tPaths {
		get {
			return StrategyManager.instance.GetPaths(PlayerSide.Terrorist);
		}
	}
	/// <summary>
	/// Falls back to storey 0 while no map is loaded.
	/// </summary>
	[BindableAttribute]
	public int currentStorey {
		get {
			if (MapManager.instance.currentMap != null) return MapManager.instance.currentMap.currentStorey;
			return 0;
		}
	}

	/// <summary>
	/// Reads null when no area is selected, and writes are dropped in that case.
	/// </summary>
	[BindableAttribute]
	public string areaText {
		get {
			if (StrategyManager.instance.selectedArea == null) return null;
			return StrategyManager.instance.selectedArea.label;
		}
		set {
			if (StrategyManager.instance.selectedArea == null) return;
			StrategyManager.instance.selectedArea.label = value;
		}
	}

	[BindableAttribute]
	public Callout selectedCallout {
		get {
			return StrategyManager.instance.selectedCallout;
		}
	}
	/// <summary>
	/// Prefixes the side to the path name, e.g. a Terrorist path named "Rush" gives "T Rush";
	/// returns "None" without a selection and throws for any other side value.
	/// </summary>
	[BindableAttribute]
	public string currentPlayerName {
		get {
			if (StrategyManager.instance.selectedPath == null) {
				return "None";
			}
			
			if (StrategyManager.instance.selectedPath.side == PlayerSide.CounterTerrorist) {
				return "CT " + StrategyManager.instance.selectedPath.pathName;
			}
			if (StrategyManager.instance.selectedPath.side == PlayerSide.Terrorist) {
				return "T " + StrategyManager.instance.selectedPath.pathName;
			}
			throw new System.Exception("Cannot be.");

		}
	}
	[BindableAttribute]
	public Player currentPlayer {
		get {
			if (StrategyManager.instance.selectedPath == null) {
				return null;
			}
			return StrategyManager.instance.selectedPath.defaultPlayerSettings;
		}
	}
	[BindableAttribute]
	public Strategy currentStrategy {
		get {
			return StrategyManager.instance.strategy;
		}
	}
	/// <summary>
	/// Publishes the singleton before any Start runs, so other components can reach this page.
	/// </summary>
	protected override void Awake() {
		base.Awake();
		instance = this;
	}
	/// <summary>
	/// The toggle is on exactly when the camera is not in top-down mode.
	/// </summary>
	public void RefreshEditViewPanel() {
		view3dToggle.isOn = !CameraControl.instance.topDownOn;
	}

	/// <summary>
	/// Subscribes to manager events; both manager instances must already exist here.
	/// </summary>
	void Start() {
		StrategyManager.instance.pathsChanged += () => {
			NotifyPropertyChanged("ctPaths");
			NotifyPropertyChanged("tPaths");
		};

		MapManager.instance.mapLoaded += MapManager_mapLoaded;
		MapManager.instance.mapWillUnload += MapManager_mapWillUnload;


		// the map's taps are EditorInput's
		waypointHover.gameObject.SetActive(false);
		StrategyManager.instance.selectedPathChanged += StrategyManager_selectedPathChanged;

		StrategyManager.instance.selectedCalloutChanged += StrategyManager_selectedCalloutChanged ;
		// A strategy change also resyncs the 3D toggle with the camera.
		StrategyManager.instance.onStrategyChanged += () => { NotifyPropertyChanged("currentStrategy"); RefreshEditViewPanel();}; 


		// Pushes the initial strategy to bindings, since no change event may have fired yet.
		NotifyPropertyChanged("currentStrategy");
	}




	public void DoSave() {
		PMServer.SaveStrategyData(true);
	}

	/// <summary>
	/// Only Path mode refreshes the player bindings here; ShowPlayerPopup raises them again itself.
	/// </summary>
	void StrategyManager_selectedPathChanged() {
		if (EditorManager.instance.editorMode == EditorManager.EditorMode.Path) {
			NotifyPropertyChanged("currentPlayerName");
			NotifyPropertyChanged("currentPlayer");
		}
	}
	/// <summary>
	/// With no selected path it returns to the main idle state; otherwise it opens the PlayerEdit
	/// dialog. Either way the player bindings are refreshed afterwards.
	/// </summary>
	public void ShowPlayerPopup() {
		if (StrategyManager.instance.selectedPath == null) {
			fsmHierarchy.App.pages.Main.None.none.node.TraverseHereNonPersistent(fsm);
		} else {
			fsmHierarchy.App.dialogs.PlayerEdit.node.TraverseHereNonPersistent(fsm);
		}
		NotifyPropertyChanged("currentPlayerName");
		NotifyPropertyChanged("currentPlayer");
	}

	/// <summary>
	/// Acts only in Callouts mode, choosing between the NotSelected and Selected callout states;
	/// selectedCallout is re-notified only when a callout exists.
	/// </summary>
	void StrategyManager_selectedCalloutChanged() {
		if (EditorManager.instance.editorMode == EditorManager.EditorMode.Callouts) {
			if (StrategyManager.instance.selectedCallout == null) {
				fsmHierarchy.App.pages.Main.None.CalloutEdit.NotSelected.node.TraverseHereNonPersistent(fsm);
			} else {
				fsmHierarchy.App.pages.Main.None.CalloutEdit.Selected.node.TraverseHereNonPersistent(fsm);
				NotifyPropertyChanged("selectedCallout");
			}
		}


	}

	/// <summary>
	/// Each activation closes the filters and calls the 3D handler directly, because assigning isOn
	/// an unchanged value raises no toggle event and the camera would keep its old view.
	/// </summary>
	void OnEnable() {
		filterToggle.isOn = false;
		view3dToggle.isOn = editMode_isView3d;
		OnFSM_Toggle_3DView(editMode_isView3d);
	}

	/// <summary>
	/// Hooks the three map tap gestures; MapManager_mapWillUnload removes the same three.
	/// </summary>
	void CameraControl_onMapGesturesInitialized() {
		CameraControl.instance.mapRightTap.Tapped += OnOrthoCameraRightClick;
		CameraControl.instance.mapLeftTap.Tapped += OnOrthoCameraLeftClick;
		CameraControl.instance.mapDoubleTap.Tapped += OnOrthoCameraDoubleClick;
	}


	/// <summary>
	/// Detaches from the map that is about to go away, so its events no longer reach this page.
	/// </summary>
	void MapManager_mapWillUnload() {
		MapManager.instance.currentMap.PropertyChanged -= CurrentMap_PropertyChanged;
		CameraControl.instance.mapRightTap.Tapped -= OnOrthoCameraRightClick;
		CameraControl.instance.mapLeftTap.Tapped -= OnOrthoCameraLeftClick;
		CameraControl.instance.mapDoubleTap.Tapped -= OnOrthoCameraDoubleClick;
	}
	/// <summary>
	/// Follows the newly loaded map's property changes and pushes its storey to bindings.
	/// </summary>
	void MapManager_mapLoaded(bool newMap) {
		MapManager.instance.currentMap.PropertyChanged += CurrentMap_PropertyChanged;
		NotifyPropertyChanged("currentStorey");
	}
	/// <summary>
	/// Forwards map property names unchanged, so a map property such as currentStorey reaches
	/// bindings under the same name.
	/// </summary>
	void CurrentMap_PropertyChanged(object sender, PropertyChangedEventArgs e) {
		NotifyPropertyChanged(e.PropertyName);
	}





	/// <summary>
	/// The preview hotkey works only when no popup, no dialog and no main sub-state is open.
	/// </summary>
	void Update() {
		if (fsm.GetState(fsmHierarchy.App.popups.None.node).isActive == true
		&& fsm.GetState(fsmHierarchy.App.dialogs.None.node).isActive == true
		&& fsm.GetState(fsmHierarchy.App.pages.Main.None.none.node).isActive == true
		&& KeyBindings.instance.modePreview.TestDown()) {
			OnFSM_Button_StartPreview();
		}


		//if no mouse held down scan mouse hover over closest waypoint/point on path
		//render circle into that pos
		//also works on callouts
		if (!Input.GetMouseButton(0) && !Input.GetMouseButton(1)) {
			// Cleared first; if no branch below sets it, the marker is hidden at the end of the
			// scan.
			lastHover = null;
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			// One ray within 1000 units against all four layers; the hit layer then decides the
			// kind of hover.
			if (Physics.Raycast(ray, out hit, 1000f, Layers.Waypoint | Layers.Map | Layers.WaypointIcon | Layers.Callout)) {
				if (hit.transform.gameObject.layer == Layers.Callout.layerId) {
					var callout = hit.transform.GetComponent<Callout>();
					lastHoverPosition = callout.transform.position;
					waypointHover.position = lastHoverPosition;
					waypointHover.gameObject.SetActive(true);
					lastHover = callout;
				} else if (hit.transform.gameObject.layer == Layers.Waypoint.layerId) {
					var waypoint = hit.transform.GetComponent<Waypoint>();
					lastHoverPosition = waypoint.transform.position;
					waypointHover.position = lastHoverPosition;
					waypointHover.gameObject.SetActive(true);
					lastHover = waypoint;
				} else if (hit.transform.gameObject.layer == Layers.WaypointIcon.layerId) {
					// A waypoint icon is stored as its SpriteRenderer, so path-only code ignores
					// it.
					var waypointIcon = hit.transform.GetComponent<SpriteRenderer>();
					lastHoverPosition = waypointIcon.transform.position;
					waypointHover.position = lastHoverPosition;
					waypointHover.gameObject.SetActive(true);
					lastHover = waypointIcon;
				} else {//over map, check if near path line, check all paths
					var mouseWorldPos = hit.point;

					float distance;
					using (PSMath.IgnoreY) {
						//find closest path to mouse
						var closestPath = StrategyManager.instance.GetAllPaths(true).GetWithSmallestValue((a) => {
							return a.DistanceFromPath(mouseWorldPos);
						}, out distance);
						// Paths count only within 0.5 units: a path 0.3 away is hovered, while 0.7
						// away leaves lastHover null and hides the marker.
						if (distance < 0.5f) {
							lastHover = closestPath;
							lastHoverPosition = closestPath.NearestPointOnPath(mouseWorldPos);
							waypointHover.position = lastHoverPosition;
							waypointHover.gameObject.SetActive(true);
							lastPathHoverWaypointIndex = closestPath.nearestControlPointIndex;
						}

					}

				}
			}
			if (lastHover == null) {
				waypointHover.gameObject.SetActive(false);
			}
		}

		// The hover scan above still runs in this case, so the marker keeps tracking while hotkeys
		// are suppressed.
		if (EditActionPopup_Page.isInSpecialMode || EditorInput.instance != null) { // the hotkeys are EditorInput's
			//don't give edit key control during special mode incase of accidental press.
			return;
		}
		if (EditorManager.instance.editorMode == EditorManager.EditorMode.Path) {
			if (StrategyManager.instance.selectedPath != null
			 && KeyBindings.instance.addWaypoint.TestDown()) {
				AddWaypointToCursor();
			}
			// Grenade, delete, hold and rotate keys need a selected waypoint. Incendiary is
			// accepted only on CT waypoints and Molotov only on T waypoints. Several keys pressed
			// in one frame each add their own action.
			if (StrategyManager.instance.selectedWaypoint != null) {
				if (StrategyManager.instance.selectedWaypoint.side == PlayerSide.CounterTerrorist     &&
					KeyBindings.instance.grenadeIncendiary.TestDown()) {
					AddGrenadeToCursor("Incendiary");
				}
				if (StrategyManager.instance.selectedWaypoint.side == PlayerSide.Terrorist            &&
					KeyBindings.instance.grenadeMolotov.TestDown()) {
					AddGrenadeToCursor("Molotov");
				}
				if (KeyBindings.instance.grenadeDecoy.TestDown()) {
					AddGrenadeToCursor("Decoy");
				}
				if (KeyBindings.instance.grenadeFlashbang.TestDown()) {
					AddGrenadeToCursor("Flashbang");
				}
				if (KeyBindings.instance.grenadeHE.TestDown()) {
					AddGrenadeToCursor("High Explosive");
				}
				if (KeyBindings.instance.grenadeSmoke.TestDown()) {
					AddGrenadeToCursor("Smoke");
				}
				if (KeyBindings.instance.deleteWaypoint.TestDown()) {
					StrategyManager.instance.selectedPath.RemoveSelectedWaypoint();
				}
				if (KeyBindings.instance.holdPosition.TestDown()) {
					StrategyManager.instance.selectedWaypoint.AddAction(new WaypointActions.HoldPosition());
				}
				if (KeyBindings.instance.rotate.TestDown()) {
					AddRotateToCursor();
				}
			}
		}
	}

	/// <summary>
	/// Casts against the map layer only and throws at the hit point; a miss adds nothing. The path
	/// is told after the waypoint holds the action.
	/// </summary>
	void AddGrenadeToCursor(string grenadeId) {
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 1000f, Layers.Map.layerMask)) {
			Waypoint waypoint = StrategyManager.instance.selectedWaypoint;

			var action = new WaypointActions.ThrowGranade() {grenadeId = grenadeId, target = hit.point};

			waypoint.AddAction(action);

			StrategyManager.instance.selectedPath.OnGrenadeActionAdded(waypoint, action);
		}
	}
	/// <summary>
	/// Appends at the map point under the cursor; a miss adds nothing.
	/// </summary>
	void AddWaypointToCursor() {
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 1000f, Layers.Map.layerMask)) {
			StrategyManager.instance.selectedPath.AddWaypoint(hit.point);
		}
	}
	/// <summary>
	/// Stores the facing as degrees clockwise from +z. A target straight along +z gives atan2 90°,
	/// so the angle is 0; +x gives 90; -z gives 180.
	/// </summary>
	void AddRotateToCursor() {
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		RaycastHit hit;
		if (Physics.Raycast(ray, out hit, 1000f, Layers.Map.layerMask)) {
			Waypoint waypoint = StrategyManager.instance.selectedWaypoint;

			Vector3 target = hit.point - waypoint.transform.position;
			float angle = 90-Mathf.Atan2(target.z,target.x) * Mathf.Rad2Deg;

			waypoint.AddAction(new WaypointActions.RotatePlayer() {angle = angle});
		}
	}
	/// <summary>
	/// In Position target mode any collider hit is taken, with no layer mask. Otherwise only a
	/// hovered path matters, as a target pick or as the new selection; other hover kinds are
	/// ignored.
	/// </summary>
	void OnOrthoCameraLeftClick(object sender, System.EventArgs e) {
		if (EditActionPopup_Page.selectTargetMode == EditActionPopup_Page.TargetMode.Position) {
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit)) {
				EditActionPopup_Page.instance.SelectTargetPosition(hit.point);
			}
			return;
		}
		if (lastHover is Path) {
			//if in the special mode. select this path as mode target (if a path mode is active).
			if (EditActionPopup_Page.selectTargetMode == EditActionPopup_Page.TargetMode.Path) {
				EditActionPopup_Page.instance.SelectTargetPath((Path)lastHover);
				return;
			}
			//don't select path if in the action mode special.
			if (EditActionPopup_Page.isInSpecialMode) {
				return;
			}
			StrategyManager.instance.selectedPath = (Path)lastHover;
			return;
		}
	}
	/// <summary>
	/// Because the first click already selects the path, a double click on it opens the player
	/// popup.
	/// </summary>
	void OnOrthoCameraDoubleClick(object sender, System.EventArgs e) {
		if (lastHover is Path && StrategyManager.instance.selectedPath == (Path)lastHover) {
			ShowPlayerPopup();
		}
	}
	/// <summary>
	/// Picks one action by priority: special mode blocks all; Annotations and Callouts add at any
	/// hit; in Path mode a hovered path gets a waypoint inserted at the hover point, otherwise the
	/// waypoint is appended to the selected path while this page is active; with no selected path
	/// an error is shown.
	/// </summary>
	void OnOrthoCameraRightClick(object sender, System.EventArgs e) {
		if (EditActionPopup_Page.isInSpecialMode) {
			//don't allow adding waypoints if in the action mode special.
			return;
		}
		if (EditorManager.instance.editorMode == EditorManager.EditorMode.Annotations) {
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit)) {
				StrategyManager.instance.AddAnnotation(hit.point);
			}
		}
		else if(EditorManager.instance.editorMode == EditorManager.EditorMode.Callouts) {
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit)) {
				// New callouts start with empty text in both fields.
				StrategyManager.instance.AddCallout(hit.point,string.Empty,string.Empty);
			}
		}
		else if (lastHover is Path && EditorManager.instance.editorMode == EditorManager.EditorMode.Path) {
			var path = (Path)Edit_Page.instance.lastHover;
			path.InsertWaypointAt(lastHoverPosition, lastPathHoverWaypointIndex);

		}
		else if (StrategyManager.instance.selectedPath != null && gameObject.activeInHierarchy && EditorManager.instance.editorMode == EditorManager.EditorMode.Path) {
			
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;
			if (Physics.Raycast(ray, out hit)) {
				StrategyManager.instance.selectedPath.AddWaypoint(hit.point);
			}

		}
		else if(EditorManager.instance.editorMode == EditorManager.EditorMode.Path) {
			AlertsPage.instance.showErrorNoPathSelected();
		}
	}

	/// <summary>
	/// Enters the EditActionPopup state, then places both popups under the mouse. Each is converted
	/// into its own parent's local space, and the null camera matches a screen-space overlay
	/// canvas.
	/// </summary>
	internal void OpenWaypointPopup() {

		popupPosition = Input.mousePosition;
		fsmHierarchy.App.pages.Main.None.EditActionPopup.node.TraverseHereNonPersistent(fsm);


		Vector2 myPos;
		//trans TO parent localpos
		RectTransformUtility.ScreenPointToLocalPointInRectangle(
			waypointPopupEdit.parent as RectTransform,
			Input.mousePosition,
			null,
			out myPos
		);
		waypointPopupEdit.anchoredPosition = myPos;

		//trans TO parent localpos
		RectTransformUtility.ScreenPointToLocalPointInRectangle(
			waypointPopupAdd.parent as RectTransform,
			Input.mousePosition,
			null,
			out myPos
		);
		waypointPopupAdd.anchoredPosition = myPos;
	}





	[FSMButtonEvent]
	void OnFSM_Button_Save() {
		DoSave();
	}
	/// <summary>
	/// Also reached from the preview hotkey in Update.
	/// </summary>
	[FSMButtonEvent]
	void OnFSM_Button_StartPreview() {
		fsmHierarchy.App.pages.Main.modes.Preview.node.TraverseHereNonPersistent(fsm);
	}
	[FSMButtonEvent]
	void OnFSM_Button_ScaleToFit() {
		CameraControl.instance.ScaleToFit();

	}
	[FSMButtonEvent]
	void OnFSM_Button_AddPathT() {
		StrategyManager.instance.AddPath(PlayerSide.Terrorist);

	}
	[FSMButtonEvent]
	void OnFSM_Button_AddPathCT() {
		StrategyManager.instance.AddPath(PlayerSide.CounterTerrorist);

	}

	[FSMButtonEvent]
	void OnFSM_Button_SelectPath(Path path) {
		StrategyManager.instance.selectedPath = path;
	}
	[FSMToggleEvent]
	void OnFSM_Toggle_SelectPath(bool isset, Path path) {
		if (isset) {
			StrategyManager.instance.selectedPath = path;
		}
	}

	[FSMButtonEvent]
	void OnFSM_Button_StoreyUp() {
		// Storey buttons change the map directly; bindings see the new value through
		// CurrentMap_PropertyChanged when the map reports it.
		MapManager.instance.currentMap.currentStorey++;
	}
	[FSMButtonEvent]
	void OnFSM_Button_StoreyDown() {
		MapManager.instance.currentMap.currentStorey--;
	}

	[FSMButtonEvent]
	void OnFSM_Button_3DTopDown() {
		CameraControl.instance.SetOrtho(false, true);
	}
	[FSMToggleEvent]
	void OnFSM_Toggle_3DView(bool isset) {
		if (isset) {
			CameraControl.instance.SetOrtho(false, false);
		} else {
			CameraControl.instance.SetOrtho(true, true);
		}
	}
	/// <summary>
	/// Mode toggles act only when switched on; switching one off does nothing here.
	/// </summary>
	[FSMToggleEvent]
	void OnFSM_Toggle_ShowPlayers(bool isset) {
		if (isset) {
			EditorManager.instance.editorMode = EditorManager.EditorMode.Path;
			fsmHierarchy.App.pages.Main.None.none.node.TraverseHereNonPersistent(fsm);
		}
	}
	[FSMToggleEvent]
	void OnFSM_Toggle_ShowCallout(bool isset) {
		if (isset) {
			EditorManager.instance.editorMode = EditorManager.EditorMode.Callouts;
			fsmHierarchy.App.pages.Main.None.CalloutEdit.node.TraverseHerePersistent(fsm);
		}
	}
	[FSMToggleEvent]
	void OnFSM_Toggle_ShowStrategy(bool isset) {
		if (isset) {
			EditorManager.instance.editorMode = EditorManager.EditorMode.Strategy;
			fsmHierarchy.App.dialogs.StrategyEdit.node.TraverseHerePersistent(fsm);
		}
	}
	/// <summary>
	/// Opens the strategy dialog without changing the editor mode.
	/// </summary>
	[FSMButtonEvent]
	void OnFSM_Button_ShowStrategy() {
			fsmHierarchy.App.dialogs.StrategyEdit.node.TraverseHereNonPersistent(fsm);
	}
	[FSMToggleEvent]
	void OnFSM_Toggle_ShowConfigure(bool isset) {
		if (isset) {
			EditorManager.instance.editorMode = EditorManager.EditorMode.Configure;
			fsmHierarchy.App.dialogs.ConfigureEdit.node.TraverseHerePersistent(fsm);
		}

	}
	/// <summary>
	/// Switches the Edit menu between the filters panel and its other node.
	/// </summary>
	[FSMToggleEvent]
	void OnFSM_Toggle_ShowFilters(bool isset) {
		if (isset) {
			fsmHierarchy.App.pages.Main.modes.Edit.menus.FiltersEdit.node.TraverseHereNonPersistent(fsm);
		} else {
			fsmHierarchy.App.pages.Main.modes.Edit.menus.new_node.node.TraverseHereNonPersistent(fsm);
		}
	}


	[FSMButtonEvent]
	void OnFSM_Area_Delete() {
		StrategyManager.instance.RemoveSelectedArea();
	}
	[FSMButtonEvent]
	void OnFSM_Callout_Delete() {
		StrategyManager.instance.RemoveSelectedCallout();

	}
	[FSMButtonEvent]
	void OnFSM_Button_ExitBuilder() {
		AlertsPage.instance.showAskSaveStrategyOnExit();
	}

	[FSMButtonEvent]
	void OnFSM_Button_HelpKeys() {
		AlertsPage.instance.showHelpKeys();
	}

}
