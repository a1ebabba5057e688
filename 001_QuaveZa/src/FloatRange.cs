/*
 * A half-open float interval stored as begin and length. End and Center are derived from these,
 * and setting End changes only the length. Contains includes Begin but not End. A length of zero
 * or less counts as empty, and an empty range intersects nothing. Equality compares both fields
 * exactly.
 */
using System;
using System.Linq;
using System.ComponentModel;

namespace QuaveZa
{
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public struct FloatRange : IEquatable<FloatRange>
	{

		public FloatRange(float begin, float length)
		{
			this.begin = begin;
			this.length = length;
		}

		public static FloatRange FromBeginEnd(float begin, float end)
		{
			// The length is negative when end is before begin, and such a range reads as empty.
			return new FloatRange(begin, end - begin);
		}

		public static FloatRange Union(FloatRange l, FloatRange r)
		{
			// Gives the covering span even for disjoint ranges: [1,2) and [5,6) give [1,6).
			return FloatRange.FromBeginEnd(Math.Min(l.Begin, r.Begin), Math.Max(l.End, r.End));
		}

		public static IntRange InflateToInt(FloatRange value)
		{
			// Widens outward to whole numbers: [1.2, 3.5) gives [1,4).
			return IntRange.FromBeginEnd((int) Math.Floor(value.Begin), (int) Math.Ceiling(value.End));
		}

		public float Begin
		{
			get
			{
				return this.begin;
			}
			set
			{
				this.begin = value;
			}
		}
		float begin;

		public float Length
		{
			get
			{
				return this.length;
			}
			set
			{
				this.length = value;
			}
		}
		float length;

		[Browsable(false)]
		public float End
		{
			get
			{
				return this.begin + this.length;
			}
			set
			{
				this.length = value - this.begin;
			}
		}

		[Browsable(false)]
		public float Center
		{
			get
			{
				return this.begin + this.length / 2;
			}
		}

		[Browsable(false)]
		public bool IsEmpty
		{
			get
			{
				return this.Length <= 0;
			}
		}

		public bool Contains(float value)
		{
			return begin <= value && value < this.End;
		}

		public bool IntersectsWidth(FloatRange range)
		{
			if (this.IsEmpty || range.IsEmpty)
			{
				return false;
			}

			// Ranges that only touch, such as [0,1) and [1,2), do not intersect.
			if (this.Begin < range.End && range.Begin < this.End)
			{
				return true;
			}

			if (range.Begin < this.End && this.Begin < range.End)
			{
				return true;
			}

			return false;
		}

		public override bool Equals(object obj)
		{
			return BasicUtility.EqualsImpl(this, obj);
		}

		#region IEquatable<FloatRange> メンバ

		/// <summary>
		/// Exact float comparison, so a range holding NaN is never equal to itself.
		/// </summary>
		public bool Equals(FloatRange value)
		{
			return
				value.begin == this.begin &&
				value.length == this.length;
		}

		#endregion

		public override int GetHashCode()
		{
			return BasicUtility.MemberToHash(this);
		}

		public override string ToString()
		{
			return BasicUtility.MemberToString(this);
		}

		public static bool operator ==(FloatRange l, FloatRange r)
		{
			return l.Equals(r);
		}

		public static bool operator !=(FloatRange l, FloatRange r)
		{
			return !(l == r);
		}
	}
}
