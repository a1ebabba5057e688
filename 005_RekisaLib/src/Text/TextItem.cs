/*
 * Holds one text loaded from a TextSource, together with the caret over it. Ready reads the
 * source, normalizes line breaks to \n and records where each source line starts. It then runs the
 * input filter and splits the result into the Text lines, keeping the filter's offset mapping so
 * positions can be converted between filtered and source coordinates. Release drops all of that
 * but keeps the caret in source coordinates so the next Ready can restore it. Caret changes go
 * through the CaretState setter, CompareText is a second, lazily filtered copy of the lines, and
 * the LayoutManager built by Ready forwards repaint requests through UpdatePaint.
 */
using System;
using System.Drawing.Text;
using System.Collections.Generic;
using System.Text;

using QuaveZa;
using QuaveZa.Text;
using RekisaLib.Utility;
using RekisaLib.TextLayout;

namespace RekisaLib.Text
{
	/// <summary>文字列データを保持するクラスです。</summary>
	public class TextItem
	{
		/// <summary>
		/// Receives the caret before and after a change raised by the CaretState setter.
		/// </summary>
		public delegate void CaretStateChanged_EventHandler(CaretState oldCaret, CaretState newCaret);
		
		enum Status {NotReady, Ready}
		
		event EventHandler readyTextEvent;
		event CaretStateChanged_EventHandler caretStateChanged;
		event NoParamMethod updatePaint;
		
		/// <summary>
		/// Weak cache of the CompareText lines; it can be collected at any time and is then rebuilt
		/// on the next read, and it is cleared when the compare filter changes or on Release.
		/// </summary>
		WeakReference compareFilterResult = new WeakReference(null);
		/// <summary>
		/// Caret in source coordinates, stored while the item is not ready; once it is set, Ready
		/// converts it and uses it instead of caretState.
		/// </summary>
		CaretState caretState_Original = CaretState.Null;
		Status status;
		
		// 外部から取得できるデータ
		TextSource source;
		/// <summary>
		/// Filtered lines split on \n without the break; after Ready it has at least one element,
		/// since splitting any string yields at least one.
		/// </summary>
		string[] text;
		/// <summary>
		/// Start offset of each line in the normalized source text, or null when the input filter
		/// is empty, which makes the position conversions return their input unchanged.
		/// </summary>
		int[] originalLineOffsetList;
		/// <summary>
		/// Offset mapping between source and filtered text produced by the input filter, used by
		/// the position conversions.
		/// </summary>
		IntRangeMapping[] inputFilterResult;
		
		LayoutManager layout;
		
		CaretState caretState;
		
		InputFilter inputFilter;
		InputFilter compareFilter;
		
		/// <summary>キャレットが選択された文字列左端の左側にあるか右側にあるかを取得します。</summary>
		public TextRange CaretLeft = TextRange.Null;
		/// <summary>キャレットが選択された文字列右端の左側にあるか右側にあるかを取得します。</summary>
		public TextRange CaretRight = TextRange.Null;
		
		/// <summary>
		/// Time spent in Ready from reading the source until the layout is built.
		/// </summary>
		public TimeSpan processTime;
		string shortTitle;
		string title;
		
		/// <summary>TextSource を指定して初期化します。</summary>
		public TextItem(TextSource source, InputFilter inputFilter, InputFilter compareFilter)
		{
			this.source = source;
			// The caret starts collapsed at the start of the first line.
			this.caretState.CaretIsBegin = true;
			this.caretState.Range = new TextRangeEx(new TextPosEx(new TextPos(0, 0), 0));
			this.CaretLeft = TextRange.Null;
			this.CaretRight = TextRange.Null;
			this.inputFilter = inputFilter;
			this.compareFilter = compareFilter;
		}
		
		public TextItem(TextSource source):this(source, new InputFilter(), new InputFilter())
		{
			
		}
		
		/// <summary>
		/// Returns the value set here, or the source's title while none is set; setting null goes
		/// back to the source's title.
		/// </summary>
		public string Title
		{
			get
			{
				if (this.title == null) {
					return this.source.Title;
				} else {
					return this.title;
				}
			}
			set
			{
				this.title = value;
			}
		}
		
