/*
 * List notification contract: ItemsInserted after insertion, ItemsRemove before removal and
 * ItemsRemoved after it, each carrying a RangeEventArgs.
 */
using System.Collections;
using System.Collections.Generic;

namespace QuaveZa.Collections
{
	public delegate void ListItemEventHandler<T>(object sender, ListItemEventArgs<T> e);

	public interface INotifyList
	{
		int Count { get; }

		/// <summary>
		/// リスト追加完了時に発生します。
		/// <remarks>内容物は確定済みです。連続した世界です。</remarks>
		/// </summary>
		event RangeEventHandler ItemsInserted;



		/// <summary>
		/// リスト除去前に発生します。
		/// <remarks>内容物は未確定です。この時点で確定するとItemsRemovedで乙ります。</remarks>
		/// </summary>
		event RangeEventHandler ItemsRemove;
		
		/// <summary>
		/// リスト除去後に発生します。
		/// <remarks>内容物はまだ持ったままです。</remarks>
		/// </summary>
		event RangeEventHandler ItemsRemoved;
	}

	public interface INotifyList<T> : INotifyList, IList<T>
	{
		/// <summary>
		/// Redeclaring Count makes it unambiguous on INotifyList&lt;T&gt;, which otherwise inherits
		/// one Count from INotifyList and another from ICollection&lt;T&gt;.
		/// </summary>
		int Count { get; }
	}
}
