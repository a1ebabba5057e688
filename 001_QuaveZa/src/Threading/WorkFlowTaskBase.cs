/*
 * Holds a workflow task's active, aborted and completed flags, and runs a flag's hook only when
 * that flag actually changes. Once the task is completed, SetActive and Abort are ignored.
 * Complete calls OnCompleted and raises Completed just once.
 */
using System;

namespace QuaveZa.Threading
{
    public class WorkFlowTaskBase : IWorkFlowTask
    {
        public void SetActive(bool value)
        {
            if (isActive == value || isCompleted)
            {
                return;
            }
            isActive = value;
            OnIsActiveChanged();
        }
        private bool isActive;

        protected bool IsActive
        {
            get { return isActive; }
        }

        protected virtual void OnIsActiveChanged()
        {
        }

        public void Abort()
        {
            if (isAborted || isCompleted)
            {
                return;
            }
            // The flag is set before OnAborted, so an Abort called again from inside the hook
            // returns at once.
            isAborted = true;
            OnAborted();
        }
        private bool isAborted;

        protected bool IsAborted
        {
            get { return isAborted; }
        }

        protected virtual void OnAborted()
        {
        }

        public bool IsCompleted
        {
            get { return isCompleted; }
        }
        private bool isCompleted;

        public event EventHandler Completed;

        protected void Complete()
        {
            if (isCompleted)
            {
                return;
            }
            isCompleted = true;
            OnCompleted();
            if (Completed != null)
            {
                Completed(this, EventArgs.Empty);
            }
        }

        protected virtual void OnCompleted()
        {
        }

        public event MessageEventHandler Error;

        protected void RaiseErrorEvent(string message)
        {
            RaiseErrorEvent(new MessageEventArgs(message));
        }

        protected void RaiseErrorEvent(Exception e)
        {
            RaiseErrorEvent(e.Message);
        }

        /// <summary>
        /// With no Error subscriber, the message goes to Trace.Fail, so an unobserved error still
        /// reaches the trace listeners.
        /// </summary>
        protected void RaiseErrorEvent(MessageEventArgs e)
        {
            if (Error != null)
            {
                Error(this, e);
                return;
            }
            System.Diagnostics.Trace.Fail(e.Message);
        }
    }
}
