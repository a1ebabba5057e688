/*
 * Acts as a main thread that hands all its real work to another IMainThread given at construction.
 * Access checks, the async timer and work begin and end all go straight to that owner, and
 * scheduled callbacks are queued on the owner's queue rather than run here.
 */
using System;


namespace QuaveZa.Threading
    {
    public class MainThreadChild : MainThreadBase
        {
        readonly IMainThread owner;


        public MainThreadChild (IMainThread owner)
            {
            if (owner == null)
                throw new ArgumentNullException ("owner");
            this.owner = owner;
            }


        public override bool CanAccess
            { get { return owner.CanAccess; } }

        public override IAsyncTimer AsyncTimer
            { get { return owner.AsyncTimer; } }

        protected override void OwnerQueryCallback (WorkLevels level)
            {
            // Only Normal gets the normal callback; any other level queues the idle callback, with
            // the level passed through unchanged.
            if (level == WorkLevels.Normal)
                owner.QueueWork (callbackNormal, level);
            else
                owner.QueueWork (callbackIdle, level);
            }

        protected override void OwnerQueryCallbackAsync (WorkLevels level)
            {
            // The owner must also implement IAsyncThread for this path, or the cast throws
            // InvalidCastException.
            if (level == WorkLevels.Normal)
                ((IAsyncThread) owner).QueueWorkAsync (callbackAsyncNormal, level);
            else
                ((IAsyncThread) owner).QueueWorkAsync (callbackAsyncIdle, level);
            }

        protected override void OwnerWorkBegin()
            {
            owner.WorkBegin();
            }

        protected override void OwnerWorkEnd()
            {
            owner.WorkEnd();
            }
        }
    }
