/*
 * Represents a span of text between two TextPos values. It offers factories for whole lines,
 * column spans and string offsets, comparisons in begin-first or end-first order, and union and
 * intersection operators. A range is empty when End is not after Begin, and null when Begin is
 * TextPos.Null. Equality compares both ends, while hashing and ToString go through BasicUtility's
 * member helpers.
 */
namespace QuaveZa.Text
{
    using System;
    using QuaveZa.Collections;

    [ValueTreeFromMembers]
    public struct TextRange : IEquatable<TextRange>
    {
        public TextPos Begin;
        public TextPos End;

        public bool IsEmpty
        {
            get
            {
                return End <= Begin;
            }
        }

        public static TextRange Empty
        {
            get
            {
                return new TextRange(new TextPos(0, 0));
            }
        }

        public bool IsNull
        {
            get
            {
                return Begin.IsNull;
            }
        }

        public static TextRange Null
        {
            get
            {
                return new TextRange(TextPos.Null);
            }
        }

        public IntRange LineRange
        {
            get
            {
                if (End.Column <= 0)
                {
                    return IntRange.FromBeginEnd(Begin.Line, End.Line);
                }
                else
                {
                    return IntRange.FromBeginEnd(Begin.Line, End.Line + 1);
                }
            }
        }

        public static TextRange FromLine(int line)
        {
            return FromLines(line, 1);
        }

        public static TextRange FromLines(int line, int count)
        {
            return FromLines(new IntRange(line, count));
        }

        public static TextRange FromLines(IntRange lines)
        {
            // Begin is column 0 of lines.Index and End is column -1 of lines.End; because that
            // column is not positive, LineRange gives back FromBeginEnd(lines.Index, lines.End).
            return new TextRange(new TextPos(lines.Index, 0), new TextPos(lines.End, -1));
        }

        public static TextRange FromLineAndColumn(int line, IntRange column)
        {
            return new TextRange(new TextPos(line, column.Index), new TextPos(line, column.End));
        }

        public static TextRange FromPosAndLength(TextPos begin, int length)
        {
            return new TextRange(begin, new TextPos(begin.Line, begin.Column + length));
        }

        public TextRange(TextPos pos)
            : this(pos, pos)
        {
        }

        public TextRange(TextPos begin, TextPos end)
        {
            this.Begin = begin;
            this.End = end;
        }

        public static TextRange Create(string text, IntRange range)
        {
            return new TextRange(TextPos.Create(text, range.Index), TextPos.Create(text, range.End));
        }

        public bool Equals(TextRange value)
        {
            return this.Begin == value.Begin && this.End == value.End;
        }

        public override bool Equals(object obj)
        {
            if (!(obj is TextRange))
            {
                return false;
            }

            // Goes through operator ==, which calls Equals(TextRange), so both overloads agree.
            return ((TextRange)obj) == this;
        }

        public override int GetHashCode()
        {
            return BasicUtility.MemberToHash(this);
        }

        public override string ToString()
        {
            return BasicUtility.MemberToString(this);
        }

        public bool Contains(TextPos pos)
        {
            // Both ends are inclusive, so a range contains its own End, and an empty range at p
            // contains p.
            return Begin <= pos && pos <= End;
        }

        public bool Contains(TextRange range)
        {
            return Contains(range.Begin) && Contains(range.End);
        }

        public int BeginEnd_CompareTo(TextRange other)
        {
            int var = this.Begin.CompareTo(other.Begin);
            if (var != 0)
            {
                return var;
            }
            return this.End.CompareTo(other.End);
        }

        public int EndBegin_CompareTo(TextRange other)
        {
            int var = this.End.CompareTo(other.End);
            if (var != 0)
            {
                return var;
            }
            return this.Begin.CompareTo(other.Begin);
        }

        public static bool operator ==(TextRange l, TextRange r)
        {
            return l.Equals(r);
        }

        public static bool operator !=(TextRange l, TextRange r)
        {
            return !(l == r);
        }

        public static TextRange operator |(TextRange l, TextRange r)
        {
            // An empty side is ignored and the other is returned whole; otherwise the result runs
            // from the smaller Begin to the larger End, covering any gap between the two.
            if (l.IsEmpty)
            {
                return r;
            }
            if (r.IsEmpty)
            {
                return l;
            }

            return new TextRange(l.Begin.Min(r.Begin), l.End.Max(r.End));
        }

        public static TextRange operator &(TextRange l, TextRange r)
        {
            // There is no empty check: for disjoint ranges End comes out before Begin, which
            // IsEmpty reports as empty.
            return new TextRange(l.Begin.Max(r.Begin), l.End.Min(r.End));
        }
    }
}
