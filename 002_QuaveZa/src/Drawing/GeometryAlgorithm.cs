using System;
using System.Drawing;
using QuaveZa.Collections;

namespace QuaveZa.Drawing
{
    /// <summary>
    /// 図形演算のアルゴリズムを提供します。
    /// </summary>
    public static class GeometryAlgorithm
    {
        /// <summary>
        /// Builds a normalized rectangle from two corners in any order; the width is the plain
        /// difference, with no extra pixel.
        /// </summary>
        public static Rectangle PointsToRect( Point pt1, Point pt2 )
        {
            Rectangle rect = new Rectangle();
            if( pt1.X < pt2.X ) { rect.X = pt1.X; rect.Width = pt2.X - pt1.X; }
            else { rect.X = pt2.X; rect.Width = pt1.X - pt2.X; }
            if( pt1.Y < pt2.Y ) { rect.Y = pt1.Y; rect.Height = pt2.Y - pt1.Y; }
            else { rect.Y = pt2.Y; rect.Height = pt1.Y - pt2.Y; }
            return rect;
        }



        /// <summary>
        /// 矩形情報を、線が描かれるべき枠情報へと変換します。
        /// <see cref="Rectangle"/> もしくは <see cref="RectangleF"/> の矩形情報は、
        /// 各座標がピクセル中央の座標＝左上座標+0.5 になるように内容に注意して下さい。
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Rectangle AreaToFrame( Rectangle value )
        {
            // A frame of width w covers w + 1 pixels when drawn, so one is taken off, e.g. 10
            // becomes 9.
            value.Width -= 1;
            value.Height -= 1;
            return value;
        }

        /// <summary>
        /// 線が描かれるべき枠情報を、矩形情報へと変換します。
        /// <see cref="Rectangle"/> もしくは <see cref="RectangleF"/> の矩形情報は、
        /// 各座標がピクセル中央の座標＝左上座標+0.5 になるように内容に注意して下さい。
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static Rectangle FrameToArea( Rectangle value )
        {
            value.Width += 1;
            value.Height += 1;
            return value;
        }



        /// <summary>
        /// 点と線の距離を求めます。
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static double GetDistance_PointToLine( PointD pt1, PointD pt2, PointD pt )
        {
            PointD vec1 = pt2 - pt1;
            PointD vec2 = pt - pt1;
            // A degenerate line falls back to the distance to its single point.
            if( pt1 == pt2 ) return vec2.Distance;
            else return Math.Abs( ( vec1.X * vec2.Y - vec2.X * vec1.Y ) / vec1.Distance );
        }



        /// <summary>
        /// 点と線分の距離を求めます。
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        /// <param name="pt"></param>
        /// <returns></returns>
        public static double GetDistance_PointToLineSegment( PointD pt1, PointD pt2, PointD pt )
        {
            PointD vec = pt2 - pt1;
            PointD vec1 = pt1 - pt;
            double t = PointD.InnerProduct( vec, vec );
            // A zero-length segment is treated as a point.
            if( t == 0 ) return vec1.Distance;
            double s = -( PointD.InnerProduct( vec, vec1 ) / t );
            // Clamping the projection to 0..1 keeps the nearest point on the segment, not past its
            // ends.
            s = Math.Max( s, 0 ); s = Math.Min( s, 1 );
            PointD v = pt1 + vec * s;
            return (v-pt).Distance;
        }

        /// <summary>
        /// 指定の水平線と指定の線が交わる箇所を求めます。
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        /// <param name="y"></param>
        /// <returns></returns>
        public static double GetIntersenction_WithHorizontalLine( PointD pt1, PointD pt2, double y )
        {
            // Swapping X and Y turns the horizontal case into the vertical one; the result is the
            // X coordinate.
            return GetIntersenction_WithVerticalLine( pt1.SwapXY, pt2.SwapXY, y );
        }

        /// <summary>
        /// 指定の垂直線と指定の線が交わる箇所を求めます。
        /// </summary>
        /// <param name="pt1"></param>
        /// <param name="pt2"></param>
        /// <param name="x"></param>
        /// <returns></returns>
        public static double GetIntersenction_WithVerticalLine( PointD pt1, PointD pt2, double x )
        {
            // A vertical line never meets another vertical line at one point, so infinity is
            // returned.
            if( pt1.X == pt2.X ) return double.PositiveInfinity;
            var vec = pt2 - pt1;
            return vec.Y / vec.X * ( x - pt1.X ) + pt1.Y;
        }



        /// <summary>
        /// Empty rectangles are ignored instead of stretching the union out to their position.
        /// </summary>
        public static Rectangle Union( Rectangle l, Rectangle r )
        {
            if( IsEmpty( l ) ) return r;
            if( IsEmpty( r ) ) return l;
            return Rectangle.Union( l, r );
        }

        public static RectangleF Union( RectangleF l, RectangleF r )
        {
            if( IsEmpty( l ) ) return r;
            if( IsEmpty( r ) ) return l;
            return RectangleF.Union( l, r );
        }



        /// <summary>
        /// 指定の矩形情報が空かどうか。
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        public static bool IsEmpty( Rectangle r )
        {
            return IsEmpty( r.Size );
        }

        /// <summary>
        /// 指定の矩形情報が空かどうか。
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        public static bool IsEmpty( RectangleF r )
        {
            return IsEmpty( r.Size );
        }

        /// <summary>
        /// 指定の大きさが空かどうか。
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool IsEmpty( Size s )
        {
            // Zero or negative sizes both count as empty.
            return s.Width <= 0 || s.Height <= 0;
        }

        /// <summary>
        /// 指定の大きさが空かどうか。
        /// </summary>
        /// <param name="s"></param>
        /// <returns></returns>
        public static bool IsEmpty( SizeF s )
        {
            return s.Width <= 0 || s.Height <= 0;
        }
    }
}
