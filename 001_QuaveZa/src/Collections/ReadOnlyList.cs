/*
 * Extends the read-only wrapper to IList. IndexOf and the indexer getter forward to the wrapped
 * list, while Insert, RemoveAt and the indexer setter always throw NotSupportedException.
 */
using System;
using System.Collections.Generic;

namespace QuaveZa.Collections
{
	/// <summary>
	/// リストを読み込み専用にする。
	/// </summary>
	public abstract class ReadOnlyList_Base<T, O> : ReadOnlyCollection_Base<T, O>, IList<T>
		where O : IList<T>
	{
		#region # メソッド群

		protected ReadOnlyList_Base(O original) : base(original) { }
		
		/// <inheritdoc/>
		public int IndexOf(T item)
		{ return original.IndexOf(item); }

		/// <inheritdoc/>
		public void Insert(int index, T item)
		{ throw new NotSupportedException(); }

		/// <inheritdoc/>
		public void RemoveAt(int index)
		{ throw new NotSupportedException(); }

		/// <inheritdoc/>
		public T this[int index]
		{
			// Range checks are left to the wrapped list.
			get { return original[index]; }
			set { throw new NotSupportedException(); }
		}

		#endregion
	}

	/// <summary>
	/// リストを読み込み専用にする。
	/// </summary>
	public class ReadOnlyList<T> : ReadOnlyList_Base<T, IList<T>>
	{
		public ReadOnlyList(IList<T> list) : base(list) { }
	}
}
