using System;
using System.Collections.Generic;
using System.Linq;

namespace QuaveZa.Collections
{
	/// <summary>
	/// An abstract IList base: public members check their arguments and forward to protected hooks,
	/// so subclasses implement only unchecked storage operations. Enumerators catch changes through
	/// a token object. GetEnumerator creates the token lazily and each enumerator captures it, and
	/// OnCollectionModified clears it. For this check to work, subclasses must call
	/// OnCollectionModified after every change they make.
	/// </summary>
	public abstract class ListBase<T> : IList<T>
	{
		public abstract int Count { get; }
		public abstract bool IsReadOnly { get; }

		protected abstract void SetValue(int index, T value);
		protected abstract T GetValue(int index);

		/// <summary>
		/// Inserts one item at a time at increasing indexes, so the values keep their order.
		/// </summary>
		protected virtual void InsertRangeImpl(int index, IEnumerable<T> values)
		{
			foreach (var item in values)
			{
				this.InsertImpl(index, item);
				index++;
			}
		}

		protected abstract void InsertImpl(int index, T value);

		/// <summary>
		/// Removes from the last index down, so indexes still to be removed do not shift. Example:
		/// range (2,3) removes 4, then 3, then 2.
		/// </summary>
		protected virtual void RemoveRangeImpl(IntRange range)
		{
			for (var i = range.End - 1; i >= range.Index; i--)
			{
				this.RemoveAtImpl(i);
			}
		}

		protected abstract void RemoveAtImpl(int index);

		public T this[int index]
		{
			get
			{
				if (index < 0 || this.Count <= index)
				{
					throw new ArgumentOutOfRangeException("index");
				}
				return this.GetValue(index);
			}
			set
			{
				if (index < 0 || this.Count <= index)
				{
					throw new ArgumentOutOfRangeException("index");
				}
				this.SetValue(index, value);
			}
		}

		public void Add(T item)
		{
			this.Insert(this.Count, item);
		}

		public void AddRange(IEnumerable<T> items)
		{
			if (items == null)
			{
				throw new ArgumentNullException("items");
			}
			this.InsertRange(this.Count, items);
		}

		public void Insert(int index, T item)
		{
			if (index < 0 || this.Count < index)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			this.InsertImpl(index, item);
		}

		public void InsertRange(int index, IEnumerable<T> items)
		{
			if (index < 0 || this.Count < index)
			{
				throw new ArgumentOutOfRangeException("index");
			}
			if (items == null)
			{
				throw new ArgumentNullException("items");
			}
			this.InsertRangeImpl(index, items);
		}

		public void RemoveRange(int index, int count)
		{
			this.RemoveRange(new IntRange(index, count));
		}

		public void RemoveRange(IntRange range)
		{
			if (!range.IsValid(this.Count))
			{
				throw new ArgumentOutOfRangeException("range");
			}
			// An empty range returns before the hook is called.
			if (range.Length == 0)
			{
				return;
			}
			this.RemoveRangeImpl(range);
		}

		public void RemoveAt(int index)
		{
			if (index < 0 || this.Count <= index)
			{
				throw new ArgumentOutOfRangeException("index");
			}

			this.RemoveAtImpl(index);
		}

		public bool Remove(T item)
		{
			// Only Remove tests IsReadOnly. The other mutators rely on their hooks throwing, as
			// ReadOnlyListBase does.
			if (this.IsReadOnly)
			{
				throw new NotSupportedException();
			}
			int result = this.IndexOf(item);
			if (result == -1)
			{
				return false;
			}
			this.RemoveAt(result);
			return true;
		}

		public virtual void Clear()
		{
			this.RemoveRangeImpl(new IntRange(0, this.Count));
		}

		public virtual int IndexOf(T item)
		{
			// Linear scan with the default comparer. The first match wins.
			var encmp = EqualityComparer<T>.Default;

			var count = Count;
			for (int i = 0; i < count; i++)
			{
				if (encmp.Equals(this.GetValue(i), item))
				{
					return i;
				}
			}

			return -1;
		}

		public virtual bool Contains(T item)
		{
			return this.IndexOf(item) != -1;
		}

		public virtual void CopyTo(T[] array, int arrayIndex)
		{
			if (array == null)
			{
				throw new ArgumentNullException("array");
			}
			if (arrayIndex < 0)
			{
				throw new ArgumentOutOfRangeException("arrayIndex");
			}
			if (array.Length < arrayIndex + this.Count)
			{
				throw new ArgumentException();
			}

			var count = Count;
			for (int i = 0; i < count; i++)
			{
				array[arrayIndex + i] = this.GetValue(i);
			}
		}

		object context;

		public virtual IEnumerator<T> GetEnumerator()
		{
			if (this.context == null)
			{
				this.context = new object();
			}

			return GetEnumeratorImpl(context);
		}

		/// <summary>
		/// Runs lazily: count is read on the first MoveNext, and the token is compared before each
		/// item and once more after the last. Enumerators created between two changes share one
		/// token.
		/// </summary>
		private IEnumerator<T> GetEnumeratorImpl(object context)
		{
			var count = Count;
			for (int i = 0; i < count; i++)
			{
				if (this.context != context)
				{
					throw new InvalidOperationException("コレクションが変更されました。");
				}
				yield return this.GetValue(i);
			}

			if (this.context != context)
			{
				throw new InvalidOperationException("コレクションが変更されました。");
			}
		}

		#region IEnumerable メンバ

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}

		#endregion

		protected virtual void OnCollectionModified()
		{
			this.context = null;
		}
	}

}
