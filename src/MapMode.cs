// The game mode of a map: bomb defusal or hostage rescue.
// casual is the name the player dialog tests for the bomb option, which belongs to defusal maps.
public enum MapMode
{
	Defuse,
	Hostage,

	/// <summary>
	/// Shares the value of Defuse, so it compares equal to Defuse.
	/// </summary>
	casual = Defuse
}
