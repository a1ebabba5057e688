using System.Drawing;

namespace QuaveZa.Forms.Chart
{
	/// <summary>
	/// One mark on an axis: its value, its label (null for none) and its level (0 is the coarsest).
	/// </summary>
	public class ScaleMarks
	{
		public int Level;
		public string Name;
		public double Value;
	}

	/// <summary>
	/// A mark with the style it is drawn with.
	/// </summary>
	public class ScaleMarksDrawInfo
	{
		public ScaleMarks Marks;
		public ScaleMarksStyle Style;
	}

	/// <summary>
	/// An axis layout that draws nothing.
	/// </summary>
	public class ScaleAreaLayout_Empty : IAxisLayout
	{
		public static readonly IAxisLayout Instance = new ScaleAreaLayout_Empty();
		ScaleAreaLayout_Empty() { }
		public void DrawAxis( Graphics g, Rectangle bounds ) { }
		public void DrawGraph( Graphics g, Rectangle bounds ) { }
	}

	/// <summary>
	/// Maps graph coordinates to view coordinates, one Mapping per axis.
	/// </summary>
	public struct Mapping2D
	{
		public Mapping2D( Mapping x, Mapping y )
		{
			this.X = x;
			this.Y = y;
		}
		public readonly Mapping X;
		public readonly Mapping Y;

		public PointF ToView( PointF value ) { return new PointF( this.X.ToDest( value.X ), this.Y.ToDest( value.Y ) ); }
	}
}
