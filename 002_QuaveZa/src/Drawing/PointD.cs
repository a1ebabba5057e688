/*
 * Holds a two-dimensional point or vector in doubles, with its length, an axis swap, the inner
 * product and component-wise arithmetic. Equality compares the two coordinates exactly, and the
 * hash combines them with XOR.
 */
using System;

namespace QuaveZa.Drawing
{
	/// <summary>
	/// The double twin of PointI.
	/// </summary>
	public struct PointD
	{
		public double X;
		public double Y;

		public PointD( double x, double y ) { this.X = x; this.Y = y; }

		/// <summary>
		/// The length from the origin. For example, (3, 4) gives 5.
		/// </summary>
		public double Distance { get { return Math.Sqrt( this.X * this.X + this.Y * this.Y ); } }

		public PointD SwapXY { get { return new PointD( this.Y, this.X ); } }

		/// <summary>
		/// For example, (1, 2) and (3, 4) give 1*3 + 2*4 = 11.
		/// </summary>
		public static double InnerProduct( PointD l, PointD r ) { return l.X * r.X + l.Y * r.Y; }

		public override string ToString() { return "{X=" + this.X.ToString() + "," + this.Y.ToString() + "}"; }

		#region equality,hash
		public override bool Equals( object obj ) { return obj is PointD && this == (PointD)obj; }
		/// <summary>
		/// XOR is symmetric, so (1, 2) and (2, 1) share a hash code.
		/// </summary>
		public override int GetHashCode() { return this.X.GetHashCode() ^ this.Y.GetHashCode(); }
		/// <summary>
		/// Exact double comparison. A point with a NaN coordinate is never equal to anything, even
		/// itself.
		/// </summary>
		public static bool operator ==( PointD l, PointD r ) { return l.X == r.X && l.Y == r.Y; }
		public static bool operator !=( PointD l, PointD r ) { return !( l == r ); }
		#endregion

		#region オペレータ
		public static PointD operator +( PointD l, PointD r ) { return new PointD( l.X + r.X, l.Y + r.Y ); }
		public static PointD operator -( PointD l, PointD r ) { return new PointD( l.X - r.X, l.Y - r.Y ); }
		public static PointD operator *( PointD l, double r ) { return new PointD( l.X * r, l.Y * r ); }
		#endregion
	}
}
