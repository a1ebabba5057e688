/*
 * Debug-only assertions that compare points and rectangles within a tolerance. Each one delegates
 * the comparison to FormsAssertImpl, which returns an error message or null, and calls the
 * inherited Fail only when a message comes back. Because of Conditional("DEBUG"), calls and their
 * argument evaluation disappear from builds without DEBUG.
 */
using System.Drawing;
using QuaveZa.Threading;
using System.Diagnostics;

namespace QuaveZa
{
	public class FormsAssert : Assert
	{
		[Conditional("DEBUG")]
		public static void AreEqualPoint(QuaveZa.Drawing.PointD expected, QuaveZa.Drawing.PointD actual, double tolerance)
		{
			// Passes a null message to the full overload.
			AreEqualPoint(expected, actual, tolerance, null);
		}
		[Conditional("DEBUG")]
		public static void AreEqualPoint(QuaveZa.Drawing.PointD expected, QuaveZa.Drawing.PointD actual, double tolerance, string message)
		{
			string error = FormsAssertImpl.AreEqualPoint(expected, actual, tolerance, message);
			if (error != null) Fail(error);
		}
		[Conditional("DEBUG")]
		public static void AreEqualRectangle(RectangleF expected, RectangleF actual, double tolerance)
		{
			AreEqualRectangle(expected, actual, tolerance, null);
		}
		[Conditional("DEBUG")]
		public static void AreEqualRectangle(RectangleF expected, RectangleF actual, double tolerance, string message)
		{
			string error = FormsAssertImpl.AreEqualRectangle(expected, actual, tolerance, message);
			if (error != null) Fail(error);
		}
	}
}
