/*
 * Declares IWait, a disposable wait with a timeout that returns bool, and the command-invocation
 * event delegate.
 */
using System;
using System.Runtime.Remoting;
using QuaveZa.Threading;

namespace QuaveZa.Framework.AppServer
{
	public interface IWait : IDisposable
	{
		bool WaitOne(TimeSpan timeout);
	}
	
	
	public delegate void InvokeCommandEventHandler(object sender, InvokeCommandEvnetArgs e);
}
