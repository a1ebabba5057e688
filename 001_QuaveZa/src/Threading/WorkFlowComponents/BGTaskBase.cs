/*
 * Drives a subclass's work through IBGThreads. TryRun queues Run together with Callback when the
 * task is active and CanRun allows, and Run repeats DoRun while the task is active, not aborted
 * and CanRun holds. Callback raises any captured exception, then completes the task if DoCallback
 * returns true, or else tries to run again. isRunning keeps a second run from being queued while
 * one is pending.
 */
using System;
using QuaveZa.Threading;
using QuaveZa.Threading.WorkFlowComponents;

namespace QuaveZa.Threading.WorkFlowComponents
{
	/// <summary>1つのアクションを処理します。ループして処理を行い、終わったと判断するか、Abortで強制終了されるまで点け前を実行し続けます。</summary>
	public abstract class BGTaskBase : WorkFlowTaskBase
	{
		/// <summary>使用しているバックグラウンドスレッド群です。</summary>
		protected readonly IBGThreads bg;
		/// <summary>処理の優先順位です。</summary>
		protected readonly WorkLevels level;
		private readonly MethodT run;
		private readonly MethodT callback;
		private bool isRunning;
		private Exception error;

		// アクションの処理です。
		protected abstract void DoRun();
		/// <summary>処理が終わって、コールバックで実行できる処理がある場合に実行されます。<br />返り値は処理終了かを示します。</summary>
		protected abstract bool DoCallback();
		/// <summary>処理を実行できるかどうかを示します。</summary>
		protected abstract bool CanRun();

		/// <summary>コンストラクタです。</summary>
		public BGTaskBase(IBGThreads bg, WorkLevels level)
		{
			if(bg==null) throw new ArgumentNullException("bg");
			this.bg = bg;
			this.level = level;
			// The delegates are created once, so every QueueWork call reuses the same instances.
			run      = Run;
			callback = Callback;
		}

		protected sealed override void OnAborted()
		{
			// An abort that arrives during a run is finished later by Callback, which either
			// completes directly or calls TryRun, and TryRun sees IsAborted.
			if(isRunning==false)
			{
				Complete();
			}
		}
		protected override void OnIsActiveChanged()
		{
			TryRun();
		}
		protected void TryRun()
		{
			if(isRunning) return;
			if(IsCompleted) return;
			if(IsAborted) { Complete(); return; }

			if(IsActive && CanRun())
			{
				isRunning = true;
				bg.QueueWork(run, callback, level);
			}
		}
		private void Run()
		{
			try
			{
				while(IsActive && IsAborted==false && CanRun())
				{
					DoRun();
				}
			}
			catch(Exception e)
			{
				error = e;
			}
		}
		private void Callback()
		{
			isRunning = false;
			if(error!=null)
			{
				Exception e = error;
				error = null;
				RaiseErrorEvent(e);
			}
			if(DoCallback())
			{
				Complete();
			}
			else
			{
				TryRun();
			}
		}
	}
}
