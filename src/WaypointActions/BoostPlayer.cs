/*
 * A waypoint action labelled "Boost" that, as an interaction, builds a BoostPlayerEvent for its
 * own player and a matching one for the partner player.
 */
using UnityEngine;

namespace WaypointActions {
    [System.Serializable]
    public class BoostPlayer : InterAction {
        internal const float boostSpeed = 0.5f;

        public override string displayName
        {
            get
            {
                return "Boost";
            }
        }

        /// <summary>
        /// Generated once per instance and passed to both events, so the two events carry the same
        /// name.
        /// </summary>
        string syncName = GenerateName();

        protected override string noInteractionPartnerMessage {
            get {
                return "You cannot boost, no buddy around.";
            }
        }

        public override TimeLineEventBase GenerateEvent(Waypoint waypoint, PlayerPreview player) {
            return new BoostPlayerEvent(this, player, waypoint, syncName, false);
        }

        public override TimeLineEventBase GenerateEventForOther(Waypoint otherWaypoint, PlayerPreview otherPlayer) {
            // The partner's event gets no waypoint and has its final flag set to true.
            return new BoostPlayerEvent(this, otherPlayer, null, syncName, true);
        }
    }
}
