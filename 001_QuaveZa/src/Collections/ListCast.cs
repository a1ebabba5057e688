/*
 * Gives a collection of T as a collection of U, where T derives from or is U, for four collection
 * interfaces. When the argument is already of the target type, overload resolution picks the
 * non-generic overload, which returns the same instance. Otherwise the generic overload wraps it
 * in a converting adapter that uses BasicMethods.UpCast<T, U> as its element conversion.
 */
using System.Collections;
using System.Collections.Generic;
using QuaveZa.Collections;

namespace QuaveZa.Collections
{
	//
	// リストへのキャスト操作
	//
	public static class ListCast<U>
	{
		// INotifyList<U> へのキャスト操作
		public static INotifyList<U> From( INotifyList<U> list ) { return list; }
		/// <summary>
		/// Runs only when list is not already an INotifyList&lt;U&gt;, because the exact-type
		/// overload above wins over this generic one.
		/// </summary>
		public static INotifyList<U> From<T>( INotifyList<T> list ) where T : U { return new ConvertNotifyList<T , U>( list , BasicMethods.UpCast<T , U> ); }

		// IList<U> へのキャスト操作
		public static IList<U> From( IList<U> list ) { return list; }
		public static IList<U> From<T>( IList<T> list ) where T : U { return new ConvertList<T , U>( list , BasicMethods.UpCast<T , U> ); }

		// ICollection<U> へのキャスト操作
		public static ICollection<U> From( ICollection<U> list ) { return list; }
		public static ICollection<U> From<T>( ICollection<T> list ) where T : U { return new ConvertCollection<T , U>( list , BasicMethods.UpCast<T , U> ); }

		// IEnumerable<U> へのキャスト操作
		public static IEnumerable<U> From( IEnumerable<U> list ) { return list; }
		/// <summary>
		/// Each call builds a new wrapper around the source rather than copying its elements into a
		/// new collection.
		/// </summary>
		public static IEnumerable<U> From<T>( IEnumerable<T> list ) where T : U { return new ConvertEnumerable<T , U>( list , BasicMethods.UpCast<T , U> ); }
	}
}
