using UnityEngine;

/// <summary>
/// Eventy trvajuce
/// </summary>
public abstract class TimeLineEventLong : TimeLineEventBase {
	protected TimeLineEventLong() {
	}

	protected abstract bool alwaysInterpolateEnds { get; }
	/// <summary>
	/// Starting below any factor makes the first call inside the range count as an entry.
	/// </summary>
	float previousFactor = float.MinValue;
	protected bool forward {
		get;
		private set;
	}
	/// <summary>
	/// Nastavi cas udalosti
	/// </summary>
	/// <param name="time"></param>
	public override void SetTime(float time) {
		base.SetTime( time );
		forward = factor > previousFactor;

		//fiktivni vstup pro preskocene sekvence v case
		if(previousFactor < 0f && factor > 1f || previousFactor > 1f && factor < 0f) {
			if(alwaysInterpolateEnds) {
				Interpolate(forward ? 1f : 0f);
			}
			Skip();
		}

		if(factor >= 0f && factor <= 1f) {
			if(previousFactor < 0f || previousFactor > 1f) {
				Enter();
			}
			Interpolate( factor );
		} else {
			// On leaving, the event is put at the end it crossed before Exit runs.
			if(previousFactor >= 0f && previousFactor <= 1f) {
				if(alwaysInterpolateEnds) {
					Interpolate(forward ? 1f : 0f);
				}
				Exit();
			}
		}

		previousFactor = factor;
	}

	protected virtual void Skip() {

	}

	protected virtual void Enter() {

	}

	protected virtual void Exit() {

	}

	/// <summary>
	/// Interpoluje pozici udalosti
	/// </summary>
	/// <param name="factor">Interval 0..1</param>
	protected abstract void Interpolate(float factor);
}