		public string ShortTitle
		{
			get
			{
				if (this.shortTitle == null) {
					return this.source.ShortTitle;
				} else {
					return this.shortTitle;
				}
			}
			set
			{
				this.shortTitle = value;
			}
		}
		
		public string FileTitle
		{
			get {return this.source.FileTitle;}
		}
		
		public DateTime ModifyTime
		{
			get {return this.source.ModifyTime;}
		}
		
		public bool IsObsolete
		{
			get {return this.source.IsObsolete;}
		}
		
		/// <summary>
		/// Encoding names are included only once the source has a first candidate list, and the
		/// title passed is the one set on this item, which may be null.
		/// </summary>
		public OpenInfo.ItemGroup OpenInfo
		{
			get
			{
				string[] encodingName = null;
				if (this.source.FirstEncodingList != null) {
					encodingName = AppUtility.Encoding_to_EncodingName(this.source.TryEncodingList);
				}
				return new OpenInfo.ItemGroup(source.Id, encodingName, this.inputFilter.Id, this.compareFilter.Id, this.title);
			}
		}
		
		/// <summary>取り込んでいる <see cref="TextSource"/> の Id 文字列を取得します。</summary>
		public string Id
		{
			get {return this.source.Id;}
		}
		
		public string LocalFilePath
		{
			get {return source.LocalFilePath;}
		}
		
		public bool IsReady
		{
			get {return this.status == TextItem.Status.Ready;}
		}
		
		/// <summary>テキストを行ごとに分解し、改行文字と一緒にして Text プロパティになる文字列を取得します。InputFilter が適用されないものです。</summary>
		public string[] Text
		{
			get {return text;}
		}
		
		/// <summary>Text プロパティと同じく行ごとに改行文字を含めたテキストを取得しますがCompareFilter を適用した結果になっています。</summary>
		public string[] CompareText
		{
			// Filters each line once and caches the array weakly; when the compare filter is empty
			// the Text array itself is cached and returned, so both properties share one array.
			get
			{
				string[] ret = null;
				object obj = this.compareFilterResult.Target;
				if(obj == null) {
					if(this.compareFilter.IsEmpty) {
						ret = this.text;
					} else {
						ret = new string[this.text.Length];
						for(int i = 0;i < this.text.Length;i++) {
							ReplaceRegex.TargetData result = this.compareFilter.Operate(this.text[i]);
							ret[i] = result.Text;
						}
					}
					this.compareFilterResult.Target = ret;
				} else {
					ret = (string[])obj;
				}
				return ret;
			}
		}
		
		/// <summary>行数を取得します。最終行が改行記号のみの場合でも空白のもう一行と認識されます。</summary>
		public int LineCount
		{
			get {return this.text.Length;}
		}
		
		public CaretState CaretState
		{
			get {return this.caretState;}
			// Clamps the new caret only when ready. A changed range clears CaretLeft and
			// CaretRight; if neither the range nor CaretIsBegin changed, no event is raised. The
			// event is raised outside the lock with the value as given, not the clamped one.
			set
			{
				CaretState oldCaretState;
				lock (this) {
					oldCaretState = this.caretState;
					this.caretState = value;
					
					if (IsReady) {
						FixCaretState();
					}
					
					if (oldCaretState.Range.Range != caretState.Range.Range) {
						this.CaretLeft = TextRange.Null;
						this.CaretRight = TextRange.Null;
					} else if (oldCaretState.CaretIsBegin == value.CaretIsBegin) {
						return;
					}
				}
				
				if (caretStateChanged != null) {
					caretStateChanged(oldCaretState, value);
				}
			}
		}
		
		/// <summary>置換前文字列のキャレット位置を取得します。IsReady メソッドが True の場合は CaretState を置換前に変換して取得します。</summary>
		public TextPos OriginalCaretPos
		{
			// When ready, converts the current caret position back to source coordinates;
			// otherwise returns the stored source caret, or the origin if none is stored.
			get
			{
				lock (this) {
					if (IsReady) {
						return ToOriginalTextPos(this.CaretState.CaretPos.Pos);
					} else {
						if (this.caretState_Original.IsNull) {
							return new TextPos(0, 0);
						} else {
							return this.caretState_Original.CaretPos.Pos;
						}
					}
				}
			}
			// When not ready the value is only stored for Ready to convert later; when ready it
			// replaces the caret with a collapsed one at the converted position.
			set
			{
				lock (this) {
					if (IsReady) {
						this.CaretState = new CaretState(new TextPosEx(FromOriginalTextPos(value), 0));
					} else {
						this.caretState_Original = new CaretState(new TextPosEx(value, 0));
					}
				}
			}
		}
		
