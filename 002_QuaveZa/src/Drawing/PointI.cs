using System;
using System.Drawing;

namespace QuaveZa.Drawing
{
	/// <summary>
	/// 整数座標を表します。
	/// </summary>
	public struct PointI
	{
		/// <summary>
		/// X座標
		/// </summary>
		public int X;
		/// <summary>
		/// Y座標
		/// </summary>
		public int Y;

		/// <summary>
		/// 整数座標構造体を生成します。
		/// </summary>
		public PointI( int x, int y ) { this.X = x; this.Y = y; }

		/// <summary>
		/// 点の距離を返します。
		/// </summary>
		public double Distance { get { return Math.Sqrt( this.Distance2 ); } }

		/// <summary>
		/// 点の距離(2乗)を返します。
		/// </summary>
		public double Distance2 { get { return this.X * this.X + this.Y * this.Y; } }

		/// <summary>
		/// 値を表現する文字列を返します。
		/// </summary>
		public override string ToString() { return "{X=" + this.X.ToString() + "," + this.Y.ToString() + "}"; }


		#region equality,hash
		/// <summary>
		/// Objectが等しいかどうかを判定します。
		/// </summary>
		public override bool Equals( object obj ) { return obj is PointI && this == (PointI)obj; }
		/// <summary>
		/// ハッシュ値を返します。
		/// </summary>
		public override int GetHashCode() { return this.X.GetHashCode() ^ this.Y.GetHashCode(); }
		/// <summary>
		/// 値が等しいかどうかを比較します。
		/// </summary>
		public static bool operator ==( PointI l, PointI r ) { return l.X == r.X && l.Y == r.Y; }
		/// <summary>
		/// 値が異なるかどうかを比較します。
		/// </summary>
		public static bool operator !=( PointI l, PointI r ) { return !( l == r ); }
		#endregion

		#region オペレータ
		/// <summary>
		/// 2点の値を足し合わせた値を返します。
		/// </summary>
		public static PointI operator +( PointI l, PointI r ) { return new PointI( l.X + r.X, l.Y + r.Y ); }
		/// <summary>
		/// 値から逆の値を返します。
		/// </summary>
		public static PointI operator -( PointI value ) { return new PointI( -value.X, -value.Y ); }
		/// <summary>
		/// 2点の値を引いた値を返します。
		/// </summary>
		public static PointI operator -( PointI l, PointI r ) { return new PointI( l.X - r.X, l.Y - r.Y ); }
		/// <summary>
		/// 座標の値を返します。
		/// X, Yを それぞれ2倍すると4倍になるわけではありません。
		/// </summary>
		public static PointI operator *( PointI l, int r ) { return new PointI( l.X * r, l.Y * r ); }
		/// <summary>
		/// 座標の値を返します。
		/// X, Yを それぞれ2倍すると4倍になるわけではありません。
		/// </summary>
		public static PointI operator *( int l, PointI r ) { return r * l; }
		/// <summary>
		/// 値同士を互いの比で大きくした値を返します。
		/// </summary>
		public static PointI operator *( PointI l, PointI r ) { return new PointI( l.X * r.X, l.Y * r.Y ); }
		/// <summary>
		/// 座標の値を返します。
		/// X, Yを それぞれ1/2すると1/4になるわけではありません。
		/// </summary>
		public static PointI operator /( PointI l, int r ) { return new PointI( l.X / r, l.Y / r ); }
		#endregion
		#region キャスト
		/// <summary>
		/// <see cref="Point"/>型に変換する。
		/// </summary>
		public static implicit operator Point( PointI pt ) { return new Point( pt.X, pt.Y ); }
		/// <summary>
		/// <see cref="PointF"/>型に変換する。
		/// </summary>
		public static implicit operator PointF( PointI pt ) { return new PointF( (float) pt.X, (float) pt.Y ); }
		/// <summary>
		/// <see cref="PointI"/>に変換する。
		/// </summary>
		public static implicit operator PointI( Point pt ) { return new PointI( pt.X, pt.Y ); }
		/// <summary>
		/// <see cref="PointI"/>に変換する。
		/// キャスト時に切り捨てが起こる
		/// </summary>
		public static explicit operator PointI( PointF pt ) { return new PointI( (int) pt.X, (int) pt.Y ); }
	#endregion
	}
}
