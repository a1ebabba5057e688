/*
 * Singleton IAsyncThread that runs every call synchronously on the calling thread, so exceptions
 * thrown by the work reach the caller.
 */
using System;

namespace QuaveZa.Threading
{
	/// <summary>
	/// 呼出しを、すぐに派遣元スレッドで実行します。
	/// </summary>
	public class CurrentThreadInvoker : IAsyncThread
	{
		private static readonly CurrentThreadInvoker instance = new CurrentThreadInvoker();
		public static CurrentThreadInvoker GetInstance() { return CurrentThreadInvoker.instance; }
		private CurrentThreadInvoker()
		{
		}

		public void Invoke(MethodT work)
		{
			if(work == null) throw new ArgumentNullException("work");
			work();
		}

		public T InvokeAndReturn<T>(FunctionT<T> func)
		{
			if(func == null) throw new ArgumentNullException("func");
			return func();
		}

		public void QueueWorkAsync(MethodT work)
		{
			this.Invoke(work);
		}

		/// <summary>
		/// The level is ignored and the work finishes before this method returns, so nothing is
		/// actually deferred.
		/// </summary>
		public void QueueWorkAsync(MethodT work, WorkLevels level)
		{
			this.Invoke(work);
		}

	}
}
