/*
 * A scene-wide holder for the sprites, colors and icon prefabs used to draw waypoints and their
 * actions, reached through the static instance set in Awake. CreateIcon clones a prefab and picks
 * its sprite by the action's runtime type, and for grenade throws by grenadeId. CreateBgIcon
 * clones a prefab as a label background, choosing the T or CT sprite by the waypoint's side and
 * tinting it with the owner's player color. Both return a new, active object and leave its
 * placement to the caller.
 */
using UnityEngine;
using WaypointActions;

public class WaypointManager : PSMonoBehaviour {

    public Sprite waitIcon;
    public Sprite boostIcon;
    public Sprite teleportIcon;
    public Sprite rotateIcon;
    public Sprite pickUpBombIcon;
    public Sprite putDownBombIcon;
    public Sprite giveBombIcon;
    public Sprite throwGrenadeIcon;
    public Sprite throwGrenadeHEIcon;
    public Sprite throwGrenadeSmokeIcon;
    public Sprite throwGrenadeIncendiaryIcon;
    public Sprite throwGrenadeMolotovIcon;
    public Sprite throwGrenadeDecoyIcon;
    public Sprite throwGrenadeFlashbangIcon;
    public Sprite behaviourNormalIcon;
    public Sprite behaviourFastIcon;
    public Sprite behaviourCautiousIcon;
    public Sprite killTargetIcon;
    public Sprite rescueIcon;
    public Sprite specialMoveIcon;
    public Sprite specialMoveJumpPeekIcon;
    public Sprite specialMoveStrafePeekIcon;

    public Sprite actionBgT;  // t-bg icon (label bg)
    public Sprite actionBgCT; // ct-bg icon (label bg)
    public Sprite waypointCT; // ct-bg icon (waypoint bg)
    public Sprite waypointT; // t-bg icon (waypoint bg)
    public Color waypointIconNormal;
    public Color waypointIconActive;
    /// <summary>
    /// Assigned on every Awake, so with several managers the last one to wake wins; before any
    /// Awake it is null.
    /// </summary>
    public static WaypointManager instance { get; private set; }

    protected override void Awake()
    {
        base.Awake();
        instance = this;
    }

    /// <summary>
    /// Per-grenade target markers, chosen by ThrowGranade.GetTargetIcon from the grenade id.
    /// </summary>
    public SpriteRenderer grenadeFirePrefab;
    public SpriteRenderer grenadeFireMolotovPrefab;
    public SpriteRenderer grenadeFireIncendiaryPrefab;
    public SpriteRenderer grenadeDecoyPrefab;
    public SpriteRenderer grenadeFlashbangPrefab;
    public SpriteRenderer grenadeHEPrefab;
    public SpriteRenderer grenadeSmokePrefab;

    public SpriteRenderer targetPrefab;
    public SpriteRenderer arrowPrefab;
    public SpriteRenderer viewConePrefab;

    public SpriteRenderer CreateBgIcon(WaypointAction action, SpriteRenderer prefab)
    {
        // The prefab's whole GameObject is cloned and its SpriteRenderer returned; activating it
        // at the end lets an inactive prefab still give a visible icon.
        SpriteRenderer icon = UnityEngine.Object.Instantiate(prefab.gameObject).GetComponent<SpriteRenderer>();
        // A side that is neither CT nor T keeps the prefab's own sprite but still gets the tint.
        if (action.waypoint.side == PlayerSide.CounterTerrorist)
        {
            icon.sprite = actionBgCT;
        }
        else if (action.waypoint.side == PlayerSide.Terrorist)
        {
            icon.sprite = actionBgT;
        }
        // The tint multiplies the sprite's colors, so the background shows the owning player's
        // color.
        icon.color = action.waypoint.parent.playerColor;
        icon.gameObject.SetActive(true);

        return icon;
    }

    public SpriteRenderer CreateIcon(WaypointAction action, SpriteRenderer prefab)
    {
        SpriteRenderer icon = UnityEngine.Object.Instantiate(prefab.gameObject).GetComponent<SpriteRenderer>();
        // The checks run in order with is, so an action matches the first listed type it is or
        // derives from.
        if (action is HoldPosition)
        {
            icon.sprite = waitIcon;
        }
        else if (action is BoostPlayer)
        {
            icon.sprite = boostIcon;
        }
        else if (action is TeleportPlayer)
        {
            icon.sprite = teleportIcon;
        }
        else if (action is RotatePlayer)
        {
            icon.sprite = rotateIcon;
        }
        else if (action is PickUpBomb)
        {
            icon.sprite = pickUpBombIcon;
        }
        else if (action is PutDownBomb)
        {
            icon.sprite = putDownBombIcon;
        }
        else if (action is GiveBomb)
        {
            icon.sprite = giveBombIcon;
        }
        else if (action is ThrowGranade)
        {
            ThrowGranade tg = (ThrowGranade)action;
            // Uses the same exact id strings as ThrowGranade and ThrowGranadeEvent; an unknown id
            // logs an error and keeps the prefab's sprite.
            if (tg.grenadeId.Equals("Incendiary"))
            {
                icon.sprite = throwGrenadeIncendiaryIcon;
            }
            else if (tg.grenadeId.Equals("Molotov"))
            {
                icon.sprite = throwGrenadeMolotovIcon;
            }
            else if (tg.grenadeId.Equals("Decoy"))
            {
                icon.sprite = throwGrenadeDecoyIcon;
            }
            else if (tg.grenadeId.Equals("Flashbang"))
            {
                icon.sprite = throwGrenadeFlashbangIcon;
            }
            else if (tg.grenadeId.Equals("High Explosive"))
            {
                icon.sprite = throwGrenadeHEIcon;
            }
            else if (tg.grenadeId.Equals("Smoke"))
            {
                icon.sprite = throwGrenadeSmokeIcon;
            }
            else
            {
                Debug.LogError("No icon for grenade: " + tg.grenadeId);
            }
        }
        else if (action is KillTarget)
        {
            icon.sprite = killTargetIcon;
        }
        else if (action is Rescue)
        {
            icon.sprite = rescueIcon;
        }
        else if (action is SpecialMove)
        {
            // SpecialMove always gets the strafe-peek icon, and SpecialJump the jump-peek icon.
            icon.sprite = specialMoveStrafePeekIcon;
        }
        else if (action is SpecialJump)
        {
            icon.sprite = specialMoveJumpPeekIcon;
        }
        else
        {
            // An unmatched action still gets an active icon with the prefab's sprite after the
            // error is logged.
            Debug.LogError("No icon for action: " + action.GetType().Name);
        }
        icon.gameObject.SetActive(true);

        return icon;
    }
}
