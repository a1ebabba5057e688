using System;
using System.Collections.Generic;
using System.Threading;
using System.Diagnostics;

namespace QuaveZa.Threading {
	/// <summary>
	/// スレッド プールを用いて非同期実行を実装します。
	/// </summary>
	public class ThreadPoolInvoker : IAsyncThread {
		#region variable

		private static readonly ThreadPoolInvoker instance = new ThreadPoolInvoker();
		private readonly Queue<MethodT> works = new Queue<MethodT>();

		#endregion

		#region function

		/// <summary>
		/// <see cref = "ThreadPoolInvoker" /> クラスの新しいインスタンスを初期化します。
		/// </summary>
		public ThreadPoolInvoker() {
			this.run = new WaitCallback(this.Run);
		}
		/// <summary>
		/// 共有のインスタンスを取得します。
		/// </summary>
		public static ThreadPoolInvoker GetInstance() {
			return instance;
		}

		/// <summary>
		/// スレッド プールのスレッドで作業を実行します。
		/// </summary>
		private void Run(object work) {
			// A Normal call carries its own work item but first drains queued Idle items, so Idle
			// work runs on whichever pool thread gets free first.
			do {
				MethodT temp;
				lock (works) {
					if (works.Count == 0) {
						if (work == null) {
							break;
						}
						temp = (MethodT)work;
						work = null;
					} else {
						temp = works.Dequeue();
					}
				}
				try {
					temp();
				} catch (Exception ex) {
					// Exceptions from a work item are reported only in debug builds and do not
					// stop the loop.
					Debug.Fail(ex.ToString());
				}
			} while (work != null);
		}

		/// <override></override>
		public void QueueWorkAsync(MethodT work, WorkLevels level) {
			if (work == null) {
				throw new ArgumentNullException("work");
			}

			// Idle items wait in the shared queue; the pool callback gets no argument and takes
			// them in queue order.
			if (level == WorkLevels.Idle) {
				lock (works) {
					works.Enqueue(work);
				}
				ThreadPool.QueueUserWorkItem(run);
			} else {
				ThreadPool.QueueUserWorkItem(run, work);
			}
		}
		/// <summary>
		/// <see cref="QueueWorkAsync(MethodT,WorkLevels)"/> メソッドのオーバーロードです。
		/// </summary>
		/// <remarks>
		/// 呼び出し順に実行されます。
		/// </remarks>
		public void QueueWorkAsync(MethodT work) {
			this.QueueWorkAsync(work, WorkLevels.Normal);
		}

		/// <override></override>
		public void Invoke(MethodT work) {
			if (work == null) {
				throw new ArgumentNullException("work");
			}
			// Runs the delegate asynchronously but blocks until it ends, and rethrows its
			// exception on the caller's thread.
			work.EndInvoke(work.BeginInvoke(null, null));
		}
		/// <summary>
		/// 指定したメソッドを実行し、その終了を待って返り値を返します。
		/// </summary>
		/// <param name="func">値。</param>
		/// <typeparam name ="T">戻り値の型を指定します。</typeparam>
		/// <returns>呼び出しが終了した時の戻り値。</returns>
		public T InvokeAndReturn<T>(FunctionT<T> func) {
			if (func == null) {
				throw new ArgumentNullException("func");
			}
			return func.EndInvoke(func.BeginInvoke(null, null));
		}

		#endregion

		private readonly WaitCallback run;
	}
}
