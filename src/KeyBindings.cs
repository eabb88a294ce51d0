using System.Collections.Generic;
using System.ComponentModel;
using UnityEngine;

// The user's settings: hotkeys, mouse look, view filters and the role presets of each side.
// The [Marked] members are kept in PlayerPrefs as JSON; they are read back at the start and written by Serialize.
[Marked]
public class KeyBindings : PSMonoBehaviour, IBindingContext, INotifyPropertyChanged
{
	/// <summary>
	/// PlayerPrefs entry that holds every [Marked] member as one JSON string.
	/// </summary>
	const string prefsKey = "KeyBindings";

	// A hotkey.
	public class Key
	{
		public KeyCode key;
		readonly KeyCode defaultKey;

		public Key(KeyCode key)
		{
			// The key given here is kept as the default that SetDefault restores.
			this.key = defaultKey = key;
		}

		// Pressed in this frame.
		public bool TestDown()
		{
			return Input.GetKeyDown(key);
		}

		// Held down.
		public bool TestHold()
		{
			return Input.GetKey(key);
		}

		internal void SetDefault()
		{
			key = defaultKey;
		}
	}

	// A role preset: a name and the player settings it gives.
	public class CustomRole : INotifyPropertyChanged
	{
		public string name;
		public Player layout = new Player();

		public event PropertyChangedEventHandler PropertyChanged;
	}

	public static KeyBindings instance { get; private set; }

	[Marked] public Key addWaypoint = new Key(KeyCode.Space);
	[Marked] public Key deleteWaypoint = new Key(KeyCode.Delete);
	[Marked] public Key holdPosition = new Key(KeyCode.H);
	[Marked] public Key rotate = new Key(KeyCode.R);
	[Marked] public Key modePreview = new Key(KeyCode.Tab);
	[Marked] public Key grenadeHE = new Key(KeyCode.Alpha1);
	[Marked] public Key grenadeFlashbang = new Key(KeyCode.Alpha2);
	[Marked] public Key grenadeSmoke = new Key(KeyCode.Alpha3);
	[Marked] public Key grenadeDecoy = new Key(KeyCode.Alpha4);
	// One key for the fire grenade of either side: incendiary for CT, molotov for T.
	[Marked] public Key grenadeIncendiary = new Key(KeyCode.Alpha5);
	[Marked] public Key grenadeMolotov = new Key(KeyCode.Alpha5);
	[Marked] public Key cameraForward = new Key(KeyCode.W);
	[Marked] public Key cameraBackward = new Key(KeyCode.S);
	[Marked] public Key cameraLeft = new Key(KeyCode.A);
	[Marked] public Key cameraRight = new Key(KeyCode.D);
	[Marked] public Key cameraDown = new Key(KeyCode.Q);
	[Marked] public Key cameraUp = new Key(KeyCode.E);

	[Marked] public bool invertY;
	[Marked] public float lookSensitivity = 1f;

	[Marked] public bool showCtPaths = true;
	[Marked] public bool showTPaths = true;
	[Marked] public bool showCallouts = true;
	[Marked] public bool showHostages = true;
	[Marked] public bool showBombAreas = true;
	[Marked] public bool showBoostAreas = true;
	[Marked] public bool showSpawnAreas = true;
	[Marked] public bool showAnnotations = true;

	[Marked] public List<CustomRole> ctCustomRoles = new List<CustomRole>();
	[Marked] public List<CustomRole> tCustomRoles = new List<CustomRole>();

	// The sign of the vertical mouse look.
	public float perspectiveYFactor
	{
		// Example: invertY true gives -1, so the vertical look runs the other way.
		get { return invertY ? -1f : 1f; }
	}

	public event PropertyChangedEventHandler PropertyChanged;

	public void NotifyPropertyChanged(string propertyName)
	{
		// The event is null while nothing has subscribed.
		if (PropertyChanged != null)
			PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
	}

	protected override void Awake()
	{
		base.Awake();
		// Other components read the settings through this, e.g. MapItem reads showSpawnAreas.
		instance = this;
		// the role presets keep their weapons and colours by identifier, as the strategy does
		MarkedSerializerHelper.serializer.AddConverter(new WeaponConverter());
		MarkedSerializerHelper.serializer.AddConverter(new KatanaColorConverter());
	}

	// Read once every object is awake: the role presets' weapons and colours are StaticData's.
	void Start()
	{
		// On a first run there is no entry, and the field initialisers stay as the settings.
		if (PlayerPrefs.HasKey(prefsKey))
			MarkedSerializerHelper.Deserialize<KeyBindings>(PlayerPrefs.GetString(prefsKey, null), this);
	}

	void OnApplicationQuit()
	{
		Serialize();
	}

	public void Serialize()
	{
		// Save writes to disk now, so the settings survive even if the quit handler never runs.
		PlayerPrefs.SetString(prefsKey, MarkedSerializerHelper.Serialize(this));
		PlayerPrefs.Save();
	}

	// Applies the view filters to a newly loaded map and to the strategy's containers.
	public void ApplyMapFilters()
	{
		// A map must be loaded: currentMap is null between UnloadMap and the end of a load. Find
		// returns null for a missing child, so each named child must exist.
		Transform map = MapManager.instance.currentMap.transform;
		map.Find("BombAreas").gameObject.SetActive(showBombAreas);
		map.Find("Hostages").gameObject.SetActive(showHostages);
		foreach (Area spawnArea in MapManager.instance.currentMap.AllSpawnAreas())
			spawnArea.gameObject.SetActive(showSpawnAreas);

		Transform strategy = StrategyManager.instance.transform;
		strategy.Find("CT").gameObject.SetActive(showCtPaths);
		strategy.Find("T").gameObject.SetActive(showTPaths);
		strategy.Find("Callouts").gameObject.SetActive(showCallouts);
		strategy.Find("Annotations").gameObject.SetActive(showAnnotations);
		strategy.Find("BoostAreas").gameObject.SetActive(showBoostAreas);
		// The preview containers follow the same CT and T path filters as the strategy.
		PreviewManager.instance.ctContainer.gameObject.SetActive(showCtPaths);
		PreviewManager.instance.tContainer.gameObject.SetActive(showTPaths);
	}

	// Gives the players of each side StaticData's player colours again, in their order.
	public void DefaultColors()
	{
		foreach (PlayerSide side in new[] { PlayerSide.CounterTerrorist, PlayerSide.Terrorist })
		{
			List<Path> paths = StrategyManager.instance.GetPaths(side);
			// The index restarts at 0 for each side, so the i-th player of both sides gets the
			// same colour. playerColors needs at least as many entries as either side has paths.
			for (int i = 0; i < paths.Count; i++)
				paths[i].defaultPlayerSettings.playerColor = StaticData.instance.playerColors[i];
		}
		// Waypoints take the new colours only after this refresh.
		StrategyManager.instance.RefreshWaypointColors();
	}

	public void DefaultKeyBindings()
	{
		// This list must name every Key field; a key left out keeps its current binding.
		foreach (Key key in new[] { addWaypoint, deleteWaypoint, holdPosition, rotate, modePreview,
			grenadeHE, grenadeFlashbang, grenadeSmoke, grenadeDecoy, grenadeIncendiary, grenadeMolotov,
			cameraForward, cameraBackward, cameraLeft, cameraRight, cameraDown, cameraUp })
		{
			key.SetDefault();
		}
		// The reset is saved at once.
		Serialize();
	}
}
