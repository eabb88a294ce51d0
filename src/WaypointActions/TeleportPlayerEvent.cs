/*
 * A timeline event that moves the player preview in a straight line from its waypoint to the next
 * sibling waypoint over a fixed time. On each iteration, PostIterate looks up that next waypoint
 * and fails the event when there is none. Interpolate moves the player only when the last
 * iteration was valid.
 */
using UnityEngine;
using System;

namespace WaypointActions
{
    public class TeleportPlayerEvent : TimeLineEventLong
    {
        private TeleportPlayer action;
        private PlayerPreview player;

        private Waypoint waypoint1;
        private Waypoint waypoint2;

        public TeleportPlayerEvent(TeleportPlayer action, PlayerPreview player, Waypoint waypoint)
        {
            this.action = action;
            this.player = player;

            this.waypoint1 = waypoint;
        }

        protected override bool alwaysInterpolateEnds
        {
            get
            {
                return true;
            }
        }

        protected override float CalculateLength(TimeLine timeLine)
        {
            // The length is the constant teleportSpeed, used as a duration whatever the distance.
            return TeleportPlayer.teleportSpeed;
        }

        protected override bool PostIterate(TimeLine timeLine, TimeLineIterationState state)
        {
            // The destination is the next child under the same parent, so the hierarchy order of
            // waypoints decides where the player goes.
            int nextIndex = waypoint1.transform.GetSiblingIndex() + 1;
            waypoint2 = null;
            if (nextIndex < waypoint1.transform.parent.childCount)
            {
                waypoint2 = waypoint1.transform.parent.GetChild(nextIndex).GetComponent<Waypoint>();
            }

            // The last child has no successor, so the event fails with a message that refers to
            // this waypoint.
            if (waypoint2 == null)
            {
                state.failedEvents.Add(new Tuple<string, object>("You cannot super jump on the last waypoint.", waypoint1));
                return false;
            }

            return true;
        }

        protected override void Interpolate(float factor)
        {
            // only do something if the event is valid
            if (wasValidAtLastIteration)
            {
                player.transform.position = Vector3.Lerp(waypoint1.transform.position, waypoint2.transform.position, factor);
            }
        }
    }
}
