/*
 * Keeps a window of text slots and diff slots over the DataManager's list, and tells listeners how
 * the window changed. Each Update recomputes the wanted items and passes them through UpdateSlots,
 * which raises disable, move and enable events, so a text that stays visible keeps its pane. The
 * active text is followed across range changes and reloads; its caret changes are passed to a
 * CaretManager on the thread of the ISyncInvoke. Find and FindSelectionDiff run a search across
 * files that waits, via ready events, for texts and diffs to become ready. Nothing shows until
 * ViewCountMax is set, because the maximum starts at 0.
 */
using System;
using QuaveZa.Text;
using RekisaLib.Diff;
using RekisaLib.Text;

namespace RekisaLib
{
	/// <summary>
	/// 表示中のテキストを管理するクラス。
	/// Holds the view range over DataManager's list (text slot i shows item ViewFirst+i, diff slot
	/// i the diff between items ViewFirst+i and ViewFirst+i+1), the active view, the colour phase
	/// and the search state. Every event is raised on the thread of the ISyncInvoke.
	/// </summary>
	public class ViewManager
	{
		/// <summary>
		/// FindEnded moves the search to the next file; NotReady waits; Found and every other
		/// result end the search.
		/// </summary>
		public enum FindResult { NotReady, Found, FindEnded, BeginToEOF }

		public interface Finder
		{
			FindResult FindNext( TextItem item, TextDiff left, TextDiff right, bool fromHead, out CaretState caret );
			FindResult FindPrev( TextItem item, TextDiff left, TextDiff right, bool fromFoot, out CaretState caret );
		}

		public delegate void NotifyTextView_EventHandler( int index, TextItem item );
		public delegate void NotifyDiffView_EventHandler( int index, TextDiff item );
		public delegate void ViewMoved_EventHandler( int src, int dest );
		public delegate void ViewDisabled_EventHandler( int index );
		public delegate void ViewCountChanged_EventHandler( int count );
		public delegate void ActiveViewChanged_EventHandler( int oldIndex, int newIndex );

		public event ViewCountChanged_EventHandler ViewCountMaxChanged;
		public event ViewCountChanged_EventHandler ViewCountChanged;
		public event NotifyTextView_EventHandler TextViewEnabled;
		public event ViewMoved_EventHandler TextViewMoved;
		public event ViewDisabled_EventHandler TextViewDisabled;
		public event NotifyDiffView_EventHandler DiffViewEnabled;
		public event ViewMoved_EventHandler DiffViewMoved;
		public event ViewDisabled_EventHandler DiffViewDisabled;
		public event ActiveViewChanged_EventHandler ActiveViewChanged;
		public event NoParamMethod SearchStateChanged;
		public event NoParamMethod WorkFinished;
		public event NoParamMethod CaretSyncFinished;

		public ViewManager( DataManager dataManager, ISyncInvoke syncInvoke )
		{
			// Both are required; the caret manager and the DataManager hooks depend on them.
			if( dataManager == null ) throw new ArgumentNullException( "dataManager" );
			if( syncInvoke == null ) throw new ArgumentNullException( "syncInvoke" );
			this.dataManager = dataManager;
			this.syncInvoke = syncInvoke;
			this.caretManager = new CaretManager( dataManager, syncInvoke );
			this.caretManager.CaretSyncFinished += this.caretManager_CaretSyncFinished;

			// Insert and remove both recompute the slots; a reload is handled separately, so the
			// range and active text survive it.
			dataManager.AfterInsert += this.dataManager_Modified;
			dataManager.AfterRemove += this.dataManager_Modified;
			dataManager.BeforeReload += this.dataManager_BeforeReload;
			dataManager.AfterReload += this.dataManager_AfterReload;
		}

