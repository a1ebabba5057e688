/*
 * Applies a multiline regex replacement and records which ranges of the output came from which
 * ranges of the input. The Replacement setter parses the replacement text into parts, each a
 * literal that may be followed by a match-group reference. Operate then has a ReplaceProcesser
 * build each match's output from those parts. Along the way it adds mapping entries for the
 * unchanged text between matches and for each copied group, but none for literal replacement text.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Serialization;

namespace RekisaLib.Text {
	[Serializable()]
	public struct ReplaceRegex {
		private Regex pattern;
		private ReplacementPart[] replacement;

		/// <summary>
		/// 指定された正規表現とその置換文字列に基づいて、ReplaceRegexクラスのインスタンスを初期化します。
		/// </summary>
		/// <param name="pattern">任意の正規表現。</param>
		/// <param name="replacement">置換する文字列。$0-$9でマッチした文字列を参照できます。制御文字として\\n、\\t、\\\\が使用できます。</param>
		public ReplaceRegex(string pattern, string replacement) {
			this.pattern = new Regex(pattern, RegexOptions.Multiline);
			this.replacement = null;
			this.Replacement = replacement;
		}

		/// <summary>
		/// Marks a part with no group reference; the parser gives this value only to the final
		/// part.
		/// </summary>
		private static int BadMatchGroup { get { return int.MaxValue; } }

		/// <summary>
		/// 文字列に置換操作を行いマッピング情報を生成します。
		/// </summary>
		public TargetData Operate(TargetData data) {
			TargetData dest = new TargetData();
			dest.Mapping = new IntRangeMappingList(data.Mapping);
			ReplaceProcesser processer = new ReplaceProcesser(this.replacement, dest.Mapping);
			dest.Text = pattern.Replace(data.Text, new MatchEvaluator(processer.Replace));
			// Replace maps text only up to each match, so the tail after the last match is mapped
			// here. Example: "xaby" with pattern "ab" and replacement "[\0]" gives "x[ab]y". The
			// entries (source start, output start, length) are (0,0,1), (1,2,2) for the group, and
			// (3,5,1) added by this call.
			processer.AddMappingItem(data.Text.Length);
			return dest;
		}

		/// <summary>
		/// 文字列に置換操作を行い操作後の文字列を返します。
		/// </summary>
		public string Operate(string text) {
			return this.Operate(new TargetData(text)).Text;
		}

		/// <summary>
		/// メッセージ用の置換条件を表す文字列を返します。
		/// </summary>
		public string Title {
			get {
				return '"' + this.Pattern + "\" → \"" + this.Replacement + '"';
			}
		}

		/// <summary>
		/// 正規表現を取得または設定します。
		/// </summary>
		public string Pattern {
			get {
				return pattern.ToString();
			}
			set {
				pattern = new Regex(value, RegexOptions.Multiline);
			}
		}

		/// <summary>
		/// 置換する文字列を取得または設定します。
		/// </summary>
		public string Replacement {
			get {
				string ret = "";
				for (int i = 0; i < replacement.Length; i++)
					ret += replacement[i].ToString();
				return ret;
			}
			// Scans for a backslash followed by another character. \n and \t add a newline or a
			// tab, and \\ adds one backslash. A digit closes the current part with that group
			// number. Any other character is kept and the backslash is dropped. For "a\1b" the
			// parts are ("a", group 1) and ("b", none).
			set {
				List<ReplacementPart> partList = new List<ReplacementPart>();
				int srcBegin = 0;
				ReplacementPart part = new ReplacementPart();
				part.Text = "";
				for (int i = 0; i < value.Length; i++)
					if (value[i] == '\\' && i + 1 < value.Length) {
						part.Text += value.Substring(srcBegin, i - srcBegin);
						srcBegin = i + 2;
						switch (value[i + 1]) {
						case 'n': part.Text += '\n'; continue;
						case 't': part.Text += '\t'; continue;
						case '\\': part.Text += '\\'; i++; continue;
						}
						try {
							part.MatchGroup = Convert.ToInt32(value[i + 1].ToString());
							partList.Add(part);
							part.Text = "";
						}
						catch {
							srcBegin = i + 1;
						}
					}
				part.Text += value.Substring(srcBegin);
				part.MatchGroup = BadMatchGroup;
				partList.Add(part);
				this.replacement = partList.ToArray();
			}
		}

		public struct TargetData {
			public string Text;

			public IntRangeMappingList Mapping;

			public TargetData(string text) {
				this.Text = text;
				this.Mapping = new IntRangeMappingList();
			}
		}

		[Serializable()]
		private struct ReplacementPart {
			public string Text;

			public int MatchGroup;

			/// <summary>
			/// Escapes backslash, tab and newline the way the Replacement setter reads them, so the
			/// Replacement getter's text parses back into equivalent parts.
			/// </summary>
			public override string ToString() {
				string text = this.Text.Replace("\\", @"\\");
				text = text.Replace("\t", @"\t");
				text = text.Replace("\n", @"\n");
				if (this.MatchGroup != ReplaceRegex.BadMatchGroup)
					text += @"\" + this.MatchGroup.ToString();
				return text;
			}
		}

		private class ReplaceProcesser {
			private int srcIndex;

			private int destIndex;

			private ReplacementPart[] replacement;

			private IntRangeMappingList mapping;

			private StringBuilder builder;

			public ReplaceProcesser(ReplacementPart[] replacement, IntRangeMappingList mapping) {
				this.replacement = replacement;
				this.mapping = mapping;
				this.srcIndex = 0;
				this.destIndex = 0;
				this.builder = new StringBuilder();
			}

			/// <summary>
			/// Runs once per match. It first maps the unchanged stretch before the match, then
			/// appends each part's literal and group value. Each group is mapped from its source
			/// index to destIndex plus the builder's current length, which is where that group
			/// lands in the output.
			/// </summary>
			public string Replace(Match match) {
				AddMappingItem(match.Index);
				for (int i = 0; i < this.replacement.Length; i++) {
					this.builder.Append(this.replacement[i].Text);
					if (this.replacement[i].MatchGroup != BadMatchGroup) {
						Group g = match.Groups[this.replacement[i].MatchGroup];
						this.mapping.Add(new IntRangeMapping(g.Index, this.destIndex + this.builder.Length, g.Length));
						this.builder.Append(g.Value);
					}
				}

				string result=builder.ToString();
				this.srcIndex += match.Length;
				this.destIndex += result.Length;
				builder.Remove(0, builder.Length);
				return result;
			}

			/// <summary>
			/// Maps the stretch from srcIndex up to currentSrcIndex one-to-one and advances both
			/// indexes by its length; an empty stretch adds nothing.
			/// </summary>
			public void AddMappingItem(int currentSrcIndex) {
				int length = currentSrcIndex - this.srcIndex;
				if (length == 0)
					return;
				this.mapping.Add(new IntRangeMapping(this.srcIndex, this.destIndex, length));
				this.srcIndex += length;
				this.destIndex += length;
			}
		}
	}
}
