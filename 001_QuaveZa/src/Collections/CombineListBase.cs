/*
 * Presents two lists as one without copying, so both inner lists stay the live storage. Index i
 * maps to first when i is below first.Count, else to next at i minus that count. Size changes
 * throw NotSupportedException, while element writes pass through to the owning list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QuaveZa.Collections
{
	public class CombineListBase<T, O> : IList<T> where O : IList<T>
	{
		protected readonly O first;
		protected readonly O next;

		public CombineListBase(O first, O next)
		{
			if (first == null) { throw new ArgumentNullException("first"); }
			if (next == null) { throw new ArgumentNullException("next"); }

			this.first = first;
			this.next = next;
		}

		public T this[int index]
		{
			// Example: first holds 3 items, so index 4 reads next[1]; a negative index goes to
			// first and meets its own range check.
			get { return (index < this.first.Count ? this.first[index] : this.next[index - this.first.Count]); }
			set { if (index < this.first.Count) { this.first[index] = value; } else { this.next[index - this.first.Count] = value; } }
		}
		public int Count
		{
			get { return this.first.Count + this.next.Count; }
		}
		public bool IsReadOnly
		{
			get { return true; }
		}

		public int IndexOf(T item)
		{
			// First is searched before next, so an item present in both reports first's position;
			// a hit in next is shifted by first.Count.
			int index = this.first.IndexOf(item);
			if (index != -1) { return index; }
			index = this.next.IndexOf(item);
			if (index != -1) { return this.first.Count + index; }
			return -1;
		}
		public bool Contains(T item)
		{
			return this.first.Contains(item) || this.next.Contains(item);
		}
		public void Add(T item)
		{
			throw new NotSupportedException("");
		}
		public void Insert(int index, T item)
		{
			throw new NotSupportedException("");
		}
		public void RemoveAt(int index)
		{
			throw new NotSupportedException("");
		}
		public bool Remove(T item)
		{
			throw new NotSupportedException("");
		}
		public void Clear()
		{
			throw new NotSupportedException("");
		}
		public void CopyTo(T[] array, int arrayIndex)
		{
			this.first.CopyTo(array, arrayIndex);
			// Next's items land right after first's block, so the array needs room for Count items
			// from arrayIndex.
			this.next.CopyTo(array, arrayIndex + this.first.Count);
		}

		/// <summary>
		/// The yields are lazy, so items are read from the inner lists as enumeration proceeds.
		/// </summary>
		public IEnumerator<T> GetEnumerator()
		{
			foreach (T item in this.first)
			{
				yield return item;
			}
			foreach (T item in this.next)
			{
				yield return item;
			}
		}
		IEnumerator IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
	}
}
