/*
 * Groups events that run one after another and share per-type data. Iterate lays the events out
 * end to end from the sequence's beginTime. SetTime forwards time to the events in order when
 * moving forward and in reverse when moving back. A cut time freezes the events at that point.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Objekt seskupující posloupnost udalosti
/// </summary>
public class TimeLineSequence : TimeLineEventBase {
	private float maxLength = 0f;
	/// <summary>
	/// Only ever lowered through cutFrom; ResetIteration restores it to MaxValue.
	/// </summary>
	private float _cutFrom = float.MaxValue;
	private float previousTime = float.MinValue;
	/// <summary>
	/// One instance per type, shared by all events in this sequence; cleared on every
	/// ResetIteration.
	/// </summary>
	private Dictionary<Type, object> data = new Dictionary<Type, object>();
	/// <summary>
	/// Sekvence udalosti v posloupnosti
	/// </summary>
	public readonly List<TimeLineEventBase> events = new List<TimeLineEventBase>();

	/// <summary>
	/// Posloupnost eventu
	/// </summary>
	public TimeLineSequence() {
	}

	/// <summary>
	/// Ustřihne sekvenci od urceneho casu, bez zmeny dat
	/// </summary>
	public float cutFrom {
		get { return _cutFrom; }
		// Keeps the earliest cut requested. Setting 5 and then 8 leaves 5.
		set { if(value < _cutFrom) _cutFrom = value; }
	}

	/// <summary>
	/// Ustřižení sekvence
	/// </summary>
	public bool isCut {
		get { return previousTime > cutFrom; }
	}

	/// <summary>
	/// Ziska sdilena data mezi eventy v sekvenci
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <returns></returns>
	public T GetData<T>() where T : class {
		// Creates a default instance on first access, so T needs a public parameterless
		// constructor.
		Type type = typeof( T );
		if(!data.ContainsKey( type )) {
			data.Add( type, Activator.CreateInstance<T>() );
		}
		return (T)data[type];
	}
	/// <summary>
	/// Zapise data do sekvence
	/// </summary>
	/// <typeparam name="T"></typeparam>
	/// <param name="value"></param>
	public void SetData<T>(T value) where T : class {
		Type type = typeof( T );
		if(!data.ContainsKey( type )) {
			data.Add( type, value );
		} else {
			data[type] = value;
		}
	}

	#region implemented abstract members of TimeLineEventBase
	
	public override void Initialize (TimeLine timeLine)
	{
		foreach(var timeLineEventBase in events) {
			timeLineEventBase.Initialize( timeLine );
		}
	}

	public override void ResetIteration() {
		data.Clear();
		_cutFrom = float.MaxValue;
		foreach(var timeLineEventBase in events) {
			timeLineEventBase.ResetIteration();
		}
	}

	/// <summary>
	/// Each event starts where the previous one's length ends, so lengths 2 and 3 give begin times
	/// +0 and +2. The sequence length is the furthest start plus preservedLength.
	/// </summary>
	public override void Iterate(TimeLine timeLine, TimeLineIterationState state) {
		float sequenceTime = 0f;
		maxLength = 0;
		foreach(var timeLineEventBase in events) {
			timeLineEventBase.sequence = this;
			timeLineEventBase.beginTime = beginTime + sequenceTime;
			timeLineEventBase.Iterate( timeLine, state );
			if(sequenceTime + timeLineEventBase.preservedLength > maxLength) {
				maxLength = sequenceTime + timeLineEventBase.preservedLength;
			}
			sequenceTime += timeLineEventBase.length;
		}
		base.Iterate( timeLine, state );
	}

	protected override bool PostIterate(TimeLine timeLine, TimeLineIterationState state) {
		foreach(var timeLineEventBase in events) {
			timeLineEventBase.ManagePostIteration(timeLine, state);
		}
		return true;
	}

	protected override float CalculateLength (TimeLine timeLine)
	{
		return maxLength;
	}
	
	public override void SetTime (float time)
	{
		base.SetTime (time);
		// Past the cut, the events get cutFrom once when the time crosses it, and later times are
		// ignored.
		if(time > cutFrom) {
			if(previousTime < cutFrom) {
				foreach(var timeLineEventBase in events) {
					timeLineEventBase.SetTime (cutFrom);
				}
			}
			previousTime = time;
			return;
		}
		if(time > previousTime) {
			foreach(var timeLineEventBase in events) {
				timeLineEventBase.SetTime (time);
			}
		} else if (time < previousTime) {
			// Going backward visits later events first.
			for(int i= events.Count - 1;i >= 0;--i) {
				events[i].SetTime(time);
			}
		}
		previousTime = time;
	}
	#endregion


}
