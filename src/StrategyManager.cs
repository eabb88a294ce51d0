/*
 * Keeps the strategy editor's scene objects in place: player paths under the "CT" and "T" child
 * containers, annotation areas under "Annotations", callouts under "Callouts", and the current
 * selection of path, waypoint, area and callout. Awake publishes the singleton, caches those
 * containers, gives the path materials to DrawLine and registers prefabs and converters with the
 * serializer helper that Serialize and Deserialize use. The selection setters recolour items and
 * raise change events. Adding or removing a path defers selection or renaming by a frame through
 * coroutines, then raises pathsChanged. Deserializing clears every container, rebuilds the
 * strategy from text, loads its map, selects a first path and raises all change events.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Collections.Generic;
using FullSerializer;
using FullInspector;
using FullInspector.Internal;

public class StrategyManager : PSMonoBehaviour
{
    public GameObject waypointPrefab;
    public GameObject areaPrefab;
    public GameObject calloutPrefab;

    /// <summary>
    /// Assigned by DeserializeCoroutine from the serialized text; Serialize reads it, and
    /// InvalidateStrategy, which AddPath and RemoveSelectedPath call, writes to it directly.
    /// </summary>
    [NonSerialized]
    [ShowInInspector]
    internal Strategy strategy;

    /// <summary>
    /// Cached in Awake from the children named "CT" and "T"; GetPaths and AddPath pick one of the
    /// two by side.
    /// </summary>
    Transform ctPaths;
    Transform tPaths;

    public Color pathEffectColor;
    /// <summary>
    /// Used only for waypoints on the selected path; waypoints of other paths get a colour derived
    /// from their path's player colour in RefreshWaypointColors.
    /// </summary>
    public SelectableColor waypointColor;
    public AreaColor areaSpawnColor;
    public AreaColor areaAnnotationColor;
    public AreaColor areaBombColor;
    public SelectableColor calloutColor;

    public UnityEngine.TextGenerationSettings textSettings;
    public Material areaTextMaterial;

    public TextAsset mapToLoad;

    public Material pathNormal;
    public Material pathFast;
    public Material pathCautious;
    public Material pathTeleport;
    public Material pathBoost;

    /// <summary>
    /// Backing delegate for selectedPathChanged, raised by the selectedPath setter,
    /// RaiseSelectedPathChangedEvent and StrategyChanged.
    /// </summary>
    Action _selectedPathChanged;

    public event Action pathsChanged;
    /// <summary>
    /// The add accessor calls the new handler at once, so a subscriber syncs with the current
    /// selection without waiting for a change; handlers must therefore cope with selectedPath being
    /// null.
    /// </summary>
    public event Action selectedPathChanged
    {
        add
        {
            _selectedPathChanged += value;
            value(); // call immediately
        }

        remove
        {
            _selectedPathChanged -= value;
        }
    }
    public event Action selectedAreaChanged;
    public event Action selectedCalloutChanged;

    public event Action onStrategyWillUnload;
    public event Action onStrategyChanged;

    /// <summary>
    /// Defaults apply until the inspector overrides them; normal and selected differ only in alpha,
    /// 50 versus 100 out of 255.
    /// </summary>
    public class SelectableColor
    {
        public Color normal = new Color32(255, 0, 255, 50);
        public Color selected = new Color32(255, 0, 255, 100);
    }
    /// <summary>
    /// Adds a text colour to the normal and selected pair; selectedArea uses each area's own
    /// palette through GetColor.
    /// </summary>
    public class AreaColor
    {
        public Color normal = new Color32(255, 0, 255, 50);
        public Color selected = new Color32(255, 0, 255, 100);
        public Color text = new Color32(255, 0, 0, 255);
    }

    public float noteGap = 0.3f;
    public float lineGap = 0.3f;
    public float areaGap = 0.3f;
    public float areaTextGap = 0.3f;
    public float waypointGap = 0.3f;

    /// <summary>
    /// Set in Awake, so if several managers wake, the last one wins.
    /// </summary>
    public static StrategyManager instance { get; private set; }

    Path _selectedPath;
    Waypoint _selectedWaypoint;
    Area _selectedArea;
    Callout _selectedCallout;

    /// <summary>
    /// Destroy only takes effect at the end of the frame, so GetCallouts still returns these
    /// callouts until then.
    /// </summary>
    internal void DeleteAllNotes()
    {
        foreach (Callout callout in GetCallouts())
        {
            UnityEngine.Object.Destroy(callout.gameObject);
        }
    }

    /// <summary>
    /// Yields CT before T; GetAllPaths and the renaming in RemoveSelectedPathCoroutine both follow
    /// this order.
    /// </summary>
    IEnumerable<Transform> allPathContainers()
    {
        yield return ctPaths;
        yield return tPaths;
    }

    public Path selectedPath
    {
        get { return _selectedPath; }
        set
        {
            // Runs before the equality check, so picking the already selected path in the top-down
            // editor viewer still turns on camera following.
            if (UIMasterController.instance.isEditorViewer)
            {
                if (CameraControl.instance.topDownOn)
                {
                    PreviewManager.instance.followCamera = true;
                }
            }
 
            // Reassigning the same path raises no events and leaves colours untouched.
            if (_selectedPath == value) { return; }
            var lastSelectedPath = _selectedPath;
            _selectedPath = value;
            // If we are changing paths, and our currently selected waypoint is on a path that's no longer selected,
            // just clear out the selected waypoint. Definitely want to do this before _selectedPathChanged is raised.
            if (selectedWaypoint != null && selectedWaypoint.parent != value)
            {
                // Goes through the property with null, which does not re-enter this setter and
                // only refreshes colours.
                selectedWaypoint = null;
            }
            if (value != null)
            {
                // If the chosen path sits in a hidden container, its visibility setting is turned
                // on, saved through KeyBindings.Serialize, and both the edit container and the
                // preview container are shown.
                if (value.transform.parent.name.Equals("CT") && !KeyBindings.instance.showCtPaths)
                {
                    KeyBindings.instance.showCtPaths = true;
                    KeyBindings.instance.Serialize();
                    transform.Find("CT").gameObject.SetActive(true);
                    PreviewManager.instance.ctContainer.gameObject.SetActive(true);
                }
                else if (value.transform.parent.name.Equals("T") && !KeyBindings.instance.showTPaths)
                {
                    KeyBindings.instance.showTPaths = true;
                    KeyBindings.instance.Serialize();
                    transform.Find("T").gameObject.SetActive(true);
                    PreviewManager.instance.tContainer.gameObject.SetActive(true);
                }
                // The new path and the previous one both notify isSelected and mark their
                // rendering dirty, so each redraws in its own state.
                value.NotifyPropertyChanged("isSelected");
                value.isPathRenderDirty = true;
            }
            if (lastSelectedPath != null)
            {
                lastSelectedPath.NotifyPropertyChanged("isSelected");
                lastSelectedPath.isPathRenderDirty = true;
            }

            // Raised after _selectedPath holds the new value, so handlers read the new selection.
            if (_selectedPathChanged != null) { _selectedPathChanged(); }

            RefreshWaypointColors();
        }
    }

    // Needed to work around a bug in Unity's recompiling process where Awake() and OnDestroy() don't get called after a
    // recompile. The SelectPlayer script being deactivated then "stuck", and the editor only got out of that state
    // when we raised the _selectedPathChanged event ourselves.
    internal void RaiseSelectedPathChangedEvent()
    {
        if (_selectedPathChanged != null) { _selectedPathChanged(); }
    }

    public Waypoint selectedWaypoint
    {
        get { return _selectedWaypoint; }
        set
        {
            // Stored before the path switch, so when the selectedPath setter checks
            // selectedWaypoint.parent against the new path they match and the waypoint stays
            // selected.
            _selectedWaypoint = value;
            if (value != null && selectedPath != value.parent)
            {
                selectedPath = value.parent;
            }
            RefreshWaypointColors();
        }
    }

    /// <summary>
    /// Visits every path in both containers, including hidden ones, and recolours all waypoints
    /// from the current selection fields.
    /// </summary>
    internal void RefreshWaypointColors()
    {
        foreach (var path in GetAllPaths())
        {
            foreach (var waypoint in path.waypoints)
            {
                if (_selectedPath == path)
                {
                    if (_selectedWaypoint == waypoint) 
                    {
                        waypoint.renderer.color = waypointColor.selected;
                    }
                    else
                    {
                        waypoint.renderer.color = waypointColor.normal;
                    }
                }
                else
                {
                    // Waypoints of unselected paths are paler versions of the player colour: for
                    // lightness 0.5 and saturation 0.8 the result is lightness 0.7 and saturation
                    // 0.45.
                    ColorHSL c = path.playerColor;
                    c.l += 0.2f;
                    c.s -= 0.35f;
                    waypoint.renderer.color = c;
                }
            }
        }
    }

    public Area selectedArea
    {
        get { return _selectedArea; }
        set
        {
            // Setting the same area again resets it to normal and then to selected, so it ends up
            // selected and the event still fires.
            if (_selectedArea != null)
            {
                _selectedArea.color = _selectedArea.GetColor().normal;
            }

            _selectedArea = value;

            if (_selectedArea != null)
            {
                _selectedArea.color = _selectedArea.GetColor().selected;
            }

            if (selectedAreaChanged != null) { selectedAreaChanged(); }
        }
    }

    public Callout selectedCallout
    {
        get { return _selectedCallout; }

        set
        {
            // Callouts all share calloutColor, unlike areas, which each have their own palette.
            if (_selectedCallout != null)
            {
                _selectedCallout.GetComponent<SpriteRenderer>().color = calloutColor.normal;
            }

            _selectedCallout = value;

            if (_selectedCallout != null) {
                _selectedCallout.GetComponent<SpriteRenderer>().color = calloutColor.selected;
            }

            if (selectedCalloutChanged != null) { selectedCalloutChanged(); }
        }
    }

    public List<Path> GetPaths(PlayerSide side)
    {
        // Results follow child order, and that index is the player index that KillTarget actions
        // store as playerId.
        Transform container = (side == PlayerSide.CounterTerrorist) ? ctPaths : tPaths;
        List<Path> paths = new List<Path>();

        for (int i = 0; i < container.childCount; ++i)
        {
            Transform playerTrans = container.GetChild(i);
            if (playerTrans.gameObject != null)
            {
                paths.Add(playerTrans.GetComponent<Path>());
            }
        }

        return paths;
    }

    /// <summary>
    /// Paths come back CT first, then T; with ignoreInactive set, a hidden container is skipped
    /// entirely.
    /// </summary>
    public List<Path> GetAllPaths(bool ignoreInactive = false)
    {
        List<Path> paths = new List<Path>();
        
        foreach(Transform container in allPathContainers())
        { 
            if (ignoreInactive && !container.gameObject.activeSelf) 
            {
                continue;
            }

            for (int i = 0; i < container.childCount; ++i)
            {
                Transform playerTrans = container.GetChild(i);
                if (playerTrans.gameObject != null)
                {
                    paths.Add(playerTrans.GetComponent<Path>());
                }
            }
        }

        return paths;
    }

    public List<Area> GetAnnotations()
    {
        List<Area> annotationAreas = new List<Area>();
        for (int i = 0; i < annotations.childCount; ++i)
        {
            Transform areaTrans = annotations.GetChild(i);
            if (areaTrans.gameObject != null)
            {
                annotationAreas.Add(areaTrans.GetComponent<Area>());
            }
        }

        return annotationAreas;
    }

    public List<Callout> GetCallouts()
    {
        List<Callout> calloutList = new List<Callout>();
        for (int i = 0; i < callouts.childCount; ++i)
        {
            Transform calloutTrans = callouts.GetChild(i);
            if (calloutTrans.gameObject != null)
            {
                calloutList.Add(calloutTrans.GetComponent<Callout>());
            }
        }

        return calloutList;
    }

    /// <summary>
    /// Yields lazily, annotations first and then the map's own areas, so MapManager must have a
    /// current map when this is enumerated.
    /// </summary>
    public IEnumerable<Area> GetAllAreas()
    {
        foreach (var area in GetAnnotations())
        {
            yield return area;
        }

        foreach (var mapItem in MapManager.instance.currentMap.AllMapItems())
        {
            if (mapItem is Area)
            {
                yield return (Area)mapItem;
            }
        }
    }

    /// <summary>
    /// Parented with worldPositionStays true, then snapped to the given position; selecting it
    /// restores the previous callout's normal colour.
    /// </summary>
    public void AddCallout(Vector3 position, string text, string link)
    {
        GameObject calloutObject = UnityEngine.Object.Instantiate(calloutPrefab);
        Callout callout = calloutObject.GetComponent<Callout>();
        calloutObject.transform.SetParent(callouts, true);
        callout.Snap(position);
        callout.text = text;
        callout.link = link;

        selectedCallout = callout;
    }

    /// <summary>
    /// The area is placed one unit above the given point with identity rotation, and Regenerate is
    /// called once it is in place.
    /// </summary>
    public void AddAnnotation(Vector3 position)
    {
        GameObject areaObject = UnityEngine.Object.Instantiate(areaPrefab);
        Area area = areaObject.GetComponent<Area>();
        areaObject.transform.SetParent(annotations, true);
        areaObject.transform.position = position + new Vector3(0f, 1f, 0f);
        areaObject.transform.rotation = Quaternion.identity;
        area.Regenerate();
        area.editable = true;

        instance.selectedArea = area;
        area.editable = true;
    }

    //instance management
    protected override void Awake()
    {
        base.Awake();
        instance = this;

        ctPaths = transform.Find("CT");
        tPaths = transform.Find("T");
        annotations = transform.Find("Annotations");
        callouts = transform.Find("Callouts");

        // Materials go to DrawLine in the fixed order normal, fast, cautious, teleport, boost.
        DrawLine.instance.lineMaterials = new Material[] { pathNormal, pathFast,
                                                           pathCautious, pathTeleport, pathBoost };

        PSRuntimeSerializerHelper.RegisterPrefab(typeof(Waypoint), waypointPrefab);
        PSRuntimeSerializerHelper.RegisterPrefab(typeof(Area), areaPrefab);
        PSRuntimeSerializerHelper.RegisterPrefab(typeof(Callout), calloutPrefab);

        PSRuntimeSerializerHelper.serializer.AddConverter(new WeaponConverter());
        PSRuntimeSerializerHelper.serializer.AddConverter(new KatanaColorConverter());
    }

    // Use this for initialization
    void Start()
    {
        MapManager.instance.mapLoaded += MapManager_mapLoaded;
    }

    /// <summary>
    /// On every map load, new or not, all annotation areas are reset to the normal annotation
    /// colour, which also clears any highlight left from a selection.
    /// </summary>
    void MapManager_mapLoaded(bool newMap)
    {
        foreach (Area area in GetAnnotations())
        {
            area.color = areaAnnotationColor.normal;
        }
    }

    /// <summary>
    /// Each side holds at most five paths; further calls do nothing.
    /// </summary>
    public void AddPath(PlayerSide side)
    {
        Transform container = (side == PlayerSide.CounterTerrorist) ? ctPaths : tPaths;
        if (container.childCount >= 5) { return; }
                
        var isFirstPath = container.childCount == 0;
        KatanaColor newPlayerColor = null;
        // Picks the first of the five player colours that no path on this side uses: with colours
        // 0 and 2 taken, t=0 is found, t=1 is free, and colour 1 is chosen. If all five are taken,
        // newPlayerColor stays null.
        for (int t = 0; t < 5; ++t)
        {
            var paths = GetPaths(side);
            var foundExistingPathWithSameColor = false;
            foreach(var path in paths)
            {
                if (path.defaultPlayerSettings.playerColor == StaticData.instance.playerColors[t])
                {
                    foundExistingPathWithSameColor = true;
                    break;
                }
            }
            if (!foundExistingPathWithSameColor)
            {
                newPlayerColor = StaticData.instance.playerColors[t];
                break;
            }            
        }

        int playerCount = container.childCount;
        // Named by position, so the third path becomes "Player 3"; RemoveSelectedPathCoroutine
        // renumbers names after a deletion.
        GameObject playerObject = new GameObject("Player " + (playerCount + 1));
        playerObject.transform.parent = container;
        Path playerPath = playerObject.AddComponent<Path>();
        playerPath.defaultPlayerSettings.playerColor = newPlayerColor;

        // The first Terrorist path starts with the bomb; RemoveSelectedPathCoroutine passes it on
        // if that path is deleted.
        if (isFirstPath && side == PlayerSide.Terrorist)
        {
            playerPath.defaultPlayerSettings.hasBomb = true;
        }

        StartCoroutine(SelectPathDelayed(playerPath));

        InvalidateStrategy();
    }

    IEnumerator SelectPathDelayed(Path newPath)
    {
        yield return null; // wait a frame; otherwise this delete would cause the previously selected object after this to be instantly deselected
        selectedPath = newPath;
        if (pathsChanged != null)
        {
            pathsChanged();
        }
    }

    /// <summary>
    /// The strategy is invalidated at once, while the deletion itself runs over the following
    /// frames in the coroutine.
    /// </summary>
    public void RemoveSelectedPath()
    {
        StartCoroutine(RemoveSelectedPathCoroutine());
        instance.InvalidateStrategy();
    }

    IEnumerator RemoveSelectedPathCoroutine()
    {
        if (selectedPath == null)
        {
            Debug.Log("No path is selected");
            yield break;
        }
        Path pathToDelete = selectedPath;
        // Selection is cleared first, which also clears the selected waypoint and raises
        // selectedPathChanged before anything is destroyed.
        selectedPath = null;

        PlayerSide pathSide = pathToDelete.side;
        List<Path> pathsOnThatSide = GetPaths(pathSide);
        int pathIndex = pathsOnThatSide.IndexOf(pathToDelete);

        PlayerSide otherSide = (pathSide == PlayerSide.CounterTerrorist) ? PlayerSide.Terrorist :
                                                                           PlayerSide.CounterTerrorist;
        List<Path> pathsOnOtherSide = GetPaths(otherSide);
        // KillTarget actions on the other side refer to targets by index on this side, so they are
        // shifted: deleting index 1 of three turns target 1 into -1, target 2 into 1, and leaves
        // target 0 alone.
        foreach (Path pathOnOtherSide in pathsOnOtherSide)
        {
            foreach (Waypoint waypoint in pathOnOtherSide.waypoints)
            {
                foreach (WaypointAction waypointAction in waypoint.AllActions())
                {
                    if (waypointAction is WaypointActions.KillTarget)
                    {
                        WaypointActions.KillTarget killAction = (WaypointActions.KillTarget)waypointAction;
                        if (killAction.playerId == pathIndex)
                        {
                            killAction.playerId = -1;
                        }
                        else if (killAction.playerId > pathIndex)
                        {
                            killAction.playerId -= 1;
                        }
                    }
                }
            }
        }

        // Transfer bomb
        if (pathSide == PlayerSide.Terrorist && pathToDelete.defaultPlayerSettings.hasBomb && pathsOnThatSide.Count > 1)
        {
            // The bomb moves to the first remaining path: index 1 if the deleted path was index 0,
            // otherwise index 0.
            if (pathIndex == 0)
            {
                pathsOnThatSide[1].defaultPlayerSettings.hasBomb = true;
            }
            else
            {
                pathsOnThatSide[0].defaultPlayerSettings.hasBomb = true;
            }
        }

        // WillBeRemoved is called while the path still exists, before Destroy takes effect at the
        // end of the frame.
        pathToDelete.WillBeRemoved();
                
        UnityEngine.Object.Destroy(pathToDelete.gameObject);

        // Give one frame for OnDisable and OnDestroy to be called on children objects
        // Renaming children later on will fail if OnDestroy hasn't been called on the PlayerMovement script,
        // because that script uses the player number for color... (see DrawOrderMap)
        yield return null;

        foreach (Transform sourceTransform in allPathContainers())
        {
            
            // Only visible containers are renumbered; for a side left with "Player 1" and "Player
            // 3", they become "Player 1" and "Player 2".
            if (!sourceTransform.gameObject.activeSelf)
            {
                continue;
            }

            int numChildren = sourceTransform.childCount;
            for (int i = 0; i < numChildren; ++i)
            {
                Transform child = sourceTransform.GetChild(i);
                child.gameObject.name = "Player " + (i + 1);
            }
        }

        if (pathsChanged != null)
        {
            pathsChanged();
        }
    }

    public void RemoveSelectedArea()
    {
        if (selectedArea == null)
        {
            Debug.Log("No area is selected");
            return;
        }
        
        // Destroy is deferred to the end of the frame, so the setter below can still recolour the
        // old area before it goes away.
        UnityEngine.Object.Destroy(selectedArea.gameObject);
        selectedArea = null;
    }

    //should be called when a path changes (color, adding/remove waypoint)
    public void OnPathChanged()
    {
        if (pathsChanged != null)
        {
            pathsChanged();
        }
    }

    /// <summary>
    /// Raises property-changed for each listed roster property on every path, so bound UI reads
    /// them again without any value changing.
    /// </summary>
    public void OnRefreshPreviewRoster()
    {
        foreach (var path in GetAllPaths())
        {
            path.NotifyPropertyChanged("isDead");
            path.NotifyPropertyChanged("hasHostage");
            path.NotifyPropertyChanged("hasBomb");
            path.NotifyPropertyChanged("currentBehaviourNormal");
            path.NotifyPropertyChanged("currentBehaviourCautious");
            path.NotifyPropertyChanged("currentBehaviourFast");
            path.NotifyPropertyChanged("grenade1");
            path.NotifyPropertyChanged("grenade2");
            path.NotifyPropertyChanged("grenade3");
            path.NotifyPropertyChanged("grenade4");
        }
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, so the setter below can still recolour the old
    /// callout before it goes away.
    /// </summary>
    public void RemoveSelectedCallout()
    {
        if (selectedCallout == null)
        {
            Debug.Log("No callout is selected");
            return;
        }

        UnityEngine.Object.Destroy(selectedCallout.gameObject);
        selectedCallout = null;
    }

    /// <summary>
    /// Serializes the strategy with this transform passed alongside it, and logs the text.
    /// </summary>
    public string Serialize()
    {
        string result = PSRuntimeSerializerHelper.Serialize(strategy, transform);
        Debug.Log("ser: " + result);

        return result;
    }
    /// <summary>
    /// Returns the Coroutine, so a caller can yield on it until the map is loaded and a path is
    /// selected.
    /// </summary>
    public Coroutine Deserialize(string content)
    {
        return StartCoroutine(DeserializeCoroutine(content));
    }

    /// <summary>
    /// Raises onStrategyWillUnload, lets each path run WillBeRemoved, then destroys every
    /// grandchild of this object, so the CT, T, Annotations and Callouts containers stay while
    /// their contents are removed.
    /// </summary>
    public void ClearStrategyData()
    {
        if (onStrategyWillUnload != null)
        {
            onStrategyWillUnload();
        }

        foreach (var path in GetAllPaths())
        {
            path.WillBeRemoved();
        }

        for (int i = 0; i < transform.childCount; ++i)
        {
            Transform container = transform.GetChild(i);
            for (int j = 0; j < container.childCount; ++j)
            {
                Transform child = container.GetChild(j);
                Destroy(child.gameObject);
            }
        }
    }

    /// <summary>
    /// Sets isValid to false and notifies listeners through NotifyPropertyChanged.
    /// </summary>
    internal void InvalidateStrategy()
    {
        strategy.isValid = false;
        strategy.NotifyPropertyChanged("isValid");
        Debug.Log("invalidate strategy");
    }

    /// <summary>
    /// Sets isPathDirty on every path in both containers, hidden ones included.
    /// </summary>
    internal void MarkAllPathsDirty()
    {
        foreach (var path in GetAllPaths())
        {
            path.isPathDirty = true;
        }
    }

    /// <summary>
    /// Both are set in Awake from the children named "Annotations" and "Callouts".
    /// </summary>
    internal Transform annotations { get; private set; }
    internal Transform callouts { get; private set; }

    IEnumerator DeserializeCoroutine(string content)
    {
        yield return null;
        // ClearStrategyData is called one frame after the request.
        ClearStrategyData();

        // Waits so the Destroy calls from ClearStrategyData complete; otherwise old children would
        // still count in GetPaths and in the new paths' positions.
        yield return null;

        Debug.Log("deserialize: " + content);

        strategy = PSRuntimeSerializerHelper.Deserialize<Strategy>(content, transform);
        // Waits for the strategy's map to finish loading, then one more frame, before it reads the
        // rebuilt paths.
        yield return MapManager.instance.LoadMap(strategy.map, false);
        yield return null;

        // A local list that shadows the ctPaths field; a CT path is selected first, otherwise the
        // first T path, otherwise nothing.
        var ctPaths = GetPaths(PlayerSide.CounterTerrorist);
        if (ctPaths.Count > 0)
        {
            selectedPath = ctPaths[0];
        }
        else
        {
            var tPaths = GetPaths(PlayerSide.Terrorist);
            if (tPaths.Count > 0)
            {
                selectedPath = tPaths[0];
            }
        }
        StrategyChanged();
    }

    /// <summary>
    /// Raises pathsChanged, then onStrategyChanged, then selectedPathChanged, so selection handlers
    /// run after the path and strategy listeners.
    /// </summary>
    internal void StrategyChanged()
    {
        if (pathsChanged != null) { pathsChanged(); }
        if (onStrategyChanged != null) { onStrategyChanged(); }
        if (_selectedPathChanged != null) { _selectedPathChanged(); }
    }
}
