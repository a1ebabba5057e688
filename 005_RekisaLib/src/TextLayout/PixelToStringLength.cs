/*
 * Finds how many leading characters of a string fit in a pixel width by measuring ever longer
 * prefixes, one character at a time. Width keeps the width of the longest fitting prefix, and
 * NextWidth the width of the first prefix that does not fit. With a limit of 20 and prefix widths
 * 8, 16, 24, Calc returns 2, Width is 16 and NextWidth is 24. Any exception returns 0.
 */
using System;
using System.Drawing;

namespace RekisaLib.TextLayout {
	/// <summary>
	/// 文字列の長さを指定すると、その文字列のピクセル幅を算出します。
	/// </summary>
	public struct PixelToStringLength {
		private int width;

		private int nextWidth;

		private Graphics g;

		private Font font;

		private StringFormat format;

		public PixelToStringLength(Graphics g, Font font, StringFormat format) {
			this.g = g;
			this.font = font;
			this.format = format;
			this.width = -1;
			this.nextWidth = -1;
		}

		public int Calc(string text, int width, int textWidth) {
			try {
				this.width = 0;
				int n = 1;
				for (; n <= text.Length; n++) {
					SizeF size = this.g.MeasureString(text.Substring(0, n), this.font, int.MaxValue, this.format);
					this.nextWidth = (int)size.Width;
					if (this.nextWidth > width)
						return n - 1;
					this.width = this.NextWidth;
				}
				return text.Length;
			} catch (System.Exception) {
				return 0;
			}
		}

		/// <summary>
		/// 直前に編集した文字列の先頭から、Calc実行時に指定した文字数までの文字列のピクセル幅。
		/// </summary>
		public int Width {
			get {
				return width;
			}
		}

		/// <summary>
		/// 直前に編集した文字列の先頭から、Calcの戻り値+1までの文字数の文字列のピクセル幅。
		/// </summary>
		public int NextWidth {
			get {
				return nextWidth;
			}
		}
	}

}
