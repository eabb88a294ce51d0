// A team. CounterTerrorist is 0 (the first entry of the team dropdowns).
// CT and Counter are short names of CounterTerrorist. Ally and Opponent are the names a kill target's side is picked by,
// as `side == CounterTerrorist ? Ally : Opponent`: that is the other team, so Ally is Terrorist and Opponent is CounterTerrorist.
public enum PlayerSide
{
	CounterTerrorist = 0,
	Terrorist = 1,

	CT = CounterTerrorist,
	Counter = CounterTerrorist,
	/// <summary>
	/// Aliases share values, so ToString may return any of the names of a value.
	/// </summary>
	Ally = Terrorist,
	Opponent = CounterTerrorist
}
