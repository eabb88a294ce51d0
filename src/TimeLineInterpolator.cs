using System.Collections.Generic;

public abstract class TimeLineInterpolator {
	protected TimeLineInterpolator() {
	}

	/// <summary>
	/// Nastavi cas pro cast
	/// </summary>
	/// <param name="time">Interval 0..1</param>
	public abstract void SetTime(float time);

	/// <summary>
	/// Inicializace interpolatoru
	/// </summary>
	public virtual void Initialize() {
	}
}

/// <summary>
/// Holds snapshots keyed by time and blends the two that surround the requested time.
/// </summary>
public abstract class TimeLineInterpolator<T> : TimeLineInterpolator where T : class {
	protected readonly List<InterpolationPoint> snapshots = new List<InterpolationPoint>();

	protected TimeLineInterpolator() {
	}

	/// <summary>
	/// Prida snapshot v casove ose
	/// </summary>
	/// <param name="time"></param>
	/// <param name="snapshot"></param>
	public void AddSnapshot(float time, T snapshot) {
		snapshots.Add( new InterpolationPoint { time = time, value = snapshot } );
	}

	/// <summary>
	/// Provede interpolaci v danem case
	/// </summary>
	/// <param name="time">Interval 0..1</param>
	/// <returns>Interpolace snap shotu</returns>
	public T Interpolate(float time) {
		// Sorted on every call, so snapshots may be added in any order.
		snapshots.Sort();
		if(snapshots.Count == 0) {
			return null;
		}
		// Before the first snapshot, or with only one snapshot, the first value is held.
		if(snapshots[0].time > time || snapshots.Count == 1) {
			return snapshots[0].value;
		}
		for(int i = 0; i < snapshots.Count - 1; ++i) {
			if(snapshots[i].time <= time && snapshots[i + 1].time >= time) {
				float range = snapshots[i + 1].time - snapshots[i].time;
				// Snapshots at 0.2 and 0.6 with time 0.3 give factor 0.25. Two snapshots at the
				// same time give factor 1, which is the later of the pair.
				float factor = range > 0f ? (time - snapshots[i].time) / range : 1f;
				return Interpolate( snapshots[i].value, snapshots[i + 1].value, factor );
			}
		}
		// Past the last snapshot the last value is held.
		return snapshots[snapshots.Count - 1].value;
	}

	public override void SetTime (float time)
	{
		T interpolated = Interpolate (time);
		// With no snapshots, or a null snapshot value, nothing is executed.
		if (interpolated != null) {
			ExecuteSnapshot (interpolated);
		}
	}

	/// <summary>
	/// Interpolace snapshotu v danem casovem bode
	/// </summary>
	/// <param name="from">Pocatecni snapshot</param>
	/// <param name="to">Koncovy snapshot</param>
	/// <param name="factor">Interval 0..1</param>
	/// <returns>Vraci vypocitany objekt z interpolace</returns>
	protected abstract T Interpolate(T from, T to, float factor);
	/// <summary>
	/// Provede samotny snapshot udalost
	/// </summary>
	/// <param name="snapshot">Prave vypocitany interpolovany objekt</param>
	protected abstract void ExecuteSnapshot(T snapshot);

	public class InterpolationPoint : System.IComparable {
		public float time;
		public T value;

		#region IComparable implementation
		public int CompareTo(object obj) {
			if(!(obj is InterpolationPoint)) {
				// Anything that is not an InterpolationPoint compares as smaller than this point.
				return 1;
			}
			return this.time.CompareTo( ((InterpolationPoint)obj).time );
		}
		#endregion
	}
}