		/// <summary>エンコーディングの指定を取得します。</summary>
		public Encoding Encoding
		{
			get {return source.Encoding;}
		}
		
		/// <summary>エンコーディング名の文字列を取得します。（実際のエンコーディング + 判別状態）</summary>
		public string EncodingName
		{
			// Empty while the source has no encoding; ▼ is appended when detection found more than
			// one first candidate, ▽ when only further candidates exist.
			get
			{
				if (source.Encoding == null) {
					return "";
				}
				string encoding = source.Encoding.WebName;
				
				if (source.FirstEncodingList != null && source.FirstEncodingList.Length > 1) {
					return encoding + " ▼";
				} else if (source.NextEncodingList != null && source.NextEncodingList.Length > 0) {
					return encoding + " ▽";
				} else {
					return encoding;
				}
			}
		}
		
		public Encoding[] TryEncodingList
		{
			get {return source.TryEncodingList;}
		}
		
		public Encoding[] FirstEncodingList
		{
			get {return source.FirstEncodingList;}
		}
		
		public Encoding[] NextEncodingList
		{
			get {return source.NextEncodingList;}
		}
		
		public LayoutManager Layout
		{
			get {return this.layout;}
		}
		
		/// <summary>Text メンバを作成する時に適用する置換フィルタを設定します。</summary>
		public InputFilter InputFilter
		{
			// Only Ready reads this filter, and Ready does nothing while loaded, so a new filter
			// applies after Release and Ready.
			set {this.inputFilter = value;}
		}
		
		/// <summary>CompareText メンバを作成する時に適用する置換フィルタを設定します。</summary>
		public InputFilter CompareFilter
		{
			// Clearing the cached result makes the next CompareText read use the new filter.
			set
			{
				lock (this) {
					this.compareFilter = value;
					this.compareFilterResult.Target = null;
				}
			}
		}
		
		public TextPosEx LastTextPos
		{
			// Indexes text directly, so it needs loaded text.
			get {return new TextPosEx(this.text.Length -1, this.text[this.text.Length -1].Length, int.MaxValue);}
		}
		
		
		/// <summary>文字列をロードします。</summary>
		public void Ready()
		{
			// Does nothing when already loaded; call Release first to reload.
			if (this.IsReady) {
				return;
			}
			
			// 計測
			DateTime dtLoad = DateTime.Now;
			
			
			// Line breaks are normalized before the offsets are taken, so the line offsets and the
			// filter mapping refer to the same \n-only text.
			string srcText = NormalizeLinefeed(this.source.Text);
			int[] originalLineOffsetList = MakeLineOffsetList(srcText);
			ReplaceRegex.TargetData f = this.inputFilter.Operate(srcText);
			string[] text = SplitLines(f.Text);
			this.inputFilterResult = f.Mapping.MappingData;
			
			CaretState newCaretState;
			
			// ロック開始
			lock (this) {
				// 置換の必要がない場合は nullをセットして Text と CompareText を使い回す
				if (this.inputFilter.IsEmpty) {
					this.originalLineOffsetList = null;
				} else {
					this.originalLineOffsetList = originalLineOffsetList;
				}
				this.text = text;
				
				// 置換前文字列の場合　⇒　キャレット位置を置換後に変換する
				if (this.caretState_Original.IsNull) {
					newCaretState = this.caretState;
				} else {
					newCaretState = FromOriginalCaretState(this.caretState_Original);
				}
				
				// キャレットの位置を行数、列数を超えないように調整する
				newCaretState.Range.Begin = FixTextPos(newCaretState.Range.Begin);
				newCaretState.Range.End = FixTextPos(newCaretState.Range.End);
				
				// Status is still NotReady here, so the setter does not clamp again;
				// CaretStateChanged listeners run while this lock is held.
				if (this.CaretState != newCaretState) {
					CaretState = newCaretState;
				}
				
				// Built only after text and caret are in place; its repaint requests are forwarded
				// through this item's UpdatePaint.
				this.layout = new LayoutManager(this);
				
				this.processTime = DateTime.Now - dtLoad;
				layout.UpdatePaint += SendEvent_UpdatePaint;
				
				// Set before ReadyTextEvent so handlers already see IsReady as true.
				status = Status.Ready;
				
				if (this.readyTextEvent != null) {
					this.readyTextEvent(this, EventArgs.Empty);
				}
			}
			
			// Repaint is requested once, after the lock is released.
			SendEvent_UpdatePaint();
		}
		
