/*
 * Shows the caret lines of all open text views and works out which character runs of each caret
 * line match the caret line of the next view. textDataList holds state for each view and
 * diffDataList holds state for each adjacent pair. Both arrays are rebuilt when the view count or
 * visibility changes. Manager and item events clear only the stale parts and then call Invalidate,
 * and OnPaint rebuilds any missing match lists lazily. Init has to run before visibility changes,
 * since UpdateTextCount reads managerEx, config and mainView.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QuaveZa;
using QuaveZa.Text;
using RekisaLib;
using RekisaLib.Diff;
using RekisaLib.Text;
using RekisaLib.TextLayout;

namespace Rekisa.Forms
{
	public class LineCompView : Control
	{
		struct PosData
		{
			public int CharPos;
			public int PixelPos;

			public PosData(int charPos)
			{
				CharPos = charPos;
				// int.MinValue marks the pixel position as not yet measured.
				PixelPos = int.MinValue;
			}

			/// <summary>
			/// Clamps into 0..text.Length, so -3 becomes 0, and 50 on a 10-character line becomes
			/// 10.
			/// </summary>
			public PosData(int charPos, string text)
				: this(Math.Max(Math.Min(charPos, text.Length), 0))
			{
			}
		}

		struct RangeData
		{
			public PosData Begin, End;

			public RangeData(string text)
				: this(0, text.Length, text)
			{
			}

			/// <summary>
			/// Each end is clamped separately: pos 8 and length 5 on a 10-character line give
			/// 8..10.
			/// </summary>
			public RangeData(int pos, int length, string text)
			{
				Begin = new PosData(pos, text);
				End = new PosData(pos + length, text);
			}

			public void SetPixelPos(NonReturnLayout layout, string text, float[] blockPosList, Graphics g)
			{
				IntRange posRange = IntRange.FromBeginEnd(Begin.CharPos, End.CharPos);
				posRange = layout.MeasureCharacterRange(text, blockPosList, -1, posRange, g);
				Begin.PixelPos = posRange.Index;
				End.PixelPos = posRange.End;
			}
		}

		struct DiffData
		{
			public MatchData[] MatchList;
			/// <summary>
			/// Scans from the second entry for the first left start above charPos and returns the
			/// entry before it. With left starts 0, 5, 12, 20 and charPos 7, it stops at 12 and
			/// returns 1. With one or two entries the loop never runs.
			/// </summary>
			public int LeftChar_ToGroup(int charPos)
			{
				for (int i = 1; i < MatchList.Length - 1; i++)
				{
					if (charPos < MatchList[i].Left.Begin.CharPos)
						return i - 1;
				}
				return MatchList.Length - 1;
			}
			/// <summary>
			/// This is meaningful only after SetPixelPos has filled both Begin pixel positions.
			/// </summary>
			public int GetRightOffset(int group)
			{
				return MatchList[group].Right.Begin.PixelPos - MatchList[group].Left.Begin.PixelPos;
			}
		}

		struct MatchData
		{
			public RangeData Left;
			public RangeData Right;
		}

		/// <summary>
		/// For each view, this caches the text item, the last caret line seen, and a pixel offset
		/// that UpdateOffset resets.
		/// </summary>
		struct TextData
		{
			public TextItem Text;
			public int Line;
			public int PixelOffset;
		}

		bool ReadyTextData(Graphics g)
		{
			if (!ReadyDiffData(g))
				return false;
			return true;
		}

		/// <summary>
		/// Stops at the first pair whose diff is not ready and returns false, so a later paint
		/// retries; match lists that are already built are kept.
		/// </summary>
		bool ReadyDiffData(Graphics g)
		{
			for (int i = 0; i < diffDataList.Length; i++)
			{
				if (diffDataList[i].MatchList == null)
					diffDataList[i].MatchList = ReadyMatchDataList(i, g);
				if (diffDataList[i].MatchList == null)
					return false;
			}
			return true;
		}

		/// <summary>
		/// Returns null while the diff between views index and index + 1 is still being computed.
		/// </summary>
		MatchData[] ReadyMatchDataList(int index, Graphics g)
		{
			TextItem textL = managerEx.GetTextItem(index);
			TextItem textR = managerEx.GetTextItem(index + 1);
			TextDiff diff = managerEx.GetDiffItem(index);
			if (!diff.IsReady)
				return null;
			CaretState caretL = textL.CaretState;
			TextPosEx posL = caretL.CaretPos;

			int lineL = posL.Line;
			int lineR = textR.CaretState.CaretPos.Line;

			CommonPos commonL = diff.LeftInfo.ToGroup(new TextPos(lineL, 0));
			string textLineL = textL.Text[lineL];
			string textLineR = textR.Text[lineR];
			MatchData[] matchList;
			// Outside a diff group, the two whole lines form a single match.
			if (!commonL.IsInDiff)
			{
				matchList = new MatchData[1];
				matchList[0].Left = new RangeData(textLineL);
				matchList[0].Right = new RangeData(textLineR);
			}
			else
			{
				List<MatchData> matchListSrc = new List<MatchData>();
				TextDiff.DiffDetail detail = diff.detail[commonL.Group];
				CommonPos commonR = diff.RightInfo.ToGroup(new TextPos(lineR, 0));
				int rangeIndex = Math.Min(commonR.SubGroup, commonL.SubGroup);
				// These distances run from the diff group's first line to each caret line. They
				// turn the group-relative positions into positions within the caret lines, so
				// distL 40, leftPos 45 and sameCount 3 give the left range 5..8.
				int distL = textL.GetDistance(new TextPos(diff.LeftInfo.ToDiffLine(commonL.Group), 0), new TextPos(lineL, 0));
				int distR = textR.GetDistance(new TextPos(diff.RightInfo.ToDiffLine(commonL.Group), 0), new TextPos(lineR, 0));
				do
				{
					DiffResult.DiffResultItem diffInfo = detail.DiffRange[rangeIndex];
					MatchData matchInfo;
					matchInfo.Left = new RangeData(diffInfo.leftPos - distL, diffInfo.sameCount, textLineL);
					matchInfo.Right = new RangeData(diffInfo.rightPos - distR, diffInfo.sameCount, textLineR);
					matchListSrc.Add(matchInfo);
					// Ends once both start positions lie past the ends of their caret lines.
					if (rangeIndex == detail.DiffRange.Count || diffInfo.leftPos - distL >= textLineL.Length
						&& diffInfo.rightPos - distR >= textLineR.Length)
					{
						break;
					}
					rangeIndex++;
				} while (true);
				matchList = matchListSrc.ToArray();
			}
			return matchList;
		}

		MainView mainView;
		RekisaLib.ViewManagerEx managerEx;

		LineCompViewConfig config;

		TextData[] textDataList;
		/// <summary>
		/// Has one entry per adjacent pair, so its length is ViewCount - 1; it is null together
		/// with textDataList.
		/// </summary>
		DiffData[] diffDataList;

		public LineCompView()
		{
		}

		/// <summary>
		/// Each call adds another set of event handlers.
		/// </summary>
		public void Init(RekisaLib.ViewManagerEx managerEx, LineCompViewConfig config, MainView mainView)
		{
			this.managerEx = managerEx;
			this.mainView = mainView;
			this.config = config;

			ViewManager mgr = managerEx.ViewManager;
			mgr.WorkFinished += new NoParamMethod(mgr_WorkFinished);
			mgr.CaretSyncFinished += new NoParamMethod(mgr_CaretSyncFinished);
			mgr.ViewCountChanged += new ViewManager.ViewCountChanged_EventHandler(mgr_ViewCountChanged);
			mgr.TextViewEnabled += new ViewManager.NotifyTextView_EventHandler(mgr_TextViewEnabled);
			mgr.DiffViewEnabled += new ViewManager.NotifyDiffView_EventHandler(mgr_DiffViewEnabled);
			managerEx.TextViewDisabled += new ViewManager.NotifyTextView_EventHandler(managerEx_TextViewDisabled);
			managerEx.DiffViewDisabled += new ViewManager.NotifyDiffView_EventHandler(managerEx_DiffViewDisabled);
		}

		protected override void OnCreateControl()
		{
			base.OnCreateControl();
			// Double buffering, with all painting done in WM_PAINT, keeps redraws from flickering.
			SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			UpdateTextCount();
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			UpdateOffset();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			ReadyTextData(e.Graphics);
		}

		void mgr_WorkFinished()
		{
			UpdateTextData();
		}

		void mgr_CaretSyncFinished()
		{
			UpdateLineData();
		}

		void mgr_ViewCountChanged(int count)
		{
			UpdateTextCount();
		}

		void mgr_TextViewEnabled(int index, TextItem item)
		{
			item.ReadyTextEvent += new EventHandler(item_ReadyTextEvent);
		}

		/// <summary>
		/// Dropping both arrays makes the update methods return early until UpdateTextCount
		/// rebuilds them.
		/// </summary>
		void managerEx_TextViewDisabled(int index, TextItem item)
		{
			textDataList = null;
			diffDataList = null;
			item.ReadyTextEvent -= new EventHandler(item_ReadyTextEvent);
		}

		void mgr_DiffViewEnabled(int index, TextDiff item)
		{
			item.ReadyDiffEvent += new EventHandler(item_ReadyDiffEvent);
		}

		void managerEx_DiffViewDisabled(int index, TextDiff item)
		{
			textDataList = null;
			diffDataList = null;
			item.ReadyDiffEvent -= new EventHandler(item_ReadyDiffEvent);
		}

		void item_ReadyTextEvent(object sender, EventArgs e)
		{
			UpdateLineData();
		}

		void item_ReadyDiffEvent(object sender, EventArgs e)
		{
			UpdateLineData();
		}

		void UpdateTextCount()
		{
			// With three views, paddings of 2 and 2, font height 12, line space 4 and margin 3,
			// the parent height is 3*16 + 2*4 + 6 = 62.
			if (!Visible || managerEx.ViewCount <= 1)
			{
				Parent.Height = 0;
				textDataList = null;
				diffDataList = null;
				return;
			}
			Parent.Height = managerEx.ViewCount * (config.Padding_Top + mainView.DrawResource.Font.Height + config.Padding_Bottom)
				+ (managerEx.ViewCount - 1) * config.LineSpaceHeight + config.Margin * 2;
			textDataList = new TextData[managerEx.ViewCount];
			diffDataList = new DiffData[managerEx.ViewCount - 1];
			UpdateTextData();
		}

		void UpdateTextData()
		{
			if (textDataList == null)
				return;
			int count = managerEx.ViewCount;
			for (int i = 0; i < count; i++)
			{
				textDataList[i].Text = managerEx.GetTextItem(i);
				// int.MinValue never equals a caret line, so UpdateLineData treats every view as
				// changed.
				textDataList[i].Line = int.MinValue;
			}
			for (int i = 0; i < count - 1; i++)
				diffDataList[i].MatchList = null;
			UpdateLineData();
		}

		void UpdateLineData()
		{
			if (textDataList == null)
				return;
			int count = managerEx.ViewCount;
			for (int i = 0; i < count; i++)
			{
				TextPosEx posEx = textDataList[i].Text.CaretState.CaretPos;
				int line = posEx.Line;
				if (line != textDataList[i].Line)
				{
					textDataList[i].Line = line;
					// A changed caret line in view i clears pair i - 1 and pair i, so with three
					// views a change in view 1 clears both pairs.
					if (i >= 1)
						diffDataList[i - 1].MatchList = null;
					if (i < count - 1)
						diffDataList[i].MatchList = null;
				}
			}
			UpdateOffset();
		}

		void UpdateOffset()
		{
			if (textDataList == null)
				return;
			int count = managerEx.ViewCount;
			for (int i = 0; i < count; i++)
				textDataList[i].PixelOffset = int.MinValue;
			Invalidate();
		}
	}
}
