/*
 * Event-argument classes used across the library. They carry a message, an old and new value, an
 * old and new index with values, an index range, a single index, or a single value. All of them
 * are set only in their constructors. ToString is delegated to BasicUtility except for
 * MessageEventArgs, which returns its text.
 */
namespace QuaveZa
{
	using System;

	public class MessageEventArgs : EventArgs
	{
		string message;
		public MessageEventArgs(string message)
		{
			// A null message is rejected, so Message and ToString never return null.
			if (message == null) throw new ArgumentNullException("message");

			this.message = message;
		}

		public string Message
		{
			get
			{
				return this.message;
			}
		}

		public override string ToString()
		{
			return message;
		}
	}

	public class ValueChangedEventArgs<T> : EventArgs
	{
		private T oldValue;
		private T newValue;
		public ValueChangedEventArgs(T oldValue, T newValue)
		{
			this.oldValue = oldValue;
			this.newValue = newValue;
		}

		public T OldValue
		{
			get
			{
				return this.oldValue;
			}
		}
		public T NewValue
		{
			get
			{
				return this.newValue;
			}
		}

		public override string ToString()
		{
			return BasicUtility.MemberToString(this);
		}
	}

	public class IndexChangedEventArgs<T> : ValueChangedEventArgs<T>
	{
		private readonly int oldIndex;
		private readonly int newIndex;
		public IndexChangedEventArgs(int oldIndex, T oldValue, int newIndex, T newValue)
			: base(oldValue, newValue)
		{
			this.oldIndex = oldIndex;
			this.newIndex = newIndex;
		}

		public int OldIndex
		{
			get
			{
				return this.oldIndex;
			}
		}
		public int NewIndex
		{
			get
			{
				return this.newIndex;
			}
		}

		/// <summary>
		/// Keeps both indices and converts the old value first, then the new one, calling the
		/// delegate twice.
		/// </summary>
		public IndexChangedEventArgs<TDest> Convert<TDest>(FunctionT<T, TDest> convert)
		{
			return new IndexChangedEventArgs<TDest>(this.oldIndex, convert(this.OldValue), this.newIndex, convert(this.NewValue));
		}
	}

	[Serializable]
	public class RangeEventArgs : EventArgs
	{
		/// <summary>
		/// Index and Length are both read from this one range, so they always agree with Range.
		/// </summary>
		private readonly IntRange range;

		public RangeEventArgs(IntRange range)
		{
			this.range = range;
		}
		/// <summary>
		/// A shortcut that builds the range from a start index and a length.
		/// </summary>
		public RangeEventArgs(int index, int length)
			: this(new IntRange(index, length))
		{
		}

		public int Index
		{
			get
			{
				return this.range.Index;
			}
		}
		public int Length
		{
			get
			{
				return this.range.Length;
			}
		}
		public IntRange Range
		{
			get
			{
				return this.range;
			}
		}

		public override string ToString()
		{
			return BasicUtility.MemberToString(this);
		}
	}

	[Serializable]
	public class IndexEventArgs : EventArgs
	{
		private readonly int index;
		public IndexEventArgs(int index)
		{
			this.index = index;
		}

		public int Index
		{
			get
			{
				return this.index;
			}
		}

		public override string ToString()
		{
			return BasicUtility.MemberToString(this);
		}
	}

	/// <summary>
	/// Carries the single item of an add or remove notification, as raised by ConvertNotifySet.
	/// </summary>
	public class ValueEventArgs<T> : EventArgs
	{
		private T value;
		public ValueEventArgs(T value)
		{
			this.value = value;
		}

		public T Value
		{
			get
			{
				return this.value;
			}
		}
	}
}
