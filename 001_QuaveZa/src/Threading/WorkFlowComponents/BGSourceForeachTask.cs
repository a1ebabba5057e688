/*
 * Consumes batches produced on background threads by a BGSourceTask and passes each value, then
 * each drained batch, to caller actions. Each setup method accepts one action and must be called
 * before the task is first activated. Activation runs the init action once, drains whatever values
 * are ready, and then activates the source; each PopEnabled event drains again. End of data runs
 * the end action, source completion queues Complete on the owner main thread, and OnCompleted then
 * runs the finally action.
 */
using System;
using System.Collections.Generic;

namespace QuaveZa.Threading.WorkFlowComponents
{
	public class BGSourceForeachTask<T> : WorkFlowTaskBase
	{
		private readonly IMainThread main;
		private readonly BGSourceTask<T> source;
		private MethodT<IAsyncQueue> initAction;
		private MethodT endAction;
		private MethodT finallyAction;

		private FunctionT<T, bool> valueAction;
		private FunctionT<T[], bool> valuesAction;
		private bool initInvoked;
		private bool endInvoked;

		/// <summary>
		/// The events are wired here, so source errors, readiness and completion reach this task
		/// from the start; bg.Owner becomes the thread that completes the task.
		/// </summary>
		public BGSourceForeachTask(IBGThreads bg, IEnumerable<T[]> source, WorkLevels level)
		{
			if(bg == null) throw new ArgumentNullException("bg");
			
			this.main = bg.Owner;
			this.source = new BGSourceTask<T>(bg, source, level);
			this.source.Error += this.source_Error;
			this.source.PopEnabled += this.source_PopEnabled;
			this.source.Completed += this.source_Completed;
		}
		public BGSourceForeachTask<T> OnInit(MethodT<IAsyncQueue> action)
		{
			if(action == null) throw new ArgumentNullException("action");
			if(this.initAction != null) throw new InvalidOperationException("既に初期化アクションが設定されています。");
			this.CheckUnInit();

			this.initAction = action;
			return this;
		}
		public BGSourceForeachTask<T> OnInit(MethodT action)
		{
			if(action == null) throw new ArgumentNullException("action");
			// Adapts a parameterless action by ignoring the IAsyncQueue argument.
			return this.OnInit(i => action());
		}
		public BGSourceForeachTask<T> OnEnd(MethodT action)
		{
			if(action == null) throw new ArgumentNullException("action");
			if(this.endAction != null) throw new InvalidOperationException("既に値終了アクションが設定されています。");
			this.CheckUnInit();

			this.endAction = action;
			return this;
		}
		public BGSourceForeachTask<T> OnFinally(MethodT action)
		{
			if(action == null) throw new ArgumentNullException("action");
			if(this.finallyAction != null) throw new InvalidOperationException("既にFinallyアクションが設定されています。");
			this.CheckUnInit();

			this.finallyAction = action;
			return this;
		}
		public BGSourceForeachTask<T> ForEachArray(FunctionT<T[], bool> action)
		{
			if(action == null) throw new ArgumentNullException("action");
			if(this.valuesAction != null) throw new InvalidOperationException("既に値リスト処理アクションが呼び出されています。");
			this.CheckUnInit();

			this.valuesAction = action;
			return this;
		}
		public BGSourceForeachTask<T> ForEachArray(MethodT<T[]> action)
		{
			if(action == null) throw new ArgumentNullException("action");
			// Wraps the action so it always returns true and never aborts the task.
			return this.ForEachArray(values => { action(values); return true; });
		}
		public BGSourceForeachTask<T> ForEach(FunctionT<T, bool> action)
		{
			if(action == null) throw new ArgumentNullException("action");
			if(this.valueAction != null) throw new InvalidOperationException("既に値処理アクションが呼び出されています。");
			this.CheckUnInit();

			this.valueAction = action;
			return this;
		}
		public BGSourceForeachTask<T> ForEach(MethodT<T> action)
		{
			if(action == null) throw new ArgumentNullException("action");
			return this.ForEach(value => { action(value); return true; });
		}
		/// <summary>
		/// initInvoked is set on first activation, before the init action runs, so setup stays
		/// closed even if init fails.
		/// </summary>
		private void CheckUnInit()
		{
			if(this.initInvoked) throw new InvalidOperationException("既に初期化アクションが呼び出されています。");
		}
		/// <summary>
		/// Forwards to the source and returns this for chaining.
		/// </summary>
		public BGSourceForeachTask<T> Query(int count)
		{
			this.source.Query(count);
			return this;
		}