		/// <summary>
		/// Empties every slot (ViewCount becomes 0) and unhooks from the DataManager, raising no
		/// events: the views are being torn down too.
		/// </summary>
		public void Dispose()
		{
			if( this.search != null ) this.search.Unhook();
			this.search = null;
			this.dataManager.AfterInsert -= this.dataManager_Modified;
			this.dataManager.AfterRemove -= this.dataManager_Modified;
			this.dataManager.BeforeReload -= this.dataManager_BeforeReload;
			this.dataManager.AfterReload -= this.dataManager_AfterReload;
			if( this.activeItem != null ) this.activeItem.CaretStateChanged -= this.activeItem_CaretStateChanged;
			this.activeItem = null;
			this.activeViewIndex = -1;
			this.viewCount = 0;
			this.textSlots = new TextItem[0];
			this.diffSlots = new TextDiff[0];
			this.caretManager.CaretSyncFinished -= this.caretManager_CaretSyncFinished;
			this.caretManager.Dispose();
		}

		#region Properties

		public DataManager DataManager
		{
			get { return this.dataManager; }
		}

		public int ViewCountMax
		{
			get { return this.viewCountMax; }
			set
			{
				// Values below 1 become 1; an unchanged value raises nothing.
				if( value < 1 ) value = 1;
				if( value == this.viewCountMax ) return;
				this.viewCountMax = value;
				// Raised before Update, so listeners can grow their per-slot arrays before slot
				// events use the new indices.
				if( this.ViewCountMaxChanged != null ) this.ViewCountMaxChanged( value );
				this.Update();
			}
		}

		public int ViewCount
		{
			get { return this.viewCount; }
		}

		/// <summary>ビュー0に表示しているデータのインデックス。</summary>
		public int ViewFirst
		{
			get { return this.viewFirst; }
		}

		/// <summary>アクティブなビューのインデックス。無いときは -1。</summary>
		public int ActiveViewIndex
		{
			get { return this.activeViewIndex; }
		}

		public TextItem ActiveTextItem
		{
			get { return this.activeViewIndex == -1 ? null : this.textSlots[this.activeViewIndex]; }
		}

		/// <summary>The number of colour phases; slot 0 has phase ColorIndexFirst.</summary>
		public int ColorIndexEnd
		{
			get { return this.colorIndexEnd; }
			set
			{
				// Must be at least 1, since ColorIndexFirst takes viewFirst modulo this value;
				// setting it triggers no update.
				if( value < 1 ) throw new ArgumentOutOfRangeException( "value" );
				this.colorIndexEnd = value;
			}
		}

		/// <summary>Colour phase of view slot 0; it follows the data, so it changes with ViewFirst.</summary>
		public int ColorIndexFirst
		{
			// With 2 phases and viewFirst 3, slot 0 has phase 1; the default of 1 phase gives 0
			// everywhere.
			get { return this.viewFirst % this.colorIndexEnd; }
		}

		public bool IsSearchNow
		{
			get { return this.search != null; }
		}

		#endregion
		#region View range and active view

		/// <summary>ビュー位置にテキストを挿入します。</summary>
		public void Insert( int viewIndex, TextItem[] items )
		{
			// Only the DataManager is changed here; its AfterInsert event then updates the slots.
			this.dataManager.Insert( this.viewFirst + viewIndex, items );
		}

		public void SetActiveView( int viewIndex )
		{
			// Accepts -1 to viewCount-1; with 3 slots, 3 throws. -1 is ignored while any slot is
			// visible, so it only takes effect when nothing is shown.
			if( viewIndex < -1 || this.viewCount <= viewIndex ) throw new ArgumentOutOfRangeException( "viewIndex" );
			if( viewIndex == -1 && this.viewCount > 0 ) return;
			this.SetActive( viewIndex == -1 ? null : this.textSlots[viewIndex], viewIndex );
		}

		/// <summary>データを表示範囲に入れてからアクティブにします。</summary>
		public void SetActiveView_ByDataIndex( int index )
		{
			if( index < 0 || this.dataManager.Count <= index ) throw new ArgumentOutOfRangeException( "index" );
			this.ShowData( index );
			// After ShowData, the data index lies in the range, so index - viewFirst is its slot.
			this.SetActive( this.textSlots[index - this.viewFirst], index - this.viewFirst );
			// Raised again because ShowData's Update sent WorkFinished before this activation.
			this.RaiseWorkFinished();
		}

