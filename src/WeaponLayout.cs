using System;
using System.Collections.Generic;

// A player's loadout: main weapon, pistol, knife, up to four grenade slots, armour and kit.
// The weapons are StaticData's (stored by identifier through WeaponConverter); a grenade's identifier is the
// grenadeId of the ThrowGranade actions that throw it ("High Explosive", "Smoke", ...).
[Serializable]
public class WeaponLayout
{
	public const int grenadeSlots = 4;

	public Weapon mainWeapon;
	public Weapon pistol;
	public Weapon knife;
	public List<Weapon> grenades = new List<Weapon>();
	public bool armor;
	public bool helmet;
	// Defuse kit on defusal maps, rescue kit on hostage maps.
	public bool kit;

	// The total price of the loadout, e.g. "$4750".
	public string priceFormated
	{
		get
		{
			StaticData data = StaticData.instance;
			int total = 0;
			foreach (Weapon weapon in new[] { mainWeapon, pistol, knife })
			{
				if (weapon != null)
					total += weapon.price;
			}
			foreach (Weapon grenade in grenades)
				total += grenade.price;
			// A helmet is charged as armorHelmetPrice in place of armorPrice, never both.
			if (helmet)
				total += data.armorHelmetPrice;
			else if (armor)
				total += data.armorPrice;
			if (kit)
			{
				Map map = MapManager.instance.currentMap;
				// With no map loaded, the defusal kit price applies.
				total += map != null && map.mode == MapMode.Hostage ? data.rescueKitPrice : data.defusalKitPrice;
			}
			return "$" + total;
		}
	}

	// Removes one grenade with this identifier; false when the layout has none.
	public bool RemoveGrenade(string grenadeId)
	{
		Weapon removed;
		return RemoveGrenadeSlot(grenadeId, out removed) >= 0;
	}

	// Removes one grenade with this identifier and gives its slot (-1 and null when the layout has none).
	public int RemoveGrenadeSlot(string grenadeId, out Weapon removed)
	{
		// Only the first match is removed, so with two of the same grenade the lower slot goes.
		int slot = grenades.FindIndex(g => g.identifier == grenadeId);
		removed = slot >= 0 ? grenades[slot] : null;
		if (slot >= 0)
			grenades.RemoveAt(slot);
		return slot;
	}

	// Puts a grenade back into the slot it was removed from.
	public void SetGrenade(Weapon grenade, int slot)
	{
		if (grenade == null || slot < 0)
			return;
		// The slot is capped at the count. For example, slot 3 with two grenades left appends at
		// index 2.
		grenades.Insert(Math.Min(slot, grenades.Count), grenade);
	}
}
