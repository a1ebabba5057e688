/*
 * Wraps any non-null sequence in a struct so that list operations can be chained, with each step
 * returning a new ListOp. Select, Where, OfType, Reverse, Limit, MergeNext and GroupBySorted
 * return iterators, so they do their work only when the result is enumerated, and again on each
 * enumeration. Sort, and the sorting inside GroupBy, copy the elements into a List at the time of
 * the call. Subset also materialises the sequence at the time of the call. ToList, Last and Subset
 * use the underlying object directly when it already implements IList<T>.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QuaveZa.Remoting;

namespace QuaveZa.Collections
{
	//
	// リストへ操作を行うクラス
	//
	public struct ListOp<T> : IEnumerable<T>
	{
		/// <summary>
		/// Set only by the constructors, which reject null, and shared by every operation on this
		/// instance.
		/// </summary>
		readonly IEnumerable<T> values;
		public ListOp( IEnumerable<T> list )
		{
			if( list == null ) throw new ArgumentNullException( "list" );
			values = list;
		}
		/// <summary>
		/// The array is stored as it is, not copied, so later writes to it show up in this ListOp.
		/// </summary>
		public ListOp( params T[] values )
			: this( (IEnumerable<T>)values )
		{
		}

		//
		// 他のリストを結合する
		//
		public ListOp<T> Combine( IEnumerable<T> list )
		{
			return new ListOp<T>( ListAlgorithm.Combine( values , list ) );
		}
		public ListOp<T> Combine( params T[] values )
		{
			return Combine( (IEnumerable<T>)values );
		}

		// 射影
		public ListOp<U> Select<U>( Converter<T , U> converter )
		{
			if( converter == null ) throw new ArgumentNullException( "converter" );

			return new ListOp<U>( SelectImpl( converter ) );
		}
		IEnumerable<U> SelectImpl<U>( Converter<T , U> converter )
		{
			// The converter runs once per element on each enumeration of the result.
			foreach( T v in values ) yield return converter( v );
		}

		// 条件で絞込み
		public ListOp<T> Where( Predicate<T> pred )
		{
			if( pred == null ) throw new ArgumentNullException( "pred" );

			return new ListOp<T>( WhereImpl( pred ) );
		}
		IEnumerable<T> WhereImpl( Predicate<T> pred )
		{
			foreach( T v in values ) if( pred( v ) ) yield return v;
		}

		// 指定した型で絞込み
		public ListOp<R> OfType<R>()
			where R : T
		{
			return new ListOp<R>( OfTypeImpl<R>() );
		}
		IEnumerable<R> OfTypeImpl<R>()
			where R : T
		{
			// An element that is null never matches the is test, so nulls are dropped.
			foreach( T v in values )
				if( v is R ) yield return (R)(T)v;
		}

		// ソート
		public ListOp<T> Sort( Comparison<T> comp )
		{
			if( comp == null ) throw new ArgumentNullException( "comp" );

			// Copying first leaves the source unchanged and forces enumeration now. List.Sort is
			// not stable, so elements that compare equal may change order.
			List<T> list = new List<T>( values );
			list.Sort( comp );
			return new ListOp<T>( list );
		}
		public ListOp<T> SortAs<R>( Converter<T , R> converter )
		{
			return SortAs( converter , Comparer<R>.Default.Compare );
		}
		public ListOp<T> SortAs<R>( Converter<T , R> converter , Comparison<R> comp )
		{
			if( converter == null ) throw new ArgumentNullException( "converter" );
			if( comp == null ) throw new ArgumentNullException( "comp" );

			// The converter runs on both operands for every comparison, so it runs many times per
			// element.
			return Sort( delegate( T l , T r ) { return comp( converter( l ) , converter( r ) ); } );
		}

		public ListOp<T> Reverse()
		{
			return new ListOp<T>( ReverseImpl() );
		}
		IEnumerable<T> ReverseImpl()
		{
			// This runs when enumeration starts, not when Reverse is called. For [1,2,3], count
			// goes 3, 2, 1 and yields list[2], list[1], list[0], which gives 3,2,1.
			IList<T> list = ToList();
			for( int count = list.Count ; 0 < count ; count-- ) yield return list[count - 1];
		}

		// 条件に合致する最初の位置を得る
		public int IndexOf( Predicate<T> pred )
		{
			if( pred == null ) throw new ArgumentNullException( "pred" );

			int i = 0;
			foreach( T v in values )
			{
				if( pred( v ) ) return i;
				i++;
			}
			// -1 means no element matched, including when the sequence is empty.
			return -1;
		}

		// 要素を含んでいるか?
		public bool Contains( T value )
		{
			foreach( T v in values )
			{
				if( EqualityComparer<T>.Default.Equals( value , v ) ) return true;
			}
			return false;
		}

		// 空か?
		public bool IsEmpty()
		{
			// Returns as soon as one element is produced, so at most one element is read.
			foreach( T v in values ) return false;
			return true;
		}

		// 先頭から要素数を減らす
		public ListOp<T> Limit( int count )
		{
			if( count < 0 ) throw new ArgumentOutOfRangeException( "count" );

			// Zero skips the source entirely.
			if( count == 0 ) return new ListOp<T>( EmptyList<T>.Instance );
			return new ListOp<T>( LimitImpl( count ) );
		}

		IEnumerable<T> LimitImpl( int count )
		{
			int index = 0;
			foreach( T v in values )
			{
				// The check comes before the yield. For count 2 over [a,b,c], a and b are yielded,
				// and c is read but then dropped.
				if( index == count ) yield break;
				index++;
				yield return v;
			}
		}

		// 部分集合にする
		public ListOp<T> Subset( int index )
		{
			IList<T> list = ToList();

			// An index equal to Count is allowed and gives an empty subset.
			if( index < 0 || list.Count < index ) throw new ArgumentOutOfRangeException( "index" );

			return new ListOp<T>( ListAlgorithm.Subset( list , index ) );
		}
		public ListOp<T> Subset( IntRange range )
		{
			IList<T> list = ToList();

			if( !range.IsValid( list.Count ) ) throw new ArgumentOutOfRangeException( "range" );

			return new ListOp<T>( ListAlgorithm.Subset( list , range.Index , range.Length ) );
		}

		// 条件が合ってる連続した要素をグループにする( リストを返す )
		public ListOp<ListOp<T>> GroupBy( Comparison<T> comp )
		{
			if( comp == null ) throw new ArgumentNullException( "comp" );

			// Sorting makes equal elements adjacent, so grouping neighbours gives one group per
			// key. For [3,1,3], sorting gives [1,3,3] and the groups are [1] and [3,3].
			return Sort( comp ).GroupBySorted( delegate( T l , T r ) { return comp( l , r ) == 0; } );
		}

		// 比較条件が合ってる連続した要素をグループにする( リストを返す )
		public ListOp<ListOp<T>> GroupByAs<R>( Converter<T , R> converter )
		{
			return GroupByAs( converter , Comparer<R>.Default.Compare );
		}
		public ListOp<ListOp<T>> GroupByAs<R>( Converter<T , R> converter , Comparison<R> comp )
		{
			if( converter == null ) throw new ArgumentNullException( "converter" );
			if( comp == null ) throw new ArgumentNullException( "comp" );

			return GroupBy( delegate( T l , T r ) { return comp( converter( l ) , converter( r ) ); } );
		}

		// ソートされていることを前提に比較条件が合ってる連続した要素をグループにする( リストを返す )
		public ListOp<ListOp<T>> GroupBySorted( FunctionT<T , T , bool> equals )
		{
			if( equals == null ) throw new ArgumentNullException( "equals" );

			return new ListOp<ListOp<T>>( GroupBySortedImpl( equals ) );
		}
		IEnumerable<ListOp<T>> GroupBySortedImpl( FunctionT<T , T , bool> equals )
		{
			foreach( T[] group in ListAlgorithm.GroupBy( values , equals ) ) yield return new ListOp<T>( group );
		}

		// 連続で指定条件であればマージする
		public delegate bool MergeNextAction( ref T value , T next );
		public ListOp<T> MergeNext( MergeNextAction action )
		{
			if( action == null ) throw new ArgumentNullException( "action" );

			return new ListOp<T>( MergeNextImpl( action ) );
		}
		IEnumerable<T> MergeNextImpl( MergeNextAction action )
		{
			bool next = false;
			T lastValue = default( T );
			foreach( T current in values )
			{
				if( next )
				{
					// Example where the action adds next while value is below 5. For [2,4,1], last
					// becomes 2, then 6, then 6 is emitted at 1, and the final 1 follows, giving
					// [6,1].
					if( action( ref lastValue , current ) ) continue;
					yield return lastValue;
				}
				next = true;
				lastValue = current;
			}

			// Emits the last pending run. An empty source yields nothing.
			if( next ) yield return lastValue;
		}

		public void ForEach( Action<T> action )
		{
			if( action == null ) throw new ArgumentNullException( "action" );

			foreach( T v in values ) action( v );
		}

		//
		// リスト要素がnullでないかどうか調べる
		//  nullだった場合 ArgumentExceptionを投げる
		//
		public void CheckNonNullEach()
		{
			// For value types T, the null test is always false, so nothing is thrown.
			ForEach( delegate( T i ) { if( i == null ) throw new ArgumentException(); } );
		}

		//
		// リスト要素がnullでないかどうか調べる
		//  nullだった場合 ArgumentExceptionを投げる
		//
		public void CheckNonNullEach( string name )
		{
			if( name == null ) throw new ArgumentNullException( "name" );
			ForEach( delegate( T i ) { if( i == null ) throw new ArgumentException( name ); } );
		}

		// 最後の要素
		public T Last()
		{
			T last = default( T );
			bool b = false;

			// An IList gives the last element by index without walking the sequence.
			IList<T> list = values as IList<T>;
			if( list == null ) // リストでない場合はforeachで
			{
				foreach( T v in values ) { last = v; b = true; }
			}
			else // リストの場合
			{
				b = (list.Count != 0);
				if( b ) last = list[list.Count - 1];
			}

			if( b ) return last;
			// An empty sequence has no last element.
			throw new System.InvalidOperationException();
		}

		// 配列に変換
		public T[] ToArray()
		{
			return ListAlgorithm.ToArray( values );
		}

		// リストに変換
		public IList<T> ToList()
		{
			IList<T> list = values as IList<T>;
			// An IList source is returned as the same instance, not a copy, so writes through it
			// change the source.
			if( list == null ) return new List<T>( values );
			return list;
		}

		#region 要素

		// 要素
		public IEnumerable<T> Values { get { return values; } }

		// リモート用の enumerable
		public IEnumerable<T> ToRemotableValues()
		{
			return new RemotableEnumerable<T>( values );
		}
		#endregion

		#region IEnumerable<T> メンバ

		// 列挙子
		IEnumerator<T> IEnumerable<T>.GetEnumerator()
		{
			return values.GetEnumerator();
		}

		#endregion

		#region IEnumerable メンバ

		// 列挙子
		IEnumerator IEnumerable.GetEnumerator()
		{
			return values.GetEnumerator();
		}

		#endregion
	}
}
