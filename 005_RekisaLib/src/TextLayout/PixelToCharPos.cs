/*
 * Finds which character of a text lies under a horizontal pixel position, using a binary search
 * over measured character offsets. Calc stores the answer in CharPos. After a search it also
 * stores in PixelRange the pixel span from the found character's start to the next one. The
 * returned bool says whether the answer came from a shortcut rather than from the search.
 */
using System.Drawing;
using System;
using QuaveZa;

namespace RekisaLib.TextLayout
{
    public struct PixelToCharPos
    {
        private Graphics g;
        private Font font;
        private StringFormat format;
        private CharacterRange[] ranges;
        private RectangleF layoutRect;
        private int charPos;
        private IntRange pixelRange;

        public PixelToCharPos(Graphics g, Font font, StringFormat format)
        {
            this.g = g;
            this.font = font;
            this.format = format;
            this.ranges = new CharacterRange[1];
            layoutRect = this.layoutRect = new RectangleF(0, 0, float.MaxValue, float.MaxValue);
            this.charPos = -1;
            this.pixelRange = IntRange.FromBeginEnd(-1, -1);
        }

        public bool Calc(String text, float[] blockPosList, int x, int endX)
        {
            return Calc(text, blockPosList, x, 0, 0, endX);
        }

        public bool Calc(String text, float[] blockPosList, int x, int beginChar, int beginX, int endX)
        {
            try
            {
                // Shortcuts: a position at or before the start gives beginChar; a position at or
                // past endX, or nothing after beginChar, gives the text length. PixelRange is left
                // as it was.
                if (x <= beginX)
                {
                    charPos = beginChar;
                    return true;
                }
                else if (x >= endX || beginChar == text.Length)
                {
                    charPos = text.Length;
                    return true;
                }

                int begin = beginChar;
                double xBegin = beginX;
                int end = text.Length;
                double xEnd = endX;

                // The loop keeps xBegin < x <= xEnd. With 10-pixel characters in "abcd", x 25 and
                // endX 40, the middles 2 and then 3 leave begin at 2 and PixelRange at 20..30.
                while (begin + 1 != end)
                {
                    int middle = (begin + end) / 2;
                    double xMiddle = LongStringUtility.MeasureCharacterPos(g, text, blockPosList, middle, font, format);

                    if (xMiddle < x)
                    {
                        begin = middle;
                        xBegin = xMiddle;
                    }
                    else
                    {
                        end = middle;
                        xEnd = xMiddle;
                    }
                }

                charPos = begin;
                this.pixelRange = IntRange.FromBeginEnd((int)xBegin, (int)xEnd);
                return false;
            }
            catch (Exception)
            {
                charPos = 0;
                return true;
            }
        }

        public int CharPos
        {
            get
            {
                return charPos;
            }
        }

        public IntRange PixelRange
        {
            get
            {
                return this.pixelRange;
            }
        }
    }
}
