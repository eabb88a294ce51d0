/*
 * Drives a bomb preview and its explosion effect from a timeline of BombState snapshots.
 * Interpolate returns the earlier state unchanged, so the bomb jumps between snapshots instead of
 * blending. Initialize must run before SetTime: it fills in positions for defuse snapshots and
 * finds the plant time and plant position of a bomb that is not defused in time. SetTime then
 * plays the explosion by rebuilding a particle effect at the time elapsed since the countdown ran
 * out.
 */
using UnityEngine;

public class BombInterpolator : TimeLineInterpolator<BombState>
{
    GameObject bomb;
    float? setTime;
    ParticleSystem currentParticle;
    float currentParticleDuration;
    Vector3 bombSetPosition;

    protected override BombState Interpolate(BombState from, BombState to, float factor)
    {
        return from;
    }

    protected override void ExecuteSnapshot(BombState snapshot)
    {
        // A null position means no bomb exists at this snapshot. The object is created once under
        // the preview container and reused.
        if (snapshot.currentPosition != null)
        {
            if (bomb == null)
            {
                bomb = GameObject.Instantiate(PreviewManager.instance.bombPrefab);
                bomb.transform.SetParent(PreviewManager.instance.tContainer);
            }

            bomb.transform.position = snapshot.currentPosition.Value;

            if (snapshot.defused)
            {
                bomb.GetComponent<MeshRenderer>().material.color = Color.blue;
            }
            else
            {
                bomb.GetComponent<MeshRenderer>().material.color = Color.red;
            }
        }

        // Clears the bomb once a snapshot without a position is reached.
        if (snapshot.currentPosition == null && bomb != null)
        {
            GameObject.Destroy(bomb);
        }
    }

    public override void Initialize()
    {
        Vector3? lastPosition = null;
        setTime = null;
        foreach (var snapshot in snapshots)
        {
            if (snapshot.value.defused)
            {
                // A defuse snapshot takes the previous snapshot's position, even if that is null,
                // replacing its own.
                snapshot.value.currentPosition = lastPosition;
                // Defusing before the countdown ends cancels the explosion: plant at 10, countdown
                // 45, defuse at 40 gives 40 < 55, so setTime is cleared and a later plant snapshot
                // can set it again.
                if (setTime != null && snapshot.time < setTime.Value + StrategyManager.instance.strategy.bombCountdownDuration)
                {
                    setTime = null;
                }
            }

            if (setTime == null && snapshot.value.set)
            {
                setTime = snapshot.time;
                // A snapshot flagged as set must carry a position, because Value is read here.
                bombSetPosition = snapshot.value.currentPosition.Value;
            }

            lastPosition = snapshot.value.currentPosition;
        }

        // The explosion stays on screen for the emission duration plus one particle lifetime.
        currentParticleDuration = PreviewManager.instance.bombExplosion.duration + PreviewManager.instance.bombExplosion.startLifetime;
    }

    public override void SetTime(float time)
    {
        base.SetTime(time);

        if (setTime != null)
        {
            // Time since the countdown ran out: plant at 10, countdown 45, time 57 gives 2.
            float bombTime = time - StrategyManager.instance.strategy.bombCountdownDuration - setTime.Value;

            // The explosion only exists inside this window and is destroyed outside it.
            if (bombTime >= 0 && bombTime < currentParticleDuration)
            {
                if (currentParticle == null)
                {
                    currentParticle = GameObject.Instantiate(PreviewManager.instance.bombExplosion);
                    currentParticle.transform.SetParent(PreviewManager.instance.tContainer);
                    currentParticle.transform.position = bombSetPosition;

                    var allParticles =  currentParticle.GetComponentsInChildren<ParticleSystem>();

                    foreach (var particle in allParticles)
                    {
                        // Each child system gets a random seed before it is paused, so each
                        // created explosion looks different.
                        particle.randomSeed = (uint)Random.Range(1, int.MaxValue);
                    }

                    currentParticle.Pause(true);
                }
                else
                {
                    // Resets to zero and then advances by bombTime without restarting, so
                    // scrubbing backwards gives the same frame as scrubbing forwards.
                    currentParticle.Simulate(0, true, true);

                    if (bombTime > 0)
                    {
                        currentParticle.Simulate(bombTime, true, false);
                    }
                }
            }

            if (currentParticle != null)
            {
                if (bombTime < 0 || bombTime >= currentParticleDuration)
                {
                    GameObject.Destroy(currentParticle.gameObject);
                    currentParticle = null;
                }
            }
        }
    }
}

public class BombState
{
    public PlayerPreview currentPlayer;
    /// <summary>
    /// Null when no bomb is in the scene; set and defused mark the plant and defuse snapshots.
    /// </summary>
    public Vector3? currentPosition;
    public bool set;
    public bool defused;
}
