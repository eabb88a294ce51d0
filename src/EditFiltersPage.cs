/*
 * Exposes the map-layer visibility switches as bindable properties. Each setter stores the choice
 * in KeyBindings, persists it with Serialize, shows or hides the matching scene objects, and then
 * notifies the binding. The getters read KeyBindings only, so a stored choice shows up on the page
 * even before the scene has been changed.
 */
using UnityEngine;
using UnityEngine.UI;

public class EditFiltersPage : FSMPage<KatanaBuilderFSM> {

	[Bindable]
	public bool showBombAreas {
		get {
			return KeyBindings.instance.showBombAreas;
		}
		set {
			KeyBindings.instance.showBombAreas = value;
			KeyBindings.instance.Serialize();
			// Looks up the child by name under the current map; if it is missing, Find returns
			// null and the setter throws after the preference has already been saved.
			MapManager.instance.currentMap.transform.Find("BombAreas").gameObject.SetActive(value);
			NotifyPropertyChanged("showBombAreas");
		}
	}

	[Bindable]
	public bool showHostages {
		get {
			return KeyBindings.instance.showHostages;
		}
		set {
			KeyBindings.instance.showHostages = value;
			KeyBindings.instance.Serialize();
			MapManager.instance.currentMap.transform.Find("Hostages").gameObject.SetActive(value);
			NotifyPropertyChanged("showHostages");
		}
	}

	[Bindable]
	public bool showCallouts {
		get {
			return KeyBindings.instance.showCallouts;
		}
		set {
			KeyBindings.instance.showCallouts = value;
			KeyBindings.instance.Serialize();
			// Callouts, annotations, boost areas and path groups live under the StrategyManager,
			// not under the map.
			StrategyManager.instance.transform.Find("Callouts").gameObject.SetActive(value);
			NotifyPropertyChanged("showCallouts");
		}
	}

	[Bindable]
	public bool showCtPaths {

		get {
			return KeyBindings.instance.showCtPaths;
		}
		set {
			KeyBindings.instance.showCtPaths = value;
			KeyBindings.instance.Serialize();
			// Paths are hidden in two places, the editor's side container and the preview's, so
			// both stay in step.
			StrategyManager.instance.transform.Find("CT").gameObject.SetActive(value);
			PreviewManager.instance.ctContainer.gameObject.SetActive(value);
			NotifyPropertyChanged("showCtPaths");
		}
	}

	[Bindable]
	public bool showTPaths {
		
		get {
			return KeyBindings.instance.showTPaths;
		}
		set {
			KeyBindings.instance.showTPaths = value;
			KeyBindings.instance.Serialize();
			StrategyManager.instance.transform.Find("T").gameObject.SetActive(value);
			PreviewManager.instance.tContainer.gameObject.SetActive(value);
			NotifyPropertyChanged("showTPaths");
		}
	}

	[Bindable]
	public bool showSpawnAreas {
		get {
			return KeyBindings.instance.showSpawnAreas;
		}
		set {
			KeyBindings.instance.showSpawnAreas = value;
			KeyBindings.instance.Serialize();
			// Spawn areas are toggled one by one rather than through a single parent object.
			foreach (var spawnArea in MapManager.instance.currentMap.AllSpawnAreas()) {
				spawnArea.gameObject.SetActive(value);
			}
			NotifyPropertyChanged("showSpawnAreas");
		}
	}

	[Bindable]
	public bool showAnnotations {
		get {
			return KeyBindings.instance.showAnnotations;
		}
		set {
			Debug.Log("annotations " + value);
			KeyBindings.instance.showAnnotations = value;
			KeyBindings.instance.Serialize();
			StrategyManager.instance.transform.Find("Annotations").gameObject.SetActive(value);
			NotifyPropertyChanged("showAnnotations");
		}
	}

	[Bindable]
	public bool showBoostAreas
	{
		get
		{
			return KeyBindings.instance.showBoostAreas;
		}
		set
		{
			KeyBindings.instance.showBoostAreas = value;
			KeyBindings.instance.Serialize();
			StrategyManager.instance.transform.Find("BoostAreas").gameObject.SetActive(value);
			NotifyPropertyChanged("showBoostAreas");
		}
	}
}
