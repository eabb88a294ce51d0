/*
 * Runs traversals of a state-machine hierarchy toward target nodes, one queue of TraverseInfo
 * records at a time. TraverseTo starts a traverse at once when the queue is empty and queues it
 * otherwise, and a traverse that collides is put back on the queue. After OnLockReleased, the next
 * Update drains the queue under a QueueLock, dry-running the head entry before starting it for
 * real. CheckWaitingTraverse lets a caller ask, before locking a container, whether a waiting
 * traverse would need it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class FSMTraverse : PSMonoBehaviour
{




    /// <summary>
    /// TraverseFromQueue only ever handles the head, so one blocked entry holds back all later
    /// ones.
    /// </summary>
    private Queue<TraverseInfo> traverseQueue = new Queue<TraverseInfo>();

    /// <summary>
    /// Set by OnLockReleased and consumed by the next Update that finds the queue unlocked.
    /// </summary>
    private bool newLockReleased;

    private bool queueLocked;






    /// <summary>
    /// The flag is cleared even when the queue is empty, so each release triggers at most one drain
    /// attempt.
    /// </summary>
    private void Update()
    {
        if (newLockReleased && !queueLocked)
        {
            if (traverseQueue.Count > 0)
            {
                StartCoroutineStrict(TraverseFromQueue());
            }
            newLockReleased = false;
        }
    }


    public IEnumerator CheckWaitingTraverse(FSMContainerState aboutToLock, CheckWaitingInfo checkInfo)
    {
        foreach (var traverse in traverseQueue.ToArray())
        {
            if (traverse.inProgress)
                continue;

            var target = traverse.target;
            // A queued target that is already active with an unlocked container ends the whole
            // check, not just this entry.
            if (target.isActive && target.container.lockedBy == null)
                yield break;

           
                if(checkInfo.traverseWaiting == false)
                {
                    // Dry run against the container about to be locked. The result flags are read
                    // back from info after the yield.
                    TraverseInfo info = new TraverseInfo { target = target, checkOnly = true, checkedContainer = aboutToLock };
                    yield return FSMNodeTraverse.TraverseFromParent(info.target, info);

                    if (info.collision)
                    {
                        Debug.Log("check: " + target.model.name + " would be in collision");
                        yield break;
                    }
                    else if (info.checkedContainerWouldBeLocked)
                    {
                        checkInfo.traverseWaiting = true;
                        yield break;
                    }
                    else
                    {
                        Debug.Log("check: " + target.model.name + " would be available without the use of that container, continue");
                        continue;
                    }
                }
                else
                {
                    yield break;
                }
           



        }
    }

    public void InitialTraverse(FSMContainerState rootContainerState)
    {
        StartCoroutineStrict(FSMContainerTraverse.TraverseToDefaultChildren(rootContainerState, new TraverseInfo() { noAnimations = true }));
    }

    public void TraverseTo(FSMNodeState target, bool noHistory = false, bool noAnimations = false)   //starts of the traverse process (public), creates new info from target and adds to the queue, if the queue is empty start traverse
    {
        var info = new TraverseInfo() { target = target, noHistory = noHistory, noAnimations = noAnimations };
        if (traverseQueue.Count > 0)
        {
            traverseQueue.Enqueue(info);
        }
        else
        {
            StartCoroutineStrict(Traverse(info));
        }
    }

    /// <summary>
    /// Returns without work when the target is already active and its container is unlocked. On
    /// collision the same info is re-queued with its flags cleared, so it is retried after a lock
    /// release.
    /// </summary>
    public IEnumerator Traverse(TraverseInfo info)
    {

        if (info.target.fsm.logTraverseInfo)
            Debug.Log("Traverse to " + info.target.model.name);

        info.collision = false;
        info.inProgress = true;

        if (info.target.isActive && info.target.container.lockedBy == null)
            yield break;

        
            yield return FSMNodeTraverse.TraverseFromParent(info.target, info);

            if (info.collision)
            {
                info.collision = false;
                traverseQueue.Enqueue(info);
                info.inProgress = false;
                Debug.Log("Collision while traversing to " + info.target.model.name);
            }
        
    }

    public IEnumerator TraverseFromQueue()  //added to queue, in case the node was already active, removed from queue
    {

        // The lock stays set across every yield of this coroutine, so Update does not start a
        // second drain while this one runs.
        using (QueueLock)
        {


            while (traverseQueue.Count > 0)
            {
                var info = traverseQueue.Peek();

                if (info.target.isActive && info.target.container.lockedBy == null)
                {
                    Debug.Log("Node from queue already active: " + info.target.model.name);
                    traverseQueue.Dequeue();
                    continue;
                }

                // An entry still marked as collided stops draining and stays at the head.
                if (info.collision)
                {
                    yield break;
                }


                info.checkOnly = true;
                yield return FSMNodeTraverse.TraverseFromParent(info.target, info);
                info.checkOnly = false;

                if (info.collision)
                {
                    Debug.Log("Traverse from queue collision: " + info.target.model.name);
                    info.collision = false;
                    yield break;
                }


                Debug.Log("Traverse from queue started: " + info.target.model.name);

                StartCoroutineStrict(Traverse(info));

                // The head is removed only after its real traverse has started; a later collision
                // inside Traverse enqueues it again at the back.
                traverseQueue.Dequeue();
            }
        }

    }

    internal void OnLockReleased()
    {
        newLockReleased = true;
    }

    /// <summary>
    /// Each read creates a helper that sets queueLocked at once and clears it on Dispose. Reading
    /// the property without disposing the helper leaves the queue locked.
    /// </summary>
    public IDisposable QueueLock
    {
        get
        {
            return new QueueLockHelper(this);
        }
    }

    /// <summary>
    /// Carries one traversal request and its results. checkOnly and checkedContainer are set around
    /// dry runs, and collision and checkedContainerWouldBeLocked are read after TraverseFromParent
    /// has run.
    /// </summary>
    public class TraverseInfo
    {
        public FSMNodeState target;
        public bool noHistory;
        public bool noAnimations;
        public bool checkOnly;
        public FSMContainerState checkedContainer;
        public bool inProgress;

        public bool collision;

        public bool checkedContainerWouldBeLocked;
    }

    public class CheckWaitingInfo
    {
        public bool traverseWaiting;
    }

    public class QueueLockHelper : IDisposable
    {
        FSMTraverse parent;
        public QueueLockHelper(FSMTraverse parent)
        {
            this.parent = parent;
            parent.queueLocked = true;
        }

        public void Dispose()
        {
            parent.queueLocked = false;

        }
    }
}
