/*
 * Events sharing a name are made to end at the same time across timelines. Each registers itself
 * under its name during Initialize. Its length stretches until the latest beginTime among all
 * events with that name.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Synchronizacni udalost mezi grafy
/// </summary>
public class TimeLineSynchronizeEvent : TimeLineEventBase {
	/// <summary>
	/// Nazev udalosti
	/// </summary>
	public readonly string eventName;

	public TimeLineSynchronizeEvent(string name) {
		this.eventName = name;
	}
	
	public override void Initialize (TimeLine timeLine)
	{
		// A name's list is created on first use; every instance is added, so Initialize must run
		// once per event.
		if(!timeLine.synchronizedEvents.ContainsKey(eventName)) {
			timeLine.synchronizedEvents.Add(eventName, new List<TimeLineSynchronizeEvent>());
		}
		timeLine.synchronizedEvents[eventName].Add(this);
	}

	/// <summary>
	/// Example: same-name events starting at 2 and 5 get lengths 3 and 0, so both finish at 5.
	/// </summary>
	protected override float CalculateLength(TimeLine timeLine) {
		float max = float.MinValue;
		foreach(var sync in timeLine.synchronizedEvents[eventName]) {
			max = Mathf.Max(sync.beginTime, max);
		}
		return max - beginTime;
	}
}
