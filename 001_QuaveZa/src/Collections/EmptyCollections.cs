/*
 * Holds shared empty instances: an enumerator that yields nothing, one zero-length array per
 * element type, and one notify list built once through ReadOnlyListFactory. These can be returned
 * instead of allocating new empty objects.
 */
namespace QuaveZa.Collections
{
    using System;
    using System.Collections.Generic;

    public class EmptyEnumerator<T> : IEnumerator<T>
    {
        public static IEnumerator<T> Instance = new EmptyEnumerator<T>();

        public T Current
        {
            get
            {
                // Throws because MoveNext returns false from the start, so there is no current
                // element.
                throw new InvalidOperationException();
            }
        }

        object System.Collections.IEnumerator.Current
        {
            get
            {
                throw new InvalidOperationException();
            }
        }

        public void Dispose()
        {
        }

        public bool MoveNext()
        {
            return false;
        }

        public void Reset()
        {
        }
    }

    public static class EmptyList<T>
    {
        /// <summary>
        /// Reuses the zero-length array, so this list is fixed size and Add throws.
        /// </summary>
        public static readonly IList<T> Instance = EmptyArray<T>.Instance;
    }

    public static class EmptyArray<T>
    {
        public static readonly T[] Instance = new T[0];
    }

    public static class EmptyNotifyList<T>
    {
        public static readonly INotifyList<T> Instance = ReadOnlyListFactory.Create<T>((INotifyList<T>)new NotifyList<T>());
    }
}
