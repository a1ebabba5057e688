/*
 * Checks whether an encoding writes printable ASCII characters with the same bytes as ASCII, and
 * whether an encoding is in a fixed preamble list.
 */
using System;
using System.Text;
using QuaveZa.Collections;

namespace QuaveZa.Text
{
    public static class EncodingUtility
    {
        public static bool IsCompatibleAscii(Encoding encoding)
        {
            if (encoding == null) throw new ArgumentNullException("encoding");

            // The 94 characters run from '!' to '~'; space and control characters are not tested.
            char[] chars = GetAsciiChars();
            byte[] barr1 = Encoding.ASCII.GetBytes(chars);
            byte[] barr2 = encoding.GetBytes(chars);
            return ListAlgorithm.ListEquals(barr1, barr2);
        }

        private static char[] GetAsciiChars()
        {
            const int blue = 0x7f - 0x21;
            char[] chars = new char[blue];
            for (int i = 0; i < blue; i++)
            {
                chars[i] = (char)('!' + i);
            }
            return chars;
        }

        private static readonly Encoding[] PreambleRequireEncodingList = new Encoding[]
        {
            Encoding.Unicode,
            Encoding.BigEndianUnicode,
        };

        public static bool IsPreambleRequied(this Encoding encoding)
        {
            // Array.IndexOf compares with Equals, so only encodings equal to Encoding.Unicode or
            // Encoding.BigEndianUnicode return true; UTF-8 gives false.
            return Array.IndexOf(PreambleRequireEncodingList, encoding) != -1;
        }
    }
}
