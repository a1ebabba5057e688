/*
 * A generic method, so T is inferred from the enumerator instead of being written on
 * RemoteEnumerator<T>.
 */
using System.Collections.Generic;
using System.Runtime.Remoting.Lifetime;

namespace QuaveZa.Remoting
{
    public static class RemoteEnumeratorFactory
    {
        public static IEnumerator<T> Create<T>(IEnumerator<T> enumerator, ISponsor sponsor)
        {
            return RemoteEnumerator<T>.Create(enumerator, sponsor);
        }
    }
}
