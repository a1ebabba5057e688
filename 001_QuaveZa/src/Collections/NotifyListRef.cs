/*
 * Wraps a swappable INotifyList<T> and forwards every list call and change event to it; it starts
 * from the shared empty list. Outer handlers are kept in this object's own fields, so they survive
 * a swap. Each event hooks the current list only while it has handlers. Replacing Source raises
 * ItemsRemove and ItemsRemoved for the old contents, then ItemsInserted for the new contents.
 * Listeners thus see a swap as an ordinary removal followed by an insertion.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace QuaveZa.Collections
{
	public class NotifyListRef<T> : INotifyList<T>
	{
		/// <summary>
		/// Outer subscribers; a non-null field also means the matching forwarder is hooked on the
		/// current list.
		/// </summary>
		RangeEventHandler itemsInserted, itemsRemoved, itemsRemove;

		/// <summary>
		/// Never null: it starts at the shared empty list and Source rejects null.
		/// </summary>
		INotifyList<T> list = EmptyNotifyList<T>.Instance;

		public NotifyListRef()
		{
		}

		public T this[int index]
		{
			get { return this.list[index]; }
			set { ((IList<T>)this.list)[index] = value; }
		}
		public bool IsReadOnly
		{
			get { return this.list.IsReadOnly; }
		}
		public int Count
		{
			get { return this.list.Count; }
		}

		[Obsolete]
		public INotifyList<T> RefTarget
		{
			get { return this.Source; }
			set { this.Source = value; }
		}
		public INotifyList<T> Source
		{
			get { return this.list; }
			set
			{
				// Assigning the current list again raises nothing. Null can never equal list, so
				// it reaches the throw.
				if (value == this.list) { return; }
				if (value == null) { throw new ArgumentNullException("value"); }

				// The old count is taken up front because it sizes both removal events.
				int count = this.list.Count;
				// Unhooking the old list first keeps its events from reaching listeners while the
				// swap is under way.
				if (this.itemsInserted != null) { this.list.ItemsInserted -= new RangeEventHandler(this.OnItemsInserted); }
				if (this.itemsRemove != null) { this.list.ItemsRemove -= new RangeEventHandler(this.OnItemsRemove); }
				if (this.itemsRemoved != null) { this.list.ItemsRemoved -= new RangeEventHandler(this.OnItemsRemoved); }

				// ItemsRemove fires while list is still the old one, so handlers can read the
				// departing items. Then list becomes empty, so Count is 0 during ItemsRemoved.
				// Example: old 4 items, new 2 items gives Remove(0,4) at Count 4, Removed(0,4) at
				// Count 0, then Inserted(0,2) at Count 2. An empty side raises nothing.
				if (count != 0 && this.itemsRemove != null)
				{
					this.itemsRemove(this, new RangeEventArgs(0, count));
				}
				this.list = EmptyNotifyList<T>.Instance;
				if (count != 0 && this.itemsRemoved != null)
				{
					this.itemsRemoved(this, new RangeEventArgs(0, count));
				}

				this.list = value;
				if (this.list.Count != 0 && this.itemsInserted != null)
				{
					this.itemsInserted(this, new RangeEventArgs(0, this.list.Count));
				}
				// The new list is hooked only after ItemsInserted has fired, and only for events
				// that have handlers.
				if (this.itemsInserted != null) { this.list.ItemsInserted += new RangeEventHandler(this.OnItemsInserted); }
				if (this.itemsRemove != null) { this.list.ItemsRemove += new RangeEventHandler(this.OnItemsRemove); }
				if (this.itemsRemoved != null) { this.list.ItemsRemoved += new RangeEventHandler(this.OnItemsRemoved); }
			}
		}

		[Obsolete]
		public void ClearRefTarget()
		{
			this.ClearSource();
		}
		/// <summary>
		/// Swaps in the shared empty list, raising removal events for any current items.
		/// </summary>
		public void ClearSource()
		{
			this.Source = EmptyNotifyList<T>.Instance;
		}

		public event RangeEventHandler ItemsInserted
		{
			add
			{
				if (value == null) { return; }
				// The first subscriber hooks the current list; later swaps rehook through the
				// Source setter.
				if (this.itemsInserted == null) { this.list.ItemsInserted += new RangeEventHandler(this.OnItemsInserted); }
				this.itemsInserted += value;
			}
			remove
			{
				if (value == null) { return; }
				this.itemsInserted -= value;
				if (this.itemsInserted == null) { this.list.ItemsInserted -= new RangeEventHandler(this.OnItemsInserted); }
			}
		}
		public event RangeEventHandler ItemsRemove
		{
			add
			{
				if (value == null) { return; }
				if (this.itemsRemove == null) { this.list.ItemsRemove += new RangeEventHandler(this.OnItemsRemove); }
				this.itemsRemove += value;
			}
			remove
			{
				if (value == null) { return; }
				this.itemsRemove -= value;
				if (this.itemsRemove == null) { this.list.ItemsRemove -= new RangeEventHandler(this.OnItemsRemove); }
			}
		}
		public event RangeEventHandler ItemsRemoved
		{
			add
			{
				if (value == null) { return; }
				if (this.itemsRemoved == null) { this.list.ItemsRemoved += new RangeEventHandler(this.OnItemsRemoved); }
				this.itemsRemoved += value;
			}
			remove
			{
				if (value == null) { return; }
				this.itemsRemoved -= value;
				if (this.itemsRemoved == null) { this.list.ItemsRemoved -= new RangeEventHandler(this.OnItemsRemoved); }
			}
		}

		public void Add(T item)
		{
			this.list.Add(item);
		}
		public void Insert(int index, T item)
		{
			this.list.Insert(index, item);
		}
		public bool Remove(T item)
		{
			return this.list.Remove(item);
		}
		public void RemoveAt(int index)
		{
			this.list.RemoveAt(index);
		}
		public void Clear()
		{
			this.list.Clear();
		}
		public int IndexOf(T item)
		{
			return this.list.IndexOf(item);
		}
		public bool Contains(T item)
		{
			return this.list.Contains(item);
		}
		public void CopyTo(T[] array, int arrayIndex)
		{
			this.list.CopyTo(array, arrayIndex);
		}
		public IEnumerator<T> GetEnumerator()
		{
			return this.list.GetEnumerator();
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.list.GetEnumerator();
		}

		/// <summary>
		/// Each forwarder re-raises with this wrapper as sender. A forwarder is hooked only while
		/// its field is non-null, so the call has a target.
		/// </summary>
		void OnItemsInserted(object sender, RangeEventArgs args)
		{
			this.itemsInserted(this, args);
		}
		void OnItemsRemove(object sender, RangeEventArgs args)
		{
			this.itemsRemove(this, args);
		}
		void OnItemsRemoved(object sender, RangeEventArgs args)
		{
			this.itemsRemoved(this, args);
		}
	}
}
