/*
 * A serializable waypoint action for throwing a grenade, keyed by the grenadeId string. It
 * produces a ThrowGranadeEvent for the timeline and picks a map marker from WaypointManager by
 * that id. The two constants set the event's timing: a fixed wind-up and the flight speed.
 */
using UnityEngine;
using System;

namespace WaypointActions
{
    [Serializable]
    public class ThrowGranade : WaypointTarget
    {
        /// <summary>
        /// ThrowGranadeEvent uses this as the length of the turn toward the target before the
        /// throw.
        /// </summary>
        internal const float throwDelay = 0.5f;
        /// <summary>
        /// Flight time is distance / throwVelocity, so a 25-unit throw lasts 0.5.
        /// </summary>
        internal const float throwVelocity = 50;

        public string grenadeId;

        public override string displayName
        {
            get
            {
                return "Grenade " + grenadeId;
            }
        }

        public override TimeLineEventBase GenerateEvent(Waypoint waypoint, PlayerPreview player)
        {
            return new ThrowGranadeEvent(this, player, waypoint);
        }

        protected override SpriteRenderer GetTargetIcon()
        {
            Debug.Log("grenade " + grenadeId.ToString());
            // Ids are compared exactly and case-sensitively; any other id falls through to the
            // base icon.
            if (grenadeId.Equals("Incendiary"))
            {
                return WaypointManager.instance.grenadeFireIncendiaryPrefab;
            }
            if (grenadeId.Equals("Molotov"))
            {
                return WaypointManager.instance.grenadeFireMolotovPrefab;
            }
            if (grenadeId.Equals("Decoy"))
            {
                return WaypointManager.instance.grenadeDecoyPrefab;
            }
            if (grenadeId.Equals("Flashbang"))
            {
                return WaypointManager.instance.grenadeFlashbangPrefab;
            }
            if (grenadeId.Equals("High Explosive"))
            {
                return WaypointManager.instance.grenadeHEPrefab;
            }
            if (grenadeId.Equals("Smoke"))
            {
                return WaypointManager.instance.grenadeSmokePrefab;
            }
            return base.GetTargetIcon();
        }
    }
}
