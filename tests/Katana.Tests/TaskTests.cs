/*
 * A queue from TaskManager runs enumerator, interruptable, thread and parallel tasks a frame at a
 * time; Steps logs its name plus the step index on each frame, so the log shows the order in which
 * tasks ran.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class TaskTests
{
	readonly List<string> log = new List<string>();
	readonly TaskQueue queue;

	public TaskTests()
	{
		Scene.Reset();
		queue = TaskManager.CreateQueue("test");
	}

	IEnumerator Steps(string name, int count)
	{
		// Each step logs then yields, so one entry lands per frame the task runs.
		for (int i = 0; i < count; i++)
		{
			log.Add(name + i);
			yield return null;
		}
	}

	[Fact]
	public void QueueRunsTasksInOrderAndPriorityTaskPausesTheRunningOne()
	{
		queue.QueueTask(new EnumeratorTask(Steps("a", 3)) { parent = queue });
		queue.QueueTask(new EnumeratorTask(Steps("b", 1)) { parent = queue });
		PlayerLoop.Frame();
		// After a0, the priority task runs once a1 is done; then a finishes with a2 and b follows,
		// as the expected log shows.
		queue.QueuePriorityTask(new EnumeratorTask(Steps("p", 2)) { parent = queue });
		PlayerLoop.Frames(10);

		Assert.Equal(new[] { "a0", "a1", "p0", "p1", "a2", "b0" }, log);
		Assert.True(queue.IsEmpty());
	}

	[Fact]
	public void InterruptableTaskStopsOnInterruptAndRunsItsFinallyMethod()
	{
		bool finallyRan = false;
		var task = new InterruptableTask(Steps("i", 100), () => finallyRan = true) { parent = queue };
		queue.QueueTask(task);
		PlayerLoop.Frames(3);
		// Interrupted after three frames, the task ends with four entries instead of a hundred and
		// runs its finally method.
		task.Interrupt();
		PlayerLoop.Frames(3);

		Assert.True(finallyRan);
		Assert.True(task.finished);
		Assert.Equal(4, log.Count);

		// a nested routine that ends hands back to the task's own routine
		log.Clear();
		queue.QueueTask(new InterruptableTask(Nested(), null) { parent = queue });
		PlayerLoop.Frames(5);
		Assert.Equal(new[] { "n0", "after" }, log);
	}

	IEnumerator Nested()
	{
		// Yielding an enumerator runs it to its end before the next line.
		yield return Steps("n", 1);
		log.Add("after");
	}

	[Fact]
	public void ThreadTaskFinishesWhenItsThreadHasEndedThoughItSleeps()
	{
		bool done = false;
		var task = new ThreadTask(() => { System.Threading.Thread.Sleep(300); done = true; }) { parent = queue };
		queue.QueueTask(task);
		// Three frames take far less than the 300 ms sleep, so the task is not finished; the loop
		// then polls for up to two seconds.
		PlayerLoop.Frames(3);
		Assert.False(task.finished);

		for (int i = 0; i < 200 && !task.finished; i++)
		{
			System.Threading.Thread.Sleep(10);
			PlayerLoop.Frame();
		}
		Assert.True(done);
		Assert.True(task.finished);
	}

	[Fact]
	public void ParallelTaskFinishesWhenAllItsTasksHave()
	{
		var parallel = new ParallelTask();
		parallel.parent = queue;
		parallel.AddEnumeratorTask(Steps("short", 1));
		parallel.AddEnumeratorTask(Steps("long", 5));
		queue.QueueTask(parallel);
		// After three frames the five-step routine is still running; five more let it log its last
		// step.
		PlayerLoop.Frames(3);
		Assert.False(parallel.finished);

		PlayerLoop.Frames(5);
		Assert.True(parallel.finished);
		Assert.Contains("long4", log);
	}
}
