/*
 * Lets tests run work that the library posts for a UI thread, on the test thread and at points the
 * test chooses. TestSyncInvoke runs Invoke calls at once but only queues BeginInvoke calls, which
 * run when Pump, DoEvents or PumpUntil is called. TestSupport.PumpUntil only drives the Windows
 * Forms message loop.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using System.Windows.Forms;
using RekisaLib;

namespace Rekisa.Tests
{
	/// <summary>An ISyncInvoke whose BeginInvoke queues to the test thread, run by Pump.</summary>
	class TestSyncInvoke : ISyncInvoke
	{
		readonly Queue<Action> queue = new Queue<Action>();

		public object Invoke(Delegate method) { return method.DynamicInvoke(); }
		public object Invoke(Delegate method, object[] args) { return method.DynamicInvoke(args); }
		public IAsyncResult BeginInvoke(Delegate method) { return this.BeginInvoke(method, null); }
		public IAsyncResult BeginInvoke(Delegate method, object[] args)
		{
			lock (this.queue) this.queue.Enqueue(() => method.DynamicInvoke(args));
			return null;
		}
		public object EndInvoke(IAsyncResult asyncResult) { return null; }
		public void DoEvents() { this.Pump(); }

		/// <summary>
		/// The lock is held only while dequeuing, so a running action may queue more work, which
		/// this same loop then runs; Pump returns once the queue is empty.
		/// </summary>
		public void Pump()
		{
			while (true)
			{
				Action action;
				lock (this.queue)
				{
					if (this.queue.Count == 0) return;
					action = this.queue.Dequeue();
				}
				action();
			}
		}

		/// <summary>Runs queued work until done() or the time limit.</summary>
		public bool PumpUntil(Func<bool> done, int milliseconds = 10000)
		{
			var watch = Stopwatch.StartNew();
			while (!done() && watch.ElapsedMilliseconds < milliseconds)
			{
				this.Pump();
				Application.DoEvents();
				Thread.Sleep(10);
			}
			// A final Pump runs work queued during the last sleep before done() is checked again.
			this.Pump();
			return done();
		}
	}

	static class TestSupport
	{
		/// <summary>Runs the form message loop until done() or the time limit.</summary>
		internal static void PumpUntil(Func<bool> done, int milliseconds = 3000)
		{
			var watch = Stopwatch.StartNew();
			while (!done() && watch.ElapsedMilliseconds < milliseconds)
			{
				Application.DoEvents();
				Thread.Sleep(10);
			}
		}
	}
}
