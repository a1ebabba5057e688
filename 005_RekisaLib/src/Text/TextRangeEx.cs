/*
 * Represents a text range whose ends are TextPosEx values. It offers the position-only TextRange
 * and its line range, value equality over both ends, and GetXOR, which splits the symmetric
 * difference of two ranges into at most two ranges.
 */
using System;
using QuaveZa;
using QuaveZa.Text;

namespace RekisaLib.Text {
	/// <summary>
    /// 行、列情報付きのテキストの範囲を表します。
    /// </summary>
	public struct TextRangeEx {
		/// <summary>
		/// 開始位置。
		/// </summary>
		public TextPosEx Begin;

		/// <summary>
		/// 終了位置。
		/// </summary>
		public TextPosEx End;

		/// <summary>
		/// 位置情報の数値のみを返します。
		/// </summary>
		public TextRange Range {
			get {
				return new TextRange(this.Begin.Pos, this.End.Pos);
			}
		}

		/// <summary>
		/// 行の範囲を返します。
		/// </summary>
		public IntRange LineRange {
			get {
				return this.Range.LineRange;
			}
		}

		/// <summary>
		/// 範囲が空かどうかを返します。
		/// </summary>
		public bool IsEmpty {
			get {
				// Uses >=, so a range whose end comes before its begin also counts as empty.
				return this.Begin >= this.End;
			}
		}

		public static TextRangeEx Empty {
			get {
				return new TextRangeEx(new TextPosEx(0, 0, 0), new TextPosEx(0, 0, 0));
			}
		}

		public static TextRangeEx Null {
			get {
				return new TextRangeEx(TextPosEx.Null);
			}
		}

		public TextRangeEx(TextPosEx pos) {
			this.Begin = this.End = pos;
		}

		public TextRangeEx(TextPosEx begin, TextPosEx end) {
			this.Begin = begin;
			this.End = end;
		}

		public static TextRangeEx Make(TextRange range) {
			return new TextRangeEx(TextPosEx.Make(range.Begin), TextPosEx.Make(range.End));
		}

		public static bool operator ==(TextRangeEx left, TextRangeEx right) {
			return left.Begin == right.Begin && left.End == right.End;
		}

		public static bool operator !=(TextRangeEx left, TextRangeEx right) {
			return !(left == right);
		}

		public override bool Equals(object obj) {
			return this == (TextRangeEx)obj;
		}

		public override int GetHashCode() {
			// Adds the two ends' hashes, so ranges that are equal under == hash alike.
			return this.Begin.GetHashCode() + this.End.GetHashCode();
		}

		public override string ToString() {
			return this.Begin.ToString() + " - " + this.End.ToString();
		}

		/// <summary>
		/// 2つの範囲の排他的論理和を最大2つの範囲として返します。
		/// </summary>
		public static void GetXOR(TextRangeEx in1, TextRangeEx in2, out TextRangeEx out1, out TextRangeEx out2) {
			// An empty input yields the other input. Ranges separated by a gap come back
			// unchanged, and ranges that touch end to begin merge into one. Overlapping ranges
			// yield the stretch between the two begins and the stretch between the two ends: [2,8)
			// and [5,10) give [2,5) and [8,10). An unused out2 stays Empty.
			out2 = Empty;
			if (in1.IsEmpty) {
				out1 = in2;
				return;
			}
			if (in2.IsEmpty) {
				out1 = in1;
				return;
			}
			if (in1.End < in2.Begin || in2.End < in1.Begin) {
				out1 = in1;
				out2 = in2;
				return;
			}
			if (in1.End == in2.Begin) {
				out1 = new TextRangeEx(in1.Begin, in2.End);
				return;
			}
			if (in2.End == in1.Begin) {
				out1 = new TextRangeEx(in2.Begin, in1.End);
				return;
			}
			if (in1.Begin < in2.Begin)
				out1 = new TextRangeEx(in1.Begin, in2.Begin);
			else
				out1 = new TextRangeEx(in2.Begin, in1.Begin);
			if (in1.End < in2.End)
				out2 = new TextRangeEx(in1.End, in2.End);
			else
				out2 = new TextRangeEx(in2.End, in1.End);
		}
	}
}
