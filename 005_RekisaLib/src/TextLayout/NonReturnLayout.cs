/*
 * Lays out a text without wrapping, so each view line is exactly one logical line and the
 * view/logical conversions return their input. SetResource must run before painting or sizing,
 * because it stores the draw resource and fills the cached per-line pixel widths and the
 * line-number column width. Left and right diffs are set separately and feed the per-line diff
 * data. This text is read as the right side of the left diff and as the left side of the right
 * diff. Changes are reported through UpdatePaint.
 */
using QuaveZa;
using QuaveZa.Text;
using RekisaLib.Diff;
using RekisaLib.Text;
using RekisaLib.Utility;
using System;
using System.Drawing;
using System.Text;

namespace RekisaLib.TextLayout {
	public sealed class NonReturnLayout : LayoutBase, Layout {
		public NonReturnLayout(TextItem text)
		{
			this.text = text;
			// Sized once from the text's line count; SetResource fills in the widths.
			widthList = new int[LineCount];
		}
		public override int LineHeight { get { return lineHeight; } }
		public int LineCount { get { return text.LineCount; } }
		public int Width { get { return LineNumberWidth + maxTextWidth; } }
		public int LineNumberWidth { get { return resource.LineNumber_Visible ? lineNumberWidth : 0; } }
		public TextItem Text { get { return text; } }
		public TextDiff LeftDiff {
			get { return leftDiff; }
			set {
				// Assigning the same object does nothing; a new diff clears the cached underline
				// data and requests a repaint.
				if (ReferenceEquals(leftDiff, value)) return;
				leftDiff = value;
				underLineData = null;
				SendEvent_UpdatePaint();
			}
		}
		public TextDiff RightDiff {
			get { return rightDiff; }
			set {
				if (ReferenceEquals(rightDiff, value)) return;
				rightDiff = value;
				underLineData = null;
				SendEvent_UpdatePaint();
			}
		}
		public LayoutDrawResource Resource { get { return resource; } }
		public StringFormat Format { get { return format; } }
		public override NonReturnLayout NonReturnLayoutInstance { get { return this; } }

