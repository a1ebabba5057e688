/*
 * Compares expected and actual geometry against a tolerance. Returns null on a pass, or a
 * formatted message listing expected, actual, tolerance and difference.
 */
using System;
using System.Drawing;
using QuaveZa.Drawing;

namespace QuaveZa
{
    internal static class FormsAssertImpl
    {
        public static string AreEqualPoint( PointD expected, PointD actual, double tolerance, string message )
        {
            var differenceF = actual - expected;
            var difference = differenceF.Distance;

            // The comparison is strict: a difference equal to the tolerance fails, and a tolerance
            // of 0 fails even identical points.
            if( difference < tolerance ) return null;

            if( message == null ) message = "値が異なっています。";
            return string.Format( "{4}\n予想値：{0}\n実測値：{1}\n許容値：{2}\n差分値：{3}\n", expected, actual, tolerance, difference, message );
        }



        public static string AreEqualRectangle( RectangleF expected, RectangleF actual, double tolerance, string message )
        {
            float rl = expected.Left - actual.Left;
            float rr = expected.Right - actual.Right;
            float rt = expected.Top - actual.Top;
            float rb = expected.Bottom - actual.Bottom;
            // Takes the root of the summed squared edge differences: expected (0,0,10,10) against
            // actual x 1 with the same size gives √2 ≈ 1.41.
            var difference = Math.Sqrt( rl * rl + rr * rr + rt * rt + rb * rb );

            if( difference < tolerance ) return null;

            if( message == null ) message = "値が異なっています。";
            return string.Format( "{4}\n予想値：{0}\n実測値：{1}\n許容値：{2}\n差分値：{3}\n", expected, actual, tolerance, difference, message );
        }
    }
}
