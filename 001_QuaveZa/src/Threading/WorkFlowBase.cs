/*
 * Drives an enumerator of tasks step by step on the main thread. Each step is queued through
 * main.QueueWork, waits for the current task to finish, advances the enumerator and subscribes to
 * the next task's Completed and Error events; a null item just queues another step. When the
 * enumerator ends or throws, or a task reports an error, the flow aborts. It then waits for the
 * current task, disposes the enumerator, raises the collected errors and completes. The static
 * helpers return tasks for a Run body to yield.
 */
#region Using

using QuaveZa.Collections;
using QuaveZa.Threading.WorkFlowComponents;
using System;
using System.Collections.Generic;

#endregion

namespace QuaveZa.Threading
{
    public abstract class WorkFlowBase : WorkFlowTaskBase
    {
        private readonly IMainThread main;
        private readonly MethodT moveNext;

        protected WorkFlowBase(IMainThread main)
        {
            if (main == null)
                throw new ArgumentNullException("main");

            this.main = main;
            // Caching the delegate lets every QueueWork call pass the same MethodT instance.
            moveNext = MoveNext;
        }

        protected abstract IEnumerator<IWorkFlowTask> Run();

        protected override void OnIsActiveChanged()
        {
            if (task != null)
            {
                task.SetActive(IsActive);
            }
            // Only activation queues a step; deactivation reaches the current task, and later
            // steps stop at the IsActive check.
            if (IsActive)
            {
                QueryMoveNext();
            }
        }

        protected override void OnAborted()
        {
            if (task != null)
            {
                task.Abort();
            }
            QueryMoveNext();
        }

        private void MoveNext()
        {
            // Cleared first, so calls made during this step, such as Abort queuing cleanup, can
            // queue the next step.
            moveNextIsQueried = false;

            if (IsAborted)
            {
                if (flow == null)
                {
                    return;
                }
                // An aborted task may still be running; cleanup waits until its Completed event
                // queues another step.
                if (!DoTask())
                {
                    return;
                }
                flow.Dispose();
                flow = null;
                if (errors != null)
                {
                    foreach (MessageEventArgs e in errors)
                    {
                        RaiseErrorEvent(e);
                    }
                }
                Complete();
                return;
            }

            if (flow == null)
            {
                flow = Run();
            }

            if (!IsActive)
            {
                return;
            }

            if (!DoTask())
            {
                return;
            }

            // If flow.MoveNext throws, the error is queued and result stays false, so Abort runs;
            // OnAborted finds no task and queues a step that disposes the flow, raises the error
            // and completes.
            bool result = false;
            try
            {
                result = flow.MoveNext();
            }
            catch (Exception e)
            {
                QueueError(new MessageEventArgs(e.Message));
            }
            if (!result)
            {
                Abort();
                return;
            }

            task = flow.Current;
            // Continue yields null, which asks for the next step without waiting on anything.
            if (task == null)
            {
                QueryMoveNext();
                return;
            }
            task.Completed += task_Completed;
            task.Error += task_Error;
            task.SetActive(IsActive);
            // A task that completed before the handlers were attached gives no event to wait for,
            // so the next step is queued here.
            if (task.IsCompleted)
            {
                QueryMoveNext();
            }
        }

        IEnumerator<IWorkFlowTask> flow;
        IWorkFlowTask task;
        private List<MessageEventArgs> errors;

        #region task event

        private void task_Completed(object sender, EventArgs e)
        {
            QueryMoveNext();
        }

        private void task_Error(object sender, MessageEventArgs e)
        {
            QueueError(e);
            Abort();
        }

        #endregion

        #region Run

        private bool moveNextIsQueried;

        private void QueryMoveNext()
        {
            // At most one MoveNext is pending at a time, however many events ask for one.
            if (moveNextIsQueried)
            {
                return;
            }
            moveNextIsQueried = true;
            main.QueueWork(moveNext, WorkLevels.Normal);
        }

        /// <summary>
        /// Returns false while the current task runs; once it has completed, this detaches the
        /// handlers, clears task and returns true, and no task counts as done.
        /// </summary>
        private bool DoTask()
        {
            if (task == null)
            {
                return true;
            }
            if (!task.IsCompleted)
            {
                return false;
            }
            task.Completed -= task_Completed;
            task.Error -= task_Error;
            task = null;
            return true;
        }

        #endregion

        #region Queue

        private void QueueError(MessageEventArgs e)
        {
            if (errors == null)
            {
                errors = new List<MessageEventArgs>();
            }
            // Errors are held until the aborted flow finishes and are then raised in the order
            // queued.
            errors.Add(e);
        }

        #endregion

        #region 派生クラスに使ってもらうメソッド

        public static IWorkFlowTask Continue
        {
            get
            {
                return null;
            }
        }

        public static IWorkFlowTask WaitOne(IWorkFlowTask task)
        {
            return task;
        }

        public static IWorkFlowTask BGInvoke(IBGThreads bg, MethodT method, WorkLevels level)
        {
            return new BGInvokeTask(bg, method, level);
        }

        public static IWorkFlowTask BGInvoke(IBGThreads bg, MethodT method)
        {
            return BGInvoke(bg, method, WorkLevels.Normal);
        }

        public static IWorkFlowTask BGInvoke<T>(IBGThreads bg, IEnumerable<T> works, WorkLevels level)
        {
            return new BGInvokeTasks<T>(bg, works, level);
        }

        public static IWorkFlowTask BGInvoke<T>(IBGThreads bg, IEnumerable<T> works)
        {
            return BGInvoke<T>(bg, works, WorkLevels.Normal);
        }

        public static BGSourceForeachTask<T> BGArraySource<T>(IBGThreads bg, IEnumerable<T[]> source, WorkLevels level)
        {
            return new BGSourceForeachTask<T>(bg, source, level);
        }

        public static BGSourceForeachTask<T> BGArraySource<T>(IBGThreads bg, IEnumerable<T[]> source)
        {
            return BGArraySource<T>(bg, source, WorkLevels.Normal);
        }

        public static BGSourceForeachTask<T> BGSource<T>(IBGThreads bg, IEnumerable<T> source, WorkLevels level)
        {
            // One array is reused for every item, so each value overwrites the last; a consumer
            // must finish with each array before the next item is produced.
            T[] items = new T[1];
            return BGArraySource<T>(bg, (IEnumerable<T[]>)ListOp.Of(source).Select(value =>
            {
                items[0] = value;
                return items;
            }), level);
        }

        public static BGSourceForeachTask<T> BGSource<T>(IBGThreads bg, IEnumerable<T> source)
        {
            return BGSource<T>(bg, source, WorkLevels.Normal);
        }

        #endregion
    }
}
