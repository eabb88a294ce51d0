// Stand-in for UnityEngine (engine core): coroutines and what they yield.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds)
		{
			this.seconds = seconds;
		}
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current { get { return null; } }

		public bool MoveNext() { return keepWaiting; }

		public void Reset() { }
	}

	// A running coroutine: a stack of iterators, nested ones on top, resumed by the frame loop.
	public sealed class Coroutine : YieldInstruction
	{
		readonly MonoBehaviour owner;
		readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		object waitingFor;
		float resumeTime;
		int yieldFrame;

		internal bool done;

		internal Coroutine(MonoBehaviour owner, IEnumerator routine)
		{
			this.owner = owner;
			stack.Push(routine);
		}

		internal void Stop()
		{
			done = true;
			owner.coroutines.Remove(this);
		}

		// A coroutine resumes in a later frame than the one it yielded in.
		internal bool Ready()
		{
			if (Time.frameCount <= yieldFrame)
				return false;
			if (waitingFor == null)
				return true;
			if (waitingFor is WaitForSeconds)
				return Time.time >= resumeTime;
			if (waitingFor is Coroutine c)
				return c.done;
			if (waitingFor is CustomYieldInstruction custom)
				return !custom.keepWaiting;
			return true;
		}

		internal void Step()
		{
			while (!done)
			{
				IEnumerator top = stack.Peek();
				bool more;
				try
				{
					more = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
					Stop();
					return;
				}
				if (!more)
				{
					stack.Pop();
					if (stack.Count == 0)
					{
						Stop();
						return;
					}
					continue;
				}
				object current = top.Current;
				if (current is IEnumerator nested && !(current is CustomYieldInstruction))
				{
					stack.Push(nested);
					continue;
				}
				waitingFor = current is YieldInstruction || current is CustomYieldInstruction ? current : null;
				if (current is WaitForSeconds wait)
					resumeTime = Time.time + wait.seconds;
				yieldFrame = Time.frameCount;
				return;
			}
		}
	}
}
