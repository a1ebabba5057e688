/*
 * Scores how well bytes fit Shift_JIS by counting the bytes that break its lead and trail byte
 * rules. StreamCheck may be called on successive chunks, because isSecondByte carries a pending
 * lead byte from one call to the next. DerivativeInit clears that flag and unusedCount. Each call
 * returns the errors found in its chunk, and unusedCount tallies lead bytes above 239.
 */
namespace QuaveZa.Text.TextDecoders
{
    using System.Text;

    [TextDecoder]
    public class TextDecoder_ShiftJIS : TextDecoder
    {
        private bool isSecondByte;
        private int unusedCount;

        public TextDecoder_ShiftJIS()
            : base(Encoding.GetEncoding("shift_jis"))
        {
        }

        protected override void DerivativeInit()
        {
            isSecondByte = false;
            unusedCount = 0;
        }

        protected override int StreamCheck(byte[] streamBuf, int streamOffset, int streamLength, bool isFinish)
        {
            int errorCount = 0;

            for (int sIndex = 0; sIndex < streamLength; sIndex++)
            {
                byte value = streamBuf[streamOffset + sIndex];

                // The byte after a lead byte is taken as its trail whether valid or not, so one
                // bad pair adds at most one error.
                if (isSecondByte)
                {
                    // 表(2)
                    // 2バイト目 400x(64-252) -----------------
                    if (value < 64 || 252 < value || value == 127)
                    {
                        errorCount++;
                    }
                    isSecondByte = false;
                }
                else if (value > 127)
                {
                    // 1B8行
                    if (value == 128)
                    {
                        errorCount++;

                        // 表(1)
                        // 1バイト目 400x(129-159, 224-252) ---------
                    }
                    else if (value <= 159)
                    {
                        isSecondByte = true;
                    }
                    else if (value == 160)
                    {
                        errorCount++;
                    }
                    else if (value > 223)
                    {
                        if (value <= 252)
                        {
                            isSecondByte = true;
                            // Lead bytes from 240 to 252 are accepted but counted in unusedCount
                            // instead of as errors.
                            if (value > 239)
                            {
                                unusedCount++;
                            }
                        }
                        else
                        {
                            errorCount++;
                        }
                    }
                }
            }

            // On the final chunk, a lead byte with no trail counts as one error.
            if (isFinish && isSecondByte)
            {
                errorCount++;
                isSecondByte = false;
            }

            return errorCount;
        }
    }
}
