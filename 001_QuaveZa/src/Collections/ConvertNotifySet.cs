/*
 * Presents a notifying set of T as a set of U through a converter, and re-raises the source's
 * Added and Removed events with converted values. Each event subscribes to the source only while
 * it has at least one handler of its own, and drops that subscription when its last handler is
 * removed. While nobody listens, the wrapper therefore keeps no handler on the source.
 */
namespace QuaveZa.Collections
{
	public class ConvertNotifySet<T, U> : ConvertEnumerableBase<T, U, INotifySet<T>>, INotifySet<U>
	{
		public ConvertNotifySet(INotifySet<T> source, FunctionT<T, U> converter)
			: base(source, converter)
		{
		}

		public event ValueEventHandler<U> Added
		{
			add
			{
				// Null handlers are ignored, so they never cause a subscription to the source.
				if (value == null) return;
				if (this.added == null)
				{
					this.source.Added += source_Added;
				}
				this.added += value;
			}
			remove
			{
				if (value == null) return;
				this.added -= value;
				// Once the last handler is gone, the source handler is detached.
				if (this.added == null)
				{
					this.source.Added -= source_Added;
				}
			}
		}
		public event ValueEventHandler<U> Removed
		{
			add
			{
				if (value == null) return;
				if (this.removed == null)
				{
					this.source.Removed += source_Removed;
				}
				this.removed += value;
			}
			remove
			{
				if (value == null) return;
				this.removed -= value;
				if (this.removed == null)
				{
					this.source.Removed -= source_Removed;
				}
			}
		}
		private ValueEventHandler<U> added;
		private ValueEventHandler<U> removed;
		private void source_Added(object sender, ValueEventArgs<T> e)
		{
			// The converter runs once per event, at the moment the event is raised.
			this.added(this, new ValueEventArgs<U>(this.converter(e.Value)));
		}
		private void source_Removed(object sender, ValueEventArgs<T> e)
		{
			this.removed(this, new ValueEventArgs<U>(this.converter(e.Value)));
		}
	}
}
