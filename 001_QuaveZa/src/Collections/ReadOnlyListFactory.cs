/*
 * Picks a read-only wrapper by overload. The choice uses the argument's compile-time type, so an
 * INotifyList held in an IList variable gets a plain ReadOnlyList.
 */
using System.Collections.Generic;

namespace QuaveZa.Collections
{
	/// <summary>
	/// 読み取り専用のコレクションを作成する。
	/// </summary>
	public static class ReadOnlyListFactory
	{
		public static INotifyList<T> Create<T>(INotifyList<T> list)
		{
			return new ReadOnlyNotifyList<T>(list);
		}
		public static IList<T> Create<T>(IList<T> list)
		{
			return new ReadOnlyList<T>(list);
		}
		public static ICollection<T> Create<T>(ICollection<T> col)
		{
			return new ReadOnlyCollection<T>(col);
		}
	}
}
