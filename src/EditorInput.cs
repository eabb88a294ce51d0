/*
 * Tracks what the cursor points at while the editor is in builder mode, and turns taps and key
 * presses into edits of the selected path or waypoint. Each frame, Update raycasts from the mouse
 * and records the hovered callout, waypoint, waypoint icon or nearby path in lastHover,
 * lastHoverPosition and lastPathHoverWaypointIndex, moving the waypointHover marker there. The tap
 * handlers then act on that stored hover state instead of searching for paths again. Camera taps
 * are hooked in Start, map taps when CameraControl reports its map gestures are ready, and map
 * taps are unhooked before a map unloads.
 */
using System;
using UnityEngine;
using TouchScript.Gestures;

public class EditorInput : PSMonoBehaviour
{

    /// <summary>
    /// Assigned in Awake, so it stays null for any code that reads it before this component has
    /// woken.
    /// </summary>
    public static EditorInput instance { get; private set; }

    /// <summary>
    /// Holds a Callout, Waypoint, SpriteRenderer or Path, or null. It is reset only while hover
    /// tracking runs, so outside builder mode or while a mouse button is held it keeps its previous
    /// value.
    /// </summary>
    internal object lastHover;
    /// <summary>
    /// Copied from path.nearestControlPointIndex when a path is hovered; right click passes it to
    /// InsertWaypointAt together with lastHoverPosition.
    /// </summary>
    internal int lastPathHoverWaypointIndex; //is meaningful only if item is path
    internal Vector3 lastHoverPosition;

    //prefabs
    public Transform waypointHover;

