/*
 * Runs an IEnumerator as a Task and flattens nested coroutines into one stream. When the wrapped
 * enumerator yields another IEnumerator or a Task, that value becomes a child whose parent is this
 * task, and its yields are relayed in place until it ends. Pausing, completion and exceptions are
 * all handled inside CreateInnerEnumerator, which the parent drives.
 */
using System.Diagnostics;
using System.Collections;
using System;

public class EnumeratorTask : Task {
    protected IEnumerator enumerator;

    public EnumeratorTask(IEnumerator enumerator) {
        this.enumerator = enumerator;
        // In the editor the task is named after the enumerator's type. For example, a full name
        // "Outer+<Run>d__0" is cut at the first ">" and becomes "Outer:Run".
        if (UnityEngine.Application.isEditor) {
            name = enumerator.GetType().FullName;
            if (name.Contains(">"))
                name = name.Substring(0, name.IndexOf(">")).Replace("+<", ":");
        }
    }

    public override IEnumerator CreateInnerEnumerator() {
        {
            if (parent == null)
            {
                UnityEngine.Debug.LogError("Parent is unknown!");
            }
            while (true)
            {
                while (paused) yield return null;
                try {
                    // An exhausted enumerator marks the task finished before ending, which lets a
                    // parent relaying this task stop.
                    if (enumerator.MoveNext() == false) {
                        finished = true;
                        yield break;
                    }
                } catch (Exception) {
                    // The stack trace is logged here and the exception is rethrown, so the caller
                    // still sees the original failure.
                    LogStackTrace();
                    throw;
                }

                if (enumerator.Current is IEnumerator || enumerator.Current is Task) {
                    // A yielded Task is used as it is, and a bare IEnumerator is wrapped, so both
                    // go through the same relay loop.
                    Task subroutine = enumerator.Current as Task ?? new EnumeratorTask(enumerator.Current as IEnumerator);
                    subroutine.parent = this;
                    var subroutineEnum = subroutine.CreateInnerEnumerator();
                    while (subroutineEnum.MoveNext()) {
                        // Relaying also stops as soon as the child reports finished, even if its
                        // enumerator could still advance.
                        if (subroutine.finished) break;
                        yield return subroutineEnum.Current;
                    }
                    subroutine = null;
                    subroutineEnum = null;
                }
                else {
                    yield return enumerator.Current;
                }
            }
        }
    }
}
