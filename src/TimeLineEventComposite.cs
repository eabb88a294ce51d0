using System;
using System.Collections.Generic;

/// <summary>
/// Event made of sub-events, timed relative to the composite's begin
/// </summary>
public abstract class TimeLineEventComposite : TimeLineEventBase {
	/// <summary>
	/// Sub-events, their times are relative to beginTime
	/// </summary>
	protected readonly List<SubEvent> events = new List<SubEvent>();

	/// <summary>
	/// MinValue makes the first SetTime count as a forward move, so every sub-event is reached in
	/// list order.
	/// </summary>
	private float previousTime = float.MinValue;

	protected TimeLineEventComposite() {
	}

	/// <summary>
	/// Ends with the last sub-event
	/// </summary>
	public override float preservedLength {
		get {
			// Starts from the own length, so preservedLength is never below length.
			float max = length;
			foreach(var subEvent in events) {
				if(subEvent.end > max) {
					max = subEvent.end;
				}
			}
			return max;
		}
	}

	/// <summary>
	/// Hands the time relative to beginTime to every sub-event, also past the length
	/// </summary>
	public override void SetTime(float time) {
		base.SetTime( time );
		float localTime = time - beginTime;
		// Forward moves visit sub-events first to last and backward moves last to first, so
		// backward callbacks run in the reverse of the forward order. An unchanged time reaches no
		// sub-event.
		if(localTime > previousTime) {
			foreach(var subEvent in events) {
				subEvent.SetTime( localTime );
			}
		} else if(localTime < previousTime) {
			for(int i = events.Count - 1; i >= 0; --i) {
				events[i].SetTime( localTime );
			}
		}
		previousTime = localTime;
	}

	public abstract class SubEvent {
		public abstract float end { get; }
		internal abstract void SetTime(float time);
	}

	/// <summary>
	/// Instant: forward when time passes beginTime, backward when it goes back over it
	/// </summary>
	public class EventShort : SubEvent {
		public float beginTime;
		private readonly Action forward;
		private readonly Action backward;
		private float previousTime = float.MinValue;

		public EventShort(Action forward, Action backward) {
			this.forward = forward;
			this.backward = backward;
		}

		public override float end {
			get { return beginTime; }
		}

		internal override void SetTime(float time) {
			// Fires only on a crossing: forward once when time reaches beginTime, backward once
			// when it drops below it. Repeated calls on the same side do nothing.
			if(previousTime < beginTime && time >= beginTime) {
				forward();
			}
			if(previousTime >= beginTime && time < beginTime) {
				backward();
			}
			previousTime = time;
		}
	}

	/// <summary>
	/// Interval [begin, end]: enter, interpolate 0..1 inside, exit; the ends are always interpolated
	/// </summary>
	public class EventLong : SubEvent {
		public float begin;
		public float length;
		private readonly Action<float> interpolate;
		private readonly Action enter;
		private readonly Action exit;
		/// <summary>
		/// MinValue is never inside 0..1, so the first call that lands inside always runs Enter.
		/// </summary>
		private float previousFactor = float.MinValue;

		public EventLong(Action<float> interpolate, Action enter = null, Action exit = null) {
			this.interpolate = interpolate;
			this.enter = enter;
			this.exit = exit;
		}

		public override float end {
			get { return begin + length; }
		}

		internal override void SetTime(float time) {
			float factor;
			if(length > 0f) {
				factor = (time - begin) / length;
			} else {
				// A zero-length interval jumps from -1 to 2, so it is never inside and only the
				// skipped branch handles it.
				factor = time < begin ? -1f : 2f;
			}
			bool forward = factor > previousFactor;
			bool inside = factor >= 0f && factor <= 1f;
			bool wasInside = previousFactor >= 0f && previousFactor <= 1f;

			if(inside) {
				if(!wasInside) {
					Enter();
				}
				interpolate( factor );
			} else if(wasInside) {
				// Leaving snaps to the edge crossed, 1 going forward and 0 going back, before
				// Exit.
				interpolate( forward ? 1f : 0f );
				Exit();
			} else if(previousFactor < 0f && factor > 1f || previousFactor > 1f && factor < 0f) {
				// the whole interval was skipped
				Enter();
				// Ends at the edge time moved towards, so the state matches a pass that went
				// through the interval.
				interpolate( forward ? 1f : 0f );
				Exit();
			}
			previousFactor = factor;
		}

		private void Enter() {
			if(enter != null) {
				enter();
			}
		}

		private void Exit() {
			if(exit != null) {
				exit();
			}
		}
	}
}
