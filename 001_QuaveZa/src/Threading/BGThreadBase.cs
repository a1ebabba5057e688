/*
 * Runs queued work items off the owner thread and returns each callback to the owner. Normal work
 * always runs before Idle work. A derived class decides how RunWorks gets run through
 * QueryRunWorks. count tracks queued work whose callback has not yet been passed back: the first
 * item of a busy period calls owner.WorkBegin, and RunCallbacks calls WorkEnd when count reaches
 * zero.
 */
using System;
using System.Collections.Generic;

namespace QuaveZa.Threading
{
	public abstract class BGThreadBase : IBGThreads
	{
		private readonly IMainThread owner;
		private readonly MethodT runCallbacks;

		protected BGThreadBase(IMainThread owner)
		{
			if (owner == null) throw new ArgumentNullException("owner");

			this.owner = owner;
			runCallbacks = this.RunCallbacks;
		}

		public void QueueWork(MethodT work, MethodT callback, WorkLevels level)
		{
			if (work == null) throw new ArgumentNullException("work");

			if (level == WorkLevels.Normal)
				worksNormal.Enqueue(new WorkSet(work, callback));
			else
				worksIdle.Enqueue(new WorkSet(work, callback));

			// WorkBegin and QueryRunWorks run only when count goes from 0 to 1; later requests
			// while busy come from RunCallbacks.
			if (count == 0)
			{
				owner.WorkBegin();

				QueryRunWorks();
			}
			++count;
		}
		public void QueueWork(MethodT work, MethodT callback)
		{
			this.QueueWork(work, callback, WorkLevels.Normal);
		}

		public IMainThread Owner { get { return owner; } }

		protected abstract void QueryRunWorks();

		// 交代バッファ
		private class DualQueue<T>
		{
			/// <summary>
			/// Producers add to itemsNext under the lock. Only RunWorks calls HasItem and Dequeue,
			/// which read items without the lock and swap the two queues once items is empty.
			/// </summary>
			public void Enqueue(T value) { lock (this) { itemsNext.Enqueue(value); } }
			public T Dequeue()
			{
				return items.Dequeue();
			}

			public bool HasItem
			{
				get
				{
					if (items.Count != 0) return true;

					lock (this)
					{
						BasicUtility.Swap(ref items, ref itemsNext);
					}

					return items.Count != 0;
				}
			}

			private Queue<T> items = new Queue<T>();
			private Queue<T> itemsNext = new Queue<T>();
		}

		protected void RunWorks()
		{
			for (; ; )
			{
				WorkSet workSet;
				WorkLevels level;
				if (worksNormal.HasItem)
				{
					workSet = worksNormal.Dequeue();
					level = WorkLevels.Normal;
				}
				else if (worksIdle.HasItem)
				{
					workSet = worksIdle.Dequeue();
					level = WorkLevels.Idle;
				}
				else break;

				workSet.Work();

				bool isEmptyCallbacks;
				lock (callbacks)
				{
					isEmptyCallbacks = callbacks.Count == 0;
					// A callback set is added even for a null callback, so count drops once for
					// every finished work.
					callbacks.Add(new CallbackSet(workSet.Callback, level));
				}
				// Only the callback that makes the list non-empty schedules RunCallbacks; the
				// owner must also implement IAsyncThread for this cast.
				if (isEmptyCallbacks) ((IAsyncThread)owner).QueueWorkAsync(runCallbacks, WorkLevels.Normal);
			}
		}
		private void RunCallbacks()
		{
			if (count == 0) return;

			lock (callbacks)
			{
				foreach (CallbackSet item in callbacks)
				{
					if (item.Callback != null) owner.QueueWork(item.Callback, item.Level);
				}
				// Example: with 3 works queued and 2 finished, count becomes 1 and QueryRunWorks
				// is called again.
				count -= callbacks.Count;
				callbacks.Clear();
			}

			if (count == 0)
			{
				owner.WorkEnd();
			}
			else
			{
				QueryRunWorks();
			}
		}

		private readonly DualQueue<WorkSet> worksNormal = new DualQueue<WorkSet>();
		private readonly DualQueue<WorkSet> worksIdle = new DualQueue<WorkSet>();
		private int count;

		private readonly List<CallbackSet> callbacks = new List<CallbackSet>();

		private struct WorkSet
		{
			public readonly MethodT Work;
			public readonly MethodT Callback;

			public WorkSet(MethodT work, MethodT callback)
			{
				this.Work = work;
				this.Callback = callback;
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
