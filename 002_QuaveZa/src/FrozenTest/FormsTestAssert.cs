/*
 * Adds geometry assertions to a TestAssert subclass: each overload asks FormsAssertImpl for a
 * failure message and calls the inherited Fail only when one comes back.
 */
namespace FrozenTest
{
    public class FormsTestAssert : TestAssert
    {
        public static void AreEqualPoint( QuaveZa.Drawing.PointD expected, QuaveZa.Drawing.PointD actual, double tolerance )
        {
            // Passing a null message makes FormsAssertImpl use its default text.
            AreEqualPoint( expected, actual, tolerance, null );
        }

        public static void AreEqualPoint( QuaveZa.Drawing.PointD expected, QuaveZa.Drawing.PointD actual, double tolerance, string message )
        {
            string failMessage = QuaveZa.FormsAssertImpl.AreEqualPoint( expected, actual, tolerance, message );
            // A null result means the values were within tolerance, so nothing is reported.
            if( failMessage != null ) Fail( failMessage );
        }



        public static void AreEqualRectangle( System.Drawing.RectangleF expected, System.Drawing.RectangleF actual, double tolerance )
        {
            AreEqualRectangle( expected, actual, tolerance, null );
        }

        public static void AreEqualRectangle( System.Drawing.RectangleF expected, System.Drawing.RectangleF actual, double tolerance, string message )
        {
            string failMessage = QuaveZa.FormsAssertImpl.AreEqualRectangle( expected, actual, tolerance, message );
            if( failMessage != null ) Fail( failMessage );
        }
    }
}
