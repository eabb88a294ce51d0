/*
 * Lazily created scene object that owns all task queues and advances each one every LateUpdate;
 * its instance also hosts every task coroutine.
 */
using UnityEngine;
using System.Collections.Generic;

public class TaskManager : PSMonoBehaviour {
	static bool initialized;
	static TaskManager _instance;
	public static TaskManager instance {
		get {
			if (!initialized)
				Initialize();
			return _instance;
		}
	}

	readonly HashSet<TaskQueue> queues = new HashSet<TaskQueue>();

	static void Initialize() {
		// Outside play mode nothing is created and instance stays null, so the next access tries
		// again.
		if (!Application.isPlaying) return;

		initialized = true;

		GameObject gameObject = new GameObject("TaskManager");
		_instance = gameObject.AddComponent<TaskManager>();
	}

	public static TaskQueue CreateQueue(string name) {
		TaskQueue queue = new TaskQueue(name);
		instance.queues.Add(queue);
		return queue;
	}

	void Start()
	{
	
	}

	void LateUpdate() {
		foreach(TaskQueue queue in queues) {
			queue.Update();
		}
	}
}
