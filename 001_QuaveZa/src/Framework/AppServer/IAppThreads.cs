/*
 * Application thread host that exposes its main thread, offers Run and Shutdown, and raises
 * Startup and Exit.
 */
using System;
using QuaveZa.Threading;

namespace QuaveZa.Framework.AppServer
{
	public interface IAppThreads
	{
		IMainThread MainThread { get; }

		void Run();
		void Shutdown();

		event EventHandler Startup;
		event EventHandler Exit;
	}
}
