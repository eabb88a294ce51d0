using UnityEngine;

/// <summary>
/// A player's avatar in the preview; the timeline events move its transform
/// </summary>
public class PlayerPreview : MonoBehaviour {
	/// <summary>
	/// Runtime copy of the path's player settings, changed and restored by the events
	/// </summary>
	public Player player;

	/// <summary>
	/// Killed at the current time
	/// </summary>
	public bool isDead;

	/// <summary>
	/// This player's sequence; its cutFrom is the time of death
	/// </summary>
	public TimeLineSequence sequence;
}
