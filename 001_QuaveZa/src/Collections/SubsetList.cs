/*
 * Presents a fixed range of another list as a list in its own right. Reads and writes go to the
 * source, shifted by the start index. Insert, Add, Remove, RemoveAt and Clear throw, because the
 * window's size changes only through Set or SourceRange. The range is checked when it is set, but
 * not again if the source later changes.
 */
namespace QuaveZa.Collections
{
	using System;
	using System.Collections.Generic;

	public sealed class SubsetList<T> : IList<T>
	{
		private IList<T> source;
		private int index;
		private int count;

		/// <summary>
		/// An empty window over a shared empty list.
		/// </summary>
		public SubsetList()
			: this(EmptyList<T>.Instance, 0, 0)
		{
		}
		/// <summary>
		/// A zero-length window at the start of the source. It is widened afterwards through
		/// SourceRange or Set.
		/// </summary>
		public SubsetList(IList<T> source)
			: this(source, 0, 0)
		{
		}
		public SubsetList(IList<T> source, int index, int count)
		{
			Set(source, index, count);
		}
		public void Set(IList<T> list, int index, int count)
		{
			if (list == null) throw new ArgumentNullException("list");
			if (index < 0) throw new ArgumentOutOfRangeException("index");
			if (count < 0) throw new ArgumentOutOfRangeException("count");
			if (list.Count < index) throw new ArgumentException("index");
			// This is written as a subtraction so that index + count cannot overflow. For a source
			// of 10 items at index 7, count may be at most 3.
			if (list.Count - index < count) throw new ArgumentException("count");

			this.source = list;
			this.index = index;
			this.count = count;
		}

		public IntRange SourceRange
		{
			get
			{
				return new IntRange(this.index, this.count);
			}
			set
			{
				// Keeps the same source and re-runs the range checks.
				Set(this.source, value.Index, value.Length);
			}
		}

		public IList<T> SourceList
		{
			get
			{
				return this.source;
			}
		}
		public int SourceIndex
		{
			get
			{
				return this.index;
			}
		}

		public int IndexOf(T item)
		{
			for (int n = 0; n < this.count; n++)
			{
				if (object.Equals(item, this.source[this.index + n]))
				{
					// The position returned is relative to the window, not to the source.
					return n;
				}
			}
			return -1;
		}

		public void Insert(int index, T item)
		{
			throw new NotSupportedException();
		}
		public void RemoveAt(int index)
		{
			throw new NotSupportedException();
		}

		public T this[int index]
		{
			// The index is not checked against Count. Only the source's own bounds apply.
			get
			{
				return this.source[this.index + index];
			}
			set
			{
				this.source[this.index + index] = value;
			}
		}

		public void Add(T item)
		{
			throw new NotSupportedException();
		}
		public void Clear()
		{
			throw new NotSupportedException();
		}
		public bool Contains(T item)
		{
			return this.IndexOf(item) != -1;
		}
		public void CopyTo(T[] array, int arrayIndex)
		{
			if (array == null) throw new ArgumentNullException("array");
			if (arrayIndex < 0) throw new ArgumentOutOfRangeException("arrayIndex");
			// The same overflow-safe form as in Set: the target array must hold count items from
			// arrayIndex onward.
			if (array.Length < arrayIndex || array.Length - arrayIndex < this.count) throw new ArgumentException("arrayIndex");

			for (int n = 0; n < this.count; n++)
			{
				array[arrayIndex + n] = this.source[this.index + n];
			}
		}

		public int Count
		{
			get
			{
				return this.count;
			}
		}
		public bool IsReadOnly
		{
			get
			{
				// Reports the source's flag, although the size-changing members throw either way.
				return this.source.IsReadOnly;
			}
		}
		public bool Remove(T item)
		{
			throw new NotSupportedException();
		}

		public IEnumerator<T> GetEnumerator()
		{
			// Reads the source lazily at each step, so changes made to the source during
			// enumeration show up.
			for (int n = 0; n < this.count; n++)
			{
				yield return this.source[this.index + n];
			}
		}
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}
}