		public void SetActiveView_ById( string id, TextPos caretPos )
		{
			// Only the first item whose id matches is used; with no match nothing happens.
			for( int i = 0; i < this.dataManager.Count; i++ ) {
				TextItem item = this.dataManager.GetTextItem( i );
				if( item.IsMatchId( id ) ) {
					// The caret is set before activation, so the caret sync that follows starts
					// from it.
					item.CaretState = new CaretState( new TextPosEx( caretPos, 0 ) );
					this.SetActiveView_ByDataIndex( i );
					return;
				}
			}
		}

		/// <summary>アクティブビューを全データ上で delta だけ移動します。</summary>
		public void SetActiveView_ByMove( int delta )
		{
			if( this.activeViewIndex == -1 ) return;
			// Computed in long so a delta of int.MaxValue cannot overflow. With viewFirst 2,
			// active slot 1, delta 5 and 6 items, 8 is clamped to 5.
			long index = (long)this.viewFirst + this.activeViewIndex + delta;
			index = Math.Max( 0, Math.Min( this.dataManager.Count - 1, index ) );
			this.SetActiveView_ByDataIndex( (int)index );
		}

		/// <summary>表示範囲を delta だけ移動します (int.MinValue/MaxValue で端まで)。</summary>
		public void MoveViewRange( int delta )
		{
			long first = (long)this.viewFirst + delta;
			// With 10 items, 3 visible and delta int.MaxValue, first becomes 7, the last full
			// window.
			first = Math.Max( 0, Math.Min( this.dataManager.Count - this.viewCount, first ) );
			this.viewFirst = (int)first;
			this.Update();
		}

		/// <summary>Moves the range as little as needed to show the given data index.</summary>
		void ShowData( int index )
		{
			// Showing 4 to 6, index 9 sets viewFirst to 7 (showing 7 to 9); index 2 sets it to 2.
			if( index < this.viewFirst ) {
				this.viewFirst = index;
			} else if( this.viewFirst + this.viewCount <= index ) {
				this.viewFirst = index - this.viewCount + 1;
			}
			this.Update();
		}

		void dataManager_Modified( int index, int length )
		{
			this.Update();
		}

		/// <summary>
		/// A reload removes the texts (releasing them) and inserts them again, so their views are
		/// disabled and enabled anew; the range and the active text are put back afterwards.
		/// </summary>
		void dataManager_BeforeReload( int index, int length )
		{
			this.reloadFirst = this.viewFirst;
			this.reloadActive = this.activeItem;
		}

		void dataManager_AfterReload( int index, int length )
		{
			// The saved start is restored because the removals during the reload may have shifted
			// or clamped it.
			this.viewFirst = this.reloadFirst;
			this.Update();
			// The active text is restored only if the same object is still among the visible
			// slots.
			int active = Array.IndexOf( this.textSlots, this.reloadActive, 0, this.viewCount );
			if( active != -1 ) this.SetActive( this.reloadActive, active );
		}

