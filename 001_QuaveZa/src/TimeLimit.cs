/*
 * A deadline held as a nullable UTC time: null means no limit, DateTime.MinValue means expired,
 * and any other value is the moment time runs out. LeftTime derives the remaining time from it,
 * and WaitOne waits on a handle for no longer than that. CompareTo orders earlier deadlines first,
 * with no limit last.
 */
using System;
using System.Threading;

namespace QuaveZa
{
    public struct TimeLimit : IComparable<TimeLimit>
    {
        public static readonly TimeLimit Zero = new TimeLimit(DateTime.MinValue);
        public static readonly TimeLimit Infinite = new TimeLimit((DateTime?)null);

        public TimeLimit(TimeSpan? timeout)
        {
            if (timeout.HasValue)
            {
                // A negative timeout gives an expired limit; 5 seconds at 12:00:00 UTC gives a
                // deadline of 12:00:05, and zero gives a deadline that LeftTime reports as zero.
                if (timeout.Value < TimeSpan.Zero)
                {
                    limit = DateTime.MinValue;
                    return;
                }
                else
                {
                    limit = DateTime.UtcNow + timeout.Value;
                    return;
                }
            }

            limit = null;
        }

        public TimeLimit(DateTime? limit)
        {
            this.limit = limit;
        }

        private DateTime? limit;

        public TimeSpan? LeftTime
        {
            get
            {
                if (!limit.HasValue)
                    return null;

                if (limit.Value == DateTime.MinValue) // Limit.Zero
                    return TimeSpan.Zero;

                TimeSpan left = limit.Value - DateTime.UtcNow;
                if (left < TimeSpan.Zero)
                {
                    // A deadline of 12:00:05 read at 12:00:06 leaves -1s, so it is pinned to
                    // MinValue and later reads skip the clock; as a struct, only the variable the
                    // getter ran on changes.
                    limit = DateTime.MinValue; // Limit.Zero
                    return TimeSpan.Zero;
                }

                return left;
            }
        }

        public bool IsLeft
        {
            get
            {
                // True with no limit, because null differs from zero, and while time remains.
                return LeftTime != TimeSpan.Zero;
            }
        }

        public bool WaitOne(WaitHandle handle)
        {
            if (handle == null)
                throw new ArgumentNullException("handle");

            TimeSpan? leftTime = LeftTime;
            if (!leftTime.HasValue)
            {
                return handle.WaitOne();
            }
            else if (leftTime == TimeSpan.Zero)
            {
                // An expired limit returns false without touching the handle.
                return false;
            }

            return handle.WaitOne(leftTime.Value, false);
        }

        #region IComparable<TimeLimit> メンバ

        public int CompareTo(TimeLimit other)
        {
            if (limit.HasValue == other.limit.HasValue)
            {
                if (!limit.HasValue)
                {
                    return 0; // 永久X永久
                }
                return limit.Value.CompareTo(other.limit); // どちらも制限あり
            }
            else
            {
                if (limit.HasValue)
                {
                    return -1; // X永久
                }
                return +1; // 永久X
            }
        }

        #endregion
    }
}
