namespace QuaveZa.Rtf {
	/// <summary>
	/// RTF書式で使用できる色情報を扱います。
	/// </summary>
	public struct RtfColor {
		#region define

		/// <summary>
		/// 赤成分の値
		/// </summary>
		public byte Red;
		/// <summary>
		/// 緑成分の値
		/// </summary>
		public byte Green;
		/// <summary>
		/// 青成分の値
		/// </summary>
		public byte Blue;

		#endregion

		#region function

		/// <summary>
		/// 指定の値から色情報を作ります。
		/// </summary>
		public static RtfColor FromRGB(byte r, byte g, byte b) {
			RtfColor result;
			result.Red = r;
			result.Green = g;
			result.Blue = b;
			return result;
		}

		/// <summary>
		/// RTFで色情報を書き出します。
		/// </summary>
		public void WriteTo(RtfWriter writer) {
			// Entries are written in the order added, so the index from AddColor is the value for
			// SetForegroundColor.
			writer.WriteControlWord("red" + this.Red);
			writer.WriteControlWord("green" + this.Green);
			writer.WriteControlWord("blue" + this.Blue);
			// The semicolon ends this color entry in the table.
			writer.WriteText(";");
		}
		#endregion
	}
}