		public void Release()
		{
			// The caret is saved in source coordinates first, because the mapping needed for the
			// conversion is dropped below; a later Ready maps it back onto the newly filtered
			// text.
			lock (this) {
				if (this.IsReady) {
					caretState_Original = this.ToOriginalCaretState(this.caretState);
				}
				
				this.layout = null;
				this.text = null;
				this.inputFilterResult = null;
				this.compareFilterResult.Target = null;
				this.originalLineOffsetList = null;
				this.status = TextItem.Status.NotReady;
			}
		}
		
		/// <summary>ソースのエンコーディング候補のリストを再指定し、テキストを再度読み込む時に使われるようにします。</summary>
		/// <returns>エンコーディング候補リストを変更できたかどうかを返します。</returns>
		public bool SetSourceEncoding(Encoding[] tryEncodingList)
		{
			// Returns false without asking the source when the list equals the current one, or is
			// a single encoding equal to the one in use.
			if (this.source.TryEncodingList != null) {
				if (this.source.TryEncodingList.Equals(tryEncodingList)) {
					return false;
				}
				
				if (tryEncodingList.Length == 1) {
					if (tryEncodingList[0].Equals(this.source.Encoding)) {
						return false;
					}
				}
			}
			
			TextSource newSource = this.source.GetAnotherEncodingSource(tryEncodingList);
			if (newSource == null) {
				return false;
			}
			
			// Only the source is replaced; the loaded text stays until Release and Ready read it
			// again.
			this.source = newSource;
			return true;
		}
		
		/// <summary>現在の改行記号を含めた表示文字列に対し、basePos からどのくらいの文字数か計算します。</summary>
		public int GetDistance(TextPos basePos, TextPos pos)
		{
			return GetDistance(text, basePos, pos);
		}
		
		/// <summary>指定したテキストに対し、basePos からどのくらいの文字数か計算します。</summary>
		public static int GetDistance(string[] text, TextPos basePos, TextPos pos)
		{
			// Each line break counts as one character. For lines ab, cde, f, going from (0,1) to
			// (2,0): -1 + 3 + 4 + 0 = 6.
			int distance = -basePos.Column;
			for(int line = basePos.Line;line < pos.Line;line++) {
				distance += text[line].Length +1;
			}
			distance += pos.Column;
			return distance;
		}
		
		/// <summary>現在の改行記号を含めた表示文字列に対し、basePos から next 文字数だけ進んだ位置を計算します。</summary>
		public TextPos GetNextTextPos(TextPos basePos, int next)
		{
			return GetNextTextPos(text, basePos, next);
		}
		
		/// <summary>指定したテキストに対し、basePos から next 文字数だけ進んだ位置を計算します。</summary>
		public static TextPos GetNextTextPos(string[] text, TextPos basePos, int next)
		{
			next += basePos.Column;
			for(int line = basePos.Line;line < text.Length;line++) {
				if(next <= text[line].Length) {
					return new TextPos(line, next);
				}
				next -= text[line].Length +1;
			}
			if(text.Length == 0) {
				return new TextPos(0, 0);
			}
			return new TextPos(text.Length -1, text[text.Length -1].Length);
		}
		
		public TextPosEx FixTextPos(TextPosEx pos)
		{
			return FixTextPos(pos, text);
		}
		
		public TextRangeEx FixTextRange(TextRangeEx range)
		{
			return new TextRangeEx(FixTextPos(range.Begin), FixTextPos(range.End));
		}
		
