/*
 * Keeps a list of T in step with a notifying source list: one item for each source position,
 * created by a factory from the position. Inserts and removals follow the source's range events,
 * and each event is re-raised with the same arguments so that indices match in both lists. The
 * constructor subscribes to the source and Dispose unsubscribes. Size-changing members throw,
 * while the indexer setter replaces local items only.
 */
namespace QuaveZa.Collections
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	public class SyncList<T> : INotifyList<T>, INotifyList, IDisposable
	{
		public static SyncList<T> Create<U>(INotifyList<U> src, FunctionT<U, T> create)
		{
			if (src == null) throw new ArgumentNullException("src");
			if (create == null) throw new ArgumentNullException("create");

			SyncList<T> value = new SyncList<T>(src, delegate (int index)
			{
				// Items are built from the source item at the given position, so a conversion
				// always reads the current source contents.
				return create(src[index]);
			});
			// The initial fill converts every current source item through ConvertList.
			value.list.AddRange(new ConvertList<U, T>(src, create));
			return value;
		}

		public static SyncList<T> Create(INotifyList src, FunctionT<T> create)
		{
			if (src == null) throw new ArgumentNullException("src");
			if (create == null) throw new ArgumentNullException("create");

			// Here items are built without looking at the source, and only the count is mirrored.
			SyncList<T> value = new SyncList<T>(src, delegate (int index)
			{
				return create();
			});
			value.list.Capacity = src.Count;
			for (int index = 0; index < src.Count; index++)
			{
				value.list.Add(create());
			}
			return value;
		}

		private List<T> list = new List<T>();
		private INotifyList src;
		private FunctionT<int, T> create;

		private SyncList(INotifyList src, FunctionT<int, T> create)
		{
			this.src = src;
			this.create = create;
			src.ItemsInserted += new RangeEventHandler(src_ItemsInserted);
			src.ItemsRemove += new RangeEventHandler(src_ItemsRemove);
			src.ItemsRemoved += new RangeEventHandler(src_ItemsRemoved);
		}
		private void src_ItemsInserted(object sender, RangeEventArgs args)
		{
			T[] values = new T[args.Length];
			for (int n = 0; n < values.Length; n++)
			{
				// With the converting factory, this reads the source at the new positions. It gets
				// the inserted items only if the source raises this event after the items are in
				// place.
				values[n] = create(args.Index + n);
			}

			// The local list must be updated before the event is re-raised, so handlers see the
			// new items.
			this.list.InsertRange(args.Index, values);

			if (ItemsInserted != null)
			{
				ItemsInserted(this, args);
			}
		}
		private void src_ItemsRemove(object sender, RangeEventArgs args)
		{
			// Only forwarded: local items stay in place until ItemsRemoved, so handlers can still
			// read the items about to go.
			if (ItemsRemove != null)
			{
				ItemsRemove(this, args);
			}
		}
		private void src_ItemsRemoved(object sender, RangeEventArgs args)
		{
			// Assumes the local list holds at least Index + Length items, as it does when every
			// source event has been mirrored.
			this.list.RemoveRange(args.Index, args.Length);

			if (ItemsRemoved != null)
			{
				ItemsRemoved(this, args);
			}
		}

		public void Dispose()
		{
			// Returns early after the first call, so Dispose can be called more than once.
			if (this.src == null) return;
			// A freshly created delegate still detaches the earlier one, because delegate equality
			// compares target and method.
			this.src.ItemsInserted -= new RangeEventHandler(src_ItemsInserted);
			this.src.ItemsRemove -= new RangeEventHandler(src_ItemsRemove);
			this.src.ItemsRemoved -= new RangeEventHandler(src_ItemsRemoved);
			this.src = null;
		}

		public int Count
		{
			get
			{
				return this.list.Count;
			}
		}
		public T this[int index]
		{
			get
			{
				return this.list[index];
			}
			set
			{
				// Changes only this list. The source is not touched, and no event is raised.
				this.list[index] = value;
			}
		}

		public bool IsReadOnly
		{
			get
			{
				return true;
			}
		}
		public int IndexOf(T item)
		{
			return this.list.IndexOf(item);
		}
		public bool Contains(T item)
		{
			return this.list.Contains(item);
		}
		public void Add(T item)
		{
			throw new NotSupportedException();
		}
		public void Insert(int index, T item)
		{
			throw new NotSupportedException();
		}
		public bool Remove(T item)
		{
			throw new NotSupportedException();
		}
		public void RemoveAt(int index)
		{
			throw new NotSupportedException();
		}
		public void Clear()
		{
			throw new NotSupportedException();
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

		public event RangeEventHandler ItemsInserted;
		public event RangeEventHandler ItemsRemove;
		public event RangeEventHandler ItemsRemoved;
	}
}
