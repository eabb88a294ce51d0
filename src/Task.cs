/*
 * Base for units of work run as coroutines on the shared TaskManager, with started, paused and
 * finished flags that subclasses and queues read.
 */
using UnityEngine;
using System.Collections;

public abstract class Task
{
	public object parent;
	public string name;
	protected bool paused;
	public bool started { get; private set; }
	public bool finished { get; protected set; }
	public Coroutine coroutine { get; private set; }
	public abstract IEnumerator CreateInnerEnumerator();

	/// <summary>
	/// A second Run unpauses the task instead of starting another coroutine; this is how TaskQueue
	/// resumes a head task it paused.
	/// </summary>
	internal Coroutine Run() {
		if (started) {
			Continue();
			return coroutine;
		} else {
			started = true;
			coroutine = TaskManager.instance.StartCoroutine(CreateInnerEnumerator());
			return coroutine;
		}
	}

	public void LogStackTrace() {
		if (Application.isEditor) {
			AddOwnStackTrace(null);
		}
	}

	/// <summary>
	/// Appends this task's name and walks up the parent chain, logging the trace once a GameObject
	/// or TaskQueue is reached.
	/// </summary>
	protected string AddOwnStackTrace(string trace) {
		if (trace == null)
			trace = name;
		else
			trace = trace + "\n" + name;

		if (parent is GameObject) {
			Debug.Log(trace, (GameObject)parent);
			return null;
		} else {
			if (parent is Task) {
				trace = ((Task)parent).AddOwnStackTrace(trace);
			} 
			if (parent is TaskQueue) {
				trace = ((TaskQueue)parent).AddOwnStackTrace(trace);
			}
		}

		return trace;
	}

	public virtual void Pause() {
		paused = true;
	}

	public virtual void Continue() {
		paused = false;
	}
}
