using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UnityEngine;

// The root of a map scene ("Map"). Its children: the ground model, "BombAreas", "Hostages", the spawn areas
// (Areas of type Spawn whose names end in "Spawn", "CT..." for the counter-terrorists' one) and "Annotations".
public class Map : PSMonoBehaviour, INotifyPropertyChanged
{
	public MapMode mode;
	// The map's extents seen from above: position.x/z is the centre, sizeDelta the size.
	public RectTransform bounds;
	// Scale of the editor's gizmos (waypoints, callouts) on this map.
	public float gizmoScale = 1f;
	public int storeyCount = 1;

	public event PropertyChangedEventHandler PropertyChanged;

	int _currentStorey;

	// The storey looked at from above; the top-down view hides the map items of the storeys above it.
	public int currentStorey
	{
		get { return _currentStorey; }
		set
		{
			// Example: with storeyCount 3, a value of 5 becomes 2.
			value = Mathf.Clamp(value, 0, storeyCount - 1);
			// An unchanged storey skips the visibility pass and the event.
			if (value == _currentStorey)
				return;
			_currentStorey = value;
			UpdateStoreyVisibility();
			if (PropertyChanged != null)
				PropertyChanged(this, new PropertyChangedEventArgs("currentStorey"));
		}
	}

	public List<GameObject> hostages
	{
		get
		{
			var result = new List<GameObject>();
			// Direct children only; throws if there is no "Hostages" child.
			foreach (Transform hostage in transform.Find("Hostages"))
				result.Add(hostage.gameObject);
			return result;
		}
	}

	public IEnumerable<Area> bombAreas
	{
		get { return AllMapItems().OfType<Area>().Where(a => a.type == Area.AreaType.Bomb); }
	}

	public IEnumerable<MapItem> AllMapItems()
	{
		// Inactive items are included. UpdateVisibility deactivates items, and hidden items must
		// be found to be shown again.
		return GetComponentsInChildren<MapItem>(true);
	}

	public IEnumerable<Area> AllSpawnAreas()
	{
		return AllMapItems().OfType<Area>().Where(a => a.type == Area.AreaType.Spawn);
	}

	public IEnumerable<Area> SpawnAreas(PlayerSide side)
	{
		// Spawns whose names start with "CT" belong to the counter-terrorists; every other spawn
		// belongs to the terrorists.
		return AllSpawnAreas().Where(a => a.name.StartsWith("CT") == (side == PlayerSide.CounterTerrorist));
	}

	public void UpdateStoreyVisibility()
	{
		foreach (MapItem item in AllMapItems())
			item.UpdateVisibility(currentStorey);
		// Annotations belong to the strategy, not the map, so they are updated separately.
		foreach (Area annotation in StrategyManager.instance.GetAnnotations())
			annotation.UpdateVisibility(currentStorey);
		// storeyChanged is raised only after every item has been updated.
		MapManager.instance.RaiseOnStoreyChanged();
	}
}
