/*
 * Adds the three range-change events to the combined view, re-raising the inner lists' events with
 * itself as sender. Each event subscribes to both inner lists only while it has at least one
 * handler of its own. Ranges reported by first pass through unchanged. Ranges from next are
 * shifted by first's Count at the moment of the event, so their indexes match the combined view.
 */
using System;

namespace QuaveZa.Collections
{
	public class CombineNotifyList<T> : CombineListBase<T, INotifyList<T>>, INotifyList<T>
	{
		public CombineNotifyList(INotifyList<T> first, INotifyList<T> next) : base(first, next) { }

		public event RangeEventHandler ItemsInserted
		{
			add
			{
				if (value == null) { return; }
				// Inner lists are hooked only on the first outer subscriber, so each inner event
				// carries one forwarding handler however many outer handlers there are.
				if (this.itemsInserted == null)
				{
					this.first.ItemsInserted += new RangeEventHandler(this.first_ItemsInserted);
					this.next.ItemsInserted += new RangeEventHandler(this.next_ItemsInserted);
				}
				this.itemsInserted += value;
			}
			remove
			{
				if (value == null) { return; }
				this.itemsInserted -= value;
				// After the last outer handler leaves, the forwarders are unhooked. Removal with a
				// fresh delegate works because delegates compare equal by target and method.
				if (this.itemsInserted == null)
				{
					this.first.ItemsInserted -= new RangeEventHandler(this.first_ItemsInserted);
					this.next.ItemsInserted -= new RangeEventHandler(this.next_ItemsInserted);
				}
			}
		}
		/// <summary>
		/// Null means nobody listens here and the inner lists are not hooked for this event.
		/// </summary>
		private RangeEventHandler itemsInserted;
		void first_ItemsInserted(object sender, RangeEventArgs e)
		{
			this.itemsInserted(this, e);
		}
		void next_ItemsInserted(object sender, RangeEventArgs e)
		{
			this.itemsInserted(this, this.FromNextRange(e));
		}

		public event RangeEventHandler ItemsRemove
		{
			add
			{
				if (value == null) { return; }
				// Same hook-on-first, unhook-on-last pattern as ItemsInserted.
				if (this.itemsRemove == null)
				{
					this.first.ItemsRemove += new RangeEventHandler(this.first_ItemsRemove);
					this.next.ItemsRemove += new RangeEventHandler(this.next_ItemsRemove);
				}
				this.itemsRemove += value;
			}
			remove
			{
				if (value == null) { return; }
				this.itemsRemove -= value;
				if (this.itemsRemove == null)
				{
					this.first.ItemsRemove -= new RangeEventHandler(this.first_ItemsRemove);
					this.next.ItemsRemove -= new RangeEventHandler(this.next_ItemsRemove);
				}
			}
		}
		private RangeEventHandler itemsRemove;
		void first_ItemsRemove(object sender, RangeEventArgs e)
		{
			this.itemsRemove(this, e);
		}
		void next_ItemsRemove(object sender, RangeEventArgs e)
		{
			this.itemsRemove(this, this.FromNextRange(e));
		}

		public event RangeEventHandler ItemsRemoved
		{
			add
			{
				if (value == null) { return; }
				// Same hook-on-first, unhook-on-last pattern as ItemsInserted.
				if (this.itemsRemoved == null)
				{
					this.first.ItemsRemoved += new RangeEventHandler(this.first_ItemsRemoved);
					this.next.ItemsRemoved += new RangeEventHandler(this.next_ItemsRemoved);
				}
				this.itemsRemoved += value;
			}
			remove
			{
				if (value == null) { return; }
				this.itemsRemoved -= value;
				if (this.itemsRemoved == null)
				{
					this.first.ItemsRemoved -= new RangeEventHandler(this.first_ItemsRemoved);
					this.next.ItemsRemoved -= new RangeEventHandler(this.next_ItemsRemoved);
				}
			}
		}
		private RangeEventHandler itemsRemoved;
		void first_ItemsRemoved(object sender, RangeEventArgs e)
		{
			this.itemsRemoved(this, e);
		}
		void next_ItemsRemoved(object sender, RangeEventArgs e)
		{
			this.itemsRemoved(this, this.FromNextRange(e));
		}

		/// <summary>
		/// Example: first holds 5 items and next reports a range at index 2 of length 3, so
		/// listeners here see index 7, length 3.
		/// </summary>
		RangeEventArgs FromNextRange(RangeEventArgs e)
		{
			return new RangeEventArgs(e.Index + this.first.Count, e.Length);
		}
	}
}
