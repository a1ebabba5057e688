/*
 * An enumerator over a remoted IEnumerator<T> that registers a sponsor on the original's lease and
 * passes MoveNext, Reset and Current straight through. The inherited Dispose releases the sponsor.
 * Create returns the original itself when it has no lease, so callers should rely only on the
 * IEnumerator<T> it returns.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Runtime.Remoting.Lifetime;

namespace QuaveZa.Remoting
{
    public class RemoteEnumerator<T> : RemoteDisposeable<IEnumerator<T>>, IEnumerator<T>
    {
        private RemoteEnumerator(IEnumerator<T> original, ILease lease, ISponsor sponsor)
            : base(original, lease, sponsor)
        {
        }

        public static IEnumerator<T> Create(IEnumerator<T> original, ISponsor sponsor)
        {
            if (sponsor == null) throw new ArgumentNullException("sponsor");
            ILease lease = RemotingUtility.GetLease(original);
            if (lease == null)
                return original;

            return new RemoteEnumerator<T>(original, lease, sponsor);
        }

        #region IEnumerator メンバ

        public bool MoveNext()
        {
            return original.MoveNext();
        }

        public void Reset()
        {
            original.Reset();
        }

        object IEnumerator.Current
        {
            // IEnumerator<T> inherits IEnumerator, so the non-generic Current is reached by
            // casting to it.
            get { return ((IEnumerator)original).Current; }
        }

        #endregion

        #region IEnumerator<T> メンバ

        public T Current
        {
            get { return original.Current; }
        }

        #endregion
    }
}
