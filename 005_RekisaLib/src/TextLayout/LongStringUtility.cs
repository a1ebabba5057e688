/*
 * Measures and draws long single-line strings with GDI+ by cutting them into 1024-character
 * blocks. CreateTextBlockPosList measures each full block once, starting at the previous block's
 * right edge, and returns the left x of every block. MeasureString, MeasureCharacterPos and
 * DrawString use that list to jump straight to a block and measure only inside it. Every public
 * method first replaces U+2010 with '-', one character for one, so lengths and indexes stay valid.
 */
using System;
using System.Drawing;
using QuaveZa;

namespace RekisaLib.TextLayout {
    public class LongStringUtility {
        /// <summary>
        /// A shared one-element list {0}, returned for text shorter than one block and used when
        /// measuring inside a single block; callers must not write to it.
        /// </summary>
        private static float[] TextBlockWidthList_Empty = new float[1];

        private const int TextBlockLength = 1024;

        public static float[] CreateTextBlockPosList(
            Graphics g, string text, Font font, StringFormat format
        ) {
            text = NormalizeText(text);
            // n counts the full blocks, and the result has n + 1 entries: entry i is the left x of
            // block i, and entry n is where the trailing partial block starts. For 2500 characters
            // n is 2.
            int n = text.Length / TextBlockLength;
            if (n == 0)
                return TextBlockWidthList_Empty;
            RectangleF rect =new RectangleF(0f, 0f, float.MaxValue, float.MaxValue);
            float[] posList = new float[n + 1];
            posList[0] = 0;
            format.SetMeasurableCharacterRanges(new CharacterRange[] { new CharacterRange(0, TextBlockLength)});
            for (int i = 0; i < n; i++) {
                string buf = text.Substring(i * TextBlockLength, TextBlockLength);
                // The layout box starts at the previous block's right edge, so Right is already an
                // absolute x and becomes the start of the next block.
                RectangleF width = g.MeasureCharacterRanges(buf, font, rect, format)[0].GetBounds(g);
                posList[i + 1] = width.Right;
                rect = RectangleF.FromLTRB(width.Right, rect.Top, rect.Right, rect.Bottom);
            }
            return posList;
        }

        public static int MeasureString(
            Graphics g, string text, float[] blockPosList, Font font, StringFormat format
        ) {
            text = NormalizeText(text);
            int n = text.Length / TextBlockLength;
            // Starts from the left x of the trailing partial block and measures only its
            // characters; for 2500 characters that is blockPosList[2] plus the width of 452
            // characters. An exact multiple of 1024 returns blockPosList[n] itself.
            RectangleF rect = new RectangleF(blockPosList[n], 0f, float.MaxValue, float.MaxValue);
            text = text.Substring(n * TextBlockLength);
            if (text.Length != 0) {
                format.SetMeasurableCharacterRanges(new CharacterRange[] { new CharacterRange(0, text.Length) });
                RectangleF width = g.MeasureCharacterRanges(text, font, rect, format)[0].GetBounds(g);
                rect = RectangleF.FromLTRB(width.Right, rect.Top, rect.Right, rect.Bottom);
            }
            return (int)rect.Left;
        }

        public static IntRange MeasureCharacterRange(
            Graphics g, string text, float[] blockPosList, IntRange x, Font font, StringFormat format
        ) {
            text = NormalizeText(text);
            // Index and End are character offsets; MeasureCharacterPos turns each into an x
            // position.
            return IntRange.FromBeginEnd(
                (int)MeasureCharacterPos(g, text, blockPosList, x.Index, font, format),
                (int)MeasureCharacterPos(g, text, blockPosList, x.End, font, format)
            );
        }

        public static float MeasureCharacterPos(
            Graphics g, string text, float[] blockPosList, int x, Font font, StringFormat format
        ) {
            text = NormalizeText(text);
            try {
                // Splits x into block n and the offset x - n*1024, then measures the first offset
                // characters of that block from its cached left edge; x = 1500 measures 476
                // characters from blockPosList[1]. Any exception yields 0.
                int n = x / TextBlockLength;
                RectangleF rect = new RectangleF(blockPosList[n], 0f, float.MaxValue, float.MaxValue);
                int p = n * TextBlockLength;
                x -= p;
                if (x != 0) {
                    string buf = text.Substring(p, Math.Min(text.Length - p, TextBlockLength));
                    format.SetMeasurableCharacterRanges(new CharacterRange[] { new CharacterRange(0, x) });
                    RectangleF width = g.MeasureCharacterRanges(buf, font, rect, format)[0].GetBounds(g);
                    rect = RectangleF.FromLTRB(width.Right, rect.Top, rect.Right, rect.Bottom);
                }
                return rect.Left;
            } catch (System.Exception) {
                return 0;
            }
        }