		public void SetResource(LayoutDrawResource resource, Graphics g)
		{
			// Remeasuring happens only for the first resource, or when the tab size or font
			// changes; any other change just stores the resource and repaints.
			bool needCalc = false;
			if (this.resource == null) {
				needCalc = true;
			} else if (this.resource.TabSize != resource.TabSize) {
				needCalc = true;
			} else if (FontInfo.Font_to_FontInfo(this.resource.Font) != FontInfo.Font_to_FontInfo(resource.Font)) {
				needCalc = true;
			}

			this.resource = resource;
			if (needCalc) {
				format.FormatFlags = StringFormatFlags.MeasureTrailingSpaces;
				AppUtility.StringFormat_SetTabStops(g, format, resource.Font, resource.TabSize);
				lineHeight = resource.LineHeight;

				// Clears the cached block positions before measuring, so GetTextBlockPosList
				// rebuilds them with the new font and tab stops.
				textBlockPosListList = null;
				int lineCount = LineCount;
				float maxWidth = 0;
				for (int i = 0; i < lineCount; i++) {
					float w;
					try {
						w = LongStringUtility.MeasureString(
							g, text.Text[i], this.GetTextBlockPosList(g, i),
							this.resource.Font, this.format
						);
						if (w > maxWidth) { maxWidth = w; }
					} catch (Exception) {
						w = 0;
					}
					widthList[i] = (int)w;
				}
				maxTextWidth = (int)maxWidth;
				float lntw = 0f;
				for (int i = 0; i <= 9; i++) {
					lntw = Math.Max(lntw, g.MeasureString(
						i.ToString(), resource.Font
					).Width);
				}
				// The digit count is the integer part of log10(LineCount + 1) + 1, times the
				// widest of the ten digits, plus both paddings. For 1000 lines, log10(1001) + 1 is
				// about 4.0004, giving four digit widths.
				lineNumberWidth = (int)((int)(
					Math.Log10(LineCount + 1) + 1
				) * lntw) + resource.LineNumber_PaddingLeft + resource.LineNumber_PaddingRight;
				underLineData = null;
			}
			SendEvent_UpdatePaint();
		}
		public IntRange MeasureCharacterRange(
			string text, float[] blockPosList, int width, IntRange x, Graphics g
		)
		{
			return IntRange.FromBeginEnd(
				MeasureCharacterPos(text, blockPosList, width, x.Index, g),
				MeasureCharacterPos(text, blockPosList, width, x.End, g)
			);
		}
		/// <summary>
		/// Builds block positions from the given string itself, so the string need not be a line of
		/// this layout.
		/// </summary>
		public int MeasureCharacterPos(string text, int x, Graphics g)
		{
			return MeasureCharacterPos(
				text, LongStringUtility.CreateTextBlockPosList(g, text, resource.Font, format),
				-1, x, g
			);
		}
		public int MeasureCharacterPos(string text, float[] blockPosList, int width, int x, Graphics g)
		{
			return (int)LongStringUtility.MeasureCharacterPos(g, text, blockPosList,
				x, Resource.Font, Format);
		}
		public void MeasureCharacterPosList(string text, float[] blockPosList, int width, int[] xList, Graphics g)
		{
			LongStringUtility.MeasureCharacterPosList(
				g, text, blockPosList, width, xList, Resource.Font, Format
			);
		}
		public string GetText(int line) { return text.Text[line]; }
		public int GetTextLength(int line) { return text.Text[line].Length; }
		public int GetTextLengthEx(int line) { return text.Text[line].Length + 1; }
		public int GetTextWidth(int line) { return widthList[line]; }
		public int ViewToLogical(int line) { return line; }
		public IntRange ViewToLogical(IntRange line) { return line; }
		/// <summary>
		/// Without wrapping, the sub-line part of a position is always 0.
		/// </summary>
		public TextPosEx ViewToLogical(TextPos pos) { return new TextPosEx(pos, 0); }
		public int LogicalToView(int line) { return line; }
		public IntRange LogicalToView(IntRange line) { return line; }
		public TextPos LogicalToView(TextPosEx pos) { return pos.Pos; }
		public IntRange ViewToDiffGroup_Left(IntRange line) { return leftDiff.RightInfo.ToGroup(line); }
		public IntRange ViewToDiffGroup_Right(IntRange line) { return rightDiff.LeftInfo.ToGroup(line); }
		public int PixelToView(int line, int x, Graphics g)
		{
			return PixelToView(text.Text[line],
				GetTextBlockPosList(g, line), widthList[line], x, g);
		}
		public IntRange PixelToView(int line, IntRange x, Graphics g)
		{
			return PixelToView(text.Text[line], GetTextBlockPosList(g, line),
				widthList[line], x, g);
		}
		/// <summary>
		/// When Calc returns false, x is rounded to the nearer edge of the character's pixel range,
		/// and ties go to the next character. For a range of 10 to 20, x = 13 gives CharPos and x =
		/// 16 gives CharPos + 1.
		/// </summary>
		public int PixelToView(string text, float[] blockPosList, int w, int x, Graphics g)
		{
			PixelToCharPos calc =
				new PixelToCharPos(g, resource.Font, format);
			if (calc.Calc(text, blockPosList, x, w)) {
				return calc.CharPos;
			} else if (x - calc.PixelRange.Index < calc.PixelRange.End - x) {
				return calc.CharPos;
			} else {
				return calc.CharPos + 1;
			}
		}
		public IntRange PixelToView(string text, float[] blockPosList, int w,
			IntRange x, Graphics g)
		{
			PixelToCharPos calc =
				new PixelToCharPos(g, resource.Font, format);
			calc.Calc(text, blockPosList, x.Index, w);
			int begin = calc.CharPos;
			// The second search resumes from the begin character and its pixel start. The end is
			// one past the character under x.End, capped at the text length.
			calc.Calc(text, blockPosList, x.End, begin, calc.PixelRange.Index, w);
			return IntRange.FromBeginEnd(begin, Math.Min(calc.CharPos + 1, text.Length));
		}

