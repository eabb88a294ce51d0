/*
 * Thrown from a running coroutine to stop its interruptable task.
 */
using UnityEngine;

public class InterruptedException : System.Exception {
	public InterruptedException() {
	}
}
