/*
 * Pull-based queue: the consumer sets with Query how many items it wants, producers Push, and Pop
 * hands out items only while both demand and items exist. Pop returns true with an item, false
 * once pushing has ended and the buffer is empty, and null when nothing is available yet. Events
 * announce when a Pop may succeed, when unmet demand changes, and when querying has ended. Only
 * the event accessors are synchronized.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace QuaveZa.Threading.WorkFlowComponents
{
	public class AsyncQueue<T> : IAsyncQueue<T>
	{
		#region フィールド
		
		private bool isQueryEnd = false;
		private bool isPusnEnd = false;
		private int query = 0;
		
		#endregion
		
		#region インスタンスメソッド
		
		public Nullable<bool> Pop(out T value)
		{
			if (isQueryEnd)
			{
				throw new InvalidOperationException();
			}
			
			// The test requires both a pending request and a buffered item, and each successful
			// Pop uses up one request.
			if (Math.Min(query, queue.Count) > 0)
			{
				value = queue.Dequeue();
				query--;
				return true;
			}

			value = default(T);
			// This end check ignores query, so false is reported even when no items were
			// requested.
			if (isPusnEnd && queue.Count == 0)
			{
				return false;
			}
			return null;
		}
		
		#endregion
		
		#region インスタンスイベント
		
		private event EventHandler popEnabled;
		
		public event EventHandler PopEnabled
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				popEnabled += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				popEnabled -= value;
			}
		}
		
		private void RaisePopEnabledEvent()
		{
			// The handler is copied to a local before the null check and the call.
			EventHandler handler = popEnabled;
			if (handler != null)
			{
				handler(this, EventArgs.Empty);
			}
		}

		#endregion

		#region インスタンスメソッド

		public void Query(int count)
		{
			if (count < 0)
			{
				throw new ArgumentOutOfRangeException("count");
			}
			if (isQueryEnd)
			{
				return;
			}

			// count replaces the pending request rather than adding to it. For example, with query
			// 0 and 2 buffered items, Query(3) moves QueryCount from 0 to 1, raising Queried, and
			// raises PopEnabled because the old request was 0.
			if (query == count)
			{
				return;
			}

			int old = query;
			int oldQueryCount = QueryCount;

			query = count;

			if (oldQueryCount != QueryCount && queried != null)
			{
				queried(this, EventArgs.Empty);
			}

			if (old == 0 && popEnabled != null)
			{
				popEnabled(this, EventArgs.Empty);
			}
		}

		public int QueryCount
		{
			get
			{
				// Demand not covered by buffered items; with query 3 and 5 buffered items it is 0.
				return Math.Max(0, query - queue.Count);
			}
		}

		#endregion
		
		#region インスタンスイベント
		
		private event EventHandler queried;
		
		public event EventHandler Queried
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				queried += value;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				queried -= value;
			}
		}
		
		#endregion

		#region インスタンスメソッド

		public void QueryEnd()
		{
			if (isQueryEnd)
			{
				return;
			}
			// Demand is reset to zero before the flag is set. After that Query returns silently
			// and Pop throws.
			Query(0);
			
			isQueryEnd = true;
			if (queryEnded != null)
			{
				queryEnded(this, EventArgs.Empty);
			}
		}
		
		public bool IsQueryEnd
		{
			get{ return isQueryEnd;}
		}
		
		#endregion
		
		#region インスタンスイベント
		
		private event EventHandler queryEnded;
		
		public event EventHandler QueryEnded
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				queryEnded += value;
			}
			
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				queryEnded -= value;
			}
		}
		
		#endregion
		
		#region プライベートインスタンスフィールド
		
		private readonly Queue<T> queue = new Queue<T>();
		
		#endregion
		
		#region インスタンスメソッド
		
		public void Push(T value)
		{
			queue.Enqueue(value);
			// PopEnabled fires only when the buffer goes from empty to one item while items are
			// requested.
			if (queue.Count == 1 && query > 0)
			{
				RaisePopEnabledEvent();
			}
		}
		
		public void PushEnd()
		{
			if (isPusnEnd)
			{
				return;
			}

			isPusnEnd = true;
			// With an empty buffer the consumer is woken so its next Pop returns false; otherwise
			// it finds the end after draining the buffer.
			if (queue.Count == 0)
			{
				RaisePopEnabledEvent();
			}
		}
		
		#endregion
	}
}
