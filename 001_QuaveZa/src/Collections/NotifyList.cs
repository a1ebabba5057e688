/*
 * Keeps its items in a List and reports every change through range events. Each insert routes
 * through InsertRangeImpl and each remove through RemoveRangeImpl, so a change raises at most one
 * event of each kind. A set is a removal followed by an insertion, which raises three events.
 * OnCollectionModified is called after the list changes and before the matching after-event.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaveZa.Collections
{
	/// <summary>
	/// A list that raises the INotifyList events on every insert and remove.
	/// </summary>
	public class NotifyList<T> : ListBase<T>, INotifyList<T>
	{
		private readonly List<T> list = new List<T>();

		public event RangeEventHandler ItemsInserted;
		public event RangeEventHandler ItemsRemove;
		public event RangeEventHandler ItemsRemoved;

		public override int Count
		{
			get { return this.list.Count; }
		}
		public override bool IsReadOnly
		{
			get { return false; }
		}

		protected override T GetValue(int index)
		{
			return this.list[index];
		}
		protected override void SetValue(int index, T value)
		{
			// A set is reported as the removal and insertion of that one item.
			this.RemoveRangeImpl(new IntRange(index, 1));
			this.InsertRangeImpl(index, new T[] { value });
		}
		protected override void InsertImpl(int index, T value)
		{
			this.InsertRangeImpl(index, new T[] { value });
		}
		protected override void InsertRangeImpl(int index, IEnumerable<T> values)
		{
			// The values are enumerated only once, into an array. This gives the count for the
			// event and ensures the inserted items match what is reported.
			T[] items = values.ToArray();
			// An empty insert changes nothing and raises nothing.
			if (items.Length == 0) { return; }
			this.list.InsertRange(index, items);
			this.OnCollectionModified();
			if (this.ItemsInserted != null) { this.ItemsInserted(this, new RangeEventArgs(index, items.Length)); }
		}
		protected override void RemoveAtImpl(int index)
		{
			this.RemoveRangeImpl(new IntRange(index, 1));
		}
		protected override void RemoveRangeImpl(IntRange range)
		{
			// An empty range raises no events.
			if (range.Length == 0) { return; }
			// ItemsRemove fires before the removal, so handlers can still read the items in the
			// range. ItemsRemoved fires after the removal.
			if (this.ItemsRemove != null) { this.ItemsRemove(this, new RangeEventArgs(range)); }
			this.list.RemoveRange(range.Index, range.Length);
			this.OnCollectionModified();
			if (this.ItemsRemoved != null) { this.ItemsRemoved(this, new RangeEventArgs(range)); }
		}
	}
}
