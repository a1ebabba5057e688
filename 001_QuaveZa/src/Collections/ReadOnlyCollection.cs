/*
 * Wraps an ICollection and forwards Contains, CopyTo, Count and enumeration to it. Add, Clear and
 * Remove always throw NotSupportedException, and IsReadOnly is always true. Only a reference is
 * kept, so later changes to the wrapped collection show through. The O parameter lets derived
 * wrappers reach the original as its specific type.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QuaveZa.Collections
{
	/// <summary>
	/// コレクションを読み込み専用にする。
	/// </summary>
	public class ReadOnlyCollection_Base<T, O> : ICollection<T> where O : ICollection<T>
	{
		#region # メソッド群

		/// <summary>
		/// There is no null check here; a null original fails on the first forwarded call.
		/// </summary>
		protected ReadOnlyCollection_Base(O original)
		{
			this.original = original;
		}

		/// <inheritdoc/>
		public void Add(T item) { throw new NotSupportedException(); }

		/// <inheritdoc/>
		public void Clear() { throw new NotSupportedException(); }

		/// <inheritdoc/>
		public bool Contains(T item) { return original.Contains(item); }

		/// <inheritdoc/>
		public void CopyTo(T[] array, int arrayIndex) { original.CopyTo(array, arrayIndex); }

		/// <inheritdoc/>
		public int Count { get { return original.Count; } }

		/// <inheritdoc/>
		public bool IsReadOnly { get { return true; } }

		/// <inheritdoc/>
		public bool Remove(T item) { throw new NotSupportedException(); }

		/// <inheritdoc/>
		public IEnumerator<T> GetEnumerator() { return original.GetEnumerator(); }

		/// <inheritdoc/>
		IEnumerator IEnumerable.GetEnumerator() { return this.GetEnumerator(); }

		#endregion

		/// <summary>
		/// Derived classes read the wrapped object through this field as type O.
		/// </summary>
		protected O original;
	}

	/// <summary>
	/// コレクションを読み込み専用にする。
	/// </summary>
	public class ReadOnlyCollection<T> : ReadOnlyCollection_Base<T, ICollection<T>>
	{
		public ReadOnlyCollection(ICollection<T> collection) : base(collection) { }
	}
}
