using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UnityEngine;

// One player's route ("Player N" under StrategyManager/CT or /T): the waypoints are its child objects, in order;
// its side is the container's. It draws its line through DrawLine: isPathDirty rebuilds the points from the
// waypoints, isPathRenderDirty only redraws them (colour, selection, zoom).
[PSSerializable(PSSerializationMode.OptIn)]
public class Path : PSMonoBehaviour, INotifyPropertyChanged
{
	[PSSerialize]
	public Player defaultPlayerSettings = new Player();

	// Written with the path; each waypoint comes back as a child of this path through its own go_path,
	// so the setter has nothing to keep.
	[PSSerialize]
	List<Waypoint> serializedWaypoints
	{
		get { return waypoints; }
		set { }
	}

	public bool isPathDirty;
	public bool isPathRenderDirty;

	public int nearestControlPointIndex { get; private set; }

	readonly DrawLine.Line line = new DrawLine.Line();
	Player tempSettings;

	/// <summary>
	/// Rebuilt on every read from the current children in sibling order, skipping children without
	/// a Waypoint. Editing the returned list does not change the path.
	/// </summary>
	public List<Waypoint> waypoints
	{
		get
		{
			var result = new List<Waypoint>();
			foreach (Transform child in transform)
			{
				var waypoint = child.GetComponent<Waypoint>();
				if (waypoint != null)
					result.Add(waypoint);
			}
			return result;
		}
	}

	public PlayerSide side
	{
		// Any parent not named "CT" counts as Terrorist.
		get { return transform.parent.name == "CT" ? PlayerSide.CounterTerrorist : PlayerSide.Terrorist; }
	}

	public Color playerColor
	{
		// Falls back to white when no colour is set.
		get { return defaultPlayerSettings.playerColor != null ? defaultPlayerSettings.playerColor.color : Color.white; }
	}

	public string pathName
	{
		get { return gameObject.name; }
	}

	#region Bindable roster values
	[Bindable]
	public bool isSelected
	{
		get { return StrategyManager.instance.selectedPath == this; }
	}

	// The values below are the preview player's while the preview runs, the path's own settings otherwise.
	Player currentPlayer
	{
		get
		{
			PlayerPreview preview;
			if (PreviewManager.instance != null && PreviewManager.instance.players.TryGetValue(this, out preview))
				return preview.player;
			return defaultPlayerSettings;
		}
	}

	[Bindable]
	public bool isDead
	{
		get
		{
			PlayerPreview preview;
			return PreviewManager.instance != null && PreviewManager.instance.players.TryGetValue(this, out preview) && preview.isDead;
		}
	}

	[Bindable]
	public bool hasHostage { get { return currentPlayer.hasHostage; } }
	[Bindable]
	public bool hasBomb { get { return currentPlayer.hasBomb; } }
	[Bindable]
	public bool currentBehaviourNormal { get { return currentPlayer.behaviour == PlayerBehaviour.Normal; } }
	[Bindable]
	public bool currentBehaviourCautious { get { return currentPlayer.behaviour == PlayerBehaviour.Cautious; } }
	[Bindable]
	public bool currentBehaviourFast { get { return currentPlayer.behaviour == PlayerBehaviour.Fast; } }
	[Bindable]
	public Weapon grenade1 { get { return Grenade(0); } }
	[Bindable]
	public Weapon grenade2 { get { return Grenade(1); } }
	[Bindable]
	public Weapon grenade3 { get { return Grenade(2); } }
	[Bindable]
	public Weapon grenade4 { get { return Grenade(3); } }

	Weapon Grenade(int slot)
	{
		// Slots past the carried grenades read as null.
		List<Weapon> grenades = currentPlayer.layout.grenades;
		return slot < grenades.Count ? grenades[slot] : null;
	}
	#endregion

	public event PropertyChangedEventHandler PropertyChanged;

	public void NotifyPropertyChanged(string propertyName)
	{
		if (PropertyChanged != null)
			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
	}

	protected override void Awake()
	{
		base.Awake();
		// The side is read from the parent here, so the path must already sit under its team
		// container.
		defaultPlayerSettings.side = side;
		isPathDirty = true;
	}

	/// <summary>
	/// The line is registered only while enabled and hidden when disabled. Enabling forces a
	/// redraw.
	/// </summary>
	void OnEnable()
	{
		DrawLine.instance.lines.Add(line);
		isPathRenderDirty = true;
	}

	void OnDisable()
	{
		DrawLine.instance.lines.Remove(line);
		line.Hide();
	}

	void LateUpdate()
	{
		// Each flag is cleared before its work. A rebuild of the points always forces a redraw as
		// well.
		if (isPathDirty)
		{
			isPathDirty = false;
			DrawLine.Preprocess(line, LinePoints());
			isPathRenderDirty = true;
		}
		if (isPathRenderDirty)
		{
			isPathRenderDirty = false;
			ColorHSL color = playerColor;
			// Unselected paths are drawn lighter and paler: lightness +0.2, saturation -0.35.
			if (!isSelected)
			{
				color.l += 0.2f;
				color.s -= 0.35f;
			}
			line.colorBase = color;
			line.colorEffect = StrategyManager.instance.pathEffectColor;
			line.Draw();
		}
	}