		/// <summary>
		/// Brings the slots in line with the DataManager and the range, raising the slot events,
		/// then ViewCountChanged, ActiveViewChanged and WorkFinished.
		/// </summary>
		void Update()
		{
			int dataCount = this.dataManager.Count;
			// With 5 items, a maximum of 3 and viewFirst 4, the count is 3 and viewFirst is
			// clamped to 2.
			int count = Math.Min( this.viewCountMax, dataCount );
			this.viewFirst = Math.Max( 0, Math.Min( dataCount - count, this.viewFirst ) );

			// Slot arrays never shrink; wanted entries past count stay null, so their old
			// occupants are disabled.
			int slotCount = Math.Max( this.viewCountMax, this.textSlots.Length );
			var texts = new object[slotCount];
			var diffs = new object[Math.Max( 0, slotCount - 1 )];
			for( int i = 0; i < count; i++ ) {
				texts[i] = this.dataManager.GetTextItem( this.viewFirst + i );
				if( i < count - 1 ) diffs[i] = this.dataManager.GetDiffItem( this.viewFirst + i );
			}

			// Untyped copies let one UpdateSlots serve both texts and diffs; text events are
			// raised before diff events, so a diff view's neighbours are in place.
			object[] textSlots = Resize( this.textSlots, texts.Length );
			object[] diffSlots = Resize( this.diffSlots, diffs.Length );
			UpdateSlots( textSlots, texts,
				delegate( int i ) { if( this.TextViewDisabled != null ) this.TextViewDisabled( i ); },
				delegate( int s, int d ) { if( this.TextViewMoved != null ) this.TextViewMoved( s, d ); },
				delegate( int i, object o ) { if( this.TextViewEnabled != null ) this.TextViewEnabled( i, (TextItem)o ); } );
			UpdateSlots( diffSlots, diffs,
				delegate( int i ) { if( this.DiffViewDisabled != null ) this.DiffViewDisabled( i ); },
				delegate( int s, int d ) { if( this.DiffViewMoved != null ) this.DiffViewMoved( s, d ); },
				delegate( int i, object o ) { if( this.DiffViewEnabled != null ) this.DiffViewEnabled( i, (TextDiff)o ); } );
			this.textSlots = Array.ConvertAll( textSlots, o => (TextItem)o );
			this.diffSlots = Array.ConvertAll( diffSlots, o => (TextDiff)o );

			// ViewCountChanged fires only on a real change, after all slot events.
			if( count != this.viewCount ) {
				this.viewCount = count;
				if( this.ViewCountChanged != null ) this.ViewCountChanged( count );
			}

			// The active item stays active while it is visible; otherwise its slot (clamped) is.
			int active = Array.IndexOf( this.textSlots, this.activeItem, 0, count );
			if( active == -1 && count != 0 ) {
				// If the active text left the range, its old slot index is kept, clamped into
				// range; with no slots the result is null and -1.
				active = Math.Max( 0, Math.Min( count - 1, this.activeViewIndex ) );
			}
			this.SetActive( active == -1 ? null : this.textSlots[active], active );

			// The DataManager learns the visible range, so it can ready those texts.
			this.dataManager.SetViewRange( this.viewFirst, count );
			this.RaiseWorkFinished();
		}

		static object[] Resize( object[] slots, int length )
		{
			var result = new object[length];
			// Copies the common prefix; new slots are null and extra old ones are dropped.
			Array.Copy( slots, result, Math.Min( length, slots.Length ) );
			return result;
		}

		/// <summary>
		/// Makes slots equal to wanted: a slot whose object is wanted nowhere is disabled, one
		/// wanted elsewhere is moved there once that slot is empty, and the rest are enabled.
		/// </summary>
		static void UpdateSlots( object[] slots, object[] wanted, Action<int> disabled, Action<int, int> moved, Action<int, object> enabled )
		{
			var target = new int[slots.Length];
			int pending = 0;
			for( int i = 0; i < slots.Length; i++ ) {
				// target holds where each current object is wanted, or -1 when it is no longer
				// wanted.
				target[i] = slots[i] == null ? -1 : Array.IndexOf( wanted, slots[i] );
				if( slots[i] != null && target[i] == -1 ) {
					slots[i] = null;
					disabled( i );
				} else if( target[i] != -1 && target[i] != i ) {
					pending++;
				}
			}
			// Moves repeat until all are done, since a slot is free only after its occupant has
			// moved on. A range shift with 0→1 and 1→2 moves 1→2 on the first pass and 0→1 on the
			// next.
			while( pending > 0 ) {
				for( int i = 0; i < slots.Length; i++ ) {
					int dest = target[i];
					if( slots[i] != null && dest != -1 && dest != i && slots[dest] == null ) {
						slots[dest] = slots[i];
						slots[i] = null;
						target[dest] = dest;
						target[i] = -1;
						pending--;
						moved( i, dest );
					}
				}
			}
			// Only empty slots are filled, so objects that were already in place raise no event.
			for( int i = 0; i < wanted.Length; i++ ) {
				if( wanted[i] != null && slots[i] == null ) {
					slots[i] = wanted[i];
					enabled( i, wanted[i] );
				}
			}
		}

