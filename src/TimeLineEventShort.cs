/// <summary>
/// Eventy kratke
/// </summary>
public abstract class TimeLineEventShort : TimeLineEventBase {
	protected TimeLineEventShort() {
	}

	/// <summary>
	/// Starts at float.MinValue, so the first SetTime at or after beginTime fires Forward.
	/// </summary>
	float previousTime = float.MinValue;
	/// <summary>
	/// Nastavi pozici
	/// </summary>
	/// <param name="time">Cas</param>
	public override void SetTime(float time) {
		base.SetTime( time );
		// Forward fires on crossing beginTime upward, and Backward on crossing it downward.
		if(previousTime < beginTime && time >= beginTime) {
			Forward();
		}
		if(previousTime >= beginTime && time < beginTime) {
			Backward();
		}
		previousTime = time;
	}
	/// <summary>
	/// Short events take no time in the sequence.
	/// </summary>
	protected override float CalculateLength(TimeLine timeLine) {
		return 0f;
	}

	protected abstract void Forward();
	protected abstract void Backward();

}
