/*
 * Wraps each logical line of a NonReturnLayout into view rows no wider than the space left beside
 * the line numbers. UpdateLayout must run first. It builds lineItems: one entry per row holding
 * its logical line, starting column, length and pixel width, plus a final empty entry for the line
 * past the end. The other members convert between view rows and logical lines or positions through
 * that table, and pass everything else to the base layout, which holds the text and the diff
 * groups.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using RekisaLib.Text;
using QuaveZa;
using QuaveZa.Text;

namespace RekisaLib.TextLayout
{
    public sealed class ReturnLayout : LayoutBase, Layout
    {
        private NonReturnLayout baseLayout;
        /// <summary>
        /// Null until UpdateLayout runs. Its last entry is the sentinel, which LineCount leaves
        /// out.
        /// </summary>
        private LineItem[] lineItems;
        private int width = -1;

        private struct LineItem
        {
            public int LogicalLine;
            public int Column;
            public int Length;
            public int Width;
        }

        public override int LineHeight
        {
            get
            {
                return this.baseLayout.LineHeight;
            }
        }

        public ReturnLayout(NonReturnLayout baseLayout)
        {
            this.baseLayout = baseLayout;
        }

        public int LineCount
        {
            get
            {
                return this.lineItems.Length - 1;
            }
        }

        public int Width
        {
            get { return this.width; }
        }

        public override NonReturnLayout NonReturnLayoutInstance
        {
            get
            {
                return this.baseLayout;
            }
        }

        #region Layout インターフェース

        public void UpdateLayout(int width, Graphics g)
        {
            List<LineItem> list = new List<LineItem>();

            LineItem item = default(LineItem);
            // The width left for text once the line number column is taken off.
            int drawWidth = width - this.baseLayout.LineNumberWidth;

            PixelToStringLength charPos = new PixelToStringLength(g, this.Resource.Font, this.Format);

            for (item.LogicalLine = 0; item.LogicalLine < this.baseLayout.LineCount; item.LogicalLine++)
            {
                item.Column = 0;
                item.Width = this.baseLayout.GetTextWidth(item.LogicalLine);
                // A line that fits takes one row with its full length.
                if (item.Width <= drawWidth)
                {
                    item.Length = this.baseLayout.GetTextLength(item.LogicalLine);
                    list.Add(item);
                    continue;
                }

                String texta = this.baseLayout.GetText(item.LogicalLine);

                int restWidth = item.Width;

                while (texta.Length > 0)
                {
                    // When not even one character fits, one is taken anyway. This makes the loop
                    // always advance, and a very wide character still gets a row of its own.
                    item.Length = charPos.Calc(texta, drawWidth, restWidth);
                    if (item.Length == 0)
                    {
                        item.Length = 1;
                        item.Width = charPos.NextWidth;
                    }
                    else
                    {
                        item.Width = charPos.Width;
                    }
                    list.Add(item);
                    restWidth -= item.Width;
                    texta = texta.Substring(item.Length);
                    item.Column += item.Length;
                }
            }
            // Sentinel row standing for the line after the last one. It lets GetTextLengthEx and
            // LogicalToView read one entry past the last real row.
            item.Column = 0;
            item.Width = 0;
            item.Length = 0;
            item.LogicalLine = this.baseLayout.LineCount;
            list.Add(item);

            lineItems = list.ToArray();
        }

        public String GetText(int line)
        {
            return this.baseLayout.GetText(this.lineItems[line].LogicalLine).Substring(this.lineItems[line].Column, this.lineItems[line].Length);
        }

        public int GetTextLength(int line)
        {
            return lineItems[line].Length;
        }

        /// <summary>
        /// Adds one on the last row of a logical line to count its line break. Continuation rows
        /// have no line break.
        /// </summary>
        public int GetTextLengthEx(int line)
        {
            if (lineItems[line].LogicalLine == lineItems[line + 1].LogicalLine)
            {
                return lineItems[line].Length;
            }
            else
            {
                return lineItems[line].Length + 1;
            }
        }

        public int GetTextWidth(int line)
        {
            return lineItems[line].Width;
        }

        public int ViewToLogical(int line)
        {
            return this.lineItems[line].LogicalLine;
        }

        public IntRange ViewToLogical(IntRange line)
        {
            return IntRange.FromBeginEnd(this.ViewToLogical(line.Index), this.ViewToLogical(line.End));
        }

        public TextPosEx ViewToLogical(TextPos pos)
        {
            TextPosEx result = new TextPosEx(this.lineItems[pos.Line].LogicalLine, pos.Column + this.lineItems[pos.Line].Column, 0);
            if (pos.Column == 0 && pos.Line > 0 && this.lineItems[pos.Line - 1].LogicalLine == result.Line)
            {
                result.Ext = 1;
            }
            return result;
        }

        public int LogicalToView(int line)
        {
            int result = line;
            while (this.lineItems[result].LogicalLine < line)
            {
                result += line - this.lineItems[result].LogicalLine;
            }
            return result;
        }

        public IntRange LogicalToView(IntRange line)
        {
            return IntRange.FromBeginEnd(this.LogicalToView(line.Index), this.LogicalToView(line.End));
        }

        public TextPos LogicalToView(TextPosEx pos)
        {
            pos.Line = this.LogicalToView(pos.Line);

            // With Ext 0, a column equal to the row length stays at the end of that row; with Ext
            // 1 it moves to the start of the next row, which undoes ViewToLogical. With rows of 10
            // and 5, (0,10,0) stays (0,10) and (0,10,1) becomes (1,0).
            if (pos.Ext <= 0)
            {
                while (pos.Column > this.lineItems[pos.Line].Length)
                {
                    pos.Column -= this.lineItems[pos.Line].Length;
                    pos.Line++;
                }
            }
            else
            {
                while (pos.Column >= this.lineItems[pos.Line].Length)
                {
                    pos.Column -= this.lineItems[pos.Line].Length;
                    pos.Line++;
                }
            }

            return pos.Pos;
        }

        public IntRange ViewToDiffGroup_Left(IntRange line)
        {
            return this.baseLayout.ViewToDiffGroup_Left(this.ViewToLogical(line));
        }

        public IntRange ViewToDiffGroup_Right(IntRange line)
        {
            return this.baseLayout.ViewToDiffGroup_Right(this.ViewToLogical(line));
        }

        /// <summary>
        /// Hands the base layout only this row's text and width, so the pixel search stays within
        /// the row.
        /// </summary>
        public int PixelToView(int line, int x, Graphics g)
        {
            return this.baseLayout.PixelToView(this.GetText(line), this.GetTextBlockPosList(g, line), this.lineItems[line].Width, x, g);
        }

        public IntRange PixelToView(int line, IntRange x, Graphics g)
        {
            return this.baseLayout.PixelToView(this.GetText(line), this.GetTextBlockPosList(g, line), this.lineItems[line].Width, x, g);
        }

        #endregion

        protected override void PaintLineNumber(LayoutPaintArgs args)
        {
            // Nothing needs painting when the damaged area starts to the right of the number
            // column.
            if (args.Rect.X > LineNumberWidth)
            {
                return;
            }

            int xBorder = this.LineNumberWidth - (int)this.Resource.LineNumber_Border.Width;
            args.Graphics.DrawLine(this.Resource.LineNumber_Border, new Point(xBorder, args.Rect.Top), new Point(xBorder, args.Rect.Bottom));

            Rectangle rect = new Rectangle(0, args.LineRange.Index * this.LineHeight, xBorder - this.Resource.LineNumber_PaddingRight, LineHeight);
            // Right-to-left direction lines the numbers up against the border side.
            StringFormat format = new StringFormat(StringFormatFlags.DirectionRightToLeft);

            for (int i = args.LineRange.Index; i < args.LineRange.End; i++)
            {
                // Only the first row of each logical line gets a number, counted from one. The i
                // == 0 test keeps the look-back inside the array.
                if (i == 0 || this.lineItems[i].LogicalLine != this.lineItems[i - 1].LogicalLine)
                {
                    args.Graphics.DrawString((this.lineItems[i].LogicalLine + 1).ToString(), this.Resource.Font, this.Resource.LineNumber_Text, rect, format);
                }
                rect.Y += LineHeight;
            }
        }
    }
}