		/// <summary>
		/// A negative line gives the origin, a line past the end moves to the end of the last line,
		/// and a column past the line's end is clamped with Ext set to int.MaxValue. Text must have
		/// at least one line.
		/// </summary>
		static TextPosEx FixTextPos(TextPosEx pos, string[] text)
		{
			if (pos.Line < 0) {
				return new TextPosEx(0, 0, 0);
			}
			
			if (pos.Line >= text.Length) {
				pos.Line = text.Length -1;
				pos.Column = int.MaxValue;
			}
			if (pos.Column > text[pos.Line].Length) {
				pos.Column = text[pos.Line].Length;
				pos.Ext = int.MaxValue;
			}
			return pos;
		}
		
		public IntRange FixLineRange(IntRange range)
		{
			// Clamps the begin to 0 and the end to the line count.
			return IntRange.FromBeginEnd(Math.Max(0, range.Index), Math.Min(text.Length, range.End));
		}
		
		public void FixCaretState()
		{
			this.caretState.Range = this.FixTextRange(caretState.Range);
		}
		
		/// <summary>現在の表示文字列に対する文字数を、半角換算文字数に変換します。</summary>
		public int ToSingleByteColumn(TextPos pos)
		{
			// Lines past the end count as column 0.
			if (text.Length <= pos.Line) {
				return 0;
			}
			return TextUtilityEx.GetColumnSize(text[pos.Line], 0, pos.Column);
		}
		
		public TextPos ToOriginalTextPos(TextPos pos)
		{
			// フィルタが設定されていない場合
			if (this.originalLineOffsetList == null) {
				return pos;
			}
			
			// テキスト上の位置
			int offsetTextPos = 0;
			int i;
			for(i = 0;i < pos.Line;i++) {
				offsetTextPos += text[i].Length + 1;
			}
			offsetTextPos += pos.Column;
			
			// テキスト上の位置 -> ファイル上の位置
			offsetTextPos = IntRangeMappingList.DestToSrc(inputFilterResult, offsetTextPos);
			
			// ファイル上の位置 -> 2次元配列 の 1次元上の位置
			int index = Array.BinarySearch<int>(originalLineOffsetList, offsetTextPos);
			if(index < 0) {
				index = ~index -1;
			}
			
			return new TextPos(index, offsetTextPos -originalLineOffsetList[index]);
		}
		
		public TextPosEx ToOriginalTextPosEx(TextPosEx pos)
		{
			return new TextPosEx(ToOriginalTextPos(pos.Pos), pos.Ext);
		}
		
		public TextRangeEx ToOriginalTextRangeEx(TextRangeEx range)
		{
			return new TextRangeEx(ToOriginalTextPosEx(range.Begin), ToOriginalTextPosEx(range.End));
		}
		
		public CaretState ToOriginalCaretState(CaretState caret)
		{
			return new CaretState(caret.CaretIsBegin, ToOriginalTextRangeEx(caret.Range));
		}
		
		public TextPos FromOriginalTextPos(TextPos pos)
		{
			// フィルタが設定されていない場合
			if (this.originalLineOffsetList == null) {
				return pos;
			}
			
			
			// 2次元配列 の 1次元上の位置 -> ファイル上の位置
			int offsetTextPos;
			// A negative line maps to the start, and a line past the end maps to the start of the
			// last source line, dropping the column.
			if (pos.Line < 0) {
				offsetTextPos = 0;
			} else if (pos.Line < originalLineOffsetList.Length) {
				offsetTextPos = originalLineOffsetList[pos.Line] + pos.Column;
			} else if (originalLineOffsetList.Length != 0) {
				offsetTextPos = originalLineOffsetList[originalLineOffsetList.Length -1];
			} else {
				offsetTextPos = 0;
			}
			
			// ファイル上の位置 -> テキスト上の位置
			offsetTextPos = IntRangeMappingList.SrcToDest(inputFilterResult, offsetTextPos);
			
			// テキスト上の位置 -> 2次元配列 の 2次元上の位置
			for(int line = 0;line < text.Length;line++) {
				int textLength = text[line].Length;
				if(offsetTextPos <= textLength) {
					return new TextPos(line, offsetTextPos);
				}
				offsetTextPos -= textLength + 1;
			}
			return new TextPos(text.Length -1, text[text.Length -1].Length);
		}
		
