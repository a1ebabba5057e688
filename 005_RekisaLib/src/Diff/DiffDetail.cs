/*
 * Builds and queries a two-level diff between two text items. Set first groups lines by their
 * comparison text, where each group is a run of matched lines followed by a block of differing
 * lines. It then diffs characters inside each matched line whose real text differs, and inside
 * each differing block. The group table goes in line and the per-group character diffs go in
 * detail, both indexed by the same group number. line is written last, so IsReady and
 * ReadyDiffEvent only ever see a complete result. IGetHalfInfo and its left and right subclasses
 * convert between one side's line and column positions and group-relative CommonPos values, which
 * LeftToRight, RightToLeft and the next/previous difference search all build on, while Draw paints
 * the groups as polygons joining left and right line pixels.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Text;

using QuaveZa;
using QuaveZa.Algorithm;
using RekisaLib.Text;
using QuaveZa.Text;
using System.Diagnostics;

namespace RekisaLib.Diff {
	/// <summary>
	/// 変更前と後のテキストの行と文字を対応付ける差分データです。
	/// </summary>
	public class TextDiff {
		/// <summary>
		/// <see cref="TextDiff"/> の内容が確定した後に呼び出されます。
		/// </summary>
		public event EventHandler ReadyDiffEvent;
		
		/// <summary>
		/// 差分が取得可能になっているかを取得します。
		/// </summary>
		public bool IsReady {
			// line is assigned only at the end of Set or in CreateDummyDiff, so this turns true
			// only after detail and type are filled.
			get { return (this.line != null); }
		}
		
		#region Calc
		/// <summary>
		/// 比較対象のテキストを設定し、差分情報を更新します。
		/// </summary>
		public void Set(TextItem left, TextItem right) {
			DateTime date = DateTime.Now;
			
			string[]	leftCompare, leftText;
			string[]	rightCompare, rightText;
			
			// Each item is locked only while its arrays are read. If either item is not ready, Set
			// returns before touching any field, so an earlier result and IsReady stay as they
			// were and no event fires.
			lock (left) {
				if (!left.IsReady) {
					return;
				}
				
				// CompareText drives the line matching, while Text supplies the characters
				// compared below; both are indexed by the same line numbers from the result.
				leftCompare = left.CompareText;
				leftText    = left.Text;
			}
			
			lock (right) {
				if (!right.IsReady) {
					return;
				}
				
				rightCompare = right.CompareText;
				rightText    = right.Text;
			}
			
			// Each entry i holds leftPos, rightPos and sameCount, and entry i+1's positions mark
			// where group i's differing block ends on each side.
			DiffResult result = new DiffResult(new DeltaAlgorithm_Light<string>().Run(leftCompare, rightCompare));
			DateTime date2 = DateTime.Now;
			
			int len = result.Count;
			detail = new DiffDetail[len];
			
			StringBuilder leftSb  = new StringBuilder();
			StringBuilder rightSb = new StringBuilder();
			// The edit graph reads these two builders, which are refilled for every group, so one
			// graph and one SedAlgorithm serve all groups.
			IEditGraph graph = new CharDiff.CompStringBuilder_EditGraph(leftSb, rightSb);
			
			SedAlgorithm algorithm = new SedAlgorithm();
			// type is rebuilt from None on each completed call by combining the kind of every
			// group's character diff.
			this.type = DiffType.None;
			
			for (int i=0; i<len; ++i) {
				bool isDiff = false;
				// Lines in the matched run agreed only on CompareText, so their real text may
				// still differ. Each differing pair gets its own character diff, and equal pairs
				// keep a null entry.
				detail[i].SameRange = new CharDiff[result[i].sameCount];
				
				for (int j=0; j<result[i].sameCount; ++j) {
					string s0 = leftText [result[i].leftPos  + j];
					string s1 = rightText[result[i].rightPos + j];
					
					if (!s0.Equals(s1)) {
						detail[i].SameRange[j] = new CharDiff(s0, s1);
						isDiff = true;
					}
				}
				
				// A group whose matched lines are all identical stores null instead of an all-null
				// array. DetailDiff's same-line lookups treat both cases as having no sub-group.
				if (!isDiff) {
					detail[i].SameRange = null;
				}
				
				// 異なる部分を ED ブロックに入れて比較
				for (int j=result[i].leftPos+result[i].sameCount; j<result[i+1].leftPos; ++j) {
					leftSb.Append(leftText[j]);
					leftSb.Append("\n");
				}
				if (leftSb.Length != 0) {
					// Drops the trailing separator; an empty block stays empty and is still
					// diffed.
					leftSb.Length--;
				}
				
				for (int j=result[i].rightPos+result[i].sameCount; j<result[i+1].rightPos; ++j) {
					rightSb.Append(rightText[j]);
					rightSb.Append("\n");
				}
				if (rightSb.Length != 0) {
					rightSb.Length--;
				}
				
				// Run must finish before the builders are cleared below, because the graph reads
				// them directly.
				detail[i].DiffRange = new CharDiff(algorithm.Run(graph));
				
				leftSb .Remove(0, leftSb .Length);
				rightSb.Remove(0, rightSb.Length);
				
				// DiffType 計算
				if (this.type != DiffType.AddBoth) {
					// Flags are OR-ed in group by group until AddBoth is reached, after which
					// later groups no longer change type.
					this.type |= detail[i].DiffRange.GetDiffType();
				}
				
				this.left = left;
				this.right = right;
			}
			
			DateTime date3 = DateTime.Now;
			
			// The line time covers the locking and the line diff; the character time covers the
			// whole per-group loop.
			this.processTime_LineDiff = date2 - date;
			this.processTime_CharDiff = date3 - date2;

			// Set after detail and type, so anything checking IsReady or handling the event sees a
			// finished diff.
			this.line = result;
			
			if (this.ReadyDiffEvent != null) {
				this.ReadyDiffEvent.Invoke(this, EventArgs.Empty);
			}
		}
		
		/// <summary>
		/// Whole lines are mapped by the group table alone, without character detail.
		/// </summary>
		public int LeftToRight(int l) {
			return this.line.LeftToRight(l);
		}
		public int RightToLeft(int l) {
			return this.line.RightToLeft(l);
		}
		
		/// <summary>
		/// Converts through the side-neutral CommonPos: the left side turns pos into group, line or
		/// sub-group, and offset, and the right side turns those same coordinates back into a line
		/// and column.
		/// </summary>
		public QuaveZa.Text.TextPos LeftToRight(QuaveZa.Text.TextPos pos) {
			return this.RightInfo.ToTextPos(this.LeftInfo.ToGroup(pos));
		}
		public QuaveZa.Text.TextPos RightToLeft(QuaveZa.Text.TextPos pos) {
			return this.LeftInfo.ToTextPos(this.RightInfo.ToGroup(pos));
		}
		
		public QuaveZa.Text.TextRange LeftToRight(QuaveZa.Text.TextRange range) {
			return this.RightInfo.ToTextRange(this.LeftInfo.ToGroup(range));
		}
		public QuaveZa.Text.TextRange RightToLeft(QuaveZa.Text.TextRange range) {
			return this.LeftInfo.ToTextRange(this.RightInfo.ToGroup(range));
		}
		
		/// <summary>
		/// 左側からグループを計算するプロパティを取得します。
		/// </summary>
		public IGetHalfInfo LeftInfo {
			// A new helper is built on every access, and it reads line while being constructed, so
			// this needs IsReady to be true.
			get {return new GetLeftInfoObject(this);}
		}
		/// <summary>
		/// 右側からグループを計算するプロパティを取得します。
		/// </summary>
		public IGetHalfInfo RightInfo {
			get {return new GetRightInfoObject(this);}
		}
		#endregion
		
		#region Draw
		/// <summary>
		/// <see cref="TextDiff.Draw"/> に指定する引数データです。
		/// </summary>
		public class DrawArgs {
			/// <summary>
			/// 描画ターゲットの <see cref="System.Drawing.Graphics"/> オブジェクトを取得または設定します。
			/// </summary>
			public Graphics Graphics;
			
			/// <summary>
			/// 描画するグループの範囲を取得または設定します。
			/// </summary>
			public IntRange Range;
			
			/// <summary>
			/// 描画するグループの範囲の外側の色を取得または設定します。
			/// </summary>
			public System.Drawing.Brush Brush_Out;
			
			/// <summary>
			/// 差分情報で削除あるいは追加されたものの色を取得または設定します。
			/// </summary>
			public System.Drawing.Brush Brush_Diff;
			
			/// <summary>
			/// 差分情報で変更がないものの色を取得または設定します。
			/// </summary>
			public System.Drawing.Brush Brush_Same;
			
			/// <summary>
			/// 左側の行番号をピクセル値に変換するデリゲートを指定します。
			/// </summary>
			public Line_To_PixelY LeftLine_To_PixelY;
			
			/// <summary>
			/// 右側の行番号をピクセル値に変換するデリゲートを指定します。
			/// </summary>
			public Line_To_PixelY RightLine_To_PixelY;
			
			/// <summary>
			/// 差分情報を画面に表示する領域を取得または設定します。
			/// </summary>
			public Rectangle Rect;
		}
		
		/// <summary>
		/// 指定したグラフィックコンテキストに差分情報を描画します。
		/// </summary>
		/// <param name="args">
		/// 必要な描画情報
		/// </param>
		public void Draw(DrawArgs args) {
			// Points 0 and 1 lie on the left edge and points 2 and 3 on the right. Points 1 and 2
			// hold the current left and right pixel rows, and 0 and 3 hold the previous ones, so
			// each polygon joins a band of left lines to the matching band of right lines.
			Point[] pArray = new Point[4];
			
			pArray[0].X = pArray[1].X = args.Rect.Left;
			pArray[2].X = pArray[3].X = args.Rect.Right;
			
			pArray[1].Y = args.LeftLine_To_PixelY (this.line[args.Range.Index].leftPos );
			pArray[2].Y = args.RightLine_To_PixelY(this.line[args.Range.Index].rightPos);
			
			// If the first drawn group starts below the top edge, the gap between the top and that
			// start is filled with Brush_Out.
			if (pArray[1].Y > args.Rect.Top || pArray[2].Y > args.Rect.Top) {
				pArray[0].Y = Math.Min(pArray[1].Y, args.Rect.Top);
				pArray[3].Y = Math.Min(pArray[2].Y, args.Rect.Top);
				args.Graphics.FillPolygon(args.Brush_Out, pArray);
			}
			
			// Groups from Range.Index up to but not including Range.End are drawn, and
			// line[Range.End] supplies the last bottom edge. For example, Index 2 and End 4 draw
			// groups 2 and 3.
			for (int i=args.Range.Index; i<args.Range.End; i++) {
				pArray[0].Y = pArray[1].Y;
				pArray[3].Y = pArray[2].Y;
				// The matched band ends one pixel above the row of the first line after the
				// matched run, and the differing band starts from there.
				pArray[1].Y = args.LeftLine_To_PixelY (this.line[i].leftPos  + this.line[i].sameCount) - 1;
				pArray[2].Y = args.RightLine_To_PixelY(this.line[i].rightPos + this.line[i].sameCount) - 1;
				args.Graphics.FillPolygon(args.Brush_Same, pArray);
				
				pArray[0].Y = pArray[1].Y;
				pArray[3].Y = pArray[2].Y;
				// The differing band runs to the next group's start on each side, so a side with
				// no differing lines narrows to a one-pixel edge.
				pArray[1].Y = args.LeftLine_To_PixelY (this.line[i+1].leftPos );
				pArray[2].Y = args.RightLine_To_PixelY(this.line[i+1].rightPos);
				args.Graphics.FillPolygon(args.Brush_Diff, pArray);
			}
			
			int bottom = args.Rect.Bottom;
			
			// After the loop, points 1 and 2 hold the last group's end, and any space left down to
			// the bottom edge is filled with Brush_Out.
			if (pArray[1].Y < bottom || pArray[2].Y < bottom) {
				pArray[0].Y = Math.Max(pArray[1].Y, bottom);
				pArray[3].Y = Math.Max(pArray[2].Y, bottom);
				args.Graphics.FillPolygon(args.Brush_Out, pArray);
			}
		}
		#endregion
		
		#region Debug
		[Conditional("DEBUG")]public void Assert_IsLeft (TextItem text) {
		}
		[Conditional("DEBUG")]public void Assert_IsRight(TextItem text) {
		}
		#endregion
		
		#region static Create Method
		/// <summary>
		/// Builds a ready diff of an item against itself without running any algorithm or raising
		/// ReadyDiffEvent.
		/// </summary>
		public static TextDiff CreateDummyDiff(TextItem item) {
			
			TextDiff diff = new TextDiff();
			
			diff.left  = item;
			diff.right = item;
			
			SedResult s;
			s.X      = 0;
			s.Y      = 0;
			// A single group at position 0 whose matched run covers every line, so every line maps
			// to itself.
			s.Common = item.LineCount;
			
			diff.line = new DiffResult(new SedResult[] {s});
			
			// s is a struct copy, so changing Common here leaves the entry already stored in line
			// untouched. The detail gets one character sub-group with no common characters.
			s.Common = 0;
			
			// SameRange stays null, so no matched line has character sub-groups.
			diff.detail			= new DiffDetail[1];
			diff.detail[0].DiffRange = new CharDiff(new SedResult[] {s});
			
			diff.type = DiffType.None;
			
			diff.processTime_LineDiff = TimeSpan.Zero;
			diff.processTime_CharDiff = TimeSpan.Zero;
			
			return diff;
		}
		#endregion
		
		#region Component
		/// <summary>
		/// <see cref="TextDiff"/> のグループごとの文字単位の差分です。
		/// </summary>
		public struct DiffDetail {
			/// <summary>
			/// 同じとされた行のうち、内容が異なっている行の文字単位の差分を取得します。
			/// </summary>
			public CharDiff[] SameRange;
			
			/// <summary>
			/// 差分を取る行の内容が異なっている部分を取得します。
			/// </summary>
			public CharDiff DiffRange;
		}
		
		/// <summary>
		/// 差分情報を描画するときに、描画の行番号をピクセル値に変換するために使用するデリゲートです。
		/// </summary>
		public delegate int Line_To_PixelY(int line);
		#endregion
		
		#region Info
		/// <summary>
		/// detail[i] holds the character diffs for group i of this table.
		/// </summary>
		public DiffResult line;
		public DiffDetail[] detail;
		public DiffType type;
		private RekisaLib.Text.TextItem left;
		private RekisaLib.Text.TextItem right;
		public TimeSpan processTime_LineDiff;
		public TimeSpan processTime_CharDiff;
		/// <summary>
		/// Side-specific converter. Subclasses supply that side's half of the group table, its
		/// TextItem and its half of each CharDiff, and this class combines them into position
		/// conversions and difference navigation.
		/// </summary>
		[System.Xml.Serialization.XmlType("TextDiff_IGetHalfInfo\t")]public abstract class IGetHalfInfo {
			protected DiffResult.IGetHalfInfo info;
			protected TextDiff diff;
			protected TextItem text;
			
			public abstract int    DetailSame_ToGroup(int group, int line, int pos);
			public abstract int    DetailSame_ToPos  (int group, int line, int subGroup);
			public abstract int    DetailDiff_ToGroup(int group, int pos);
			public abstract int    DetailDiff_ToPos  (int group, int subGroup);
			
			protected IGetHalfInfo(TextDiff diff, DiffResult.IGetHalfInfo info, TextItem text) {
				this.diff = diff;
				this.info = info;
				this.text = text;
			}
			
			public int ToGroup(int line) {
				return this.info.ToGroup(line);
			}
			public IntRange ToGroup(IntRange lineRange) {
				return this.info.ToGroup(lineRange);
			}
			
			public CommonPos ToGroup(TextPos pos) {
				// diffLine is the first line of group g's differing block.
				int g = ToGroup(pos.Line);
				int diffLine = ToDiffLine(g);
				
				
				// Position inside the matched lines: i is the line offset within the group. If
				// that line has its own character diff, the column is split into a sub-group and
				// an offset inside it; otherwise the column is kept as is.
				if (pos.Line < diffLine) {
					int i = pos.Line - ToLine(g);
					int sub = DetailSame_ToGroup(g, i, pos.Column);
					
					if (sub == -1) {
						return CommonPos.MakeBySame(g, i, pos.Column);
					}
					else {
						return CommonPos.MakeBySame(g, i, sub, pos.Column - DetailSame_ToPos(g, i, sub));
					}
				}
				else {
					// Position inside the differing block: d is the character distance from the
					// start of the block's first line to pos, and it is looked up in the group's
					// character diff.
					int d = text.GetDistance(new TextPos(diffLine, 0), pos);
					int sub = DetailDiff_ToGroup(g, d);
					
					return CommonPos.MakeByDiff(g, sub, d - DetailDiff_ToPos(g, sub));
				}
			}
			public CommonRange ToGroup(TextRange range) {
				return new CommonRange(ToGroup(range.Begin), ToGroup(range.End));
			}
			
			public int ToLine(int group) {
				return this.info.ToPos(group);
			}
			public int ToDiffLine(int group) {
				return ToLine(group) + this.diff.line[group].sameCount;
			}
			
			public TextPos ToTextPos(CommonPos pos) {
				if (pos.IsNull) {
					return TextPos.Null;
				}
				
				int line;
				
				if (!pos.IsInDiff) {
					line = ToLine(pos.Group) + pos.Line;
					
					if (pos.UseSubGroup) {
						return new TextPos(line, DetailSame_ToPos(pos.Group, pos.Line, pos.SubGroup) + pos.Pos);
					}
					else {
						return new TextPos(line, pos.Pos);
					}
				}
				else {
					// The offset is added to the sub-group's start and, for every sub-group but
					// the last, kept from running past the next sub-group's start. GetNextTextPos
					// then walks that many characters from the start of the block.
					int col = DetailDiff_ToPos(pos.Group, pos.SubGroup) + pos.Pos;
					
					if (pos.SubGroup < diff.detail[pos.Group].DiffRange.Count) {
						col = Math.Min(DetailDiff_ToPos(pos.Group, pos.SubGroup + 1), col);
					}
					
					return this.text.GetNextTextPos(new TextPos(ToDiffLine(pos.Group), 0), col);
				}
			}
			public TextRange ToTextRange(CommonRange range) {
				return new TextRange(ToTextPos(range.Begin), ToTextPos(range.End));
			}
			
			public int DetailDiff_ToDiffPos(int group, int subGroup) {
				// Where the sub-group's differing characters begin: its start plus its common
				// characters.
				return DetailDiff_ToPos(group, subGroup) + diff.detail[group].DiffRange[subGroup].sameCount;
			}
			
			public int GetNextDiffGroup(IntRange range) {
				// g is the group holding the range's first line. The search moves to the next
				// group when the range starts past g's differing block, or starts exactly at it
				// and already reaches the next group's first line. For example, with diffLine 14
				// and the next group at 17, Index 14 with End 17 moves on, while End 16 returns g.
				// The result is -1 past the last group or at a group without differences.
				int g = this.ToGroup(range.Index);
				int diffLine = ToDiffLine(g);
				
				if (range.Index > diffLine || (range.Index == diffLine && range.End >= ToLine(g+1))) {
					g += 1;
					if (g == this.diff.line.Count) {
						return -1;
					}
				}
				
				if (!diff.line.IsNonDiffGroup(g)) {
					return g;
				}
				else {
					return -1;
				}
			}
			public int GetPrevDiffGroup(IntRange range) {
				// Takes the group before the one holding range.End. It steps back one more when
				// the range ends exactly at that group's end and starts at or before its differing
				// block, so the result can be -1.
				int g = this.ToGroup(range.End);
				if (g == 0) {
					return -1;
				}
				
				g -= 1;
				
				if (range.End == ToLine(g+1) && range.Index <= ToLine(g) + this.diff.line[g].sameCount) {
					g -= 1;
				}
				
				return g;
			}
			
			public TextRange GetNextDiffChars(TextRange range) {
				// Walks sub-groups forward from the one holding range.Begin, or from the first one
				// when Begin lies in matched lines, crossing into later groups. It returns the
				// first differing character range on this side that compares after range, or
				// TextRange.Null when none is left.
				CommonPos pos0 = ToGroup(range.Begin);
				int g = pos0.Group;
				int i;
				
				if (pos0.IsInDiff) {
					i = pos0.SubGroup;
				}
				else {
					i = 0;
				}
				
				for (; ; ) {
					if (i == diff.detail[g].DiffRange.Count) {
						++g;
						
						if (g == diff.detail.Length) {
							return TextRange.Null;
						}
						else {
							i = 0;
							continue;
						}
					}
					
					// Skipped when the whole group or this sub-group has no difference.
					if (!diff.line.IsNonDiffGroup(g) && !diff.detail[g].DiffRange.IsNonDiffGroup(i)) {
						TextRange pos = ToTextRange(ToDiffRange(g, i));
						
						if (pos.IsNull) {
							return pos;
						}
						else {
							if (pos.BeginEnd_CompareTo(range) > 0) {
								return pos;
							}
						}
					}
					
					++i;
				}
			}
			public TextRange GetPrevDiffChars(TextRange range) {
				// Mirror of GetNextDiffChars, walking backward for the first differing range that
				// compares before range.
				CommonPos pos0 = ToGroup(range.Begin);
				int g = pos0.Group;
				int i;
				
				if (pos0.IsInDiff) {
					// Starts with the sub-group before the one holding Begin; i == -1 means move
					// on to the last sub-group of the previous group.
					i = pos0.SubGroup - 1;
				}
				else {
					i = -1;
				}
				
				for (; ; ) {
					if (i == -1) {
						--g;
						if (g == -1) {
							return TextRange.Null;
						}
						else {
							i = diff.detail[g].DiffRange.Count - 1;
						}
					}
					
					if (!diff.line.IsNonDiffGroup(g) && !diff.detail[g].DiffRange.IsNonDiffGroup(i)) {
						TextRange pos = ToTextRange(ToDiffRange(g, i));
						
						if (pos.IsNull) {
							return pos;
						}
						else {
							if (pos.EndBegin_CompareTo(range) < 0) {
								return pos;
							}
						}
					}
					
					--i;
				}
			}
			
			public CommonRange GetPrevDiffChars_Impl(TextRange range) {
				// Works in group coordinates from range.End. Inside a differing block past its
				// first sub-group, it returns the previous sub-group's differing part if End lies
				// inside the current sub-group or that part starts before range.Begin, and
				// otherwise the one before that. At a first sub-group the search falls through to
				// the previous group.
				CommonPos pos = ToGroup(range.End);
				bool isNewLine = false;
				
				if (pos.IsInDiff && pos.SubGroup != 0) {
					int len = diff.detail[pos.Group].DiffRange[pos.SubGroup - 1].sameCount;
					
					CommonPos pos2 = CommonPos.MakeByDiff(pos.Group, pos.SubGroup - 1, len);
					
					if (pos.Pos != 0 || pos2 < ToGroup(range.Begin)) {
						return new CommonRange(pos2, CommonPos.MakeByDiff(pos.Group, pos.SubGroup, 0));
					}
					else {
						if (pos2.SubGroup != 0) {
							return ToDiffRange(pos2.Group, pos2.SubGroup - 1);
						}
					}
				}
				else if (pos.Line == 0) {
					// End sits on the first matched line of a group. In that case the previous
					// group's last sub-group is passed over when its differing start and the next
					// one's coincide.
					isNewLine = true;
				}
				
				pos.Group--;
				if (pos.Group == -1) {
					return CommonRange.Null;
				}
				
				pos.SubGroup = diff.detail[pos.Group].DiffRange.Count - 1;
				
				if (diff.detail[pos.Group].DiffRange.IsNonDiffGroup(pos.SubGroup)) {
					pos.SubGroup--;
				}
				else if (isNewLine && DetailDiff_ToDiffPos(pos.Group, pos.SubGroup + 1) - DetailDiff_ToDiffPos(pos.Group, pos.SubGroup) == 0) {
					pos.SubGroup--;
				}
				
				if (pos.SubGroup == -1) {
					return CommonRange.Null;
				}
				
				return ToDiffRange(pos.Group, pos.SubGroup);
			}
			
			public CommonRange ToDiffRange(int group, int subGroup) {
				// From the end of the sub-group's common characters to the start of the next
				// sub-group, which is exactly its differing part.
				return new CommonRange(CommonPos.MakeByDiff(group, subGroup, diff.detail[group].DiffRange[subGroup].sameCount), CommonPos.MakeByDiff(group, subGroup+1, 0));
			}
		}
		
		private class GetLeftInfoObject : IGetHalfInfo {
			public GetLeftInfoObject (TextDiff diff) : base(diff, diff.line.LeftInfo , diff.left ) {}
			
			public override int    DetailSame_ToGroup(int group, int line, int pos) {
				// Returns -1 when the group has no character diffs for matched lines or when this
				// line was identical, and callers then keep the column unchanged.
				if (this.diff.detail[group].SameRange == null || this.diff.detail[group].SameRange[line] == null) {
					return -1;
				}
				return this.diff.detail[group].SameRange[line].LeftInfo.ToGroup(pos);
			}
			public override int    DetailSame_ToPos  (int group, int line, int subGroup) {
				return this.diff.detail[group].SameRange[line].LeftInfo.ToPos(subGroup);
			}
			
			public override int    DetailDiff_ToGroup(int group, int pos) {
				return this.diff.detail[group].DiffRange.LeftInfo.ToGroup(pos);
			}
			public override int    DetailDiff_ToPos  (int group, int subGroup) {
				return this.diff.detail[group].DiffRange.LeftInfo.ToPos(subGroup);
			}
		};
		
		private class GetRightInfoObject : IGetHalfInfo {
			/// <summary>
			/// Mirrors GetLeftInfoObject, reading the right halves and the right TextItem.
			/// </summary>
			public GetRightInfoObject(TextDiff diff) : base(diff, diff.line.RightInfo, diff.right) {}
			
			public override int    DetailSame_ToGroup(int group, int line, int pos) {
				if (this.diff.detail[group].SameRange == null || this.diff.detail[group].SameRange[line] == null) {
					return -1;
				}
				return this.diff.detail[group].SameRange[line].RightInfo.ToGroup(pos);
			}
			public override int    DetailSame_ToPos  (int group, int line, int subGroup) {
				return this.diff.detail[group].SameRange[line].RightInfo.ToPos(subGroup);
			}
			
			public override int    DetailDiff_ToGroup(int group, int pos) {
				return this.diff.detail[group].DiffRange.RightInfo.ToGroup(pos);
			}
			public override int    DetailDiff_ToPos  (int group, int subGroup) {
				return this.diff.detail[group].DiffRange.RightInfo.ToPos(subGroup);
			}
		};
		#endregion
	};
}
