/*
 * Runs queued delegates ("works") on one owning thread at two priority levels, Normal and Idle.
 * Each level has a Works object with two queues: one filled on the owner thread and one filled by
 * other threads under a lock. Works from other threads also set the wakeupMain event and call
 * OwnerQueryCallbackAsync. Subclasses decide which thread owns the instance, through CanAccess,
 * and how the callbacks get scheduled, through the Owner* hooks. The Wait* methods pump works on
 * the owner thread while they block. WorkBegin and WorkEnd keep a count that WaitForIdle and
 * Dispose wait on until it reaches zero.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Threading;

namespace QuaveZa.Threading
{
	public abstract class MainThreadBase : IMainThread
	{
		#region コンストラクタ

		/// <summary>
		/// MainThreadBaseクラスの新しいインスタンスを初期化します。
		/// </summary>
		public MainThreadBase()
		{
			this.worksNormal = new Works(this, WorkLevels.Normal);
			this.worksIdle = new Works(this, WorkLevels.Idle);

			this.timetable = new WorkTimetable(this);

			// The delegates are created once here, so a subclass can hand out the same instances
			// every time a callback is requested.
			this.callbackNormal = CallbackNormal;
			this.callbackIdle = CallbackIdle;

			// The async callbacks only call Works.QueryCallback, which turns a wake-up from
			// another thread into an ordinary callback request on the owner thread.
			callbackAsyncNormal = worksNormal.QueryCallback;
			callbackAsyncIdle = worksIdle.QueryCallback;
		}

		#endregion

		#region インスタンスメソッド
		
		/// <summary>
		/// Disposeメソッドを呼び出します。
		/// </summary>
		public void Dispose()
		{
			if (isDisposed)
			{
				return;
			}
			
			Debug.Assert(CanAccess);

			// Every queued work runs and the WorkBegin count drops to zero before anything is torn
			// down.
			this.WaitForIdle();

			// isDisposed is set under the same lock QueueWorkAsync takes, so a concurrent caller
			// either signals before Close or sees the flag and skips the Set.
			lock (wakeupMain)
			{
				isDisposed = true;
			}
			
			this.wakeupMain.Close();
			
			this.timetable.Dispose();

			
			// OnDisposed runs before the Disposed event is raised; MainThreadRoot uses it to
			// dispose its timer.
			this.OnDisposed();
			if (disposed != null)
			{
				disposed(this, EventArgs.Empty);
			}
		}

		protected virtual void OnDisposed()
		{
		}

		#endregion

		#region インスタンスプロパティ

		public abstract bool CanAccess { get; }

		public abstract IAsyncTimer AsyncTimer { get; }

		public bool IsDisposed
		{
			get { return this.isDisposed; }
		}

		#endregion

		#region インスタンスイベント

		private EventHandler disposed;

		public event EventHandler Disposed
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				this.disposed += value;
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				this.disposed -= value;
			}
		}

		#endregion

		#region IMainThread メンバ

		public void Invoke(MethodT work)
		{
			if (work == null)
			{
				throw new ArgumentNullException("work");
			}

			// On the owner thread the work runs inline, because waiting for the queue there would
			// block the only thread that could run it.
			if (this.CanAccess)
			{
				work();
				return;
			}

			// From another thread the caller blocks until the owner thread runs the work. Any
			// exception from the work is caught there and rethrown on the calling thread.
			Exception error = null;
			using (AutoResetEvent wait = new AutoResetEvent(false))
			{
				this.QueueWorkAsync(delegate()
				{
					try
					{
						work();
					}
					catch (Exception e)
					{
						error = e;
					}
					wait.Set();
				});
				wait.WaitOne();
			}
			if (error != null)
			{
				throw error;
			}
		}

		public T InvokeAndReturn<T>(FunctionT<T> func)
		{
			T obj = default(T);
			this.Invoke(delegate()
			{
				obj = func();
			});
			return obj;
		}

		public void QueueWork(MethodT work, WorkLevels level)
		{
			Debug.Assert(CanAccess);
			if (work == null)
			{
				throw new ArgumentNullException("work");
			}

			// Works.Add enqueues the work and asks the subclass for a callback only if one is not
			// already pending.
			GetWorks(level).Add(work);
		}

		public void QueueWork(MethodT work)
		{
			QueueWork(work, WorkLevels.Normal);
		}

		public void QueueWorkAsync(MethodT work, WorkLevels level)
		{
			if (work == null)
			{
				throw new ArgumentNullException("work");
			}

			// AddAsync returns true only when its queue went from empty to one item, so a burst of
			// calls signals the owner thread once.
			if (GetWorks(level).AddAsync(work))
			{
				lock (wakeupMain)
				{
					if (this.IsDisposed)
					{
						return;
					}
					OwnerQueryCallbackAsync(level);
					wakeupMain.Set();
				}
			}
		}
		
		protected abstract void OwnerQueryCallbackAsync(WorkLevels level);

		public void QueueWorkAsync(MethodT work)
		{
			QueueWorkAsync(work, WorkLevels.Normal);
		}

		public ICancelable QueueWorkAt(MethodT method, DateTime time, bool surely)
		{
			Debug.Assert(CanAccess);
			return timetable.Add(method, time, surely);
		}

		public ICancelable QueueWorkAt(MethodT method, TimeSpan time, bool surely)
		{
			// A relative delay is turned into an absolute UTC time before the timetable is used.
			return QueueWorkAt(method, DateTime.UtcNow + time, surely);
		}

		public void WorkBegin()
		{
			Debug.Assert(CanAccess);
			// The count is capped at int.MaxValue. OwnerWorkBegin and OwnerWorkEnd fire only on
			// the 0 to 1 and 1 to 0 transitions, so Begin, Begin, End, End calls each hook once.
			if (works == int.MaxValue)
			{
				throw new InvalidOperationException();
			}
			works++;
			if (works == 1)
			{
				this.OwnerWorkBegin();
			}
		}

		protected abstract void OwnerWorkBegin();

		public void WorkEnd()
		{
			Debug.Assert(CanAccess);
			if (works == 0)
			{
				throw new InvalidOperationException();
			}
			works--;
			if (works == 0)
			{
				this.OwnerWorkEnd();
			}
		}

		protected abstract void OwnerWorkEnd();

		public bool WaitForNext(TimeLimit timeout)
		{
			Debug.Assert(CanAccess);
			// DoWork(Idle) runs at most one work, Normal before Idle. The method returns true as
			// soon as one has run and false when timeout.WaitOne reports false.
			while (!this.DoWork(WorkLevels.Idle))
			{
				if (!timeout.WaitOne(this.wakeupMain))
				{
					return false;
				}
			}
			return true;
		}

		public bool WaitForNext(TimeSpan timeout)
		{
			return WaitForNext(new TimeLimit(timeout));
		}

		public bool WaitForNext()
		{
			return WaitForNext(TimeLimit.Infinite);
		}

		public bool WaitForWork(TimeLimit timeout)
		{
			Debug.Assert(CanAccess);
			// HasWork also moves works queued by other threads into the owner queue, so this check
			// sees them without running any.
			while (!(this.worksIdle.HasWork || this.worksNormal.HasWork))
			{
				if (!timeout.WaitOne(this.wakeupMain))
				{
					return false;
				}
			}
			return true;
		}

		public bool WaitForWork()
		{
			return WaitForWork(TimeLimit.Infinite);
		}

		public void WaitForEmpty(WorkLevels level)
		{
			Debug.Assert(CanAccess);
			// level以上のワークを可能な限り実行
			while (DoWork(level))
			{
			}
		}

		public void WaitForEmpty()
		{
			WaitForEmpty(WorkLevels.Idle);
		}

		/// <summary>
		/// Waits until no works are queued and the WorkBegin count is zero, draining the queues
		/// again after each wake-up. It returns false when the limit runs out first.
		/// </summary>
		public bool WaitForIdle(TimeLimit timeout)
		{
			this.WaitForEmpty();
			while (works != 0)
			{
				if (!timeout.WaitOne(this.wakeupMain))
				{
					return false;
				}
				this.WaitForEmpty();
			}
			return true;
		}

		public bool WaitForIdle()
		{
			return WaitForIdle(TimeLimit.Infinite);
		}

		public void WaitOne(WaitHandle handle)
		{
			Debug.Assert(CanAccess);
			if (handle == null)
			{
				throw new ArgumentNullException("handle");
			}
			// A zero-timeout check returns at once if the handle is already signaled.
			if (handle.WaitOne(TimeSpan.Zero, false))
			{
				return;
			}
			WaitHandle[] handles = new WaitHandle[] { handle, this.wakeupMain };
			while (true)
			{
				// Pending works run one at a time with the handle rechecked after each. When
				// nothing is queued the method blocks on the handle or on wakeupMain and returns
				// only when the handle (index 0) fires.
				if (this.WaitForNext(TimeLimit.Zero))
				{
					if (handle.WaitOne(TimeSpan.Zero, false))
					{
						return;
					}
				}
				else if (WaitHandle.WaitAny(handles) == 0)
				{
					return;
				}
			}
		}
		#endregion

		#region プライベートインスタンスフィールド
		/// <summary>
		/// 定常的に使用するコールバック。
		/// </summary>
		protected MethodT callbackNormal, callbackIdle, callbackAsyncNormal, callbackAsyncIdle;
		
		readonly Works worksNormal, worksIdle;
		readonly WorkTimetable timetable;

		/// <summary>
		/// Auto-reset event that QueueWorkAsync sets and the Wait* methods block on; each Set wakes
		/// one wait.
		/// </summary>
		readonly AutoResetEvent wakeupMain = new AutoResetEvent(false);

		/// <summary>
		/// Net count of WorkBegin calls not yet matched by WorkEnd; it is not related to the Works
		/// queues.
		/// </summary>
		int works;


		bool isDisposed;
		#endregion

		#region プライベートインスタンスメソッド
		/// <summary>
		/// コールバックの本体。
		/// </summary>
		private void CallbackNormal()
		{
			// The loop also runs works that earlier works enqueue, because GetWork checks HasWork
			// each time.
			while (true)
			{
				MethodT work = this.worksNormal.GetWork();
				if (work == null)
				{
					break;
				}
				work();
			}

			// Clearing the flag lets the next Add request a fresh callback.
			this.worksNormal.OnCallbackFinished();
		}
		/// <summary>
		/// 暇な時に呼び出されるコールバックの本体。
		/// </summary>
		private void CallbackIdle()
		{
			// Idle handling runs every Normal work first and then only one Idle work per callback.
			this.CallbackNormal();

			MethodT work = this.worksIdle.GetWork();
			if (work != null)
			{
				work();
			}

			// The flag must be cleared before QueryCallback, or that call would return without
			// requesting anything.
			this.worksIdle.OnCallbackFinished();
			if (worksIdle.HasWork)
			{
				worksIdle.QueryCallback();
			}
		}
		/// <summary>
		/// ワークを実行します。
		/// </summary>
		/// <param name="level"></param>
		/// <returns></returns>
		private bool DoWork(WorkLevels level)
		{
			MethodT work = this.worksNormal.GetWork();
			if (work == null)
			{
				// Idle works are taken only when Normal is empty and the caller allowed the Idle
				// level.
				if (level == WorkLevels.Idle)
				{
					work = this.worksIdle.GetWork();
				}
				if (work == null)
				{
					return false;
				}
			}
			work();
			return true;
		}
		
		private Works GetWorks(WorkLevels level)
		{
			switch (level)
			{
				case WorkLevels.Normal: return worksNormal;

				// Every level other than Normal maps to the Idle queue.
				default: return worksIdle;
			}
		}
		#endregion
		
		#region プライベート内部クラス
		/// <summary>
		/// 一定の優先度のワークのキューを管理します。
		/// </summary>
		private class Works
		{
			#region コンストラクタ

			/// <summary>
			/// Holds the queues and the callback-request flag for one level; only AddAsync and the
			/// swap in HasWork take its lock.
			/// </summary>
			public Works(MainThreadBase owner, WorkLevels level)
			{
				this.owner = owner;
				this.level = level;
			}

			#endregion

			#region インスタンスメソッド

			/// <summary>
			/// 新しいワークをキューに追加します。
			/// </summary>
			/// <param name="work"></param>
			/// <exception cref="System.ArgumentNullException">
			/// <paramref name="work"/> が null です。
			/// </exception>
			public void Add(MethodT work)
			{
				if (work == null)
				{
					throw new ArgumentNullException("work");
				}

				works.Enqueue(work);
				this.QueryCallback();
			}

			/// <summary>
			/// 新しいワークを非同期にキューに追加します。
			/// </summary>
			/// <remarks>
			/// 他スレッドから呼び出されます。
			/// <see cref="worksAsync"/> のキューが空だった場合、戻り値は true であり、
			/// メインスレッドにキューの呼び出し要求を通知する必要があることをを意味します。
			/// </remarks>
			public bool AddAsync(MethodT work)
			{
				if (work == null)
				{
					throw new ArgumentNullException("work");
				}

				bool result;

				// For example, three AddAsync calls before a swap return true, false, false.
				lock (this)
				{
					this.worksAsync.Enqueue(work);
					result = this.worksAsync.Count == 1;
				}
				return result;
			}

			/// <summary>
			/// キューの先頭から取得します。
			/// </summary>
			/// <returns>キューが空なら null。</returns>
			public MethodT GetWork()
			{
				if (this.HasWork)
				{
					return this.works.Dequeue();
				}
				return null;
			}

			#endregion

			#region インスタンスプロパティ

			public bool HasWork
			{
				get
				{
					if (this.works.Count != 0)
					{
						return true;
					}
					// When the owner queue is empty the two queue references are swapped under the
					// lock. Items from other threads move over in bulk, and the async queue starts
					// empty again, so the next AddAsync returns true.
					lock (this)
					{
						BasicUtility.Swap(ref works, ref worksAsync);
					}
					return this.works.Count != 0;
				}
			}
			#endregion

			#region インスタンスメソッド

			/// <summary>
			/// コールバック要求を行います。
			/// </summary>
			public void QueryCallback()
			{
				// At most one request per level is outstanding until OnCallbackFinished clears the
				// flag.
				if (this.callbackQueried)
				{
					return;
				}

				this.callbackQueried = true;
				this.owner.OwnerQueryCallback(level);
			}


			/// <summary>
			/// コールバックの実行が完了した時に呼び出して下さい。
			/// </summary>
			public void OnCallbackFinished()
			{
				this.callbackQueried = false;
			}

			#endregion

			#region インスタンスフィールド

			private readonly MainThreadBase owner;
			private readonly WorkLevels level;

			/// <summary>
			/// 次のメインスレッドの Idle のタイミングでコールバックが実行されるかどうかを示す値！
			/// </summary>
			private bool callbackQueried;

			/// <summary>
			/// メインスレッドから追加されたワークのキュー。
			/// </summary>
			private Queue<MethodT> works = new Queue<MethodT>();


			/// <summary>
			/// 他スレッドから追加されたワークのキュー。
			/// </summary>
			private Queue<MethodT> worksAsync = new Queue<MethodT>();
			#endregion
		}
		#endregion

		/// <summary>
		/// Called on the owner thread by Works.QueryCallback when a level gains work and no
		/// callback is pending.
		/// </summary>
		protected abstract void OwnerQueryCallback(WorkLevels level);
	}
}
