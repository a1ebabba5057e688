/*
 * Counts invalid UTF-8 sequences in a byte stream by tracking how many continuation bytes a lead
 * byte still expects. This state lives in fields, so a sequence split across two calls is checked
 * as one. DerivativeInit resets it. With isFinish, a sequence still open at the end counts as one
 * more invalid.
 */
using System.Text;

namespace QuaveZa.Text.TextDecoders
{
    [TextDecoder]
    public class TextDecoder_UTF8 : TextDecoder
    {
        public TextDecoder_UTF8()
            : base(Encoding.UTF8)
        {
        }

        /// <summary>
        /// leftByte counts the continuation bytes still expected; requireOnBit, when not -1, sets
        /// the minimum 1 &lt;&lt; (6 - requireOnBit) for the first continuation byte's low six
        /// bits.
        /// </summary>
        private int leftByte;
        private int requireOnBit;
        private int ucs4Count;

        protected override void DerivativeInit()
        {
            leftByte = 0;
            ucs4Count = 0;
        }

        protected override int StreamCheck(byte[] streamBuf, int streamOffset, int streamLength, bool isFinish)
        {
            int invalidCount = 0;

            for (int i = 0; i < streamLength; i++)
            {
                byte b = streamBuf[streamOffset + i];
                if (leftByte == 0)
                {
                    requireOnBit = -1;
                    if ((b & 0x80) != 0)
                    {
                        if ((b & 0x40) == 0) // 10xxxxxx
                        {
                            invalidCount++;
                        }
                        else if ((b & 0x20) == 0) // 110xxxxx
                        {
                            // C0 and C1 only encode values below 0x80, so they count as invalid,
                            // yet their continuation byte is still consumed.
                            if (b == 0xC0 || b == 0xC1)
                                invalidCount++;
                            leftByte = 1;
                        }
                        else if ((b & 0x10) == 0) // 1110xxxx
                        {
                            if (b == 0xE0) requireOnBit = 1;
                            leftByte = 2;
                        }
                        else if ((b & 0x08) == 0) // 11110xxx
                        {
                            if (b == 0xF0) requireOnBit = 2;
                            leftByte = 3;
                        }
                        else if ((b & 0x04) == 0) // 111110xx
                        {
                            if (b == 0xF8) requireOnBit = 3;
                            leftByte = 4;
                        }
                        else if ((b & 0x02) == 0) // 1111110x
                        {
                            if (b == 0xFC) requireOnBit = 4;
                            leftByte = 5;
                        }
                        else // 1111111x
                        {
                            invalidCount++;
                        }
                    }
                    if (b > 0xF4)
                        ucs4Count++;
                }
                else if ((b & 0xC0) == 0x80) // 10xxxxxx
                {
                    if (requireOnBit != -1)
                    {
                        // Rejects overlong forms: E0 80 80 sets requireOnBit 1, so the first
                        // continuation byte needs low bits of at least 32; 0x80 has 0, counting
                        // one invalid, and the third byte closes the sequence, so the call returns
                        // 1.
                        if ((b & 0x3f) < (1 << (6 - requireOnBit)))
                            invalidCount++;
                        requireOnBit = -1;
                    }
                    leftByte--;
                }
                else
                {
                    // A byte that isn't a continuation ends the open sequence as invalid and is
                    // not re-read as a lead byte.
                    invalidCount++;
                    leftByte = 0;
                }
            }

            if (isFinish)
            {
                if (leftByte != 0)
                {
                    invalidCount++;
                }
                leftByte = 0;
            }

            return invalidCount;
        }
    }
}
