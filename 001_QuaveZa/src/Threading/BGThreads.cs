/*
 * Runs work items on the thread pool and brings their callbacks back to the owning main thread.
 * QueueWork, called on the owner's thread, enqueues a work set and one pool request. Each pool
 * item dequeues one work set, runs it and adds its callback to a pending list. The first entry in
 * that list schedules one CallbackWork on the owner, which forwards the whole batch. A counter of
 * unfinished works brackets all of this with owner.WorkBegin and WorkEnd.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace QuaveZa.Threading
{
    public class BGThreads : IBGThreads
    {
        private readonly WaitCallback bgWork;
        private readonly MethodT callbackWork;
        private readonly IMainThread owner;
        private int count;
        private readonly Queue<WorkSet> works = new Queue<WorkSet>();
        private readonly List<CallbackSet> callbacks = new List<CallbackSet>();

        public BGThreads(IMainThread owner)
        {
            if (owner == null) throw new ArgumentNullException("owner");
            this.owner = owner;
            this.bgWork = BGWork;
            this.callbackWork = CallbackWork;
        }

        public void QueueWork(MethodT work, MethodT callback, WorkLevels level)
        {
            System.Diagnostics.Debug.Assert(owner.CanAccess);

            if (work == null) throw new ArgumentNullException("work");

            lock (works)
            {
                works.Enqueue(new WorkSet(work, callback, level));
            }

            // count has no lock and is changed only here and in CallbackWork. Going from zero to
            // one signals WorkBegin.
            if (count == 0)
            {
                owner.WorkBegin();
            }
            count++;

            ThreadPool.QueueUserWorkItem(bgWork);
        }
        public void QueueWork(MethodT work, MethodT callback)
        {
            QueueWork(work, callback, WorkLevels.Normal);
        }

        public IMainThread Owner
        {
            get { return owner; }
        }

        private void BGWork(object state)
        {
            WorkSet set;
            lock (works)
            {
                // Each pool item takes whichever work set is at the head, not necessarily the one
                // queued with its own request; one enqueue per pool request keeps the queue from
                // being empty here.
                set = works.Dequeue();
            }
            set.Work();
            lock (callbacks)
            {
                callbacks.Add(new CallbackSet(set.Callback, set.Level));
                // Only the first pending callback schedules CallbackWork; later completions join
                // the list until that run empties it.
                if (callbacks.Count == 1)
                {
                    ((IAsyncThread)owner).QueueWorkAsync(callbackWork, WorkLevels.Normal);
                }
            }
        }
        private void CallbackWork()
        {
            System.Diagnostics.Debug.Assert(count != 0);

            lock (callbacks)
            {
                foreach (CallbackSet set in callbacks)
                {
                    if (set.Callback != null)
                    {
                        ((IAsyncThread)owner).QueueWorkAsync(set.Callback, set.Level);
                    }
                }
                // Null callbacks still count as finished works. For example, with count 3 and a
                // batch of 2, count drops to 1 and WorkEnd waits for the last one.
                count -= callbacks.Count;
                callbacks.Clear();
            }
            if (count == 0)
            {
                owner.WorkEnd();
            }
        }

        private struct WorkSet
        {
            public readonly MethodT Work;
            public readonly MethodT Callback;
            public readonly WorkLevels Level;

            public WorkSet(MethodT work, MethodT callbacl, WorkLevels level)
            {
                if (work == null) throw new ArgumentNullException("work");

                this.Work = work;
                this.Callback = callbacl;
                this.Level = level;
            }
        }

        private struct CallbackSet
        {
            public readonly MethodT Callback;
            public readonly WorkLevels Level;

            public CallbackSet(MethodT callback, WorkLevels level)
            {
                this.Callback = callback;
                this.Level = level;
            }
        }
    }
}
