using System;
using System.Reflection;
using FullSerializer;
using TouchScript.Gestures;
using TouchScript.Gestures.Simple;
using UnityEngine;

// The assets the Unity project held: the prefabs, the map scenes (placeholders with blank art) and StaticData's data.
static partial class Program
{
	/// <summary>
	/// Builds the prefabs under the inactive root object "Prefabs", so that none wakes before it is instantiated,
	/// and hands them and the blank art (sprites, materials, colours) to the managers' fields.
	/// </summary>
	static void CreatePrefabs(StrategyManager strategyManager, WaypointManager waypointManager, PreviewManager previewManager, MapManager mapManager, DrawLine drawLine)
	{
		var prefabs = new GameObject("Prefabs");
		// Made inactive before any Part is added below it, because a child of an active root would
		// wake as soon as its components are added.
		prefabs.SetActive(false);
		Transform root = prefabs.transform;
		// Only unset fields are filled, and only on these four owners; previewManager's Sprite and
		// Material fields are left as they are.
		foreach (object owner in new object[] { strategyManager, waypointManager, mapManager, drawLine })
			BlankArt(owner);

		// every text uses this font; its material's texture is the one the text materials take
		var font = new Font { name = "Font", material = new Material { name = "Font Material", mainTexture = new Texture2D { name = "Font Texture" } } };
		strategyManager.textSettings = new TextGenerationSettings { font = font, color = Color.white, fontSize = 1, scaleFactor = 10f };
		strategyManager.pathEffectColor = new Color(1f, 1f, 1f, 0.5f);
		strategyManager.waypointColor = new StrategyManager.SelectableColor { normal = new Color(1f, 1f, 1f, 0.8f), selected = Color.white };
		strategyManager.calloutColor = new StrategyManager.SelectableColor { normal = new Color(1f, 1f, 1f, 0.8f), selected = Color.white };
		strategyManager.areaSpawnColor = new StrategyManager.AreaColor { normal = new Color(0f, 1f, 0f, 0.2f), selected = new Color(0f, 1f, 0f, 0.4f), text = Color.green };
		strategyManager.areaAnnotationColor = new StrategyManager.AreaColor { normal = new Color(1f, 1f, 1f, 0.2f), selected = new Color(1f, 1f, 1f, 0.4f), text = Color.white };
		// A selected area doubles its fill's alpha from 0.2 to 0.4 and keeps its hue, while the
		// label colour is opaque.
		strategyManager.areaBombColor = new StrategyManager.AreaColor { normal = new Color(1f, 0f, 0f, 0.2f), selected = new Color(1f, 0f, 0f, 0.4f), text = Color.red };
		waypointManager.waypointIconNormal = Color.white;
		waypointManager.waypointIconActive = Color.yellow;

		strategyManager.waypointPrefab = WaypointPrefab(root, font);
		// The annotation prefab is 3 by 3 world units at its own origin; map areas pass their own
		// size and position.
		strategyManager.areaPrefab = MakeArea(root, "Area", Area.AreaType.Annotation, Vector3.zero, new Vector2(3f, 3f)).gameObject;
		// sprites lie flat on the ground, facing up
		GameObject callout = Part(root, "Callout", Layers.Callout.layerId, Quaternion.Euler(90f, 0f, 0f));
		AddSprite(callout);
		AddCollider(callout);
		callout.AddComponent<TapGesture>();
		callout.AddComponent<SimplePanGesture>();
		callout.AddComponent<Callout>();
		strategyManager.calloutPrefab = callout;

		// the targets of actions: dragged on the icon layer
		waypointManager.targetPrefab = DraggableIcon(root, "Target");
		waypointManager.grenadeFirePrefab = DraggableIcon(root, "GrenadeFireTarget");
		waypointManager.grenadeFireMolotovPrefab = DraggableIcon(root, "GrenadeFireMolotovTarget");
		waypointManager.grenadeFireIncendiaryPrefab = DraggableIcon(root, "GrenadeFireIncendiaryTarget");
		waypointManager.grenadeDecoyPrefab = DraggableIcon(root, "GrenadeDecoyTarget");
		waypointManager.grenadeFlashbangPrefab = DraggableIcon(root, "GrenadeFlashbangTarget");
		waypointManager.grenadeHEPrefab = DraggableIcon(root, "GrenadeHETarget");
		waypointManager.grenadeSmokePrefab = DraggableIcon(root, "GrenadeSmokeTarget");
		// Unlike the targets, the arrow gets no collider or gesture, so nothing can hit or drag
		// it.
		waypointManager.arrowPrefab = AddSprite(Part(root, "Arrow"));
		// the view cone is dragged to turn it; its first child is the line of sight, cut where it meets the map
		waypointManager.viewConePrefab = DraggableIcon(root, "ViewCone");
		// DraggableIcon adds no children, so this is the cone's first child; it stays on layer 0
		// with no rotation of its own.
		AddSprite(Part(waypointManager.viewConePrefab.transform, "LineOfSight")).gameObject.AddComponent<ScaleToCollision>();

		previewManager.playerPrefab = BlankModel(root, "Player");
		previewManager.playerPrefab.AddComponent<PlayerPreview>();
		previewManager.bombPrefab = BlankModel(root, "Bomb");
		previewManager.granadePrefab = BlankModel(root, "Grenade");
		// an effect lasts duration + startLifetime seconds
		previewManager.bombExplosion = EffectPrefab(root, "BombExplosion", 2f, 3f);
		previewManager.grenadeIncendiary = EffectPrefab(root, "GrenadeIncendiary", 7f, 1f);
		previewManager.grenadeMolotov = EffectPrefab(root, "GrenadeMolotov", 7f, 1f);
		previewManager.grenadeDecoy = EffectPrefab(root, "GrenadeDecoy", 15f, 1f);
		previewManager.grenadeFlash = EffectPrefab(root, "GrenadeFlash", 0.5f, 1f);
		previewManager.grenadeHighExplosive = EffectPrefab(root, "GrenadeHighExplosive", 0.5f, 1f);
		// For example, smoke lasts 15 + 3 = 18 seconds, the bomb explosion 2 + 3 = 5 and a flash
		// 0.5 + 1 = 1.5.
		previewManager.grenadeSmoke = EffectPrefab(root, "GrenadeSmoke", 15f, 3f);
	}

