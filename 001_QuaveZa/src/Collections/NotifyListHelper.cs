/*
 * Turns the range events of an INotifyList<T> into one event per item, each carrying the item's
 * index and value. The helper subscribes to the list's event only while at least one handler of
 * the matching item event is attached. It adds its own handler with the first subscriber and
 * removes it after the last. ListItemEventArgs reads the value from the list when the event is
 * raised.
 */
namespace QuaveZa.Collections
{
    using System;
    using System.Collections.Generic;

    public class NotifyListHelper<T>
    {
        private ListItemEventHandler<T> itemRemove;
        private ListItemEventHandler<T> itemInserted;

        private readonly INotifyList<T> list;

        public NotifyListHelper(INotifyList<T> list)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }

            this.list = list;
        }

        public event ListItemEventHandler<T> ItemRemove
        {
            add
            {
                if (value == null)
                {
                    return;
                }

                // Only the first non-null subscriber hooks the list; null handlers return early,
                // so they never cause hooking.
                if (itemRemove == null)
                {
                    list.ItemsRemove += new RangeEventHandler(list_ItemsRemove);
                }
                itemRemove += value;
            }

            remove
            {
                if (value == null)
                {
                    return;
                }

                itemRemove -= value;
                if (itemRemove == null)
                {
                    // Removing a newly created delegate works because delegate equality compares
                    // target and method, so it matches the one added earlier.
                    list.ItemsRemove -= new RangeEventHandler(list_ItemsRemove);
                }
            }
        }

        private void list_ItemsRemove(object sender, RangeEventArgs e)
        {
            // Runs from the last index of the range to the first: with Index 3 and Length 2,
            // handlers see index 4, then 3. Each value is read from the list, so the items must
            // still be in it when ItemsRemove fires.
            for (int i = e.Length - 1; i >= 0; i--)
            {
                itemRemove.Invoke(this, new ListItemEventArgs<T>(list, e.Index + i));
            }
        }

        public event ListItemEventHandler<T> ItemInserted
        {
            add
            {
                if (value == null)
                {
                    return;
                }

                if (itemInserted == null)
                {
                    list.ItemsInserted += new RangeEventHandler(list_ItemsInserted);
                }
                itemInserted += value;
            }

            remove
            {
                if (value == null)
                {
                    return;
                }

                itemInserted -= value;
                if (itemInserted == null)
                {
                    list.ItemsInserted -= new RangeEventHandler(list_ItemsInserted);
                }
            }
        }

        private void list_ItemsInserted(object sender, RangeEventArgs e)
        {
            // Runs forward: Index 3 and Length 2 gives index 3, then 4, each value read from the
            // list at that moment.
            for (int i = 0; i < e.Length; i++)
            {
                itemInserted.Invoke(this, new ListItemEventArgs<T>(list, e.Index + i));
            }
        }
    }

    public class ListItemEventArgs<T> : EventArgs
    {
        private int index;
        private T value;

        public ListItemEventArgs(int index, T value)
        {
            this.index = index;
            this.value = value;
        }

        public ListItemEventArgs(IList<T> list, int index)
            : this(index, list[index])
        {
        }

        public int Index
        {
            get
            {
                return index;
            }
        }

        public T Value
        {
            get
            {
                return value;
            }
        }
    }
}