		void SetActive( TextItem item, int index )
		{
			if( this.activeItem != item ) {
				// Only the active item's caret changes are followed, so the handler moves with the
				// item.
				if( this.activeItem != null ) this.activeItem.CaretStateChanged -= this.activeItem_CaretStateChanged;
				this.activeItem = item;
				if( item != null ) item.CaretStateChanged += this.activeItem_CaretStateChanged;
			}
			// The sync range and base are refreshed on every call, since viewFirst may have moved
			// even when the active item did not.
			this.caretManager.SetSyncRange( this.viewFirst, this.viewCount );
			this.caretManager.SyncBase = index == -1 ? -1 : this.viewFirst + index;

			int old = this.activeViewIndex;
			// activeItemNotified records what listeners last heard; a range shift that keeps slot
			// 1 but brings a new item still raises the event.
			if( old == index && this.activeItemNotified == item ) return;
			this.activeViewIndex = index;
			this.activeItemNotified = item;
			if( this.ActiveViewChanged != null ) this.ActiveViewChanged( old, index );
		}

		void activeItem_CaretStateChanged( CaretState oldCaret, CaretState newCaret )
		{
			// The caret may change on the loading thread; the neighbours follow on the UI thread.
			this.syncInvoke.BeginInvoke( new NoParamMethod( this.SyncCaret ) );
		}

		void SyncCaret()
		{
			// The posted call may run after the item changed or before it is ready; either way it
			// is skipped.
			if( this.activeItem != null && this.activeItem.IsReady ) this.caretManager.SyncCaret();
		}

		void caretManager_CaretSyncFinished()
		{
			if( this.CaretSyncFinished != null ) this.CaretSyncFinished();
		}

		void RaiseWorkFinished()
		{
			if( this.WorkFinished != null ) this.WorkFinished();
		}

		#endregion
		#region Search

		/// <summary>
		/// Searches from the active file; FindEnded goes on in the next (previous) file from its
		/// head (foot), and a file that is not ready yet is brought into view and searched once it
		/// is.
		/// </summary>
		public void Find( Finder finder, bool next )
		{
			if( finder == null ) throw new ArgumentNullException( "finder" );
			// Any running search is replaced; the new one starts from the active file's data
			// index.
			this.FindStop();
			if( this.activeViewIndex == -1 ) return;
			this.StartSearch( new SearchState( finder, next, this.viewFirst + this.activeViewIndex ) );
		}

		/// <summary>
		/// Maps the active selection through the neighbouring diffs towards the left (right) and
		/// activates the first file whose text there differs, with that selection.
		/// </summary>
		public void FindSelectionDiff( bool toRight )
		{
			this.FindStop();
			if( this.activeViewIndex == -1 ) return;
			TextItem item = this.ActiveTextItem;
			var state = new SearchState( null, toRight, this.viewFirst + this.activeViewIndex );
			// The active caret's selection is the range carried from file to file.
			state.Range = item.CaretState.Range.Range;
			this.StartSearch( state );
		}

		public void FindStop()
		{
			if( this.search == null ) return;
			this.search.Unhook();
			this.search = null;
			// A stop always notifies, unlike EndSearch, which notifies only after a wait was
			// announced.
			if( this.SearchStateChanged != null ) this.SearchStateChanged();
		}

		void StartSearch( SearchState state )
		{
			this.search = state;
			// Retries are posted to the sync thread; one that arrives after this search was
			// stopped or replaced finds search changed and does nothing.
			state.Retry = delegate { this.syncInvoke.BeginInvoke( new NoParamMethod( delegate { if( this.search == state ) this.ContinueSearch(); } ) ); };
			this.ContinueSearch();
		}

