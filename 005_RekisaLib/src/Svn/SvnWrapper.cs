/*
 * Runs the svn command-line client as a child process with standard output redirected, then parses
 * what it prints. GetInfo reads "svn info" line by line. EnumRevision uses that info to choose a
 * URL, runs "log --xml -v" and turns the parsed entries, newest first, into SvnItem values.
 * GetFile returns the raw output of "cat" for one such item. The client path and log encoding are
 * copied from the static defaults when an instance is created.
 */
namespace RekisaLib.Svn {
	/// <summary>
	/// svn.exeをラップします。
	/// </summary>
	public class SvnWrapper {
		/// <summary>
		/// SvnPath の既定値を設定します。
		/// </summary>
		public static string DefaultSvnPath = "svn";
		
		/// <summary>
		/// SvnLogEncoding の既定値を設定します。
		/// </summary>
		public static string DefaultSvnLogEncoding = "";
		
		/// <summary>
		/// svn.exeのパスを指定します。
		/// </summary>
		public string SvnPath;
		
		/// <summary>
		/// 「svn log」のログ取得時のエンコーディングを指定します。無視する場合、null を指定してください。
		/// </summary>
		public System.Text.Encoding SvnLogEncoding;
		
		/// <summary>
		/// 新しいインスタンスを初期化します。
		/// </summary>
		public SvnWrapper() {
			this.SvnPath = DefaultSvnPath;
			
			// An empty default leaves SvnLogEncoding null, and a name unknown to
			// Encoding.GetEncoding throws here.
			if (DefaultSvnLogEncoding.Length != 0) {
				this.SvnLogEncoding = System.Text.Encoding.GetEncoding(DefaultSvnLogEncoding);
			}
		}
		
		/// <summary>
		/// svnコマンドで取得できるファイルの情報を列挙します。
		/// </summary>
		/// <param name="path">情報を取得したいファイルのパスです。</param>
		/// <param name="revision">
		/// 情報を取得したいファイルのリビジョンを指定します。
		/// null を指定すると最新リビジョンがターゲットになります。
		/// </param>
		public SvnItem[] EnumRevision(string path, string revision) {
			SvnInfo i = this.GetInfo(path);
			System.Uri url;
			
			// With no URL in the info output, path itself is taken as a URL, and the Uri
			// constructor throws if it is not absolute.
			if (i.URL == null) {
				url = new System.Uri(path);
			}
			else {
				if (i.Revision == 0) {
					// リポジトリに存在しないファイル
					return new SvnItem[0];
				}
				
				url = i.URL;
				// For a copied item, the history is read from the copy source, and every returned
				// item points at that URL.
				if (i.CopiedFromURL != null) {
					url = i.CopiedFromURL;
					path = i.CopiedFromURL.ToString();
				}
			}
			
			System.Diagnostics.Process p = this.GetProcess("log --xml -v", path, revision);
			SvnLog entry;
			
			// Output that SvnLog cannot parse yields an empty list instead of an exception.
			try {
				entry = new SvnLog(p.StandardOutput.BaseStream, this.SvnLogEncoding);
			}
			catch {
				return new SvnItem[0];
			}
			
			entry.SortByNew();
			
			SvnItem[] list = new SvnItem[entry.LogEntryList.Length];
			
			// Every item shares one URL; only the revision and commit time differ.
			for (int k=0; k<list.Length; ++k) {
				list[k].Uri	= url;
				list[k].Revision		= entry.LogEntryList[k].Revision;
				list[k].CommitTime		= entry.LogEntryList[k].Date;
			}
			
			return list;
		}
		
		/// <summary>
		/// 指定したファイルの情報を取得します。
		/// </summary>
		public SvnInfo GetInfo(string path) {
			System.Diagnostics.Process p = this.GetProcess("info", path, null);
			SvnInfo info = new SvnInfo();
			
			string s;
			string[] target1 = {"Path:", "パス: "};
			string[] target2 = {"URL: "};
			string[] target3 = {"Revision: ", "リビジョン: "};
			string[] target4 = {"Copied From URL: ", "コピー元の URL: "};
			string[] target5 = {"Copied From Rev: ", "コピー元のリビジョン: "};
			
			// -1 marks a value whose line was absent or did not parse as a number.
			info.CopiedFromRevision = -1;
			info.Revision = -1;
			
			while (true) {
				s = p.StandardOutput.ReadLine();
				
				// ReadLine returns null at end of stream. While the process is still running, the
				// loop waits 50 ms and reads again; after exit, one last read decides whether the
				// output is finished.
				if (s == null) {
					if (p.HasExited) {
						s = p.StandardOutput.ReadLine();
						if (s == null) {
							break;
						}
					}
					else {
						System.Threading.Thread.Sleep(50);
						continue;
					}
				}
				
				// Labels are matched at the start of the line, in English or Japanese, so "Copied
				// From URL: " lines do not match the plain URL label.
				foreach (string t in target1) {
					if (s.StartsWith(t)) {
						info.Path = s.Substring(t.Length);
					}
				}
				
				foreach (string t in target2) {
					if (s.StartsWith(t)) {
						info.URL = new System.Uri(s.Substring(t.Length));
					}
				}
				
				foreach (string t in target4) {
					if (s.StartsWith(t)) {
						info.CopiedFromURL = new System.Uri(s.Substring(t.Length));
					}
				}
				
				foreach (string t in target3) {
					try {
						if (s.StartsWith(t)) {
							info.Revision = System.Convert.ToInt32(s.Substring(t.Length));
						}
					}
					catch { continue; }
				}
				
				foreach (string t in target5) {
					try {
						if (s.StartsWith(t)) {
							info.CopiedFromRevision = System.Convert.ToInt32(s.Substring(t.Length));
						}
					}
					catch { continue; }
				}
			}
			
			return info;
		}
		
