using System;

namespace QuaveZa
{
	/// <summary>
	/// ValueClass&lt;T&gt; gets IEquatable&lt;T&gt; by passing the value to the base
	/// Equals(object).
	/// </summary>
	[Serializable]
    public class ValueClass<T>
        : ValueClassBase, IEquatable<T>
    {
        #region IEquatable<T> メンバ

        public bool Equals(T other)
        {
            return base.Equals(other);
        }

        #endregion
    }
	
	[Serializable]
	public class DeepCloneable<T>
		: ValueClass<T>, IDeepCloneable<T>
		where T : DeepCloneable<T>, new()
	{
		#region IDeepCloneable<T> メンバ

		public T DeepClone()
		{
			// Creates a new T through its parameterless constructor, then
			// BasicUtility.MemberDeepClone copies the members of typeof(T) from this instance into
			// it.
			T tmp = new T();
			BasicUtility.MemberDeepClone(this, tmp, typeof(T));
			return tmp;
		}
		object IDeepCloneable.DeepClone()
		{
			return DeepClone();
		}

		#endregion
	}
}
