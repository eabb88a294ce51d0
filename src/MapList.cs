// The maps a strategy can be built on. Each name is the name of the map's scene (MapManager loads `map.ToString()`);
// the order is the order of the map dropdowns.
public enum MapList
{
	/// <summary>
	/// Renaming a member changes the scene name MapManager loads.
	/// </summary>
	de_dust2,
	de_inferno,
	de_mirage,
	de_cache,
	de_overpass,
	de_cbble,
	de_train,
	de_nuke,
	cs_office,
	cs_italy
}
