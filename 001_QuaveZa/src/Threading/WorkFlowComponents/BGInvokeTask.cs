/*
 * Runs a delegate once as a background task: DoRun calls it and then sets isInvoked, which makes
 * CanRun false and DoCallback true, so BGTaskBase ends its loop and completes the task.
 */
using QuaveZa;
using QuaveZa.Threading;
using QuaveZa.Threading.WorkFlowComponents;

namespace QuaveZa.Threading.WorkFlowComponents
{
	/// <summary>指定したMethodTを、バックグラウンドで一度実行します。</summary>
	public class BGInvokeTask : BGTaskBase
	{
		private readonly MethodT method;
		private bool isInvoked;
		/// <summary>コンストラクタです。</summary>
		public BGInvokeTask(IBGThreads bg, MethodT method, WorkLevels level) : base(bg, level)
		{
			if(method==null) throw new System.ArgumentNullException("method");
			this.method = method;
		}
		protected override void DoRun()
		{
			method();
			isInvoked = true;
		}
		protected override bool DoCallback()
		{
			return isInvoked;
		}
		protected override bool CanRun()
		{
			return !isInvoked;
		}
	}
}
