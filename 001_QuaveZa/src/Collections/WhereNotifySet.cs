/*
 * Presents a filtered view of another notify set. Only values that match the predicate are
 * enumerated, and only their Added and Removed events are passed on. The view hooks each source
 * event only while it has subscribers of its own. It keeps no copy of the elements, since every
 * enumeration filters the source again.
 */
namespace QuaveZa.Collections
{
    using System;
    using System.Collections.Generic;

    public class WhereNotifySet<T> : INotifySet<T>
    {
        private readonly INotifySet<T> source;
        private readonly Predicate<T> pred;

        private ValueEventHandler<T> added;
        private ValueEventHandler<T> removed;

        public WhereNotifySet(INotifySet<T> source, Predicate<T> pred)
        {
            if (source == null)
            {
                throw new ArgumentNullException("source");
            }
            if (pred == null)
            {
                throw new ArgumentNullException("pred");
            }

            this.source = source;
            this.pred = pred;
        }

        public event ValueEventHandler<T> Added
        {
            add
            {
                if (value == null)
                {
                    return;
                }

                if (added == null)
                {
                    // Subscribing to the source only with the first handler means a view with no
                    // handlers adds nothing to the source.
                    source.Added += source_Added;
                }
                added += value;
            }
            remove
            {
                if (value == null)
                {
                    return;
                }

                added -= value;
                if (added == null)
                {
                    source.Added -= source_Added;
                }
            }
        }

        public event ValueEventHandler<T> Removed
        {
            add
            {
                if (value == null)
                {
                    return;
                }

                if (removed == null)
                {
                    source.Removed += source_Removed;
                }
                removed += value;
            }
            remove
            {
                if (value == null)
                {
                    return;
                }

                removed -= value;
                if (removed == null)
                {
                    source.Removed -= source_Removed;
                }
            }
        }

        private void source_Added(object sender, ValueEventArgs<T> e)
        {
            // The predicate is tested on the value when the event fires; the event is raised again
            // with this view as sender and a new args object.
            if (pred(e.Value))
            {
                added(this, new ValueEventArgs<T>(e.Value));
            }
        }

        private void source_Removed(object sender, ValueEventArgs<T> e)
        {
            // Removals use the same test as additions, so subscribers get matching Added and
            // Removed pairs as long as pred gives the same answer for a value each time.
            if (pred(e.Value))
            {
                removed(this, new ValueEventArgs<T>(e.Value));
            }
        }

        public IEnumerator<T> GetEnumerator()
        {
            // Each enumeration runs the filter over the source again, so values added after an
            // earlier enumeration appear in the next one.
            ListOp<T> list = ListOp.Of(source);
            return list.Where(pred).Values.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
