/*
 * Enumerable set contract that raises Added and Removed with the affected value.
 */
using System.Collections.Generic;

namespace QuaveZa.Collections
{
	public interface INotifySet<T> : IEnumerable<T>
	{
		event ValueEventHandler<T> Added;
		event ValueEventHandler<T> Removed;
	}
}
