/*
 * Hosts the side-by-side comparison panes: one TextView per visible slot of the ViewManager, a
 * DiffView between each pair, and an optional title strip above them. Init hooks the manager's
 * slot events, which keep the pane arrays index-aligned with the manager's slots by assigning
 * texts, swapping panes on moves and releasing diffs. After each batch of work, SyncViews,
 * UpdateColors and UpdateLayout bring the pane links, colours and bounds in line. Menu commands go
 * to the pane at ActiveViewIndex, and vertical scroll sync walks outward from that pane through
 * the diff views. Colours and painting do nothing until DrawConfig has been set.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Text;
using System.Windows.Forms;
using QuaveZa;
using Rekisa.Config;
using RekisaLib;
using RekisaLib.Diff;
using RekisaLib.Text;
using RekisaLib.TextLayout;

namespace Rekisa.Forms
{
	/// <summary>
	/// Lays out one TextView per view slot side by side, with a DiffView between neighbours and
	/// an optional title strip, keeps them in step with the ViewManager and passes the menu
	/// commands to the active TextView.
	/// </summary>
	public class MainView : Control
	{
		/// <summary>
		/// Chooses whether OnPaint draws a text's ShortTitle or its full Title above its pane.
		/// </summary>
		public enum ShowTitleModes { ShortTitle, Title }

		/// <summary>
		/// メインビューの設定。
		/// </summary>
		public class MainViewConfig : DeepCloneable<MainViewConfig>
		{
			/// <summary>
			/// Passed to every diff-jump command of the active pane.
			/// </summary>
			public TextView.FindDiffOption FindDiffOption;
			public bool ShowTitle;
			public bool SyncHScroll;
			public SyncVScrollMode SyncVScrollMode;
			/// <summary>
			/// The diff-view width is the smaller of this pixel cap and MaxDiffViewRate percent of
			/// the control width; see UpdateLayout.
			/// </summary>
			public int MaxDiffViewPixel;
			/// <summary>Percent of the width.</summary>
			public float MaxDiffViewRate;
			public ShowTitleModes ShowTitleMode;

			/// <summary>
			/// The constructor calls this, so a fresh MainView starts with these values until
			/// ViewConfig is assigned.
			/// </summary>
			public void SetDefault()
			{
				FindDiffOption = TextView.FindDiffOption.Both;
				ShowTitle = true;
				SyncHScroll = false;
				SyncVScrollMode = SyncVScrollMode.Cursor;
				MaxDiffViewPixel = 40;
				MaxDiffViewRate = 10;
				ShowTitleMode = ShowTitleModes.ShortTitle;
			}
		}

		/// <summary>
		/// Init must be called before any command; every command dereferences manager without a
		/// null check.
		/// </summary>
		ViewManagerEx managerEx;
		ViewManager manager;
		/// <summary>
		/// Grows in manager_ViewCountMaxChanged and never shrinks; entries beyond ViewCount are
		/// hidden panes kept for reuse.
		/// </summary>
		TextView[] textViews = new TextView[0];
		/// <summary>
		/// Always one shorter than textViews once any pane exists; entry i sits between
		/// textViews[i] and textViews[i+1].
		/// </summary>
		DiffView[] diffViews = new DiffView[0];
		MainViewConfig viewConfig = new MainViewConfig();
		ViewDrawResource drawResource;
		/// <summary>
		/// Two resources for alternating slots; UpdateColors picks one per pane.
		/// </summary>
		LayoutDrawResource layoutResource, layoutResourceSwap;
		DiffView.ViewDrawResource diffResource;
		InputFilterConfig inputFilterConfig;
		Encoding[] openEncodings;
		bool autoCaretSync;

		public MainView()
		{
			this.viewConfig.SetDefault();
			this.SetStyle( ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.ResizeRedraw, true );
		}

		/// <summary>表示範囲が変わったときに発生します。</summary>
		public event NoParamMethod ViewRangeChanged;

		/// <summary>
		/// The manager's existing maximum is replayed at the end, so panes exist for a manager that
		/// was configured before this view was attached.
		/// </summary>
		public void Init( ViewManagerEx managerEx, ViewDrawConfig drawConfig )
		{
			this.managerEx = managerEx;
			this.manager = managerEx.ViewManager;
			this.DrawConfig = drawConfig;

			this.manager.ViewCountMaxChanged += this.manager_ViewCountMaxChanged;
			this.manager.TextViewEnabled += this.manager_TextViewEnabled;
			this.manager.DiffViewEnabled += this.manager_DiffViewEnabled;
			this.manager.TextViewMoved += this.manager_TextViewMoved;
			this.manager.DiffViewMoved += this.manager_DiffViewMoved;
			this.managerEx.TextViewDisabled += this.managerEx_TextViewDisabled;
			this.managerEx.DiffViewDisabled += this.managerEx_DiffViewDisabled;
			// A change in the visible count only needs new bounds and visibility, so it relayouts
			// without touching texts.
			this.manager.ViewCountChanged += delegate { this.UpdateLayout(); };
			this.manager.ActiveViewChanged += this.manager_ActiveViewChanged;
			this.manager.CaretSyncFinished += this.manager_CaretSyncFinished;
			this.manager.WorkFinished += this.manager_WorkFinished;
			this.manager_ViewCountMaxChanged( this.manager.ViewCountMax );
		}

		#region Properties

		public ViewManager ViewManager
		{
			get { return this.manager; }
		}

		public MainViewConfig ViewConfig
		{
			get { return this.viewConfig; }
			// The value is deep-cloned, so later changes to the caller's object have no effect
			// here; the getter returns the live copy, and edits made through it skip UpdateLayout.
			set
			{
				this.viewConfig = value.DeepClone();
				this.UpdateLayout();
			}
		}

		public ViewDrawConfig DrawConfig
		{
			// Creates the text and diff draw resources from the config, then reapplies them to the
			// existing panes; on the first call before Init the pane arrays are empty, and
			// manager_ViewCountMaxChanged applies colours later.
			set
			{
				this.drawResource = new ViewDrawResource( value );
				var r = new LayoutDrawResource();
				r.Out = this.drawResource.Background_Out;
				r.Same_Background = this.drawResource.Background_Same;
				r.DiffLeft_Background = this.drawResource.Background_DiffHalf1;
				r.DiffLeft_UnderLine = this.drawResource.UnderLine_DiffHalf1;
				r.DiffRight_Background = this.drawResource.Background_DiffHalf2;
				r.DiffRight_UnderLine = this.drawResource.UnderLine_DiffHalf2;
				r.DiffBoth_Background = this.drawResource.Background_DiffBoth;
				r.DiffBoth_UnderLine = this.drawResource.UnderLine_DiffBoth;
				r.TextSelected_Background = SystemBrushes.Highlight;
				r.TextSelected_Text = SystemBrushes.HighlightText;
				r.TextNonSelected_Text = this.drawResource.Text;
				r.LineNumber_Text = new SolidBrush( this.drawResource.LineNumber );
				r.LineNumber_Border = new Pen( this.drawResource.LineNumber );
				r.Font = this.drawResource.Font;
				r.TabSize = value.TabSize;
				r.LineNumber_Visible = value.ShowLineNumber;
				r.LineNumber_PaddingLeft = 4;
				r.LineNumber_PaddingRight = 4;
				r.CaretWidth = value.CaretWidth;
				this.layoutResource = r;
				// The swapped copy is handed to alternate slots by UpdateColors.
				this.layoutResourceSwap = r.MakeSwapColor();

				this.diffResource = new DiffView.ViewDrawResource();
				this.diffResource.Bk_Ready = this.drawResource.Background_Out;
				this.diffResource.Bk_Out = this.drawResource.Background_Out;
				this.diffResource.Bk_Same = this.drawResource.Background_Same;
				this.diffResource.Bk_Diff = this.drawResource.Background_DiffBoth;
				this.UpdateColors();
				this.UpdateLayout();
			}
		}

		public ViewDrawResource DrawResource
		{
			get { return this.drawResource; }
		}

		public InputFilterConfig InputFilterConfig
		{
			set { this.inputFilterConfig = value; }
		}

		public Encoding[] OpenEncodings
		{
			set { this.openEncodings = value; }
		}

		public bool SyncHScroll
		{
			get { return this.viewConfig.SyncHScroll; }
			set { this.viewConfig.SyncHScroll = value; }
		}

		public SyncVScrollMode SyncVScrollMode
		{
			get { return this.viewConfig.SyncVScrollMode; }
			set
			{
				this.viewConfig.SyncVScrollMode = value;
				this.UpdateSyncVScroll();
			}
		}

		/// <summary>True while the neighbours follow the caret of the active view.</summary>
		public bool AutoCaretSync
		{
			get { return this.autoCaretSync; }
			set { this.autoCaretSync = value; }
		}

		TextView ActiveView
		{
			get
			{
				// With no manager or no active view, this yields null, so callers must check
				// before use.
				int index = this.manager == null ? -1 : this.manager.ActiveViewIndex;
				return index == -1 ? null : this.textViews[index];
			}
		}

		#endregion
		#region Commands

		public void Reload()
		{
			// The slot index is converted to a data index: with ViewFirst 5 and the active slot 1,
			// data item 6 alone is reloaded.
			if( this.manager.ActiveViewIndex == -1 ) return;
			this.manager.DataManager.Reload( this.manager.ViewFirst + this.manager.ActiveViewIndex, 1 );
		}

		public void ReloadAll()
		{
			this.manager.DataManager.Reload( 0, this.manager.DataManager.Count );
		}

		public void Cmd_Copy()
		{
			TextItem item = this.manager.ActiveTextItem;
			if( item == null ) return;
			string text = item.GetSelectedString();
			// An empty selection leaves the clipboard untouched; the second argument keeps the
			// text on the clipboard after the program exits.
			if( text.Length != 0 ) Clipboard.SetDataObject( text, true );
		}

		public void Cmd_FindNext()
		{
			if( this.ActiveView != null ) this.ActiveView.Cmd_Jump_NextDiff( this.viewConfig.FindDiffOption );
		}

		public void Cmd_FindPrev()
		{
			if( this.ActiveView != null ) this.ActiveView.Cmd_Jump_PrevDiff( this.viewConfig.FindDiffOption );
		}

		public void Cmd_JumpNextDiffChars()
		{
			if( this.ActiveView != null ) this.ActiveView.Cmd_Jump_NextDiffChars( this.viewConfig.FindDiffOption );
		}

		public void Cmd_JumpPrevDiffChars()
		{
			if( this.ActiveView != null ) this.ActiveView.Cmd_Jump_PrevDiffChars( this.viewConfig.FindDiffOption );
		}

		/// <summary>
		/// Draws every text of the view range in full, in its column, to an image file.
		/// </summary>
		public void PaintToFile( string path, ImageFormat format, EmfType emfType )
		{
			// The image is as tall as the longest ready text, line height times line count, and at
			// least 1 pixel; panes that are not ready add nothing.
			int count = this.manager.ViewCount;
			int height = 1;
			for( int i = 0; i < count; i++ ) {
				if( this.textViews[i].IsReady ) {
					height = Math.Max( height, this.layoutResource.LineHeight * this.textViews[i].TextItem.LineCount );
				}
			}
			var size = new Size( Math.Max( 1, this.ClientSize.Width ), height );
			if( format.Equals( ImageFormat.Emf ) ) {
				// An EMF needs a reference device context; the HDC is released in finally only
				// after the metafile and its Graphics are disposed.
				using( Graphics reference = this.CreateGraphics() ) {
					IntPtr hdc = reference.GetHdc();
					try {
						using( var metafile = new Metafile( path, hdc, new Rectangle( Point.Empty, size ), MetafileFrameUnit.Pixel, emfType ) )
						using( Graphics g = Graphics.FromImage( metafile ) ) {
							this.PaintViews( g, size );
						}
					} finally {
						reference.ReleaseHdc( hdc );
					}
				}
			} else {
				// The Graphics is disposed before Save, so all drawing has been finished on the
				// bitmap.
				using( var bitmap = new Bitmap( size.Width, size.Height ) ) {
					using( Graphics g = Graphics.FromImage( bitmap ) ) {
						this.PaintViews( g, size );
					}
					bitmap.Save( path, format );
				}
			}
		}

		void PaintViews( Graphics g, Size size )
		{
			// The whole image is first filled with the out-of-text background, so gaps and unready
			// panes show that colour.
			g.FillRectangle( this.drawResource.Background_Out, new Rectangle( Point.Empty, size ) );
			for( int i = 0; i < this.manager.ViewCount; i++ ) {
				TextView view = this.textViews[i];
				// Each pane draws at its on-screen x and width but over the full image height, so
				// the diff-view columns stay background.
				if( view.IsReady ) view.PaintTo( g, new Rectangle( view.Left, 0, view.Width, size.Height ) );
			}
		}

		#endregion
		#region Scroll sync

		/// <summary>
		/// First chance at the keys of a TextView; false when not handled.
		/// </summary>
		public bool FilterEvent_KeyDown( KeyEventArgs e )
		{
			return false;
		}

		public void SetActiveView( TextView view )
		{
			// The search is limited to the first ViewCount entries, so a hidden spare pane is
			// never activated; an already active pane causes no call.
			int index = Array.IndexOf( this.textViews, view, 0, this.manager.ViewCount );
			if( index != -1 && index != this.manager.ActiveViewIndex ) this.manager.SetActiveView( index );
		}

		/// <summary>Re-aligns the neighbours from the active view.</summary>
		public void UpdateSyncVScroll()
		{
			// Alignment spreads outward from the active pane. On the left, diff i aligns pane i
			// from pane i+1, working down to 0; on the right, diff i aligns pane i+1 from pane i.
			// With active 1 and four panes, diff 0 runs right-to-left, then diffs 1 and 2 run
			// left-to-right.
			int active = this.manager == null ? -1 : this.manager.ActiveViewIndex;
			if( active == -1 ) return;
			for( int i = active - 1; i >= 0; i-- ) this.diffViews[i].SyncRightToLeft( true, true );
			for( int i = active; i < this.manager.ViewCount - 1; i++ ) this.diffViews[i].SyncLeftToRight( true, true );
		}

		public void UpdateSyncHScroll( TextView source )
		{
			// Every other visible pane copies the source's horizontal position; the source itself
			// is skipped.
			if( !this.SyncHScroll ) return;
			for( int i = 0; i < this.manager.ViewCount; i++ ) {
				if( this.textViews[i] != source ) this.textViews[i].LeftPos = source.LeftPos;
			}
		}

		public IntRange GetViewRange( int index )
		{
			return this.textViews[index].ViewRange;
		}

		public void SetCenterPos( int index, TextPosEx pos )
		{
			this.textViews[index].SetCenterPos( pos );
		}

		#endregion
		#region ViewManager events

		void manager_ViewCountMaxChanged( int count )
		{
			// Panes are only ever added; a lower maximum keeps the extra panes, and UpdateLayout
			// hides them.
			if( count <= this.textViews.Length ) return;
			int oldCount = this.textViews.Length;
			Array.Resize( ref this.textViews, count );
			// Diff views start at oldCount-1: going from 2 panes to 3 adds diff 1, and the first
			// pane adds none.
			Array.Resize( ref this.diffViews, count - 1 );
			for( int i = oldCount; i < count; i++ ) {
				var view = new TextView( this );
				view.ViewRangeChanged += this.OnViewRangeChanged;
				this.textViews[i] = view;
			}
			for( int i = Math.Max( 0, oldCount - 1 ); i < count - 1; i++ ) {
				this.diffViews[i] = new DiffView( this );
			}
			// New panes need a colour resource before their first paint.
			this.UpdateColors();
		}

		void manager_TextViewEnabled( int index, TextItem item )
		{
			this.textViews[index].TextItem = item;
		}

		void manager_DiffViewEnabled( int index, TextDiff diff )
		{
			// The neighbours at index and index+1 already hold their texts, because the manager
			// raises text events before diff events.
			this.diffViews[index].Set( this.textViews[index], this.textViews[index + 1], diff );
		}

		void manager_TextViewMoved( int src, int dest )
		{
			// The pane moves with its text, keeping its scroll position; the free one takes its place.
			TextView view = this.textViews[dest];
			this.textViews[dest] = this.textViews[src];
			this.textViews[src] = view;
		}

		/// <summary>
		/// Same swap as for text panes, so a diff view keeps its state when its diff moves to
		/// another slot.
		/// </summary>
		void manager_DiffViewMoved( int src, int dest )
		{
			DiffView view = this.diffViews[dest];
			this.diffViews[dest] = this.diffViews[src];
			this.diffViews[src] = view;
		}

		void managerEx_TextViewDisabled( int index, TextItem item )
		{
			this.textViews[index].TextItem = null;
		}

		void managerEx_DiffViewDisabled( int index, TextDiff item )
		{
			this.diffViews[index].Release();
		}

		/// <summary>
		/// Gives each pane the text and diff of its slot; setting a text drops the pane's diff
		/// views, so every diff view is joined again to the panes beside it.
		/// </summary>
		void SyncViews()
		{
			int count = this.manager.ViewCount;
			// A slot whose item is null keeps its pane's current text; clearing is left to
			// managerEx_TextViewDisabled.
			for( int i = 0; i < this.textViews.Length; i++ ) {
				TextItem item = i < count ? this.managerEx.GetTextItem( i ) : null;
				if( item != null && this.textViews[i].TextItem != item ) this.textViews[i].TextItem = item;
			}
			for( int i = 0; i < count - 1; i++ ) {
				TextDiff diff = this.managerEx.GetDiffItem( i );
				DiffView view = this.diffViews[i];
				// A missing diff or right-hand text leaves that diff view unlinked.
				if( diff == null || this.managerEx.GetTextItem( i + 1 ) == null ) continue;
				// Any broken link in either direction causes Set to be called again, which rejoins
				// both panes to this diff view.
				if( view.Diff != diff || view.LeftTextView != this.textViews[i] || view.RightTextView != this.textViews[i + 1]
					|| this.textViews[i].RightDiffView != view || this.textViews[i + 1].LeftDiffView != view ) {
					view.Set( this.textViews[i], this.textViews[i + 1], diff );
				}
			}
		}

		void manager_ActiveViewChanged( int oldIndex, int newIndex )
		{
			// Focus is skipped when the pane already has it; index -1 focuses nothing.
			if( newIndex != -1 && !this.textViews[newIndex].Focused ) this.textViews[newIndex].Focus();
		}

		/// <summary>A caret move brings the active view to its caret, then the neighbours follow.</summary>
		void manager_CaretSyncFinished()
		{
			// Without auto sync, a caret move in one pane leaves the others where they are.
			if( !this.autoCaretSync ) return;
			int active = this.manager.ActiveViewIndex;
			// The active pane scrolls to its caret first, so the neighbours align to its new
			// position rather than the old one.
			if( active != -1 ) this.textViews[active].Scroll_ToCaret();
			this.UpdateSyncVScroll();
		}

		void manager_WorkFinished()
		{
			// Links come first, then colours and bounds, which depend on the final order of panes
			// in the arrays; listeners hear last.
			this.SyncViews();
			this.UpdateColors();
			this.UpdateLayout();
			this.OnViewRangeChanged();
		}

		void OnViewRangeChanged()
		{
			if( this.ViewRangeChanged != null ) this.ViewRangeChanged();
		}

		#endregion
		#region Layout and paint

		/// <summary>
		/// Every other slot swaps the half-diff colours, so a text keeps its colour while the
		/// range moves.
		/// </summary>
		void UpdateColors()
		{
			// No colours exist before DrawConfig; when it is set, UpdateColors runs again.
			if( this.layoutResource == null ) return;
			int first = this.manager == null ? 0 : this.manager.ColorIndexFirst;
			for( int i = 0; i < this.textViews.Length; i++ ) {
				// With first 1, slot 0 gets layoutResource and slot 1 the swapped one. After the
				// range moves by one (first 0), the text that was in slot 1 is now in slot 0 and
				// still gets the swapped one.
				LayoutDrawResource resource = ( first + i ) % 2 == 1 ? this.layoutResource : this.layoutResourceSwap;
				// A pane is repainted only when its resource actually changes.
				if( this.textViews[i].Resource != resource ) {
					this.textViews[i].Resource = resource;
					this.textViews[i].Invalidate( true );
				}
			}
			foreach( DiffView view in this.diffViews ) view.DrawResource = this.diffResource;
		}

		int TitleHeight
		{
			// Four pixels of padding are added to the title font height; hiding titles, or having
			// no draw resource, gives 0, and the panes then start at the top.
			get { return this.viewConfig.ShowTitle && this.drawResource != null ? this.drawResource.TitleFont.Height + 4 : 0; }
		}

		void UpdateLayout()
		{
			int count = this.manager == null ? 0 : this.manager.ViewCount;
			int titleHeight = this.TitleHeight;
			int width = this.ClientSize.Width;
			int height = Math.Max( 0, this.ClientSize.Height - titleHeight );
			// Diff views take space only with two or more panes. Width 1000 with caps of 40 px and
			// 10% gives min(40, 100) = 40.
			int diffWidth = count > 1 ? Math.Max( 0, Math.Min( this.viewConfig.MaxDiffViewPixel, (int)( width * this.viewConfig.MaxDiffViewRate / 100 ) ) ) : 0;
			// The remainder is shared equally: (1000 - 2*40) / 3 = 306 per pane, leaving 2 px
			// unused at the right.
			int textWidth = count > 0 ? Math.Max( 0, ( width - diffWidth * ( count - 1 ) ) / count ) : 0;
			int x = 0;
			for( int i = 0; i < this.textViews.Length; i++ ) {
				if( i < count ) {
					// Panes and diff views are placed left to right in the order pane, diff, pane,
					// advancing x by each width.
					this.textViews[i].SetBounds( x, titleHeight, textWidth, height );
					x += textWidth;
				}
				// Panes beyond ViewCount stay in the control but are hidden.
				this.textViews[i].Visible = i < count;
				if( i < this.diffViews.Length ) {
					if( i < count - 1 ) {
						this.diffViews[i].SetBounds( x, titleHeight, diffWidth, height );
						x += diffWidth;
					}
					// With count 0 or 1, no diff view is visible.
					this.diffViews[i].Visible = i < count - 1;
				}
			}
			this.Invalidate();
		}

		protected override void OnSizeChanged( EventArgs e )
		{
			base.OnSizeChanged( e );
			this.UpdateLayout();
		}

		protected override void OnPaint( PaintEventArgs e )
		{
			if( this.drawResource == null ) return;
			// The title strip area is cleared to the system control colour; the panes cover the
			// rest.
			e.Graphics.FillRectangle( SystemBrushes.Control, this.ClientRectangle );
			int titleHeight = this.TitleHeight;
			// Without a title strip, nothing more is drawn.
			if( titleHeight == 0 ) return;
			for( int i = 0; i < this.manager.ViewCount; i++ ) {
				TextItem item = this.textViews[i].TextItem;
				if( item == null ) continue;
				string title = this.viewConfig.ShowTitleMode == ShowTitleModes.ShortTitle ? item.ShortTitle : item.Title;
				// Each title is clipped to its pane's column, on a single line with an ellipsis at
				// the end.
				var rect = new Rectangle( this.textViews[i].Left, 0, this.textViews[i].Width, titleHeight );
				TextRenderer.DrawText( e.Graphics, title, this.drawResource.TitleFont, rect, SystemColors.WindowText,
					TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine );
			}
		}

		#endregion
	}
}