        /// <summary>
        /// 指定する文字列の複数の表示幅を一括計算します。
        /// 文字列の途中で改行や折り返しがあると、正しく計測できません。
        /// </summary>
        /// <param name="xList">
        /// 各位置の表示幅を格納する配列を指定します。
        /// 1024字単位でのみキャッシュした結果を格納することが可能なので、
        /// この位置を横断しているときなどはあとから補完が必要です。
        /// </param>
        /// <param name="blockPosList">
        /// 計算済みの先頭1024字単位での各位置の表示幅。
        /// </param>
        public static void MeasureCharacterPosList(
            Graphics g, string text, float[] blockPosList, int width, int[] xList, Font font, StringFormat format
        ) {
            text = NormalizeText(text);
            try {
                // On entry xList holds character indexes; on return it holds pixel x positions.
                // Entries are grouped by the block their index falls in. When the block changes,
                // the collected group is measured against the current block, and rect then moves
                // across each following block by measuring it. Reaching the trailing partial block
                // ends the outer loop, and the final call measures all remaining entries against
                // that block. Any exception zeroes the whole xList.
                RectangleF rect = new RectangleF(0f, 0f, float.MaxValue, float.MaxValue);
                int currentBlock = 0;
                int currentListBegin = 0;
                string buf = text;
                if (text.Length > TextBlockLength)
                    buf = text.Substring(0, TextBlockLength);
                for (int i = 0; i < xList.Length; i++) {
                    int xBlock = (int)xList[i] / TextBlockLength;
                    if (currentBlock != xBlock) {
                        MeasureCharacterPosList_Impl(
                            g, buf, currentBlock * TextBlockLength, rect.Left,
                            xList, currentListBegin, i - currentListBegin, font, format
                        );
                        currentListBegin = i;
                        format.SetMeasurableCharacterRanges(new CharacterRange[] { new CharacterRange(0, TextBlockLength) });
                        while (currentBlock < xBlock) {
                            RectangleF blockWidth = g.MeasureCharacterRanges(buf, font, rect, format)[0].GetBounds(g);
                            rect = RectangleF.FromLTRB(blockWidth.Right, rect.Top, rect.Right, rect.Bottom);
                            currentBlock++;
                            if (currentBlock == text.Length / TextBlockLength) {
                                buf = text.Substring(currentBlock * TextBlockLength);
                                i = xList.Length;
                            } else
                                buf = text.Substring(currentBlock * TextBlockLength, TextBlockLength);
                        }
                    }
                }
                MeasureCharacterPosList_Impl(
                    g, buf, currentBlock * TextBlockLength, rect.Left,
                    xList, currentListBegin, xList.Length - currentListBegin, font, format
                );
            } catch (System.Exception) {
                for (int i = 0; i < xList.Length; i++)
                    xList[i] = 0;
            }
        }

        private static void MeasureCharacterPosList_Impl(
            Graphics g, string text, int xBaseIn, float xBaseOut, int[] xList, int xListIndex, int xListLength,
            Font font, StringFormat format
        ) {
            // GDI+ accepts at most 32 measurable ranges per call, so positions are measured in
            // batches of 32 ranges that all start at character 0. Each range's length is the
            // position minus xBaseIn, the block's first character index, and each right edge plus
            // xBaseOut becomes an absolute x. Zero entries are left out of the batches. When fewer
            // than 32 entries remain, MeasureCharacterPos measures them one at a time.
            int n = 32;
            CharacterRange[] range = new CharacterRange[n];
            RectangleF rect = new RectangleF(0f, 0f, float.MaxValue, float.MaxValue);
            for (int i = 0; i < n; i++)
                range[i].First = 0;
            int listBegin;
            int listEnd = xListIndex + xListLength;
            int end;
            int listTemp;
            for (listBegin = xListIndex; ; ) {
                end = 0;
                for (listTemp = listBegin; end < n && listTemp < listEnd; listTemp++)
                    if (xList[listTemp] != 0) {
                        range[end].Length = xList[listTemp] - xBaseIn;
                        end++;
                    }
                if (end != n)
                    break;
                format.SetMeasurableCharacterRanges(range);
                System.Drawing.Region[] regionList = g.MeasureCharacterRanges(text, font, rect, format);
                end = 0;
                for (listTemp = listBegin; end < n; listTemp++)
                    if (xList[listTemp] != 0) {
                        xList[listTemp] = (int)(xBaseOut + regionList[end].GetBounds(g).Right);
                        end++;
                    }
                listBegin = listTemp;
            }
            for (listTemp = listBegin; listTemp < listEnd; listTemp++)
                xList[listTemp] = (int)(xBaseOut + MeasureCharacterPos(g, text, TextBlockWidthList_Empty, xList[listTemp] - xBaseIn, font, format));
        }

        public static void DrawString(
            Graphics g, string text, float[] blockPosList, Font font, StringFormat format,
            Brush brush, RectangleF rect) {
            text = NormalizeText(text);
            RectangleF clip = g.ClipBounds;
            int n = text.Length / TextBlockLength;
            for (int i = 0; i < n; i++) {
                // Only blocks whose span from blockPosList[i] to blockPosList[i+1] overlaps the
                // clip's horizontal extent are drawn; the rest are skipped.
                if (clip.Left <= blockPosList[i + 1] && blockPosList[i] <= clip.Right) {
                    // Drawn at a point, so the text is neither clipped nor wrapped (libgdiplus
                    // draws nothing into a layout box with huge edges).
                    PointF outPos = new PointF(rect.Left + blockPosList[i], rect.Top);
                    string buf = text.Substring(i * TextBlockLength, TextBlockLength);
                    g.DrawString(buf, font, brush, outPos, format);
                }
            }
            // The trailing partial block, which may be empty, is drawn when it starts left of the
            // clip's right edge.
            if (blockPosList[n] <= clip.Right) {
                PointF outPos = new PointF(rect.Left + blockPosList[n], rect.Top);
                string buf = text.Substring(n * TextBlockLength);
                g.DrawString(buf, font, brush, outPos, format);
            }
        }

        private static string NormalizeText(string value) {
            return value.Replace('\u2010', '-');
        }
    }
}
