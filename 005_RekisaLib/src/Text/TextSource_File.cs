using System;
using System.Text;
using System.IO;

using QuaveZa.Text;
using RekisaLib.Utility;

namespace RekisaLib.Text
{
	/// <summary>ファイルからテキストを読み込むための <see cref="TextSource"/> です。</summary>
	public class TextSource_File:TextSource
	{
		string filePath;
		Encoding encoding;
		Encoding[] tryEncodingList;
		
		Encoding[] firstEncodingList;
		WeakReference[] firstTextList;
		
		Encoding[] nextEncodingList;
		DateTime modifyTime;
		DateTime readTime;
		
		
		/// <summary>
		/// Only used by GetAnotherEncodingSource, which fills the remaining fields itself; MinValue
		/// makes IsObsolete report true until Text has been read once.
		/// </summary>
		TextSource_File()
		{
			this.readTime = DateTime.MinValue;
		}
		
		/// <summary>指定したパスのファイルから文字列を読み込む <see cref="TextSource"/> インスタンスを初期化します。</summary>
		public TextSource_File(string filePath):this(filePath, AppUtility.JapaneseEncodingList)
		{
			
		}
		
		/// <summary>指定したパスのファイルから指定したエンコーディングで文字列を読み込む <see cref="TextSource"/> インスタンスを初期化します。</summary>
		public TextSource_File(string filePath, Encoding[] encodingList):this(filePath, encodingList, DateTime.MaxValue)
		{
			
		}
		
		/// <summary>指定したパスのファイルから指定したエンコーディングで文字列を読み込む <see cref="TextSource"/> インスタンスを初期化します。更新日時を指定できます。</summary>
		public TextSource_File(string filePath, Encoding[] encodingList, DateTime modifyTime)
		{
			// modifyTime of MaxValue means "not known yet"; ModifyTime then reads it from the file
			// on first access.
			this.tryEncodingList = encodingList;
			this.filePath = filePath;
			this.modifyTime = modifyTime;
			
			this.readTime = DateTime.MinValue;
		}
		
		/// <summary>テキストを参照します。</summary>
		public string Text
		{
			get
			{
				lock (this) {
					// Stamped before reading, so a write that lands during the read still makes
					// IsObsolete true afterwards.
					this.readTime = DateTime.UtcNow;
					
					// 既にロードされた文字列があるならそれを取り出す。
					if (this.encoding != null && this.firstEncodingList != null) {
						// Reuses a decoded text only when the chosen encoding was one of the first
						// candidates, its string is still alive and the file has not been written
						// since it was decoded; otherwise the file is read again.
						int index = Array.IndexOf(this.firstEncodingList, this.encoding);
						if (index != -1) {
							WeakReference weakReference = this.firstTextList[index];
							string tmpText = (string)weakReference.Target;
							if (tmpText != null && File.GetLastWriteTimeUtc(this.filePath) == this.modifyTime) {
								return tmpText;
							}
						}
					}
					
					// FileShare.ReadWrite lets the file be opened while another process still has
					// it open for writing.
					using (FileStream fileStream = new FileStream(this.filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)) {
						// The modify time is refreshed on every real read, so ModifyTime follows
						// the file that was last decoded.
						this.ReadyModityTime();
						return this.Read(fileStream);
					}
				}
			}
		}
		
		/// <summary>対象を説明するためのタイトル文字列を取得します。</summary>
		public string Title
		{
			get {return this.filePath;}
		}
		
		/// <summary>短縮タイトル文字列を取得します。</summary>
		public string ShortTitle
		{
			get {return FileTitle;}
		}
		
		/// <summary>ファイル名のタイトル文字列を取得します。</summary>
		public string FileTitle
		{
			get
			{
				try {
					return Path.GetFileName(this.filePath);
				} catch {
					return string.Empty;
				}
			}
		}
		
		/// <summary>この <see cref="TextSource"/> の Id 文字列を取得します。</summary>
		public string Id
		{
			get {return this.filePath;}
		}
		
		/// <summary><see cref="TextSource"/> に関連するローカルファイルのファイルパスを取得します。ファイルパスに変換できない場合は null を返します。</summary>
		public string LocalFilePath
		{
			get {return this.filePath;}
		}
		
		/// <summary>更新日時を UTC で取得します。取得できない場合は <see cref="DateTime.MinValue"/> を返します。</summary>
		public DateTime ModifyTime
		{
			get
			{
				// Lazily fills in the time only while it is still the MaxValue sentinel; a failed
				// lookup leaves MaxValue in place.
				if (this.modifyTime == DateTime.MaxValue) {
					this.ReadyModityTime();
				}
				return this.modifyTime;
			}
		}
		
		/// <summary>ファイルが更新されたかどうかを調べます。</summary>
		public bool IsObsolete
		{
			get
			{
				try {
					DateTime lastWriteTimeUtc = File.GetLastWriteTimeUtc(this.filePath);
					lastWriteTimeUtc.CompareTo(this.readTime);
					// Any write newer than the last Text access counts as a change; a missing or
					// unreadable file also reports true.
					return lastWriteTimeUtc > this.readTime;
				} catch  {
					return true;
				}
			}
		}
		
