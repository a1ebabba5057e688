/*
 * Wraps an INotifySet so filtering, projection and type narrowing can be chained, each call
 * wrapping the previous set in a new derived set. ToSyncSet ends the chain by mapping each source
 * item to a created value and exposing those values as a set.
 */
using System;
using System.Collections.Generic;

namespace QuaveZa.Collections
{
    public struct NotifySetOp<T>
    {
        private readonly INotifySet<T> source;

        public NotifySetOp(INotifySet<T> source)
        {
            if (source == null) throw new ArgumentNullException("source");

            this.source = source;
        }

        public INotifySet<T> Source
        {
            get { return source; }
        }

        public NotifySetOp<R> Select<R>(FunctionT<T, R> selector)
        {
            return NotifySetOp.Of(new ConvertNotifySet<T, R>(source, selector));
        }

        public NotifySetOp<T> Where(Predicate<T> pred)
        {
            return NotifySetOp.Of(new WhereNotifySet<T>(source, pred));
        }

        /// <summary>
        /// The is-test filter runs first, so the cast in the following Select only ever sees items
        /// that are R.
        /// </summary>
        public NotifySetOp<R> OfType<R>() where R : T
        {
            return Where((i) => i is R).Select((i) => (R)i);
        }

        /// <summary>
        /// Items already present are copied first, then Added and Removed events are mirrored;
        /// the handlers stay attached to source.
        /// </summary>
        public INotifySet<R> ToSyncSet<R>(FunctionT<T, R> create)
        {
            if (create == null) throw new ArgumentNullException("create");

            // Keys are the source items, so the Removed handler can find the created value from
            // the item alone.
            NotifyDictionary<T, R> table = new NotifyDictionary<T, R>();
            foreach (T item in source) table.Add(item, create(item));
            source.Added += (sender, e) =>
            {
                table.Add(e.Value, create(e.Value));
            };
            source.Removed += (sender, e) =>
            {
                table.Remove(e.Value);
            };
            return table.Values;
        }
    }
}