		void ContinueSearch()
		{
			SearchState state = this.search;
			// Ready hooks from a previous wait are dropped before work resumes.
			state.Unhook();
			while( true ) {
				int step = state.Next ? 1 : -1;
				TextItem item = this.dataManager.GetTextItem( state.Index );
				if( state.Finder == null ) {
					// FindSelectionDiff: one step to the neighbour through the diff between them.
					int neighbour = state.Index + step;
					if( neighbour < 0 || this.dataManager.Count <= neighbour ) { this.EndSearch(); return; }
					TextItem other = this.dataManager.GetTextItem( neighbour );
					// Diff i lies between items i and i+1, so going left from 3 to 2 uses diff 2.
					TextDiff diff = this.dataManager.GetDiffItem( Math.Min( state.Index, neighbour ) );
					if( !item.IsReady || !other.IsReady || !diff.IsReady ) {
						this.WaitFor( state, neighbour, new object[] { item, other, diff }, SearchState.ReadyBits( item, other, diff ) );
						return;
					}
					// The range is carried through the diff in the direction of travel, then the
					// texts are compared.
					TextRange range = state.Next ? diff.LeftToRight( state.Range ) : diff.RightToLeft( state.Range );
					bool differs = GetRangeText( item, state.Range ) != GetRangeText( other, range );
					state.Index = neighbour;
					state.Range = range;
					if( differs ) {
						this.EndSearch();
						this.SetActiveView_ByDataIndex( neighbour );
						other.CaretState = new CaretState( true, TextRangeEx.Make( range ) );
						return;
					}
					// An equal text moves on to the next neighbour with the mapped range; at the
					// end of the list the search ends without activation.
					continue;
				}

				TextDiff left = this.dataManager.GetDiffItemEx( state.Index - 1 );
				TextDiff right = this.dataManager.GetDiffItemEx( state.Index );
				CaretState caret;
				// The ready state is taken before the finder runs, so WaitFor can retry at once if
				// something became ready during the call.
				int ready = SearchState.ReadyBits( item, left, right );
				FindResult result = state.Next
					? state.Finder.FindNext( item, left, right, state.FromEdge, out caret )
					: state.Finder.FindPrev( item, left, right, state.FromEdge, out caret );
				switch( result ) {
				case FindResult.Found:
					this.EndSearch();
					this.SetActiveView_ByDataIndex( state.Index );
					item.CaretState = caret;
					return;
				case FindResult.FindEnded:
					if( state.Index + step < 0 || this.dataManager.Count <= state.Index + step ) { this.EndSearch(); return; }
					state.Index += step;
					// Later files are searched from their head (next) or foot (previous) instead
					// of from the caret.
					state.FromEdge = true;
					continue;
				case FindResult.NotReady:
					this.WaitFor( state, state.Index, new object[] { item, left, right }, ready );
					return;
				default:
					this.EndSearch();
					return;
				}
			}
		}

		/// <summary>Brings the data into view, so DataManager readies it, and retries when it is ready.</summary>
		void WaitFor( SearchState state, int index, object[] waited, int readyBefore )
		{
			// Out-of-range data is brought into view so it gets readied; the Update this triggers
			// may stop or replace the search, which is checked next.
			if( index < this.viewFirst || this.viewFirst + this.viewCount <= index ) this.ShowData( index );
			if( this.search != state ) return;
			state.Hook( waited, readyBefore );
			// SearchStateChanged is raised once per search, at its first wait; a search that never
			// waits raises none.
			if( !state.Notified ) {
				state.Notified = true;
				if( this.SearchStateChanged != null ) this.SearchStateChanged();
			}
		}

		void EndSearch()
		{
			// Read before clearing, so listeners hear the end only of a search they saw start
			// waiting.
			bool notified = this.search.Notified;
			this.search.Unhook();
			this.search = null;
			if( notified && this.SearchStateChanged != null ) this.SearchStateChanged();
		}

