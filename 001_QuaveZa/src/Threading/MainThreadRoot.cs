/*
 * Binds the main thread to whichever thread constructs it and owns an AsyncTimer for it. Every
 * owner hook is empty, so queued works run when the owner thread calls the base class Wait*
 * methods.
 */
using System.Threading;

namespace QuaveZa.Threading
{
	public class MainThreadRoot : MainThreadBase
	{
		public MainThreadRoot()
		{
			// The captured id makes CanAccess true only on the constructing thread.
			this.id = Thread.CurrentThread.ManagedThreadId;
			this.asyncTiemr = new AsyncTimer();
		}

		protected override void OnDisposed()
		{
			base.OnDisposed();
			// The timer is disposed after the base Dispose has drained the works.
			this.asyncTiemr.Dispose();
		}
		#region インスタンスプロパティ
		
		public sealed override bool CanAccess
		{
			get { return Thread.CurrentThread.ManagedThreadId == this.id; }
		}

		public sealed override IAsyncTimer AsyncTimer
		{
			get { return asyncTiemr; }
		}
		#endregion
		protected override void OwnerQueryCallback(WorkLevels level)
		{
		}

		protected override void OwnerQueryCallbackAsync(WorkLevels level)
		{
		}

		protected override void OwnerWorkBegin()
		{
		}

		protected override void OwnerWorkEnd()
		{
		}

		#region プライベートフィールド
		
		readonly int id;
		readonly AsyncTimer asyncTiemr;
		
		#endregion
	}
}
