/*
 * Describes a set of texts to open and places them into a view manager. Groups hold sort groups,
 * and each sort group holds item groups. An item group expands its path into text items in one of
 * three ways: as a single file, as a Subversion listing, or by a directory walk in which segments
 * starting with '?' are regular expressions. Open asks each sort group for its sorted items,
 * inserts them one after another at the active view, then reactivates the saved view and caret.
 * Text_EqualTo and Title read the same tree to compare paths and to build a quoted display list.
 */
using QuaveZa;
using QuaveZa.Text;
using RekisaLib.Svn;
using RekisaLib.Text;
using RekisaLib.Utility;
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace RekisaLib {
	public class OpenInfo {
		/// <summary>
		/// Texts to open, in the order Open inserts them; an empty array makes IsEmpty true and
		/// Open inserts nothing.
		/// </summary>
		public SortGroup[] Groups;

		/// <summary>表示すべきビューの数です。</summary>
		public int ViewCount;
		/// <summary>アクティブなビューのIDです。</summary>
		public string ActiveFileId;
		/// <summary>アクティブなビューのキャレットの位置です。</summary>
		public TextPos CaretPos;

		public OpenInfo()
		{
			Groups = new SortGroup[] { };
			ViewCount = 0;
			ActiveFileId = "";
			CaretPos = new TextPos(0, 0);
		}
		/// <summary>
		/// Wraps one path in one item group inside one unsorted sort group, so Open inserts that
		/// path's items in the order they are produced.
		/// </summary>
		public OpenInfo(string path, string[] encodingList,
			string inputFilterName, string compareFilterName, string title)
		{
			Groups = new SortGroup[] { new SortGroup(
				new ItemGroup[] { new ItemGroup(
					path, encodingList, inputFilterName, compareFilterName, title
				) }, SortType.None
			) };
			ViewCount = 0;
			ActiveFileId = "";
			CaretPos = new TextPos(0, 0);
		}

		public void Open(ViewManager manager, InputFilter[] filterList)
		{
			// Zero means no saved view count, which leaves the manager's current maximum
			// untouched.
			if (ViewCount != 0) {
				manager.ViewCountMax = ViewCount;
			}
			// New items go at the active view, or at the first shown view when there is none
			// (negative index); the view index counts from the first shown text.
			int insIndex = manager.ViewFirst + Math.Max(manager.ActiveViewIndex, 0);
			for (int i = 0; i < Groups.Length; i++) {
				TextItem[] items = Groups[i].GetTextItems(filterList);
				manager.DataManager.Insert(insIndex, items);
				// Advancing by the count just inserted keeps the groups in array order; with
				// groups of 3 and 2 items starting at 4, the second group goes in at 7.
				insIndex += items.Length;
			}
			// Runs after every insertion so the view with this id can be among the items just
			// added; an empty id skips activation.
			if (ActiveFileId.Length != 0) {
				manager.SetActiveView_ById(ActiveFileId, CaretPos);
			}
		}
		/// <summary>
		/// Order-sensitive comparison that in the end compares only item paths; sort types,
		/// encodings, filters and titles take no part.
		/// </summary>
		public bool Text_EqualTo(OpenInfo info)
		{
			if (Groups.Length != info.Groups.Length) { return false; }

			for (int i = 0; i < Groups.Length; i++) {
				if (!Groups[i].Text_EqualTo(info.Groups[i])) { return false; }
			}
			return true;
		}

		public string Title
		{
			// Builds "a" , "b" style text from every non-null display title. The 64-character
			// check runs before a title is appended, so the text can pass 64 characters before it
			// is cut off with " , ...". With no titles at all the result is a lone quote.
			get {
				StringBuilder str = new StringBuilder();

				for (int i = 0; i < Groups.Length; i++) {
					SortGroup gr = Groups[i];

					for (int j = 0; j < gr.ItemGroups.Length; j++) {
						string title = gr.ItemGroups[j].DisplayTitle;
						if (title != null) {
							if (str.Length >= 64) {
								str.Append("\" , ...");
								return str.ToString();
							}
							if (str.Length != 0) {
								str.Append("\" , \"");
							} else {
								str.Append("\"");
							}
							str.Append(title);
						}
					}
				}
				str.Append("\"");
				return str.ToString();
			}
		}
		public bool IsEmpty { get { return Groups.Length == 0; } }

		/// <summary>
		/// Ascending by modification time; the Reverse variants swap the arguments rather than
		/// negating the result.
		/// </summary>
		private class CompTextItem_By_ModifyTime : IComparer<TextItem> {
			public int Compare(TextItem x, TextItem y)
			{
				return x.ModifyTime.CompareTo(y.ModifyTime);
			}
		}
		private class CompTextItem_By_ModifyTime_Reverse : IComparer<TextItem> {
			public int Compare(TextItem x, TextItem y)
			{
				return y.ModifyTime.CompareTo(x.ModifyTime);
			}
		}
		private class CompTextItem_By_Title : IComparer<TextItem> {
			public int Compare(TextItem x, TextItem y)
			{
				return x.Title.CompareTo(y.Title);
			}
		}
		private class CompTextItem_By_Title_Reverse : IComparer<TextItem> {
			public int Compare(TextItem x, TextItem y)
			{
				return y.Title.CompareTo(x.Title);
			}
		}
		/// <summary>
		/// First and Last share the values of None and Original. Unknown, None and Original reach
		/// no sort in GetTextItems, so they keep the order the item groups produced.
		/// </summary>
		public enum SortType { Unknown, None, ModifyTime, ModifyTime_Reverse, Title, Title_Reverse, Original, First = None, Last = Original }
		public class SortGroup {
			public SortGroup() { ItemGroups = new ItemGroup[] { }; SortType = SortType.None; }
			public SortGroup(ItemGroup[] itemGroups, SortType sortType)
			{
				ItemGroups = itemGroups;
				SortType = sortType;
			}
			/// <summary>
			/// Gathers items from all item groups into one list before sorting, so a sort mixes
			/// items across item groups rather than within each one.
			/// </summary>
			public TextItem[] GetTextItems(InputFilter[] filterList)
			{
				List<TextItem> list = new List<TextItem>();
				foreach (ItemGroup gr in ItemGroups) {
					gr.GetTextItems(list, filterList);
				}
				switch (SortType) {
				case SortType.ModifyTime:
					list.Sort(new CompTextItem_By_ModifyTime());
					break;
				case SortType.ModifyTime_Reverse:
					list.Sort(new CompTextItem_By_ModifyTime_Reverse());
					break;
				case SortType.Title:
					list.Sort(new CompTextItem_By_Title());
					break;
				case SortType.Title_Reverse:
					list.Sort(new CompTextItem_By_Title_Reverse());
					break;
				default:
					break;
				}
				return list.ToArray();
			}

			public bool Text_EqualTo(SortGroup group)
			{
				if (ItemGroups.Length != group.ItemGroups.Length) { return false; }

				for (int i = 0; i < ItemGroups.Length; i++) {
					if (!ItemGroups[i].Text_EqualTo(group.ItemGroups[i])) {
						return false;
					}
				}
				return true;
			}

			public ItemGroup[] ItemGroups;
			public SortType SortType;
		}
		public class ItemGroup {
			public ItemGroup()
			{
				EncodingList = AppUtility.JapaneseEncodingNameList;
				Path = null;
				InputFilterName = null;
				CompareFilterName = null;
				Title = null;
			}
			public ItemGroup(
				string path, string[] encodngList, string inputFilterName,
				string compareFilterName, string title)
			{
				Path = path;
				EncodingList = encodngList;
				InputFilterName = inputFilterName;
				CompareFilterName = compareFilterName;
				Title = title;
			}

			/// <summary>
			/// Only items appended by this call, from oldcount on, get the override title; items
			/// already in the shared list from earlier item groups keep their own.
			/// </summary>
			public void GetTextItems(List<TextItem> list, InputFilter[] filterList)
			{
				int oldcount = list.Count;
				GetTextItems_Impl(list, filterList);

				if (Title != null) {
					for (int i = oldcount; i < list.Count; i++) {
						TextItem item = list[i];
						item.Title = Title;
						item.ShortTitle = Title;
					}
				}
			}
			private void GetTextItems_Impl(List<TextItem> list, InputFilter[] filterList)
			{
				// Filter names are resolved before the null-path check, and a name with no match
				// yields the shared empty filter.
				InputFilter inputFilter = InputFilter.GetFilter(filterList, InputFilterName);
				InputFilter compareFilter = InputFilter.GetFilter(filterList, CompareFilterName);

				if (Path == null) { return; }

				// A Subversion path is handled there in full and never falls through to file
				// handling.
				if (GetTextItems_Svn(list, inputFilter, compareFilter)) { return; }

				// The encoding list is used only for a plain path; files found through a '?'
				// pattern are opened without it.
				Encoding[] encList = AppUtility.EncodingName_to_Encoding(EncodingList);

				int index = Path.IndexOf("?");
				if (index == -1) {
					list.Add(new TextItem(
						new TextSource_File(Path, encList),
						inputFilter, compareFilter
					));
				} else {
					// A '?' must start a segment, directly after '/' or '\'. The base directory is
					// the text before that separator. Any other placement is rejected with an
					// exception.
					if (index == 0 || (
						Path[index - 1] != '/' && Path[index - 1] != '\\'
					)) {
						throw new Exception();
					}
					int next;
					Regex regex;
					List<DirectoryInfo> list1 = new List<DirectoryInfo>();
					List<DirectoryInfo> list2 = new List<DirectoryInfo>();
					list1.Add(new DirectoryInfo(Path.Substring(0, index - 1)));

					// Walks one '/'-separated segment per pass, with list1 holding the directories
					// reached so far. Example: "C:/logs/?20\d\d/app.txt" starts in C:/logs and
					// keeps the subdirectories whose names fully match ^20\d\d$, ignoring case. It
					// then leaves index on "app.txt", where the loop stops because no '/' follows.
					// Only '/' ends a segment here, so a backslash inside a pattern stays part of
					// the regex.
					for (; ; ) {
						next = Path.IndexOf('/', index + 1);
						if (next == -1) { break; }
						if (Path[index] == '?') {
							// The text after '?' goes into the regex unescaped and anchored at
							// both ends, so it has to match a whole name.
							regex = new Regex(
								"^" +Path.Substring(index + 1, next - (index + 1)) + "$",
								RegexOptions.IgnoreCase | RegexOptions.Singleline
							);
							for (int i = 0; i < list1.Count; i++) {
								AddMatchDirs(
									list1[i].GetDirectories(), regex, list2
								);
							}
							// Matches were collected in list2; clearing list1 and swapping leaves
							// the matches in list1 and an empty list2 for the next pattern
							// segment.
							list1.Clear();
							BasicUtility.Swap(ref list1, ref list2);
						} else {
							string dirName = Path.Substring(index, next - index);

							// Iterates backwards so RemoveAt cannot shift entries not yet visited.
							// Each directory is replaced by its named child, or dropped when that
							// child does not exist.
							for (int i = list1.Count - 1; i >= 0; i--) {
								DirectoryInfo dir = list1[i];
								DirectoryInfo dir2 = new DirectoryInfo(
									System.IO.Path.Combine(dir.FullName, dirName)
								);
								if (dir2.Exists) {
									list1[i] = dir2;
								} else {
									list1.RemoveAt(i);
								}
							}
						}
						index = next + 1;
					}

					// A path ending in '/' leaves no file segment and is rejected.
					if (index == Path.Length) { throw new Exception(); }
					if (Path[index] == '?') {
						regex = new Regex(
							"^" + Path.Substring(index + 1) + "$",
							RegexOptions.IgnoreCase | RegexOptions.Singleline
						);
						// Reused for each directory and cleared after its files become items, so
						// matches from one directory are not added again for the next.
						List<FileInfo> list3 = new List<FileInfo>();
						foreach (DirectoryInfo dir in list1) {
							AddMatchDirs(dir.GetFiles(), regex, list3);
							foreach (FileInfo file in list3) {
								list.Add(new TextItem(
									new TextSource_File(file.FullName),
									inputFilter, compareFilter
								));
							}
							list3.Clear();
						}
					} else {
						// A literal last segment is checked in every directory reached;
						// directories without that file are skipped without error.
						string fileName = "/" + Path.Substring(index);

						for (int i = 0; i < list1.Count; i++) {
							string path = list1[i].FullName + fileName;
							if (File.Exists(path)) {
								list.Add(new TextItem(
									new TextSource_File(path),
									inputFilter, compareFilter
								));
							}
						}
					}
				}
			}
			private bool GetTextItems_Svn(
				List<TextItem> list, InputFilter inputFilter, InputFilter compareFilter)
			{
				// Group 1 is greedy and group 2 lazy inside the final brackets, so
				// "Subversion:x[y]" gives "x" and "y". Both are passed to EnumRevision as they
				// stand.
				Regex regex = new Regex(@"^Subversion:(.*)\[(.*?)\]$");
				Match match = regex.Match(Path);
				if (!match.Success) { return false; }

				SvnWrapper svn = new SvnWrapper();

				SvnWrapper.SvnItem[] items = svn.EnumRevision(
					match.Groups[1].ToString(), match.Groups[2].ToString()
				);
				foreach (SvnWrapper.SvnItem item in items) {
					list.Add(new TextItem(new TextSource_Svn(item), inputFilter, compareFilter));
				}
				// Returns true even when no revisions came back, which still stops file handling.
				return true;
			}
			public bool Text_EqualTo(ItemGroup group)
			{
				// Ordinal string comparison, under which two null paths compare equal.
				return Path == group.Path;
			}

			public string DisplayTitle
			{
				// Gives the last path segment, or null for a null path so that Title skips it. If
				// a segment starts with '?', the path is split again from that segment on '/'
				// alone, because splitting on '\' would cut a regex apart. For example,
				// "C:/logs/?.*\.log" first splits into "C:", "logs", "?.*", ".log", and the second
				// split returns "?.*\.log". The sum adds one character per separator to find where
				// that segment starts.
				get {
					if (Path == null) { return null; }
					string[] str = Path.Split(new char[] { '/', '\\' });

					int sum = 0;
					for (int i = 0; i < str.Length; i++) {
						if (str[i].Length != 0 && str[i][0] == '?') {
							str = Path.Substring(sum).Split(new char[] { '/' });
							break;
						}
						sum += str[i].Length + 1;
					}
					return str[str.Length - 1];
				}
			}

			/// <summary>
			/// Tests only each entry's Name, not its full path, and appends matches in array order;
			/// it serves for both directories and files.
			/// </summary>
			private static void AddMatchDirs<T>(T[] items, Regex regex, List<T> list)
				where T : FileSystemInfo
			{
				for (int j = 0; j < items.Length; j++) {
					if (regex.IsMatch(items[j].Name)) {
						list.Add(items[j]);
					}
				}
			}
			/// <summary>
			/// The parameterless constructor fills this with the Japanese encoding name list; a
			/// null Path makes the group produce no items.
			/// </summary>
			public string[] EncodingList;
			public string Path;
			public string InputFilterName;
			public string CompareFilterName;
			public string Title;
		}
	}
}
