/*
 * Describes a purchasable weapon that can appear as a dropdown item. WeaponConverter writes a
 * weapon only as its identifier string. On reading, it resolves that id through StaticData, so
 * serialized data refers to weapons by id rather than embedding their fields.
 */
using System;
using UnityEngine;
using FullSerializer;
using UnityEngine.UI;

[Serializable]
public class Weapon : FSMDropdownBinding.IItem
{
    public string identifier;
    public string displayName;
    public int price;
    public Sprite icon;
    public bool CTCanUse = true;
    public bool TCanUse = true;
    public int maxQuantity = -1;
    public string GetName() { return displayName; }
    public Sprite GetIcon() { return icon; }
}
public class WeaponConverter : fsDirectConverter
{

    public override Type ModelType
    {
        get { return typeof(Weapon); }

    }
    public override bool RequestCycleSupport(Type storageType)
    {
        return false;
    }
    public override bool RequestInheritanceSupport(Type storageType)
    {
        return false;
    }

    public override object CreateInstance(fsData data, Type storageType)
    {
        return new Weapon();
    }

    public override fsResult TrySerialize(object instance, out fsData serialized, Type storageType)
    {
        // Price, icon and the other fields are not written. They are restored from StaticData when
        // the id is read back.
        serialized = new fsData(((Weapon)instance).identifier);
        return fsResult.Success;
    }

    public override fsResult TryDeserialize(fsData data, ref object instance, Type storageType)
    {
        if (!data.IsString)
            return fsResult.Fail("Expected int in " + data);
        // The lookup result replaces the empty Weapon from CreateInstance. An unknown id yields
        // null, which leads to the failure below.
        instance = StaticData.instance.GetWeaponById(data.AsString);
        if (instance != null)
            return fsResult.Success;
        return fsResult.Fail("Cound not find weapon id " + data.AsString);
    }
}