		private void source_Error(object sender, MessageEventArgs e)
		{
			this.RaiseErrorEvent(e);
		}
		private void source_PopEnabled(object sender, EventArgs e)
		{
			this.DoForEach();
		}
		private void source_Completed(object sender, EventArgs e)
		{
			// Completion is queued on the owner main thread rather than run on the thread that
			// raised the event.
			this.main.QueueWork(() => this.Complete());
		}
		private void DoForEach()
		{
			// Does nothing while inactive or after an abort, so PopEnabled events at those times
			// are ignored.
			if(!this.IsActive || this.IsAborted) return;

			var endFlag = false;
			var items = new List<T>();
			for(;;)
			{
				T value;
				// Pop returns true with a value, false at end of data, or null when nothing is
				// ready yet; only false sets endFlag. Example: with two ready values followed by
				// null, both values go to the value action, the array action gets both, and DoEnd
				// waits for a later drain.
				var popFlag = this.source.Pop(out value);
				if(popFlag != true)
				{
					endFlag = popFlag == false;
					break;
				}
				items.Add(value);

				// A false return or an exception aborts the task and stops draining; endFlag stays
				// false, so the end action is skipped. Values popped so far, including the failing
				// one, still go to the array action.
				if(!this.DoValueAction(value))
				{
					this.Abort();
					break;
				}
			}

			// リストアクション
			if(!this.DoValuesAction(items))
			{
				this.Abort();
			}

			// DoEnd runs once, guarded by endInvoked, even if the array action has just aborted
			// the task.
			if(endFlag) this.DoEnd();
		}
		private bool DoValueAction(T value)
		{
			if(this.valueAction == null) return true;
			try
			{
				return this.valueAction(value);
			}
			catch(Exception except)
			{
				this.RaiseErrorEvent(except);
				return false;
			}
		}
		private bool DoValuesAction(List<T> values)
		{
			// Empty batches are skipped, so a drain that finds nothing ready calls no array
			// action.
			if(this.valuesAction == null || values.Count == 0) return true;
			try
			{
				return this.valuesAction(values.ToArray());
			}
			catch(Exception except)
			{
				this.RaiseErrorEvent(except);
				return false;
			}
		}
		private bool DoInit()
		{
			// Runs at most once; a failed init reports the error, aborts, and returns false so the
			// source is never activated.
			if(this.initInvoked) return true;
			this.initInvoked = true;
			
			if(this.initAction == null) return true;
			try
			{
				this.initAction(this.source);
				return true;
			}
			catch(Exception except)
			{
				this.RaiseErrorEvent(except);
				this.Abort();
				return false;
			}
		}
		private bool DoEnd()
		{
			if(this.endInvoked) return true;
			this.endInvoked = true;
			
			if(this.endAction == null) return true;
			try
			{
				this.endAction();
				return true;
			}
			catch(Exception except)
			{
				this.RaiseErrorEvent(except);
				this.Abort();
				return false;
			}
		}

		protected override void OnCompleted()
		{
			// Errors from the finally action are only reported; no abort follows.
			if(this.finallyAction == null) return;
			try
			{
				this.finallyAction();
			}
			catch(Exception except)
			{
				this.RaiseErrorEvent(except);
			}
		}
		protected override void OnIsActiveChanged()
		{
			if(this.IsActive)
			{
				// Init must succeed before any draining, and the first drain happens before the
				// source is activated; deactivation only passes false on to the source.
				if(!this.DoInit()) return;
				this.DoForEach();
			}

			this.source.SetActive(this.IsActive);
		}
		protected override void OnAborted()
		{
			// Aborting this task also aborts its source task.
			this.source.Abort();
		}

	}
}
