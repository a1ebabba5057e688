/*
 * Application helpers: config paths under the executable's directory, and conversion between
 * encoding names and Encoding objects with a default Japanese list. It also normalizes paths and
 * menu command names for comparison, and uses GDI+ measurements to set a tab stop width.
 */
using System;
using System.Text;
using System.IO;
using System.Diagnostics;
using System.Text.RegularExpressions;
using RekisaLib.Text;
using System.Drawing;

namespace RekisaLib.Utility {
	/// <summary>
	/// アプリケーション依存、バイナリ(DLL、EXE、他リソースを含む)として提供するユーティリティ。
	/// </summary>
	public class AppUtility {
		/// <summary>
		/// コンフィグファイルのパスを返します。
		/// </summary>
		public static string GetConfigFilePath() {
			return Path.Combine(GetUserDirPath(), "config.xml");
		}

		/// <summary>
		/// ユーザ依存情報保存先ディレクトリのパスを返します。
		/// </summary>
		public static string GetUserDirPath() {
			// Each user name gets its own folder, so the config file is <app dir>/config/<user
			// name>/config.xml.
			return Path.Combine(GetAppDirPath(), "config", Environment.UserName);
		}

		/// <summary>
		/// この実行ファイルのディレクトリのパスを返します。
		/// </summary>
		public static string GetAppDirPath() {
			return AppDomain.CurrentDomain.BaseDirectory;
		}

		/// <summary>
		/// 日本語エンコーダ名の配列を返します。
		/// </summary>
		public static string[] JapaneseEncodingNameList {
			get {
				return new string[] { "UTF-8", "SHIFT-JIS", "ISO-2022-JP", "EUC-JP", "UTF-16", "UTF-16BE", };
			}
		}

		/// <summary>
        /// 日本語エンコードを行うエンコードの配列を返します。
		/// </summary>
		public static Encoding[] JapaneseEncodingList {
			get {
				return EncodingName_to_Encoding(JapaneseEncodingNameList);
			}
		}

		/// <summary>
		/// 指定するエンコーダが日本語エンコーダかどうかをJapaneseEncodingListを元に確認します。
		/// </summary>
		public static bool IsJapaneseEncoding(Encoding encoding) {
			// Array.IndexOf compares with Encoding.Equals, so an Encoding with the same code page
			// and fallbacks as a listed one also matches.
			return Array.IndexOf(JapaneseEncodingList, encoding) != -1;
		}

		/// <summary>
		/// カンマで区切られたエンコードの文字列を解釈して、エンコーダ名の文字列の配列を返します。
		/// </summary>
		public static string[] String_to_EncodingNameList(string str) {
			// Null or "Auto:Japanese" selects the default Japanese list. Anything else is split on
			// commas without trimming, and each name later goes to Encoding.GetEncoding, which
			// throws for unknown names.
			if (str == null || str == "Auto:Japanese")
				return JapaneseEncodingNameList;
			return str.Split(',');
		}

		/// <summary>
        /// カンマで区切られたエンコードの文字列を解釈して、エンコーダの配列を返します。
		/// </summary>
		public static Encoding[] String_to_EncodingList(string str) {
			return EncodingName_to_Encoding(String_to_EncodingNameList(str));
		}

		/// <summary>
		/// エンコーダ名の配列をエンコーディング定数オブジェクトの配列に変換して返します。
		/// </summary>
		public static Encoding[] EncodingName_to_Encoding(string[] encodingNameList) {
			Encoding[] ret = new Encoding[encodingNameList.Length];
			for (int i = 0; i < ret.Length; i++)
				ret[i] = Encoding.GetEncoding(encodingNameList[i]);
			return ret;
		}

		/// <summary>
        /// エンコーディング定数オブジェクトの配列をエンコーダ名の配列に変換して返します。
		/// </summary>
		public static string[] Encoding_to_EncodingName(Encoding[] encodingList) {
			string[] ret = new string[encodingList.Length];
			for (int i = 0; i < ret.Length; i++)
				ret[i] = encodingList[i].WebName;
			return ret;
		}

