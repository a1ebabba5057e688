/*
 * Holds a polyline's points and draws them. Each point's value is converted to view coordinates
 * through the given Mapping2D, consecutive points are joined with a pen, and each point's shape is
 * then drawn at its position. Bounds is the smallest rectangle enclosing all point values.
 * Assigning a new Points array raises BoundsChanged, but editing elements in place does not.
 */
using System;
using System.Drawing;
using System.Linq;
using QuaveZa.Collections;
using System.Runtime.CompilerServices;

namespace QuaveZa.Forms.Chart
{
	/// <summary>
	/// 折れ線グラフのデータソースを表すクラスです。
	/// </summary>
	public class SequentialLineGraph : IGraph, IViewSource
	{
		GraphPoint[] points = EmptyArray<GraphPoint>.Instance;
		public GraphPoint[] Points
		{
			get { return points; }
			set
			{
				points = value;
				if (BoundsChanged != null) BoundsChanged(this, EventArgs.Empty);
			}
		}

		public string Name;
		public Pen Pen;
		public object Tag;
		public float UILineWidth = 3f;

		public void Draw(Graphics g, Rectangle drawBounds, Mapping2D coordinate)
		{
			PointF[] vs = new PointF[Points.Length];
			for (int i = 0; i < vs.Length; i++)
			{
				vs[i] = coordinate.ToView(Points[i].Value);
			}
			Pen p = Pen;
			// Falls back to the system text pen when no Pen is set.
			if (p == null) p = SystemPens.WindowText;
			// DrawLines needs at least two points, so a single point is drawn only by its shape.
			if (vs.Length >= 2) g.DrawLines(p, vs);

			for (int i = 0; i < vs.Length; i++)
			{
				Points[i].Shape.Draw(vs[i]);
			}
		}
		public RectangleF Bounds
		{
			get
			{
				if (Points.Length == 0) return RectangleF.Empty;
				else
				{
					// Starts from a zero-size rectangle at the first point so that the origin is
					// not included. For example, points (1,2) and (3,5) give X=1, Y=2, width 2,
					// height 3.
					RectangleF r = new RectangleF(points[0].Value, new Size());
					foreach (var v in points)
					{
						r = RectangleF.Union(r, new RectangleF(v.Value, new Size()));
					}
					return r;
				}
			}
		}
		public event EventHandler BoundsChanged;
	}
	/// <summary>
	/// グラフの点と、表示方法を表します。
	/// </summary>
	public class GraphPoint
	{
		public PointF Value = PointF.Empty;
		public IGraphPointShape Shape = GraphPointShage_Empty.Instance;
		public object Tag;
		public GraphPoint(PointF value)
		{
			this.Value = value;
		}
	}
	/// <summary>
	/// 何も表示しないグラフの点形状を表します。
	/// </summary>
	public class GraphPointShage_Empty : IGraphPointShape
	{
		/// <summary>
		/// A shared stateless instance, used as the default shape of every GraphPoint.
		/// </summary>
		public static readonly IGraphPointShape Instance = new GraphPointShage_Empty();
		GraphPointShage_Empty() { }
		public void Draw(PointF position) { }
		public float UISize { get { return 0; } }
	}
}
