/*
 * Runs tasks one after another: only the head runs, and once it reports finished, Update removes
 * it and starts the next.
 */
using UnityEngine;
using System.Collections.Generic;

public class TaskQueue {
	string name;
	protected readonly LinkedList<Task> tasks = new LinkedList<Task>();

	public TaskQueue(string name) {
		this.name = name;
	}

	public string AddOwnStackTrace(string trace) {
		if (trace == null)
			trace = name;
		else
			trace = trace + "\n" + name;

		Debug.Log(trace, TaskManager.instance);
		return null;
	}

	public virtual void Update() {
		if (tasks.Count == 0) return;

		if (tasks.First.Value.finished) {
			tasks.RemoveFirst();
			if (tasks.Count > 0)
				tasks.First.Value.Run();
		}
	}

	public void QueueTask(Task task) {
		tasks.AddLast(task);

		// Only a task that lands in an empty queue starts at once; later tasks wait for Update.
		if (tasks.Count == 1)
			task.Run();
	}

	/// <summary>
	/// The paused head resumes through Run only after the priority task finishes and is removed.
	/// </summary>
	public void QueuePriorityTask(Task task) {
		if (tasks.Count > 0)
			tasks.First.Value.Pause();

		tasks.AddFirst(task);

		task.Run();
	}

	public bool IsEmpty() {
		return tasks.Count == 0;
	}
}
