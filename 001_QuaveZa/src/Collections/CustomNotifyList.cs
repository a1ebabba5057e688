/*
 * A read-only list whose items come from a callback and whose length is kept by the owner through
 * the On* methods. Each of these methods updates the count as needed and raises its event. The
 * owner calls OnItemsInserted after items appear, and OnItemsRemove and OnItemsRemoved around a
 * removal. OnItemsRemove leaves the count unchanged, so its handlers still see the old length.
 */
using System;

namespace QuaveZa.Collections
{
	public class CustomNotifyList<T> : ReadOnlyListBase<T>, INotifyList<T>
	{
		private int count;
		private readonly FunctionT<int, T> getValue;

		public CustomNotifyList(int count, FunctionT<int, T> getValue)
		{
			if (count < 0)
			{
				throw new ArgumentNullException("count");
			}
			if (getValue == null)
			{
				throw new ArgumentNullException("getValue");
			}

			this.count = count;
			this.getValue = getValue;
		}

		public override int Count
		{
			get
			{
				return count;
			}
		}

		#region INotifyList<T> メンバ

		private RangeEventHandler itemsInserted;
		public event RangeEventHandler ItemsInserted
		{
			add
			{
				// Subscriptions are made under a lock on this instance, so concurrent add and
				// remove calls do not lose handlers.
				lock (this)
				{
					this.itemsInserted += value;
				}
			}
			remove
			{
				lock (this)
				{
					this.itemsInserted -= value;
				}
			}
		}

		private RangeEventHandler itemsRemove;
		public event RangeEventHandler ItemsRemove
		{
			add
			{
				lock (this)
				{
					itemsRemove += value;
				}
			}
			remove
			{
				lock (this)
				{
					itemsRemove -= value;
				}
			}
		}

		private RangeEventHandler itemsRemoved;
		public event RangeEventHandler ItemsRemoved
		{
			add
			{
				lock (this)
				{
					itemsRemoved += value;
				}
			}
			remove
			{
				lock (this)
				{
					itemsRemoved -= value;
				}
			}
		}
		#endregion

		public void OnItemsInserted(IntRange range)
		{
			// The count grows before handlers run, so they already see the new length. The range
			// is not checked against the count.
			count += range.Length;
			if (this.itemsInserted != null)
			{
				itemsInserted(this, new RangeEventArgs(range));
			}
		}

		public void OnItemsRemove(IntRange range)
		{
			if (this.itemsRemove != null)
			{
				this.itemsRemove(this, new RangeEventArgs(range));
			}
		}

		public void OnItemsRemoved(IntRange range)
		{
			// The range must fit inside the current count before it is taken away.
			if (!range.IsValid(count))
			{
				throw new ArgumentOutOfRangeException("range");
			}
			count -= range.Length;
			if (itemsRemoved != null)
			{
				itemsRemoved(this, new RangeEventArgs(range));
			}
		}

		protected override T GetValue(int index)
		{
			return getValue(index);
		}
	}
}