	// A waypoint: its sprite and collider on the waypoint layer, the gestures, the texts, the alert and progress sprites,
	// and the inactive templates of the action icons (on the icon layer, dragged) and of their backgrounds.
	static GameObject WaypointPrefab(Transform root, Font font)
	{
		GameObject go = Part(root, "Waypoint", Layers.Waypoint.layerId, Quaternion.Euler(90f, 0f, 0f));
		// This is a bare renderer: unlike AddSprite, no sprite is set here.
		go.AddComponent<SpriteRenderer>();
		Waypoint waypoint = go.AddComponent<Waypoint>();
		waypoint.collider = AddCollider(go);
		waypoint.leftTap = AddGesture<TapGesture>(go, 0);
		waypoint.rightTap = AddGesture<TapGesture>(go, 1);
		// The single and double left taps share button 0 and are told apart only by the tap count
		// set below.
		waypoint.doubleTap = AddGesture<TapGesture>(go, 0);
		waypoint.doubleTap.NumberOfTapsRequired = 2;
		// The second tap must come within half a second.
		waypoint.doubleTap.TimeLimit = 0.5f;
		// Made friendly so the single left tap and the double tap can both be recognised on the
		// same touches, instead of one blocking the other.
		waypoint.doubleTap.AddFriendlyGesture(waypoint.leftTap);
		waypoint.leftPan = AddGesture<SimplePanGesture>(go, 0);
		waypoint.rightPan = AddGesture<SimplePanGesture>(go, 1);
		waypoint.infoText = AddText(go, "InfoText", font, new Vector3(0f, -1.2f, 0f));
		waypoint.countDownText = AddText(go, "CountDownText", font, new Vector3(0f, -0.8f, 0f));
		waypoint.alertErrorText = AddText(go, "AlertErrorText", font, new Vector3(1.2f, 0f, 0f));
		waypoint.alertWaypointIcon = AddSprite(Part(go.transform, "AlertWaypointIcon")).gameObject;
		waypoint.alertErrorIcon = AddSprite(Part(go.transform, "AlertErrorIcon")).gameObject;
		waypoint.progressBg = AddSprite(Part(go.transform, "ProgressBg")).transform;
		// The bar sits at +0.8 on local y, opposite the count-down text at -0.8, and its
		// background is squashed to a tenth of its height.
		waypoint.progressBg.localPosition = new Vector3(0f, 0.8f, 0f);
		waypoint.progressBg.localScale = new Vector3(1f, 0.1f, 1f);
		waypoint.progress = AddSprite(Part(go.transform, "Progress")).transform;
		waypoint.progress.localPosition = new Vector3(0f, 0.8f, 0f);
		// Templates are kept inactive so that they neither show nor catch drags themselves.
		waypoint.iconTemplate = DraggableIcon(go.transform, "IconTemplate");
		waypoint.iconTemplate.gameObject.SetActive(false);
		waypoint.iconBgTemplate = AddSprite(Part(go.transform, "IconBgTemplate"));
		waypoint.iconBgTemplate.gameObject.SetActive(false);
		return go;
	}

