/*
 * Wraps a disposable behind a remoting lease so a sponsor keeps it alive until Dispose; the
 * private constructor leaves Create as the only way in.
 */
using System;
using System.Runtime.Remoting.Lifetime;

namespace QuaveZa.Remoting
{
    public class RemoteDisposeable : RemoteDisposeable<IDisposable>
    {
        private RemoteDisposeable(IDisposable original, ILease lease, ISponsor sponsor)
            : base(original, lease, sponsor)
        {
        }

        public static IDisposable Create(IDisposable original, ISponsor sponsor)
        {
            if (sponsor == null) throw new ArgumentNullException("sponsor");
            ILease lease = RemotingUtility.GetLease(original);
            // With no lease there is nothing to sponsor, so the original is returned unwrapped.
            if (lease == null)
                return original;

            return new RemoteDisposeable(original, lease, sponsor);
        }
    }
}