		static string GetRangeText( TextItem item, TextRange range )
		{
			string[] text = item.Text;
			// A range starting past the last line gives an empty string; columns are clamped to
			// line length.
			if( range.Begin.Line >= text.Length ) return "";
			var builder = new System.Text.StringBuilder();
			// Lines are joined with '\n'. With lines "abc", "defg", "hijk" and the range
			// (1,2)–(2,3), the result is "fg\nhij".
			for( int line = range.Begin.Line; line <= range.End.Line && line < text.Length; line++ ) {
				int begin = line == range.Begin.Line ? Math.Min( range.Begin.Column, text[line].Length ) : 0;
				int end = line == range.End.Line ? Math.Min( range.End.Column, text[line].Length ) : text[line].Length;
				builder.Append( text[line], begin, Math.Max( 0, end - begin ) );
				if( line != range.End.Line ) builder.Append( '\n' );
			}
			return builder.ToString();
		}

		class SearchState
		{
			public readonly Finder Finder;
			public readonly bool Next;
			public int Index;
			/// <summary>
			/// False for the first file, so the finder starts from its caret; true after moving to
			/// another file.
			/// </summary>
			public bool FromEdge;
			public TextRange Range;
			/// <summary>
			/// Set once the search has announced a wait; see EndSearch.
			/// </summary>
			public bool Notified;
			public NoParamMethod Retry;
			object[] waited = new object[0];

			public SearchState( Finder finder, bool next, int index )
			{
				this.Finder = finder;
				this.Next = next;
				this.Index = index;
			}

			/// <summary>Which of the texts and diffs (null for none) are ready, one bit each.</summary>
			public static int ReadyBits( params object[] waited )
			{
				int bits = 0;
				for( int i = 0; i < waited.Length; i++ ) {
					var item = waited[i] as TextItem;
					var diff = waited[i] as TextDiff;
					// A null entry sets no bit. Item ready, left null, right not ready gives 1.
					if( ( item != null && item.IsReady ) || ( diff != null && diff.IsReady ) ) bits |= 1 << i;
				}
				return bits;
			}

			/// <summary>Retries when any of them becomes ready, or at once if one did since readyBefore.</summary>
			public void Hook( object[] waited, int readyBefore )
			{
				this.waited = waited;
				foreach( object o in waited ) {
					if( o is TextItem ) ( (TextItem)o ).ReadyTextEvent += this.OnReady;
					if( o is TextDiff ) ( (TextDiff)o ).ReadyDiffEvent += this.OnReady;
				}
				// Subscribing first and then comparing covers a ready event that fired between the
				// snapshot and the subscription.
				if( ReadyBits( waited ) != readyBefore ) this.Retry();
			}

			public void Unhook()
			{
				foreach( object o in this.waited ) {
					if( o is TextItem ) ( (TextItem)o ).ReadyTextEvent -= this.OnReady;
					if( o is TextDiff ) ( (TextDiff)o ).ReadyDiffEvent -= this.OnReady;
				}
				this.waited = new object[0];
			}

			void OnReady( object sender, EventArgs e )
			{
				this.Retry();
			}
		}

		#endregion

		readonly DataManager dataManager;
		readonly ISyncInvoke syncInvoke;
		readonly CaretManager caretManager;
		/// <summary>
		/// Each holds at least ViewCountMax entries after an Update; entries past viewCount are
		/// null.
		/// </summary>
		TextItem[] textSlots = new TextItem[0];
		TextDiff[] diffSlots = new TextDiff[0];
		int viewCountMax;
		int viewCount;
		int viewFirst;
		int activeViewIndex = -1;
		TextItem activeItem;
		TextItem activeItemNotified;
		int colorIndexEnd = 1;
		/// <summary>
		/// Valid only between BeforeReload and AfterReload.
		/// </summary>
		int reloadFirst;
		TextItem reloadActive;
		SearchState search;
	}
}
