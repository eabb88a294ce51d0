/*
 * Singleton that loads maps into the scene additively and keeps the current Map. The load
 * coroutine unloads the previous map and loads the new one. It copies the map model twice as
 * transparent top and bottom layers without colliders, then moves or destroys its annotations.
 * Finally it regenerates all areas and raises mapLoaded. UnloadMap raises mapWillUnload before the
 * scene is unloaded.
 */
using FullInspector.Internal;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MapManager : PSMonoBehaviour
{
    string loadedMap;
    public Material topTransparent;
    public Material bottomTransparent;

    public event Action mapWillUnload;
    public event Action storeyChanged;

    event Action<bool> _mapLoaded;
    /// <summary>
    /// A handler added while a map is current is called at once with that load's newMap flag, so
    /// subscribing after a load still sees it.
    /// </summary>
    public event Action<bool> mapLoaded
    {
        add
        {
            _mapLoaded += value;
            if (currentMap != null)
                value(newMap);
        }
        remove
        {
            _mapLoaded -= value;
        }
    }

    public static MapManager instance { get; private set; }

    public Map currentMap { get; private set; }

    /// <summary>
    /// False while a load is in progress; true once every area has been regenerated for the new
    /// map.
    /// </summary>
    internal bool areasGenerated { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    public void RaiseOnStoreyChanged()
    {
        if (storeyChanged != null)
            storeyChanged();
    }

    public Coroutine LoadMap(MapList map, bool newMap)
    {
        return StartCoroutineStrict(LoadMapCoroutine(map, newMap));
    }

    public static int currentAreaMask
    {
        // Reads currentMap, so it works only while a map is loaded.
        get { return Areas.Level(MapManager.instance.currentMap.currentStorey).layerMask; }
    }

    bool newMap;
    public IEnumerator LoadMapCoroutine(MapList map, bool newMap)
    {
        this.newMap = newMap;
        UnloadMap();
        areasGenerated = false;
        loadedMap = map.ToString();
        Debug.Log("Loading map: " + loadedMap);
        Application.LoadLevelAdditive(loadedMap);
        // An additively loaded level appears on the next frame, so the Map object is looked for
        // after this wait.
        yield return null;
        GameObject mapObj = GameObject.Find("Map");
        if (mapObj == null)
        {
            Debug.LogError("Loaded map does not have a GameObject named Map.");
            UnloadMap();
            yield break;
        }
        Transform mapModel = mapObj.transform.FindChild("Model");
        // The world-space SetParent keeps each copy aligned with the original model.
        Transform mapModelTop = Instantiate(mapModel);
        mapModelTop.SetParent(mapObj.transform, true);
        mapModelTop.gameObject.name = "ModelTop";
        foreach (MeshRenderer renderer in mapModelTop.GetComponentsInChildren<MeshRenderer>(true))
        {
            renderer.material = topTransparent;
            Collider collider = renderer.GetComponent<Collider>();
            if (collider != null)
            {
                Destroy(collider);
            }
        }
        Transform mapModelBottom = Instantiate(mapModel);
        mapModelBottom.SetParent(mapObj.transform, true);
        mapModelBottom.gameObject.name = "ModelBottom";
        foreach (MeshRenderer renderer in mapModelBottom.GetComponentsInChildren<MeshRenderer>(true))
        {
            renderer.material = bottomTransparent;
            Collider collider = renderer.GetComponent<Collider>();
            if (collider != null)
            {
                Destroy(collider);
            }
        }
        currentMap = mapObj.GetComponent<Map>();
        if (currentMap == null)
        {
            Debug.LogError("The Map object does not have an attached Map script!");
            UnloadMap();
            yield break;
        }
        Transform annotations = mapObj.transform.FindChild("Annotations");
        // For a new map, annotations move to StrategyManager's container. Each reparent removes
        // child 0 from this parent, so the loop ends once none are left.
        if (newMap)
        {
            while (annotations.childCount > 0)
            {
                Transform annot = annotations.GetChild(0);
                annot.parent = StrategyManager.instance.annotations;
            }
        }
        else
        {
            // Destroy is deferred, so childCount does not change inside this loop and every
            // annotation is visited.
            for (int i=0; i<annotations.childCount; i++)
            {
                Transform annot = annotations.GetChild(i);
                Destroy(annot.gameObject);
            }
        }
        // Waits a frame so the deferred destroys finish before areas are gathered and regenerated.
        yield return null;
        foreach (Area area in StrategyManager.instance.GetAllAreas())
            area.Regenerate();
        areasGenerated = true;
        KeyBindings.instance.ApplyMapFilters();
        currentMap.UpdateStoreyVisibility();
        if (_mapLoaded != null)
        {
            _mapLoaded(newMap);
        }
    }
    /// <summary>
    /// Raises mapWillUnload and unloads only when a map name is recorded, but always clears the
    /// state.
    /// </summary>
    public void UnloadMap()
    {
        if (loadedMap != null)
        {
            if (mapWillUnload != null)
            {
                mapWillUnload();
            }
            Application.UnloadLevel(loadedMap);
        }
        loadedMap = null;
        currentMap = null;
        Debug.Log("Map unloaded");
    }

}
