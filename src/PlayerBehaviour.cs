// How a player moves from a waypoint on: its speed (PreviewManager's normal, fast and cautious speeds) and the path's line material.
public enum PlayerBehaviour
{
	/// <summary>
	/// Values 0 to 2 double as line material ids, ahead of teleport 3 and boost 4.
	/// </summary>
	Normal,
	Fast,
	Cautious
}
