/*
 * A composite timeline event that previews a grenade throw in three back-to-back sub-intervals.
 * First the player turns toward the target, then a grenade object flies in a straight line to it,
 * and then the grenade type's particle effect plays there. CalculateLength lays out those
 * intervals, takes a grenade from the sequence's player data and records the final facing for
 * later events. PostIterate fails the event when no grenade was available. CalculateLength returns
 * only the wind-up, while preservedLength reports the full span. SetTime takes the grenade out of
 * the visible layout when playback passes the start, and puts it back on rewind.
 */
using System;
using UnityEngine;

namespace WaypointActions
{
    public class ThrowGranadeEvent : TimeLineEventComposite
    {
        private ThrowGranade action;
        private PlayerPreview player;
        private Waypoint waypoint;

        /// <summary>
        /// The live grenade object, which exists only between GrenadeEnter and GrenadeExit.
        /// </summary>
        private GameObject grenade;

        private EventLong rotateInterval;
        private EventLong grenadeInterval;
        private EventLong particleInterval;

        /// <summary>
        /// firstAngle is the facing left by earlier events, and angle is the yaw toward the target;
        /// RotateInterpolate blends between them.
        /// </summary>
        private float firstAngle, angle;

        private ParticleSystem currentParticle;
        private float currentParticleDuration;

        /// <summary>
        /// Picked in the constructor from grenadeId; its duration plus start lifetime sets the
        /// effect interval.
        /// </summary>
        private ParticleSystem particlePrefab;

        /// <summary>
        /// Whether CalculateLength could remove a grenade from the sequence's player data;
        /// PostIterate fails the event when it is false.
        /// </summary>
        private bool hasGrenadeToThrow;

        public ThrowGranadeEvent(ThrowGranade action, PlayerPreview player, Waypoint waypoint)
        {
            this.action = action;
            this.player = player;
            this.waypoint = waypoint;

            // Every interval gets an interpolate callback; the flight and effect intervals also
            // get enter and exit callbacks that create and destroy their objects.
            rotateInterval = new EventLong(RotateInterpolate);
            grenadeInterval = new EventLong(GrenadeInterpolate, GrenadeEnter, GrenadeExit);
            particleInterval = new EventLong(ParticleInterpolate, ParticleEnter, ParticleExit);

            if (action.grenadeId.Equals("Incendiary"))
            {
                particlePrefab = PreviewManager.instance.grenadeIncendiary;
            }
            else if (action.grenadeId.Equals("Molotov"))
            {
                particlePrefab = PreviewManager.instance.grenadeMolotov;
            }
            else if (action.grenadeId.Equals("Decoy"))
            {
                particlePrefab = PreviewManager.instance.grenadeDecoy;
            }
            else if (action.grenadeId.Equals("Flashbang"))
            {
                particlePrefab = PreviewManager.instance.grenadeFlash;
            }
            else if (action.grenadeId.Equals("High Explosive"))
            {
                particlePrefab = PreviewManager.instance.grenadeHighExplosive;
            }
            else if (action.grenadeId.Equals("Smoke"))
            {
                particlePrefab = PreviewManager.instance.grenadeSmoke;
            }
            else { throw new Exception("Unknown grenadeId"); }
        }

        public override float preservedLength
        {
            get
            {
                // Covers all three sub-intervals, for example 0.5 + 0.5 + 3 = 4, while
                // CalculateLength returns only 0.5.
                return maxLength;
            }
        }

        protected override bool zeroLengthOnFail
        {
            get
            {
                // fail means that the player doesn't have this grenade,
                // so set length to zero, so that letting it in the timeline
                // won't slow down the throw of other grenades
                return true;
            }
        }

        protected override float CalculateLength(TimeLine timeLine)
        {
            // calculate throw time
            Vector3 start = waypoint.transform.position;
            // The throw starts at the waypoint's position, not at the player's current position.
            Vector3 end = action.target;
            Vector3 delta = end - start;
            float flightDistance = delta.magnitude;

            // calculate angle
            angle = Quaternion.LookRotation(delta, Vector3.up).eulerAngles.y;

            // fill composite time line
            rotateInterval.begin = 0;
            // Example: a 25-unit throw gives a turn from 0 to 0.5, a flight from 0.5 to 1.0 (25 /
            // 50), and the effect from 1.0 onward.
            rotateInterval.length = ThrowGranade.throwDelay;

            grenadeInterval.begin = rotateInterval.end;
            grenadeInterval.length = flightDistance / ThrowGranade.throwVelocity;

            particleInterval.begin = grenadeInterval.end;
            // Duration plus startLifetime covers the emission time and the lifetime of the last
            // particles emitted.
            currentParticleDuration = particlePrefab.duration + particlePrefab.startLifetime;
            particleInterval.length = currentParticleDuration;

            // remove one grenade of the player
            hasGrenadeToThrow = sequence.GetData<Player>().layout.RemoveGrenade(action.grenadeId);

            // The sub-events are rebuilt on every length calculation, so an invalid throw leaves
            // none behind.
            events.Clear();
            if (wasValidAtLastIteration)
            {
                PlayerPreviewEventData previewData = sequence.GetData<PlayerPreviewEventData>();
                // With no earlier facing recorded, the turn starts from yaw 0.
                if (previewData.angle != null)
                {
                    firstAngle = previewData.angle.Value;
                }
                else
                {
                    firstAngle = 0;
                }

                // Stored so that the next event in the sequence starts from the facing this throw
                // ends with.
                previewData.angle = angle;

                // include the sub-events
                events.Add(rotateInterval);
                events.Add(grenadeInterval);
                events.Add(particleInterval);

                maxLength = particleInterval.end;

                // Only the wind-up is returned; the flight and the effect run past it up to
                // maxLength.
                return ThrowGranade.throwDelay;
            }
            else
            {
                // An invalid throw has zero length and zero preserved span, so it does not delay
                // other throws.
                maxLength = 0;
                // the event is not valid, don't include the sub-events
                return 0;
            }
        }

