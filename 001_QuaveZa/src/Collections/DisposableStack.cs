using System;
using System.Collections.Generic;

namespace QuaveZa.Collections
{
	/// <summary>
	/// A stack that owns its IDisposable items: Pop disposes the top item before removing it. Clear
	/// and Dispose pop until the stack is empty, so items are disposed newest first.
	/// </summary>
	public class DisposableStack<T> : IEnumerable<T>, IDisposable where T : IDisposable
	{
		private List<T> list = new List<T>();

		public DisposableStack()
		{
		}

		public DisposableStack(int capacity)
		{
			this.list.Capacity = capacity;
		}

		public void Dispose()
		{
			this.Clear();
		}

		public int Count
		{
			get
			{
				return this.list.Count;
			}
		}

		public T Top
		{
			get
			{
				if (this.Count == 0)
				{
					throw new InvalidOperationException();
				}
				return this.list[this.Count - 1];
			}
		}

		/// <summary>
		/// Index 0 is the oldest item, and enumeration runs in the same order, from bottom to top.
		/// </summary>
		public T this[int index]
		{
			get
			{
				return this.list[index];
			}
		}

		public void Push(T value)
		{
			this.list.Add(value);
		}

		public void Pop()
		{
			// Top throws on an empty stack. If Dispose throws, the item is not removed.
			this.Top.Dispose();
			this.list.RemoveAt(this.list.Count - 1);
		}

		public void Clear()
		{
			while (this.Count > 0)
			{
				this.Pop();
			}
		}

		public IEnumerator<T> GetEnumerator()
		{
			foreach (var item in this.list)
			{
				yield return item;
			}
		}

		#region IEnumerable メンバ

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		#endregion
	}
}