		public event NoParamMethod UpdatePaint {
			add { f += value; }
			remove { f -= value; }
		}

		protected override void PaintLineNumber(LayoutPaintArgs args)
		{
			// Nothing is drawn when the repaint area starts to the right of the number column.
			if (args.Rect.X > lineNumberWidth) { return; }

			int lineNumberRightX = lineNumberWidth - (int)resource.LineNumber_Border.Width;

			args.Graphics.DrawLine(
				resource.LineNumber_Border,
				new Point(lineNumberRightX, args.Rect.Top),
				new Point(lineNumberRightX, args.Rect.Bottom)
			);
			Rectangle rect = new Rectangle(
				0,
				args.GetLineTop(args.LineRange.Index, lineHeight),
				lineNumberRightX - resource.LineNumber_PaddingRight,
				lineHeight
			);

			// Right-to-left formatting draws each 1-based number against the right edge of rect,
			// just left of the padding and border.
			StringFormat lineNumberFormat = new StringFormat(
				StringFormatFlags.DirectionRightToLeft
			);
			for (int i = args.LineRange.Index; i < args.LineRange.End; i++) {
				args.Graphics.DrawString(
					(i + 1).ToString(), resource.Font, resource.LineNumber_Text,
					rect, lineNumberFormat
				);
				rect.Y += lineHeight;
			}
		}
		/// <summary>
		/// With no diff on either side every line counts as unchanged. With one side, that single
		/// diff is converted as an addition on that side. With both sides, the two are merged.
		/// </summary>
		protected override DiffData_Double GetLineDiffData(IntRange line)
		{
			if (leftDiff == null) {
				if (rightDiff == null) {
					return DiffData_Double.MakeNonDiff(line);
				} else {
					return DiffData_Double.Convert(
						GetLineDiffData_Right(line), DiffType.AddRight
					);
				}
			} else {
				if (rightDiff == null) {
					return DiffData_Double.Convert(
						GetLineDiffData_Left(line), DiffType.AddLeft
					);
				} else {
					return DiffData_Double.Merge(
						GetLineDiffData_Left(line), GetLineDiffData_Right(line)
					);
				}
			}
		}
		private DiffData_Single GetLineDiffData_Left(IntRange line)
		{
			// Converts the view range to diff groups and reads count + 1 entries, from the first
			// group through the one just after the range.
			line = leftDiff.RightInfo.ToGroup(line);
			int count = line.Length;

			DiffData_Single data = new DiffData_Single(count);
			for (int i = 0; i <= count; i++) {
				data.items[i].pos = leftDiff.line[line.Index + i].rightPos;
				data.items[i].sameCount = leftDiff.line[line.Index + i].sameCount;
			}
			return data;
		}
		private DiffData_Single GetLineDiffData_Right(IntRange line)
		{
			line = rightDiff.LeftInfo.ToGroup(line);
			int count = line.Length;

			DiffData_Single data = new DiffData_Single(count);
			for (int i = 0; i <= count; i++) {
				data.items[i].pos = rightDiff.line[line.Index + i].leftPos;
				data.items[i].sameCount = rightDiff.line[line.Index + i].sameCount;
			}
			return data;
		}

		private void SendEvent_UpdatePaint()
		{
			if (f != null) { f(); }
		}

		private NoParamMethod f;
		private StringFormat format = new StringFormat();
		private TextItem text;
		private TextDiff leftDiff = null, rightDiff = null;
		private int lineHeight;
		/// <summary>
		/// Stays -1 until SetResource computes it.
		/// </summary>
		private int lineNumberWidth = -1;
		private int maxTextWidth;
		private int[] widthList;
		private LayoutDrawResource resource;
	}
}
