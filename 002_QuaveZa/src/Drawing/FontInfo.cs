/*
 * Captures the settings needed to rebuild a GDI+ Font as a comparable value, and adds a wrapper
 * that chooses between such a custom font and a font the caller supplies. FromFont reads the
 * settings out of an existing Font and ToFont builds a new one from them, turning any construction
 * failure into CreateFontFailedException. Both structs compare field by field and hash every field
 * they compare.
 */
using System;
using System.Drawing;

namespace QuaveZa.Drawing
{
    /// <summary>
    /// フォント生成に失敗したときの例外。
    /// </summary>
    public class CreateFontFailedException : Exception
    {
        /// <summary>
        /// Keeps the original failure as InnerException under a fixed message, so callers catch one
        /// exception type whatever the Font constructor threw.
        /// </summary>
        public CreateFontFailedException( Exception innerException )
            : base( "フォントの生成に失敗しました。", innerException )
        {
        }
    }



    /// <summary>
    /// <see cref="Font"/> の情報。
    /// </summary>
    public struct FontInfo
    {
        public string FamilyName;
        public float EmSize;
        public FontStyle Style;
        public GraphicsUnit Unit;
        public byte CharSet;
        public bool VerticalFont;



        /// <summary>
        /// 自身と同じ情報のフォントを取得します。
        /// </summary>
        /// <returns></returns>
        public Font ToFont()
        {
            try
            {
                // The family is passed by name, and every call returns a new Font that the caller
                // must dispose.
                return new Font( FamilyName, EmSize, Style, Unit, CharSet, VerticalFont );
            }
            catch( Exception ex )
            {
                throw new CreateFontFailedException( ex );
            }
        }



        /// <summary>
        /// 指定のフォントから <see cref="FontInfo"/> を生成します。
        /// </summary>
        /// <param name="font"></param>
        /// <returns></returns>
        public static FontInfo FromFont( Font font )
        {
            // Copies the family name rather than the FontFamily object, along with the GDI charset
            // and vertical flag, so ToFont can rebuild an equivalent font.
            return new FontInfo
            {
                FamilyName = font.FontFamily.Name,
                EmSize = font.Size,
                Style = font.Style,
                Unit = font.Unit,
                CharSet = font.GdiCharSet,
                VerticalFont = font.GdiVerticalFont,
            };
        }



        public override bool Equals( object obj )
        {
            return ( obj is FontInfo ) && this.Equals( (FontInfo)obj );
        }

        public bool Equals( FontInfo info )
        {
            // EmSize uses exact float equality, and FamilyName uses ordinal, case-sensitive string
            // equality.
            return
                ( FamilyName == info.FamilyName )
                && ( EmSize == info.EmSize )
                && ( Style == info.Style )
                && ( Unit == info.Unit )
                && ( CharSet == info.CharSet )
                && ( VerticalFont == info.VerticalFont );
        }

        /// <summary>
        /// A default instance has a null FamilyName, which hashes as zero.
        /// </summary>
        public override int GetHashCode()
        {
            return ( FamilyName == null ? 0 : FamilyName.GetHashCode() )
                ^ EmSize.GetHashCode()
                ^ Style.GetHashCode()
                ^ Unit.GetHashCode()
                ^ CharSet.GetHashCode()
                ^ VerticalFont.GetHashCode();

        }

        public static bool operator ==( FontInfo l, FontInfo r )
        {
            return l.Equals( r );
        }

        public static bool operator !=( FontInfo l, FontInfo r )
        {
            return !( l.Equals( r ) );
        }
    }



    /// <summary>
    /// OSデフォルトフォントを使用するかどうかを含めたフォント情報。
    /// </summary>
    public struct FontInfoEx
    {
        public bool UseCustomFont;
        public FontInfo CustomFontInfo;



        /// <summary>
        /// このインスタンスにより使用すべきフォントを取得します。
        /// </summary>
        /// <param name="defaultFont"></param>
        /// <returns></returns>
        public Font ToFont( Font defaultFont )
        {
            // A custom font is created fresh on each call and belongs to the caller. Otherwise the
            // given defaultFont instance itself is returned, so disposing the result also disposes
            // that default.
            if( UseCustomFont ) return CustomFontInfo.ToFont();
            else return defaultFont;
        }



        /// <summary>
        /// デフォルトフォントを使用する <see cref="FontInfoEx"/>。
        /// </summary>
        public static FontInfoEx UseDefaultFont
        {
            // Returns a new value on each call, with CustomFontInfo left at its default: a null
            // family name and a zero size.
            get { return new FontInfoEx { UseCustomFont = false }; }
        }



        public override bool Equals( object obj )
        {
            return ( obj is FontInfoEx ) && this.Equals( (FontInfoEx)obj );
        }

        public bool Equals( FontInfoEx value )
        {
            // CustomFontInfo is compared even when UseCustomFont is false, so two default-font
            // values carrying different custom settings are unequal.
            return
                ( UseCustomFont == value.UseCustomFont )
                && ( CustomFontInfo == value.CustomFontInfo );
        }

        /// <summary>
        /// Hashing a default-font value with no family name is safe, because FontInfo hashes a null
        /// FamilyName as zero.
        /// </summary>
        public override int GetHashCode()
        {
            return UseCustomFont.GetHashCode() ^ CustomFontInfo.GetHashCode();
        }
    }
}
