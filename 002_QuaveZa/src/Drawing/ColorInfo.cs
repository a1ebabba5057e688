/*
 * Stores a colour as four plain int channels, converts it to and from System.Drawing.Color, and
 * mixes two colours with alpha-weighted averages. Nothing clamps the channels, so range checks
 * happen only when ToColor hands them to Color.FromArgb. Equality, hashing and the == and !=
 * operators compare R, G and B only, so two values that differ only in alpha are equal.
 */
using System;
using System.Drawing;
using System.Text;

namespace QuaveZa.Drawing
{
    /// <summary>
    /// <see cref="Color"/> の情報。
    /// </summary>
    public struct ColorInfo
    {
        public int R;
        public int G;
        public int B;
        public int A;



        /// <summary>
        /// With three channels, alpha is set to 255, fully opaque.
        /// </summary>
        public ColorInfo( int r, int g, int b )
            : this( r, g, b, 255 )
        {
        }

        public ColorInfo( int r, int g, int b, int a )
        {
            R = r;
            G = g;
            B = b;
            A = a;
        }

        public ColorInfo( Color color )
            : this( color.R, color.G, color.B, color.A )
        {
        }



        /// <summary>
        /// 現時点の情報から <see cref="Color"/> を求めます。
        /// </summary>
        /// <returns></returns>
        public Color ToColor()
        {
            // Color.FromArgb takes alpha first and throws ArgumentException if any channel is
            // outside 0 to 255.
            return Color.FromArgb( A, R, G, B );
        }



        /// <summary>
        /// 左右の色情報を混ぜ合わせた色情報を取得します。
        /// </summary>
        /// <param name="l"></param>
        /// <param name="r"></param>
        /// <returns></returns>
        public static ColorInfo Blend( ColorInfo l, ColorInfo r )
        {
            // The summed alpha divides every weighted channel below. Example: l = (255,0,0,A 255)
            // and r = (0,0,255,A 85) give al = 340, R = 65025 / 340 = 191, B = 21675 / 340 = 63
            // and A = 340 / 2 = 170.
            int al = l.A + r.A;
            ColorInfo result;
            if ( al == 0 )
            {
                // Two colours with zero alpha are averaged without weights.
                result.R = ( l.R + r.R ) / 2;
                result.G = ( l.G + r.G ) / 2;
                result.B = ( l.B + r.B ) / 2;
                result.A = 0;
                return result;
            }
            // Channels are weighted by alpha, so a transparent colour contributes nothing.
            result.R = ( l.R * l.A + r.R * r.A ) / al;
            result.G = ( l.G * l.A + r.G * r.A ) / al;
            result.B = ( l.B * l.A + r.B * r.A ) / al;
            result.A = ( l.A + r.A ) / 2;
            return result;
        }

        /// <summary>
        /// 左右の色情報を指定の割合で混ぜ合わせた色情報を取得します。
        /// </summary>
        /// <remarks>
        /// 各比率にはアルファ値が適応されます。
        /// </remarks>
        /// <param name="l"></param>
        /// <param name="lRate"></param>
        /// <param name="r"></param>
        /// <param name="rRate"></param>
        /// <returns></returns>
        public static ColorInfo Blend( ColorInfo l, int lRate, ColorInfo r, int rRate )
        {
            // Each side weighs its alpha times its rate. Example: l.A = 255 at lRate 1 and r.A = 0
            // at rRate 3 give al = 255 and ar = 0, so R, G and B come wholly from l, while A = 255
            // / 4 = 63.
            int al = l.A * lRate;
            int ar = r.A * rRate;
            int a = al + ar;
            ColorInfo result;
            if ( a == 0 )
            {
                // Two colours with zero alpha are weighted by rate alone.
                result.R = ( l.R * lRate + r.R * rRate ) / ( lRate + rRate );
                result.G = ( l.G * lRate + r.G * rRate ) / ( lRate + rRate );
                result.B = ( l.B * lRate + r.B * rRate ) / ( lRate + rRate );
                result.A = 0;
                return result;
            }
            result.R = ( l.R * al + r.R * ar ) / a;
            result.G = ( l.G * al + r.G * ar ) / a;
            result.B = ( l.B * al + r.B * ar ) / a;
            // Alpha is the rate-weighted mean of the two alphas, using integer division.
            result.A = ( al + ar ) / ( lRate + rRate );
            return result;
        }



        public override int GetHashCode()
        {
            // For channels from 0 to 255, each one gets its own byte, so R 1, G 2, B 3 hash to
            // 0x010203.
            return ( R << 16 ) ^ ( G << 8 ) ^ B;
        }

        public override bool Equals( object obj )
        {
            // A boxed ColorInfo is compared by channels; any other type, and null, is unequal.
            return ( obj is ColorInfo ) && this.Equals( (ColorInfo)obj );
        }

        public bool Equals( ColorInfo info )
        {
            // Alpha is not compared, and GetHashCode leaves it out as well.
            return ( R == info.R ) && ( G == info.G ) && ( B == info.B );
        }

        public override string ToString()
        {
            StringBuilder builder = new StringBuilder();
            // Builds text such as {R=1,G=2,B=3,A=255}; unlike equality, the text includes alpha.
            builder.Append( "{R=" );
            builder.Append( R );
            builder.Append( ",G=" );
            builder.Append( G );
            builder.Append( ",B=" );
            builder.Append( B );
            builder.Append( ",A=" );
            builder.Append( A );
            builder.Append( "}" );
            return builder.ToString();
        }

        public static bool operator ==( ColorInfo x, ColorInfo y )
        {
            return x.Equals( y );
        }

        public static bool operator !=( ColorInfo x, ColorInfo y )
        {
            return !( x.Equals( y ) );
        }
    }
}
