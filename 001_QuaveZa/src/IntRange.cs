using System;
using System.ComponentModel;

namespace QuaveZa
{
	/// <summary>0 以上の整数値の値の範囲を表します。</summary>
	[TypeConverter(typeof(ExpandableObjectConverter))]
	public struct IntRange : IEquatable<IntRange>, IComparable<IntRange>
	{
		// - 初期化

		/// <summary>指定した開始位置と長さで IntRange 型の値を初期化します。</summary>
		/// <param name="index">開始位置。Index.</param>
		/// <param name="length">値の個数。Length.</param>
		public IntRange(int index, int length)
		{
			this.index = index;
			this.length = length;
		}

		// - 便利値

		/// <summary>Index == 0 &amp;&amp; Length == 0 で初期化した値を返します。</summary>
		public static IntRange Empty
		{
			get { return new IntRange(); }
		}

		/// <summary>指定した2つの値を Index 値と End 値に割り当てて、値の範囲を初期化します。</summary>
		/// <param name="begin">開始位置。</param>
		/// <param name="end">終端位置。</param>
		/// <returns>指定した値の範囲。</returns>
		public static IntRange FromBeginEnd(int begin, int end)
		{
			return new IntRange(begin, end - begin);
		}

		/// <summary>指定した2つの値の範囲を内包する値の範囲を返します。</summary>
		/// <param name="l">片方の値。</param>
		/// <param name="r">もう片方の値。</param>
		/// <returns>内包する間を表す値。</returns>
		public static IntRange Union(IntRange l, IntRange r)
		{
			// Empty inputs are skipped so their Index does not stretch the union, e.g. (0,0)|(5,2)
			// stays (5,2).
			if (l.IsEmpty)
			{
				return r;
			}
			if (r.IsEmpty)
			{
				return l;
			}
			return FromBeginEnd(Math.Min(l.Index, r.Index), Math.Max(l.End, r.End));
		}

		/// <summary>指定した2つの値の範囲を交差する間を返します。交差しない場合は new IntRange() の結果と同等の値を返します。</summary>
		/// <param name="l">片方の値。</param>
		/// <param name="r">もう片方の値。</param>
		/// <returns>交差する間を表す値。</returns>
		public static IntRange Intersection(IntRange l, IntRange r)
		{
			// A disjoint pair gives End < Index, so the length is negative and ToValid maps it to
			// Empty.
			return FromBeginEnd(Math.Max(l.index, r.index), Math.Min(l.End, r.End)).ToValid();
		}

		// - プロパティ

		/// <summary>この値の 始点のインデックスを取得または設定します。</summary>
		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA1720:IdentifiersShouldNotContainTypeNames", MessageId = "index", Justification = "'Index' is a noun.")]
		public int Index
		{
			get { return this.index; }
			set { this.index = value; }
		}

		/// <summary>この面の開始インデックスからの長さを取得または設定します。</summary>
		public int Length
		{
			get { return this.length; }
			set { this.length = value; }
		}

		/// <summary>この面の終了インデックスを取得します。</summary>
		[Browsable(false)]
		public int End
		{
			get { return this.index + this.length; }
		}

		/// <summary>値が空かつ不正(length == 0 || length &lt; 0)であることを示す値を取得します。</summary>
		public bool IsEmpty
		{
			// Negative lengths also count as empty.
			get { return this.length <= 0; }
		}

		// - メソッド

		/// <summary>この情報が正常かどうかを判定します。</summary>
		/// <param name="count">この情報が依存する配列の要素数。</param>
		/// <returns>正常な場合は true。正常でない場合は false。</returns>
		public bool IsValid(int count)
		{
			if (count < 0)
			{
				throw new ArgumentOutOfRangeException("count");
			}

			// 開始位置の判定
			if (index < 0) return false;
			if (count < index) return false;

			// 長さ
			if (length < 0) return false;
			// Subtraction rather than index + length keeps the check from overflowing.
			if (count - index < length) return false;

			// すべての評価条件をクリア
			return true;
		}

		/// <summary>この値を正常な状態かどうかを判定し、異常だった場合は長さを 0、始点は先頭に置き換えます。</summary>
		public IntRange ToValid()
		{
			if (this.IsEmpty)
			{
				return IntRange.Empty;
			}
			return this;
		}

