/*
 * Threading contracts. IAsyncThread queues or runs work, IAsyncTimer schedules keyed callbacks,
 * and IBGThreads queues background work with a callback and exposes its owning main thread.
 * IMainThread adds timed queueing, work brackets and wait methods. IWorkFlowTask is an
 * activatable, abortable task with Completed and Error events.
 */
using System;
using System.Threading;

namespace QuaveZa.Threading
{
	public interface IAsyncThread
	{
		void QueueWorkAsync(MethodT work, WorkLevels level);
		void QueueWorkAsync(MethodT work);
		void Invoke(MethodT work);
		T InvokeAndReturn<T>(FunctionT<T> func);
	}

	public interface IAsyncTimer
	{
		void Query(object key, DateTime time, MethodT callback);
		void Cancel(object key);
	}

	public interface IBGThreads
	{
		/// <summary>
		/// BGSourceForeachTask uses Owner to queue its completion back onto the main thread.
		/// </summary>
		IMainThread Owner { get; }

		void QueueWork(MethodT work, MethodT callback, WorkLevels level);
		void QueueWork(MethodT work, MethodT callback);
	}

	public interface IMainThread : IAsyncThread, IDisposable
	{
		bool CanAccess { get; }
		IAsyncTimer AsyncTimer { get; }

		void QueueWork(MethodT method, WorkLevels level);
		void QueueWork(MethodT method);
		ICancelable QueueWorkAt(MethodT method, DateTime time, bool surely);
		ICancelable QueueWorkAt(MethodT method, TimeSpan time, bool surely);
		void WorkBegin();
		void WorkEnd();
		bool WaitForNext(TimeLimit timeout);
		bool WaitForNext(TimeSpan timeout);
		bool WaitForNext();
		bool WaitForWork(TimeLimit timeout);
		bool WaitForWork();
		void WaitForEmpty(WorkLevels level);
		void WaitForEmpty();
		bool WaitForIdle(TimeLimit timeout);
		bool WaitForIdle();
		void WaitOne(WaitHandle handle);
	}

	public interface IWorkFlowTask
	{
		bool IsCompleted { get; }

		void SetActive(bool value);
		void Abort();

		event EventHandler Completed;
		event MessageEventHandler Error;
	}
}
