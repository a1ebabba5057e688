/*
 * Keeps the most-recently-opened file list newest first and stores it in histories.xml under the
 * user directory. A named mutex, "RekisaHistory", guards the file across processes. Each public
 * operation holds a nested lock object: the outermost acquisition waits on the mutex and, for the
 * loading variant, rereads the file. When the outermost lock is released, the list is saved if it
 * changed, and then the mutex is released. GetLock lets a caller group several reads and changes
 * under one acquisition.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Windows.Forms;

using QuaveZa.IO;

using RekisaLib;
using RekisaLib.Utility;

namespace Rekisa {
	
	public class History {
		
		/// <summary>
		/// lockCount tracks nesting depth: only the change from 0 to 1 waits on the mutex, and only
		/// the change from 1 to 0 saves and releases it.
		/// </summary>
		private class SaveLock : IDisposable {
			
			protected History history;
			
			public SaveLock ( History history ) {
				
				this.history = history;
				
				if ( history.lockCount == 0 ) {
					history.historyFileLock.WaitOne ();
				}
				history.lockCount++;
			}
			
			public void Dispose () {
				history.lockCount--;
				if ( history.lockCount == 0 ) {
					// Saving happens before the mutex is released, so another process that
					// acquires it next reads the updated file.
					if ( history.update ) {
						history.Save ();
					}
					
					history.historyFileLock.ReleaseMutex ();
				}
			}
		}
		
		private class LoadSaveLock : SaveLock {
			
			public LoadSaveLock ( History history ) : base ( history ) {
				// After the base constructor, a count of 1 means this is the outermost lock.
				// Loading only then keeps a nested lock from replacing in-memory changes that are
				// not yet saved.
				if ( history.lockCount == 1 ) {
					history.Load ();
				}
			}
		}
		
		//// イベント //////////////////////////////////////
		
		public event EventHandler NotifyUpdate;
		
		//// メンバ変数 /////////////////////////////////////////
		
		private                  string                          historyFilePath;
		private                  Mutex                           historyFileLock;
		private                  int                             lockCount;
		private                  int                             maxHistoryCount;
		private                  List < OpenInfo >               items;
		private                  bool                            update;
		
		////////////////////////////////////////////////////////
		
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public History () {
			
			historyFilePath  = Path.Combine ( AppUtility.GetUserDirPath (), "histories.xml" );
			historyFileLock = new Mutex ( false, "RekisaHistory" );
			maxHistoryCount = 10;
			// Stays null until the first load, so the indexer and SetMenu depend on a LoadSaveLock
			// having run first.
			items           = null;
			lockCount       = 0;
			update          = false;
		}
		
		public OpenInfo this [int index] {
			get { return items[index]; }
		}
		
		public int MaxHistoryCount {
			set {
				maxHistoryCount = value;
				
				// Trims the oldest entries; with 12 items and a maximum of 10, RemoveRange(10, 2)
				// drops the last two. This path does not set update.
				if ( items != null && items.Count > maxHistoryCount ) {
					items.RemoveRange ( maxHistoryCount, items.Count - maxHistoryCount );
				}
			}
		}
		
		public void AddHistory ( OpenInfo item ) {
			
			using ( new LoadSaveLock ( this ) ) {
				// Removing any entry that is text-equal first means reopening a file moves it to
				// the front instead of duplicating it.
				RemoveHistory_Impl ( item );
				items.Insert ( 0, item );
				
				if ( items.Count > maxHistoryCount ) {
					items.RemoveRange ( maxHistoryCount, items.Count - maxHistoryCount );
				}
				
				update = true;
			}
			
			// Raised after the lock is disposed, so any save has already been written and the
			// mutex released.
			if ( NotifyUpdate != null ) NotifyUpdate ( this, EventArgs.Empty );
		}
		
		public void RemoveHistory ( OpenInfo info ) {
			using ( new LoadSaveLock ( this ) ) {
				RemoveHistory_Impl ( info );
			}
			if ( NotifyUpdate != null ) NotifyUpdate ( this, EventArgs.Empty );
		}
		
		public void Clear () {
			// Uses SaveLock without loading, and marks update even when the list was null, so an
			// empty list is written when the lock is released. No NotifyUpdate is raised.
			using ( new SaveLock ( this ) ) {
				if ( items == null ) {
					items = new List < OpenInfo > ();
					update = true;
				} else if ( items.Count != 0 ) {
					items.Clear ();
					update = true;
				}
			}
		}
		
		public void SetMenu ( Menu.MenuItemCollection menus, EventHandler onClick ) {
			
			// 履歴を読み込むためにロックだけしておく
			new LoadSaveLock ( this ).Dispose ();
			
			menus.Clear ();
			
			if ( items.Count == 0 ) {
				// 表示
				MenuItem item = new MenuItem ( "最近使用したファイルはありません。" );
				item.Enabled = false;
				menus.Add ( item );
				
			} else {
				// 履歴を登録
				for ( int i = 0; i < items.Count; i++ ) {
					// Each entry gets a keyboard access-key prefix based on its position.
					MenuItem item = new MenuItem ( Int_to_ShortcutString ( i ) + this[i].Title, onClick );
					menus.Add ( item );
				}
			}
		}
		
		/// <summary>
		/// The caller must dispose the returned lock; while it is held, nested operations neither
		/// reload nor save.
		/// </summary>
		public IDisposable GetLock () {
			return new LoadSaveLock ( this );
		}
		
		private void Load () {
			
			items = new List < OpenInfo > ();
			IOUtility.LoadFrom ( historyFilePath, ref items );
			
			// The in-memory list now matches the file, so there is nothing pending to save.
			update = false;
		}
		
		private void Save () {
			
			IOUtility.SaveTo ( items, historyFilePath );
			
			update = false;
		}
		
		private void RemoveHistory_Impl ( OpenInfo info ) {
			for ( int i = 0; i < items.Count; i++ ) {
				if ( this[i].Text_EqualTo ( info ) ) {
					items.RemoveAt ( i );
					update = true;
					return;
				}
			}
		}
		
		/// <summary>
		/// Maps a position to an access-key prefix: 0 gives "&amp;1 ", 8 gives "&amp;9 ", 9 gives
		/// "&amp;0 ", 10 gives "&amp;A ", and 35 gives "&amp;Z ". Any position from 36 on gets no
		/// prefix.
		/// </summary>
		private String Int_to_ShortcutString ( int n ) {
			
			if ( n < 9 ) {
				return "&" + ( n + 1 ) + " ";
				
			} else if ( n == 9 ) {
				return "&0 ";
				
			} else if ( 10 <= n && n < 36 ) {
				return "&" + (char)( 'A' + ( n - 10 ) ) + " ";
				
			} else {
				return "";
			}
		}
		
	}
	
}
