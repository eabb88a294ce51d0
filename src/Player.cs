/*
 * Holds one player's editable settings for a path. Setting hasBombBinding to true clears hasBomb
 * on the default settings of every other path that StrategyManager returns. Changing playerColor
 * marks each path whose default settings are this instance for redrawing. Clone copies the player
 * through a serializer round trip.
 */
using System;
using FullInspector;
using FullSerializer;
using UnityEngine;

[Serializable]
public class Player
{
    [ShowInInspector]
    public bool hasBomb;
    [BindableAttribute][fsIgnoreAttribute]
    public bool hasBombBinding {
        get { return hasBomb; }
        set {
            hasBomb = value;
            if(value)
            {
                // Only the true case spreads to other paths; setting it to false leaves every
                // other player's flag as it was.
                foreach(Path path in StrategyManager.instance.GetAllPaths(false))
                {
                    if(path.defaultPlayerSettings != this)
                        path.defaultPlayerSettings.hasBomb = false;
                }
            }
        }
    }
    [ShowInInspector]
    public PlayerBehaviour behaviour;
    internal bool hasHostage;

    [Bindable]
    public PlayerRoleIcon roleIcon;

    [Bindable]
    [ShowInInspector]
    public WeaponLayout layout = new WeaponLayout();
    public PlayerSide side;
    [SerializeField]
    KatanaColor _playerColor;
    [BindableAttribute][fsIgnoreAttribute]
    public KatanaColor playerColor {
        get { return _playerColor; }
        set {
            _playerColor = value;
            foreach(Path path in  StrategyManager.instance.GetAllPaths(false))
            {
                if(path.defaultPlayerSettings == this)
                    path.isPathRenderDirty = true;
            }
        }
    }

    ///Deep copy of self
    public Player Clone()
    {
        // The binding properties are marked fsIgnore, so the copy gets the underlying fields
        // directly. Their setters do not run, so cloning has no side effects on other paths.
        string serialised = PSRuntimeSerializerHelper.Serialize<Player>(this, null);	
        return PSRuntimeSerializerHelper.Deserialize<Player>(serialised, null);
    }
}
