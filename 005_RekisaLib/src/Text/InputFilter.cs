/*
 * A titled list of regex replacements run in order over a text. Setting Title also recomputes Id
 * through the command-name normalizer. Lookups match either value and fall back to the shared
 * empty filter when nothing matches.
 */
using System;
using QuaveZa.Text;
using RekisaLib.Utility;

namespace RekisaLib.Text {
	[Serializable]
	public class InputFilter {
		public InputFilter() : this(EmptyReplaceRegexList) { }
		public InputFilter(ReplaceRegex[] regexList)
		{
			Title = "無名";
			RegexList = regexList;
		}
		public InputFilter(string title, ReplaceRegex[] regexList)
		{
			Title = title;
			RegexList = regexList;
		}

		/// <summary>
		/// Each replacement receives the previous one's output; with an empty list the wrapped
		/// input comes back unchanged.
		/// </summary>
		public ReplaceRegex.TargetData Operate(string text)
		{
			var data = new ReplaceRegex.TargetData(text);

			for (int i = 0; i < RegexList.Length; i++) {
				data = RegexList[i].Operate(data);
			}
			return data;
		}

		/// <summary>Operate を呼ばない事が出来るかどうか。</summary>
		public bool IsEmpty { get { return RegexList.Length == 0; } }

		public string Id { get { return id; } }

		public string Title
		{
			get { return title; }
			set {
				title = value;
				id = AppUtility.NormalizeCommandName(value);
			}
		}

		/// <summary>
		/// The first filter whose title or id equals the name wins; a null name matches nothing.
		/// </summary>
		public static InputFilter FindFilter(InputFilter[] list, string name)
		{
			for (int i = 0; i < list.Length; i++)
			{
				if (list[i].Title.Equals(name) || list[i].Id.Equals(name))
				{
					return list[i];
				}
			}
			return null;
		}
		/// <summary>
		/// Every unmatched name gets the same static Empty instance, so all such callers share that
		/// one object.
		/// </summary>
		public static InputFilter GetFilter(InputFilter[] list, string name)
		{
			InputFilter filter = FindFilter(list, name);
			if (filter == null) { filter = Empty; }
			return filter;
		}

		private static ReplaceRegex[] EmptyReplaceRegexList = new ReplaceRegex[] { };
		/// <summary>空のフィルタです。</summary>
		public static InputFilter Empty = new InputFilter();

		public ReplaceRegex[] RegexList;

		private string title, id;
	}
}
