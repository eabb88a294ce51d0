/*
 * Task that starts all its child tasks at once and finishes only after every one has ended.
 * Pausing or continuing it passes the call on to each child.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ParallelTask : Task
{
	readonly List<Task> tasks = new List<Task>();
	bool initialized;

	public ParallelTask(params Task[] tasks)
	{
		name = "Parallel Task Runner";
		this.tasks.AddRange(tasks);
	}

	public void AddTask(Task task) {
		if (initialized)
			throw new System.Exception("Cannot add new task to an initalized ParallelTask!");

		task.parent = this;
		tasks.Add(task);
	}

	public void AddEnumeratorTask(IEnumerator enumerator) {
		if (initialized)
			throw new System.Exception("Cannot add new task to an initalized ParallelTask!");

		EnumeratorTask task = new EnumeratorTask(enumerator);
		task.parent = this;
		tasks.Add(task);
	}

	public bool IsEmpty() {
		return tasks.Count == 0;
	}
	
	public override IEnumerator CreateInnerEnumerator()
	{
		// Once this is set, AddTask and AddEnumeratorTask throw, because the child list is being
		// iterated.
		initialized = true;
		//Start all the tasks in parallel
		foreach(Task task in tasks) {
			task.Run();
		}

		//Wait for them to finish
		foreach(Task task in tasks) {
			// Waiting on each coroutine in turn still ends only with the slowest child, since all
			// of them were started above.
			yield return task.coroutine;
		}
		finished = true;
	}

	public override void Pause() {
		base.Pause();
		foreach(var t in tasks) {
			t.Pause ();
		}
	}

	public override void Continue ()
	{
		base.Continue ();
		foreach(var t in tasks) {
			t.Continue ();
		}
	}
}