		/// <summary>指定した値を加減して、この値と同じ IntRange 型の値を返します。</summary>
		/// <param name="offset">Index 値に指定した値を加減した場所。</param>
		/// <returns>指定した値で修正された値の範囲。</returns>
		public IntRange Offset(int offset)
		{
			return new IntRange(this.index + offset, this.length);
		}

		/// <summary>この値から指定した値の範囲を除いた余りをの値を求めます。</summary>
		/// <param name="except">除くことを示す値。</param>
		/// <param name="before">除いた面よりも手前を表すを格納する値。<br />但し、面の値は不正な値や値を除いた面が手前に存在しない場合は empty で初期化した値を格納します。</param>
		/// <param name="after">除いた面よりも後ろを表すを格納する値。<br />但し、面の値は不正な値や値を除いた面が後ろに存在しない場合は empty で初期化した値を格納します。</param>
		public void Except(IntRange except, out IntRange before, out IntRange after)
		{
			// Each side is clamped to this range; a side that does not exist ends up with length
			// <= 0 and becomes Empty.
			before = FromBeginEnd(this.index, Math.Min(this.End, except.index));
			after = FromBeginEnd(Math.Max(this.index, except.End), this.End);
			before = before.ToValid();
			after = after.ToValid();
		}

		/// <summary>この値から指定した値の範囲を除いた余りを求めます。</summary>
		/// <param name="except">除外する面。</param>
		/// <returns>除いた値の面。</returns>
		/// <remarks>
		/// 前後両方に余りの面が出ることはありません。
		/// 正確には except の End の方が Index の左にあってはなりません。
		/// </remarks>
		public IntRange Except(IntRange except)
		{
			if (except.IsEmpty)
			{
				return this;
			}

			IntRange value;
			// Works only when except covers one end of this range; a strict interior cut throws.
			if (except.Index <= this.Index)
			{
				value = FromBeginEnd(Math.Max(except.End, this.Index), this.End);
			}
			else if (this.End <= except.End)
			{
				value = FromBeginEnd(this.Index, Math.Min(except.Index, this.End));
			}
			else
			{
				throw new ArgumentOutOfRangeException("except");
			}

			return value.ToValid();
		}

		/// <summary>この値が指定した値を含むか調べます。</summary>
		/// <param name="value">調べる整数値。</param>
		/// <returns>含まれる場合は true。含まれない場合は false。</returns>
		public bool Contains(int value)
		{
			return this.index <= value && value < this.index + this.length;
		}

		/// <summary>この値の範囲に指定した値の範囲内が内包されるか調べます。</summary>
		/// <param name="value">調べる値の範囲。</param>
		/// <returns>この値の範囲に内包される場合は true。値の範囲がこの値の範囲外の場合は false。</returns>
		public bool Contains(IntRange value)
		{
			// Index is checked against the start, End against the end; empty value ranges are not
			// special-cased.
			return this.index <= value.index
				&& !(value.End > this.End);
		}

		#region インターフェイス実装

		// System.IEquatable<IntRange> のメンバ

		public bool Equals(IntRange other)
		{
			return this.index == other.index && this.length == other.length;
		}

		// override System.Object のメンバ

		public override bool Equals(object obj)
		{
			return BasicUtility.EqualsImpl(this, obj);
		}

		public override int GetHashCode()
		{
			// XOR hash: (1,2) and (2,1) collide.
			return this.index.GetHashCode() ^ this.length.GetHashCode();
		}

		public override string ToString()
		{
			return string.Format("begin={0},length={1}", this.index, this.length);
		}

		// System.IComparable<IntRange> のメンバ

		public int CompareTo(IntRange other)
		{
			// Index が仮に[非]等しければ['>', '<']を示す。
			int r = this.index.CompareTo(other.index);
			if (0 != r)
			{
				return r;
			}

			// 上記でない場合は、[<,=,>] しかあり得ない。
			return this.length.CompareTo(other.length);
		}
		#endregion

		// - 演算子

		public static bool operator ==(IntRange l, IntRange r)
		{
			return l.Equals(r);
		}

		public static bool operator !=(IntRange l, IntRange r)
		{
			return !(l == r);
		}

		public static IntRange operator |(IntRange l, IntRange r)
		{
			return Union(l, r);
		}

		public static IntRange operator &(IntRange l, IntRange r)
		{
			return Intersection(l, r);
		}

		// - プライベートメンバ変数

		private int index;
		private int length;
	}
}
