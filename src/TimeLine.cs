using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The whole preview: one sequence per player and the shared interpolators
/// </summary>
public class TimeLine {
	/// <summary>
	/// Passes after which the build gives up as a deadlock
	/// </summary>
	private const int maxIterations = 100;

	/// <summary>
	/// One sequence per player
	/// </summary>
	public readonly List<TimeLineSequence> sequences = new List<TimeLineSequence>();

	/// <summary>
	/// Synchronized events by name, filled by their Initialize
	/// </summary>
	public readonly Dictionary<string, List<TimeLineSynchronizeEvent>> synchronizedEvents = new Dictionary<string, List<TimeLineSynchronizeEvent>>();

	/// <summary>
	/// Replaced at the start of every pass in Build, so interpolators from an earlier pass are
	/// dropped.
	/// </summary>
	private Dictionary<string, TimeLineInterpolator> interpolators = new Dictionary<string, TimeLineInterpolator>();

	/// <summary>
	/// Duration of the built timeline, the end of the longest sequence
	/// </summary>
	public float length {
		get;
		private set;
	}

	/// <summary>
	/// The interpolator registered under the id, created on first use
	/// </summary>
	public T GetInterpolator<T>(string id) where T : TimeLineInterpolator, new() {
		TimeLineInterpolator interpolator;
		if(!interpolators.TryGetValue( id, out interpolator )) {
			interpolator = new T();
			interpolators.Add( id, interpolator );
		}
		return (T)interpolator;
	}

	/// <summary>
	/// Iterates the sequences until a pass changes nothing
	/// </summary>
	/// <returns>State of the last pass with its failed events</returns>
	public TimeLineIterationState Build() {
		// Cleared once per build, before Initialize refills it. Later passes do not clear it.
		synchronizedEvents.Clear();
		foreach(var sequence in sequences) {
			sequence.Initialize( this );
		}

		TimeLineIterationState state;
		int pass = 0;
		while(true) {
			state = new TimeLineIterationState();
			// every pass starts from the initial state: shared data, cuts and snapshots are made again by the events
			interpolators = new Dictionary<string, TimeLineInterpolator>();
			foreach(var sequence in sequences) {
				sequence.ResetIteration();
			}
			foreach(var sequence in sequences) {
				sequence.Iterate( this, state );
			}
			foreach(var sequence in sequences) {
				sequence.ManagePostIteration( this, state );
			}
			// Stops at the first pass that changes nothing. Otherwise the hundredth pass ends the
			// build, and its state is returned flagged as a deadlock.
			if(state.changeCount == 0) {
				break;
			}
			if(++pass >= maxIterations) {
				state.isInDeadLock = true;
				Debug.LogWarning( "Timeline did not settle after " + maxIterations + " passes" );
				break;
			}
		}

		// Only the interpolators of the last pass are initialized, and SetTime uses those.
		foreach(var interpolator in interpolators.Values) {
			interpolator.Initialize();
		}

		// Sequences starting at 5 lasting 20 and at 0 lasting 22 give a length of 25.
		length = 0f;
		foreach(var sequence in sequences) {
			length = Mathf.Max( length, sequence.beginTime + sequence.length );
		}
		return state;
	}

	/// <summary>
	/// Applies the timeline at the absolute time
	/// </summary>
	public void SetTime(float time) {
		foreach(var sequence in sequences) {
			sequence.SetTime( time );
		}
		foreach(var interpolator in interpolators.Values) {
			interpolator.SetTime( time );
		}
	}
}
