/*
 * Mutable state shared across an iteration pass: deadlock flag, change count, and failed events.
 */
using System;
using System.Collections.Generic;

public class TimeLineIterationState {
	public bool isInDeadLock;
	public int changeCount;
	public List<Tuple<string, object>> failedEvents = new List<Tuple<string, object>>();
}
