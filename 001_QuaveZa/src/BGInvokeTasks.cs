using System;
using System.Collections.Generic;

namespace QuaveZa
{
	namespace Threading.WorkFlowComponents
	{
		/// <summary>
		/// バックグラウンドタスクにより、列挙型のイベントを処理する事を開始する。
		/// </summary>
		public class BGInvokeTasks<T> : BGTaskBase
		{
			readonly IEnumerator<T> flow;
			bool isEnd;

			public BGInvokeTasks(IBGThreads bg, IEnumerable<T> works, WorkLevels level) : base(bg, level)
			{
				if(works == null) throw new ArgumentNullException("works");
				flow = works.GetEnumerator();
			}

			protected override void OnCompleted()
			{
				// Dispose()されているならそのままにしておく。
				if(!isEnd)
				{
					flow.Dispose();
					isEnd=true;
				}
			}

			protected override void DoRun()
			{
				// At the end of the sequence the enumerator is disposed here and isEnd is set, so
				// the task completes and OnCompleted leaves it alone.
				isEnd = !flow.MoveNext();
				if(isEnd) flow.Dispose();
			}

			protected override bool DoCallback()
			{
				return isEnd;
			}

			protected override bool CanRun()
			{
				return !isEnd;
			}
		}
	}
}
