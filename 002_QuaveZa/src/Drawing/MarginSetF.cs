/*
 * Holds four float margins and grows a rectangle outward by them. The operators combine margin
 * sets field by field or scale them, either by one factor or per axis, with X scaling Left and
 * Right and Y scaling Top and Bottom.
 */
using System.Drawing;
using QuaveZa.Threading;

namespace QuaveZa.Drawing
{
	public struct MarginSetF
	{
		public float Left;
		public float Top;
		public float Right;
		public float Bottom;

		public MarginSetF(float left, float top, float right, float bottom)
		{
			this.Left = left;
			this.Top = top;
			this.Right = right;
			this.Bottom = bottom;
		}
		/// <summary>
		/// Pushes each edge outward by its margin. For example, the rectangle with edges
		/// 10,10,50,50 and margins 1,2,3,4 becomes edges 9,8,53,54; negative margins shrink it
		/// instead.
		/// </summary>
		public RectangleF Apply(RectangleF value)
		{
			return RectangleF.FromLTRB(value.Left - Left, value.Top - Top, value.Right + Right, value.Bottom + Bottom);
		}
		/// <summary>
		/// Zero margins count as valid; any single negative side makes the set invalid.
		/// </summary>
		public bool IsValid
		{
			get { return Left >= 0 && Top >= 0 && Right >= 0 && Bottom >= 0; }
		}
		#region operators

		public static implicit operator MarginSetF(MarginSet value)
		{
			return new MarginSetF(value.Left, value.Top, value.Right, value.Bottom);
		}
		public static MarginSetF operator +(MarginSetF l, MarginSetF r)
		{
			return new MarginSetF(l.Left + r.Left, l.Top + r.Top, l.Right + r.Right, l.Bottom + r.Bottom);
		}
		public static MarginSetF operator -(MarginSetF l, MarginSetF r)
		{
			return new MarginSetF(l.Left - r.Left, l.Top - r.Top, l.Right - r.Right, l.Bottom - r.Bottom);
		}
		public static MarginSetF operator -(MarginSetF value)
		{
			return new MarginSetF(-value.Left, -value.Top, -value.Right, -value.Bottom);
		}
		public static MarginSetF operator *(MarginSetF l, float r)
		{
			return new MarginSetF(l.Left * r, l.Top * r, l.Right * r, l.Bottom * r);
		}
		/// <summary>
		/// X scales the horizontal sides and Y the vertical ones, so (2,3) turns margins 1,1,1,1
		/// into 2,3,2,3.
		/// </summary>
		public static MarginSetF operator *(MarginSetF l, PointF r)
		{
			return new MarginSetF(l.Left * r.X, l.Top * r.Y, l.Right * r.X, l.Bottom * r.Y);
		}
		public static MarginSetF operator /(MarginSetF l, float r)
		{
			return new MarginSetF(l.Left / r, l.Top / r, l.Right / r, l.Bottom / r);
		}
		/// <summary>
		/// Float division by a zero component yields infinity or NaN instead of throwing.
		/// </summary>
		public static MarginSetF operator /(MarginSetF l, PointF r)
		{
			return new MarginSetF(l.Left / r.X, l.Top / r.Y, l.Right / r.X, l.Bottom / r.Y);
		}


		#endregion
	}
}
