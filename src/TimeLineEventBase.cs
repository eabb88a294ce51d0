/// <summary>
/// Base of every timeline event
/// </summary>
public abstract class TimeLineEventBase {
	protected TimeLineEventBase() {
		// Starts valid, so a first PostIterate that passes counts as no change and a
		// zeroLengthOnFail event keeps its computed length in the first pass.
		wasValidAtLastIteration = true;
	}

	/// <summary>
	/// Absolute begin time, set by the owning sequence
	/// </summary>
	public float beginTime;

	/// <summary>
	/// The sequence the event belongs to
	/// </summary>
	public TimeLineSequence sequence;

	/// <summary>
	/// Length computed by the last iteration
	/// </summary>
	public float length {
		get;
		private set;
	}

	/// <summary>
	/// Progress at the last SetTime, (time - beginTime) / length, not clamped to 0..1
	/// </summary>
	public float factor {
		get;
		private set;
	}

	/// <summary>
	/// The last time lies inside the event, which has a length
	/// </summary>
	public bool isActive {
		get;
		private set;
	}

	/// <summary>
	/// Result of PostIterate in the previous pass
	/// </summary>
	protected bool wasValidAtLastIteration {
		get;
		private set;
	}

	/// <summary>
	/// The span the event takes up in its sequence's length
	/// </summary>
	public virtual float preservedLength {
		get { return length; }
	}

	/// <summary>
	/// An event that failed validation takes no time
	/// </summary>
	protected virtual bool zeroLengthOnFail {
		get { return false; }
	}

	/// <summary>
	/// Sets the time of the event
	/// </summary>
	/// <param name="time">Absolute time</param>
	public virtual void SetTime(float time) {
		if(length > 0f) {
			// For example, beginTime 2, length 4 and time 3 give 0.25, and time 7 gives 1.25.
			factor = (time - beginTime) / length;
		} else {
			// an event without length is passed at once
			factor = time < beginTime ? -1f : 2f;
		}
		// an event without length is never under way
		isActive = length > 0f && time >= beginTime && time <= beginTime + length;
	}

	protected abstract float CalculateLength(TimeLine timeLine);

	/// <summary>
	/// Registration at the start of a build
	/// </summary>
	public virtual void Initialize(TimeLine timeLine) {
	}

	/// <summary>
	/// Clears the state of the previous pass
	/// </summary>
	public virtual void ResetIteration() {
	}

	/// <summary>
	/// Computes the length; a changed length forces another pass
	/// </summary>
	public virtual void Iterate(TimeLine timeLine, TimeLineIterationState state) {
		float newLength = CalculateLength( timeLine );
		// An event that failed the previous pass is held at zero length, so the events after it in
		// a sequence move earlier.
		if(zeroLengthOnFail && !wasValidAtLastIteration) {
			newLength = 0f;
		}
		// The floats are compared exactly, so any change, however small, adds to changeCount.
		if(newLength != length) {
			length = newLength;
			state.changeCount++;
		}
	}

	/// <summary>
	/// Validation after the pass; failures go to state.failedEvents
	/// </summary>
	protected virtual bool PostIterate(TimeLine timeLine, TimeLineIterationState state) {
		return true;
	}

	/// <summary>
	/// Runs PostIterate; a changed validity forces another pass
	/// </summary>
	public void ManagePostIteration(TimeLine timeLine, TimeLineIterationState state) {
		bool valid = PostIterate( timeLine, state );
		if(valid != wasValidAtLastIteration) {
			state.changeCount++;
		}
		// Stored after the comparison, so the next pass is compared against this one.
		wasValidAtLastIteration = valid;
	}
}
