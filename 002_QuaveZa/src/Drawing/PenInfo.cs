/*
 * Holds a pen's colour and width as a comparable value that can build a GDI+ Pen and be mixed with
 * another pen. The Blend overloads pass the colours to ColorInfo.Blend and average the widths
 * separately. Equality follows ColorInfo in ignoring alpha.
 */
using System;
using System.Drawing;

namespace QuaveZa.Drawing
{
    /// <summary>
    /// <see cref="Pen"/> の情報。
    /// </summary>
    public struct PenInfo
    {
        /// <summary>
        /// 色情報を取得、設定します。
        /// </summary>
        public ColorInfo Color;

        /// <summary>
        /// 色の太さを取得、設定します。
        /// </summary>
        public float Width;



        public PenInfo(ColorInfo color, float width)
        {
            this.Color = color;
            this.Width = width;
        }

        public PenInfo(Color color, float width)
            : this(new ColorInfo(color), width)
        {
        }



        /// <summary>
        /// 自身の情報と同じペンを取得します。
        /// </summary>
        /// <returns></returns>
        public Pen ToPen()
        {
            // Returns a new Pen on each call, which the caller must dispose; ToColor throws if a
            // channel is outside 0 to 255.
            return new Pen(Color.ToColor(), Width);
        }



        /// <summary>
        /// 左右のペン情報をブレンドしたペン情報を取得します。
        /// </summary>
        /// <param name="l"></param>
        /// <param name="r"></param>
        /// <returns></returns>
        public static PenInfo Blend(PenInfo l, PenInfo r)
        {
            PenInfo result;

            result.Color = ColorInfo.Blend(l.Color, r.Color);
            // Width is a plain mean, so widths 1 and 4 give 2.5, while the colour is weighted by
            // alpha.
            result.Width = (l.Width + r.Width) / 2;

            return result;
        }

        /// <summary>
        /// 左右のペン情報を指定の割合でブレンドしたペン情報を取得します。
        /// </summary>
        /// <remarks>
        /// 各比率にはアルファ値が適応されます。
        /// </remarks>
        /// <param name="l"></param>
        /// <param name="lRate"></param>
        /// <param name="r"></param>
        /// <param name="rRate"></param>
        /// <returns></returns>
        public static PenInfo Blend(PenInfo l, int lRate, PenInfo r, int rRate)
        {
            PenInfo result;

            result.Color = ColorInfo.Blend(l.Color, lRate, r.Color, rRate);
            // Width uses the rates only, not alpha: widths 1 at rate 3 and 5 at rate 1 give (3 +
            // 5) / 4 = 2.
            result.Width = (l.Width * lRate + r.Width * rRate) / (lRate + rRate);

            return result;
        }



        public override int GetHashCode()
        {
            return Color.GetHashCode() ^ Width.GetHashCode();
        }

        public override bool Equals(object obj)
        {
            return (obj is PenInfo) && this.Equals((PenInfo)obj);
        }

        public bool Equals(PenInfo info)
        {
            // Color == ignores alpha, so pens that differ only in colour alpha are equal; Width
            // uses exact float comparison.
            return
                (Width == info.Width)
                && (Color == info.Color);
        }

        public override string ToString()
        {
            // Because the text goes through ToColor, out-of-range channels make ToString throw.
            return "{" + Color.ToColor() + ",Width=" + Width.ToString() + "}";
        }

        public static bool operator ==(PenInfo x, PenInfo y)
        {
            return x.Equals(y);
        }

        public static bool operator !=(PenInfo x, PenInfo y)
        {
            return !x.Equals(y);
        }
    }
}
