using System;
using System.Collections.Generic;
using QuaveZa.Collections;

namespace QuaveZa.Rtf {
	/// <summary>
	/// RTFで使用したいフォントを表現するデータです。
	/// </summary>
	public class RtfFont {
		#region define

		/// <summary>
		/// デフォルトのフォントを保持します。
		/// </summary>
		public static RtfFont Default {
			get {
				// A new instance each call, so changing one does not affect later callers.
				return new RtfFont {
					Number = 0,
					Name = "ＭＳ Ｐゴシック",
					Charset = 0x80,
					Pitch = 1
				};
			}
		}

		/// <summary>
		/// どのような基準でフォントを選択したのかを示しています。
		/// </summary>
		public FontFamily Family;
		/// <summary>
		/// フォント テーブル内でのフォントの番号を保持しています。
		/// </summary>
		public int Number = -1;
		/// <summary>
		/// フォント名 (「Courier New」 など) を保持しています。
		/// </summary>
		public string Name;
		/// <summary>
		/// フォントに関する追加情報を提供して、ビジュアル フォントの検索および選択を支援します。
		/// </summary>
		public int Pitch = -1;
		/// <summary>
		/// フォントの <see cref = "Name" /> 要素の文字セットと文字コードページを保持します。
		/// </summary>
		public int Charset = -1;

		#endregion

		#region function

		/// <summary>
		/// フォント テーブルを書き出します。
		/// </summary>
		/// <param name = "fontTable">フォントのリストです。</param>
		public static void WriteTo(IList<RtfFont> fontTable, RtfWriter writer) {
			if (fontTable == null) {
				throw new ArgumentNullException("fontTable");
			}
			if (fontTable.Count == 0) {
				throw new ArgumentException();
			}

			using (writer.GroupScope()) {
				writer.WriteControlWord("fonttbl");

				foreach (RtfFont font in fontTable) {
					font.WriteTo(writer);
				}
			}
		}
		/// <summary>
		/// フォント テーブルを書き出します。
		/// </summary>
		public void WriteTo(RtfWriter writer) {
			//フォント名に「;」が含まれていたらエラー
			if (this.Name.Contains(";")) {
				throw new InvalidOperationException();
			}

			using (writer.GroupScope()) {
				writer.WriteControlWord("f" + this.Number);
				// The family name is lowered to form the control word, so enum names must be
				// letters and digits only.
				writer.WriteControlWord("f" + this.Family.ToString().ToLower());
				if (this.Pitch != -1) {
					writer.WriteControlWord("fprq" + this.Pitch);
				}
				if (this.Charset != -1) {
					writer.WriteControlWord("fcharset" + this.Charset);
				}
				writer.WriteText(this.Name);
				writer.WriteText(";");
			}
		}
		#endregion
	}
}
