/*
 * A waypoint action shown as "Peek-jump" whose timeline event is a SpecialJumpEvent built from
 * this action, the player and the waypoint; length defaults to 2.
 */
using System;

namespace WaypointActions
{
    [Serializable]
    public class SpecialJump : WaypointAction
    {
        public float length = 2f;

        public override string displayName
        {
            get
            {
                return "Peek-jump";
            }
        }

        public override TimeLineEventBase GenerateEvent(Waypoint waypoint, PlayerPreview player)
        {
            return new SpecialJumpEvent(this, player, waypoint);
        }
    }
}