	// The line as runs of one material (DrawLine's lineMaterials: normal, fast, cautious, teleport, boost).
	List<List<DrawLine.Point>> LinePoints()
	{
		var runs = new List<List<DrawLine.Point>>();
		List<Waypoint> list = waypoints;
		// One segment per pair of consecutive waypoints, each taking the material of its starting
		// waypoint. Fewer than two waypoints give no runs.
		for (int i = 0; i < list.Count - 1; i++)
		{
			int materialId = LineMaterial(list[i]);
			List<DrawLine.Point> run = runs.Count > 0 ? runs[runs.Count - 1] : null;
			// A segment that continues the last run skips its first point, since that point equals
			// the run's end. A new run repeats it, so runs meet. For example, normal, normal, fast
			// gives one normal run of two segments and one fast run.
			bool continues = run != null && run[0].materialId == materialId;
			if (!continues)
			{
				run = new List<DrawLine.Point>();
				runs.Add(run);
			}
			foreach (Vector3 point in SegmentPoints(list[i], list[i + 1]).Skip(continues ? 1 : 0))
				run.Add(new DrawLine.Point(point, materialId, false));
		}
		return runs;
	}

	static int LineMaterial(Waypoint waypoint)
	{
		// Teleport wins over boost. Ids 3 and 4 come after the behaviour values 0 to 2.
		if (waypoint.HasAction<WaypointActions.TeleportPlayer>())
			return 3;
		if (waypoint.HasAction<WaypointActions.BoostPlayer>())
			return 4;
		return (int)waypoint.behaviour;
	}

	static bool JumpsToNext(Waypoint waypoint)
	{
		return waypoint.HasAction<WaypointActions.TeleportPlayer>() || waypoint.HasAction<WaypointActions.BoostPlayer>();
	}

	// The way from one waypoint to the next: over the NavMesh, or straight when the player is teleported or boosted.
	static Vector3[] SegmentPoints(Waypoint from, Waypoint to)
	{
		Vector3 start = from.transform.position, end = to.transform.position;
		var navPath = new NavMeshPath();
		// A straight line is used for jumps, or when no path with at least two corners is found.
		// Unlike IsReachable, there is no complete-path check here.
		if (!JumpsToNext(from) && NavMesh.CalculatePath(start, end, NavMesh.AllAreas, navPath) && navPath.corners.Length >= 2)
			return navPath.corners;
		return new[] { start, end };
	}

	static bool IsReachable(Waypoint from, Vector3 position)
	{
		if (JumpsToNext(from))
			return true;
		var navPath = new NavMeshPath();
		// Only a complete NavMesh path counts; a waypoint with a jump reaches any position.
		return NavMesh.CalculatePath(from.transform.position, position, NavMesh.AllAreas, navPath) && navPath.status == NavMeshPathStatus.PathComplete;
	}

	// Adds a waypoint at the end, snapped onto the NavMesh. The first one must lie in the side's spawn area,
	// the others must be reachable from the last one.
	public void AddWaypoint(Vector3 worldPos)
	{
		Vector3 position;
		if (!Waypoint.SnapPositionToNavMesh(worldPos, true, out position))
		{
			AlertsPage.instance.showErrorTeleportToFar();
			return;
		}
		List<Waypoint> list = waypoints;
		if (list.Count == 0)
		{
			Map map = MapManager.instance.currentMap;
			var spawns = map != null ? map.SpawnAreas(side).ToList() : new List<Area>();
			// With no map or no spawn areas for the side, the first waypoint may go anywhere.
			if (spawns.Count > 0 && !spawns.Any(a => a.IsPointInArea(position)))
			{
				if (side == PlayerSide.CounterTerrorist)
					AlertsPage.instance.showErrorWaypointMustBeInCTSpawnArea();
				else
					AlertsPage.instance.showErrorWaypointMustBeInTSpawnArea();
				return;
			}
		}
		else if (!IsReachable(list[list.Count - 1], position))
		{
			AlertsPage.instance.showErrorNoPathToWaypoint();
			return;
		}
		// The new waypoint takes the last waypoint's behaviour, or the player default when it is
		// the first.
		CreateWaypoint(position, list.Count, list.Count > 0 ? list[list.Count - 1].behaviour : defaultPlayerSettings.behaviour);
	}

	// Inserts a waypoint after waypoint `index` (the segment found by the last hover query) and returns it.
	public Waypoint InsertWaypointAt(Vector3 pos, int index)
	{
		List<Waypoint> list = waypoints;
		// An out-of-range index creates nothing. Unlike AddWaypoint, there is no reachability
		// check.
		if (index < 0 || index >= list.Count)
			return null;
		Vector3 position;
		if (!Waypoint.SnapPositionToNavMesh(pos, true, out position))
			return null;
		return CreateWaypoint(position, index + 1, list[index].behaviour);
	}

