/*
 * Feeds items from a sequence of arrays into an AsyncQueue for a consumer, producing only as far
 * as the consumer has asked. DoRun takes one array from the enumerator into queueNext under a lock
 * and has bg.Owner run PushNext, which moves the buffered items into the queue. Consumers Pop
 * items and say how many they want through Query. A request from the queue restarts the task
 * through TryRun, and CanRun stops it once enough is buffered or the source is done.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace QuaveZa.Threading.WorkFlowComponents
{
    /// <summary>データを生成するバックグラウンドスレッド専用タスク。</summary>
    public class BGSourceTask<T>
        : BGTaskBase
        , IAsyncQueue<T>
    {
        /// <summary>作成する。</summary>
        public BGSourceTask(IBGThreads bg, IEnumerable<T[]> source, WorkLevels level)
            : base(bg, level)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }

            // One delegate is kept, so each DoRun queues the same object.
            this.pushNext = this.PushNext;
            this.iter = source.GetEnumerator();

            this.queue.PopEnabled += this.queue_PopEnabled;
            this.queue.Queried += this.queue_Queried;
        }



        #region IAsyncQueue<T>



        /// <summary>アイテムを 1 つ取得する。</summary> 
        public bool? Pop(out T value)
        {
            // query tracks the items still wanted, so each item taken lowers it, and a later Query
            // with the old number is then not skipped.
            var result = this.queue.Pop(out value);
            if (result == true) 
            {
                this.query--;
            }
            return result;
        }



        /// <summary><c>Pop</c> が可能になると発生するイベント。</summary>
        public event EventHandler PopEnabled
        {
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                this.popEnabled += value;
            }

            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                this.popEnabled -= value;
            }
        }

        /// <summary><c>Pop</c> で取得するアイテム数を調整する。</summary> 
        public void Query(int count)
        {
            // An unchanged count changes nothing.
            if (this.query == count)
                return;

            this.query = count;
            this.UpdateQuery();
        }

        /// <summary><c>Query(0)</c> とは違う。</summary> 
        public void QueryEnd()
        {
            // Aborts the task, while Query(0) only withdraws the request and leaves the task able
            // to resume.
            this.Abort();
        }



        #endregion



        protected override void OnIsActiveChanged()
        {
            // An inactive task requests nothing, and its count is requested again once it is
            // active.
            this.UpdateQuery();
        }

        protected override void OnCompleted()
        {
            // Consumers are told that no more items will come. If the source had not reached its
            // end, the enumerator is disposed and isEnd set, which also stops CanRun.
            this.queue.PushEnd();

            if(!this.isEnd)
            {
                this.iter.Dispose();
                this.isEnd = true;
            }
        }

        protected override bool CanRun()
        {
            lock (this.queueNext)
            {
                // Production pauses while queueNext holds at least QueryCount items, and ends with
                // the source.
                return !(this.queueNext.Count >= this.queue.QueryCount || this.isEnd);
            }
        }

        protected override void DoRun()
        {
            if (this.iter.MoveNext())
            {
                var arr = this.iter.Current;
                // Empty arrays add nothing and queue no push.
                if (arr.Length != 0)
                {
                    lock (this.queueNext)
                    {
                        this.queueNext.AddRange(this.iter.Current);
                    }
                    this.bg.Owner.QueueWorkAsync(this.pushNext);
                }
            }
            else
            {
                // isEnd stops further runs through CanRun and is what DoCallback returns.
                this.isEnd = true;
            }
        }

        protected override bool DoCallback()
        {
            this.PushNext();
            // Moves anything still buffered into the queue before reporting whether the source has
            // ended.
            return this.isEnd;
        }



        // SourceField

        readonly AsyncQueue<T> queue = new AsyncQueue<T>();
        readonly List<T> queueNext = new List<T>();
        readonly IEnumerator<T[]> iter;
        readonly MethodT pushNext;
        bool isEnd;

        int query;
        EventHandler popEnabled;



        // EventHandler

        void queue_Queried(object sender, EventArgs e)
        {
            this.TryRun();
        }

        void queue_PopEnabled(object sender, EventArgs e)
        {
            if (this.popEnabled != null)
            {
                this.popEnabled(this, EventArgs.Empty);
            }
        }



        void UpdateQuery()
        {
            if (this.IsActive)
            {
                this.queue.Query(this.query);
            }
            else
            {
                this.queue.Query(0);
            }
        }

        void PushNext()
        {
            // The lock is shared with DoRun and CanRun, which fill and measure the same buffer.
            lock (this.queueNext)
            {
                foreach (var next in this.queueNext)
                {
                    this.queue.Push(next);
                }
                this.queueNext.Clear();
            }
        }
    }
}
