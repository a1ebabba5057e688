/*
 * Identifies a position shared across several compared texts by a text number, a line, an optional
 * in-line group index and a character position. A Line of int.MaxValue marks a position inside a
 * differing region. A SubGroup of -1 means no group index is used, and a Group of -1 marks the
 * null position. The less-than operator orders positions field by field, and the greater-than
 * operator reuses it with its operands swapped.
 */
namespace RekisaLib.Diff {
    /// <summary>
    /// 複数テキストの共通の位置を表現します。
    /// </summary>
    public struct CommonPos {
        /// <summary>
        /// テキストの判別用の番号。
        /// </summary>
        public int Group;

        /// <summary>
        /// 行位置または、INT32_MAXで差分位置を意味します。
        /// </summary>
        public int Line;

        /// <summary>
        /// 行内でのグループの位置を表現します。行番号が差分を表現している場合は、観念的な行におけるグループの添字です。
        /// </summary>
        public int SubGroup;

        /// <summary>
        /// 文字位置。
        /// </summary>
        public int Pos;

        /// <summary>
        /// 行を指定して生成します。
        /// </summary>
        public static CommonPos MakeBySame(int group, int line, int column) {
            // The column goes into Pos and SubGroup is set to -1, so UseSubGroup is false for
            // positions made here.
            return new CommonPos { Group = group, Line = line, SubGroup = -1, Pos = column };
        }

        /// <summary>
        /// 行、行内グループを指定して生成します。
        /// </summary>
        public static CommonPos MakeBySame(int group, int line, int subGroup, int pos) {
            return new CommonPos { Group = group, Line = line, SubGroup = subGroup, Pos = pos };
        }

        /// <summary>
        /// 行内グループを指定して生成します。
        /// </summary>
        public static CommonPos MakeByDiff(int group, int subGroup, int pos) {
            // Line is set to int.MaxValue, the value that IsInDiff tests for.
            return new CommonPos { Group = group, Line = int.MaxValue, SubGroup = subGroup, Pos = pos };
        }

        public bool IsInDiff {
            get { return this.Line == int.MaxValue; }
        }

        /// <summary>
        /// SubGroupが使われる位置情報であるかどうかを返します。
        /// </summary>
        public bool UseSubGroup {
            get { return this.SubGroup != -1; }
        }

        /// <summary>
        /// 無効なデータかどうかを返します。
        /// </summary>
        public bool IsNull {
            get { return this.Group == -1; }
        }

        public static CommonPos Null {
            get { return new CommonPos { Group = -1, Line = -1, SubGroup = -1, Pos = -1 }; }
        }

        /// <summary>
        /// Compares Group, then Line, then SubGroup, then Pos. Diff positions carry Line =
        /// int.MaxValue, so within one group they sort after every line position: for example, (0,
        /// 5, -1, 3) &lt; (0, int.MaxValue, 0, 0). A SubGroup of -1 sorts before any index of 0 or
        /// more.
        /// </summary>
        public static bool operator <(CommonPos left, CommonPos right) {
            if (left.Group != right.Group)
                return left.Group < right.Group;
            else if (left.Line != right.Line)
                return left.Line < right.Line;
            else if (left.SubGroup != right.SubGroup)
                return left.SubGroup < right.SubGroup;
            else
                return left.Pos < right.Pos;
        }

        public static bool operator >(CommonPos left, CommonPos right) {
            return right < left;
        }
    }
}
