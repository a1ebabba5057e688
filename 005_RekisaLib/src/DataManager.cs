/*
 * Holds an ordered sequence of texts with a diff between each neighbouring pair, stored in one
 * list as item, diff, item, and so on, and prepares them on a background thread. Insert, Remove
 * and Reload edit the list under a lock, shift the indices tracked in indexList, reset the
 * preparation cursor and wake the thread. The thread picks one unready item or diff at a time,
 * first inside the view and then in rings up to readyRange outside it. It runs that job outside
 * the lock and releases results that fall outside the view widened by cacheRange. A failing text
 * item halts the thread until FixError removes it, and TemporaryReady blocks until a given range
 * is prepared.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Threading;
using RekisaLib.Diff;
using RekisaLib.Text;

namespace RekisaLib{
	public class DataManager : IDisposable{
		#region Constructor/Destructor

		// コンストラクタ
		public DataManager(){
			// Five tracked indices share one array so Insert can shift them together: view begin
			// and end, the two job indices, and the error item.
			indexList			= new int[5];
			readyRange			= 2;
			cacheRange			= 5;
			isDispose			= false;
			errorItem			= -1;
			
			ClearValues();
			
			internalEvent		= new AutoResetEvent( false );
			// The thread is only created here; Start must be called before anything is prepared.
			internalThread			= new Thread( new ThreadStart( InternalThreadHandler ) );
			internalThread.Priority	= ThreadPriority.BelowNormal;
		}

		// デストラクタ by Dispose
		public void Dispose(){

			// 内部スレッドを終了
			isDispose = true;
			// Only signals the thread; it exits when it next checks isDispose, which happens after
			// any running job finishes.
			internalEvent.Set();
		}

		#endregion
		#region Public Member

		public int Count{
			// Items sit at even list positions and diffs at odd ones, so 3 items plus 2 diffs give
			// (5 + 1) / 2 = 3, and an empty list gives 0.
			get{ return(itemList.Count + 1) / 2; }
		}
		
		// 内部スレッドを開始する
		public void Start(){
			internalThread.Start();
		}

		// テキストの挿入
		public void Insert( int index, TextItem[] text, TextDiff[] diff ){
			// Expects a non-empty text array, with diff holding text.Length - 1 entries for the
			// gaps between the new items.
			lock( this ) {
			
				int count = Count;
				
				// list の作成

				// 挿入箇所によっては回避診断を挿入する必要がない
				int added = 0;
				object[] list;
				// Appending after existing items needs a leading slot for the diff that joins the
				// old last item to the first new one. Inserting before an item needs a trailing
				// diff that joins the last new item to it. Example: for T0 D0 T1, inserting two
				// items at index 2 builds [null, T, D, T] and places it at position 3.
				if( index == count ){
					if( index != 0 ){
						added = 1;
					}
					list = new object[ text.Length * 2 - 1 + added ];
				} else {
					list = new object[ text.Length * 2 ];
				}
				
				// items
				for( int i = 0; i < text.Length; i++ ){
					list[i * 2 + added] = text[i];
				}
				// diffs
				for( int i = 0; i < diff.Length; i++ ){
					list[i * 2 + 1 + added] = diff[i];
				}
				// 空の差分データ
				if( index != count){
					list[text.Length * 2 - 1] = new TextDiff();
				}

				// 挿入
				itemList.InsertRange( index * 2 - added, list );
				
				// 挿入位置より後のものを修正
				if( index != 0 ){
					// The diff before the insertion point now joins different items, so it is
					// replaced by an empty one; in the append case this also fills the null slot.
					itemList[index * 2 - 1] = new TextDiff();
				}
				for( int i = 0; i < indexList.Length; i++ ){
					// An index equal to the insertion point moves too, so a view that starts at
					// index ends up after the new texts.
					if( index <= indexList[i] ){						
						indexList[i] += text.Length;
					}
				}
				ResetReadyState( true );
			}
			if( AfterInsert != null ){
				AfterInsert( index, text.Length );
			}
		}
		public void Insert( int index, TextItem[] text ){
			if( text.Length != 0 ){
				// Fills each gap with an empty diff; an empty text array inserts nothing and
				// raises no event.
				TextDiff[] diff =  new TextDiff[text.Length - 1];
				for( int i = 0; i < diff.Length; i++ ){
					diff[i] = new TextDiff();
				}
				Insert( index, text, diff );
			}
		}
		public void Append( TextItem[] text ){
			Insert( Count, text );
		}

		// クリア
		public void Clear(){
			int length = Count;
			if( length == 0 ){
				return;
			}
			if( BeforeRemove != null ){
				BeforeRemove( 0, length);
			}
			lock( this ){
				itemList.Clear();
				ClearValues();
			}
			if( AfterRemove != null ){
				AfterRemove( 0, length );
			}
			GC.Collect();
		}
		
		// 削除
		public void Remove( int index, int length ){
			if( length == 0 ) {
				return;
			}
			if( BeforeRemove != null ){
				BeforeRemove( index, length );
			}
			
			lock( this ){

				// 最終位置
				int end = index + length;

				// ビュー範囲の調整
				if( viewBegin > index ){
					if( viewBegin < end ){
						viewBegin = index;
					} else {
						viewBegin -= length;
					}
				}
				if( viewEnd > index ){
					if( viewEnd <= end ){
						viewEnd = index;
					} else {
						viewEnd -= length;
					}
				}
									
				// テキスト情報の調整
				for( int i = 2; i < indexList.Length; i++ ){
					if( index <= indexList[i] ){
						if( end <= indexList[i] ){
							indexList[i] -= length;
						} else {
							indexList[i] = -1;
						}
					}
				}
			
				// 項目の削除
				int index_item = index * 2;
				// Each removed item takes the diff that follows it.
				int length_item = length * 2;
				
				// 削除
				if( end == Count ){
					// The tail has no diff after its last item. Removing everything drops one
					// slot; otherwise removal starts one slot earlier, at the diff before index.
					// Example: for T0 D0 T1 D1 T2, Remove(1,2) removes positions 1 to 4.
					if( index == 0 ){
						length_item--;
					} else {
						index_item--;
					}
				} else {
					if( index != 0 ){
						// The surviving diff before index now joins index - 1 to a different item,
						// so it is emptied.
						itemList[index * 2 - 1] = new TextDiff();
					}
				}
				itemList.RemoveRange( index_item, length_item );
				
				// 準備完了状態を元に戻す
				ResetReadyState( true );
			}

			// ModifyItem イベントの実行
			if( AfterRemove != null ){
				AfterRemove( index, length );
			}
		}

		// 再構築
		// キャレットブロックは除外される
		public void Reload( int index, int length ){
			if( BeforeReload != null ){
				BeforeReload( index, length );
			}
			// The same TextItem objects are released and inserted again, with fresh empty diffs
			// between them.
			TextItem[] text = new TextItem[length];
			for( int i = 0; i < length; i++ ){
				text[i] = GetTextItem( index + i );
			}
			// Remove and Insert both shift the view, so the original bounds are saved and restored
			// afterwards.
			int tempBegin = viewBegin;
			int tempEnd = viewEnd;
			Remove( index, length );
			foreach( TextItem text_i in text ){
				text_i.Release();
			}
			Insert( index, text );
			SetViewRange( tempBegin, tempEnd - tempBegin );
			if( AfterReload != null ){
				AfterReload( index, length );
			}
		}
		public void UpdateAll(){
			for( int i = 0; i < Count; i++ ){
				TextItem ti = GetTextItem( i );
				if( ti.IsReady && ti.IsObsolete ){
					Reload( i, 1 );
				}
			}
		}

		// アイテムの取得
		public TextDiff GetDiffItem( int n ){
			return (TextDiff)itemList[n * 2 + 1];
		}
		public TextDiff GetDiffItemEx( int n ){
			// There is no diff before the first item or after the last one, so these indices give
			// null.
			if( n == -1 || n == Count - 1 ){
				return null;
			} else {
				return GetDiffItem( n );
			}
		}
		public TextItem GetTextItem( int n ){
		 	return (TextItem)itemList[n * 2];
		}

		// テキストの表示位置・表示長の設定
		public void SetViewRange( int index, int length ){
			SetViewRange( index, length, true );
		}
		private void SetViewRange( int index, int length, bool release ){
			
			// 終端
			int begin = index;
			int end = index + length;

			// 既に同じ値なら戻る
			if( begin == viewBegin && end == viewEnd ){
				return;
			}

			// データ破棄
			lock( this ){
				if( release ){
					// Releases the parts of the old cache window that lie before and after the new
					// one.
					ReleaseData( viewBegin - cacheRange, viewEnd + cacheRange, begin - cacheRange, end + cacheRange );
				}
				viewBegin = begin;
				viewEnd = end;
				ResetReadyState( true );
			}
		}
		public void SetReadyRange( int readyRange, int cacheRange ){
			
			// Keeping cacheRange at least readyRange means items prepared in the outer rings stay
			// inside the cache window and are not released by CheckReadyData.
			if( cacheRange < readyRange ){
				cacheRange = readyRange;
			}
			
			// 既に同じ値なら戻る
			if( readyRange == this.readyRange && cacheRange == this.cacheRange ){
				return;
			}
			
			// データ破棄
			lock( this ){
				// The old cacheRange measures the old window and the new cacheRange measures the
				// new one.
				ReleaseData( viewBegin - this.cacheRange, viewEnd + this.cacheRange, viewBegin - cacheRange, viewEnd + cacheRange );
				this.readyRange = readyRange;
				this.cacheRange = cacheRange;
				ResetReadyState( true );
			}
		}
		
		// ビュー範囲を一時的に変更して準備完了まで同期実行 by FixManager
		public bool TemporaryReady( int index, int length ){

			int tempBegin = viewBegin;
			int tempEnd = viewEnd;

			// The background thread sets this after each job and on an error, which wakes the
			// check loop below.
			workProcessEvent = new AutoResetEvent( false );
			SetViewRange( index, length, false );

			while( true ){
				bool isReadyAll = true;
				for( int i = 0; i < length; i++ ){
					if( !GetTextItem( index + i ).IsReady ){
						isReadyAll = false;
						break;
					}
				}
				for( int i = 0; i < length - 1; i++ ){
					if( !GetDiffItem( index + i ).IsReady ){
						isReadyAll = false;
						break;
					}
				}
				// Also stops on any pending error item, even one outside this range.
				if( isReadyAll || errorItem != -1 ){
					break;
				}
				workProcessEvent.WaitOne();
			}

			workProcessEvent = null;
			// Restores the view without releasing, so the texts just prepared stay loaded.
			SetViewRange( tempBegin, tempEnd - tempBegin, false );

			return errorItem == -1;
		}

		// エラーの対処
		public void FixError(){
			lock( this ){
				int index = errorItem;
				if( index != -1 ){
					// Monitor locks are re-entrant, so calling Remove while holding the lock does
					// not deadlock; Remove itself already resets errorItem because it lies in the
					// removed range.
					Remove( index, 1 );
					errorItem = -1;
				}
				// Wakes the background thread from its wait in ProcessError.
				internalEvent.Set();
			}
		}

		// エラー情報の取得
		public string PopErrorMessage(){
			lock( this ){
				if( errorMessageQueue.Count == 0 ){
					return null;
				}
				return errorMessageQueue.Dequeue();
			}
		}

		// イベントが呼ばれたときの処理
		public delegate void ModifyItem_EventHandler( int index, int length );
		public event ModifyItem_EventHandler AfterInsert;
		public event ModifyItem_EventHandler BeforeRemove;
		public event ModifyItem_EventHandler AfterRemove;
		public event ModifyItem_EventHandler BeforeReload;
		public event ModifyItem_EventHandler AfterReload;
		public event NoParamMethod ErrorOccured;

		#endregion
		#region Private Member

		// メンバ変数
		private List<object> itemList = new List<object>();
		private Queue<string> errorMessageQueue = new Queue<string>();

		// インデックスのリスト
		private int viewBegin {
			get { return indexList[0]; }
			set { indexList[0] = value; }
		}
		private int viewEnd {
			get { return indexList[1]; }
			set { indexList[1] = value; }
		}
		private int itemWorkIndex {
			get { return itemWorkIndex1; }
			// Setting both job indices to the same value marks a text item job, while a diff job
			// stores index and index + 1; ProcessError and CheckReadyData tell the two kinds apart
			// this way.
			set { itemWorkIndex1 = itemWorkIndex2 = value; }
		}
		private int itemWorkIndex1 {
			get { return indexList[2]; }
			set { indexList[2] = value; }
		}
		private int itemWorkIndex2 {
			get { return indexList[3]; }
			set { indexList[3] = value; }
		}
		private int errorItem {
			get { return indexList[4]; }
			set { indexList[4] = value; }
		}
		private int[] indexList;

		// データ配置の設定
		private int readyRange;
		private int cacheRange;
		
		private bool isDispose;

		// データ配置の備蓄状態
		private bool readyInView;
		/// <summary>
		/// While readyInView is set this counts pairs done from viewBegin; after that it counts
		/// rings done outside the view.
		/// </summary>
		private int readyPos;

		// 内部スレッド
		private Thread internalThread;
		private AutoResetEvent internalEvent;
		private AutoResetEvent workProcessEvent;
		
		// メンバ変数の初期化
		private void ClearValues(){
			for( int i = 0; i < indexList.Length; i++ ){
				indexList[i] = -1;
			}
			viewBegin			= 0;
			viewEnd				= 0;
			// No wake here, because the constructor calls this before internalEvent exists.
			ResetReadyState( false );
		}

		// 範囲判定
		private bool IsInCacheRange( int index ){
			// The cache window is the view widened by cacheRange on each side, with an exclusive
			// end.
			return viewBegin - cacheRange <= index && index < viewEnd + cacheRange;
		}

		private void ResetReadyState( bool awake ){
			lock( this ) {
				// Restarts the scan at the start of the view, so after an edit the work nearest
				// the view is done first.
				readyInView = true;
				readyPos = 0;
				if( awake ){
					internalEvent.Set();
				}
			}
		}

		// 内部スレッドの関数
		private void InternalThreadHandler(){
			while( true ){
				if( isDispose ){
					return;
				}
				// At most one job runs per pass, so disposal and view changes are noticed between
				// jobs.
				bool workOne = ReadyOne();

				// TemporaryReady の中断・終了
				AutoResetEvent processEvent = workProcessEvent;
				if( processEvent != null ){
					processEvent.Set();
				}

				// 待機
				if( !workOne ){
					// Only when no work is left does the thread collect and sleep, until an edit,
					// a view change, FixError or Dispose signals it.
					GC.Collect();
					internalEvent.WaitOne();
				}
			}
		}

		// 一つ準備
		// Ready() した場合は true を返す
		private bool ReadyOne(){
			NoParamMethod work = null;
			lock( this ){
				if( readyInView ){
					work = GetReadyMethod_InView();
					if( work == null ){
						readyInView = false;
						readyPos = 0;
					}
				}
				if( !readyInView ){
					work = GetReadyMethod_OutView();
				}
			}
			// The job runs outside the lock so edits can proceed meanwhile; those edits shift the
			// job indices, and CheckReadyData relies on that.
			if( work != null ){
				try {
					work();
				} catch( Exception fe ) {
					// ProcessError blocks until the error is fixed or the manager is disposed.
					ProcessError( fe );
					return true;
				}
				CheckReadyData();
				return true;
			}

			return false;
		}

		// エラー処理
		private void ProcessError( Exception e ) {
			lock( this ) {

				// エラー発生位置の決定
				// Insert はエラーを起こさない
				if( itemWorkIndex1 != -1 && itemWorkIndex1 == itemWorkIndex2 ){
					errorItem = itemWorkIndex1;
				}

				// エラーを出す
				errorMessageQueue.Enqueue( e.Message );

				// エラーを外部に伝える
				if( ErrorOccured != null ){
					ErrorOccured();
				}
			}

			// Wakes a waiting TemporaryReady, which then sees errorItem and returns false.
			AutoResetEvent processEvent = workProcessEvent;
			if( processEvent != null ){
				processEvent.Set();
			}

			// エラー対処されるまで待つ
			while( errorItem != -1 && !isDispose ){
				internalEvent.WaitOne();
			}
		}

		// データの破棄
		private void CheckReadyData(){
			lock( this ){
				// The view may have moved while the job ran, so a result now outside the cache
				// window is released at once. A job removed meanwhile has index -1, and a diff job
				// split by an insert no longer has adjacent indices, so both cases are skipped.
				if( itemWorkIndex1 != -1 ){
					if( itemWorkIndex1 == itemWorkIndex2 ){
						if( !IsInCacheRange( itemWorkIndex ) ){
							GetTextItem( itemWorkIndex ).Release();
						}
					} else if( itemWorkIndex1 + 1 == itemWorkIndex2 && itemWorkIndex1 != -1 ){
						if( !IsInCacheRange( itemWorkIndex1) || !IsInCacheRange( itemWorkIndex2) ){					
							ReleaseDiff( itemWorkIndex1 );
						}
					}
				}
			}
		}

		// 今見えている範囲の結果の取得
		private NoParamMethod GetReadyMethod_InView(){
			// Example: view [3,6) is checked in the order T3, T4, D3, T5, D4; readyPos advances
			// only after the next item and the diff leading to it are ready.
			if( viewBegin + readyPos >= viewEnd ){
				return null;
			}

			if( !GetTextItem( readyPos + viewBegin ).IsReady ){

				return GetItemWorkMethod( viewBegin + readyPos );
			}

			while( true ){
				if( viewBegin + readyPos + 1 >= viewEnd ){
					break;
				}

				if( !GetTextItem( viewBegin + readyPos + 1 ).IsReady ){
					return GetItemWorkMethod( viewBegin + readyPos + 1 );				}

				if( !GetDiffItem( viewBegin + readyPos ).IsReady ){
					return GetDiffWorkMethod( viewBegin + readyPos );
				}

				readyPos++;
			}
			return null;
		}
		private NoParamMethod GetReadyMethod_OutView(){
			// Rings extend as far as the longer side has items, capped at readyRange. Example:
			// Count 10, view [4,6) and readyRange 2 give two rings, T3 D3 T6 D5 and then T2 D2 T7
			// D6.
			int end = Math.Min( Math.Max( viewBegin, Count - viewEnd ), readyRange );

			while( readyPos < end ){

				int index = viewBegin - readyPos - 1;
				if( index >= 0 ){

					if( !GetTextItem( index ).IsReady ){
						return GetItemWorkMethod( index );
					}
					// Prepares the diff toward the view side; it is skipped when the view is
					// empty.
					if( index + 1 < viewEnd ){
						if( !GetDiffItem( index ).IsReady ){
							return GetDiffWorkMethod( index );
						}
					}
				}
				
				index = viewEnd + readyPos;
				if( index < Count ){
				
					if( !GetTextItem( index ).IsReady ){
						return GetItemWorkMethod( index );
					}
					if( index != 0 ){
						if( !GetDiffItem( index-1 ).IsReady ){
							return GetDiffWorkMethod( index-1 );
						}
					}
				}

				readyPos++;
			}

			return null;
		}
		private NoParamMethod GetItemWorkMethod( int index ){
			itemWorkIndex = index;
			return new NoParamMethod( GetTextItem( index ).Ready );
		}
		private NoParamMethod GetDiffWorkMethod( int index ){
			itemWorkIndex1 = index;
			itemWorkIndex2 = index + 1;
			// The diff and both items are captured now, under the lock, so the job uses these
			// objects even if the list changes before it runs.
			ReadyDiffMethod instance =
				new ReadyDiffMethod(
					GetDiffItem( index ),
					GetTextItem( index ),
					GetTextItem( index + 1 )
				);
			return new NoParamMethod( instance.Execute );
		}
		private class ReadyDiffMethod {
			private TextDiff diff;
			private TextItem left;
			private TextItem right;
			public ReadyDiffMethod( TextDiff diff, TextItem left, TextItem right ){
				this.diff = diff;
				this.left = left;
				this.right = right;
			}
			public void Execute(){
				diff.Set( left, right );
			}
		}

		// データの破棄
		private void ReleaseData( int begin, int end ){
			// Bounds are clamped to the list, and an empty range does nothing.
			if( begin < 0 ){
				begin = 0;
			}
			if( end > Count ){
				end = Count;
			}
			if( begin >= end ){
				return;
			}
			for( int i = begin; i < end; i++ ){
				GetTextItem( i ).Release();
			}
			// The diff range is widened by one on the left to include the diff into begin, and
			// stops before the last item, which has no following diff. Example: Count 10 with
			// (2,5) releases T2 to T4 and checks D1 to D4.
			if( begin != 0 ){
				begin--;
			}
			if( end == Count ){
				end--;
			}
			for( int i = begin; i < end; i++){
				// A diff is kept only while both of its items are ready.
				if( !GetTextItem( i ).IsReady || !GetTextItem( i + 1 ).IsReady ){
					if( GetDiffItem( i ).IsReady ){
						ReleaseDiff( i );
					}
				}
			}
		}
		private void ReleaseData( int oldBegin, int oldEnd, int newBegin, int newEnd ){
			ReleaseData( oldBegin, newBegin );
			ReleaseData( newEnd, oldEnd );
		}

		// 差異情報の破棄
		private void ReleaseDiff( int index ){
			// The slot receives a new empty diff instead of the old object being changed.
			itemList[index * 2 + 1] = new TextDiff();
		}

		// アサート
		[Conditional( "DEBUG" )]
		private void DebugAssert_ValidViewRange(){}
		/// <summary>
		/// Because of the Conditional attribute, calls to these methods are compiled only when
		/// DEBUG is defined.
		/// </summary>
		[Conditional( "DEBUG" )]
		public void DebugAssert_ValidRange(int index, int length){}
		
		#endregion
	}
}
