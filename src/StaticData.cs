/*
 * Holds the game's fixed catalogue in one scene singleton: equipment prices, four weapon lists and
 * the player and map colour lists, with lookups by identifier. KatanaColor is a colour entry that
 * dropdowns can show. KatanaColorConverter stores a colour as just its identifier string and
 * resolves it back through StaticData.instance, so deserializing colours needs that instance to
 * have finished Awake.
 */
using System.Collections.Generic;
using UnityEngine;
using TouchScript.Gestures;
using FullInspector;
using System;
using FullSerializer;

[Serializable]
public class KatanaColor : FSMDropdownBinding.IItem
{
	public string identifier;
	public string displayName;
	public Color color;
	public Sprite icon;
	
	public string GetName()
	{
		return displayName;
	}
	
	public Sprite GetIcon() 
	{
		return icon;
	}
}

public class KatanaColorConverter : fsDirectConverter 
{
	public override Type ModelType 
	{
		get { return typeof(KatanaColor); }
	}
	
	public override bool RequestCycleSupport(Type storageType) 
	{
		return false;
	}
	
	public override bool RequestInheritanceSupport(Type storageType) 
	{
		return false;
	}
	
	public override object CreateInstance(fsData data, System.Type storageType) 
	{
		return new KatanaColor();
	}
	
	/// <summary>
	/// Only the identifier is written; displayName, color and icon come back from the catalogue on
	/// load.
	/// </summary>
	public override fsResult TrySerialize(object instance, out fsData serialized, Type storageType) 
	{
		serialized = new fsData(((KatanaColor)instance).identifier);
		return fsResult.Success;
	}
	
	/// <summary>
	/// Non-string data fails. Otherwise the result is the catalogue's shared instance rather than a
	/// new copy, which replaces the object made by CreateInstance.
	/// </summary>
	public override fsResult TryDeserialize(fsData data, ref object instance, Type storageType) 
	{
		if (!data.IsString) {
			return fsResult.Fail("Expected int in " + data);
		}
		
		instance = StaticData.instance.GetColorById(data.AsString);
		
		if (instance == null) {
			return fsResult.Fail("Cound not find color id " + data.AsString);
		}
		
		return fsResult.Success;
	}
}

public class StaticData : PSMonoBehaviour, IBindingContext
{
	public int defusalKitPrice;
	public int rescueKitPrice;
	public int zeusPrice;
	public int armorPrice;
	public int armorHelmetPrice;
	
	[Bindable] public List<Weapon> weaponsMain = new List<Weapon>();
	[Bindable] public List<Weapon> weaponsPistol = new List<Weapon>();
	[Bindable] public List<Weapon> weaponsKnife = new List<Weapon>();
	[Bindable] public List<Weapon> weaponsGrenade = new List<Weapon>();
	
	[Bindable] public List<KatanaColor> playerColors = new List<KatanaColor>();
	[Bindable] public List<KatanaColor> mapColors = new List<KatanaColor>();

	public static StaticData instance { get; private set; }
	protected override void Awake()
	{
		base.Awake();
		instance = this;
	}
	
	/// <summary>
	/// Lists are searched in the order main, pistol, knife, grenade, and the first match wins. An
	/// identifier duplicated across lists resolves to the earlier list, and an unknown identifier
	/// returns null.
	/// </summary>
	public Weapon GetWeaponById(string id)
	{
		foreach (Weapon w in weaponsMain) {
			if (w.identifier.Equals(id)) {
				return w;
			}
		}
		foreach (Weapon w in weaponsPistol) {
			if (w.identifier.Equals(id)) {
				return w;
			}
		}
		foreach (Weapon w in weaponsKnife) {
			if (w.identifier.Equals(id)) {
				return w;
			}
		}
		foreach (Weapon w in weaponsGrenade) {
			if (w.identifier.Equals(id)) {
				return w;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Player colours are searched before map colours. An unknown identifier falls back to the
	/// first player colour, so playerColors must hold at least one entry.
	/// </summary>
	public KatanaColor GetColorById(string id)
	{
		foreach (KatanaColor color in playerColors) {
			if (color.identifier.Equals(id)) {
				return color;
			}
		}
		
		foreach (KatanaColor color in mapColors) {
			if (color.identifier.Equals(id)) {
				return color;
			}
		}
		
		//HACK: if the color is not found return standard color
		return playerColors[0];
	}
}
