/*
 * Presents two IList<T> instances as one list, first's items before next's.
 */
using System.Collections.Generic;

namespace QuaveZa.Collections
{
	public class CombineList<T> : CombineListBase<T, IList<T>>
	{
		public CombineList(IList<T> first, IList<T> next) : base(first, next) { }
	}
}
