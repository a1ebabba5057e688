/*
 * A double-ended list on a circular buffer: items[first] is logical index 0, and index i maps to
 * (first + i) % items.Length. Pushes and pops at either end move no other items, while Insert and
 * RemoveAt shift whichever side of the index is shorter. ReserveAdd must run before count grows,
 * and every change ends with OnCollectionModified to invalidate enumerators.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace QuaveZa.Collections
{
	public class Deque<T> : ListBase<T>
	{
		public void PushFirst(T value)
		{
			ReserveAdd();
			// Wraps backwards: with 16 slots, first goes from 0 to 15.
			if (first == 0)
			{
				first = items.Length;
			}
			first--;
			count++;
			First = value;
			OnCollectionModified();
		}

		public void PushLast(T value)
		{
			ReserveAdd();
			// Count is raised first so that Last writes to the newly reserved slot at count - 1.
			count++;
			Last = value;
			OnCollectionModified();
		}

		public T PopFirst()
		{
			if (count == 0)
			{
				throw new InvalidOperationException();
			}

			var result = First;
			// Clears the vacated slot so the buffer stops referencing the popped item.
			First = default(T);
			first++;
			if (first == items.Length)
			{
				first = 0;
			}

			count--;
			OnCollectionModified();

			return result;
		}

		public T PopLast()
		{
			if (count == 0)
			{
				throw new InvalidOperationException();
			}

			var result = Last;
			Last = default(T);
			count--;
			OnCollectionModified();

			return result;
		}

		public T First
		{
			get
			{
				if (count == 0)
				{
					throw new InvalidOperationException();
				}

				return this.items[this.first];
			}
			private set
			{
				this.items[this.first] = value;
			}
		}

		public T Last
		{
			get
			{
				if (count == 0)
				{
					throw new InvalidOperationException();
				}

				return this.GetValue(count - 1);
			}
			private set
			{
				this.SetValue(count - 1, value);
			}
		}

		public override int Count
		{
			get
			{
				return this.count;
			}
		}

		public override bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public override void Clear()
		{
			this.first = 0;
			this.count = 0;
			OnCollectionModified();
		}

		protected override void SetValue(int index, T value)
		{
			this.items[(this.first + index) % this.items.Length] = value;
		}

		protected override T GetValue(int index)
		{
			return items[(first + index) % items.Length];
		}

		protected override void InsertImpl(int index, T value)
		{
			ReserveAdd();

			// Front half: first steps back one slot and items before index move down one, which
			// frees logical slot index. Example with index 1: the old item 0 moves to slot 0 and
			// value goes into slot 1.
			if (index <= count / 2)
			{
				if (first == 0)
				{
					first = items.Length;
				}
				first--;

				for (int i = 0; i < index; i++)
				{
					SetValue(i, GetValue(i + 1));
				}

				SetValue(index, value);
			}
			else
			{
				// Back half: items from index onward move up one into slot count, which ReserveAdd
				// has made free.
				for (int i = count; i > index; i--)
				{
					SetValue(i, GetValue(i - 1));
				}

				SetValue(index, value);
			}

			count++;

			OnCollectionModified();
		}

		protected override void RemoveAtImpl(int index)
		{
			// Front half: items before index move up one to cover the removed item, then first
			// advances past the vacated front slot.
			if (index <= count / 2)
			{
				for (int i = index - 1; i >= 0; i--)
				{
					SetValue(i + 1, GetValue(i));
				}

				first++;
				if (first == items.Length)
				{
					first = 0;
				}
			}
			else
			{
				for (int i = index + 1; i <= count; i++)
				{
					SetValue(i - 1, GetValue(i));
				}
			}

			count--;
			OnCollectionModified();
		}

		private void ReserveAdd()
		{
			if (count < items.Length)
			{
				return;
			}

			// The new length is at least 16. CopyTo writes the items in logical order, so the
			// buffer is unrolled and first can be reset to 0.
			var tmp = new T[Math.Max(count, 8) * 2];
			this.CopyTo(tmp, 0);
			items = tmp;
			first = 0;
		}

		protected override void OnCollectionModified()
		{
			base.OnCollectionModified();
			AssertValid();
		}

		[Conditional("DEBUG")]
		void AssertValid()
		{
			Debug.Assert(0 <= this.first);
			Debug.Assert(this.first <= this.items.Length);
		}

		T[] items = EmptyArray<T>.Instance;
		int first;
		int count;
	}
}