        protected override bool PostIterate(TimeLine timeLine, TimeLineIterationState state)
        {
            if (!hasGrenadeToThrow)
            {
                state.failedEvents.Add(new Tuple<string, object>("You don't have this grenade.", waypoint));
                return false;
            }
            return true;
        }

        private void GrenadeEnter()
        {
            grenade = UnityEngine.Object.Instantiate(PreviewManager.instance.granadePrefab);
            // The grenade is placed under the terrorist container, or under the counter-terrorist
            // container for any other side.
            if (player.player.side == PlayerSide.Terrorist)
            {
                grenade.transform.SetParent(PreviewManager.instance.tContainer);
            }
            else
            {
                grenade.transform.SetParent(PreviewManager.instance.ctContainer);
            }
        }

        private void GrenadeExit()
        {
            UnityEngine.Object.Destroy(grenade);
            grenade = null;
        }

        private void GrenadeInterpolate(float factor)
        {
            Vector3 start = waypoint.transform.position;
            Vector3 end = action.target;

            // A straight line with no arc, so factor 0.5 puts the grenade at the midpoint.
            grenade.transform.position = Vector3.Lerp(start, end, factor);
        }

        private void RotateInterpolate(float factor)
        {
            // LerpAngle takes the shorter way round; from 350 to 10 degrees it passes through 0,
            // not 180.
            float a = Mathf.LerpAngle(firstAngle, angle, factor);
            player.transform.rotation = Quaternion.AngleAxis(a, Vector3.up);
        }

        private void ParticleInterpolate(float factor)
        {
            // The effect is restarted at time zero and then simulated forward without restarting.
            // This makes scrubbing backward show the same frame as playing forward.
            currentParticle.Simulate(0, true, true);
            // At factor 0 the effect stays at its restarted start.
            if (factor > 0)
            {
                currentParticle.Simulate(factor * currentParticleDuration, true, false);
            }
        }

        private void ParticleEnter()
        {
            currentParticle = GameObject.Instantiate<ParticleSystem>(particlePrefab);
            if (player.player.side == PlayerSide.Terrorist)
            {
                currentParticle.transform.SetParent(PreviewManager.instance.tContainer);
            }
            else
            {
                currentParticle.transform.SetParent(PreviewManager.instance.ctContainer);
            }
            currentParticle.transform.position = action.target;
            foreach (ParticleSystem par in currentParticle.GetComponentsInChildren<ParticleSystem>())
            {
                // Each child system gets its own seed, from 1 to int.MaxValue - 1, so separate
                // throws do not share a particle pattern.
                par.randomSeed = (uint)UnityEngine.Random.Range(1, int.MaxValue);
            }
            // Paused, so the effect advances only through the Simulate calls in
            // ParticleInterpolate.
            currentParticle.Pause(true);
        }

        private void ParticleExit()
        {
            GameObject.Destroy(currentParticle.gameObject);
            currentParticle = null;
        }

        public override void SetTime(float time)
        {
            // previousTime starts at float.MinValue, so the first call at or after beginTime
            // counts as a forward crossing.
            base.SetTime(time);
            if (previousTime < beginTime && time >= beginTime)
            {
                // position reached, remove grenade from layout to show the right about
                removedGrenadeSlot = player.player.layout.RemoveGrenadeSlot(action.grenadeId, out removedGrenade);
            }
            // Moving back before the start puts the removed grenade into its old slot, which
            // undoes the forward crossing.
            if (previousTime >= beginTime && time < beginTime)
            {
                // position left, restore grenade layout (this un-does the removal of this grenade done above)
                // set the grenade in the player's model
                player.player.layout.SetGrenade(removedGrenade, removedGrenadeSlot);
            }
            previousTime = time;
        }
        /// <summary>
        /// The grenade and slot taken on the last forward crossing, kept so that a rewind can
        /// restore them.
        /// </summary>
        private Weapon removedGrenade = null;
        private int removedGrenadeSlot;
        private float previousTime = float.MinValue;
        /// <summary>
        /// The full span up to the end of the effect, or 0 when the event is invalid;
        /// preservedLength returns it.
        /// </summary>
        private float maxLength;
    }
}