		/// <summary>Text プロパティで試行するエンコーディング候補を取得します。</summary>
		public Encoding[] TryEncodingList
		{
			get {return this.tryEncodingList;}
		}
		
		/// <summary>実際にメモリを取得できた時に使用したエンコーディングを取得します。</summary>
		public Encoding Encoding
		{
			get {return this.encoding;}
		}
		
		public Encoding[] FirstEncodingList
		{
			get {return this.firstEncodingList;}
		}
		
		public Encoding[] NextEncodingList
		{
			get {return this.nextEncodingList;}
		}
		
		/// <summary>別のエンコーディングを候補とする <see cref="TextSource"/> を取得します。</summary>
		public TextSource GetAnotherEncodingSource(Encoding[] encodingList)
		{
			lock (this) {
				// The new source starts with no loaded text, so its first Text access reads the
				// file again.
				TextSource_File newTextSource = new TextSource_File();
				newTextSource.filePath = this.filePath;
				
				// A single encoding fixes the choice and keeps the detection results, so the
				// weakly held texts can still be reused and the "▼"/"▽" marks stay. Several
				// encodings start detection over with that list.
				if (encodingList.Length == 1) {
					newTextSource.encoding = encodingList[0];
					newTextSource.tryEncodingList = this.tryEncodingList;
					newTextSource.firstEncodingList = this.firstEncodingList;
					newTextSource.firstTextList = this.firstTextList;
					newTextSource.nextEncodingList = this.nextEncodingList;
				} else {
					newTextSource.tryEncodingList = encodingList;
				}
				
				newTextSource.modifyTime = this.modifyTime;
				
				return newTextSource;
			}
		}
		
		string Read(Stream stream)
		{
			// A one-entry candidate list needs no detection and is used as the fixed encoding.
			if (this.encoding == null && tryEncodingList.Length == 1) {
				this.encoding = this.tryEncodingList[0];
			}
			
			if (this.encoding != null) {
				// エンコード指定がすでにある場合
				return Read_OneEncoding(stream);
			} else {
				// エンコード指定がない場合は自動検出
				return Read_MultiEncoding(stream);
			}
		}
		
		string Read_OneEncoding(Stream stream)
		{
			// BOM detection is off, so the given encoding is always used as it is.
			return Decode(ReadAllBytes(stream), this.encoding);
		}
		
		static byte[] ReadAllBytes(Stream stream)
		{
			MemoryStream memory = new MemoryStream();
			stream.CopyTo(memory);
			return memory.ToArray();
		}
		
		/// <summary>
		/// Decodes the whole text in one call (Mono's ISO-2022-JP decoder loses its shift state
		/// between calls); the encoding's own byte order mark is skipped, as StreamReader does.
		/// </summary>
		static string Decode(byte[] bytes, Encoding encoding)
		{
			byte[] preamble = encoding.GetPreamble();
			int skip = preamble.Length;
			for (int i = 0; i < preamble.Length && skip != 0; ++i) {
				if (i >= bytes.Length || bytes[i] != preamble[i]) skip = 0;
			}
			return encoding.GetString(bytes, skip, bytes.Length - skip);
		}
		
		string Read_MultiEncoding(Stream stream)
		{
			// Detection also records the tied first candidates and the next-best encodings, which
			// are kept for switching later.
			byte[] bytes = ReadAllBytes(stream);
			QuaveZa.Text.AutoTextDecoder tryReader = new QuaveZa.Text.AutoTextDecoder(this.tryEncodingList, new EncodingStatistics(true));
			AutoTextDecoder.Result readResult = tryReader.Decode(new MemoryStream(bytes));
			
			firstEncodingList = new Encoding[readResult.FirstDecoders.Length];
			firstTextList = new WeakReference[readResult.FirstDecoders.Length];
			// The first candidate's text is held in a local so it cannot be collected before it is
			// returned.
			string text = Decode(bytes, readResult.FirstDecoder.Encoding);
			for (int i = 0; i < firstEncodingList.Length; ++i) {
				firstEncodingList[i] = readResult.FirstDecoders[i].Encoding;
				if (i == 0) {
					// All texts are held weakly; switching to another first candidate reuses its
					// string only if it has not been collected yet.
					this.firstTextList[i] = new WeakReference(text);
				} else {
					// The detection's own texts were decoded in pieces, so another candidate is
					// read again in one call when it is chosen.
					this.firstTextList[i] = new WeakReference(null);
				}
			}
			// Fixing the encoding here means later reads go through Read_OneEncoding.
			this.encoding = this.firstEncodingList[0];
			this.nextEncodingList = readResult.NextEncodings;
			
			return text;
		}
		
		void ReadyModityTime()
		{
			// Errors are swallowed, so modifyTime keeps its previous value.
			try {
				this.modifyTime = File.GetLastWriteTimeUtc(this.filePath);
			} catch  { }
		}
	}
}
