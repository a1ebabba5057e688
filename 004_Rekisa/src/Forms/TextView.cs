/*
 * Implements a scrolling, caret-driven text view over a TextItem's active layout. It is split into
 * an outer control and a nested child control. The outer control owns the scroll bars, the ready
 * state and the pixel/line conversions. The child control paints, tracks the caret and handles
 * mouse and keys. A text item's ready event is passed to the UI thread with BeginInvoke, where
 * OnReadyText builds the layout, marks the view ready, sizes the scroll bars in SetLayout and only
 * then calls ClientControl.Ready; most entry points return early until then. Scroll position lives
 * in topLine and leftPos on the outer control, and scrolling goes through ClientControl.SetViewPos
 * so window contents, scroll bars, caret and the neighbouring DiffViews stay in step.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using QuaveZa;
using QuaveZa.Text;
using RekisaLib;
using RekisaLib.Diff;
using RekisaLib.Text;
using RekisaLib.TextLayout;
using NativeUtility;

namespace Rekisa.Forms
{
	/// <summary>
	/// TextView の概要の説明です。
	/// </summary>
	public class TextView : Control
	{
		#region ClientControl

		/// <summary>
		/// Child surface covering the text area. Its own state is only caret visibility,
		/// line-select mode and the remembered caret x. It reads text, layout, scroll position and
		/// resources from its parent TextView.
		/// </summary>
		private class ClientControl : Control
		{
			/// <summary>
			/// Character classes used by word-wise caret movement; a word boundary is any change of
			/// class between neighbouring characters.
			/// </summary>
			public enum CharType : int
			{
				LetterOrDigit	= 0,
				Symbol			= 1,
				Space			= 2,
				Other			= 3,
			}

			/// <summary>
			/// Placed at the origin with the caret hidden, and savedCaretPos at -1, meaning no
			/// remembered pixel x. Assigning Parent is what makes the cast in ParentView valid.
			/// </summary>
			public ClientControl(TextView parent)
			{
				this.Location = new Point(0, 0);
				caretVisible = false;
				savedCaretPos = -1;
				Parent = parent;
				// Mono focuses a clicked selectable control; the keys are handled by the TextView.
				SetStyle(ControlStyles.Selectable, false);
			}

			public TextView ParentView
			{
				get{return (TextView)Parent;}
			}

			public RekisaLib.Text.TextItem TextItem
			{
				get{return ParentView.TextItem;}
			}

			public DiffView LeftDiffView
			{
				get{return ParentView.LeftDiffView;}
			}

			public DiffView RightDiffView
			{
				get{return ParentView.RightDiffView;}
			}

			/// <summary>
			/// Returns null when no left diff view is attached, so callers must check before using
			/// it.
			/// </summary>
			public TextDiff LeftDiff
			{
				get
				{
					if(LeftDiffView == null)
					{
						return null;
					}
					return LeftDiffView.Diff;
				}
			}

			public TextDiff RightDiff
			{
				get
				{
					if(RightDiffView == null)
					{
						return null;
					}
					return RightDiffView.Diff;
				}
			}

			/// <summary>
			/// Pixel x of the caret, kept across consecutive up/down moves so a caret passing
			/// through short lines is looked up again at the same x on longer ones. -1 means it
			/// must be recomputed; MoveLogicalCaret resets it to -1 on every move.
			/// </summary>
			private int savedCaretPos;

			/// <summary>
			/// Scroll position is stored on the parent. Writing it through these properties changes
			/// the values only, without scrolling the window, which is why SetViewPos computes its
			/// deltas before writing them.
			/// </summary>
			public int LeftPos
			{
				get{return ParentView.leftPos;}
				set{ParentView.leftPos = value;}
			}

			public int TopLine
			{
				get{return ParentView.topLine;}
				set{ParentView.topLine = value;}
			}
			
			/// <summary>
			/// Active means the outer TextView has keyboard focus; the child is made non-selectable
			/// in its constructor.
			/// </summary>
			public bool IsActive
			{
				get{return ParentView.Focused;}
			}

			public int LineHeight
			{
				get{return ParentView.lineHeight;}
			}

			private RekisaLib.TextLayout.Layout TextLayout
			{
				get{return ParentView.TextLayout;}
			}
			private int LineNumberWidth
			{
				get{return TextLayout.LineNumberWidth;}
			}

			/// <summary>
			/// Counts only whole lines that fit in the child's height. Example: 205 pixels with
			/// 16-pixel lines gives 12.
			/// </summary>
			public int ViewLineCount
			{
				get{return ClientSize.Height / LineHeight;}
			}

			/// <summary>
			/// Casts the top-level control, so the view must sit inside a Form.
			/// </summary>
			public Form TopLevelForm
			{
				get{return (Form)TopLevelControl;}
			}

			private LayoutDrawResource Resource
			{
				get{return ParentView.resource;}
			}

			/// <summary>
			/// Called by the parent once its layout is ready. It subscribes to caret changes and
			/// shows the caret only if the parent has focus. For a focused view it also centres the
			/// caret and hooks form activation before showing the control. UnReady undoes these
			/// steps.
			/// </summary>
			public void Ready()
			{
				TextItem.CaretStateChanged += new RekisaLib.Text.TextItem.CaretStateChanged_EventHandler(OnCaretStateChanged);
				SetCaretVisible(IsActive);
				if(IsActive)
				{
					Scroll_ToCaretCenter();
					OnViewEnter();
				}
				Show();
			}

			public void UnReady()
			{
				if(IsActive)
				{
					OnViewLeave();
				}
				SetCaretVisible(false);
				// Removing with a new delegate works because delegate equality compares target and
				// method.
				TextItem.CaretStateChanged -= new RekisaLib.Text.TextItem.CaretStateChanged_EventHandler(OnCaretStateChanged);
				Hide();
			}

			/// <summary>
			/// Scrolls the pixels already painted instead of repainting everything, so the pixel
			/// deltas are taken from the old position before the new values are stored. Example:
			/// going from topLine 10 to 13 with 16-pixel lines gives scrollY = -48, moving the
			/// contents up three lines. The system caret is hidden around the blit so it is not
			/// copied along with the text.
			/// </summary>
			public void SetViewPos(int topLine, int leftPos)
			{
				int oldTopLine = TopLine;
				int scrollY = (TopLine - topLine) * LineHeight;
				int scrollX = LeftPos - leftPos;

				TopLine = topLine;
				LeftPos = leftPos;

				if(caretVisible)
				{
					Caret.Hide(this);
				}
				// With only vertical movement, the line numbers and text scroll together. With
				// horizontal movement, the line-number strip left of LineNumberWidth moves only
				// vertically while the text area moves in both directions.
				if(scrollX == 0)
				{
					// 水平スクロールが無い場合
					NativeMethod.ScrollWindow(this, 0, scrollY);
				}
				else
				{
					// 水平スクロールがある場合
					{
						Rectangle rect = ClientRectangle;
						rect.Width = LineNumberWidth;
						NativeMethod.ScrollWindow(this, 0, scrollY, rect);
					}
					{
						Rectangle rect = ClientRectangle;
						rect.X = LineNumberWidth;
						rect.Width = ClientSize.Width - rect.X;
						NativeMethod.ScrollWindow(this, scrollX, scrollY, rect);
					}
				}
				// Scroll bars and caret are updated after the new position is stored, because both
				// read TopLine and LeftPos.
				ParentView.UpdateScrollBar();
				UpdateCaretPos();
				if(caretVisible)
				{
					Caret.Show(this);
				}
				// The neighbouring diff views are repainted synchronously only when the top line
				// changed; horizontal scrolling alone leaves them as they are.
				if(topLine != oldTopLine)
				{
					if(ParentView.leftDiffView != null)
					{
						ParentView.leftDiffView.Invalidate();
						ParentView.leftDiffView.Update();
					}
					if(ParentView.rightDiffView != null)
					{
						ParentView.rightDiffView.Invalidate();
						ParentView.rightDiffView.Update();
					}
				}
				// Update paints the areas exposed by the blit at once, before ViewRangeChanged
				// listeners are told the visible range moved.
				Update();
				ParentView.SendEvent_ViewRangeChanged();
			}

			#region コマンド

			/// <summary>
			/// 次の差分に移動します。
			/// </summary>
			public bool Cmd_Jump_NextDiff(FindDiffOption opt)
			{
				// -1 stands for a side that is absent or excluded by opt, and Cmd_Jump_Diff_Impl
				// treats it as no group. The left comparison is searched in its right-hand info
				// and the right comparison in its left-hand info, matching how Cmd_Jump_Diff_Impl
				// reads rightPos and leftPos.
				int left	= -1;
				int right	= -1;
				if(LeftDiffView != null && ((opt & FindDiffOption.Left) != 0))
				{
					left =  LeftDiff.RightInfo.GetNextDiffGroup(TextItem.CaretState.LineRange);
				}
				if(RightDiffView != null && ((opt & FindDiffOption.Right) != 0))
				{
					right = RightDiff.LeftInfo.GetNextDiffGroup(TextItem.CaretState.LineRange);
				}
				return Cmd_Jump_Diff_Impl(left, right, new SelectRangeMethod(SelectRange_NextDiff));
			}
			/// <summary>
			/// 前の差分に移動します。
			/// </summary>
			public bool Cmd_Jump_PrevDiff(FindDiffOption opt)
			{
				// Same as the next-diff search but backwards; SelectRange_PrevDiff then prefers
				// the later of two candidate groups.
				int left	= -1;
				int right	= -1;
				if(LeftDiffView != null && ((opt & FindDiffOption.Left) != 0))
				{
					left =  LeftDiff.RightInfo.GetPrevDiffGroup(TextItem.CaretState.LineRange);
				}
				if(RightDiffView != null && ((opt & FindDiffOption.Right) != 0))
				{
					right = RightDiff.LeftInfo.GetPrevDiffGroup(TextItem.CaretState.LineRange);
				}
				return Cmd_Jump_Diff_Impl(left, right, new SelectRangeMethod(SelectRange_PrevDiff));
			}

			/// <summary>
			/// 次の差分文字まで移動します。
			/// </summary>
			public bool Cmd_Jump_NextDiffChars(FindDiffOption opt)
			{
				// 差分文字を探す。
				TextRange left	= TextRange.Null;
				// Each side gives the next differing character range after the current selection,
				// or stays TextRange.Null.
				TextRange right	= TextRange.Null;
				if(LeftDiffView != null && ((opt & FindDiffOption.Left) != 0))
				{
					left = LeftDiff.RightInfo.GetNextDiffChars(TextItem.CaretState.Range.Range);
				}
				if(RightDiffView != null && ((opt & FindDiffOption.Right) != 0))
				{
					right = RightDiff.LeftInfo.GetNextDiffChars(TextItem.CaretState.Range.Range);
				}

				// 短い方を使う。
				TextRange range;
				// When both sides found a range, left is taken only when its BeginEnd_CompareTo
				// with right is negative; otherwise, ties included, right wins.
				if(left.IsNull)
				{
					range = right;
				}
				else if(right.IsNull)
				{
					range = left;
				}
				else if(left.BeginEnd_CompareTo(right) < 0)
				{
					range = left;
				}
				else
				{
					range = right;
				}
				if(range.IsNull)
				{
					return false;
				}
				// The new selection is built on a copy of the caret state and written back through
				// the TextItem property, with 0 as the extra TextPosEx argument for both ends.
				CaretState newCaret = TextItem.CaretState;
				newCaret.Range = new TextRangeEx(new TextPosEx(range.Begin, 0), new TextPosEx(range.End, 0));
				TextItem.CaretState = newCaret;
				return true;
			}
			
			/// <summary>
			/// 前の差分文字まで移動します。
			/// </summary>
			public bool Cmd_Jump_PrevDiffChars(FindDiffOption opt)
			{
				// 差分文字を探す。
				TextRange left	= TextRange.Null;
				TextRange right	= TextRange.Null;
				if(LeftDiffView != null && ((opt & FindDiffOption.Left) != 0))
				{
					left = LeftDiff.RightInfo.GetPrevDiffChars(TextItem.CaretState.Range.Range);
				}
				if(RightDiffView != null && ((opt & FindDiffOption.Right) != 0))
				{
					right = RightDiff.LeftInfo.GetPrevDiffChars(TextItem.CaretState.Range.Range);
				}

				// 短い方を使う。
				TextRange range;
				// Going backwards the choice is mirrored: right is taken when left's
				// EndBegin_CompareTo with right is negative, otherwise left, so ties pick the left
				// range.
				if(left.IsNull)
				{
					range = right;
				}
				else if(right.IsNull)
				{
					range = left;
				}
				else if(left.EndBegin_CompareTo(right) < 0)
				{
					range = right;
				}
				else
				{
					range = left;
				}
				if(range.IsNull)
				{
					return false;
				}
				CaretState newCaret = TextItem.CaretState;
				newCaret.Range = new TextRangeEx(new TextPosEx(range.Begin, 0), new TextPosEx(range.End, 0));
				TextItem.CaretState = newCaret;
				return true;
			}

			#endregion

			#region ClientControl イベント

			/// <summary>
			/// Only the system caret position is recomputed here, since it depends on glyph widths
			/// and line height.
			/// </summary>
			public void UpdateResource()
			{
				UpdateCaretPos();
			}

			protected override void OnVisibleChanged(EventArgs e)
			{
				base.OnVisibleChanged (e);
			}

			protected override void OnPaint(PaintEventArgs pe)
			{
				if(!ParentView.IsReady)
				{
					return ;
				}
				// 表示部分を描く。
				LayoutPaintArgs layoutArgs;
				Rectangle rect = pe.ClipRectangle;
				if(rect.IsEmpty)
				{
					return ;
				}

				layoutArgs = new LayoutPaintArgs();
				layoutArgs.Graphics = pe.Graphics;
				layoutArgs.Rect		= pe.ClipRectangle;
				layoutArgs.TextXOrigin = (- LeftPos);
				layoutArgs.LineRange = IntRange.FromBeginEnd(pe.ClipRectangle.Top, pe.ClipRectangle.Bottom);
				layoutArgs.LineRange = ParentView.ViewPixelY_to_ViewLine(layoutArgs.LineRange);
				
				PaintOut(pe, layoutArgs.LineRange);

				// The layout draws its own caret image only for an inactive view; an active view
				// uses the system caret placed by UpdateCaretPos.
				layoutArgs.IsDrawCaret = (!IsActive);
				layoutArgs.SelectRange.Begin = TextLayout.LogicalToView(TextItem.CaretState.Range.Begin);
				layoutArgs.SelectRange.End = TextLayout.LogicalToView(TextItem.CaretState.Range.End);

				// PaintOut needed the unclamped range to detect lines outside the text, so
				// clamping happens only now. Top is the pixel y of the first painted line and may
				// lie above the clip.
				layoutArgs.LineRange = ParentView.FixViewLine(layoutArgs.LineRange);
				layoutArgs.Top = ParentView.ViewLine_to_ViewPixelY(layoutArgs.LineRange.Index);
				TextLayout.Paint(layoutArgs);
			}

			/// <summary>
			/// The background is not cleared before painting; OnPaint and PaintOut are left to fill
			/// the clip rectangle.
			/// </summary>
			protected override void OnPaintBackground(PaintEventArgs pevent)
			{
				// 背景処理はしない。
			}

			/// <summary>
			/// A left press in the line-number strip starts line selection; elsewhere it places the
			/// caret at the clicked character, and Shift extends the selection. lineSelectMode is
			/// remembered so a drag that began on the numbers keeps selecting whole lines. Any
			/// button then makes this the active, focused view.
			/// </summary>
			protected override void OnMouseDown(MouseEventArgs e)
			{
				if(!ParentView.IsReady)
				{
					return;
				}
				if(e.Button == MouseButtons.Left)
				{
					// 左ボタンのドラッグ
					bool expandSelect = ((Control.ModifierKeys & Keys.Shift) == Keys.Shift);
					lineSelectMode = (e.X < LineNumberWidth);
					if(lineSelectMode)
					{
						SelectViewLine(ParentView.FixViewLine(ParentView.ViewPixelY_to_ViewLine(e.Y)), expandSelect);
					}
					else
					{
						MoveLogicalCaret(ViewPos_to_LogicalTextPos(new Point(e.X, e.Y)), expandSelect);
					}
				}
				ParentView.QuerySetActive();
				base.OnMouseDown (e);
			}

			/// <summary>
			/// While the left button is held, dragging extends the selection. Line selection
			/// continues only while the pointer stays in the number strip and the drag began there;
			/// otherwise it falls back to character selection. The dragged line is not clamped
			/// here, as SelectViewLine clamps through FixViewPos.
			/// </summary>
			protected override void OnMouseMove(MouseEventArgs e)
			{
				if(!ParentView.IsReady)
				{
					return;
				}
				if(e.Button == MouseButtons.Left)
				{
					// マウスの左ボタンが押されている場合。
					if((e.X < LineNumberWidth) && lineSelectMode)
					{
						SelectViewLine(ParentView.ViewPixelY_to_ViewLine(e.Y), true);
					}
					else
					{
						MoveLogicalCaret(ViewPos_to_LogicalTextPos(new Point(e.X, e.Y)), true);
					}
				}
				base.OnMouseMove (e);
			}

			private bool lineSelectMode;

			/// <summary>
			/// Shows the caret and follows activation of the top-level form, so the caret goes away
			/// while another window is active and comes back afterwards. OnViewLeave removes the
			/// same handler pair.
			/// </summary>
			public void OnViewEnter()
			{
				SetCaretVisible(true);
				TopLevelForm.Activated += new EventHandler(TopLevelFrom_OnActivated);
				TopLevelForm.Deactivate += new EventHandler(TopLevelFrom_OnDectivate);
			}
			public void OnViewLeave()
			{
				SetCaretVisible(false);
				TopLevelForm.Activated -= new EventHandler(TopLevelFrom_OnActivated);
				TopLevelForm.Deactivate -= new EventHandler(TopLevelFrom_OnDectivate);
			}

			private void TopLevelFrom_OnActivated(object sender, EventArgs args)
			{
				SetCaretVisible(true);
			}
			private void TopLevelFrom_OnDectivate(object sender, EventArgs args)
			{
				SetCaretVisible(false);
			}

			/// <summary>
			/// Turns navigation keys into caret moves: Shift extends the selection, and Ctrl
			/// switches Left/Right to words and Home/End to the whole text. Any other key returns
			/// false so the caller can handle it. Page keys first scroll one screen, clamped to the
			/// text, then move the caret by the same count so it keeps its place on screen.
			/// </summary>
			public bool FilterEvent_KeyDown(KeyEventArgs e)
			{
				switch(e.KeyCode)
				{
				case Keys.Left:	// 左
					if(e.Control)
						MoveCaret_PrevWord(e.Shift);	// 単語
					else
						MoveCaret_PrevChar(e.Shift);	// 文字
					return true;
				case Keys.Right:	// 右
					if(e.Control)
						MoveCaret_NextWord(e.Shift);	// 単語
					else
						MoveCaret_NextChar(e.Shift);	// 文字
					return true;
				case Keys.Up:	// 上
					MoveCaret_Line(-1, e.Shift);
					return true;
				case Keys.Down:	// 下
					MoveCaret_Line(+1, e.Shift);
					return true;
				case Keys.Home:	// 前
					if(e.Control)
						MoveCaret_Head(e.Shift);	// 文章の先頭
					else
						MoveCaret_LineHead(e.Shift);	// 行頭
					return true;
				case Keys.End:	// 後
					if(e.Control)
						MoveCaret_End(e.Shift);	// 文章の末尾
					else
						MoveCaret_LineEnd(e.Shift);	// 行末
					return true;
				case Keys.PageUp:	// ページUp
					ParentView.ScrollLine(-ViewLineCount, true);
					MoveCaret_Line(-ViewLineCount, e.Shift);
					return true;
				case Keys.PageDown:	// ページDown
					ParentView.ScrollLine(ViewLineCount, true);
					MoveCaret_Line(+ViewLineCount, e.Shift);
					return true;
				default:
					return false;
				}
			}
			#endregion

			#region 更新
			/// <summary>
			/// Runs for each caret change of the TextItem. It moves the system caret and repaints
			/// only the changed parts of the selection. When the main view synchronises horizontal
			/// scrolling it follows the caret sideways, and it always sets AutoCaretSync on the
			/// main view.
			/// </summary>
			private void OnCaretStateChanged(CaretState oldCaret, CaretState newCaret)
			{
				UpdateCaretPos();
				InvalidateLogicalCaretModify(oldCaret, newCaret);

				if(ParentView.ParentView.SyncHScroll)
				{
					Scroll_ToCaretX();
				}
				//カレット同期。
				ParentView.ParentView.AutoCaretSync = true;
			}
			private void PaintOut(PaintEventArgs pe, IntRange range)
			{
				Rectangle rect;
				if(range.Index < 0)
				{
					rect = pe.ClipRectangle;
					rect.Height = ParentView.ViewLine_to_ViewPixelY(0) - rect.Top;
					pe.Graphics.FillRectangle(Resource.Out, rect);
				}
				if(range.End >= TextLayout.LineCount)
				{
					rect = pe.ClipRectangle;
					rect.Y = ParentView.ViewLine_to_ViewPixelY(TextLayout.LineCount);
					rect.Height = pe.ClipRectangle.Bottom - rect.Top;
					pe.Graphics.FillRectangle(Resource.Out, rect);
				}
			}
			/// <summary>
			/// Converts a logical range to view positions. A range on one view line invalidates
			/// just its columns. A range over several lines invalidates whole lines from the first
			/// through the last, hence End.Line + 1 as the exclusive end.
			/// </summary>
			private void InvalidateLogicalTextRenge(TextRangeEx range)
			{
				TextRange viewRange;
				viewRange.Begin	= TextLayout.LogicalToView(range.Begin);
				viewRange.End	= TextLayout.LogicalToView(range.End);
				if(viewRange.Begin.Line == viewRange.End.Line)
				{
					InvalidateViewChars(viewRange.Begin.Line, viewRange.Begin.Column, viewRange.End.Column);
				}
				else
				{
					InvalidateViewLines(viewRange.Begin.Line, viewRange.End.Line + 1);
				}
			}

			
			/// <summary>
			/// An inactive view draws its own caret image, so the old and new caret spots are
			/// invalidated when the respective selection is empty. Then only the two ranges GetXOR
			/// returns for the old and new selection are invalidated, not both whole selections.
			/// </summary>
			private void InvalidateLogicalCaretModify(CaretState oldCaret, CaretState newCaret)
			{
				if(!IsActive)
				{
					// アクティブでない場合、カレットの表示はキャレットの位置のイメージだけ変化する。
					if(oldCaret.Range.IsEmpty)
					{
						InvalidateLogicalCaretImage(oldCaret.CaretPos);
					}
					if(newCaret.Range.IsEmpty)
					{
						InvalidateLogicalCaretImage(newCaret.CaretPos);
					}
				}

				// 変更点を無効化。
				TextRangeEx left;
				TextRangeEx right;
				TextRangeEx.GetXOR(oldCaret.Range, newCaret.Range, out left, out right);
				InvalidateLogicalTextRenge(left);
				InvalidateLogicalTextRenge(right);
			}

			/// <summary>
			/// Invalidates the pixel span of columns xBegin to xEnd on one view line. The columns
			/// are clamped to the line's text, measured by the layout, shifted by the horizontal
			/// scroll and moved right past the line-number strip. Equal columns mean nothing to
			/// repaint.
			/// </summary>
			private void InvalidateViewChars(int line, int xBegin, int xEnd)
			{
				if(xBegin == xEnd)
				{
					return;
				}

				xBegin	= Math.Max(xBegin, 0);
				xEnd	= Math.Min(xEnd, TextLayout.GetTextLength(line));
				IntRange range = IntRange.FromBeginEnd(xBegin, xEnd);
				using(Graphics g = CreateGraphics())
				{
					range = TextLayout.ViewToPixel(line, range, g);
				}
				Rectangle rect = new Rectangle(range.Index, ParentView.ViewLine_to_ViewPixelY(line), range.Length, LineHeight);
				rect.X -= LeftPos;
				if(rect.X < 0)
				{
					rect.Width -= rect.X;
					rect.X = 0;
				}
				rect.X += LineNumberWidth;
				Invalidate(rect);
			}

			/// <summary>
			/// Covers the text area right of the line numbers, from the top of view line begin to
			/// the top of view line end, exclusive.
			/// </summary>
			private void InvalidateViewLines(int begin, int end)
			{
				Invalidate(Rectangle.FromLTRB(LineNumberWidth, ParentView.ViewLine_to_ViewPixelY(begin), ClientSize.Width, ParentView.ViewLine_to_ViewPixelY(end)));
			}

			/// <summary>
			/// The box is one pixel wider than the caret. It sits at the caret's layout x plus the
			/// number strip minus the horizontal scroll.
			/// </summary>
			private void InvalidateLogicalCaretImage(TextPosEx caret)
			{
				TextPos viewPos = TextLayout.LogicalToView(caret);
				Point pos;
				using(Graphics g = CreateGraphics())
				{
					pos = new Point(TextLayout.ViewToPixel(viewPos, g) + LineNumberWidth - LeftPos, ParentView.ViewLine_to_ViewPixelY(viewPos.Line));
				}
				Invalidate(new Rectangle(pos.X, pos.Y, Resource.CaretWidth + 1, LineHeight));
			}

			/// <summary>
			/// With expandSelect the anchor is the selection end the caret is not on, so the caret
			/// moves while the anchor stays; without it the selection collapses to pos. Clearing
			/// savedCaretPos ends a run of vertical moves; MoveCaret_Line puts the value back
			/// itself.
			/// </summary>
			private void MoveLogicalCaret(TextPosEx pos, bool expandSelect)
			{
				CaretState caret = TextItem.CaretState;
				if(expandSelect)
				{
					if(caret.CaretIsBegin)
					{
						caret = new CaretState(pos, caret.Range.End);
					}
					else
					{
						caret = new CaretState(pos, caret.Range.Begin);
					}
				}
				else
				{
					caret = new CaretState(pos);
				}
				TextItem.CaretState = caret;
				savedCaretPos = -1;
			}
			/// <summary>
			/// Selects whole view lines, from column 0 of the first to column 0 of the line after
			/// the last. Positions are clamped by FixViewPos, so selecting past the end stops at
			/// the end of the text. Extension applies only to a non-empty selection and starts from
			/// its anchor line.
			/// </summary>
			private void SelectViewLine(int line, bool expandSelect)
			{
				CaretState caret = TextItem.CaretState;

				if(caret.Range.IsEmpty)
				{
					expandSelect = false;
				}
				int lineRangeBegin;
				int lineRangeEnd;
				if(expandSelect)
				{
					// 拡張選択
					TextPosEx expandPos;
					if(caret.CaretIsBegin)
					{
						expandPos = caret.Range.End;
					}
					else
					{
						expandPos = caret.Range.Begin;
					}
					TextPos viewPos = TextLayout.LogicalToView(expandPos);
					lineRangeBegin = viewPos.Line;
					if(caret.CaretIsBegin && (caret.Range.End.Pos.Column == 0))
					{
						// 選択中の末尾が0列なら、一つ上の行から選択を開始させる。
						lineRangeBegin--;
					}
					lineRangeEnd = line;
				}
				else
				{
					// 単選択
					lineRangeBegin = line;
					lineRangeEnd = line;
				}
				// The caret ends on the side that moved: downward selections put it at the end,
				// upward ones at the beginning.
				if(lineRangeBegin <= lineRangeEnd)
				{
					caret.Range.Begin	= TextLayout.ViewToLogical(ParentView.FixViewPos(new TextPos(lineRangeBegin, 0)));
					caret.Range.End		= TextLayout.ViewToLogical(ParentView.FixViewPos(new TextPos(lineRangeEnd + 1, 0)));
					caret.CaretIsBegin = false;
				}
				else
				{
					caret.Range.Begin	= TextLayout.ViewToLogical(ParentView.FixViewPos(new TextPos(lineRangeEnd, 0)));
					caret.Range.End		= TextLayout.ViewToLogical(ParentView.FixViewPos(new TextPos(lineRangeBegin + 1, 0)));
					caret.CaretIsBegin = true;
				}
				TextItem.CaretState = caret;
				savedCaretPos = -1;
			}
			
			/// <summary>
			/// Works in view coordinates, so lines are stepped through as displayed. Past the last
			/// column the caret goes to column 0 of the next view line; at the end of the last line
			/// the method returns without moving.
			/// </summary>
			private void MoveCaret_NextChar(bool expandSelect)
			{
				TextPos caret = TextLayout.LogicalToView(TextItem.CaretState.CaretPos);
				if(caret.Column < TextLayout.GetTextLength(caret.Line))
				{
					// この行の右端なら次の行へ移動する。
					caret.Column ++;
				}
				else if(caret.Line + 1 < TextLayout.LineCount)
				// 最下行なら、移動しない。(ここの関数は、"一つ"動くものなので。)
				{
					caret.Column = 0;
					caret.Line ++;
				}
				else
				{
					return;
				}
				MoveLogicalCaret(TextLayout.ViewToLogical(caret), expandSelect);
			}
			/// <summary>
			/// Steps back one column, or from column 0 to the end of the previous view line.
			/// </summary>
			private void MoveCaret_PrevChar(bool expandSelect)
			{
				TextPos caret = TextLayout.LogicalToView(TextItem.CaretState.CaretPos);
				if(caret.Column > 0)
				{
					// この行の左端なら前の行へ移動する。
					caret.Column --;
				}
				else if(caret.Line > 0)
				// 最上行なら、移動しない。(ここの関数は、"一つ"動くものなので。)
				{
					caret.Line --;
					caret.Column = TextLayout.GetTextLength(caret.Line);
				}
				MoveLogicalCaret(TextLayout.ViewToLogical(caret), expandSelect);
			}
			/// <summary>
			/// Skips the run of characters whose class matches the character under the caret,
			/// stopping at the first of another class or at the line end. Example: in "foo  bar" it
			/// goes from column 0 to 3, and from 3 to 5. At the line end it takes a single step to
			/// the next line.
			/// </summary>
			private void MoveCaret_NextWord(bool expandSelect)
			{
				TextPos caret = TextLayout.LogicalToView(TextItem.CaretState.CaretPos);
				string line = TextLayout.GetText(caret.Line);
				if(caret.Column == line.Length)
				{
					// この行の右端なら次の行へ移動する。
					MoveCaret_NextChar(expandSelect);
					return ;
				}
				CharType charType = GetCharType(line[caret.Column]);
				caret.Column ++;
				while(caret.Column < line.Length)
				{
					if(charType != GetCharType(line[caret.Column]))
					{
						break;
					}
					caret.Column ++;
				}
				MoveLogicalCaret(TextLayout.ViewToLogical(caret), expandSelect);
			}
			/// <summary>
			/// Moves to the start of the run that holds the character left of the caret. The loop
			/// overshoots by one column, which the increment after it corrects. Example: in "foo
			/// bar" from column 7 it stops at column 4.
			/// </summary>
			private void MoveCaret_PrevWord(bool expandSelect)
			{
				TextPos caret = TextLayout.LogicalToView(TextItem.CaretState.CaretPos);
				if(caret.Column == 0)
				{
					MoveCaret_PrevChar(expandSelect);
					return;
				}
				string line = TextLayout.GetText(caret.Line);
				caret.Column --;
				CharType charType = GetCharType(line[caret.Column]);
				caret.Column --;
				while(caret.Column >= 0)
				{
					if(charType != GetCharType(line[caret.Column]))
					{
						break;
					}
					caret.Column --;
				}
				caret.Column ++;
				MoveLogicalCaret(TextLayout.ViewToLogical(caret), expandSelect);
			}

			private void MoveCaret_LineHead(bool expandSelect)
			{
				TextPos caret = TextLayout.LogicalToView(TextItem.CaretState.CaretPos);
				caret.Column = 0;
				MoveLogicalCaret(TextLayout.ViewToLogical(caret), expandSelect);
			}
			private void MoveCaret_LineEnd(bool expandSelect)
			{
				TextPos caret = TextLayout.LogicalToView(TextItem.CaretState.CaretPos);
				caret.Column = TextLayout.GetTextLength(caret.Line);
				MoveLogicalCaret(TextLayout.ViewToLogical(caret), expandSelect);
			}
			/// <summary>
			/// Ctrl+Home and Ctrl+End use logical positions directly: the text start, and the end
			/// of the last line of TextItem.Text.
			/// </summary>
			private void MoveCaret_Head(bool expandSelect)
			{
				MoveLogicalCaret(new TextPosEx(0, 0, 0), expandSelect);
			}
			private void MoveCaret_End(bool expandSelect)
			{
				int line = TextItem.Text.Length - 1;
				
				MoveLogicalCaret(new TextPosEx(line, TextItem.Text[line].Length, 0), expandSelect);
			}
			/// <summary>
			/// Moves by view lines, clamped to the first and last, taking the column the layout
			/// finds at the remembered pixel x. That x is measured only at the start of a run of
			/// vertical moves and is put back after MoveLogicalCaret clears it. Example: starting
			/// at x 120, a move through a short line still looks up the next line at x 120, not at
			/// the short line's x.
			/// </summary>
			private void MoveCaret_Line(int move, bool expandSelect)
			{
				TextPos caret = TextLayout.LogicalToView(TextItem.CaretState.CaretPos);
				Graphics g = CreateGraphics();	// ループで連続で動かす場合、savedがあるので問題ない。
				try
				{
					if(savedCaretPos == -1)
					{
						savedCaretPos = TextLayout.ViewToPixel(caret, g);
					}
					caret.Line += move;
					if(caret.Line >= TextLayout.LineCount)
					{
						caret.Line = TextLayout.LineCount - 1;
					}
					if(caret.Line < 0)
					{
						caret.Line = 0;
					}
					caret.Column = TextLayout.PixelToView(caret.Line, savedCaretPos, g);
				}
				finally
				{
					g.Dispose();
				}
				int oldCaretPos = savedCaretPos;

				MoveLogicalCaret(TextLayout.ViewToLogical(caret), expandSelect);
				savedCaretPos = oldCaretPos;
			}

			/// <summary>
			/// Places the system caret at the caret's client position. A caret scrolled out to the
			/// left is parked at minus the caret width, just off the edge, instead of over the line
			/// numbers. Skipped while inactive, because only the focused view shows the system
			/// caret.
			/// </summary>
			private void UpdateCaretPos()
			{
				if(!IsActive)
				{
					// 非アクティブなら更新しない。
					return ;
				}
				TextPos caret = TextLayout.LogicalToView(TextItem.CaretState.CaretPos);
				int width;
				Graphics g = CreateGraphics();
				try
				{
					width = TextLayout.ViewToPixel(caret, g) - LeftPos;
				}
				finally
				{
					g.Dispose();
				}
				if(width < 0)
				{
					width = -Resource.CaretWidth;
				}
				else
				{
					width += LineNumberWidth;
				}
				Caret.SetPos(new Point(width, ParentView.ViewLine_to_ViewPixelY(caret.Line)));
			}

			/// <summary>
			/// Creates and shows the system caret only when the text and its layout are ready and
			/// this view's form is the active form, or no form is active. Otherwise the request is
			/// dropped and caretVisible stays unchanged, so a later call can retry. Both directions
			/// repaint the caret spot, since an inactive view draws its own caret image.
			/// </summary>
			private void SetCaretVisible(bool value)
			{
				if(caretVisible == value)
				{
					return ;
				}
				if(value)
				{
					if(TextItem.IsReady == false || TextItem.Layout.IsReady == false)
					{
						return ;
					}

					// アクティブにするなら、自分のトップレベルフレームにフォーカスがあることが必要。
					Form activeForm = Form.ActiveForm;
					if((TopLevelForm != activeForm) && (activeForm != null))
					{
						return ;
					}

					Caret.Create(this, Resource.CaretWidth, LineHeight);
					UpdateCaretPos();
					Caret.Show(this);
					InvalidateLogicalCaretImage(TextItem.CaretState.CaretPos);
				}
				else
				{
					Caret.Hide(this);
					Caret.Destory();
					InvalidateLogicalCaretImage(TextItem.CaretState.CaretPos);
				}
				caretVisible = value;
			}

			private bool caretVisible;

			/// <summary>
			/// The y is clamped to an existing view line, and the x is made relative to the text by
			/// removing the number strip and adding the horizontal scroll.
			/// </summary>
			private TextPosEx ViewPos_to_LogicalTextPos(Point pos)
			{
				TextPos viewPos = new TextPos();
				viewPos.Line = ParentView.ViewPixelY_to_ViewLine(pos.Y);
				viewPos.Line = ParentView.FixViewLineEx(viewPos.Line);
				using(Graphics g = CreateGraphics())
				{
					viewPos.Column = TextLayout.PixelToView(viewPos.Line, pos.X - LineNumberWidth + LeftPos, g);
				}
				return TextLayout.ViewToLogical(viewPos);
			}

			/// <summary>
			/// Scrolls only as far as needed to show the caret. Vertically, a caret below the
			/// screen becomes the last visible line; a caret above it moves the top up to show as
			/// much of the selection as fits. Horizontally the view jumps by at least half a width,
			/// leaving the caret about a third in from the edge.
			/// </summary>
			public void Scroll_ToCaret()
			{
				TextRange range;
				range.Begin = TextLayout.LogicalToView(TextItem.CaretState.Range.Begin);
				range.End = TextLayout.LogicalToView(TextItem.CaretState.Range.End);
				TextPos caret;
				if(TextItem.CaretState.CaretIsBegin)
				{
					caret = range.Begin;
				}
				else
				{
					caret = range.End;
				}
				int viewLineCount = ViewLineCount;
				int width = (ClientSize.Width - LineNumberWidth);
				int topLine = TopLine;
				int leftPos = LeftPos;

				// 上下スクロール
				if(caret.Line < topLine)
				{
					topLine = Math.Max(range.Begin.Line, caret.Line - viewLineCount + 1);
				}
				if(caret.Line >= (topLine + viewLineCount))
				{
					topLine = caret.Line - viewLineCount + 1;
				}

				// 左右スクロール
				int x;
				Graphics g = CreateGraphics();
				try
				{
					x = TextLayout.ViewToPixel(caret, g);
				}
				finally
				{
					g.Dispose();
				}
				// Example: width 600, leftPos 1000 and caret x 900 give min(700, 700) = 700; caret
				// x 1700 gives max(1300, 1300) = 1300.
				if(x < leftPos)
				{
					leftPos = Math.Min(leftPos - width / 2, x - width / 3);
				}
				if((leftPos + width) < x)
				{
					leftPos = Math.Max(leftPos + width / 2, x - width * 2 / 3);
				}
				if(leftPos < 0)
				{
					leftPos = 0;
				}
				SetViewPos(topLine, leftPos);
				ParentView.ParentView.AutoCaretSync = true;
			}

			/// <summary>
			/// Horizontal part of Scroll_ToCaret, keeping the top line. It leaves AutoCaretSync
			/// alone; OnCaretStateChanged, which calls it, sets that itself.
			/// </summary>
			public void Scroll_ToCaretX()
			{
				TextRange range;
				range.Begin = TextLayout.LogicalToView(TextItem.CaretState.Range.Begin);
				range.End = TextLayout.LogicalToView(TextItem.CaretState.Range.End);
				TextPos caret;
				if(TextItem.CaretState.CaretIsBegin)
				{
					caret = range.Begin;
				}
				else
				{
					caret = range.End;
				}
				int width = (ClientSize.Width - LineNumberWidth);
				int leftPos = LeftPos;

				// 左右スクロール
				int x;
				Graphics g = CreateGraphics();
				try
				{
					x = TextLayout.ViewToPixel(caret, g);
				}
				finally
				{
					g.Dispose();
				}
				if(x < leftPos)
				{
					leftPos = Math.Min(leftPos - width / 2, x - width / 3);
				}
				if((leftPos + width) < x)
				{
					leftPos = Math.Max(leftPos + width / 2, x - width * 2 / 3);
				}
				if(leftPos < 0)
				{
					leftPos = 0;
				}
				SetViewPos(TopLine, leftPos);
			}
			public void Scroll_ToCaretCenter()
			{
				TextRange range;
				range.Begin = TextLayout.LogicalToView(TextItem.CaretState.Range.Begin);
				range.End = TextLayout.LogicalToView(TextItem.CaretState.Range.End);
				TextPos caret;
				if(TextItem.CaretState.CaretIsBegin)
				{
					caret = range.Begin;
				}
				else
				{
					caret = range.End;
				}
				int viewLineCount = ViewLineCount;
				int width = (ClientSize.Width - LineNumberWidth);

				// キャレットの範囲が見えるようにやる。
				// 上下スクロール
				int topLine = range.Begin.Line - viewLineCount / 2;
				int leftPos = LeftPos;

				// 垂直位置。
				if((topLine + viewLineCount) > TextLayout.LineCount)
				{
					topLine = TextLayout.LineCount - viewLineCount;
				}
				if(topLine < 0)
				{
					topLine = 0;
				}

				// 水平位置
				int x;
				Graphics g = CreateGraphics();
				try
				{
					x = TextLayout.ViewToPixel(caret, g);
				}
				finally
				{
					g.Dispose();
				}
				if((leftPos + width) < x)
				{
					leftPos = Math.Max(leftPos + width / 2, x - width * 2 / 3);
				}
				if(leftPos < 0)
				{
					leftPos = 0;
				}
				SetViewPos(topLine, leftPos);
				ParentView.ParentView.AutoCaretSync = true;
			}

			/// <summary>
			/// Checks run in order, so a character matching several tests takes the first.
			/// Punctuation such as '.' or '(' is not a Symbol in .NET and falls into Other.
			/// </summary>
			public static CharType GetCharType(char ch)
			{
				if(char.IsLetterOrDigit(ch))
				{
					return CharType.LetterOrDigit;
				}
				if(char.IsSymbol(ch))
				{
					return CharType.Symbol;
				}
				if(char.IsWhiteSpace(ch))
				{
					return CharType.Space;
				}
				return CharType.Other;
			}


			/// <summary>
			/// Chooses between a left-side and a right-side line range. The next-diff version
			/// prefers the smaller begin, then the smaller end; the previous-diff version prefers
			/// the larger end, then the larger begin. Ties go to the right side.
			/// </summary>
			private delegate IntRange SelectRangeMethod(IntRange left, IntRange right);
			private IntRange SelectRange_NextDiff(IntRange left, IntRange right)
			{
				if(left.Index < right.Index || (left.Index == right.Index && left.End < right.End))
				{
					return left;
				}
				return right;
			}
			private IntRange SelectRange_PrevDiff(IntRange left, IntRange right)
			{
				if(left.End > right.End || (left.End == right.End && left.Index > right.Index))
				{
					return left;
				}
				return right;
			}

			private bool Cmd_Jump_Diff_Impl(int left, int right, SelectRangeMethod selectRange)
			{
				int begin;
				int end;
				if(left == -1)
				{
					if(right == -1)
					{
						return false;
					}
					begin = RightDiffView.Diff.line[right].leftPos + RightDiffView.Diff.line[right].sameCount;
					end = RightDiffView.Diff.line[right + 1].leftPos;
				}
				else
				{
					IntRange leftRange = IntRange.FromBeginEnd(LeftDiffView.Diff.line[left].rightPos + LeftDiffView.Diff.line[left].sameCount, LeftDiffView.Diff.line[left + 1].rightPos);
					if(right == -1)
					{
						begin	= leftRange.Index;
						end		= leftRange.End;
					}
					else
					{
						IntRange rightRange = IntRange.FromBeginEnd(RightDiffView.Diff.line[right].leftPos + RightDiffView.Diff.line[right].sameCount, RightDiffView.Diff.line[right + 1].leftPos);
						rightRange = selectRange(leftRange, rightRange);
						begin	= rightRange.Index;
						end		= rightRange.End;
					}
				}

				// A fresh CaretState drops any previous selection. FixTextRange adjusts the line
				// range to the text before it is applied, with the caret at its end.
				CaretState caret = new CaretState();
				caret.Range.Begin	= new TextPosEx(begin	, 0, 0);
				caret.Range.End		= new TextPosEx(end		, 0, 0);
				caret.CaretIsBegin	= false;
				caret.Range			= TextItem.FixTextRange(caret.Range);
				TextItem.CaretState = caret;
				return true;
			}
			#endregion
		}

		#endregion

		/// <summary>
		/// Handlers for ViewRangeChanged, combined by the synchronized accessors and raised at the
		/// end of each SetViewPos.
		/// </summary>
		private NoParamMethod viewRangeChanged;
		private ClientControl clientControl;
		private HScrollBar hScrollBar;
		private VScrollBar vScrollBar;
		private RekisaLib.Text.TextItem text;
		
		private DiffView leftDiffView;
		private DiffView rightDiffView;
		
		private EventHandler readyTextEventDelegate;
		private EventHandler readyDiffEventDelegate;

		/// <summary>
		/// Static lock shared by all TextView instances, taken from the first constructed view's
		/// parent. The ready callbacks and Dispose lock on it, so checking Created and posting
		/// BeginInvoke does not interleave with disposal.
		/// </summary>
		private static object syncObject;
		/// <summary>
		/// Set once a text item has been replaced. OnReadyText then returns early when the view is
		/// already ready or the new text is not ready.
		/// </summary>
		private bool recycle;

		/// <summary>
		/// Win32 key-down message id, checked in PreProcessMessage.
		/// </summary>
		private const int WM_KEYDOWN = 0x0100;
		
		/// <summary>
		/// Scroll bars start hidden and are shown by SetLayout. lineHeight is -1 until a resource
		/// or the text layout provides one, so the pixel/line conversions are not meaningful before
		/// then.
		/// </summary>
		public TextView(MainView parent)
		{
			//
			// Windows.Forms クラス デザイナ サポートに必要です。
			//
			InitializeComponent();
			
			clientControl = new ClientControl(this);
			recycle = false;
			hScrollBar = new HScrollBar();
			hScrollBar.Visible = false;
			hScrollBar.Parent = this;
			hScrollBar.Scroll += new ScrollEventHandler(HScroll_OnScroll);
			vScrollBar = new VScrollBar();
			vScrollBar.Visible = false;
			vScrollBar.Parent = this;
			vScrollBar.Scroll += new ScrollEventHandler(VScroll_OnScroll);

			Parent = parent;
			readyTextEventDelegate = new EventHandler(OnReadyText_Async);
			readyDiffEventDelegate = new EventHandler(OnReadyDiff_Async);

			if(syncObject == null)
			{
				syncObject = parent;
			}
			lineHeight = -1;
			isReady = false;
		}
		/// <summary>
		/// Detaching the text item under the shared lock unsubscribes its handlers before the
		/// control goes away.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			lock(syncObject)
			{
				TextItem = null;
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// Switching texts unsubscribes the old one, unreadies the child control, hides the scroll
		/// bars, then subscribes to the new one. If the new text is ready already the layout is
		/// built at once; otherwise its ReadyTextEvent triggers OnReadyText later on the UI thread.
		/// Both diff views are always detached, so callers set them again after changing the text.
		/// </summary>
		public RekisaLib.Text.TextItem TextItem
		{
			get
			{
				return text;
			}
			set
			{
				if(text != null)
				{
					// 前の文章を消す。
					text.ReadyTextEvent		-= readyTextEventDelegate;
					text.UpdatePaint		-= new NoParamMethod(clientControl.Invalidate);
					UnReady();
					hScrollBar.Hide();
					vScrollBar.Hide();
					recycle = true;
				}

				text = value;
				if(value != null)
				{
					// CreateControl makes the window handle exist, which BeginInvoke and the
					// Created checks in the async ready handlers rely on.
					CreateControl();
					value.ReadyTextEvent	+= readyTextEventDelegate;
					value.UpdatePaint		+= new NoParamMethod(clientControl.Invalidate);
					if(value.IsReady)
					{
						OnReadyText();
					}
				}
				LeftDiffView = null;
				RightDiffView = null;
			}
		}

		/// <summary>
		/// この文章の左側の差分情報を取得、設定します。
		/// </summary>
		public DiffView LeftDiffView
		{
			get
			{
				return leftDiffView;
			}
			// Moves the ReadyDiffEvent subscription from the old diff to the new one, then
			// refreshes the diff data given to the layout. The new view's Diff is subscribed to
			// directly, so it must not be null.
			set
			{
				if((leftDiffView != null) && (leftDiffView.Diff != null))
				{
					// 前の差分から抜ける。
					leftDiffView.Diff.ReadyDiffEvent -= readyDiffEventDelegate;
				}

				leftDiffView = value;
				TextDiff diff = null;
				if(value != null)
				{
					CreateControl();
					diff = value.Diff;
					diff.ReadyDiffEvent += readyDiffEventDelegate;
				}
				UpdateDiffLayout();
			}
		}

		/// <summary>
		/// この文章の右側の差分情報を取得、設定します。
		/// </summary>
		public DiffView RightDiffView
		{
			get
			{
				return rightDiffView;
			}
			// Same subscription handling as LeftDiffView, for the right-hand comparison.
			set
			{
				if((rightDiffView != null) && (rightDiffView.Diff != null))
				{
					// 前の差分から抜ける。
					rightDiffView.Diff.ReadyDiffEvent -= readyDiffEventDelegate;
				}

				rightDiffView = value;
				if(value != null)
				{
					CreateControl();
					TextDiff diff = value.Diff;
					value.Diff.ReadyDiffEvent += readyDiffEventDelegate;
				}
				UpdateDiffLayout();
			}
		}

		public int ViewLineCount
		{
			get{return clientControl.ViewLineCount;}
		}

		/// <summary>
		/// The accessors are synchronized on the instance, so concurrent adds and removes do not
		/// lose handlers.
		/// </summary>
		public event NoParamMethod ViewRangeChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				viewRangeChanged = (NoParamMethod)Delegate.Combine(viewRangeChanged, value);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				viewRangeChanged = (NoParamMethod)Delegate.Remove(viewRangeChanged, value);
			}
		}

		#region プロパティ

		public LayoutDrawResource Resource
		{
			get
			{
				return resource;
			}
			// When the view is ready, the layout is remeasured with the new resource before
			// lineHeight is read from it and the caret is repositioned. Before readiness only
			// lineHeight is stored. A null value is kept but changes nothing else.
			set
			{
				resource = value;
				if(value != null)
				{
					if(IsReady)
					{
						using(Graphics g = CreateGraphics())
						{
							TextItem.Layout.UpdateResource(resource, g);
						}
						// updateResourceより先に確定しておく必要がある。
					}
					lineHeight = resource.LineHeight;
					if(IsReady)
					{
						clientControl.UpdateResource();
					}
				}
			}
		}

		public MainView ParentView
		{
			get{return (MainView)Parent;}
		}

		private LayoutDrawResource resource;

		private int lineHeight;

		public bool IsReady
		{
			get{return isReady;}
		}
		/// <summary>
		/// Readiness including any attached diff views; a missing diff view counts as ready.
		/// </summary>
		public bool IsReadyEx
		{
			get{return IsReady && (leftDiffView == null || leftDiffView.IsReady) && (rightDiffView == null || rightDiffView.IsReady);}
		}
		private bool isReady;


		public TextPosEx LogicalCaretPos
		{
			get
			{
				return TextItem.CaretState.CaretPos;
			}
		}
		public TextPos ViewCaretPos
		{
			get
			{
				return TextLayout.LogicalToView(LogicalCaretPos);
			}
		}

		/// <summary>
		/// Logical line range on screen: from topLine over the lines that fit above the horizontal
		/// scroll bar, clamped to the text.
		/// </summary>
		public IntRange ViewRange
		{
			get
			{
				return TextLayout.ViewToLogical(FixViewLine(IntRange.FromBeginEnd(topLine, topLine + viewLineCount)));
			}
		}

		/// <summary>
		/// Before readiness only the field is stored. Once ready, the change goes through
		/// SetViewPos so the window scrolls and listeners are told.
		/// </summary>
		public int TopLine
		{
			get{return topLine;}
			set
			{
				if(IsReady)
				{
					SetViewPos(value, leftPos);
					return;
				}
				topLine = value;
			}
		}
		public int LeftPos
		{
			get{return leftPos;}
			set
			{
				if(IsReady)
				{
					SetViewPos(topLine, value);
					return;
				}
				leftPos = value;
			}
		}

		/// <summary>
		/// The layout that is painted; every view line, pixel and column conversion in this class
		/// goes through it.
		/// </summary>
		private RekisaLib.TextLayout.Layout TextLayout
		{
			get{return TextItem.Layout.ActiveLayout;}
		}

		#endregion
		private int topLine;
		private int leftPos;
		/// <summary>
		/// Lines fitting in the outer control minus a visible horizontal scroll bar, unlike
		/// ViewLineCount, which uses the child's height. Example: height 500, bar 17 and 16-pixel
		/// lines give 30.
		/// </summary>
		private int viewLineCount
		{
			get
			{
				return (ClientSize.Height - (hScrollBar.Visible ? hScrollBar.Height : 0)) / lineHeight;
			}
		}


		/// <summary>
		/// Converts pos to its view line and lets SetViewLinePos scroll that line to pixel row y,
		/// within the allowed directions.
		/// </summary>
		public void SetLogicalLinePos(int y, TextPosEx pos, bool allowUp, bool allowDown)
		{
			SetViewLinePos(y, TextLayout.LogicalToView(pos).Line, allowUp, allowDown);
		}

		/// <summary>
		/// 左から右側へスクロールを同期させます。
		/// </summary>
		public void SyncScroll_Left(bool allowUp, bool allowDown)
		{
			// Without a left diff view nothing happens; the DiffView does the alignment itself.
			if(leftDiffView != null)
			{
				leftDiffView.SyncRightToLeft(allowUp, allowDown);
			}
		}
		/// <summary>
		/// 左から右側へスクロールを同期させます。
		/// </summary>
		public void SyncScroll_Left(TextPosEx pos, bool allowUp, bool allowDown)
		{
			if(leftDiffView != null)
			{
				leftDiffView.SyncRightToLeft(pos, allowUp, allowDown);
			}
		}
		/// <summary>
		/// 右から左側へスクロールを同期させます。
		/// </summary>
		public void SyncScroll_Right(bool allowUp, bool allowDown)
		{
			if(rightDiffView != null)
			{
				rightDiffView.SyncLeftToRight(allowUp, allowDown);
			}
		}
		/// <summary>
		/// 右から左へスクロールを同期させます。
		/// </summary>
		public void SyncScroll_Right(TextPosEx pos, bool allowUp, bool allowDown)
		{
			if(rightDiffView != null)
			{
				rightDiffView.SyncLeftToRight(pos, allowUp, allowDown);
			}
		}

		#region ScrollX

		/// <summary>
		/// キャレットの位置へ移動します。
		/// </summary>
		public void Scroll_ToCaret()
		{
			if(!IsReady)
			{
				return ;
			}
			clientControl.Scroll_ToCaret();
		}

		public void SetCenterPos(TextPosEx pos)
		{
			if(!IsReady)
			{
				return ;
			}
			TextPos caretViewPos = TextLayout.LogicalToView(pos);
			int viewLineCount = this.viewLineCount;
			int top = caretViewPos.Line;
			top -= viewLineCount / 2;
			top = Math.Min(top, TextLayout.LineCount - viewLineCount);
			top = Math.Max(top, 0);
			bool isUp = (topLine > top);
					
			SetViewPos(top, 0);
			SyncScroll_AsViewLine(top, true, true, isUp, !isUp);
		}

		#endregion

		#region ViewPixelY_to_*

		/// <summary>
		/// クライアント座標のY座標を論理ラインに変換します。
		/// </summary>
		/// <param name="y">クライアント座標のY座標</param>
		/// <returns>論理ライン</returns>
		public int ViewPixelY_to_LogicalLine(int y)
		{
			// Pixel row to view line, clamped to 0..LineCount, then mapped to a logical line.
			return TextLayout.ViewToLogical(FixViewLine(ViewPixelY_to_ViewLine(y)));
		}
		/// <summary>
		/// クライアント座標のブロックを論理ライン単位の範囲に変換します。
		/// </summary>
		/// <param name="range">クライアント座標のY座標の範囲</param>
		/// <returns>論理ラインの範囲</returns>
		public IntRange ViewPixelY_to_LogicalLine(IntRange range)
		{
			return TextLayout.ViewToLogical(FixViewLine(ViewPixelY_to_ViewLine(range)));
		}
		/// <summary>
		/// 論理位置からViewの座標を取得する。
		/// </summary>
		public int LogicalLine_to_ViewPixelY(TextPosEx pos)
		{
			return ViewLine_to_ViewPixelY(TextLayout.LogicalToView(pos).Line);
		}

		/// <summary>
		/// Pixel y of the view line the layout maps the logical line to; lines above topLine give
		/// negative values.
		/// </summary>
		public int LogicalLine_to_ViewPixelY(int line)
		{
			return ViewLine_to_ViewPixelY(TextLayout.LogicalToView(line));
		}
		#endregion

		#region コマンド

		#region FindDiffOption

		/// <summary>
		/// Flags choosing which comparisons the jump commands search; with Both, each side is
		/// searched and one result is chosen between them.
		/// </summary>
		public enum FindDiffOption : int
		{
			Invalid					= 0,
			Left					= 1,
			Right					= 2,
			Both					= Left | Right,
		}
		/// <summary>
		/// The jump commands return false when the view or a diff view is not ready, or when
		/// nothing was found.
		/// </summary>
		public bool Cmd_Jump_NextDiff(FindDiffOption opt)
		{
			if(!IsReadyEx)
			{
				return false;
			}
			return clientControl.Cmd_Jump_NextDiff(opt);
		}
		public bool Cmd_Jump_PrevDiff(FindDiffOption opt)
		{
			if(!IsReadyEx)
			{
				return false;
			}
			return clientControl.Cmd_Jump_PrevDiff(opt);
		}
		public bool Cmd_Jump_NextDiffChars(FindDiffOption opt)
		{
			if(!IsReadyEx)
			{
				return false;
			}
			return clientControl.Cmd_Jump_NextDiffChars(opt);
		}
		public bool Cmd_Jump_PrevDiffChars(FindDiffOption opt)
		{
			if(!IsReadyEx)
			{
				return false;
			}
			return clientControl.Cmd_Jump_PrevDiffChars(opt);
		}
		#endregion

		#endregion

		/// <summary>
		/// Remeasures the layout with the current resource when the text is ready, then recomputes
		/// the scroll bars; SetLayout itself returns early before the view is ready.
		/// </summary>
		public void UpdateTextLayout()
		{
			if(TextItem.IsReady)
			{
				using(Graphics g = CreateGraphics())
				{
					TextItem.Layout.UpdateResource(resource, g);
				}
			}
			SetLayout();
		}

		#region レイアウト更新


		#region Ready/OnReady
		/// <summary>
		/// Runs on whichever thread raises ReadyTextEvent. It only posts OnReadyText to the UI
		/// thread, and only while the control exists, checked under the shared lock.
		/// </summary>
		private void OnReadyText_Async(object sender, EventArgs args)
		{
			lock(syncObject)
			{
				if(Created)
				{
					BeginInvoke(new NoParamMethod(OnReadyText));
				}
			}
		}
		/// <summary>
		/// Builds the view for a ready text: remeasure with the resource, take the line height, lay
		/// out to the control width, mark ready and hand the diffs to the layout. It then resets
		/// scroll to the top left, fixes the caret and sizes the scroll bars. The child control is
		/// prepared last, as it depends on all of these.
		/// </summary>
		private void OnReadyText()
		{
			if(recycle)
			{
				if(IsReady || TextItem.IsReady == false)
				{
					return;
				}
			}

			using(Graphics g = CreateGraphics())
			{
				if(resource != null)
				{
					TextItem.Layout.UpdateResource(resource, g);
					lineHeight = (TextLayout.LineHeight);
				}
				TextItem.Layout.UpdateWidth(Width, g);
				// isReady is set before UpdateDiffLayout and SetLayout, both of which return early
				// otherwise.
				isReady = true;
				UpdateDiffLayout();
			}
			leftPos = 0;
			topLine = 0;
			TextItem.FixCaretState();
			SetLayout();

			// ClientControl側の設定。
			clientControl.Ready();


			if(leftDiffView != null)
			{
				leftDiffView.Invalidate();
			}			
			if(rightDiffView != null)
			{
				rightDiffView.Invalidate();
			}
		}

		/// <summary>
		/// 差分レイアウトを更新する。
		/// </summary>
		private void UpdateDiffLayout()
		{
			// Only diffs that exist and are ready are given to the layout; the others are passed
			// as null.
			if(!IsReady)
			{
				return ;
			}
			TextDiff leftDiff = null;
			TextDiff rightDiff = null;

			if((leftDiffView != null) && (leftDiffView.Diff != null) && leftDiffView.Diff.IsReady)
			{
				leftDiff = leftDiffView.Diff;
			}
			
			if((rightDiffView != null) && (rightDiffView.Diff != null) && rightDiffView.Diff.IsReady)
			{
				rightDiff = rightDiffView.Diff;
			}
			TextItem.Layout.NonReturnLayout.LeftDiff = leftDiff;
			TextItem.Layout.NonReturnLayout.RightDiff = rightDiff;
		}

		private void OnReadyDiff_Async(object sender, EventArgs args)
		{
			lock(syncObject)
			{
				if(this.Created)
				{
					this.BeginInvoke(new NoParamMethod(OnReadyDiff));

				}
			}
		}
		/// <summary>
		/// Once this view and both diff views are ready, the main view recomputes vertical scroll
		/// synchronisation; then the layout gets the new diff and the text is repainted.
		/// </summary>
		private void OnReadyDiff()
		{
			if(IsReadyEx)
			{
				ParentView.UpdateSyncVScroll();
			}
			UpdateDiffLayout();
			clientControl.Invalidate();
		}
		#endregion

		/// <summary>
		/// lineHeight goes back to -1 together with the ready flag; OnReadyText or the Resource
		/// setter sets it again.
		/// </summary>
		private void UnReady()
		{
			if(isReady)
			{
				lineHeight = -1;
				isReady = false;
				clientControl.UnReady();
			}
		}
		#endregion

		#region 座標変換

		/// <summary>
		/// Floors the division so rows above the client map to negative lines: C# division
		/// truncates toward zero, so a negative remainder needs one line less. Example: y -5 with
		/// 16-pixel lines and topLine 10 gives 0 + 10 - 1 = 9.
		/// </summary>
		public int ViewPixelY_to_ViewLine(int y)
		{
			int line = y / lineHeight + topLine;
			if(y % lineHeight < 0)
			{
				line--;
			}
			return line;
		}
		public IntRange ViewPixelY_to_ViewLine(IntRange range)
		{
			return IntRange.FromBeginEnd(ViewPixelY_to_ViewLine(range.Index), (range.End + lineHeight - 1) / lineHeight + topLine);
		}

		/// <summary>
		/// Lines above topLine give negative y.
		/// </summary>
		public int ViewLine_to_ViewPixelY(int line)
		{
			return (line - topLine) * lineHeight;
		}

		#endregion

		#region 座標の自動補正

		/// <summary>
		/// Viewの行数を範囲内に修正します。
		/// </summary>
		public int FixViewLineEx(int line)
		{
			// Clamps to an existing line, 0 to LineCount-1, for positions that must land on text;
			// FixViewLine below allows LineCount as an exclusive end.
			if(line >= TextLayout.LineCount)
			{
				return TextLayout.LineCount - 1;
			}
			else if(line < 0)
			{
				return 0;
			}
			return line;
		}
		/// <summary>
		/// Viewの行数を範囲内に修正します。
		/// </summary>
		public int FixViewLine(int line)
		{
			if(line > TextLayout.LineCount)
			{
				return TextLayout.LineCount;
			}
			else if(line < 0)
			{
				return 0;
			}
			return line;
		}
		
		/// <summary>
		/// Viewの行数を範囲内に修正します。
		/// </summary>
		public IntRange FixViewLine(IntRange line)
		{
			return IntRange.FromBeginEnd(FixViewLine(line.Index), FixViewLine(line.End));
		}
		/// <summary>
		/// Viewの文字行列を範囲内に修正します。
		/// </summary>
		public TextPos FixViewPos(TextPos pos)
		{
			// Lines past the end go to the end of the last line and negative lines to the very
			// start; columns on valid lines are left unchanged.
			if(pos.Line >= TextLayout.LineCount)
			{
				// 対象位置が最終行よりも大きい場合は、最終行の末尾。
				pos.Line	= TextLayout.LineCount - 1;
				pos.Column	= TextLayout.GetTextLength(pos.Line);
			}
			if(pos.Line < 0)
			{
				pos.Line	= 0;
				pos.Column	= 0;
			}
			return pos;
		}
		#endregion

		#region イベント

		/// <summary>
		/// The child control and scroll bars cover the rest of the surface. With both bars shown,
		/// only the corner square between them is filled.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pe)
		{
			if(resource == null)
			{
				return ;
			}
			Rectangle rect = pe.ClipRectangle;
			if(TextItem != null && IsReady && vScrollBar.Visible && hScrollBar.Visible)
			{
				// スクロールバーが両方ある場合は、その角だけを塗る。
				Size client = ClientSize;
				rect.Intersect(new Rectangle(client.Width - vScrollBar.Width, ClientSize.Height - hScrollBar.Height, vScrollBar.Width, hScrollBar.Height));
			}
			pe.Graphics.FillRectangle(resource.Out, rect);
		}

		/// <summary>
		/// The layout gets the new width before SetLayout recomputes the scroll bars and child
		/// size.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			if(IsReady)
			{
				using(Graphics g = CreateGraphics())
				{
					TextItem.Layout.UpdateWidth(Width, g);
				}
				SetLayout();
			}
		}

		/// <summary>
		/// Enter and Leave show or hide the caret only on a ready view.
		/// </summary>
		protected override void OnEnter(EventArgs e)
		{
			if(IsReady)
			{
				clientControl.OnViewEnter();
			}
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			// Mono raises Enter before the view has the focus, when the caret can't be placed yet.
			if(IsReady)
			{
				clientControl.UpdateResource();
			}
		}

		protected override void OnLeave(EventArgs e)
		{
			if(IsReady)
			{
				clientControl.OnViewLeave();
			}
		}

		/// <summary>
		/// Clicks on the outer control itself, such as the square between the scroll bars, still
		/// activate the view.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			QuerySetActive();
		}

		/// <summary>
		/// The main view gets the first chance at each key; only keys it does not take reach caret
		/// navigation, and only when ready.
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			if(ParentView.FilterEvent_KeyDown(e))
			{
				return ;
			}
			if(!IsReady)
			{
				return ;
			}
			clientControl.FilterEvent_KeyDown(e);
		}

		/// <summary>
		/// Returning false for arrow keys ends preprocessing, so they arrive in OnKeyDown as
		/// ordinary key-downs.
		/// </summary>
		public override bool PreProcessMessage(ref Message msg)
		{
			if(msg.Msg == WM_KEYDOWN)
			{
				// カーソルキーはダイアログのフォーカス移動に使わせない。
				int key = (int)msg.WParam;
				if(key == (int)Keys.Up || key == (int)Keys.Down || key == (int)Keys.Left || key == (int)Keys.Right)
				{
					return false;
				}
			}
			return base.PreProcessMessage(ref msg);
		}

		/// <summary>
		/// User scrolling first activates this view, then applies the new value and lets the main
		/// view align horizontal scrolling in the other views.
		/// </summary>
		private void HScroll_OnScroll(object sender, ScrollEventArgs e)
		{
			QuerySetActive();
			if(!IsReady)
			{
				return ;
			}
			SetViewPos(topLine, e.NewValue);
			ParentView.UpdateSyncHScroll(this);
		}

		/// <summary>
		/// Manual scrolling turns off automatic caret synchronisation. Neighbours are aligned to a
		/// line that slides down the screen as the thumb travels: the top line near the start, the
		/// last visible line near the end. Example: 1000 lines and 30 visible give scrollMax 970;
		/// NewValue 485 adds 14 lines and 970 adds 29.
		/// </summary>
		private void VScroll_OnScroll(object sender, ScrollEventArgs e)
		{
			QuerySetActive();
			if(!IsReady)
			{
				return ;
			}
			ParentView.AutoCaretSync = false;
			if(topLine == e.NewValue)
			{
				return ;
			}
			bool isUp = (e.NewValue < topLine);
			SetViewPos(e.NewValue, leftPos);
			int scrollMax = vScrollBar.Maximum - vScrollBar.LargeChange + 1;
			SyncScroll_AsViewLine(topLine + (viewLineCount - 1) * e.NewValue / scrollMax, true, true, isUp, !isUp);
		}

		#endregion

		#region 座標設定

		private void SetViewPos(int topLine, int leftPos)
		{
			clientControl.SetViewPos(topLine, leftPos);
		}
		/// <summary>
		/// Scrolls by a signed number of lines; with fixRange the top stays between 0 and the last
		/// full screen. Example: 100 lines, 20 visible, top 75 and +10 give 85, then 80.
		/// </summary>
		public void ScrollLine(int line, bool fixRange)
		{
			if(!IsReady)
			{
				return ;
			}
			line += topLine;
			if(fixRange)
			{
				if((line + ViewLineCount) > TextLayout.LineCount)
				{
					line = TextLayout.LineCount - ViewLineCount;
				}
				if(line < 0)
				{
					line = 0;
				}
			}

			ParentView.AutoCaretSync = false;
			SetViewLinePos(0, line, true, true);
		}
		/// <summary>
		/// Puts view line 'line' at pixel row y unless that would move in a direction that is not
		/// allowed; y is rounded down to whole lines. Example: y 40 with 16-pixel lines puts the
		/// line two lines below the top.
		/// </summary>
		private void SetViewLinePos(int y, int line, bool allowUp, bool allowDown)
		{
			int top = line - y / lineHeight;
			if(top == topLine)
			{
				return ;
			}
			if((top < topLine) && (allowUp == false))
			{
				return ;
			}
			if((top > topLine) && (allowDown == false))
			{
				return ;
			}
			SetViewPos(top, leftPos);
		}

		/// <summary>
		/// Copies the position into the visible scroll bars, clamped to the ranges SetLayout set.
		/// Assigning Value does not raise Scroll, so this does not loop back into SetViewPos.
		/// </summary>
		private void UpdateScrollBar()
		{
			if(vScrollBar.Visible)
			{
				int newTopLine = clientControl.TopLine;
				if(newTopLine < 0)
				{
					newTopLine = 0;
				}
				if(newTopLine > vScrollBar.Maximum)
				{
					newTopLine = vScrollBar.Maximum - vScrollBar.LargeChange + 1;
				}
				if(vScrollBar.Value != newTopLine)
				{
					vScrollBar.Value = newTopLine;
				}
			}
			if(hScrollBar.Visible && (clientControl.LeftPos != hScrollBar.Value))
			{
				hScrollBar.Value = Math.Min(hScrollBar.Maximum, clientControl.LeftPos);
			}
		}

		#endregion

		private void SetLayout()
		{
			if(!IsReady)
			{
				return ;
			}
			bool vs;
			bool hs;

			Size client = ClientSize;
			int lineNumberWidth = TextLayout.LineNumberWidth;
			if(lineNumberWidth >= ClientSize.Width)
			{
				//エラー対策。行番号が表示できない場合はスクロールバーも表示しない。
				// ここでエラーになると再オープンができなくなるので確実に対策する必要がある。
				vs = false;
				hs = false;
			}
			else
			{
				// 基本的に、足りなかったらスクロールバーを1つ有効にしていく。
				// 1つで足りていいるなら問題ない。
				// 2つでぎりぎり足りているなら、逆が足りなくなる可能性があるので、2つとも有効にしておく。
				// スクロールが有効な場合は、現在の行数の変動で画面に入る行数が増減することを前提としておいている。
				int textLength = TextLayout.Width + lineNumberWidth;
				// Example: client 800x600, number strip 50, text width 740, 16-pixel lines and 40
				// lines with a 17-pixel bar. 790 fits in 800, but 37 visible lines do not hold 40,
				// so the vertical bar is shown. Then 790 exceeds 783, which turns on the
				// horizontal bar too.
				hs = textLength > client.Width;
				int viewLineCount = (Height - (hs ? hScrollBar.Height : 0)) / lineHeight;
				vs = TextLayout.LineCount > viewLineCount;
				if(vs && !hs)
				{
					hs = textLength > (client.Width - vScrollBar.Width);
				}

				if(viewLineCount <= 0)
				{
					hs = false;
					vs = false;
				}
				if(hs)
				{
					client.Height -= hScrollBar.Height;
				}
				if(vs)
				{
					client.Width -= vScrollBar.Width;
					vScrollBar.Bounds = new Rectangle(ClientSize.Width - vScrollBar.Width, 0, vScrollBar.Width, client.Height);
					vScrollBar.Minimum = 0;
					vScrollBar.Maximum = TextLayout.LineCount - 1;
					vScrollBar.SmallChange = 1;
					vScrollBar.LargeChange = viewLineCount;
					vScrollBar.Value = Math.Min(Math.Max(topLine, 0), vScrollBar.Maximum);
				}
				if(hs)
				{
					hScrollBar.Bounds = new Rectangle(0, ClientSize.Height - hScrollBar.Height, client.Width, hScrollBar.Height);
					hScrollBar.Minimum =  0;
					hScrollBar.Maximum = TextLayout.Width - 1;
					hScrollBar.SmallChange = 1;
					hScrollBar.LargeChange = Math.Max(client.Width - lineNumberWidth, 1);
					hScrollBar.Value = Math.Min(Math.Max(leftPos, 0), hScrollBar.Maximum);
				}
			}
			clientControl.Height = client.Height;
			clientControl.Width = client.Width;
			vScrollBar.Visible = vs;
			hScrollBar.Visible = hs;

			// The right limit is Maximum minus LargeChange, one page short of the text width, and
			// a larger leftPos is pulled back to it.
			if(hs)
			{
				int leftMax = hScrollBar.Maximum - hScrollBar.LargeChange;
				if(leftPos > leftMax)
				{
					SetViewPos(topLine, leftMax);
				}
			}
		}

		/// <summary>
		/// Viewの行数から、左右のスクロールを同期させます。
		/// </summary>
		private void SyncScroll_AsViewLine(int line, bool syncLeft, bool syncRight, bool allowUp, bool allowDown)
		{
			// Column 0 of the view line becomes a logical position, which each enabled neighbour
			// aligns to in the allowed directions.
			TextPosEx caret = TextLayout.ViewToLogical(new TextPos(line, 0));
			if(leftDiffView != null)
			{
				if(syncLeft)
				{
					leftDiffView.SyncRightToLeft(caret, allowUp, allowDown);
				}
			}
			if(rightDiffView != null)
			{
				if(syncRight)
				{
					rightDiffView.SyncLeftToRight(caret, allowUp, allowDown);
				}
			}
		}

		/// <summary>
		/// Raised at the end of each SetViewPos.
		/// </summary>
		private void SendEvent_ViewRangeChanged()
		{
			if(viewRangeChanged != null)
			{
				viewRangeChanged();
			}
		}
		#region [汎用]コードデザイナで生成された定数

		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.Visible = false;
		}
		#endregion

		/// <summary>
		/// Makes this the main view's active view.
		/// </summary>
		private void QuerySetActive()
		{
			ParentView.SetActiveView(this);
			// An already active view gets the focus back too, so the keys reach OnKeyDown.
			Focus();
		}

		static TextView()
		{
		}

		/// <summary>
		/// Renders the text without a caret into another Graphics at rect's origin, limited to the
		/// text's pixel height and width. The transform is translated for the call and restored
		/// afterwards, which is why rect is then used with x and y 0.
		/// </summary>
		public void PaintTo(Graphics g, Rectangle rect)
		{
			rect.Height = Math.Min(rect.Height, lineHeight * text.Layout.ActiveLayout.LineCount);
			rect.Width = Math.Min(rect.Width, text.Layout.ActiveLayout.Width);
			Matrix orgMatrix = g.Transform;
			g.TranslateTransform(rect.X, rect.Y);
			rect.X = 0;
			rect.Y = 0;
			LayoutPaintArgs plArg = new LayoutPaintArgs();
			plArg.Graphics = g;
			plArg.Rect = rect;
			plArg.TextXOrigin = 0;
			// The layout is given every view line, clamped to the view line count, so the whole
			// document is painted.
			plArg.LineRange = IntRange.FromBeginEnd(0, text.Layout.ActiveLayout.LineCount);
			plArg.IsDrawCaret = false;
			plArg.SelectRange.Begin = TextLayout.LogicalToView(text.CaretState.Range.Begin);
			plArg.SelectRange.End = TextLayout.LogicalToView(text.CaretState.Range.End);

			plArg.LineRange = FixViewLine(plArg.LineRange);
			plArg.Top = 0;
			
			text.Layout.ActiveLayout.Paint(plArg);

			g.Transform = orgMatrix;
		}
	}
}
