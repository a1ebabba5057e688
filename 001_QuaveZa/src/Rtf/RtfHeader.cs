/*
 * Collects the fonts and colors of an RTF document and writes its header. RtfWriter writes this
 * header from its constructor, just after the opening brace, so every AddFont and AddColor call
 * must come before the writer is created.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace QuaveZa.Rtf {
	/// <summary>
	/// RTFヘッダーの書き出しを扱います。
	/// </summary>
	public class RtfHeader {
		#region define

		/// <summary>
		/// 書き出しに使う文字エンコーディングを設定したり取得したりします。
		/// </summary>
		public Encoding Encoding {
			get {
				return this.encoding;
			}
			set {
				this.encoding = value;
			}
		}

		#endregion

		#region variable

		/// <summary>
		/// 指定の文字エンコードによって書式用に取得した <see cref = "Encoding" />。
		/// </summary>
		private Encoding encoding = Encoding.Default;
		private readonly List<RtfFont> fontTable = new List<RtfFont>();
		private readonly List<RtfColor> colorTable = new List<RtfColor>();

		#endregion

		#region function

		/// <summary>
		/// RTFヘッダーを書き出します。
		/// </summary>
		public void WriteTo(RtfWriter writer) {
			writer.WriteControlWord("rtf1");
			writer.WriteControlWord("ansi");
			if (this.encoding != null) {
				// The code page is written only when an encoding is set; RtfWriter takes the same
				// encoding to turn characters of 128 and above into bytes.
				writer.WriteControlWord("ansicpg" + this.encoding.CodePage);
			}
			writer.WriteControlWord("deff");

			// RtfFont.WriteTo throws ArgumentException on an empty table, so at least one font
			// must be added first.
			RtfFont.WriteTo(this.fontTable, writer);

			if (this.colorTable != null && this.colorTable.Count != 0) {
				using (writer.GroupScope()) {
					writer.WriteControlWord("colortbl");
					foreach (RtfColor color in this.colorTable) {
						color.WriteTo(writer);
					}
				}
			}

			//ジェネレーターの書き出し
			using (writer.DestinationScope("generator")) {
				var asm = typeof(EmptyType).Assembly;
				writer.WriteText(asm.FullName);
			}
		}
		/// <summary>
		/// フォントを加えます。
		/// </summary>
		public int AddFont(RtfFont font) {
			// The number is always the font's position and overwrites any number set beforehand,
			// e.g. the third font added gets 2.
			font.Number = this.fontTable.Count;
			this.fontTable.Add(font);
			return font.Number;
		}
		/// <summary>
		/// 色を加えます。
		/// </summary>
		public int AddColor(RtfColor color) {
			this.colorTable.Add(color);
			// The returned index is what SetForegroundColor expects.
			return this.colorTable.Count - 1;
		}
		#endregion
	}
}
