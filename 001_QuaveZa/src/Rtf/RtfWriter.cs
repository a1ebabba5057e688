using System;
using System.IO;
using System.Text;

namespace QuaveZa.Rtf {
	/// <summary>
	/// RTF書式テキストの書き出しを扱います。
	/// </summary>
	public class RtfWriter : IDisposable {
		#region define

		private readonly Encoding encoding;
		private TextWriter writer;
		private bool prevIsControlWord;

		#endregion

		#region function

		/// <summary>
		/// <see cref = "RtfWriter" /> クラスの新しいインスタンスを初期化します。
		/// </summary>
		public RtfWriter(TextWriter writer, RtfHeader header) {
			if (writer == null) {
				throw new ArgumentNullException("writer");
			}
			if (header == null) {
				throw new ArgumentNullException("header");
			}

			this.writer = writer;
			this.encoding = header.Encoding;

			// The document group opens before the header, so every later write lands inside it
			// until Dispose.
			this.BeginGroup();
			header.WriteTo(this);
		}
		/// <override></override>
		public void Dispose() {
			if (this.writer == null) {
				return;
			}

			// Closes the group opened in the constructor; a second Dispose does nothing.
			this.EndGroup();
			this.writer.Dispose();
			this.writer = null;
		}

		/// <summary>
		/// テキストを書き出します。
		/// </summary>
		public void WriteText(string text) {
			// CRLF and lone CR both become LF, so each line break is written once as \line.
			text = text.Replace("\r\n", "\n");
			text = text.Replace("\r", "\n");
			foreach (char value in text) {
				WriteChar(value);
			}
		}
		/// <summary>
		/// オン、オフのコントロール ワードを書き出します。
		/// </summary>
		public void WriteControlWord(string name, bool state) {
			if (state) {
				this.WriteControlWord(name);
			} else {
				this.WriteControlWord(name + "0");
			}
		}
		/// <summary>
		/// コントロール ワードを書き出します。
		/// </summary>
		public void WriteControlWord(string value) {
			foreach (char itemValie in value) {
				// Hyphen is also accepted, although the message names only letters and digits.
				if (IsControlTextChar(itemValie) == false) {
					throw new ArgumentException("小文字英字と数字以外の文字が含まれています");
				}
			}
			this.writer.Write('\\');
			this.writer.Write(value);
			this.prevIsControlWord = true;
		}
		/// <summary>
		/// RGB の色テーブルのインデックスを指定して、文字の前景色を設定します。
		/// </summary>
		public void SetForegroundColor(int number) {
			if (number < 0) {
				throw new ArgumentOutOfRangeException("number");
			}

			this.WriteControlWord("cf" + number);
		}
		/// <summary>
		/// 文字を書き出します。
		/// </summary>
		private void WriteChar(char value) {
			//改行
			if (value == '\n') {
				WriteControlWord("line");
				return;
			}

			//直前がコントロール ワードの時
			if (this.prevIsControlWord) {
				//スペースを入れて要素を分離
				if (IsControlTextChar(value) || value == ' ') {
					// The space ends the control word when the next char could be read as part of
					// it or is a space itself; RTF drops this delimiter space.
					this.writer.Write(' ');
				}
				this.prevIsControlWord = false;
			}

			//特殊文字であれば、エスケープ文字を入れて書き出す
			switch (value) {
				case '\\':
				case '{':
				case '}':
					this.writer.Write('\\');
					this.writer.Write(value);
					break;

				default:
					//16進数にして書き出し
					if ('\0' <= value && value < ' ') {
						this.writer.Write("\\'{0:x2}", (int)value);
						break;
					}

					//Unicodeなら
					if (128 <= value) {
						byte[] valueByte = this.encoding.GetBytes(value.ToString());
						foreach (byte itemByte in valueByte) {
							this.writer.Write("\\'{0:x2}", itemByte);
						}
						break;
					}

					this.writer.Write(value);
					break;
			}
		}
		/// <summary>
		/// グループのスコープをとじて終了指定ます。
		/// </summary>
		public IDisposable GroupScope() {
			this.BeginGroup();
			return new Disposable(this.EndGroup);
		}
		/// <summary>
		/// 状態が保持されたコントロール ワード、関連する引数、サブグループが始まるときの状態を復元しになるようにスコープをとじて終了指示します。
		/// </summary>
		public IDisposable DestinationScope(string value) {
			IDisposable disposer = this.GroupScope();
			// \* marks the destination as one a reader may skip if unknown.
			this.writer.Write("\\*");
			this.WriteControlWord(value);
			return disposer;
		}
		/// <summary>
		/// グループの開始
		/// </summary>
		private void BeginGroup() {
			this.writer.Write('{');
		}
		/// <summary>
		/// グループの終了
		/// </summary>
		private void EndGroup() {
			this.writer.Write('}');
		}
		/// <summary>
		/// 指定の値が制御テキスト文字の場合に返します。
		/// </summary>
		/// <param name="value">判定する値を指定します。</param>
		/// <returns>指定の値が制御テキスト文字の場合は <see langword = "true" />、それ以外の場合は <see langword = "false" />。</returns>
		private static bool IsControlTextChar(char value) {
			if ('a' <= value && value <= 'z') {
				return true;
			}
			if ('0' <= value && value <= '9') {
				return true;
			}
			if (value == '-') {
				return true;
			}
			return false;
		}
		#endregion
	}
}
