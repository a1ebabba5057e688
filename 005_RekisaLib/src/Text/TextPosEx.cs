/*
 * A text position with an extra field Ext that breaks ties between equal lines and columns;
 * ordering compares the position first and Ext second. ReturnLayout sets Ext to 1 for column 0 of
 * a wrapped continuation row. That point then sorts after the end of the previous row, even though
 * both map to the same logical line and column.
 */
using QuaveZa.Text;

namespace RekisaLib.Text
{
    public struct TextPosEx
    {
        public TextPos Pos;
        public int Ext;

        public int Line
        {
            get
            {
                return Pos.Line;
            }
            set
            {
                Pos.Line = value;
            }
        }

        public int Column
        {
            get
            {
                return Pos.Column;
            }
            set
            {
                Pos.Column = value;
            }
        }

        /// <summary>
        /// Built anew on every read, with all three fields set to -1 to mark the absence of a
        /// position.
        /// </summary>
        public static TextPosEx Null
        {
            get
            {
                return new TextPosEx(-1, -1, -1);
            }
        }

        public TextPosEx(TextPos pos, int ext)
        {
            this.Pos = pos;
            this.Ext = ext;
        }

        public TextPosEx(int line, int column, int ext)
        {
            this.Pos.Line = line;
            this.Pos.Column = column;
            this.Ext = ext;
        }

        public static TextPosEx Max(TextPosEx l, TextPosEx r)
        {
            if (l < r) return r;
            return l;
        }

        public static TextPosEx Min(TextPosEx l, TextPosEx r)
        {
            if (l < r) return l;
            return r;
        }

        /// <summary>
        /// Ext 0 gives the plain position, which matches the earlier of the two readings of a wrap
        /// point.
        /// </summary>
        public static TextPosEx Make(TextPos pos)
        {
            return new TextPosEx(pos, 0);
        }

        public override bool Equals(object obj)
        {
            return (this == (TextPosEx)obj);
        }

        /// <summary>
        /// Adding the two hashes keeps this consistent with ==, because equal values always give
        /// equal hashes.
        /// </summary>
        public override int GetHashCode()
        {
            return Ext.GetHashCode() + Pos.GetHashCode();
        }

        public override string ToString()
        {
            return "(" + Line.ToString() + "," + Column.ToString() + "," + Ext.ToString() + ")";
        }

        public static bool operator ==(TextPosEx left, TextPosEx right)
        {
            return left.Pos == right.Pos && left.Ext == right.Ext;
        }

        public static bool operator !=(TextPosEx left, TextPosEx right)
        {
            return !(left == right);
        }

        public static bool operator <(TextPosEx left, TextPosEx right)
        {
            if (left.Pos != right.Pos)
            {
                return left.Pos < right.Pos;
            }
            else
            {
                return left.Ext < right.Ext;
            }
        }

        public static bool operator >(TextPosEx left, TextPosEx right)
        {
            return right < left;
        }

        /// <summary>
        /// The other comparisons are all derived from &lt;, so changing &lt; changes every one of
        /// them.
        /// </summary>
        public static bool operator <=(TextPosEx left, TextPosEx right)
        {
            return !(right < left);
        }

        public static bool operator >=(TextPosEx left, TextPosEx right)
        {
            return !(right > left);
        }
    }
}
