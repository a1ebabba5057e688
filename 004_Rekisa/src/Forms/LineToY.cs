/*
 * Converts a line number into a pixel Y by scaling it by a line height from a top offset, then
 * truncating.
 */
namespace Rekisa.Forms
{
	public class LineToY
	{
		private double top;
		private double lineHeight;

		public LineToY( double top, double lineHeight )
		{
			this.top = top;
			this.lineHeight = lineHeight;
		}

		public int Calc( int line )
		{
			// 0.5を引くことで、切り詰めたときに切り詰められないようにしています。
			return (int)( this.top + line * this.lineHeight - 0.5 );
		}
	}
}
