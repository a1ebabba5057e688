/*
 * Merges repeated Raise calls into one Raised event. Each Raise cancels and restarts the MinDelay
 * timer, and the MaxDelay timer starts only if none is pending, so the event fires MinDelay after
 * the last Raise but no later than MaxDelay after the first. With MinDelay 100 ms, MaxDelay 1 s
 * and a Raise every 50 ms, the event fires at about 1 s. Whichever timer fires first clears both
 * timers and the pending flag.
 */
using System;
using System.Diagnostics;

namespace QuaveZa.Threading
{
	public class DelayEventDispatcher
        : IDisposable
	{
		private IMainThread main;
		private bool isWorkExists;

		public DelayEventDispatcher(IMainThread main)
		{
			if (main == null) throw new ArgumentNullException("main");
			
			this.main = main;
		}

		public void Dispose()
		{
			if (main == null) return;

			if (IsWorkExists) Trace.WriteLine("呼び出されないRaiseイベントが残っています。");
			SetEmptyWork();

			main = null;
		}

		public TimeSpan MinDelay
		{
			get { return min.Delay; }
			set
			{
				min.Delay = value;
				if (IsWorkExists) Raise();
			}
		}
		public TimeSpan MaxDelay
		{
			get { return max.Delay; }
			set
			{
				max.Delay = value;
				if (IsWorkExists) UpdateMaxWork();
			}
		}
		public bool IsWorkExists
		{
			get { return isWorkExists; }
		}
		public bool IsEnabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;

				isEnabled = value;

				if (value)
				{
					if (isWorkExists) Raise();
				}
				else
				{
					// Turning it off cancels the timers but keeps isWorkExists, so turning it back
					// on starts them again.
					max.Work = null;
					min.Work = null;
				}
			}
		}

		public void Raise()
		{
			// After Dispose, main is null and Raise throws.
			if (main == null) throw new InvalidOperationException();

			isWorkExists = true;

			// While disabled, Raise only records that an event is pending.
			if (!isEnabled) return;

			min.Work = main.QueueWorkAt(RaiseRaisedEvent, min.Delay, false);
			if (max.Work == null) UpdateMaxWork();
		}
		public void Cancel()
		{
			SetEmptyWork();
		}
		/// <summary>
		/// Fires synchronously if something is pending, even while disabled.
		/// </summary>
		public void Flush() { if (IsWorkExists) RaiseRaisedEvent(); }

		private void UpdateMaxWork()
		{
			// The default MaxDelay of TimeSpan.MaxValue means there is no upper limit and no max
			// timer.
			if (max.Delay != TimeSpan.MaxValue)
				max.Work = main.QueueWorkAt(RaiseRaisedEvent, max.Delay, false);
		}
		private void RaiseRaisedEvent()
		{
			SetEmptyWork();

			if (dh != null) dh(this, EventArgs.Empty);
		}
		private void SetEmptyWork()
		{
			min.Work = null;
			max.Work = null;
			isWorkExists = false;
		}

		private struct WorkSet
		{
			public WorkSet(TimeSpan delay)
			{
				this.delay = delay;
				work = null;
			}

			public TimeSpan Delay
			{
				get { return delay; }
				set
				{
					if (value < TimeSpan.Zero) throw new ArgumentOutOfRangeException("value");

					delay = value;
				}
			}
			public ICancelable Work
			{
				get { return work; }
				set
				{
					// Assigning a new work cancels the one before it; min and max are fields, so
					// these assignments change them in place.
					if (work != null) work.Cancel();
					work = value;
				}
			}

			private TimeSpan delay;
			private ICancelable work;
		}
		private WorkSet min = new WorkSet(TimeSpan.Zero);
		private WorkSet max = new WorkSet(TimeSpan.MaxValue);
		private bool isEnabled = true;

		public event EventHandler Raised
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { dh += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { dh -= value; }
		}
		private EventHandler dh;
	}
}
