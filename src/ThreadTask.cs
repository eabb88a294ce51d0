/*
 * Runs an action on a separate thread, logging any exception it throws, and checks once per frame
 * until the thread ends before marking the task finished.
 */
using UnityEngine;
using System.Collections;
using System.Threading;

public class ThreadTask : Task {

	System.Action action;
	public ThreadTask(System.Action action) {
		this.action = action;
	}

	public override IEnumerator CreateInnerEnumerator()
	{
		Thread thread = new Thread(() => {
			try {
				action();
			} catch(System.Exception e) {
				Debug.LogException(e);
			}
		});
		thread.Start();
		while(true) {
			if (!thread.IsAlive)
				break;
			yield return null;
		}
		finished = true;
	}
}
