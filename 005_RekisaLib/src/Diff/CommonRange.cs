/*
 * Pairs two CommonPos values as the begin and end of a range across the compared texts. The
 * one-argument constructor makes a range whose ends coincide, and only Begin decides whether the
 * range is null.
 */
namespace RekisaLib.Diff {
    /// <summary>
    /// 複数テキストの共通の範囲を表現します。
    /// </summary>
    public struct CommonRange {
        public CommonPos Begin;

        public CommonPos End;

        public CommonRange(CommonPos pos) {
            this.Begin = pos;
            this.End = pos;
        }

        public CommonRange(CommonPos begin, CommonPos end) {
            this.Begin = begin;
            this.End = end;
        }

        /// <summary>
        /// 無効なデータかどうかを返します。
        /// </summary>
        public bool IsNull {
            get { return this.Begin.IsNull; }
        }

        public static CommonRange Null {
            get { return new CommonRange(CommonPos.Null); }
        }
    }
}
