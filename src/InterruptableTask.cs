/*
 * Runs a coroutine as a pausable task that can stop early, stepping the wrapped enumerator itself
 * and running any yielded enumerator or task inline. Between steps it checks the interrupted flag.
 * Interrupt, an InterruptedException thrown by the coroutine, or normal completion each run the
 * finally callback and mark the task finished.
 */
using UnityEngine;
using System.Collections;

public class InterruptableTask : EnumeratorTask {
	public bool interrupted { get; private set; }
	System.Action finallyMethod;
	

	public InterruptableTask(IEnumerator enumerator, System.Action finallyMethod) : base(enumerator)
	{
		this.finallyMethod = finallyMethod;
	}

	public override IEnumerator CreateInnerEnumerator()
	{
		while(true) {
			//take care also of the case where we are paused at the beginning
			while(paused) {
				yield return null;
			}
			if (interrupted) {
				Finish();
				yield break;
			}
			try {
				if (!enumerator.MoveNext()) {
					Finish();
					yield break;
				}
			} catch (InterruptedException) {
				Finish();
				yield break;
			}
			if (interrupted) {
				Finish();
				yield break;
			}
			// Nested enumerators are stepped here rather than started as separate coroutines, so
			// an interrupt can stop them partway.
			if (enumerator.Current is IEnumerator || enumerator.Current is Task) {
				Task innerTask;
				if (enumerator.Current is Task)
					innerTask = (Task)enumerator.Current;
				else
					innerTask = new EnumeratorTask((IEnumerator)enumerator.Current);
				innerTask.parent = this;
				IEnumerator innerEnumerator = innerTask.CreateInnerEnumerator();

				while(true) {
					if (interrupted) {
						Finish();
						yield break;
					}
					try {
						if (!innerEnumerator.MoveNext()) {
							break;
						}
					} catch (InterruptedException) {
						Finish();
						yield break;
					} 
					#pragma warning disable
					catch (System.Exception e) {
						throw e;
					}
					#pragma warning restore 
					// Values from an inner task that has finished are not passed on to Unity.
					if (!innerTask.finished)
						yield return innerEnumerator.Current;

					if (interrupted) {
						Finish();
						yield break;
					}
				}
			} else {
				yield return enumerator.Current;
			}
		}
	}

	public void Interrupt() {
		interrupted = true;
	}

	//throw exception if enumerator is interrupted
	public void ExitCoroutineIfInterrupted() {
		if (interrupted)
			throw new InterruptedException();
	}

	/// <summary>
	/// Unlike Unity's WaitForSeconds, this ends on the first frame after Interrupt is called.
	/// </summary>
	public IEnumerator WaitForSeconds(float seconds) {
		float timer = 0f;
		while(timer < seconds) {
			yield return null;
			if (interrupted)
				yield break;
			timer += Time.deltaTime;
		}
	}

	void Finish() {
		if (finallyMethod != null)
			finallyMethod();
		finished = true;
	}
}
