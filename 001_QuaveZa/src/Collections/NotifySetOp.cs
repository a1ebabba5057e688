/*
 * Lets callers write NotifySetOp.Of(set) and have T inferred from the set's type.
 */
namespace QuaveZa.Collections
{
    public struct NotifySetOp
    {
        public static NotifySetOp<T> Of<T>(INotifySet<T> source)
        {
            if (source == null) throw new System.ArgumentNullException("source");

            return new NotifySetOp<T>(source);
        }
    }
}
