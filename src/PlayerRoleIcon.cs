// The role icon shown for a player in the roster and the player dialog.
public enum PlayerRoleIcon
{
	/// <summary>
	/// None is 0, so an unset field reads as no icon.
	/// </summary>
	None,
	Leader,
	Entry,
	Support,
	Sniper,
	Lurker
}
