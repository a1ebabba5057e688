/*
 * Read-only view of an INotifyList that re-raises ItemsInserted, ItemsRemove and ItemsRemoved with
 * itself as sender. It hooks each wrapped event only while at least one handler is attached: the
 * first handler subscribes the forwarder and removing the last unsubscribes it.
 */
namespace QuaveZa.Collections
{
	/// <summary>
	/// 通知型のリストを読み込み専用にする。
	/// </summary>
	public class ReadOnlyNotifyList<T> : ReadOnlyList_Base<T, INotifyList<T>>, INotifyList<T>
	{
		public event RangeEventHandler ItemsInserted
		{
			add
			{
				// The null check ensures the forwarder is attached to the wrapped list at most
				// once.
				if(itemsInserted == null)
					original.ItemsInserted += OnItemsInserted;
				itemsInserted += value;
			}
			remove
			{
				itemsInserted -= value;
				// Once the last handler is removed, the forwarder is detached.
				if(itemsInserted == null)
					original.ItemsInserted -= OnItemsInserted;
			}
		}
		event RangeEventHandler itemsInserted;

		public event RangeEventHandler ItemsRemove
		{
			add
			{
				if (itemsRemove == null)
					original.ItemsRemove += OnItemsRemove;
				itemsRemove += value;
			}
			remove
			{
				itemsRemove -= value;
				if (itemsRemove == null)
					original.ItemsRemove -= OnItemsRemove;
			}
		}
		event RangeEventHandler itemsRemove;

		public event RangeEventHandler ItemsRemoved
		{
			add
			{
				if (itemsRemoved == null)
					original.ItemsRemoved += OnItemsRemoved;
				itemsRemoved += value;
			}
			remove
			{
				itemsRemoved -= value;
				if (itemsRemoved == null)
					original.ItemsRemoved -= OnItemsRemoved;
			}
		}
		event RangeEventHandler itemsRemoved;

		void OnItemsInserted(object sender, RangeEventArgs args)
		{
			// Runs only while the forwarder is hooked, which is only while itemsInserted has
			// handlers.
			itemsInserted(this, args);
		}
		void OnItemsRemove(object sender, RangeEventArgs args)
		{
			itemsRemove(this, args);
		}
		void OnItemsRemoved(object sender, RangeEventArgs args)
		{
			itemsRemoved(this, args);
		}

		public ReadOnlyNotifyList(INotifyList<T> list) : base(list) { }
	}
}
