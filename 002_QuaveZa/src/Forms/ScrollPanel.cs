/*
 * Provides a scrollable viewport: a Panel fills the client area left over by horizontal and
 * vertical scroll bars, which appear only when needed. Callers describe the scrollable area with
 * ContentsBounds and the top-left visible point with ViewOrigin. The panel never moves, so code
 * drawing into ViewPanel reads ViewOrigin itself, typically from ViewOriginChanged. The origin may
 * lie outside the contents, and the scroll bar ranges are stretched to include it. Setting either
 * property runs UpdateLayout. Scroll bar drags, wheel turns and MoveViewRange all end in a
 * ViewOrigin change.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using QuaveZa.Drawing;

namespace QuaveZa.Forms
{
	/// <summary>
	/// ユーザSubview設定以外の位置にスクロール出来るスクロールコントロールです。
	/// </summary>
	public class ScrollPanel : Control
	{
		/// <summary>
		/// <see cref="ScrollPanel"/>のコンストラクタです。
		/// </summary>
		public ScrollPanel()
		{
			this.hScroll.Scroll += new ScrollEventHandler( this.hScroll_Scroll );
			this.vScroll.Scroll += new ScrollEventHandler( this.vScroll_Scroll );
		}

		#region Var

		const int ScrollSmallChange = 32;	//	ボタンを押したときにスクロールする量
		const int MouseWheelChange = 32;	//  マウスホイールを回したときにスクロールする量

		HScrollBar hScroll = new HScrollBar();	//	横スクロールバー
		VScrollBar vScroll = new VScrollBar();	//	縦スクロールバー
		Panel viewPanel = new Panel();		//	スクロールを反映するパネル

		Rectangle contentsBounds = new Rectangle(0,0,0,0);	//	全体表示領域
		Point viewOrigin = new Point(0,0);		//	ViewPanelが表示している領域
		#endregion

		#region Prop
		/// <summary>
		/// このコントロールの全体表示領域を取得／設定します。
		/// </summary>
		public Rectangle ContentsBounds
		{
			get { return contentsBounds; }
			set
			{
				this.contentsBounds = value;
				// Only the layout is redone; ViewOriginChanged is not raised, even though the
				// scroll ranges may change.
				this.UpdateLayout();
			}
		}

		/// <summary>
		/// ViewPanelが現在表示している領域を取得／設定します。
		/// </summary>
		public PointI ViewOrigin
		{
			get { return this.viewOrigin; }
			set
			{
				this.viewOrigin = value;
				this.UpdateLayout();
				// Raised after the layout, so handlers see the updated panel size and scroll bars.
				this.SendEvent_ViewOriginChanged();
			}
		}
		/// <summary>
		/// スクロールに合わせて表示を切り替える<see cref="Panel"/>を取得します。
		/// <para>スクロール範囲表示用のサブビューは<see cref="ContentsBounds"/>を利用してください。</para>
		/// </summary>
		public Panel ViewPanel { get { return this.viewPanel; } }
		#endregion

		#region Method
		/// <summary>
		/// <see cref="Point"/> が示す座標をスクロールバーの0点に設定します。
		/// </summary>
		/// <param name="pt">移動させる座標を表す<see cref="Point"/>構造体</param>
		/// <param name="inContents">false: <see cref="Point"/> は<see cref="ContentsBounds"/>の範囲内に制限されます。
		/// true: <see cref="Point"/> はそのまま扱われます。<see cref="ContentsBounds"/> の範囲外を指定できます。</param>
		public void SetViewOrigin( Point pt, bool inContents )
		{
			if ( inContents == false ) {
				Rectangle contents = this.ContentsBounds;
				Size viewSize = this.ViewPanel.Size;
				// Widens the contents to at least the panel size. For example, contents 0..100
				// wide with a panel 150 wide become -50..150, so pt.X is then clamped to -50..0.
				contents = Rectangle.FromLTRB(
					Math.Min( contents.Left, contents.Right - viewSize.Width ),
					Math.Min( contents.Top, contents.Bottom - viewSize.Height ),
					Math.Max( contents.Right, contents.Left + viewSize.Width ),
					Math.Max( contents.Bottom, contents.Top + viewSize.Height ) );
				// After the widening, contents.Right - viewSize.Width is never below
				// contents.Left, so the Max and Min clamps cannot conflict.
				pt.X = Math.Max( pt.X, contents.Left );
				pt.X = Math.Min( pt.X, contents.Right - viewSize.Width );
				pt.Y = Math.Max( pt.Y, contents.Top );
				pt.Y = Math.Min( pt.Y, contents.Bottom - viewSize.Height );
			}
			this.ViewOrigin = pt;
		}

		/// <summary>
		/// 指定された方向への移動を試み、表示領域を移動させます。
		/// </summary>
		public void MoveViewRange( Point pt, MoveViewRangeMode mode ) { this.MoveViewRange( pt.X, pt.Y, mode ); }
		/// <summary>
		/// 指定された方向への移動を試み、表示領域を移動させます。
		/// </summary>
		public void MoveViewRange( int x, int y, MoveViewRangeMode mode )
		{
			Point origin = this.ViewOrigin;
			if ( mode == MoveViewRangeMode.OverContents ) {
				origin.X += x;
				origin.Y += y;
			} else {
				Rectangle contents = this.ContentsBounds;
				Size viewSize = this.ViewPanel.Size;
				// Only Contents mode widens the range as SetViewOrigin does; ScrollBar mode clamps
				// against ContentsBounds as set.
				if ( mode == MoveViewRangeMode.Contents ) {
					contents = Rectangle.FromLTRB(
						Math.Min( contents.Left, contents.Right - viewSize.Width ),
						Math.Min( contents.Top, contents.Bottom - viewSize.Height ),
						Math.Max( contents.Right, contents.Left + viewSize.Width ),
						Math.Max( contents.Bottom, contents.Top + viewSize.Height ) );
				}
				// Each axis moves only if the origin has not yet reached the limit on that side,
				// and then stops at that limit. An origin already beyond it stays put: with
				// contents.Left 0, origin -20 and x -10 leave -20, while origin 40 and x -100 give
				// 0. A zero delta takes the rightward branch and changes nothing.
				if ( x < 0 ) {
					// 左へ
					if ( contents.Left < origin.X ) {
						origin.X = Math.Max( origin.X + x, contents.Left );
					}
				} else {
					// 右へ
					if ( contents.Right - viewSize.Width > origin.X ) {
						origin.X = Math.Min( origin.X + x, contents.Right - viewSize.Width );
					}
				}
				if ( y < 0 ) {
					// 上へ
					if ( contents.Top < origin.Y ) {
						origin.Y = Math.Max( origin.Y + y, contents.Top );
					}
				} else {
					// 下へ
					if ( contents.Bottom - viewSize.Height > origin.Y ) {
						origin.Y = Math.Min( origin.Y + y, contents.Bottom - viewSize.Height );
					}
				}
			}
			this.ViewOrigin = origin;
		}
		#endregion

		#region Event
		/// <summary>
		/// 表示位置が変更された時に呼び出されます。
		/// </summary>
		public event MethodT ViewOriginChanged;
		#endregion

		#region Control
		// コントロールを生成する時にViewportPanelとスクロールバーを配置します。
		protected override void OnCreateControl()
		{
			this.hScroll.Parent = this;
			this.vScroll.Parent = this;
			this.viewPanel.Parent = this;
			// The panel stays at (0,0); UpdateLayout only changes its size, so scrolling never
			// moves it.
			this.viewPanel.Location = new Point( 0, 0 );
			this.viewPanel.Visible = true;
		}


		// レイアウト発生時の処理。
		// スクロールバー・View・Panelのレイアウトを変更します。
		// @see UpdateLayout
		protected override void OnLayout( LayoutEventArgs levent )
		{
			this.UpdateLayout();
		}

		//	マウスホイールの処理
		protected override void OnMouseWheel( MouseEventArgs e )
		{
			// One wheel notch reports Delta 120, so a forward notch gives y = -120*32/120 = -32
			// and scrolls up 32 pixels. The multiplication comes before the integer division, so a
			// partial Delta of 60 still moves 16.
			this.MoveViewRange( 0, -e.Delta * MouseWheelChange / 120, MoveViewRangeMode.ScrollBar );
		}

		#endregion

		#region Event
		/// <summary>
		/// <see cref="Panel"/>を移動して<see cref="ViewOrigin">指定したスクロール位置</see>
		/// を上の左角にもってきます。
		/// </summary>
		private void vScroll_Scroll( object sender, ScrollEventArgs e )
		{
			// Writes the field directly instead of going through the ViewOrigin setter. While a
			// mouse button is held, as during a thumb drag, the layout is skipped so the scroll
			// bar's range and value are not reset under the pointer; only the event fires.
			this.viewOrigin.Y = e.NewValue;
			if ( MouseButtons == MouseButtons.None ) {
				this.UpdateLayout();
			}
			this.SendEvent_ViewOriginChanged();
		}

		/// <summary>
		/// <see cref="Panel"/>を移動して<see cref="ViewOrigin">指定したスクロール位置</see>
		/// を上の左角にもってきます。
		/// </summary>
		private void hScroll_Scroll( object sender, ScrollEventArgs e )
		{
			this.viewOrigin.X = e.NewValue;
			if ( MouseButtons == MouseButtons.None ) {
				this.UpdateLayout();
			}
			this.SendEvent_ViewOriginChanged();
		}
		#endregion

		#region private method
		// スクロールバーとパネルのレイアウト変更、値の設定
		void UpdateLayout()
		{
			Size clientSize = this.ClientSize;

			bool showX, showY;
			int vw = SystemInformation.VerticalScrollBarWidth;
			int hh = SystemInformation.HorizontalScrollBarHeight;

			// X,Y方向のスクロールバーのどちらか・もしくは両方が必要な場合、
			// パネル自身とスクロールバー同士が領域を潰しあうことがないようにうまく計算して
			// 絶対に必要なスクロールバーを表示し、必要なときだけそれぞれのスクロールバーを表示する。
			showX = Math.Max( this.viewOrigin.X + clientSize.Width, this.contentsBounds.Right ) - Math.Min( this.viewOrigin.X, this.contentsBounds.Left ) > clientSize.Width;
			// The needed span is the union of the contents and the view window at the origin. For
			// example, contents 0..500, origin 0 and client width 300 give 500 > 300, so a
			// horizontal bar is shown and the height available for the vertical test shrinks by
			// its thickness.
			if ( showX ) {
				clientSize.Height -= hh;
			}
			showY = Math.Max( this.viewOrigin.Y + clientSize.Height, this.contentsBounds.Bottom ) - Math.Min( this.viewOrigin.Y, this.contentsBounds.Top ) > clientSize.Height;
			if ( showY ) {
				clientSize.Width -= vw;
				// The vertical bar narrowed the view, so the horizontal need is tested again.
				// showY needs no second test, because it is already true and a smaller height only
				// strengthens it.
				if ( !showX ) {
					showX = Math.Max( this.viewOrigin.X + clientSize.Width, this.contentsBounds.Right ) - Math.Min( this.viewOrigin.X, this.contentsBounds.Left ) > clientSize.Width;
					if ( showX ) {
						clientSize.Height -= hh;
					}
				}
			}
			// A bar that does not fit is dropped and its space returned. With a bar height of 17
			// and a client height of 30, 13 remains after subtracting, which is less than 17, so
			// the height goes back to 30.
			if ( showX && clientSize.Height < hh ) {
				showX = false;
				clientSize.Height += hh;
			}
			if ( showY && clientSize.Width < vw ) {
				showY = false;
				clientSize.Width += vw;
			}
			if ( !showY ) {
				this.vScroll.Visible = false;
			}
			if ( !showX ) {
				this.hScroll.Visible = false;
			}
			this.viewPanel.Size = clientSize;
			if ( showX ) {
				// X方向
				this.hScroll.Bounds = new Rectangle( 0, clientSize.Height, clientSize.Width, hh );
				this.hScroll.LargeChange = clientSize.Width;
				this.hScroll.SmallChange = ScrollSmallChange;
				// Minimum and Maximum are stretched to cover both the origin and the origin plus
				// the view width. This keeps assigning viewOrigin.X as Value in range even when
				// the origin lies outside ContentsBounds.
				this.hScroll.Minimum = Math.Min( this.viewOrigin.X, this.contentsBounds.Left );
				this.hScroll.Maximum = Math.Max( this.viewOrigin.X + clientSize.Width, this.contentsBounds.Right );
				this.hScroll.Value = this.viewOrigin.X;
				this.hScroll.Visible = true;
			}
			if ( showY ) {
				// Y方向
				this.vScroll.Bounds = new Rectangle( clientSize.Width, 0, vw, clientSize.Height );
				this.vScroll.LargeChange = clientSize.Height;
				this.vScroll.SmallChange = ScrollSmallChange;
				this.vScroll.Minimum = Math.Min( this.viewOrigin.Y, this.contentsBounds.Top );
				this.vScroll.Maximum = Math.Max( this.viewOrigin.Y + clientSize.Height, this.contentsBounds.Bottom );
				this.vScroll.Value = this.viewOrigin.Y;
				this.vScroll.Visible = true;
			}
		}

		#endregion

		#region イベント発せるやつら
		void SendEvent_ViewOriginChanged()
		{
			if ( this.ViewOriginChanged != null ) {
				this.ViewOriginChanged();
			}
		}
		#endregion

		#region MoveViewRangeMode
		/// <summary>
		/// <see cref="ScrollPanel.MoveViewRange(int, int, ScrollPanel.MoveViewRangeMode)"/> 関数の移動モード。
		/// </summary>
		public enum MoveViewRangeMode
		{
			/// <summary>
			/// スクロールバーで取りうる全範囲で移動を計算します。
			/// </summary>
			ScrollBar,
			/// <summary>
			/// 表示領域中に<see cref="ScrollPanel.ContentsBounds" />が含まれない場合は、<see cref="ScrollPanel.ContentsBounds" />に表示領域が内包されるまで移動できます。
			/// 内包されていない場合には移動できません。
			/// </summary>
			Contents,
			/// <summary>
			/// <see cref="ScrollPanel.ContentsBounds" />が内包されているかどうかは判定せず、無条件に表示領域を移動させます。
			/// </summary>
			OverContents,
		}
		#endregion
	}
}