    /// <summary>
    /// Runs the base Awake before publishing the singleton.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        instance = this;
    }

    void Start()
    {

        MapManager.instance.mapLoaded += MapManager_mapLoaded;
        MapManager.instance.mapWillUnload += MapManager_mapWillUnload;

        //subscribe to ortho camera
        var cc = CameraControl.instance;
        cc.rightTap.Tapped += OnOrthoCameraRightClick;
        cc.leftTap.Tapped += OnOrthoCameraLeftClick;
        cc.doubleTap.Tapped += OnOrthoCameraDoubleClick;
        // The map tap gestures are hooked only when this event fires, not here.
        cc.onMapGesturesInitialized += CameraControl_onMapGesturesInitialized;
    }

    private void CameraControl_onMapGesturesInitialized()
    {
        //subscribe to map gestures
        var cc = CameraControl.instance;
        cc.mapRightTap.Tapped += OnOrthoCameraRightClick;
        cc.mapLeftTap.Tapped += OnOrthoCameraLeftClick;
        cc.mapDoubleTap.Tapped += OnOrthoCameraDoubleClick;
    }

    /// <summary>
    /// Removes the map tap handlers before unload; they are added back only in
    /// CameraControl_onMapGesturesInitialized.
    /// </summary>
    void MapManager_mapWillUnload()
    {        
        //unsubscribe to map gestures
        var cc = CameraControl.instance;
        cc.mapRightTap.Tapped -= OnOrthoCameraRightClick;
        cc.mapLeftTap.Tapped -= OnOrthoCameraLeftClick;
        cc.mapDoubleTap.Tapped -= OnOrthoCameraDoubleClick;
    }

    void MapManager_mapLoaded(bool newMap)
    {
        
    }

    void Update()
    {
        // Both hover and keybind handling read UIMasterController.instance, so nothing runs until
        // it exists.
        if (UIMasterController.instance == null)
            return;
        HandleMouseHover();

        if (UIMasterController.instance.IsAllParallelUIClosed())
            HandleKeybinds();
    }

    void HandleMouseHover()
    {
        // Hover updates only when neither mouse button is down, so the hover target stays fixed
        // while a click or drag is in progress.
        if (UIMasterController.instance.isEditorBuilder && !Input.GetMouseButton(0) && !Input.GetMouseButton(1))
        {
            lastHover = null;
            
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            // Only the nearest hit within 1000 units on these four layers counts, so a callout,
            // waypoint or icon in front of the map wins over the map.
            if (Physics.Raycast(ray, out hit, 1000, Layers.Waypoint | Layers.Map | Layers.WaypointIcon | Layers.Callout))
            {              
                // Any hit that is not a callout, waypoint or icon falls through to the final
                // branch and is treated as a map hit.
                if (hit.transform.gameObject.layer == Layers.Callout.layerId)
                {
                    var callout = hit.transform.GetComponent<Callout>();

                    lastHoverPosition = callout.transform.position;
                    waypointHover.position = lastHoverPosition;
                    waypointHover.gameObject.SetActive(true);

                    lastHover = callout;
                } else if (hit.transform.gameObject.layer == Layers.Waypoint.layerId)
                {
                    var wp = hit.transform.GetComponent<Waypoint>();

                    lastHoverPosition = wp.transform.position;
                    waypointHover.position = lastHoverPosition;
                    waypointHover.gameObject.SetActive(true);

                    lastHover = wp;
                }
                else if (hit.transform.gameObject.layer == Layers.WaypointIcon.layerId)
                {
                    var icon = hit.transform.GetComponent<SpriteRenderer>();
                    lastHoverPosition = icon.transform.position;
                    waypointHover.position = lastHoverPosition;
                    waypointHover.gameObject.SetActive(true);
                    lastHover = icon;
                } else
                {
                    // its a map hit
                    // try to hover paths
                    var mouseWorldPos = hit.point;
                    float d;
                    using (PSMath.IgnoreY) {
                        // Chooses the path with the smallest DistanceFromPath to the hit point
                        // among GetAllPaths(true), and d receives that distance.
                        var path = StrategyManager.instance.GetAllPaths(true).GetWithSmallestValue(a => a.DistanceFromPath(mouseWorldPos), out d);
                        // A path within 0.5 units counts as hovered. For example, at 0.3 the
                        // marker snaps to the nearest point on the path; at 0.6 lastHover stays
                        // null and the marker is hidden.
                        if (d < 0.5f) {
                            lastHover = path;
                            lastHoverPosition = path.NearestPointOnPath(mouseWorldPos);
                            waypointHover.position = lastHoverPosition;
                            waypointHover.gameObject.SetActive(true);
                            lastPathHoverWaypointIndex = path.nearestControlPointIndex;
                        }
                    }
                }
            }
            
            // Also covers the case where the ray hits nothing, since lastHover was cleared at the
            // start.
            if(lastHover == null)
                waypointHover.gameObject.SetActive(false);
        }
    }

    void HandleKeybinds()
    {
        // All keybinds act only in path builder mode. Adding a waypoint needs a selected path, and
        // the remaining keys need a selected waypoint.
        if (UIMasterController.instance.isBuilderPath) {
            if (StrategyManager.instance.selectedPath != null && KeyBindings.instance.addWaypoint.TestDown()) {
                AddWaypointToCursor();
            }

            if (StrategyManager.instance.selectedWaypoint != null) {
                // Incendiary is offered only for CounterTerrorist waypoints and Molotov only for
                // Terrorist ones; the other grenades are available to either side.
                if (StrategyManager.instance.selectedWaypoint.side == PlayerSide.CounterTerrorist && KeyBindings.instance.grenadeIncendiary.TestDown())
                    AddGrenadeToCursor("Incendiary");
                if (StrategyManager.instance.selectedWaypoint.side == PlayerSide.Terrorist && KeyBindings.instance.grenadeMolotov.TestDown())
                    AddGrenadeToCursor("Molotov");
                if (KeyBindings.instance.grenadeDecoy.TestDown())
                    AddGrenadeToCursor("Decoy");
                if (KeyBindings.instance.grenadeFlashbang.TestDown())
                    AddGrenadeToCursor("Flashbang");
                if (KeyBindings.instance.grenadeHE.TestDown())
                    AddGrenadeToCursor("High Explosive");
                if (KeyBindings.instance.grenadeSmoke.TestDown())
                    AddGrenadeToCursor("Smoke");
                if (KeyBindings.instance.deleteWaypoint.TestDown())
                    StrategyManager.instance.selectedPath.RemoveSelectedWaypoint();
                if (KeyBindings.instance.holdPosition.TestDown())
                    StrategyManager.instance.selectedWaypoint.AddAction(new WaypointActions.HoldPosition());
                if (KeyBindings.instance.rotate.TestDown())
                    AddRotateToCursor();
            }
        }
    }

    /// <summary>
    /// Does nothing unless the cursor ray hits the map layer. Otherwise the grenade action is added
    /// to the waypoint first, and the selected path is then told about it.
    /// </summary>
    void AddGrenadeToCursor(string grenadeId)
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 1000, Layers.Map.layerMask))
        {
            var wp = StrategyManager.instance.selectedWaypoint;
            var act = new WaypointActions.ThrowGranade() { grenadeId = grenadeId };
            act.target = hit.point;
            wp.AddAction(act);
            StrategyManager.instance.selectedPath.OnGrenadeActionAdded(wp, act);
        }
    }

    /// <summary>
    /// Appends the map point under the cursor to the selected path; a miss on the map layer adds
    /// nothing.
    /// </summary>
    void AddWaypointToCursor()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 1000, Layers.Map.layerMask))
        {
            StrategyManager.instance.selectedPath.AddWaypoint(hit.point);
        }
    }

    void AddRotateToCursor()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;
        if (Physics.Raycast(ray, out hit, 1000, Layers.Map.layerMask))
        {
            var wp = StrategyManager.instance.selectedWaypoint;
            Vector3 pointDirection = (hit.point - wp.transform.position);
            // Converts the direction from an angle measured from +X toward +Z into one measured
            // from +Z toward +X. For example, a target along +X gives atan2(0,1)=0, so the angle
            // is 90; a target along +Z gives 90, so the angle is 0.
            float angle = 90 - (Mathf.Atan2(pointDirection.z, pointDirection.x)) * Mathf.Rad2Deg;

            wp.AddAction(new WaypointActions.RotatePlayer() {
                angle = angle
            });
        }
    }

    private void OnOrthoCameraLeftClick(object sender, EventArgs e)
    {
        // Position targeting raycasts against every layer at the default range, so the point may
        // be on any object, not only the map.
        if (EditorWaypointInput.selectTargetMode == EditorWaypointInput.TargetMode.Position)
        {
            //user wants to set position action, find where did he/she clicked
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit = new RaycastHit();
            if (Physics.Raycast(ray, out hit))
                EditorWaypointInput.instance.SelectTargetPosition(hit.point);
        }
        else
        {
            //check if the user clicked on a path
            if (lastHover is Path)
            {
                // In path-target mode the hovered path becomes the action target. Otherwise it
                // becomes the selected path, but only when no special mode is active.
                if (EditorWaypointInput.selectTargetMode == EditorWaypointInput.TargetMode.Path)
                {                 
                    EditorWaypointInput.instance.SelectTargetPath((Path)lastHover);
                } else if (EditorWaypointInput.isInSpecialMode == false)
                {
                    //only select the path if we are not in any special mode
                    StrategyManager.instance.selectedPath = (Path)lastHover;
                }
            } 
        }
    }

    private void OnOrthoCameraDoubleClick(object sender, EventArgs e)
    {
        // Opens the player dialog only when the double-clicked path is the one already selected.
        if (lastHover is Path && StrategyManager.instance.selectedPath == (Path)lastHover)
            UIDialogController.instance.ShowPlayer();
        
    }

    /// <summary>
    /// Checks are in priority order: special mode blocks everything; note builder places a note at
    /// the hit; a hovered path in path builder gets a waypoint inserted at the hover point;
    /// otherwise a waypoint is appended to the selected path; failing that, the no-path error is
    /// shown in path builder mode.
    /// </summary>
    private void OnOrthoCameraRightClick(object sender, EventArgs e)
    {
        if (EditorWaypointInput.isInSpecialMode) //dont allow adding waypoints when adding a special action
            return;

        //show add note dialog
        if (UIMasterController.instance.isBuilderNote)
        {
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit = new RaycastHit();
            if (Physics.Raycast(ray, out hit))
                UIDialogController.instance.ShowNoteWithPosition(true, hit);
        } else if (lastHover is Path && UIMasterController.instance.isBuilderPath)
        {
            // if on wpt mode insert new waypoint on path at position of index nearest
            var path = (Path)lastHover;
            // Inserts at the stored hover position and index, not at a fresh raycast.
            path.InsertWaypointAt(lastHoverPosition, lastPathHoverWaypointIndex);
        } else if (StrategyManager.instance.selectedPath != null && gameObject.activeInHierarchy && UIMasterController.instance.isBuilderPath)
        {
            //add a waypoint to the selected path
            Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit = new RaycastHit();
            // Raycasts against every layer, unlike the map-only mask used by the keybinds.
            if (Physics.Raycast(ray, out hit))
                StrategyManager.instance.selectedPath.AddWaypoint(hit.point);
        } else
        {
            if (UIMasterController.instance.isBuilderPath)
                AlertsPage.instance.showErrorNoPathSelected();
        }
    }
}
