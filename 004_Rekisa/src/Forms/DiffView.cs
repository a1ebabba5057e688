/*
 * Draws the strip between two text views that shows how their lines correspond according to a
 * TextDiff. Set binds both views and the diff and hooks the diff's ready event, which is passed to
 * the control's thread before all three controls are repainted and Ready_Event is raised. Painting
 * converts the clip's pixel rows into logical lines and then diff groups on each side, and hands
 * the combined range to TextDiff.Draw. The Sync methods carry a position from one side to the
 * other through the diff, so both views scroll together.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using QuaveZa;
using RekisaLib;
using RekisaLib.Diff;
using RekisaLib.Text;

namespace Rekisa.Forms
{
	public class DiffView : Control
	{
		public ViewDrawResource DrawResource {
			get { return drawResource; }
			// Assigning a new resource repaints at once; OnPaint reads it with no null check, so
			// it has to be set before the control is first painted.
			set {
				drawResource = value;
				Invalidate();
			}
		}
		public delegate void Ready_EventHandler(DiffView view);
		public event Ready_EventHandler Ready_Event
		{
			// Synchronized makes add and remove lock the instance, so handlers can be attached
			// from different threads.
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { h += value; }
			[System.Runtime.CompilerServices.MethodImpl(
				 System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { h -= value; }
		}
		private Ready_EventHandler h;

		private ViewDrawResource drawResource;

		private TextView left;
		private TextView right;

		private TextDiff  diff;

		private Size oldSize = new Size(0,0);

		public DiffView(MainView parent) : base(parent, "") {
			drawResource = null;

			InitializeComponent();
			baseY = 0;
		}
		public TextDiff Diff { get { return diff; } }
		public TextView LeftTextView { get { return left; } }
		public TextView RightTextView { get { return right; } }
		public bool IsReady
		{
			get {
				// All three must be ready; left and right are assigned together with diff in Set,
				// so a non-null diff means both views exist.
				return diff != null && diff.IsReady &&
						left.IsReady && right.IsReady;
			}
		}
		public MainView ParentView
		{
			get { return (MainView)this.Parent; }
		}

		public class ViewDrawResource
		{
			public Brush Bk_Ready;
			public Brush Bk_Same;
			public Brush Bk_Diff;
			public Brush Bk_Out;

			public ViewDrawResource()
			{
			}

			public ViewDrawResource Clone()
			{
				ViewDrawResource newObj = new ViewDrawResource();
				newObj.Bk_Ready = this.Bk_Ready;
				newObj.Bk_Same = this.Bk_Same;
				newObj.Bk_Diff = this.Bk_Diff;
				newObj.Bk_Out = this.Bk_Out;
				return newObj;
			}
		}

		/// <summary>
		/// このビューの縦方向のスクロール座標。
		/// </summary>
		/// <remarks>
		/// これを利用すれば、セパレータのようなものを
		/// スクロールさせずにすむ
		/// </remarks>
		public int BaseY
		{
			set
			{
				if(baseY != value)
				{
					// Only a real change repaints. The offset is added when logical lines are
					// converted to pixels and removed before pixels are converted back to lines.
					baseY = value;
					Invalidate();
				}
			}
		}

		public void Set(TextView left, TextView right, TextDiff diff)
		{
			// Any previous diff is unhooked first, so rebinding never leaves an old ReadyDiffEvent
			// handler in place.
			Release();
			this.left = left;
			this.right = right;
			this.diff = diff;
			right.LeftDiffView = this;
			left.RightDiffView = this;
			diff.ReadyDiffEvent += new EventHandler(this.OnReadyDiff);
			// When the diff is already ready, subscribers are notified right away instead of
			// waiting for ReadyDiffEvent.
			if(diff.IsReady)
			{
				if(h != null) h(this);
			}
			Invalidate();
		}
		public void Release()
		{
			if(diff != null)
			{
				// A newly created delegate for the same method and target compares equal, so this
				// removes the handler added in Set.
				diff.ReadyDiffEvent -= new EventHandler(this.OnReadyDiff);
				diff = null;
				left.RightDiffView = null;
				right.LeftDiffView = null;
			}
		}


		public void SyncLeftToRight(TextPosEx pos, bool allowUp, bool allowDown)
		{
			if(!IsReady) return;
			// The pixel row is taken before the position is translated, so the mapped line on the
			// right is placed at the height the original line has on the left.
			int viewY = left.LogicalLine_to_ViewPixelY(pos);
			pos.Pos = diff.LeftToRight(pos.Pos);

			right.SetLogicalLinePos(viewY, pos, allowUp, allowDown);
			right.SyncScroll_Right(pos, allowUp, allowDown);
		}

		public void SyncLeftToRight(bool allowUp, bool allowDown)
		{
			if(!IsReady) return;
			TextPosEx pos = left.LogicalCaretPos;
			// In DiffGroup mode, the group holding the caret's line is found, and the right view
			// is positioned so that the group's first right line sits at the height of its first
			// left line, at column 0; otherwise the caret position itself is mapped and kept at
			// the caret's row.
			if(ParentView.SyncVScrollMode == SyncVScrollMode.DiffGroup)
			{
				{
					DiffResult.DiffResultItem ditem = diff.line[diff.LeftInfo.ToGroup(pos.Line)];
					right.SetLogicalLinePos
						(left.LogicalLine_to_ViewPixelY(ditem.leftPos), new TextPosEx(ditem.rightPos, 0, 0), allowUp, allowDown);
				}
			}
			else
			{
				TextPosEx npos;
				npos.Pos  = diff.LeftToRight(pos.Pos);
				npos.Ext = pos.Ext;
				right.SetLogicalLinePos
					(left.ViewLine_to_ViewPixelY(left.ViewCaretPos.Line), npos, allowUp, allowDown);
			}
			right.SyncScroll_Right(allowUp, allowDown);
		}

		public void SyncRightToLeft(TextPosEx pos, bool allowUp, bool allowDown)
		{
			if(!IsReady) return;
			int viewY = right.LogicalLine_to_ViewPixelY(pos);
			pos.Pos = diff.RightToLeft(pos.Pos);
			left.SetLogicalLinePos(viewY, pos, allowUp, allowDown);

			left.SyncScroll_Left(pos, allowUp, allowDown);
		}

		public void SyncRightToLeft(bool allowUp, bool allowDown)
		{
			if(!IsReady) return;
			TextPosEx pos = right.LogicalCaretPos;
			if(ParentView.SyncVScrollMode == SyncVScrollMode.DiffGroup)
			{
				{
					DiffResult.DiffResultItem ditem = diff.line[diff.RightInfo.ToGroup(pos.Line)];
					left.SetLogicalLinePos
						(right.LogicalLine_to_ViewPixelY(ditem.rightPos), new TextPosEx(ditem.leftPos, 0, 0), allowUp, allowDown);
				}
			}
			else
			{
				TextPosEx npos;
				npos.Pos = diff.RightToLeft(pos.Pos);
				npos.Ext = pos.Ext;
				left.SetLogicalLinePos
					(right.ViewLine_to_ViewPixelY(right.ViewCaretPos.Line), npos, allowUp, allowDown);
			}
			left.SyncScroll_Left(allowUp, allowDown);
		}


		protected override void OnPaint(PaintEventArgs pe)
		{
			if(!IsReady)
			{
				// Until the diff and both views are ready, only the placeholder brush is painted.
				pe.Graphics.FillRectangle(drawResource.Bk_Ready, pe.ClipRectangle);
				return;
			}

			Rectangle clip = pe.ClipRectangle;
			// The outermost column on each side is excluded, so the gray border lines drawn
			// afterwards are not overwritten by the diff drawing.
			clip.Intersect(new Rectangle(1, 0, Width - 2, Height));
			pe.Graphics.SetClip(clip);

			int leftTop;
			int leftBottom;
			leftTop = pe.ClipRectangle.Top;
			leftBottom = pe.ClipRectangle.Bottom;
			IntRange leftView = IntRange.FromBeginEnd(leftTop, leftBottom);
			IntRange rightView = leftView;
			leftView = ViewPixelY_to_LeftLogicalLine(leftView);
			leftView = diff.LeftInfo.ToGroup(leftView);
			if(leftView.End >= diff.line.Count + 1)
			{
				leftView = rightView;
				leftView = ViewPixelY_to_LeftLogicalLine(leftView);
				leftView = diff.LeftInfo.ToGroup(leftView);
			}
			rightView = ViewPixelY_to_RightLogicalLine(rightView);
			rightView = diff.RightInfo.ToGroup(rightView);

			TextDiff.DrawArgs da = new TextDiff.DrawArgs();
			da.Graphics = pe.Graphics;
			// The union of both sides' group ranges is drawn, so a group visible in either view is
			// included.
			IntRange totalView = IntRange.FromBeginEnd(Math.Min(leftView.Index, rightView.Index), Math.Max(leftView.End, rightView.End));
			da.Range = totalView;
			da.Brush_Out = drawResource.Bk_Out;
			da.Brush_Same = drawResource.Bk_Same;
			da.Brush_Diff = drawResource.Bk_Diff;
			da.LeftLine_To_PixelY = new TextDiff.Line_To_PixelY(LeftLogicalLine_to_ViewPixelY);
			da.RightLine_To_PixelY = new TextDiff.Line_To_PixelY(RightLogicalLine_to_ViewPixelY);
			da.Rect = new Rectangle(new Point(0, 0), ClientSize);
			diff.Draw(da);

			Pen bpen = new Pen(Color.Gray);
			try {
			pe.Graphics.SetClip(pe.ClipRectangle);
			int right = ClientSize.Width - 1;
			pe.Graphics.DrawLine(bpen, 0, pe.ClipRectangle.Top, 0, pe.ClipRectangle.Bottom);
			pe.Graphics.DrawLine(bpen, right, pe.ClipRectangle.Top, right, pe.ClipRectangle.Bottom);
			} finally {
			bpen.Dispose();
			}
		}

		/// <summary>
		/// Left empty, so the default background erase before each paint is skipped.
		/// </summary>
		protected override void OnPaintBackground(PaintEventArgs pevent)
		{
		}

		private int LeftLogicalLine_to_ViewPixelY(int line)
		{
			return left.LogicalLine_to_ViewPixelY(line) + baseY;
		}
		private int RightLogicalLine_to_ViewPixelY(int line)
		{
			return right.LogicalLine_to_ViewPixelY(line) + baseY;
		}
		private IntRange ViewPixelY_to_LeftLogicalLine(IntRange range)
		{
			// The start of the pixel range is moved back by baseY into the text view's own
			// coordinates before the lookup.
			range.Index -= baseY;
			range = left.ViewPixelY_to_LogicalLine(range);
			return range;
		}
		private IntRange ViewPixelY_to_RightLogicalLine(IntRange range)
		{
			range.Index -= baseY;
			range = right.ViewPixelY_to_LogicalLine(range);
			return range;
		}

		private int baseY;

		void DiffView_Resize(object sender, EventArgs e)
		{
			// Only a change of width triggers a repaint.
			if(oldSize.Width != this.ClientSize.Width) Invalidate();
			oldSize = this.ClientSize;
		}

		/// <summary>
		/// Conditional on DEBUG: calls to this method are removed from builds compiled without that
		/// symbol.
		/// </summary>
		[System.Diagnostics.Conditional("DEBUG")]
		public void AssertValid()
		{
			if(IsReady)
			{
				AssertValid_DiffTextItem();
			}
		}
		[System.Diagnostics.Conditional("DEBUG")]
		private void AssertValid_DiffTextItem()
		{
		}

		#region コンポーネント デザイナで生成されたコード 
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			Visible = false;
			Resize += new EventHandler(this.DiffView_Resize);
		}
		#endregion

		void OnReadyDiff(object sender, EventArgs args)
		{
			// BeginInvoke queues the refresh onto the control's thread and returns without waiting
			// for it.
			this.BeginInvoke(new NoParamMethod(this.OnReadyDiff_Impl));
		}
		void OnReadyDiff_Impl()
		{
			RefreshAll();
			if(h != null) h(this);
		}
		void RefreshAll()
		{
			Invalidate();
			left.Invalidate();
			right.Invalidate();
		}

	}
}