		public TextPosEx FromOriginalTextPosEx(TextPosEx pos)
		{
			return new TextPosEx(FromOriginalTextPos(pos.Pos), pos.Ext);
		}
		
		public TextRangeEx FromOriginalTextRangeEx(TextRangeEx range)
		{
			return new TextRangeEx(FromOriginalTextPosEx(range.Begin), FromOriginalTextPosEx(range.End));
		}
		
		public CaretState FromOriginalCaretState(CaretState caret)
		{
			return new CaretState(caret.CaretIsBegin, FromOriginalTextRangeEx(caret.Range));
		}
		
		public bool IsMatchId(string id)
		{
			return source.Id == id;
		}
		
		public string GetSelectedString()
		{
			if(!IsReady) {
				return "";
			}
			
			// A single-line selection is a substring; across lines, parts are joined with
			// AppendLine, which uses Environment.NewLine rather than the \n used internally.
			TextRange textRange = CaretState.Range.Range;
			if(textRange.Begin.Line == textRange.End.Line) {
				return text[textRange.Begin.Line].Substring(textRange.Begin.Column, textRange.End.Column - textRange.Begin.Column);
			} else {
				StringBuilder builder = new StringBuilder();
				
				int i = textRange.Begin.Line;
				builder.Append(text[i].Substring(textRange.Begin.Column));
				builder.AppendLine();
				
				i++;
				while(i < textRange.End.Line) {
					builder.Append(text[i]);
					builder.AppendLine();
					i++;
				}
				
				builder.Append(text[i].Substring(0, textRange.End.Column));
				
				return builder.ToString();
			}
		}
		
		public char? GetCaretPosChar()
		{
			if(!this.IsReady) {
				return null;
			}
			
			TextPosEx pos = this.CaretState.CaretPos;
			
			int line = pos.Line;
			if(line >= this.Text.Length) {
				return null;
			}
			string text = this.Text[line];
			
			// A caret at or past the end of the line has no character, since lines hold no break.
			if(pos.Column >= text.Length) {
				return null;
			}
			return text[pos.Column];
		}
		
		/// <summary>文字列をすべて選択します。</summary>
		public bool SelectAll()
		{
			if(!this.IsReady || text.Length == 0) {
				return false;
			}
			
			int lineEnd = this.text.Length -1;
			// CaretIsBegin false puts the caret at the end of the selection.
			this.CaretState = new CaretState(false, new TextRangeEx(new TextPosEx(0, 0, 0), new TextPosEx(lineEnd, this.text[lineEnd].Length, 0)));
			return true;
		}
		
		public event EventHandler ReadyTextEvent
		{
			add {readyTextEvent += value;}
			remove {readyTextEvent -= value;}
		}
		
		public event CaretStateChanged_EventHandler CaretStateChanged
		{
			add {caretStateChanged += value;}
			remove {caretStateChanged -= value;}
		}
		
		public event NoParamMethod UpdatePaint
		{
			add {updatePaint += value;}
			remove {updatePaint -= value;}
		}
		
		void SendEvent_UpdatePaint()
		{
			if (updatePaint != null) {
				updatePaint();
			}
		}
		
		/// <summary>指定した文字列の改行コードを \n に統一します。</summary>
		static string NormalizeLinefeed(string text)
		{
			// \r\n is replaced first so it becomes one break rather than two.
			text = text.Replace("\r\n", "\n");
			text = text.Replace("\r", "\n");
			return text;
		}
		
		/// <summary>
		/// 文字列を行ごとに分解し配列で返します。
		/// ただし最終行が改行記号のみの場合は空白の最終行を要素に含めます。
		/// </summary>
		static string[] SplitLines(string text)
		{
			// A trailing \n yields an empty last element, and an empty string yields one empty
			// line.
			return text.Split('\n');
		}
		
		static int[] MakeLineOffsetList(string text)
		{
			// Starts with 0 and adds the index after each \n; for ab\ncde\nf this gives 0, 3, 7.
			List<int> retLineOffsetList = new List<int>();
			retLineOffsetList.Add(0);
			for(int i = 0;i < text.Length;i++) {
				if(text[i] == '\n') {
					retLineOffsetList.Add(i + 1);
				}
			}
			return retLineOffsetList.ToArray();
		}
	}
}
