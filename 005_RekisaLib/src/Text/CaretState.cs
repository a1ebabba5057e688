/*
 * Holds a selection as an ordered range plus a flag telling which end carries the caret, so
 * CaretPos can pick Begin or End. The two-position constructor orders its pair, and equality and
 * hashing use both the range and the flag.
 */
using QuaveZa;
using QuaveZa.Text;

namespace RekisaLib.Text {
	public struct CaretState {
		public CaretState(TextPosEx pos) {
			Range = new TextRangeEx(pos);
			CaretIsBegin = true;
		}
		public CaretState(bool caretIsBegin, TextRangeEx range) {
			Range = range;
			CaretIsBegin = caretIsBegin;
		}
		/// <summary>
		/// When the two positions are equal the else branch runs, so the caret counts as the end
		/// and CaretIsBegin is false.
		/// </summary>
		public CaretState(TextPosEx caretPos, TextPosEx selectPos) {
			if (caretPos < selectPos) {
				Range.Begin = caretPos;
				Range.End = selectPos;
				CaretIsBegin = true;
			} else {
				Range.Begin = selectPos;
				Range.End = caretPos;
				CaretIsBegin = false;
			}
		}
		public TextPosEx CaretPos { get { return CaretIsBegin ? Range.Begin : Range.End; } }
		public IntRange LineRange { get { return Range.LineRange; } }
		/// <summary>
		/// Null is a range built from TextPosEx.Null with the caret at its begin, so only a state
		/// with that same range and flag matches.
		/// </summary>
		public bool IsNull { get { return this == Null; } }
		/// <summary>空の状態です。</summary>
		public static CaretState Empty { get { return new CaretState(true, TextRangeEx.Empty); } }
		/// <summary>無効な状態です。</summary>
		public static CaretState Null { get { return new CaretState(TextPosEx.Null); } }
		public static bool operator ==(CaretState l, CaretState r) {
			return l.CaretIsBegin == r.CaretIsBegin && l.Range == r.Range;
		}
		public static bool operator !=(CaretState l, CaretState r) { return !(l == r); }
		public override bool Equals(object obj) {
			return obj is CaretState ? this == (CaretState)obj : false;
		}
		public override int GetHashCode() { return CaretIsBegin.GetHashCode() + Range.GetHashCode(); }

		public TextRangeEx Range;
		public bool CaretIsBegin;
	}
}
