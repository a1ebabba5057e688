/*
 * Holds chart scale-mark settings as plain data mapped to XML elements and attributes.
 * ScaleMarkLevel pairs a minimum distance with a style level, and ScaleMarksStyle groups a main
 * pen, an overrun pen and an overrun length. Neither class computes anything, and ToString hands
 * off to BasicUtility.MemberToString.
 */
using System.Drawing;

using QuaveZa;
using QuaveZa.Xml;

namespace QuaveZa.Forms.Chart
{
	[XElement( "scmlevel" )]
	public class ScaleMarkLevel
	{
		[XAttribute( "dist" )]	public float	MinDistance	= 0.0F;
		[XAttribute( "style" )]	public int		StyleLevel	= 0;

		public ScaleMarkLevel() { }
		public ScaleMarkLevel( float minDistance, int styleLevel )
		{
			MinDistance	= minDistance;
			StyleLevel	= styleLevel;
		}
	}

	[XElement( "scmstyle" )]
	public class ScaleMarksStyle
	{
		[XElement( "pen" )]
		public Pen	Pen;
		[XAttribute( "overLen" )]
		public float	OverrunSize;
		[XElement( "overpen" )]
		public Pen	OverrunPen;

		public ScaleMarksStyle() { }
		public ScaleMarksStyle( Pen pen, Pen overrunPen, float overrunSize )
		{
			Pen				= pen;
			OverrunPen		= overrunPen;
			OverrunSize		= overrunSize;
		}
		public override string ToString()
		{
			return BasicUtility.MemberToString( this );
		}
	}
}
