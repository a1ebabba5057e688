/*
 * Runs callbacks at requested UTC times on thread pool threads using one System.Threading.Timer.
 * Pending entries sit in a SortedList ordered by time, then id. A dictionary maps each caller key
 * to its entry for Cancel, and a lock on the list guards both. The timer is set for the earliest
 * entry, and Callback runs each entry that has come due before setting the timer again.
 */
namespace QuaveZa.Threading
{
    using System;
    using System.Collections.Generic;
    using System.Threading;

    public class AsyncTimer : IAsyncTimer
    {
        private Timer timer;
        private int nextId;

        private readonly SortedList<Key, Value> items = new SortedList<Key, Value>();
        private readonly Dictionary<object, Key> keys = new Dictionary<object, Key>();

        public AsyncTimer()
        {
            // The timer is created without a due time, so it stays idle until UpdateCallback calls
            // Change.
            this.timer = new Timer(Callback);
        }

        private object lockObject
        {
            get
            {
                return items;
            }
        }

        public void Dispose()
        {
            lock (lockObject)
            {
                if (timer == null)
                {
                    return;
                }

                timer.Dispose();
                timer = null;
            }
        }

        public void Query(object key, DateTime time, MethodT callback)
        {
            if (callback == null)
            {
                throw new ArgumentNullException("callback");
            }

            lock (lockObject)
            {
                Key newKey = new Key(time, GetNextId());

                items.Add(newKey, new Value(key, callback));
                // A key that is already pending makes Dictionary.Add throw, so a key can have one
                // pending callback at a time; Cancel it before queuing it again.
                keys.Add(key, newKey);

                // Only a new earliest entry needs the timer moved; the others wait behind the
                // current head.
                if (items.Keys[0].Id == newKey.Id)
                {
                    UpdateCallback();
                }
            }
        }

        public void Cancel(object key)
        {
            lock (lockObject)
            {
                Key itemKey;
                if (!keys.TryGetValue(key, out itemKey))
                {
                    return;
                }

                // Checked before removal, because afterwards Keys[0] is another entry or the list
                // is empty.
                bool isCallback = items.Keys[0].Id == itemKey.Id;

                items.Remove(itemKey);
                keys.Remove(key);

                if (isCallback)
                {
                    UpdateCallback();
                }
            }
        }

        private void UpdateCallback()
        {
            TimeSpan interval;
            // -1 ms is Timeout.Infinite as a TimeSpan: as the period it makes each firing a single
            // shot, and as the due time it stops the timer when nothing is pending.
            TimeSpan zero = TimeSpan.FromMilliseconds(-1);
            if (items.Count == 0)
            {
                interval = zero;
            }
            else
            {
                interval = items.Keys[0].Time - DateTime.UtcNow;
                // The wait is at least 1 ms, so an entry already due still fires through the
                // timer; a time 5 ms in the past gives a 1 ms due time.
                interval = interval.Max(TimeSpan.FromMilliseconds(1));
            }

            if (timer != null)
            {
                timer.Change(interval, zero);
            }
        }

        private void Callback(object state)
        {
            for (; ; )
            {
                Value value;
                lock (lockObject)
                {
                    if (items.Count == 0)
                    {
                        break;
                    }

                    if (items.Keys[0].Time > DateTime.UtcNow)
                    {
                        UpdateCallback();
                        break;
                    }

                    value = items.Values[0];
                    items.RemoveAt(0);
                    keys.Remove(value.Key);
                }

                // The callback runs outside the lock, so it may call Query or Cancel; the loop
                // then takes the next due entry.
                value.Callback();
            }
        }

        private int GetNextId()
        {
            nextId++;
            while (keys.ContainsKey(nextId))
            {
                if (nextId == int.MaxValue)
                {
                    nextId = 0;
                }
                nextId++;
            }

            return nextId;
        }

        private struct Key : IComparable<Key>
        {
            public readonly DateTime Time;
            public readonly int Id;

            public Key(DateTime time, int id)
            {
                this.Time = time;
                this.Id = id;
            }

            public int CompareTo(Key other)
            {
                return BasicUtility.Compare(Time, Id, other.Time, other.Id);
            }
        }

        private struct Value
        {
            public readonly object Key;
            public readonly MethodT Callback;

            public Value(object key, MethodT callback)
            {
                this.Key = key;
                this.Callback = callback;
            }
        }
    }
}
