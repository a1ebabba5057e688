/*
 * Declares calls that run delegates, with or without arguments, directly or through Begin/End
 * pairs, plus DoEvents.
 */
using System;

namespace RekisaLib
{
	public interface ISyncInvoke
	{
		object Invoke(Delegate method);
		object Invoke(Delegate method, object[] args);

		IAsyncResult BeginInvoke(Delegate method);
		IAsyncResult BeginInvoke(Delegate method, object[] args);

		object EndInvoke(IAsyncResult asyncResult);
		void DoEvents();
	}
}
