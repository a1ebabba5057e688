/*
 * Serializes objects to and from XML with XmlSerializer. Each serialization overload that opens a
 * file or stream uses Encoding.Unicode on both the save and the load side, so saved files read
 * back with the matching overloads. Each SaveTo or LoadFrom overload wraps its input in the next
 * reader or writer and delegates down to the XmlWriter or XmlReader form. Alongside this it walks
 * directory trees with an explicit stack (GetFiles, Copy, Sync), deletes trees that contain
 * read-only files, serializes access to a path through a named mutex, and reads streams or web
 * responses into byte arrays under a size limit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using QuaveZa;
using QuaveZa.Collections;
using QuaveZa.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.XPath;
using System.Net;
using System.Threading;

namespace QuaveZa.IO
{
	/// <summary>
	/// IO系のユーティリティメソッドを集めたクラスです。
	/// </summary>
	public static class IOUtility
	{
		/// <summary>SaveToで用いるオプションです。</summary>
		[Flags]
		public enum SaveToOptions
		{
			/// <summary>標準動作を行います。</summary>
			None			= 0,
			/// <summary>ロックを設定します。</summary>
			Lock			= 0x1,
			/// <summary>一時ファイルを使用します。</summary>
			UseTempFile		= 0x2,
		}
		/// <summary>オブジェクトをファイルに保存します。ここではロック・一時ファイルなどのオプションを利用することが出来ます。</summary>
		public static void SaveTo<T>(T value, string filePath, SaveToOptions options)
		{
			// Lock and UseTempFile are independent bits, so both may be set; with neither set this
			// behaves like SaveTo(value, filePath).
			bool isLock = (options & SaveToOptions.Lock) != 0;
			if( (options & SaveToOptions.UseTempFile) != 0 )
			{
				// With UseTempFile the object is first written completely to a sibling file
				// ("data.xml" becomes "data.xml.tmp"), and the target is replaced only after that
				// write returns, so an exception during serialization leaves the existing target
				// untouched.
				string tmpPath = filePath + ".tmp";
				using(LockByPath(tmpPath, isLock))
				{
					IOUtility.SaveTo(value, tmpPath);
				}
				using(LockByPath(filePath, isLock))
				{
					if(File.Exists(filePath)==true)
					{
						// File.Move throws when the destination already exists, so the old file is
						// deleted first; the lock on filePath covers the delete and the move
						// together.
						File.Delete(filePath);
					}
					File.Move(tmpPath, filePath);
				}
			}
			else
			{
				using(LockByPath(filePath, isLock))
				{
					IOUtility.SaveTo(value, filePath);
				}
			}
		}
		/// <summary>LoadFromで用いるオプションです。</summary>
		[Flags]
		public enum LoadFromOptions
		{
			/// <summary>標準動作を行います。</summary>
			None			= 0,
			/// <summary>ロックを設定します。</summary>
			Lock			= 0x1,
		}
		/// <summary>ファイルからオブジェクトを復帰します。ここではロックなどのオプションを利用することが出来ます。</summary>
		public static void LoadFrom<T>(string filePath, ref T value, LoadFromOptions options)
			where T : new()
		{
			bool isLock = (options & LoadFromOptions.Lock) != 0;
			using(LockByPath(filePath, isLock))
			{
				// Delegates to the ref overload, so value keeps whatever the caller passed when
				// the file does not exist.
				LoadFrom(filePath, ref value);
			}
		}

		/// <summary>オブジェクトをXMLにシリアライズして、指定したファイルに書き込みます。</summary>
		public static void SaveTo<T>(T value, string filePath)
		{
			if(filePath==null) throw new ArgumentNullException("filePath");
			SetExistDirectory(Path.GetDirectoryName(filePath));
			// The StreamWriter opens with append set to false, so any existing content of the file
			// is replaced.
			SaveTo(value, new StreamWriter(filePath, false, Encoding.Unicode));
		}
		/// <summary>オブジェクトをXMLにシリアライズして、指定したストリームに書き込みます。</summary>
		public static void SaveTo<T>(T value, Stream stream)
		{
			if(stream==null) throw new ArgumentNullException("stream");
			// Disposing this StreamWriter also closes the caller's stream.
			using(TextWriter reader = new StreamWriter(stream, Encoding.Unicode))
			{
				SaveTo(value, reader);
			}
		}
		/// <summary>オブジェクトをXMLにシリアライズして、指定したライターに書き込みます。</summary>
		public static void SaveTo<T>(T value, TextWriter writer)
		{
			if(writer==null) throw new ArgumentNullException("writer");
			// Disposing the XmlTextWriter flushes the XML and closes the underlying writer as
			// well.
			using(XmlWriter xml = new XmlTextWriter(writer))
			{
				SaveTo(value, xml);
			}
		}
		/// <summary>オブジェクトをXMLにシリアライズして、指定したライターに書き込みます。</summary>
		public static void SaveTo<T>(T value, XmlWriter xml)
		{
			if(xml==null) throw new ArgumentNullException("xml");
			// The serializer is built from the static type T on every call, not from
			// value.GetType().
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			serializer.Serialize(xml, value);
		}
		/// <summary>オブジェクトをXMLにシリアライズして、文字列に変換します。</summary>
		public static string SaveToString<T>(T value)
		{
			using(StringWriter writer = new StringWriter())
			{
				SaveTo(value, writer);
				// StringWriter still returns its accumulated text after the XmlWriter has closed
				// it.
				return writer.ToString();
			}
		}
		/// <summary>オブジェクトをXMLにシリアライズして、XPathDocumentとして取得します。</summary>
		public static XPathDocument SaveToXPathDocument<T>(T value)
		{
			// The object is serialized to a string and parsed back, so the XPathDocument is a
			// read-only snapshot that does not follow later changes to value.
			string xml = SaveToString(value);
			using(StringReader reader = new StringReader(xml))
			{
				return new XPathDocument(reader);
			}
		}

		/// <summary>指定したパスのファイルから、指定した型にデシリアライズしたオブジェクトを返します。</summary>
		/// <remarks>指定したファイルが存在しない場合はdefault(T);または、コンストラクタを通したオブジェクトが返されます。</remarks>
		public static T LoadFrom<T>(string filePath)
			where T : new()
		{
			if(filePath==null) throw new ArgumentNullException("filePath");
			if(File.Exists(filePath)==false)
			{
				// default(T) is non-null only for value types, so int yields 0 and a struct its
				// zeroed value; for reference types the parameterless constructor required by the
				// new() constraint supplies the result.
				T t = default(T);
				if(t!=null) return t;
				return new T();
			}
			using(TextReader reader = new StreamReader(filePath, Encoding.Unicode))
			{
				return LoadFrom<T>(reader);
			}
		}

		/// <summary>指定したパスのファイルから、指定した型にデシリアライズしてvalueに格納します。返り値はファイルが存在したかを示します。</summary>
		public static bool LoadFrom<T>(string filePath, ref T value)
			where T : new()
		{
			if(filePath==null) throw new ArgumentNullException("filePath");
			if(File.Exists(filePath)==false) return false;
			using(TextReader reader = new StreamReader(filePath, Encoding.Unicode))
			{
				// value is assigned only when the file exists; otherwise it stays as passed in and
				// the method returns false.
				value = LoadFrom<T>(reader);
			}
			return true;
		}
		/// <summary>指定した入力ストリームから、指定した型にデシリアライズしたオブジェクトを返します。</summary>
		public static T LoadFrom<T>(Stream stream)
			where T : new()
		{
			if(stream==null) throw new ArgumentNullException("stream");
			using(TextReader reader = new StreamReader(stream, Encoding.Unicode))
			{
				// Leaving the using block disposes the StreamReader, which also closes the
				// caller's stream.
				return LoadFrom<T>(reader);
			}
		}
		/// <summary>指定したリーダーから、指定した型にデシリアライズしたオブジェクトを返します。</summary>
		public static T LoadFrom<T>(TextReader reader)
			where T : new()
		{
			if(reader==null) throw new ArgumentNullException("reader");
			using(XmlReader xml = new XmlTextReader(reader))
			{
				return LoadFrom<T>(xml);
			}
		}
		/// <summary>指定したドキュメントから、指定した型にデシリアライズしたオブジェクトを返します。</summary>
		public static T LoadFrom<T>(XmlDocument document)
			where T : new()
		{
			if(document==null) throw new ArgumentNullException("document");
			using(XmlReader reader = new XmlNodeReader(document))
			{
				// XmlNodeReader walks the in-memory document, so no text decoding takes place
				// here.
				return LoadFrom<T>(reader);
			}
		}
		/// <summary>指定したリーダーから、指定した型にデシリアライズしたオブジェクトを返します。</summary>
		public static T LoadFrom<T>(XmlReader xml)
			where T : new()
		{
			if(xml==null) throw new ArgumentNullException("xml");
			XmlSerializer serializer = new XmlSerializer(typeof(T));
			return (T)serializer.Deserialize(xml);
		}
		/// <summary>文字列から、指定した型にデシリアライズしたオブジェクトを返します。Encodingは標準のUnicodeを使用します。</summary>
		public static T LoadFromString<T>(string input)
			where T : new()
		{
			if(input==null) throw new ArgumentNullException("input");
			using(StringReader reader = new StringReader(input))
			{
				// Characters are read straight from the string, so no byte decoding is involved.
				return LoadFrom<T>(reader);
			}
		}
		/// <summary>文字列から、指定した型にデシリアライズしたオブジェクトを返します。Encodingは標準のUnicodeを使用します。</summary>
		public static void LoadFromString<T>(string input, ref T value)
			where T : new()
		{
			value = LoadFromString<T>(input);
		}

		/// <summary>親ディレクトリも含めて、指定したディレクトリが存在するかを保障します。</summary>
		public static void SetExistDirectory(string path)
		{
			if(path==null) throw new ArgumentNullException("path");
			// GetDirectoryName returns an empty string for a bare file name such as "a.xml", and
			// that case needs no folder.
			if(path.Length==0) return;
			if(Directory.Exists(path)) return;
			string pathParent = Path.GetDirectoryName(path);
			if(pathParent.Length==0) return;
			// Ancestors are handled by the recursive call before this level is created, so the
			// calls unwind from the outermost missing folder inward.
			SetExistDirectory(pathParent);
			Directory.CreateDirectory(path);
		}
		/// <summary>読み取り専用でも削除を行います。</summary>
		public static void ForceDeleteDirectory(string path)
		{
			// A missing folder is ignored instead of raising an exception.
			if(Directory.Exists(path)==false) return;
			// Files go first and subfolders next because Directory.Delete without the recursive
			// flag requires an empty directory; each file passes through ForceDeleteFile to clear
			// the read-only bit.
			foreach(var file in Directory.GetFiles(path))
			{
				ForceDeleteFile(file);
			}
			foreach(var folder in Directory.GetDirectories(path))
			{
				ForceDeleteDirectory(folder);
			}
			Directory.Delete(path);
		}
		/// <summary>読み取り専用でも削除を行います。</summary>
		public static void ForceDeleteFile(string path)
		{
			FileAttributes attribute = File.GetAttributes(path);
			// File.Delete refuses read-only files, so only that bit is removed and all other
			// attributes are kept.
			if( (attribute & FileAttributes.ReadOnly)!=0 )
			{
				attribute&=~FileAttributes.ReadOnly;
				File.SetAttributes(path, attribute);
			}
			File.Delete(path);
		}

		/// <summary>あるディレクトリ以下のファイルを再帰して、指定したフォルダにコピーします。</summary>
		/// <remarks>何らかの警告があった場合は何もしません。</remarks>
		public static void Copy(string src, string dest, bool recursive)
		{
			// Every file passes this filter, and every subfolder gets the same recursion answer.
			Copy(src, dest, (filePath)=>true, recursive);
		}
		/// <summary>あるディレクトリ以下のファイルを再帰して、指定したフォルダにコピーします。</summary>
		/// <remarks>何らかの警告があった場合は何もしません。</remarks>
		public static void Copy(string src, string dest, string[] suffixList, bool recursive)
		{
			if(suffixList==null) throw new ArgumentNullException("suffixList");
			// A file is copied when its path ends with any listed suffix; an empty list copies
			// nothing.
			Copy(src, dest, delegate(string file)
			{
				foreach(string suffix in suffixList)
				{
					if( file.EndsWith(suffix) )
					{
						return true;
					}
				}
				return false;
			}, recursive);
		}
		/// <summary>あるディレクトリ以下のファイルを再帰して、指定したフォルダにコピーします。</summary>
		/// <remarks>何らかの警告があった場合は何もしません。</remarks>
		public static void Copy(string src, string dest, Predicate<string> filePred, bool recursive)
		{
			Copy(src, dest, filePred, path=>recursive);
		}
		/// <summary>あるディレクトリ以下のファイルを再帰して、指定したフォルダにコピーします。</summary>
		/// <param name="src">コピーもとのルートとなるパスを指定します。</param>
		/// <param name="dest">ルート階層をコピーする先のパスを指定します。ルート階層より上のディレクトリが存在しない場合はコピーされません。</param>
		/// <param name="filePred">srcから算出した絶対パスを元に、コピーを行うか行わないかを指定します。</param>
		/// <param name="folderPred">srcから算出した絶対パスを元に、再帰すを行うか行わないかを指定します。</param>
		/// <remarks>警止が発生する場合はコピーを行いません、マルチスレッド対策は行われていません。</remarks>
		public static void Copy(string src, string dest, Predicate<string> filePred, Predicate<string> folderPred)
		{
			if(src==null) throw new ArgumentNullException("src");
			if(dest==null) throw new ArgumentNullException("dest");
			if(filePred==null) throw new ArgumentNullException("filePred");
			if(folderPred==null) throw new ArgumentNullException("folderPred");

			// When src names a file, dest is taken as the target file path rather than a folder,
			// the copy overwrites, and folderPred is never consulted.
			if( File.Exists(src) )
			{
				if( filePred(src) == true )
				{
					File.Copy(src, dest, true);
				}
				return;
			}
			// Wraps folderPred so that accepting a folder also creates its counterpart under dest.
			// GetFiles pushes a folder only after this returns true, so the destination folder
			// exists before any of its files are copied.
			Predicate<PathSetRA> foldPred = item =>
			{
				if(folderPred(item.Abstract)==false) return false;
				string destFolder = Path.Combine(dest, item.Relative);
				if(Directory.Exists(destFolder)==false)
				{
					Directory.CreateDirectory(destFolder);
				}
				return true;
			};
			SetExistDirectory(dest);
			// GetFiles is lazy, so copying interleaves with the directory walk.
			foreach(var pathset in GetFiles(src, foldPred))
			{
				if( filePred(pathset.Abstract)==true )
				{
					// Relative paths keep the tree shape: a file at src\x\y.txt has Relative
					// "x\y.txt" and lands at Path.Combine(dest, "x\y.txt").
					string destPath  = Path.Combine(dest,  pathset.Relative);
					File.Copy(pathset.Abstract, destPath, true);
				}
			}
		}
		/// <summary>指定したルートから、再帰すして、相対パスと絶対パスのセットを算出して返します。</summary>
		public static IEnumerable<PathSetRA> GetFiles(string root, bool recursive)
		{
			// Every subfolder gets the same answer, so the walk recurses into all subfolders or
			// none.
			return GetFiles(root, i => recursive);
		}
		/// <summary>指定したルートから、再帰すして、相対パスと絶対パスのセットを算出して返します。</summary>
		public static IEnumerable<PathSetRA> GetFiles(string root, Predicate<PathSetRA> folderPred)
		{
			// As this is an iterator, these checks and all directory access run only when
			// enumeration starts, not when the method is called.
			if(root==null) throw new ArgumentNullException("root");
			if(folderPred==null) throw new ArgumentNullException("folderPred");

			// The explicit stack holds relative paths instead of recursing; "" stands for the
			// root, since Path.Combine(root, "") yields root itself.
			Stack<string> folders = new Stack<string>();
			folders.Push(""); // root.
			while(folders.Count > 0)
			{
				string relative = folders.Pop();
				string folderPath = Path.Combine(root, relative);
				foreach(string file in Directory.GetFiles(folderPath))
				{
					// A folder's files are yielded before its subfolders are pushed, and the last
					// subfolder listed is popped first, so the walk is depth-first in reverse
					// listing order.
					yield return FromParentAndAbstract(relative, file);
				}
				foreach(string folder in Directory.GetDirectories(folderPath))
				{
					PathSetRA item = FromParentAndAbstract(relative, folder);
					// A rejected folder is skipped together with its whole subtree.
					if(folderPred(item))
					{
						folders.Push(item.Relative);
					}
				}
			}
		}
		/// <summary>ルートからの要素情報を変換します。</summary>
		static PathSetRA FromParentAndAbstract(string parentRel, string abs)
		{
			PathSetRA result;
			// Relative is built from the parent's relative path plus the entry name: parent "x"
			// and an entry named "y.txt" give "x\y.txt". Abstract keeps the path exactly as the
			// directory listing returned it.
			result.Relative = Path.Combine(parentRel, Path.GetFileName(abs));
			result.Abstract = abs;
			return result;
		}

		/// <summary>ソースのディレクトリのファイルに同期するように、出力先のディレクトリにあるファイルを削除・作成します。</summary>
		public static void Sync(string src, string dest, MethodT<SyncArg> fileAction, FunctionT<SyncArg, bool> folderAction)
		{
			// Walks src and dest together one folder level at a time. At each level the folder and
			// file names are sorted and merged by SortedAlgorithm.Union, then turned into SyncArg
			// values; fileAction sees every file name, and folderAction decides for every folder
			// name whether to descend into it.
			if(src==null) throw new ArgumentNullException("src");
			if(dest==null) throw new ArgumentNullException("dest");
			if(fileAction==null) throw new ArgumentNullException("fileAction");
			if(folderAction==null) throw new ArgumentNullException("fodlerAction");

			PathOp opSrc = new PathOp(src);
			PathOp opDst = new PathOp(dest);

			Stack<PathOp> folders = new Stack<PathOp>();
			folders.Push( new PathOp("") ); // root.
			while(folders.Count!=0)
			{
				var folder = folders.Pop();

				PathOp fullNameSrc = opSrc[folder];
				PathOp fullNameDst = opDst[folder];

				string[] foldersSrc, filesSrc, foldersDst, filesDst;

				GetEntryNames(fullNameSrc, out foldersSrc, out filesSrc);
				GetEntryNames(fullNameDst, out foldersDst, out filesDst);

				// Each union entry becomes a SyncArg holding the entry's name under both the
				// source and the destination folder, plus the mapped mode.
				FunctionT<UnionResult<string>,SyncArg> toSyncArg = i=>new SyncArg(
					fullNameSrc[i.Value],
					fullNameDst[i.Value],
					ToSyncArgModes(i.Mode)
					);
				
				// Source-only folders are set aside and passed to folderAction only after every
				// file at this level has been handled.
				List<string> removed = new List<string>();

				// Use folderAction.
				foreach(var result in SortedAlgorithm.Union(foldersSrc, foldersDst) )
				{
					// Only1 marks names found only in foldersSrc, the first Union argument, which
					// ToSyncArgModes maps to SourceOnly.
					if(result.Mode == UnionResultModes.Only1)
					{
						removed.Add(result.Value1);
						continue;
					}
					// Folders present in both trees or only in dest are offered first; a true
					// answer queues that subfolder for a later pass of the loop.
					if( folderAction( toSyncArg(result) ) )
					{
						folders.Push(folder[result.Value]);
					}
				}
				// Use fileAction.
				foreach(var result in SortedAlgorithm.Union(filesSrc, filesDst) )
				{
					// Every file name gets fileAction whatever its mode, and there is no return
					// value to consult.
					fileAction( toSyncArg(result) );
				}
				foreach(var name in removed)
				{
					SyncArg arg = new SyncArg(fullNameSrc[name], fullNameDst[name], SyncArgModes.SourceOnly);
					// Source-only folders receive SourceOnly mode and the same chance to be
					// descended into.
					if( folderAction( arg ) )
					{
						folders.Push(folder[name]);
					}
				}
			}
		}

		/// <summary>
		/// Maps union modes onto SyncArg modes; any other value throws ArgumentException.
		/// </summary>
		static SyncArgModes ToSyncArgModes(UnionResultModes mode)
		{
			switch(mode)
			{
			case UnionResultModes.Only1: return SyncArgModes.SourceOnly;
			case UnionResultModes.Only2: return SyncArgModes.DestinationOnly;
			case UnionResultModes.Both:  return SyncArgModes.Both;
			default: throw new ArgumentException("mode");
			}
		}

		static void GetEntryNames(string fullName, out string[] folders, out string[] files)
		{
			// A folder missing on one side yields empty lists, so every entry on the other side
			// shows up as one-sided.
			if( Directory.Exists(fullName) )
			{
				folders = Directory.GetDirectories(fullName);
				files  = Directory.GetFiles(fullName);
				// Full paths are cut down to bare names and sorted with Array.Sort, giving both
				// sides the same ordering before the union.
				ToNamesAndSort(folders);
				ToNamesAndSort(files);
			}
			else
			{
				folders = EmptyArray<string>.Instance;
				files = EmptyArray<string>.Instance;
			}
		}

		static void ToNamesAndSort(string[] names)
		{
			for(int i=0; i<names.Length; i++)
			{
				names[i] = Path.GetFileName(names[i]);
			}
			Array.Sort(names);
		}

		/// <summary>assert(enabled==true) see LockByPath(string);</summary>
		public static IDisposable LockByPath(string filePath, bool enabled)
		{
			// When locking is disabled, a shared no-op disposable is returned so callers can wrap
			// either case in the same using block.
			if(enabled) return LockByPath(filePath);
			return Disposable_Empty.Instance;
		}
		/// <summary>指定したファイルパスをロックして、解除を行うためのIDisposableのインスタンスを初期状態で返します。</summary>
		/// <remarks>IDisposable.Dispose()を呼ぶと解除されます。同じファイルパスで、一つのスレッドでのみこのメソッドを使用することが出来ます。</remarks>
		public static IDisposable LockByPath(string filePath)
		{
			// The mutex is named from the hash of the normalized path, so callers passing an equal
			// path wait on the same named Mutex. WaitOne blocks until that mutex is free. The
			// returned object's Dispose calls ReleaseMutex, which must run on the thread that
			// acquired the mutex.
			if(filePath==null) throw new ArgumentNullException("filePath");

			// Both steps run before hashing, so a relative path and its absolute form reach the
			// same mutex.
			filePath = Path.GetFullPath(filePath); // ディレクトリ区切りの統一
			filePath = PathUtility.Normalize(filePath); // ディレクトリ区切りの統一
			
			// 名前付きMutexを取得
			Mutex mutex = new Mutex(false, string.Format("QuaveZa_Path_{0}", filePath.GetHashCode()));
			// ロック要求
			if(mutex.WaitOne() == false) throw new Exception();
			// ロックの解除コールバックを返す。
			return new Disposable(()=>{ mutex.ReleaseMutex(); });
		}

		/// <summary>一行ずつ列挙する列挙子です。IEnumerableの実装です。</summary>
		/// <remarks>IEnumerableの性質上構造体にはなれませんでした。</remarks>
		public static IEnumerable<string> GetLines(string filePath, Encoding encoding)
		{
			// The file is opened when enumeration starts and closed when it ends or the enumerator
			// is disposed, so a foreach that breaks early still releases it.
			using(StreamReader reader = new StreamReader(filePath, encoding))
			{
				for(;;)
				{
					// ReadLine returns null only at end of input; an empty line comes back as ""
					// and is yielded.
					string line = reader.ReadLine();
					if(line == null)
					{
						break;
					}
					yield return line;
				}
			}
		}

		/// <summary>ウェブレスポンスをバイナリデータにダウンロードします。</summary>
		public static byte[] ReadToEnd(WebResponse response)
		{
			return ReadToEnd(response, int.MaxValue);
		}
		/// <summary>ストリームをバイナリデータにダウンロードします。</summary>
		public static byte[] ReadToEnd(Stream stream)
		{
			return ReadToEnd(stream, int.MaxValue);
		}

		/// <summary>ウェブレスポンスをバイナリデータにダウンロードします。指定したサイズを越える場合、LengthTooLongExceptionを投げます。</summary>
		public static byte[] ReadToEnd(WebResponse response, int maxLength)
		{
			if(response==null) throw new ArgumentNullException("response");
			if(maxLength<0) throw new ArgumentOutOfRangeException("maxLength");

			// ContentLength reports -1 when the size is unknown, and -1 is also kept when reading
			// the property throws; both cases fall back to reading the stream under the limit.
			long length = -1;
			try
			{
				length = response.ContentLength;
			}
			catch
			{
			}
			// A declared size over the limit fails before the body is opened: maxLength 1000 with
			// ContentLength 1500 throws here.
			if(length > maxLength)
			{
				throw new LengthTooLongException(maxLength, length);
			}
			using(Stream stream = response.GetResponseStream())
			{
				if(length == -1)
				{
					return ReadToEnd(stream, maxLength);
				}
				else
				{
					// With a known length the body must contain exactly that many bytes;
					// ReadToEndImpl throws if it ends early or holds more.
					return ReadToEndImpl(stream, (int)length);
				}
			}
		}
		/// <summary>ストリームをバイナリデータにダウンロードします。指定したサイズの入力を越える場合、LengthTooLongExceptionを投げます。</summary>
		public static byte[] ReadToEnd(Stream stream, int maxLength)
		{
			if(stream==null) throw new ArgumentNullException("stream");
			if(maxLength<0) throw new ArgumentOutOfRangeException("maxLength");

			long length = -1;
			// Only seekable streams report Length; for other streams, or when Length throws,
			// length stays -1 and the chunked loop below is used.
			if(stream.CanSeek)
			{
				try
				{
					length = stream.Length;
				}
				catch
				{
				}
			}
			if( length >= 0 )
			{
				if( length > maxLength )
				{
					throw new LengthTooLongException(maxLength, length);
				}
				// The cast cannot overflow, since length is at most maxLength, an int.
				return ReadToEndImpl(stream, (int)length);
			}
			else
			{
				List<byte> list = new List<byte>();
				byte[] temp = new byte[1024];
				// Reads 1024-byte chunks until Read returns 0. With maxLength 2000 and a 1500-byte
				// stream it reads 1024, then 476, then 0, and returns 1500 bytes. Once the
				// collected count reaches maxLength the loop stops and throws.
				while( list.Count < maxLength )
				{
					int readbyte = stream.Read(temp, 0, temp.Length);
					if(readbyte == 0)
					{
						return list.ToArray();
					}
					for(int i=0; i<readbyte; i++)
					{
						list.Add(temp[i]);
					}
				}
				throw new LengthTooLongException(maxLength);
			}
		}

		static byte[] ReadToEndImpl(Stream stream, int length)
		{
			byte[] buf = new byte[length];
			// Read may return fewer bytes than requested, so reads repeat until the buffer is
			// full; a 0 return before that means the stream ended short, and the method throws.
			for(int totalRead=0; totalRead!=length; )
			{
				int read = stream.Read(buf, totalRead, length - totalRead);
				totalRead+=read;
				if(read==0) throw new Exception();
			}
			// A final single-byte probe: anything other than end of stream means the stream is
			// longer than length, which also throws.
			if(stream.ReadByte() != -1 ) throw new Exception();
			return buf;
		}
	}
}
