/*
 * Draws a scaled-down outline of every text column side by side, with diff bands between
 * neighbouring columns and a highlight for the part each main view currently shows. Init hooks the
 * control to the manager's events and to the main view. Any change to views or diffs marks the
 * layout invalid by setting logicalHeight to -1. UpdateLayout then asks the manager for each
 * column's starting line, and OnPaint and MoveCaret do nothing until that has succeeded. Pressing
 * or dragging with the left button converts the pointer into a column and line and centres the
 * main view there.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using QuaveZa;
using RekisaLib;
using RekisaLib.TextLayout;
using RekisaLib.Text;
using RekisaLib.Diff;


namespace Rekisa.Forms
{
	public class OutlineView : Control
	{
		private ViewManagerEx manager;
		/// <summary>
		/// Total number of logical lines fitted into the control's height, or -1 while the layout
		/// is not built.
		/// </summary>
		private int logicalHeight;
		/// <summary>
		/// Starting line of each column in logical lines; column i is drawn from LineHeight *
		/// basePositionList[i] pixels down.
		/// </summary>
		private int[] basePositionList;
		private OutlineViewConfig config;
		private OutlineViewResource resource;

		#region 外部への登録が必要なオブジェクト、メソッドの保持。実際には登録はされないが

		/// <summary>
		/// Supplies the visible line range of each column and receives the centring request from
		/// MoveCaret.
		/// </summary>
		private MainView mainView;

		#endregion


		#region ctor、Dispose

		public OutlineView()
		{
			this.logicalHeight = -1;
		}

		/// <summary>
		/// Removes the same six manager handlers that Init adds, so the manager no longer calls
		/// into this control.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( this.manager != null ) {
				var mgr = this.manager.ViewManager;

				mgr.ViewCountMaxChanged -= this.manager_ViewCountMaxChanged;
				mgr.DiffViewEnabled -= this.manager_DiffViewEnabled;
				mgr.TextViewEnabled -= this.manager_TextViewEnabled;
				this.manager.DiffViewDisabled -= this.manager_DiffViewDisabled;
				this.manager.TextViewDisabled -= this.manager_TextViewDisabled;
				mgr.WorkFinished -= this.manager_WorkFinished;

				this.manager = null;
			}

			base.Dispose( disposing );
		}

		#endregion ctor、Dispose

		#region プロパティ的なメソッドスペース

		/// <summary>
		/// OutlineViewConfig オブジェクトをセットします。<br />
		/// 設定を開く度にオブジェクトが入れ替わるため、専用のプロパティを持っています。
		/// </summary>
		public OutlineViewConfig Config
		{
			set {
				// Brushes and pens are rebuilt from the new config on every assignment, so a later
				// paint uses the new colours.
				this.config = value;
				this.resource = new OutlineViewResource( this.config );
				this.Invalidate();
			}
		}

		/// <summary>
		/// 1行の高さをピクセルで取得します。
		/// </summary>
		private double LineHeight
		{
			get {
				// For example, a Height of 600 with a logicalHeight of 1200 gives 0.5 pixels per
				// line. This is meaningful only once logicalHeight is no longer -1.
				return (double)this.Height / (double)this.logicalHeight;
			}
		}

		#endregion プロパティスペース

		#region エントリポイント

		public void Init( ViewManagerEx mgr, OutlineViewConfig config, MainView view )
		{
			// Handlers are attached before the layout is reset and the config is set. The current
			// ViewCountMax is then replayed so that basePositionList is sized before the first
			// UpdateLayout.
			this.manager = mgr;

			var mgrex = mgr.ViewManager;
			mgrex.ViewCountMaxChanged += this.manager_ViewCountMaxChanged;
			mgrex.DiffViewEnabled += this.manager_DiffViewEnabled;
			mgrex.TextViewEnabled += this.manager_TextViewEnabled;
			mgr.DiffViewDisabled += this.manager_DiffViewDisabled;
			mgr.TextViewDisabled += this.manager_TextViewDisabled;
			mgrex.WorkFinished += this.manager_WorkFinished;

			this.logicalHeight = -1;
			this.Config = config;

			this.manager_ViewCountMaxChanged( mgrex.ViewCountMax );

			this.mainView = view;
			view.ViewRangeChanged += this.Invalidate;
		}

		#endregion エントリポイント


		#region イベント発行されるメソッド


		protected override void OnCreateControl()
		{
			base.OnCreateControl();

			// These styles make all drawing happen in OnPaint into a back buffer.
			this.SetStyle( ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true );
		}

		protected override void OnSizeChanged( EventArgs e )
		{
			// Under Mono the base drops the double buffer of the old size.
			base.OnSizeChanged( e );
			this.Invalidate();
		}

		protected override void OnVisibleChanged( EventArgs e )
		{
			base.OnVisibleChanged( e );
			// Showing or hiding the outline resizes the parent, and hiding collapses it to width
			// 0.
			this.UpdateWidth();
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			// レイアウトが初期化されていないときは処理をキャンセル
			if( this.logicalHeight == -1 ) {
				return;
			}

			var g = e.Graphics;
			// These arguments are reused for every column. Only the range, the edges, the top and
			// the swapped diff brushes change per iteration.
			var layoutArgs = new LayoutBase.PaintBackgroundArgs();
			layoutArgs.Graphics = g;
			layoutArgs.LineHeight = this.LineHeight;
			layoutArgs.LineRange.Index = 0;

			layoutArgs.Brush_Same = new SolidBrush( Color.Transparent );
			layoutArgs.Brush_DiffBoth = this.resource.Brush_DiffBoth;

			Brush brush1, brush2;
			// ColorIndexFirst decides which half colour starts on the left. The swap at the end of
			// the column loop then alternates it for each later column.
			if( this.manager.ViewManager.ColorIndexFirst == 1 ) {
				layoutArgs.Brush_DiffLeft = this.resource.Brush_DiffHalf1;
				layoutArgs.Brush_DiffRight = this.resource.Brush_DiffHalf2;
				brush1 = this.resource.Brush_DiffRelation1;
				brush2 = this.resource.Brush_DiffRelation2;
			} else {
				layoutArgs.Brush_DiffLeft = this.resource.Brush_DiffHalf2;
				layoutArgs.Brush_DiffRight = this.resource.Brush_DiffHalf1;
				brush1 = this.resource.Brush_DiffRelation2;
				brush2 = this.resource.Brush_DiffRelation1;
			}

			var diffArgs = new TextDiff.DrawArgs();
			diffArgs.Graphics = g;
			diffArgs.Range.Index = 0;
			diffArgs.Brush_Out = this.resource.Brush_Background;
			diffArgs.Brush_Same = new SolidBrush( Color.Transparent );
			diffArgs.Rect.Y = 0;
			diffArgs.Rect.Height = this.Height;

			g.FillRectangle( this.resource.Brush_Background, e.ClipRectangle );

			int viewCount = this.manager.ViewManager.ViewCount;
			// まず差分用の線を引く
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.AntiAlias;
			// Each band joins column i to column i+1, so there are viewCount - 1 bands. Their fill
			// brush alternates by parity.
			for( int i = 0; i < viewCount - 1; ++i ) {
				var diff = this.manager.GetDiffItem( i );

				if( i % 2 == 0 ) {
					diffArgs.Brush_Diff = brush2;
				} else {
					diffArgs.Brush_Diff = brush1;
				}

				diffArgs.Range.Length = diff.line.Count - diffArgs.Range.Index;
				// 最終行が差分なしグループならば、それは引かない
				if( diff.line.IsNonDiffGroup( diff.line.Count - 1 ) ) {
					diffArgs.Range.Length -= 1;
				}

				// The left and right mappers place lines at each column's own base offset, so a
				// band connects matching lines at their drawn heights.
				diffArgs.LeftLine_To_PixelY = new TextDiff.Line_To_PixelY( new LineToY( layoutArgs.LineHeight * this.basePositionList[i], layoutArgs.LineHeight ).Calc );
				diffArgs.RightLine_To_PixelY = new TextDiff.Line_To_PixelY( new LineToY( layoutArgs.LineHeight * this.basePositionList[i + 1], layoutArgs.LineHeight ).Calc );

				// For example, with a left padding of 4, a text width of 20, a diff width of 10
				// and i = 1, X = 4 + 40 + 10 = 54, which is just after the second column.
				diffArgs.Rect.X = this.config.LeftPaddingWidth + this.config.TextViewWidth * ( i + 1 ) + this.config.DiffViewWidth * i;
				diffArgs.Rect.Width = this.config.DiffViewWidth;

				diff.Draw( diffArgs );
			}
			g.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.Default;

			// 次にテキストの段組を書く
			for( int i = 0; i < viewCount; ++i ) {
				TextItem item = this.manager.GetTextItem( i );

				double top = layoutArgs.LineHeight * this.basePositionList[i];
				var areaRect = new Rectangle(
					this.config.LeftPaddingWidth + ( this.config.TextViewWidth + this.config.DiffViewWidth ) * i, // Left
					(int)top,
					this.config.TextViewWidth,
					(int)( layoutArgs.LineHeight * item.LineCount )
				);

				// 描画エリア用の矩形
				var viewRect = areaRect;
				// The main view's visible range for this column, in lines, is scaled to pixels to
				// place the highlight rectangle inside the column.
				var viewRange = this.mainView.GetViewRange( i );
				viewRect.Y += (int)( viewRange.Index * layoutArgs.LineHeight );
				viewRect.Height = (int)( viewRange.Length * layoutArgs.LineHeight );

				layoutArgs.LineRange.Length = item.LineCount - layoutArgs.LineRange.Index;
				layoutArgs.Left = this.config.LeftPaddingWidth + ( this.config.TextViewWidth + this.config.DiffViewWidth ) * i;
				layoutArgs.Right = layoutArgs.Left + this.config.TextViewWidth;
				layoutArgs.Top = top;

				g.FillRectangle( this.resource.Brush_View, viewRect );

				( (LayoutBase)item.Layout.NonReturnLayout ).PaintBackground( layoutArgs );

				g.DrawRectangle( this.resource.Pen_TextBound, areaRect );
				g.DrawRectangle( this.resource.Pen_TextViewBound, viewRect );

				// 最後に色を反転
				var temp = layoutArgs.Brush_DiffRight;
				layoutArgs.Brush_DiffRight = layoutArgs.Brush_DiffLeft;
				layoutArgs.Brush_DiffLeft = temp;
			}
		}

		/// <summary>
		/// Background is filled here only when no layout exists. Otherwise OnPaint fills the clip
		/// rectangle itself.
		/// </summary>
		protected override void OnPaintBackground( PaintEventArgs e )
		{
			if( this.logicalHeight == -1 ) {
				using( var brush = new SolidBrush( SystemColors.ControlDark ) ) {
					e.Graphics.FillRectangle( brush, e.ClipRectangle );
				}
			}
		}

		protected override void OnMouseDown( MouseEventArgs e )
		{
			if( e.Button == MouseButtons.Left ) {
				this.MoveCaret( e.X, e.Y );
			}
		}

		protected override void OnMouseMove( MouseEventArgs e )
		{
			// While the left button stays down, moving the pointer keeps re-centring the main
			// view.
			if( e.Button == MouseButtons.Left ) {
				this.MoveCaret( e.X, e.Y );
			}
		}


		#endregion


		#region マネージャ由来のイベントで呼ばれる処理

		private void manager_ViewCountMaxChanged( int count )
		{
			// Configが初期化されるとき、なぜかこれが0にセットされるのでその場合は処理を省く
			if( count == 0 ) {
				return;
			}

			// The array only ever grows and keeps existing entries. Any change still invalidates
			// the layout.
			if( this.basePositionList == null ) {
				this.basePositionList = new int[count];
			} else if( this.basePositionList.Length < count ) {
				// 拡張があった場合
				var newList = new int[count];
				Array.Copy( this.basePositionList, newList, this.basePositionList.Length );
				this.basePositionList = newList;
			}

			this.logicalHeight = -1;
		}

		private void manager_DiffViewEnabled( int index, TextDiff item )
		{
			// Once a diff reports that it is ready, the layout is rebuilt through
			// item_ReadyDiffEvent.
			item.ReadyDiffEvent += this.item_ReadyDiffEvent;
		}

		private void manager_DiffViewDisabled( int index, TextDiff item )
		{
			item.ReadyDiffEvent -= this.item_ReadyDiffEvent;

			// もろもろのリセットと再構成
			this.logicalHeight = -1;
		}

		private void manager_TextViewEnabled( int index, TextItem item )
		{
			// Repaints the outline whenever this text item asks for a repaint.
			item.UpdatePaint += this.Invalidate;
		}

		private void manager_TextViewDisabled( int index, TextItem item )
		{
			item.UpdatePaint -= this.Invalidate;

			// もろもろのリセットと再構成
			this.logicalHeight = -1;
		}

		private void manager_WorkFinished()
		{
			// もろもろのリセットと再構成
			this.logicalHeight = -1;

			// UIの初期化
			this.UpdateWidth();
			this.UpdateLayout();
		}

		#endregion

		private void item_ReadyDiffEvent( object sender, EventArgs e )
		{
			// BeginInvoke queues UpdateLayout on the control's UI thread instead of running it
			// inside the event call.
			this.BeginInvoke( new NoParamMethod( this.UpdateLayout ) );
		}


		#region 雑多なメソッドスペース

		/// <summary>
		/// プレビューが有効ならば、表示幅を計算して再配置します。
		/// </summary>
		private void UpdateWidth()
		{
			// For example, three views with paddings of 4 and 4, a text width of 20 and a diff
			// width of 10 give 8 + 60 + 20 = 88 pixels for the parent.
			if( this.Visible && this.manager.ViewManager.ViewCount > 1 ) {
				this.Parent.Width = (
					this.config.LeftPaddingWidth + this.config.RightPaddingWidth +
					this.config.TextViewWidth * this.manager.ViewManager.ViewCount +
					this.config.DiffViewWidth * ( this.manager.ViewManager.ViewCount - 1 )
				);
			} else {
				// 非表示の場合は幅を0にする
				this.Parent.Width = 0;
			}
		}


		/// <summary>
		/// 対象の座標に従ってキャレットを移動し、併せて表示を中央に持ってきます。
		/// </summary>
		/// <param name="x"></param>
		/// <param name="y"></param>
		private void MoveCaret( int x, int y )
		{
			// レイアウトが初期化されていないときは処理をキャンセル
			if( this.logicalHeight == -1 ) {
				return;
			}

			int item = this.X_to_ViewIndex( x );
			int lineIndex = (int)( y / this.LineHeight - this.basePositionList[item] );

			// 移動先が存在しない行だった場合、無いならば無いで、調整する
			var textItem = this.manager.GetTextItem( item );
			lineIndex = Math.Min( lineIndex, textItem.LineCount - 1 ); // 最終行を越えたら最終行
			lineIndex = Math.Max( 0, lineIndex ); // 行の最大数は負にはなれず

			this.mainView.SetCenterPos( item, new TextPosEx( lineIndex, 0, 0 ) );
			// Update forces the pending repaint immediately, so dragging shows the new highlight
			// at once.
			this.Update();
		}

		/// <summary>
		/// ビューの大きさに従って、与えられた座標から、表示上のインデックスを求めます。
		/// </summary>
		/// <param name="x"></param>
		/// <returns></returns>
		private int X_to_ViewIndex( int x )
		{
			// 先頭はどこに来ても先頭
			int tmp = this.config.LeftPaddingWidth + this.config.TextViewWidth + this.config.DiffViewWidth / 2;
			// Column boundaries lie at the middle of each diff gap. With a padding of 4, a width
			// of 20 and a gap of 10, x < 29 selects column 0 and x < 59 selects column 1. Any
			// larger x falls to the last column, and with a single view the result is 0.
			for( int i = 0; i < this.manager.ViewManager.ViewCount - 1; ++i ) {
				if( x < tmp ) {
					return i;
				}
				tmp += this.config.TextViewWidth + this.config.DiffViewWidth;
			}

			// 末尾はどこに来ても末尾
			return this.manager.ViewManager.ViewCount - 1;
		}

		private void UpdateLayout()
		{
			// 初期化済みのときは何もしないどころか、この変数の初期化を促さねばならない
			if( this.logicalHeight != -1 ) {
				return;
			}

			// 存在しないのでこうなる
			if( this.manager.ViewCount <= 1 ) {
				this.Width = 0;
				return;
			}

			// The manager fills basePositionList and returns the total logical height. If it
			// returns -1, the layout stays invalid and a later ready or finished event retries.
			this.logicalHeight = manager.GetBasePositionList( this.basePositionList );
			if( this.logicalHeight != -1 ) {
				this.Invalidate();
			}
		}

		#endregion 雑多なメソッドスペース


		#region 内包クラス

		/// <summary>
		/// Drawing objects derived from one config, replaced as a whole by the Config setter.
		/// </summary>
		private struct OutlineViewResource
		{
			public Brush Brush_Background;
			public Brush Brush_View;
			public Brush Brush_DiffHalf1;
			public Brush Brush_DiffHalf2;
			public Brush Brush_DiffBoth;
			public Brush Brush_DiffRelation1;
			public Brush Brush_DiffRelation2;
			public Pen Pen_TextBound;
			public Pen Pen_TextViewBound;

			public OutlineViewResource( OutlineViewConfig config )
			{
				this.Brush_Background = new SolidBrush( config.Color_Background.ToColor() );
				this.Brush_View = new SolidBrush( config.Color_View.ToColor() );
				this.Brush_DiffHalf1 = new SolidBrush( config.Color_DiffHalf1.ToColor() );
				this.Brush_DiffHalf2 = new SolidBrush( config.Color_DiffHalf2.ToColor() );
				this.Brush_DiffBoth = new SolidBrush( config.Color_DiffBoth.ToColor() );
				this.Brush_DiffRelation1 = new SolidBrush( config.Color_DiffRelation1.ToColor() );
				this.Brush_DiffRelation2 = new SolidBrush( config.Color_DiffRelation2.ToColor() );
				this.Pen_TextBound = config.Pen_TextBound.ToPen();
				this.Pen_TextViewBound = config.Pen_TextViewBound.ToPen();
			}
		}


		#endregion
	}
}
