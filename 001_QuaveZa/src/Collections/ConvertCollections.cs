/*
 * Wraps a source sequence, collection or list in a read-only view that runs the converter on each
 * item as it is read. Nothing is cached, so each enumeration or indexed read calls the converter
 * again and sees the source's current contents. ConvertEnumerable and ConvertCollection share the
 * enumeration in ConvertEnumerableBase. ConvertList takes a separate path through ReadOnlyListBase
 * and answers indexed reads directly. ConvertNotifyList adds re-raising of the source's change
 * events, so a listener can follow the view as if it were the list itself.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QuaveZa.Collections
{
	/// <summary>
	/// A view over a source whose items are converted lazily, on every read.
	/// </summary>
	public abstract class ConvertEnumerableBase<T, U, TSrc> : IEnumerable<U> where TSrc : IEnumerable<T>
	{
		protected readonly TSrc source;
		protected readonly FunctionT<T, U> converter;

		protected ConvertEnumerableBase(TSrc source, FunctionT<T, U> converter)
		{
			if (source == null) throw new ArgumentNullException("source");
			if (converter == null) throw new ArgumentNullException("converter");
			this.source = source;
			this.converter = converter;
		}

		public IEnumerator<U> GetEnumerator()
		{
			// The converter runs once per item per enumeration, in source order; enumerating twice
			// converts every item twice.
			foreach (T item in this.source)
			{
				yield return this.converter(item);
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}

	public class ConvertEnumerable<T, U> : ConvertEnumerableBase<T, U, IEnumerable<T>>
	{
		public ConvertEnumerable(IEnumerable<T> source, FunctionT<T, U> converter)
			: base(source, converter)
		{
		}
	}

	/// <summary>
	/// A read-only collection view; every mutation throws NotSupportedException.
	/// </summary>
	public class ConvertCollection<T, U> : ConvertEnumerableBase<T, U, ICollection<T>>, ICollection<U>
	{
		public ConvertCollection(ICollection<T> source, FunctionT<T, U> converter)
			: base(source, converter)
		{
		}

		/// <summary>
		/// Count comes straight from the source without converting anything, since each source item
		/// yields exactly one view item.
		/// </summary>
		public int Count { get { return this.source.Count; } }
		public bool IsReadOnly { get { return true; } }
		public void Add(U item) { throw new NotSupportedException(); }
		public void Clear() { throw new NotSupportedException(); }
		public bool Remove(U item) { throw new NotSupportedException(); }

		/// <summary>
		/// A linear scan that converts items one by one and stops at the first match. Items are
		/// compared after conversion with the default comparer of U.
		/// </summary>
		public bool Contains(U item)
		{
			var comparer = EqualityComparer<U>.Default;
			foreach (U value in this)
			{
				if (comparer.Equals(value, item)) { return true; }
			}
			return false;
		}

		/// <summary>
		/// Items are written in source order starting at arrayIndex. If the array runs out, the
		/// array indexer throws partway through, after the earlier items have already been written.
		/// </summary>
		public void CopyTo(U[] array, int arrayIndex)
		{
			if (array == null) throw new ArgumentNullException("array");
			foreach (U value in this)
			{
				array[arrayIndex++] = value;
			}
		}
	}

	/// <summary>
	/// A read-only list view; items are converted on each access.
	/// </summary>
	public class ConvertList<T, U> : ReadOnlyListBase<U>
	{
		/// <summary>
		/// These fields repeat those of ConvertEnumerableBase because this class derives from
		/// ReadOnlyListBase instead.
		/// </summary>
		protected readonly IList<T> source;
		protected readonly FunctionT<T, U> converter;

		public ConvertList(IList<T> source, FunctionT<T, U> converter)
		{
			if (source == null) throw new ArgumentNullException("source");
			if (converter == null) throw new ArgumentNullException("converter");
			this.source = source;
			this.converter = converter;
		}

		public override int Count
		{
			get { return this.source.Count; }
		}

		/// <summary>
		/// Only the one source item at index is converted, so random access costs a single
		/// converter call.
		/// </summary>
		protected override U GetValue(int index)
		{
			return this.converter(this.source[index]);
		}
	}

	/// <summary>
	/// A read-only list view that forwards the source's notifications with itself as sender.
	/// </summary>
	public class ConvertNotifyList<T, U> : ConvertList<T, U>, INotifyList<U>
	{
		public ConvertNotifyList(INotifyList<T> source, FunctionT<T, U> converter)
			: base(source, converter)
		{
			// Range arguments pass through unchanged, since the mapping is one-to-one and source
			// indexes equal view indexes. The view's modified state is updated before its own
			// listeners run. The source keeps these delegates, and with them a reference to this
			// view.
			source.ItemsInserted += delegate (object sender, RangeEventArgs e) { this.OnCollectionModified(); if (this.ItemsInserted != null) this.ItemsInserted(this, e); };
			// No OnCollectionModified here, because the source still holds the items when it
			// raises ItemsRemove.
			source.ItemsRemove += delegate (object sender, RangeEventArgs e) { if (this.ItemsRemove != null) this.ItemsRemove(this, e); };
			source.ItemsRemoved += delegate (object sender, RangeEventArgs e) { this.OnCollectionModified(); if (this.ItemsRemoved != null) this.ItemsRemoved(this, e); };
		}

		public event RangeEventHandler ItemsInserted;
		public event RangeEventHandler ItemsRemove;
		public event RangeEventHandler ItemsRemoved;
	}
}
