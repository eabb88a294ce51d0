/*
 * Keeps hostage snapshots on a timeline without blending them: the earlier state is always used,
 * and executing a snapshot changes nothing.
 */
using UnityEngine;

public class HostageInterpolator : TimeLineInterpolator<HostageState>
{
    protected override HostageState Interpolate(HostageState from, HostageState to, float factor)
    {
        return from;
    }

    protected override void ExecuteSnapshot(HostageState snapshot)
    {
    }
		
}

public class HostageState
{
    public GameObject hostage;
    public bool rescued;
}
