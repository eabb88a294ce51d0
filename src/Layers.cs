/*
 * Wraps Unity physics layer indices and navigation area indices as typed constants. Each one
 * yields a single-bit mask, and the | operators combine these into plain int masks.
 */
using UnityEngine;

public sealed class Layers
{
	public readonly int layerId;

	private Layers(int layerId)
	{
		this.layerId = layerId;
	}

	public static readonly Layers Map = new Layers(8);
	public static readonly Layers Waypoint = new Layers(9);
	public static readonly Layers Bomb = new Layers(10);
	public static readonly Layers WaypointIcon = new Layers(11);
	public static readonly Layers StoreySwitch = new Layers(12);
	public static readonly Layers Callout = new Layers(13);

	/// <summary>
	/// Exactly one bit is set: Map (8) gives 256 and Callout (13) gives 8192.
	/// </summary>
	public int layerMask { get { return (1 << layerId); } }

	/// <summary>
	/// Each operator returns an int, so Map | Waypoint | Bomb goes through the int overload for the
	/// second | and gives 1792.
	/// </summary>
	public static int operator | (Layers a, Layers b) { return a.layerMask | b.layerMask; }
	public static int operator | (int a, Layers b) { return a | b.layerMask; }
	public static int operator | (Layers a, int b) { return a.layerMask | b; }
}

public sealed class Areas
{
	/// <summary>
	/// -1 has every bit set.
	/// </summary>
	static public readonly int AllAreas = -1;

	public readonly int layerId;

	private Areas(int layerId)
	{
		this.layerId = layerId;
	}

	public static readonly Areas Walkable = new Areas(0);
	public static readonly Areas NotWalkable = new Areas(1);
	public static readonly Areas Jump = new Areas(2);
	public static Areas Level(int levelIndex)
	{
		// Level areas start after the three fixed areas: Level(0) is area 3, with mask 8.
		return new Areas(3 + levelIndex);
	}

	static public int LevelMaskFrom0To(int to)
	{
		int mask = 0;
		// The bound is inclusive: LevelMaskFrom0To(1) sets bits 3 and 4, giving 24, and a negative
		// value gives 0.
		for (int i = 0; i <= to; ++i)
		{
			mask |= 1 << (3 + i);
		}
		return mask;
	}

	public int layerMask { get { return (1 << layerId); } }

	public static int operator | (Areas a, Areas b) { return a.layerMask | b.layerMask; }
	public static int operator | (int a, Areas b) { return a | b.layerMask; }
	public static int operator | (Areas a, int b) { return a.layerMask | b; }
}
