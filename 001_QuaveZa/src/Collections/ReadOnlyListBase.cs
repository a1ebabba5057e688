using System;

namespace QuaveZa.Collections
{
	/// <summary>
	/// Makes a ListBase read-only by reporting IsReadOnly and making every write hook throw
	/// NotSupportedException, so subclasses supply only Count and GetValue.
	/// </summary>
	public abstract class ReadOnlyListBase<T> : ListBase<T>
	{
		public override bool IsReadOnly
		{
			get
			{
				return true;
			}
		}

		protected override void InsertImpl(int index, T value)
		{
			throw new NotSupportedException();
		}

		protected override void RemoveAtImpl(int index)
		{
			throw new NotSupportedException();
		}

		protected override void SetValue(int index, T value)
		{
			throw new NotSupportedException();
		}
	}

}
