/*
 * Schedules work to run on the owner's main thread at given UTC times. It keeps one AsyncTimer
 * entry, keyed by its callbackAsync delegate, set for the earliest pending work. When that entry
 * fires, CallbackAsync queues CallbackMain on the owner, which runs the work that has come due and
 * sets the timer again. Works marked surely are bracketed by the owner's WorkBegin and WorkEnd.
 */
namespace QuaveZa.Threading
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using QuaveZa.Collections;

    public class WorkTimetable : IDisposable
    {
        private readonly IMainThread owner;
        private readonly MethodT callbackAsync;
        private readonly MethodT callbackMain;
        private int nextId;

        /// <summary>
        /// Ordered by time, then id, so the first key is the next work to run; the values carry
        /// nothing.
        /// </summary>
        private readonly SortedList<Work, EmptyType> works = new SortedList<Work, EmptyType>();
        private readonly HashSetT<int> ids = new HashSetT<int>();

        public WorkTimetable(IMainThread owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }

            this.owner = owner;
            this.callbackAsync = new MethodT(CallbackAsync);
            this.callbackMain = new MethodT(CallbackMain);
        }

        /// <summary>
        /// The callbackAsync delegate doubles as this timetable's AsyncTimer key, so Cancel and
        /// Query find its single entry.
        /// </summary>
        private object callbackKey
        {
            get
            {
                return callbackAsync;
            }
        }

        public void Dispose()
        {
            owner.AsyncTimer.Cancel(callbackKey);
            foreach (Work work in works.Keys)
            {
                Debug.Assert(!work.Surely);
            }
            works.Clear();
        }

        public ICancelable Add(MethodT method, DateTime time, bool surely)
        {
            if (method == null)
            {
                throw new ArgumentNullException("method");
            }

            Work work = new Work(this, method, time, surely);
            works.Add(work, EmptyType.Instance);
            ids.Add(work.Id);

            // Only a new head moves the timer: with works at t+10 s and t+20 s, adding t+15 s
            // leaves it, while t+5 s reschedules it.
            if (work == works.Keys[0])
            {
                UpdateCallback();
            }

            return work;
        }

        private int GetNextId()
        {
            nextId++;
            while (ids.Contains(nextId))
            {
                nextId++;
            }

            return nextId;
        }

        private void Remove(Work work)
        {
            works.Remove(work);
            ids.Remove(work.Id);
        }

        private void UpdateCallback()
        {
            IAsyncTimer timer = owner.AsyncTimer;
            // Cancelling first is needed because AsyncTimer.Query throws for a key it already
            // holds.
            timer.Cancel(callbackKey);

            if (works.Count != 0)
            {
                timer.Query(callbackKey, works.Keys[0].Time, callbackAsync);
            }
        }

        private void CallbackAsync()
        {
            // Runs on the timer's thread and only hands CallbackMain to the owner; the works run
            // from CallbackMain.
            owner.QueueWorkAsync(callbackMain);
        }

        private void CallbackMain()
        {
            // now is fixed once, so only works due before this moment run in this pass, and later
            // ones wait for the timer to fire again.
            DateTime now = DateTime.UtcNow;
            try
            {
                while (works.Count != 0 && works.Keys[0].Time < now)
                {
                    // Invoke removes the work before running it, so the loop moves on to the next
                    // head; an exception ends the loop, and finally still sets the timer for what
                    // remains.
                    works.Keys[0].Invoke();
                }
            }
            finally
            {
                UpdateCallback();
            }
        }

        private class Work : IComparable<Work>, ICancelable
        {
            private readonly WorkTimetable owner;
            private readonly int id;
            private readonly MethodT work;
            private readonly DateTime time;
            private readonly bool surely;
            private bool isEnd;

            public Work(WorkTimetable owner, MethodT work, DateTime time, bool surely)
            {
                this.owner = owner;
                this.id = owner.GetNextId();
                this.work = work;
                this.time = time;
                this.surely = surely;

                if (surely)
                {
                    owner.owner.WorkBegin();
                }
            }

            public int Id
            {
                get
                {
                    return id;
                }
            }

            public DateTime Time
            {
                get
                {
                    return time;
                }
            }

            public bool Surely
            {
                get
                {
                    return surely;
                }
            }

            public void Invoke()
            {
                if (isEnd)
                {
                    return;
                }

                // Marked done and removed before running, so a Cancel from inside work returns at
                // once and a work that throws is not run again; WorkEnd is called even if work
                // throws.
                isEnd = true;
                owner.Remove(this);
                try
                {
                    work();
                }
                finally
                {
                    if (surely)
                    {
                        owner.owner.WorkEnd();
                    }
                }
            }

            public void Cancel()
            {
                if (isEnd)
                {
                    return;
                }

                Debug.Assert(owner.owner.CanAccess);

                // Checked before removal: cancelling the head must move the timer to the new first
                // work, while cancelling any other work leaves the timer as it is.
                bool isCallback = owner.works.Count != 0 && (owner.works.Keys[0] == this);

                isEnd = true;
                owner.Remove(this);
                if (surely)
                {
                    owner.owner.WorkEnd();
                }

                if (isCallback)
                {
                    owner.UpdateCallback();
                }
            }

            int IComparable<Work>.CompareTo(Work other)
            {
                return BasicUtility.Compare(time, id, other.time, other.id);
            }
        }
    }
}