	Waypoint CreateWaypoint(Vector3 position, int siblingIndex, PlayerBehaviour behaviour)
	{
		var waypointObject = Instantiate(StrategyManager.instance.waypointPrefab);
		// Parent first, then sibling index, so the order is right before OnWaypointsChanged
		// renames the waypoints.
		waypointObject.transform.SetParent(transform, true);
		waypointObject.transform.SetSiblingIndex(siblingIndex);
		waypointObject.transform.position = position;
		waypointObject.SetActive(true);
		var waypoint = waypointObject.GetComponent<Waypoint>();
		waypoint.behaviour = behaviour;

		// The new waypoint becomes the selection.
		StrategyManager.instance.selectedWaypoint = waypoint;
		OnWaypointsChanged();
		return waypoint;
	}

	// Deletes StrategyManager's selected waypoint when it is on this path; the first waypoint stays while others follow it.
	public void RemoveSelectedWaypoint()
	{
		Waypoint waypoint = StrategyManager.instance.selectedWaypoint;
		if (waypoint == null || waypoint.parent != this)
			return;
		// A first waypoint that is the only one may be deleted.
		if (waypoint.transform.GetSiblingIndex() == 0 && waypoints.Count > 1)
		{
			AlertsPage.instance.showErrorCannotDeleteFirstWaypoint();
			return;
		}
		StrategyManager.instance.selectedWaypoint = null;
		waypoint.OnRemoved();
		// out of the list at once, destroyed at the end of the frame
		waypoint.transform.SetParent(null, true);
		Destroy(waypoint.gameObject);
		OnWaypointsChanged();
	}

	void OnWaypointsChanged()
	{
		List<Waypoint> list = waypoints;
		for (int i = 0; i < list.Count; i++)
			list[i].name = "Waypoint " + (i + 1);
		isPathDirty = true;
		StrategyManager.instance.InvalidateStrategy();
		StrategyManager.instance.OnPathChanged();
	}

	// After a grenade action was added: the player carries one more of that grenade when the throws outnumber
	// the carried ones and a slot is free within the grenade's limit; otherwise the limit is shown.
	public void OnGrenadeActionAdded(Waypoint wp, WaypointActions.ThrowGranade action)
	{
		isPathDirty = true;
		Weapon grenade = StaticData.instance.GetWeaponById(action.grenadeId);
		if (grenade == null)
			return;
		List<Weapon> carried = defaultPlayerSettings.layout.grenades;
		// Example: carrying one smoke while two smoke throws exist on the path, a second smoke is
		// added when a slot is free and maxQuantity is 0 or less (no limit) or above 1. At most
		// one grenade is added per call.
		int carriedCount = carried.Count(g => g == grenade);
		int thrown = waypoints.Sum(w => w.AllActions().OfType<WaypointActions.ThrowGranade>().Count(a => a.grenadeId == action.grenadeId));
		if (thrown <= carriedCount)
			return;
		if (carried.Count < WeaponLayout.grenadeSlots && (grenade.maxQuantity <= 0 || carriedCount < grenade.maxQuantity))
		{
			carried.Add(grenade);
			NotifyPropertyChanged("defaultPlayerSettings");
		}
		else
		{
			UIOverlayController.instance.ShowMaximumGrenadesReached(
				new List<Tuple<string, int>> { new Tuple<string, int>(grenade.displayName, grenade.maxQuantity) });
		}
	}

	// Distance from the polyline through the waypoints (honours PSMath.IgnoreY); sets nearestControlPointIndex.
	public float DistanceFromPath(Vector3 p)
	{
		List<Waypoint> list = waypoints;
		// With fewer than two waypoints, nearestControlPointIndex keeps its previous value.
		if (list.Count < 2)
			return float.MaxValue;
		float distance = PSMath.DistancePointToPolyLine(p, list.Select(w => w.transform.position).ToArray());
		// Reads PSMath's static from the call just made, so it must follow that call directly.
		nearestControlPointIndex = PSMath.lastPolyPointIndex;
		return distance;
	}

	// The point of the polyline through the waypoints nearest to p; sets nearestControlPointIndex.
	public Vector3 NearestPointOnPath(Vector3 p)
	{
		List<Waypoint> list = waypoints;
		// One waypoint gives its position; none gives p itself.
		if (list.Count < 2)
			return list.Count == 1 ? list[0].transform.position : p;
		Vector3 nearest = PSMath.ClosestPointToPolyLine(p, list.Select(w => w.transform.position).ToArray());
		nearestControlPointIndex = PSMath.lastPolyPointIndex;
		return nearest;
	}

	// Before the path is destroyed.
	public void WillBeRemoved()
	{
		foreach (Waypoint waypoint in waypoints)
			waypoint.OnRemoved();
		line.Hide();
	}

	// Keeps the player settings, so that the player dialog's Cancel can restore them.
	public void SerializeToTemp()
	{
		// A clone, so edits to the live settings do not reach it.
		tempSettings = defaultPlayerSettings.Clone();
	}

	public void DeserializeFromTemp()
	{
		if (tempSettings == null)
			return;
		// A restore happens once: the copy is cleared, so a second call does nothing.
		defaultPlayerSettings = tempSettings;
		tempSettings = null;
		isPathRenderDirty = true;
		NotifyPropertyChanged("defaultPlayerSettings");
	}
}
