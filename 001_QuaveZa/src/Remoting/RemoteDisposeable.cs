/*
 * Keeps a remoted disposable's lease sponsored from construction until Dispose. Dispose disposes
 * the object and then removes the sponsor; a null sponsor marks the wrapper as disposed, so
 * repeated Dispose calls do nothing.
 */
using System;
using System.Runtime.Remoting.Lifetime;

namespace QuaveZa.Remoting
{
    public class RemoteDisposeable<T> : IDisposable
        where T : IDisposable
    {
        protected readonly T original;
        private ISponsor sponsor;

        #region 生成

        protected RemoteDisposeable(T original, ILease lease, ISponsor sponsor)
        {
            this.original = original;
            this.sponsor = sponsor;
            lease.Register(sponsor);
        }

        #endregion

        #region Dispose

        public void Dispose()
        {
            if (sponsor == null)
                return;

            // Disposing before unregistering keeps the lease sponsored while the original's
            // Dispose runs.
            original.Dispose();
            RemotingUtility.UnregisterSponsor(original, sponsor);
            sponsor = null;
        }

        #endregion
    }
}
