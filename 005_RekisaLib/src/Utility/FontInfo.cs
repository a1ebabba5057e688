/*
 * Stores six Font settings as plain fields so they can be saved and compared: family name, size,
 * style, unit, GDI character set and GDI vertical flag. Font_to_FontInfo copies them out of a
 * Font, CreateFont builds a Font from them, and equality compares all six.
 */
using System;
using System.Drawing;

namespace RekisaLib.Utility {
	/// <summary>
	/// フォントの設定を保存するための構造体。
	/// </summary>
	public struct FontInfo {
        /// <summary>
        /// フォントファミリを取得、設定します。
        /// </summary>
        public string FamilyName;

        /// <summary>
        /// フォントサイズを取得、設定します。
        /// </summary>
        public float EmSize;

        /// <summary>
        /// フォントスタイルを取得、設定します。
        /// </summary>
        public FontStyle Style;

        /// <summary>
        /// 測定単位を取得、設定します。
        /// </summary>
        public GraphicsUnit Unit;

        /// <summary>
        /// GDI文字セットを取得、設定します。
        /// </summary>
        public byte CharSet;

        /// <summary>
        /// GDIの縦書きフォントかどうかを取得、設定します。
        /// </summary>
        public bool VerticalFont;

		/// <summary>
        /// この構造体を元にFont構造体を生成します。
        /// この構造体から上記以外の値を取得することは出来ません。必要な場合は別途指定してください。
		/// </summary>
		/// <exception cref="CreateFontFailedException">Fontは生成に失敗しました。</exception>
		public Font CreateFont(Font font) {
			try {
				// If the Font constructor fails, the given fallback font is returned; if that
				// fallback is null, CreateFontFailedException is thrown around the error.
				return new Font(FamilyName, EmSize, Style, Unit, CharSet, VerticalFont);
			} catch (Exception e) {
				if (font == null)
					throw new CreateFontFailedException(e);
				return font;
			}
		}

		/// <summary>
        /// Font構造体からFontInfo構造体を生成します。
		/// Fontには上記以外の情報が含まれていても、FontInfo構造体には保存されません。
		/// </summary>
		public static FontInfo Font_to_FontInfo(Font font) {
			return new FontInfo {
				FamilyName = font.FontFamily.Name,
				EmSize = font.Size,
				Style = font.Style,
				Unit = font.Unit,
				CharSet = font.GdiCharSet,
				VerticalFont = font.GdiVerticalFont,
			};
		}

		public static bool operator ==(FontInfo l, FontInfo r) {
			// EmSize is compared exactly as a float, so sizes that differ only by rounding are
			// unequal.
			return
				l.FamilyName == r.FamilyName
				&& l.EmSize == r.EmSize
				&& l.Style == r.Style
				&& l.Unit == r.Unit
				&& l.CharSet == r.CharSet
				&& l.VerticalFont == r.VerticalFont;
		}

		public static bool operator !=(FontInfo l, FontInfo r) {
			return !(l == r);
		}

		public override bool Equals(object obj) {
			return this == (FontInfo)obj;
		}

		public override int GetHashCode() {
			// Adds the hashes of the six fields that == compares, so equal values hash alike.
			return
				FamilyName.GetHashCode() + EmSize.GetHashCode() + Style.GetHashCode()
				+ Unit.GetHashCode() + CharSet.GetHashCode() + VerticalFont.GetHashCode();
		}
	}
}
