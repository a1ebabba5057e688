/*
 * Cancels once and notifies subscribers: the first Cancel call sets the flag and invokes the
 * stored handlers, and any later Cancel call does nothing. Subscribing after cancellation invokes
 * the handler at once instead of storing it. Both paths share one lock.
 */
using System;

namespace QuaveZa
{
	public class Cancelable : ICancelable
	{
		#region フィールド

		private bool isCanceled = false;
		private EventHandler canceled = null;
		private readonly object lockObject = new object();

		#endregion

		#region コンストラクタ

		public Cancelable()
		{
		}

		#endregion

		#region インスタンスメソッド

		public void Cancel()
		{
			lock (lockObject)
			{
				if (isCanceled)
				{
					return;
				}
				isCanceled = true;

				if (canceled != null)
				{
					// Handlers run while the lock is held, and the list is then cleared so that
					// each handler runs at most once.
					canceled(this, EventArgs.Empty);
					canceled = null;
				}
			}
		}

		#endregion

		#region インスタンスプロパティ

		public bool IsCanceled
		{
			get { return isCanceled; }
		}

		#endregion

		#region インスタンスイベント

		public event EventHandler Canceled
		{
			add
			{
				if (value == null)
				{
					return;
				}
				lock (lockObject)
				{
					if (isCanceled)
					{
						value(this, EventArgs.Empty);
						return;
					}
					canceled += value;
				}
			}
			remove
			{
				if (value == null)
				{
					return;
				}
				lock (lockObject)
				{
					// After cancellation the list is already cleared, so there is nothing to
					// remove.
					if (isCanceled)
					{
						return;
					}
					canceled -= value;
				}
			}
		}

		#endregion
	}
}