		/// <summary>
		/// 指定したファイルの中身を取得します。
		/// </summary>
		public byte[] GetFile(SvnItem item) {
			// The process is disposed once all of its output has been read.
			using (System.Diagnostics.Process p = this.GetProcess("cat", item.Uri.AbsoluteUri , item.Revision.ToString())) {
				return QuaveZa.IO.IOUtility.ReadToEnd(p.StandardOutput.BaseStream);
			}
		}
		
		/// <summary>
		/// ファイルの情報を保持します。
		/// </summary>
		public struct SvnInfo {
			public string		Path;
			public System.Uri	URL;
			public int			Revision;
			
			public System.Uri	CopiedFromURL;
			public int			CopiedFromRevision;
		}
		
		/// <summary>
		/// 指定したリビジョンのファイルの情報を保持します。
		/// </summary>
		public struct SvnItem {
			public System.Uri		Uri;
			public int				Revision;
			public System.DateTime	CommitTime;
		}
		
		/// <summary>
		/// svn.exeを実行するprocessを作成します。
		/// </summary>
		private System.Diagnostics.Process GetProcess(string cmd, string path, string revision) {
			// processインスタンス生成
			System.Diagnostics.Process p = new System.Diagnostics.Process();
			
			// command-line option set
			p.StartInfo.FileName					= this.SvnPath;
			p.StartInfo.CreateNoWindow				= true;
			p.StartInfo.ErrorDialog					= false;
			p.StartInfo.RedirectStandardError		= false;
			p.StartInfo.RedirectStandardOutput		= true;
			p.StartInfo.RedirectStandardInput		= false;
			// UseShellExecute must be false for output redirection and for the environment
			// variable set below.
			p.StartInfo.UseShellExecute				= false;
			p.StartInfo.Verb						= "";
			p.StartInfo.WindowStyle					= System.Diagnostics.ProcessWindowStyle.Hidden;
			// GetInfo reads the English line heads (or the Japanese ones), whatever the user's locale.
			p.StartInfo.EnvironmentVariables["LANGUAGE"]	= "en";
			
			// Each value is quoted so that paths containing spaces stay a single argument.
			string arguments = cmd + " " + QuoteArgument(path);
			
			if (revision != null) {
				arguments += " -r " + QuoteArgument(revision);
			}
			
			p.StartInfo.Arguments = arguments;
			
			// start
			try {
				p.Start();
			}
			catch (System.ComponentModel.Win32Exception e) {
				// A start failure, such as SvnPath not being found, is rethrown with its message
				// and the original exception as the inner exception.
				throw new System.Exception("svn.exeの実行に失敗しました。\n\n詳細情報:\n" + e.Message, e);
			}
			
			return p;
		}
		
		/// <summary>
		/// コマンドライン引数として1つの値のまま渡せるように、文字列を引用符で囲みます。
		/// </summary>
		private static string QuoteArgument(string value) {
			// Follows the usual Windows argument rules: backslashes are literal except before a
			// quote, so a run of n backslashes before a quote becomes 2n+1, and trailing ones are
			// doubled before the closing quote. For example, C:\dir\ becomes "C:\dir\\", and null
			// becomes "".
			if (value == null) {
				value = "";
			}
			
			System.Text.StringBuilder sb = new System.Text.StringBuilder("\"");
			int backslashes = 0;
			
			foreach (char c in value) {
				if (c == '\\') {
					++backslashes;
					continue;
				}
				
				if (c == '"') {
					sb.Append('\\', backslashes * 2 + 1);
				}
				else {
					sb.Append('\\', backslashes);
				}
				
				backslashes = 0;
				sb.Append(c);
			}
			
			sb.Append('\\', backslashes * 2);
			sb.Append('"');
			
			return sb.ToString();
		}
	}
}
