/*
 * Gives derived classes value semantics: equality, hash code, text form and value tree are each
 * computed from the object's members by BasicUtility helpers.
 */
using System;
using QuaveZa.Algorithm;

namespace QuaveZa
{
	[Serializable]
	public class ValueClassBase : IValueTreeSource
	{
		public override bool Equals(object obj)
		{
			return BasicUtility.MemberEquals(this, obj);
		}

		public override int GetHashCode()
		{
			return BasicUtility.MemberToHash(this);
		}

		public override string ToString()
		{
			return BasicUtility.MemberToString(this);
		}

		/// <summary>
		/// Explicit implementation, reachable only through IValueTreeSource.
		/// </summary>
		ValueTreeNode IValueTreeSource.ToValueTree(string name)
		{
			return BasicUtility.MemberToValueTree(name, this);
		}
	}
}
