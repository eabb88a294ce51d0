/*
 * A Unity component for one editable point on a path. It keeps an ordered list of waypoint
 * actions, draws an icon and a background icon for each around itself, and rebuilds those icons
 * whenever StrategyManager raises pathsChanged. Each frame it rescales with the camera zoom,
 * colours icons from the preview timeline, gathers validation errors into an alert and shows a
 * hold countdown. Touch gestures select it, open dialogs or drag it. A drag snaps the pointer hit
 * onto the NavMesh and moves the waypoint only while its neighbouring waypoints stay reachable.
 * Actions receive OnCreated when added or deserialized and OnDestroyed when removed or when the
 * waypoint itself is removed.
 */
using FullInspector;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;
using UnityEngine;

[PSSerializable(PSSerializationMode.OptIn)]
public class Waypoint : PSMonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by every waypoint. It records whether the pointer ray of the current
    /// drag hits the storey-switch layer, and OnGesturePanEnded clears it.
    /// </summary>
    static bool storeySwitchHover;
    const float size = 1.0f;
    /// <summary>
    /// Zoom value below which the waypoint is enlarged in Update: scale = 8 / zoom. For example,
    /// zoom 4 gives scale 2, before the map's gizmoScale is applied.
    /// </summary>
    const float minSizeCameraFactor = 8f;

    public TapGesture leftTap;
    public TapGesture rightTap;
    public TapGesture doubleTap;
    public SimplePanGesture leftPan;
    public SimplePanGesture rightPan;

	public TextMesh infoText;
	/// <summary>
	/// Counts down from infoShowTime + infoFadeTime (1 s). Update sets alpha = Clamp01(timer /
	/// 0.5), so the text stays opaque for 0.5 s and then fades out over the last 0.5 s.
	/// </summary>
	float infoFadeTimer = 0f;

    public TextMesh countDownText;

	// components
	internal new
		SpriteRenderer renderer;

    /// <summary>
    /// When this is non-null, Update appends it to the alert text on every frame.
    /// </summary>
    internal string timeLineErrors;

    Path _parent;
    public Path parent
    {
        get
        {
            // Resolved lazily from the transform parent and then cached. This requires the
            // waypoint to be a child of an object with a Path component.
            if (_parent == null)
                this._parent = transform.parent.GetComponent<Path>();
            return this._parent;
        }
    }

    public PlayerSide side
    {
        get
        {
            return parent.side;
        }
    }

    public bool isDragged
    {
        get; private set;
    }

    [PSSerialize]
    public PlayerBehaviour behaviour;

    public int actionCount
    {
        get { return this.actions.Count; }
    }
    
    /// <summary>
    /// Replaces the behaviour of this waypoint and of the following waypoints that share its old
    /// behaviour. It stops at the first waypoint with a different behaviour. For example, with
    /// behaviours A, A, B, A and this waypoint first, only the first two change.
    /// </summary>
    public void SetBehaviour(PlayerBehaviour newBehaviour)
    {
        PlayerBehaviour oldBehaviour = this.behaviour;
        List<Waypoint> waypoints = parent.waypoints;
        for (int i = waypoints.IndexOf(this); i < waypoints.Count; i++)
        {
            if (waypoints[i].behaviour != oldBehaviour)
                break;
            waypoints[i].behaviour = newBehaviour;
        }
    }

    [InspectorButton]
    void AddRotationAction()
    {
        this.AddAction(new WaypointActions.RotatePlayer());
    }

    [PSSerialize, ShowInInspector, Bindable, InspectorHeader("Actions")]
    List<WaypointAction> actions = new List<WaypointAction>();
    List<SpriteRenderer> actionIcons = new List<SpriteRenderer>();
    List<SpriteRenderer> actionBgIcons = new List<SpriteRenderer>();
    
    public SpriteRenderer iconTemplate;
    public SpriteRenderer iconBgTemplate;

    /// <summary>
    /// Returns the first action that is a T or a subclass of T, or null if there is none.
    /// </summary>
    public T GetAction<T>() where T : WaypointAction
    {
        foreach (WaypointAction a in actions)
            if (a is T)
                return (T)a;
        return null;
    }
    public bool HasAction<T>() where T : WaypointAction
    {
        foreach (WaypointAction a in actions)
            if (a is T)
                return true;
        return false;
    }

    /// <summary>
    /// The action's own placement rule is checked first, then the cap of eight, which shows a popup
    /// instead of adding. OnCreated runs after the add so that the action can attach its visuals to
    /// this waypoint. Icons are not rebuilt here; Update rebuilds them once the action count and
    /// icon count differ.
    /// </summary>
    public void AddAction(WaypointAction action)
    {
        if (!action.CanBePlaced(this))
            return;

        if (actions.Count >= 8)
        {
            UIPopupController.instance.ShowMaximumActionsReached();
            return;
        }

        actions.Add(action);
        action.OnCreated(this);

        StrategyManager.instance.OnPathChanged();
        StrategyManager.instance.InvalidateStrategy();

        parent.isPathDirty = true;
    }

    public bool RemoveAction(WaypointAction action)
    {
        // StrategyManager is notified only if the action was actually in the list, so removing an
        // unknown action is a no-op that returns false.
        bool isRemoved = actions.Remove(action);
        if (isRemoved) 
        {
            action.OnDestroyed();
            StrategyManager.instance.OnPathChanged();
            StrategyManager.instance.InvalidateStrategy();
        }
        return isRemoved;
    }

    public IEnumerable<WaypointAction> AllActions() 
    {
        // Returns the live list itself, so callers must not add or remove actions while they
        // enumerate it.
        return actions;
    }

    /// <summary>
    /// Lets every action tear down its visuals and detaches the pathsChanged handler that Awake
    /// attached. After this call the manager no longer calls RefreshActionIcons on this waypoint.
    /// </summary>
    internal void OnRemoved() 
    {
        foreach (WaypointAction action in actions)
        {
            action.OnDestroyed();
        }
        StrategyManager.instance.pathsChanged -= RefreshActionIcons;
    }

    [PSOnSerialized]
    void OnPSDeserialized() 
    {
        // Actions restored from serialized data have no link to a waypoint and no visuals until
        // OnCreated runs.
        foreach (WaypointAction action in actions) 
        {
            action.OnCreated(this);
        }

        // The coroutine is started on WaypointManager rather than on this component, and it waits
        // one frame before rebuilding the icons.
        WaypointManager.instance.StartCoroutine(RefreshActionIconsDelayed());
    }
    IEnumerator RefreshActionIconsDelayed()
    {
        yield return null;
        RefreshActionIcons();
    }

    /// <summary>
    /// Destroys all existing icons and then creates one icon and one background per action. They
    /// sit on a circle of local radius 0.6, the first at the top and each next one 45° clockwise,
    /// so eight actions fill the circle. For example, the third action at -90° lands at local (0.6,
    /// 0, 0).
    /// </summary>
    internal void RefreshActionIcons() 
    {
        foreach (SpriteRenderer sr in actionIcons)
        {
            Destroy(sr.gameObject);
        }
        actionIcons.Clear();

        foreach (SpriteRenderer sr in actionBgIcons)
        {
            Destroy(sr.gameObject);
        }
        actionBgIcons.Clear();

        float iconAngle = 0;
        for (int i = 0; i < actions.Count; i++)
        {
            WaypointAction action = actions[i];

            SpriteRenderer item = WaypointManager.instance.CreateIcon(action, iconTemplate);

            // The local position, rotation and scale are all overwritten right after reparenting,
            // so the world position kept by SetParent does not matter.
            item.transform.SetParent(transform, true);
            item.transform.localPosition = Quaternion.Euler(0, 0, iconAngle) * Vector3.up * 0.6f;
            item.transform.localRotation = Quaternion.identity;
            item.transform.localScale = Vector3.one * 0.22f;
            actionIcons.Add(item);

            SpriteRenderer itemBg = WaypointManager.instance.CreateBgIcon(action, iconBgTemplate);

            itemBg.transform.SetParent(transform, true);
            itemBg.transform.localPosition = Quaternion.Euler(0, 0, iconAngle) * Vector3.up * 0.6f;
            itemBg.transform.localRotation = Quaternion.identity;
            // The background is scaled larger than the icon (0.3 against 0.22), so it shows as a
            // ring around it.
            itemBg.transform.localScale = Vector3.one * 0.3f;
            actionBgIcons.Add(itemBg);

            iconAngle -= 45;

            // The action receives its icon only after the icon has been placed and scaled.
            action.OnIconGenerated(item.transform);
        }
    }

    // initialization
    protected override void Awake()
    {
        base.Awake();
        renderer = GetComponent<SpriteRenderer>();

        // textMaterial is static, so the first waypoint clones the area text material and every
        // later waypoint reuses that clone. Render queue 5001 is past Unity's Overlay queue of
        // 4000, so the countdown text is drawn after the standard queues.
        if (textMaterial == null)
        {
            textMaterial = Instantiate(StrategyManager.instance.areaTextMaterial);
            textMaterial.renderQueue = 5001;
        } 
        else
        {
            // A single shared material can hold only one texture, so an error is logged when a
            // countdown font's texture differs from the one already assigned.
            if (textMaterial.mainTexture != this.countDownText.font.material.mainTexture)
            {
                Debug.LogError("The font uses more then one texture!!!");
            }
        }
        textMaterial.mainTexture = countDownText.font.material.mainTexture;
        countDownText.GetComponent<MeshRenderer>().material = textMaterial;

        // This subscription is removed in OnRemoved.
        StrategyManager.instance.pathsChanged += RefreshActionIcons;
    }

    void Start()
    {
        // A left pan drags the waypoint and PanCompleted ends the drag. Taps select the waypoint
        // or open UI.
        leftPan.PanStarted += OnGesturePanStarted;

        leftPan.Panned += OnGesturePanned;
        leftPan.PanCompleted += OnGesturePanEnded;

        rightPan.PanStarted += RightPan_PanStarted;
        rightPan.Panned += RightPan_Panned;

        rightTap.Tapped += OnRightTap;

        leftTap.Tapped += OnLeftTap;

        doubleTap.Tapped += OnDoubleTap;

		// The info text starts fully transparent until ShowInfo restarts the fade timer.
		Color textColor = infoText.color;
		textColor.a = 0.0f;
		infoText.color = textColor;
    }

    #region Fields

    public new Collider collider;

    /// <summary>
    /// The sprite depends on side, which comes from the parent Path, so Update picks it the first
    /// time a parent is available.
    /// </summary>
    bool initialized = false;
    void InitializeWaypoint()
    {
        if (side == PlayerSide.CT)
        {
            renderer.sprite = WaypointManager.instance.waypointCT;
        }
        else
        {
            renderer.sprite = WaypointManager.instance.waypointT;
        }
    }

    public Transform progress;
    public Transform progressBg;

    static Material textMaterial;

    #endregion

    void Update()
    {
        if (!initialized && parent != null)
        {
            InitializeWaypoint();
            initialized = true;
        }

		if (infoFadeTimer > 0f) 
		{
			infoFadeTimer -= Time.deltaTime;

			Color textColor = this.infoText.color;
			textColor.a = Mathf.Clamp01((infoFadeTimer / infoShowTime));
			infoText.color = textColor;
		}

        // A smaller zoom value gives a larger waypoint. For example, zoom 2 gives scale 4, and any
        // zoom of 8 or more gives scale 1; both are then multiplied by the map's gizmoScale.
        float scale;
        if (CameraControl.instance.zoom < minSizeCameraFactor)
        {
                scale = minSizeCameraFactor / CameraControl.instance.zoom;
                if (MapManager.instance.currentMap != null)
                    scale *= MapManager.instance.currentMap.gizmoScale;
        }
        else
        {
            scale = 1;
            if (MapManager.instance.currentMap != null)
                scale *= MapManager.instance.currentMap.gizmoScale;
        }
        this.transform.localScale = new Vector3(scale, scale, 1f);
            
        // The alert state is cleared on every frame and rebuilt from the current action errors
        // below.
        this.alertWaypointIcon.SetActive(false);
        this.alertErrorIcon.SetActive(false);
        this.alertErrorText.text = string.Empty;

        // The collider is enabled only in builder path mode.
        this.collider.enabled = UIMasterController.instance.isBuilderPath;

        // The loop below indexes actionIcons[i] by action index, so the counts must match before
        // it runs. This catches, for example, an action added since the last rebuild.
        if(this.actions.Count != this.actionIcons.Count)
        {
            Debug.LogWarning("action icons dirty for some misterious reason", this.gameObject);
            this.RefreshActionIcons();
        }

        bool isValid = true;

        // If several events are active, the last action in the list sets the bar. For example,
        // length 10 and factor 0.3 give seconds = 7, shown as "Hold: 7".
        float? progress = null;
        float seconds = -1;
        for (int i = 0; i < actions.Count; i++)
        {
            WaypointAction action = actions[i];
            SpriteRenderer icon = actionIcons[i];

            TimeLineEventBase @event;
            bool isActive = false;

            if (PreviewManager.instance.actionToTimeLine.TryGetValue(action, out @event)) 
            {
                if (@event.isActive)
                {
                    isActive = true;
                    progress = @event.factor;
                    seconds = @event.length * (1 - @event.factor);
                }
            }
            
            if (isActive) icon.color = WaypointManager.instance.waypointIconActive;
            else icon.color = WaypointManager.instance.waypointIconNormal;
            
            string err;
            if (!action.IsValidAtWaypoint(this, out err))
            {
                // Each failing action contributes one line to the alert text.
                this.alertErrorText.text += err + '\n';
                isValid = false;
            }
            action.OnUpdate();
        }

        if (this.timeLineErrors != null)
        {
            this.alertErrorText.text += "\n" + this.timeLineErrors;
        }

        if (progress != null) {
            this.progress.gameObject.SetActive(true); 
            this.progressBg.gameObject.SetActive(true);
            // The bar's scale is derived from the background's scale and the event factor.
            this.progress.localScale = this.progressBg.localScale.Scaled(progress.Value, 1, 1);

            this.countDownText.gameObject.SetActive(true);
            this.countDownText.text = "Hold: " + seconds.ToString("F0");
        } else {
            this.progress.gameObject.SetActive(false); 
            this.progressBg.gameObject.SetActive(false);
            this.countDownText.gameObject.SetActive(false);
        }

        // The alert icon appears if any action failed IsValidAtWaypoint on this frame.
        if (isValid)
        {
            alertWaypointIcon.SetActive(false);
        }
        else
        {
            alertWaypointIcon.SetActive(true);
        }
    }

    public GameObject alertWaypointIcon;
    public GameObject alertErrorIcon;
    public TextMesh alertErrorText;

    // gesture actions
    void OnLeftTap(object sender, System.EventArgs e)
    {
        // The checks run in priority order. A pending path-target or position-target pick consumes
        // the tap first. Any other special mode ignores it. Builder path mode selects this
        // waypoint, and every other mode selects the whole path.
        if (EditorWaypointInput.selectTargetMode == EditorWaypointInput.TargetMode.Path)
        {
            EditorWaypointInput.instance.SelectTargetPath(this.parent);
        }
        else if (EditorWaypointInput.selectTargetMode == EditorWaypointInput.TargetMode.Position)
        {
            EditorWaypointInput.instance.SelectTargetPosition(this.transform.position);
        }
		else if (EditorWaypointInput.isInSpecialMode){
			return;
		}
        else if (UIMasterController.instance.isEditorBuilder && UIMasterController.instance.isBuilderPath)
        {
            StrategyManager.instance.selectedWaypoint = this;
        }
        else
        {
            StrategyManager.instance.selectedPath = this.parent;
        }
    }
    void OnDoubleTap(object sender, System.EventArgs e)
    {
        UIDialogController.instance.ShowPlayer();
    }
	void OnRightTap(object sender, System.EventArgs e)
	{
        // Selects the waypoint before opening the floater, so the edit UI works on this waypoint.
        StrategyManager.instance.selectedWaypoint = this;
		UIFloaterController.instance.ShowWaypointEdit_atMousePosition();
	}

	internal void OnGesturePanStarted(object sender, System.EventArgs e)
	{
        if (EditorWaypointInput.isInSpecialMode) {
            // do not allow dragging of waypoints in special mode
            return;
        }

		// Outside the editor builder a pan starts no drag. The strategy is invalidated before the
		// move begins.
		if (UIMasterController.instance.isEditorBuilder)
		{
            StrategyManager.instance.InvalidateStrategy();
            StrategyManager.instance.selectedPath = this.parent;
            StrategyManager.instance.selectedWaypoint = this;
			isDragged = true;
		}
	}

	internal	void OnGesturePanned(object sender, System.EventArgs e)
	{
		if (EditorWaypointInput.isInSpecialMode) {
			// do not allow dragging of waypoints in special mode
			return;
		}

		if (UIMasterController.instance.isEditorBuilder)
		{
			// The ray uses the mouse position rather than the gesture's own position.
			var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;

            // Hover is tracked separately so that a storey change happens only while the pointer
            // is over a storey switch.
            if (Physics.Raycast(ray, out hit, 1000f, Layers.StoreySwitch.layerMask)) {
                if (!storeySwitchHover) {
                    storeySwitchHover = true;
                }
            } else {
                storeySwitchHover = false;
            }

			if (Physics.Raycast(ray, out hit, 1000f, Layers.Map | Layers.StoreySwitch))
			{
                Vector3 snappedPosition;
                int levelId;
                // onlyCurrentStorey is false, so NavMesh areas of every storey are candidates, and
                // the waypoint gap is added to the height.
                if (SnapPositionToNavMesh(hit.point, false, out snappedPosition, out levelId, StrategyManager.instance.waypointGap))
                {
                    // The sibling index is the waypoint's position within its path.
                    int idx = this.transform.GetSiblingIndex();
                    // we hit the map
                    if (levelId != MapManager.instance.currentMap.currentStorey && storeySwitchHover) {
                        // change storey
                        MapManager.instance.currentMap.currentStorey = levelId;
                    }

                    // The move is rejected if it would break a link. The link from the previous
                    // waypoint is kept when that waypoint has a boost or teleport action or when a
                    // complete NavMesh path reaches the new spot. The link to the next waypoint is
                    // kept when this waypoint has a boost or teleport action or when a complete
                    // path reaches the next waypoint. A rejected frame leaves the position
                    // unchanged.
                    if (this.transform.parent.childCount > 1) {
                        bool allow = true;
                        if (idx > 0) {
                            allow = false;
                            var prev = this.transform.parent.GetChild(idx - 1).GetComponent<Waypoint>();
                            if (prev.HasAction<WaypointActions.BoostPlayer>() || prev.HasAction<WaypointActions.TeleportPlayer>()) {
                                allow = true;
                            }
                            if (!allow) {
                                Vector3 prevPos = prev.transform.position;
                                NavMeshPath path = new NavMeshPath();
                                if (NavMesh.CalculatePath(prevPos, snappedPosition, NavMesh.AllAreas, path)) {
                                    if (path.status == NavMeshPathStatus.PathComplete) {
                                        allow = true;
                                    }
                                }
                            }
                        }
                        if (allow && idx < this.transform.parent.childCount - 1) {
                            allow = false;
                            var next = this.transform.parent.GetChild(idx + 1).GetComponent<Waypoint>();
                            if (this.HasAction<WaypointActions.BoostPlayer>() || this.HasAction<WaypointActions.TeleportPlayer>()) {
                                allow = true;
                            }
                            if (!allow) {
                                Vector3 nextPos = next.transform.position;
                                NavMeshPath path = new NavMeshPath();
                                if (NavMesh.CalculatePath(snappedPosition, nextPos, NavMesh.AllAreas, path)) {
                                    if (path.status == NavMeshPathStatus.PathComplete) {
                                        allow = true;
                                    }
                                }
                            }
                        }
                        if (!allow) {
                            return;
                        }
                    }

                    // The hover marker follows the waypoint, and the path is flagged for
                    // recalculation.
                    this.transform.position = snappedPosition;

                    EditorInput.instance.waypointHover.position = this.transform.position;
                    parent.isPathDirty = true;
                }
			}
		}
		else
		{
            // drag the camera instead
            CameraControl.instance.LeftPan_OnPanned(sender, e);
		}
	}

	private void RightPan_PanStarted(object sender, System.EventArgs e)
	{
	}
	private void RightPan_Panned(object sender, System.EventArgs e)
	{
	}

    // calls the second SnapPositionToNavMesh with reasonable default values
    // position - position to snap to the NavMesh
    // onlyCurrentStorey - true if we shall only consider the Areas (layers) we are currently looking at
    // snappedPosition - out variable containing the found position on the NavMesh
    // returns true if a position on the NavMesh was found
    public static bool SnapPositionToNavMesh(Vector3 position, bool onlyCurrentStorey, out Vector3 snappedPosition) {
        int levelId;
        // The level id is discarded.
        return SnapPositionToNavMesh(position, onlyCurrentStorey, out snappedPosition, out levelId, StrategyManager.instance.waypointGap);
    }

    // pick a valid NavMesh position for the position we pass in
    // we use the Unity Sample method to snap the position to a position on NavMesh
    // because of our storey system we might need to consider Areas of other levels
    // position - position to snap to the NavMesh
    // onlyCurrentStorey - true if we shall only consider the Areas (layers) we are currently looking at
    // snappedPosition - out variable containing the found position on the NavMesh
    // levelId - out variable containing the level the hit point belongs to
    // gap - value to add to the y position of the calculated position
    // returns true if a position on the NavMesh was found
    public static bool SnapPositionToNavMesh(Vector3 position, bool onlyCurrentStorey, out Vector3 snappedPosition, out int levelId, float gap) {
        NavMeshHit nmHit;
        // Sampling is restricted to the visible storey's areas only in top-down view when
        // requested; otherwise it uses all areas.
        int mask = CameraControl.instance.topDownOn && onlyCurrentStorey ? MapManager.currentAreaMask : NavMesh.AllAreas;
        // Searches for the nearest NavMesh point within 2 units of the input position.
        if (NavMesh.SamplePosition(position, out nmHit, 2.0f, mask)) {
            snappedPosition = nmHit.position + Vector3.up * gap;
            // area mask 1 << 3 gives level 0, 1 << 4 gives level 1
            levelId = Mathf.RoundToInt(Mathf.Log(nmHit.mask, 2)) - 3;
            return true;
        }
        // On failure the level is -1 and the position is zero, so callers must check the return
        // value.
        levelId = -1;
        snappedPosition = Vector3.zero;
        return false;

    }

    void OnGesturePanEnded(object sender, System.EventArgs e)
	{
        // Clears the static hover flag so the next drag starts without a storey switch pending.
        storeySwitchHover = false;
        isDragged = false;
    }

	// Display information about the path attached to the waypoint
	public void ShowInfo(string info)
	{
		this.infoText.text = info;
		this.ResetInfoTimer();
	}

	const float infoShowTime = .5f;
	const float infoFadeTime = .5f;

	// Reset the decay timer
	public void ResetInfoTimer()
	{
		// The timer is 0.5 + 0.5 = 1 s, so the text stays opaque for 0.5 s and then fades.
		infoFadeTimer = infoShowTime + infoFadeTime;
	}
}
