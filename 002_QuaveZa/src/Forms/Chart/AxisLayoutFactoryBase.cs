/*
 * Base class for axis scale factories. Subclasses supply the mark levels, the marks inside a value
 * range and a sample of the widest label. The base turns these into IAxisLayout objects that draw
 * ticks and labels on an axis strip and grid lines across the graph. GetXLayout and GetYLayout
 * capture a font, a Mapping between values and pixels, and the label extent. On every draw, the
 * Layout converts pixel bounds to a value range through the mapping. It then asks GetDrawInfo for
 * the marks, sorted by level and each paired with a style chosen from the current scale. Null
 * TextBrush and Styles fall back to defaults.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using QuaveZa.Collections;

namespace QuaveZa.Forms.Chart
{
    /// <summary>
    /// IAxisLayoutFactory インターフェイスの定義によるレイアウト公場からなる基本クラスです。
    /// </summary>
    public abstract class AxisLayoutFactoryBase : IAxisLayoutFactory
    {
        #region 定数、static メソッド

        /// <summary>
        /// Used when Styles is null. Entry 0 goes to the finest visible level and draws only a
        /// 3-pixel tick on the axis strip, with no grid line. Entry 1 goes to coarser levels and
        /// also draws a grid line with the Control pen.
        /// </summary>
        static readonly ScaleMarksStyle[] DefaultStyles
            = new ScaleMarksStyle[]{
                new ScaleMarksStyle(null, SystemPens.WindowText, 3f),
                new ScaleMarksStyle(SystemPens.Control, SystemPens.WindowText, 3f),
            };

        #endregion

        #region Layout クラス

        /// <summary>
        /// Drawing state for one axis, built by GetXLayout or GetYLayout. The orientation flag
        /// chooses which coordinate of the bounds is used and which way ticks and labels run.
        /// </summary>
        class Layout : IAxisLayout
        {
            AxisLayoutFactoryBase owner;
            /// <summary>
            /// Label extent along the axis in pixels: the widest label width for X, the font height
            /// for Y. It widens the value range in DrawAxis and decides label visibility in
            /// IsVisibleText.
            /// </summary>
            float maxTextSize;
            Font font;
            Mapping mapping;
            bool isX;

            public Layout(AxisLayoutFactoryBase owner, float maxTextSize, Font font, Mapping mapping, bool isX)
            {
                this.owner = owner;
                this.maxTextSize = maxTextSize;
                this.font = font;
                this.mapping = mapping;
                this.isX = isX;
            }

            public void DrawAxis(Graphics g, Rectangle bounds)
            {
                FloatRange range = ToValueRange(bounds);
                {
                    // The range is widened on each side by one label extent converted into value
                    // units, so a mark just outside the clipped bounds still draws the part of its
                    // label that falls inside. Example: an extent of 40 px at a scale of 2 px per
                    // unit moves Begin back by 20 and adds 40 to the length. With a negative scale
                    // this can leave Begin past End, hence the swap.
                    range.Begin -= maxTextSize / (float)mapping.Scale;
                    range.Length += maxTextSize / (float)mapping.Scale * 2;

                    if (range.Begin > range.End) {
                        range = FloatRange.FromBeginEnd(range.End, range.Begin);
                    }
                }

                // Marks arrive sorted by ascending level, so labels of coarser levels are drawn
                // after, and over, finer ones.
                ScaleMarksDrawInfo[] infos = owner.GetDrawInfo(range, (float)mapping.Scale);
                foreach (ScaleMarksDrawInfo info in infos) {
                    float position = (float)mapping.ToDest(info.Marks.Value);
                    DrawOverrunLine(g, bounds, position, info);
                    DrawText(g, bounds, position, info);
                }
            }

            public void DrawGraph(Graphics g, Rectangle bounds)
            {
                FloatRange range = ToValueRange(bounds);

                if (range.Begin > range.End) {
                    range = FloatRange.FromBeginEnd(range.End, range.Begin);
                }

                ScaleMarksDrawInfo[] infos = owner.GetDrawInfo(range, (float)mapping.Scale);
                // After reversing, grid lines of coarser levels are drawn first and finer ones on
                // top of them.
                Array.Reverse(infos);
                for (int i = 0; i < infos.Length; ++i) {
                    ScaleMarksDrawInfo info = infos[i];

                    PointF begin, end;
                    ToViewLinePoints(bounds, (float)info.Marks.Value, out begin, out end);
                    // A style without a Pen, such as the first default style, leaves its marks
                    // without a grid line.
                    if (info.Style.Pen != null) {
                        g.DrawLine(info.Style.Pen, begin, end);
                    }
                }
            }

            bool IsVisibleText(int level)
            {
                // A level's labels show only when its minimum spacing in pixels exceeds twice the
                // label extent. Example: an extent of 30 px, MinDistance 28 and scale 2 give 56,
                // which is not above 60, so those labels are hidden.
                return maxTextSize * 2 < owner.GetLevels()[level].MinDistance * Math.Abs(mapping.Scale);
            }

            void DrawText(Graphics g, Rectangle bounds, float position, ScaleMarksDrawInfo info)
            {
                if (info.Marks.Name == null) {
                    return;
                }

                if (!IsVisibleText(info.Marks.Level)) {
                    return;
                }

                float textWidth = AxisLayoutFactoryBase.GetTextWidth(
                    g, font, info.Marks.Name);

                PointF textPosition = new PointF();
                // OverrunSize is the longest tick over all styles, so every label sits one pixel
                // beyond that tick whatever its own style. X labels are centred under the tick. Y
                // labels are right-aligned to its left and vertically centred.
                if (this.isX) {
                    textPosition.X = position - textWidth / 2;
                    textPosition.Y = bounds.Top + this.OverrunSize + 1;
                }
                else {
                    textPosition.X = bounds.Right - textWidth - OverrunSize - 1;
                    textPosition.Y = position - Math.Abs(font.Height) / 2f;
                }

                g.DrawString(info.Marks.Name, font, owner.GetTextBrush(), textPosition);
            }

            void DrawOverrunLine(Graphics g, Rectangle bounds, float position, ScaleMarksDrawInfo info)
            {
                if (info.Style.OverrunPen == null) {
                    return;
                }

                PointF begin, end;
                // Ticks start at the edge facing the graph: at the top of the X strip growing
                // down, and at the right of the Y strip growing left.
                if (this.isX) {
                    begin = new PointF(position, bounds.Top);
                    end = new PointF(position, begin.Y + info.Style.OverrunSize);
                }
                else {
                    begin = new PointF(bounds.Right, position);
                    end = new PointF(begin.X - info.Style.OverrunSize, position);
                }

                g.DrawLine(info.Style.OverrunPen, begin, end);
            }

            FloatRange ToValueRange(Rectangle bounds)
            {
                FloatRange range;
                if (this.isX) {
                    range = new FloatRange(bounds.X, bounds.Width);
                }
                else {
                    range = new FloatRange(bounds.Y, bounds.Height);
                }

                // Takes the pixel span along this axis only and converts it to value units through
                // the mapping.
                return this.mapping.ToSrc(range);
            }

            void ToViewLinePoints(Rectangle bounds, float value, out PointF begin, out PointF end)
            {
                value = (float)mapping.ToDest(value);

                // Grid lines cross the whole bounds: vertical for X marks, horizontal for Y marks.
                if (this.isX) {
                    begin = new PointF(value, bounds.Top);
                    end = new PointF(begin.X, bounds.Bottom);
                }
                else {
                    begin = new PointF(bounds.Left, value);
                    end = new PointF(bounds.Right, begin.Y);
                }
            }

            float OverrunSize
            {
                get { return owner.OverrunSize; }
            }
        }

        #endregion

        /// <summary>
        /// Null means SystemBrushes.WindowText. It is read on every label draw, so a change shows
        /// on the next paint.
        /// </summary>
        public Brush TextBrush = null;
        /// <summary>
        /// Null selects DefaultStyles. Index 0 goes to the finest visible level and later entries
        /// to coarser style levels. The last entry is reused once the style levels outnumber the
        /// entries.
        /// </summary>
        public ScaleMarksStyle[] Styles = null;
        /// <summary>
        /// Minimum spacing in pixels that a level needs before GetStylesByScale can take it as the
        /// finest level.
        /// </summary>
        public float ViewMinDistance = 12;

        /// <summary>
        /// 指定した範囲の座標を計算します。
        /// </summary>
        /// <returns>
        /// 座標の配列。
        /// </returns>
        protected abstract ScaleMarks[] GetMarks(FloatRange range, int minLevel);

        /// <summary>
        /// 表示可能なラベルを取得します。
        /// </summary>
        /// <returns>
        /// レベルの配列。
        /// </returns>
        protected abstract ScaleMarkLevel[] GetLevels();

        /// <summary>
        /// 軸の最大の座標の文字列を取得します。
        /// </summary>
        /// <returns>
        /// 軸の最大の座標の文字列。
        /// </returns>
        protected abstract string GetMaxText();

        /// <summary>
        /// 基本レイアウトを取得します。
        /// </summary>
        /// <returns>
        /// IAxisLayoutを実装したインスタンス。
        /// </returns>
        public IAxisLayout GetXLayout(Graphics g, Font font, Mapping mapping)
        {
            // X labels lie side by side, so their extent is the width of the widest sample text.
            float maxTextSize = g.MeasureString(GetMaxText(), font).Width;

            return new Layout(this , maxTextSize, font, mapping, true);
        }

        /// <summary>
        /// Y 軸の基本レイアウトを取得します。
        /// </summary>
        /// <returns>
        /// IAxisLayoutを実装したインスタンス。
        /// </returns>
        public IAxisLayout GetYLayout(Graphics g, Font font, Mapping mapping)
        {
            // Y labels are stacked, so their extent is the font height.
            return new Layout(this, Math.Abs(font.Height), font, mapping, false);
        }

        /// <summary>
        /// X 軸の最少の高さを取得します。
        /// </summary>
        /// <returns>
        /// 最少の高さ。
        /// </returns>
        public int GetXMinHeight(Graphics g, Font font)
        {
            // One text line, plus the longest tick, plus the one-pixel gap that DrawText leaves
            // below the tick.
            return (int)Math.Ceiling(Math.Abs(font.Height) + OverrunSize + 1);
        }

        /// <summary>
        /// Y 軸の最少の幅を取得します。
        /// </summary>
        /// <returns>
        /// 最少の幅。
        /// </returns>
        public int GetYMinWidth(Graphics g, Font font)
        {
            return (int)Math.Ceiling(GetTextWidth(g, font, GetMaxText()) + OverrunSize + 1);
        }

        #region サポートメソッド

        /// <summary>
        /// valueLength に対しての表示ラベルや目安線の情報を IAxisLabelLayoutから
        /// 取得します。
        /// </summary>
        ScaleMarksDrawInfo[] GetDrawInfo(FloatRange range, float scale)
        {
            int minLevel;
            ScaleMarksStyle[] styles = GetStylesByScale(scale, out minLevel);

            ScaleMarks[] marks = GetMarks(range, minLevel);
            // Orders by ascending level, then by descending value within a level. The drawing
            // order in DrawAxis and DrawGraph relies on the level order.
            Array.Sort<ScaleMarks>(marks, (l, r) => {
                int order = l.Level.CompareTo(r.Level);
                if (order != 0) {
                    return order;
                }
                return r.Value.CompareTo(l.Value);
            });

            ScaleMarksDrawInfo[] drawInfos = new ScaleMarksDrawInfo[marks.Length];
            for (int i = 0; i < drawInfos.Length; ++i) {
                drawInfos[i] = new ScaleMarksDrawInfo();
                drawInfos[i].Marks = marks[i];
                // styles holds one entry per level from minLevel upward, so Level minus minLevel
                // indexes it. This requires GetMarks to return no mark below minLevel.
                drawInfos[i].Style = styles[marks[i].Level - minLevel];
            }

            return drawInfos;
        }

        ScaleMarksStyle[] GetStylesByScale(float scale, out int minLevel)
        {
            if (scale == 0)
                throw new ArgumentOutOfRangeException("scale");

            ScaleMarkLevel[] levels = GetLevels();
            ScaleMarksStyle[] styles = this.GetStyles();

            // 表示距離に対しての軸の距離が広ければ、 min から使用し、
            // StyleLevel が次の異なるレベルに進む毎に、styles の次の要素を使います。

            minLevel = levels.Length;
            // minLevel is preset to levels.Length, meaning no level qualifies. With that value
            // GetMarks receives a level past the last one, and the style list stays empty.
            if (styles.Length == 0)
                return EmptyArray<ScaleMarksStyle>.Instance;

            List<ScaleMarksStyle> result = new List<ScaleMarksStyle>();
            int level = 0;
            double distance;
            for (int i = 0; i < levels.Length; ++i) {
                // Only the magnitude of scale counts, so a reversed axis picks the same levels.
                // The first, finest level whose spacing in pixels reaches ViewMinDistance becomes
                // minLevel.
                distance = levels[i].MinDistance * Math.Abs(scale);
                if (distance >= this.ViewMinDistance) {
                    minLevel = i;
                    level = levels[minLevel].StyleLevel;
                    result.Add(styles[0]);
                    break;
                }
            }

            int styleIndex = 0;
            // level keeps the StyleLevel of minLevel, and every coarser level with a different
            // StyleLevel advances styleIndex, up to the last style. Example with the date levels
            // at 1 px per day and ViewMinDistance 12: Day(1) and Day(9) give 1 and 9 px and
            // Month(1) gives 28, so minLevel is 2. The two other month levels get style 0, and the
            // four year levels get style 1, seven entries in all.
            for (int i = minLevel + 1; i < levels.Length; ++i) {
                if (levels[i].StyleLevel != level)
                {
                    if (styleIndex + 1 < styles.Length) {
                        ++styleIndex;
                    }
                }
                result.Add(styles[styleIndex]);
            }
            return result.ToArray();
        }

        float OverrunSize
        {
            get
            {
                // Longest tick over all configured styles, not only those in use at the current
                // scale. As a result the margin size from GetXMinHeight and GetYMinWidth does not
                // change with zoom.
                ScaleMarksStyle[] styles = GetStyles();

                float size = 0;
                foreach (ScaleMarksStyle style in styles) {
                    size = Math.Max(size, style.OverrunSize);
                }
                return size;
            }
        }
        #endregion

        #region メソッドの分散
        private Brush GetTextBrush()
        {
            if (this.TextBrush == null) {
                return SystemBrushes.WindowText;
            }
            else {
                return this.TextBrush;
            }
        }

        private ScaleMarksStyle[] GetStyles()
        {
            if (Styles == null)
            {
                return DefaultStyles;
            }
            else
            {
                return Styles;
            }
        }

        static float GetTextWidth(Graphics g, Font font, string text)
        {
            return g.MeasureString(text, font).Width;
        }
        #endregion
    }
}
