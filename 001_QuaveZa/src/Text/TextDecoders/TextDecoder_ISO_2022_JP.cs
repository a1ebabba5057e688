/*
 * Scores how badly a byte stream fits ISO-2022-JP by counting bytes that break its rules, keeping
 * state across calls so the stream can arrive in chunks. It follows escape sequences to know the
 * current character set and its block size, and counts 8-bit bytes, control bytes outside ASCII,
 * cut characters and unknown escapes. At the finish it also counts a cut last character and a
 * stream not ending in ASCII. DerivativeInit resets the state to ASCII.
 */
using System.Text;

namespace QuaveZa.Text.TextDecoders
{
    /// <summary>ISO-2022-JP 文字コード用。</summary>
    [TextDecoder]
    public class TextDecoder_ISO_2022_JP
        : TextDecoder
    {
        /// <summary>作成する。</summary>
        public TextDecoder_ISO_2022_JP()
            : base(Encoding.GetEncoding("iso-2022-jp"))
        {
        }



        protected override void DerivativeInit()
        {
            this.charsetStatus = CharsetStatus.Ascii;
            this.escapeBuf = new byte[2];
            this.byteIndex = 0;
            this.escapeCount = 0;
            this.halfKanaCount = 0;
        }

        /// <summary>
        /// Several names share a value, so JIS X 0201 Roman is handled as Byte1 and both JIS X 0208
        /// sets as Byte2.
        /// </summary>
        enum CharsetStatus
        {
            Escape = 0,
            Unknown,
            Ascii,
            Byte1,
            JIS_X_0201_Roman = Byte1,
            Byte2,
            JIS_X_0208_1978 = Byte2,
            JIS_X_0208_1983 = Byte2,
        }

        /// <summary>
        /// Escape and Unknown give int.MaxValue, so a remainder taken in those states equals
        /// byteIndex itself.
        /// </summary>
        int CharsetToBlockSize(CharsetStatus status)
        {
            switch (status)
            {
                case CharsetStatus.Ascii: return 1;
                case CharsetStatus.Byte1: return 1;
                case CharsetStatus.Byte2: return 2;
                default: return int.MaxValue;
            }
        }

        protected override int StreamCheck(byte[] streamBuf, int streamOffset, int streamLength, bool isFinish)
        {
            int answer = 0;

            for (int i = 0; i < streamLength; i++)
            {
                byte b = streamBuf[streamOffset + i];

                if (b == 0x1b)
                {
                    // An escape cutting into a two-byte character adds the bytes of the cut
                    // character; in one-byte states the remainder is 0, and in Unknown every byte
                    // since the bad escape counts.
                    answer += this.byteIndex % this.CharsetToBlockSize(this.charsetStatus);
                    this.byteIndex = 0;
                    this.charsetStatus = CharsetStatus.Escape;
                }
                else if (this.charsetStatus == CharsetStatus.Escape)
                {
                    // byteIndex is 1 for the first byte after ESC and 2 for the second, so the two
                    // escape bytes fill escapeBuf in order.
                    this.escapeBuf[this.byteIndex - 1] = b;
                    if (this.byteIndex == 2)
                    {
                        if (this.escapeBuf[0] == '(')
                        {
                            if (this.escapeBuf[1] == 'B')
                            {
                                this.charsetStatus = CharsetStatus.Ascii;
                            }
                            else if (this.escapeBuf[1] == 'J')
                            {
                                this.charsetStatus = CharsetStatus.Byte1;
                            }
                        }
                        else if (this.escapeBuf[0] == '$')
                        {
                            if (this.escapeBuf[1] == '@')
                            {
                                this.charsetStatus = CharsetStatus.Byte2;
                            }
                            else if (this.escapeBuf[1] == 'B')
                            {
                                this.charsetStatus = CharsetStatus.Byte2;
                            }
                        }

                        // Still Escape means the sequence was not ESC ( B, ESC ( J, ESC $ @ or ESC
                        // $ B; both bytes count and the set becomes Unknown.
                        if (this.charsetStatus == CharsetStatus.Escape)
                        {
                            answer += this.byteIndex;
                            this.charsetStatus = CharsetStatus.Unknown;
                        }
                        else
                        {
                            this.escapeCount++;
                        }
                        // -1 so that the increment below starts the next character at 0, keeping
                        // escape bytes out of character counts.
                        this.byteIndex = -1;
                    }
                }
                else if (this.charsetStatus != CharsetStatus.Ascii && b < 0x21)
                {
                    // Control bytes other than ESC count in every state except ASCII and Escape.
                    answer++;
                }

                if (b > 0x7e)
                {
                    // In ASCII, bytes 0xA1 to 0xDF are tallied in halfKanaCount and count as
                    // errors only until a known escape has been seen; any other byte above 0x7E
                    // always counts.
                    if (this.charsetStatus == CharsetStatus.Ascii && 0xa1 <= b && b <= 0xdf)
                    {
                        this.halfKanaCount++;
                        if (this.escapeCount == 0)
                        {
                            answer++;
                        }
                    }
                    else
                    {
                        answer++;
                    }
                }

                this.byteIndex++;
            }

            if (isFinish)
            {
                // A cut character counts, and a stream not back in ASCII adds 1: for ESC $ B
                // followed by two bytes with no return, 2 % 2 gives 0, plus 1 for the state.
                answer += this.byteIndex % this.CharsetToBlockSize(this.charsetStatus);
                this.byteIndex = 0;

                if (this.charsetStatus != CharsetStatus.Ascii)
                {
                    answer++;
                    this.charsetStatus = CharsetStatus.Ascii;
                }
            }

            return answer;
        }



        CharsetStatus charsetStatus;
        byte[] escapeBuf;
        int byteIndex;
        int escapeCount;
        int halfKanaCount;
    }
}
