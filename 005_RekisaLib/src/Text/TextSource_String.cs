/*
 * Presents an in-memory string and its title as a TextSource with no backing file or encoding. The
 * file and encoding members return null, and the title serves as the title, short title and file
 * title. It never reports itself obsolete. Each instance records its creation time as ModifyTime
 * and gets a fresh GUID for Id.
 */
namespace RekisaLib.Text {
	/// <summary>
	/// 文字列の情報を保持します。
	/// </summary>
	public class TextSource_String : TextSource {
		
		public TextSource_String(string title, string text) {
			// Both values are required, and a null one throws before anything is stored.
			if (title == null) {
				throw new System.ArgumentNullException("title");
			}
			if (text == null) {
				throw new System.ArgumentNullException("text");
			}
			
			this.title		= title;
			this.text		= text;
		}
		
		/// <summary>
		/// テキストを受け取ります。
		/// </summary>
		public string Text {
			get {
				return this.text;
			}
		}
		
		/// <summary>
		/// タイトルを受け取ります。
		/// </summary>
		public string Title {
			get {
				return this.title;
			}
		}
		
		/// <summary>
		/// タイトルを受け取ります。
		/// </summary>
		public string ShortTitle {
			get {
				return this.title;
			}
		}
		
		/// <summary>
		/// 識別子を受け取ります。
		/// </summary>
		public string Id {
			get {
				// Two sources with the same title and text still get different ids.
				return "guid:" + this.id.ToString();
			}
		}
		
		/// <summary>
		/// ローカルファイルのパスを受け取ります。
		/// </summary>
		public string LocalFilePath {
			get {
				return null;
			}
		}
		
		/// <summary>
		/// ファイルのタイトルを受け取ります。
		/// </summary>
		public string FileTitle {
			get {
				return this.title;
			}
		}
		
		/// <summary>
		/// 更新日時を受け取ります。
		/// </summary>
		public System.DateTime ModifyTime {
			get {
				return this.time;
			}
		}
		
		/// <summary>
		/// 情報が破棄された事はありません。
		/// </summary>
		public bool IsObsolete {
			get {
				return false;
			}
		}
		
		public System.Text.Encoding[] TryEncodingList {
			get {
				return null;
			}
		}
		
		public System.Text.Encoding Encoding {
			get {
				return null;
			}
		}
		
		public System.Text.Encoding[] FirstEncodingList {
			get {
				return null;
			}
		}
		
		public System.Text.Encoding[] NextEncodingList {
			get {
				return null;
			}
		}
		
		public TextSource GetAnotherEncodingSource(System.Text.Encoding[] encodingList) {
			return null;
		}
		
		
		string	title;
		string	text;
		System.DateTime		time = System.DateTime.Now;
		readonly System.Guid id   = System.Guid.NewGuid();
	}
}
