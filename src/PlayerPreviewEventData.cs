/// <summary>
/// State handed from one event of a player's sequence to the next
/// </summary>
public class PlayerPreviewEventData {
	/// <summary>
	/// Facing around Y in degrees left by the previous event; null while unknown
	/// </summary>
	public float? angle;

	/// <summary>
	/// The next path segment keeps the angle instead of turning along the path
	/// </summary>
	public bool strafe;
}