		/// <summary>
		/// パスの比較のためにパスを正規化します。
		/// 具体的には、小文字化して、バックスラッシュに変換します。
		/// </summary>
		public static string NormalizePath(string path) {
			// ToLower follows the current culture; "Src/A.cs" becomes "src\a.cs".
			return path.ToLower().Replace('/', '\\');
		}

		/// <summary>
		/// メニューのコマンド名を正規化します。
		/// 具体的には、[[...]]や(&...)の文字列のあと&を削除し、多重になった&は1つに、行頭と行末の空白を削除します。
		/// </summary>
		public static string NormalizeCommandName(string text) {
			// A text shaped like "&A xyz" (ampersand, one character, space) reduces to that one
			// character. Otherwise the steps run in order: remove everything from the first "[["
			// to the last "]]", remove suffixes like "(&S)", unwrap "&S" to "S", collapse "&&",
			// then trim. "Save (&S)" ends as "Save".
			if (text.Length >= 3 && text[0] == '&' && text[2] == ' ')
				return text.Substring(1, 1);
			text = new Regex(@"\[\[.*\]\]").Replace(text, "");
			text = new Regex(@"\(&[0-9A-Za-z]\)").Replace(text, "");
			text = new ReplaceRegex("&([0-9A-Za-z])", @"\1").Operate(text);
			text = new Regex("&&").Replace(text, "&");
			text = new Regex(@"^\s*").Replace(text, "");
			text = new Regex(@"\s*$").Replace(text, "");
			return text;
		}

		/// <summary>
        /// タブ文字のサイズを設定します。
		/// 半角文字、全角文字双方の整数倍でありつつ、より大きな値に設定します。
		/// </summary>
		/// <param name="tabSize">タブ文字のスペースに対するサイズ。</param>
		public static float StringFormat_SetTabStops(Graphics g, StringFormat format, Font font, int tabSize) {
			if (tabSize == 0) {
				format.SetTabStops(0, new float[] { 0 });
				return 0;
			}
			// Measuring after tabSize and after twice tabSize characters and subtracting gives the
			// width of exactly tabSize characters, since any offset before the first character
			// cancels out. With tabSize 4, "xxxxxxxx" is measured after 4 and after 8 characters.
			// The full-width difference is then halved.
			string valueX = new string('x', tabSize * 2);
			float valueLinchi, valueHaba;
			valueLinchi = MeasureCharacterPos(g, format, font, valueX, tabSize);
			valueHaba = MeasureCharacterPos(g, format, font, valueX, tabSize * 2);
			float widthX = valueHaba - valueLinchi;
			string valueAni = new string('あ', tabSize * 2);
			valueLinchi = MeasureCharacterPos(g, format, font, valueAni, tabSize);
			valueHaba = MeasureCharacterPos(g, format, font, valueAni, tabSize * 2);
			float widthAni = (valueHaba - valueLinchi) / 2;
			// The larger candidate width is used as the tab stop.
			float value = Math.Max(widthX, widthAni);
			format.SetTabStops(0, new float[] { value });
			return value;
		}

		private static float MeasureCharacterPos(Graphics g, StringFormat format, Font font, string text) {
			return MeasureCharacterPos(g, format, font, text, text.Length);
		}

		private static float MeasureCharacterPos(Graphics g, StringFormat format, Font font, string text, int pos) {
			format.SetMeasurableCharacterRanges(new CharacterRange[] { new CharacterRange(0, pos) });
			// Returns the right edge of the first pos characters, measured from x 0 in an
			// unbounded layout box.
			return g.MeasureCharacterRanges(text, font, new Rectangle(0, 0, int.MaxValue, int.MaxValue), format)[0].GetBounds(g).Right;
		}
	}
}
