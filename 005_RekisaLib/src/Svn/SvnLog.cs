/*
 * Parses a Subversion XML log into an array of LogEntry values, one for each logentry element. The
 * constructor skips to the first element and hands the reader to ReadLog. Each nested constructor
 * then pulls nodes from that same reader up to the end tag of its own element, so the reader
 * position is state shared down the chain. A wrong log, logentry or path name, a missing revision
 * or action attribute, or input that ends before a closing tag throws a plain Exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Xml;

namespace RekisaLib.Svn {
	public class SvnLog {
		private LogEntry[] entryList;

		public SvnLog(Stream stream, Encoding encoding) {
			XmlTextReader reader;
			// Without an encoding, XmlTextReader reads the raw stream and takes the encoding from
			// the XML itself; otherwise the given encoding decodes the bytes.
			if (encoding == null)
				reader = new XmlTextReader(stream);
			else
				reader = new XmlTextReader(new StreamReader(stream, encoding));
			reader.DtdProcessing = DtdProcessing.Prohibit;
			while (reader.Read()) {
				if (reader.NodeType == XmlNodeType.Element) {
					this.entryList = ReadLog(reader);
					return;
				}
			}
		}

		private static LogEntry[] ReadLog(XmlReader reader) {
			if (reader.Name != "log")
				throw new Exception();
			List<LogEntry> list = new List<LogEntry>();
			while (reader.Read()) {
				switch (reader.NodeType) {
				case XmlNodeType.Element:
					list.Add(new LogEntry(reader)); break;
				case XmlNodeType.EndElement:
					return list.ToArray();
				}
			}
			throw new Exception();
		}

		public void SortByNew() {
			// CompByNew negates the revision comparison, so the highest revision comes first.
			Array.Sort(entryList, new CompByNew());
		}

		public LogEntry[] LogEntryList {
			get {
				return entryList;
			}
		}

		public enum Action {
			Add,
			Modify,
			Delete,
			Replace
		}

		public struct PathItem {
			public Action Action;

			public string Path;

			public string CopyFrom_Path;

			public int CopyFrom_Revision;

			public PathItem(XmlReader reader) {
				if (reader.Name != "path")
					throw new Exception();
				// copyfrom-path and copyfrom-rev are optional; when absent they leave null and -1,
				// and GetFromPath uses the null to tell copied paths apart.
				if (reader.MoveToAttribute("copyfrom-path"))
					CopyFrom_Path = reader.Value;
				else
					CopyFrom_Path = null;

				if (reader.MoveToAttribute("copyfrom-rev"))
					CopyFrom_Revision = XmlConvert.ToInt32(reader.Value);
				else
					CopyFrom_Revision = -1;

				if (reader.MoveToAttribute("action")) {
					switch (reader.Value) {
					case "A": this.Action = Action.Add; break;
					case "M": this.Action = Action.Modify; break;
					case "D": this.Action = Action.Delete; break;
					case "R": this.Action = Action.Replace; break;
					default: throw new Exception();
					}
				}
				else
					throw new Exception();
				// MoveToAttribute left the reader on an attribute, so it must return to the
				// element before ReadInnerXml reads the path text.
				reader.MoveToElement();
				this.Path = reader.ReadInnerXml();
			}
		}

		public struct LogEntry {
			public int Revision;

			public string Author;

			public DateTime Date;

			public PathItem[] Paths;

			public string Message;

			public LogEntry(XmlReader reader) {
				if (reader.Name != "logentry")
					throw new Exception();
				if (reader.MoveToAttribute("revision"))
					Revision = XmlConvert.ToInt32(reader.Value);
				else
					throw new Exception();
				// Child elements are optional; missing ones keep these defaults, and Paths stays
				// null when there is no paths element.
				Author = "";
				Date = DateTime.MinValue;
				Paths = null;
				Message = "";
				while (reader.Read()) {
					switch (reader.NodeType) {
					case XmlNodeType.Element:
						switch (reader.Name) {
						case "author":
							Author = reader.ReadInnerXml(); break;
						case "date":
							Date = XmlConvert.ToDateTime(reader.ReadInnerXml(), XmlDateTimeSerializationMode.Utc); break;
						case "paths":
							Paths = ReadPaths(reader); break;
						case "msg":
							Message = reader.ReadInnerXml(); break;
						}
						break;
					case XmlNodeType.EndElement:
						reader.Read();
						return;
					}
				}
				throw new Exception();
			}

			private static PathItem[] ReadPaths(XmlReader reader) {
				System.Collections.Generic.List<PathItem> list = new List<PathItem>();
				while (reader.Read()) {
					switch (reader.NodeType) {
					case XmlNodeType.Element:
						list.Add(new PathItem(reader));
						break;
					case XmlNodeType.EndElement:
						reader.Read();
						return list.ToArray();
					}
				}
				throw new Exception();
			}

			/// <summary>
			/// Finds the changed path that occurs earliest in path and ends at the end of path or
			/// just before a '/'. Entries without a copy source count only when they reach the end
			/// of path. If the winning entry was copied, that part of path is replaced by its
			/// source: "/trunk/b" copied from "/trunk/a" turns "/trunk/b/x.cs" into
			/// "/trunk/a/x.cs". Otherwise path is returned unchanged.
			/// </summary>
			public string GetFromPath(string path) {
				int foundI = -1;
				int foundPos = int.MaxValue;
				for (int i = 0; i < this.Paths.Length; i++) {
					int j = path.IndexOf(Paths[i].Path);
					if (j != -1 && j < foundPos)
						if (j + Paths[i].Path.Length >= path.Length || Paths[i].CopyFrom_Path != null) {
							int k = j + Paths[i].Path.Length;
							if (k == path.Length || path[k] == '/') {
								foundI = i;
								foundPos = j;
							}
						}
				}
				if (foundI != -1 && Paths[foundI].CopyFrom_Path != null)
					return path.Substring(0, foundPos) + Paths[foundI].CopyFrom_Path + path.Substring(foundPos + Paths[foundI].Path.Length);
				else
					return path;
			}
		}

		private class CompByNew : IComparer<LogEntry> {
			public int Compare(LogEntry x, LogEntry y) {
				return -x.Revision.CompareTo(y.Revision);
			}
		}
	}
}