	// An area (a map's spawn or bomb area, or the annotation prefab): its ground mesh and renderer, the PSRect that
	// moves, sizes and turns it with its gestures, and the child "Text" with the label's mesh. The area lies at
	// position, with size (x by z) in world units.
	static Area MakeArea(Transform parent, string name, Area.AreaType type, Vector3 position, Vector2 size)
	{
		GameObject go = Part(parent, name);
		go.transform.localPosition = position;
		go.AddComponent<MeshFilter>();
		// Each area gets a new material of its own, so a change to one area's material leaves the
		// others alone.
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = name };
		// the rect as a flat box, off until the area is editable
		BoxCollider box = go.AddComponent<BoxCollider>();
		// This is a flat box on the ground plane: a size of (10, 10) gives 10 by 0 by 10.
		box.size = new Vector3(size.x, 0f, size.y);
		box.enabled = false;
		go.AddComponent<TapGesture>();
		PSRect rect = go.AddComponent<PSRect>();
		// rectSize carries the same x-by-z size as the collider.
		rect.rectSize = size;
		rect.leftPan = AddGesture<SimplePanGesture>(go, 0);
		rect.rightPan = AddGesture<SimplePanGesture>(go, 1);
		Area area = go.AddComponent<Area>();
		area.type = type;
		// The label object has no offset, so the text sits at the area's centre.
		GameObject text = Part(go.transform, "Text");
		area.textMeshFilter = text.AddComponent<MeshFilter>();
		text.AddComponent<MeshRenderer>();
		return area;
	}

	// A draggable sprite on the icon layer, flat in its own xy plane.
	static SpriteRenderer DraggableIcon(Transform parent, string name)
	{
		GameObject go = Part(parent, name, Layers.WaypointIcon.layerId);
		SpriteRenderer sprite = AddSprite(go);
		AddCollider(go);
		go.AddComponent<SimplePanGesture>();
		return sprite;
	}

	// A sprite renderer with a blank sprite named for its object.
	static SpriteRenderer AddSprite(GameObject go)
	{
		SpriteRenderer renderer = go.AddComponent<SpriteRenderer>();
		renderer.sprite = new Sprite { name = go.name };
		return renderer;
	}

	// A box of a sprite's size (1 by 1) in the object's xy plane, so that gestures and raycasts hit it.
	static BoxCollider AddCollider(GameObject go)
	{
		BoxCollider collider = go.AddComponent<BoxCollider>();
		collider.size = new Vector3(1f, 1f, 0f);
		return collider;
	}

	/// <summary>
	/// Button picks the mouse button; the callers pass 0 for left gestures and 1 for right ones.
	/// </summary>
	static T AddGesture<T>(GameObject go, int button) where T : Gesture
	{
		T gesture = go.AddComponent<T>();
		gesture.Button = button;
		return gesture;
	}

	static TextMesh AddText(GameObject parent, string name, Font font, Vector3 localPosition)
	{
		GameObject go = Part(parent.transform, name);
		go.transform.localPosition = localPosition;
		go.AddComponent<MeshRenderer>();
		TextMesh text = go.AddComponent<TextMesh>();
		text.font = font;
		return text;
	}

	// A blank model: a mesh and a renderer with its own material.
	static GameObject BlankModel(Transform parent, string name)
	{
		GameObject go = Part(parent, name);
		go.AddComponent<MeshFilter>().sharedMesh = new Mesh { name = name };
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material { name = name };
		return go;
	}

	static ParticleSystem EffectPrefab(Transform parent, string name, float duration, float startLifetime)
	{
		ParticleSystem effect = Part(parent, name).AddComponent<ParticleSystem>();
		effect.duration = duration;
		effect.startLifetime = startLifetime;
		return effect;
	}

	// A child object of parent. Components added while the parent is inactive do not wake.
	static GameObject Part(Transform parent, string name, int layer = 0, Quaternion? localRotation = null)
	{
		var go = new GameObject(name);
		// With worldPositionStays false, the child takes its local values as given, so it starts
		// at the parent's origin.
		go.transform.SetParent(parent, false);
		// The layer is not taken from the parent; each object gets the one passed, which defaults
		// to 0.
		go.layer = layer;
		go.transform.localRotation = localRotation ?? Quaternion.identity;
		return go;
	}

	// Blank art: every unset public Sprite and Material field gets an asset named for the field.
	static void BlankArt(object owner)
	{
		// Only public instance fields whose type is exactly Sprite or Material are filled; arrays
		// and all other types are skipped.
		foreach (FieldInfo field in owner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			if (field.GetValue(owner) == null && (field.FieldType == typeof(Sprite) || field.FieldType == typeof(Material)))
				field.SetValue(owner, field.FieldType == typeof(Sprite) ? (object)new Sprite { name = field.Name } : new Material { name = field.Name });
	}

	/// <summary>
	/// Registers a placeholder scene for every MapList name; Application.LoadLevelAdditive(name) builds it:
	/// <code>
	/// Map                 Map (mode Defuse for de_*, Hostage for cs_*; storeyCount 1, 2 on de_nuke; gizmoScale 1)
	///   Model             the ground: layer Map, tag "Area", a flat box collider of 100 by 100 at y = 0 centred on the origin
	///   Annotations/Area  an annotation area (10 by 10) centred on (20, 0, -20), on storey 1 of de_nuke
	///   BombAreas/BombA   de_* only: bomb area (10 by 10) centred on (0, 0, 30)
	///   Hostages/Hostage  cs_* only: a hostage at (0, 0, 30)
	///   CTSpawn           counter-terrorists' spawn area (10 by 10) centred on (-30, 0, -30)
	///   TSpawn            terrorists' spawn area (10 by 10) centred on (30, 0, 30)
	///   Bounds            the map's extents: centre (0, 0, 0), size 100 by 100
	/// </code>
	/// </summary>
	static void RegisterMaps()
	{
		foreach (MapList map in Enum.GetValues(typeof(MapList)))
		{
			// The name is a fresh local on each pass, so each registered builder captures its own
			// map name.
			string name = map.ToString();
			Application.RegisterLevel(name, () => BuildMap(name));
		}
	}

	/// <summary>
	/// The ground collider and the bounds share this value so they match: 100 spans -50 to 50, and
	/// a 10-wide spawn centred at 30 spans 25 to 35, which lies inside it.
	/// </summary>
	const float groundSize = 100f;

	static void BuildMap(string name)
	{
		var mapObject = new GameObject("Map");
		// The map stays inactive while it is built, so no component wakes before the whole map
		// exists; it wakes at the end.
		mapObject.SetActive(false);
		Transform root = mapObject.transform;
		Map map = mapObject.AddComponent<Map>();
		// Any name not starting with "cs_" gets Defuse, not only names starting with "de_".
		map.mode = name.StartsWith("cs_") ? MapMode.Hostage : MapMode.Defuse;

		GameObject ground = BlankModel(root, "Model");
		ground.layer = Layers.Map.layerId;
		ground.tag = "Area";
		ground.AddComponent<BoxCollider>().size = new Vector3(groundSize, 0f, groundSize);
		Area annotation = MakeArea(Part(root, "Annotations").transform, "Area", Area.AreaType.Annotation, new Vector3(20f, 0f, -20f), new Vector2(10f, 10f));
		// This is an exact name match: only this map gets a second storey, and only its annotation
		// moves to storey 1.
		if (name == "de_nuke")
		{
			map.storeyCount = 2;
			annotation.storey = 1;
		}
		Transform bombAreas = Part(root, "BombAreas").transform;
		// Both holders are always made, and one of them stays empty.
		Transform hostages = Part(root, "Hostages").transform;
		if (map.mode == MapMode.Defuse)
			MakeArea(bombAreas, "BombA", Area.AreaType.Bomb, new Vector3(0f, 0f, 30f), new Vector2(10f, 10f));
		else
			BlankModel(hostages, "Hostage").transform.localPosition = new Vector3(0f, 0f, 30f);
		MakeArea(root, "CTSpawn", Area.AreaType.Spawn, new Vector3(-30f, 0f, -30f), new Vector2(10f, 10f));
		MakeArea(root, "TSpawn", Area.AreaType.Spawn, new Vector3(30f, 0f, 30f), new Vector2(10f, 10f));
		// The bounds object sits at the map's origin, and its sizeDelta holds the extents.
		map.bounds = Part(root, "Bounds").AddComponent<RectTransform>();
		map.bounds.sizeDelta = new Vector2(groundSize, groundSize);

		mapObject.SetActive(true);
	}

	/// <summary>
	/// Fills StaticData's fields (prices, weapons, colours) from Resources/StaticData.json beside the program.
	/// </summary>
	static void LoadStaticData(StaticData staticData)
	{
		// The file is looked up beside the program, not in the working directory, and
		// File.ReadAllText throws when it is missing.
		string json = System.IO.File.ReadAllText(System.IO.Path.Combine(AppContext.BaseDirectory, "Resources", "StaticData.json"));
		// TryDeserialize takes its instance through a ref object parameter, so the manager is
		// passed through an object local.
		object target = staticData;
		// This throws on a failed parse or deserialisation, and also when the result carries any
		// warning.
		new fsSerializer().TryDeserialize(fsJsonParser.Parse(json), typeof(StaticData), ref target).AssertSuccessWithoutWarnings();
	}
}
