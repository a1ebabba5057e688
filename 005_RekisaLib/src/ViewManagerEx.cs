/*
 * Keeps arrays of the TextItem and TextDiff objects currently shown by a ViewManager, updated from
 * its enable, move and disable events. Diff slot i sits between text slots i and i + 1.
 * GetBasePositionList uses those diffs to choose a starting row for each text so that matching
 * lines line up vertically. The constructor subscribes and sizes the arrays, and Dispose
 * unsubscribes and disposes the manager. Its own disabled events pass the removed item to
 * listeners after the slot is cleared.
 */
using System;
using System.Runtime.CompilerServices;

using RekisaLib.Text;
using RekisaLib.Diff;

namespace RekisaLib
{
	/// <summary>
	/// 1つ以上のTextItemを表示する座標系を管理するクラス。
	/// このインスタンスは1つのフォントで1つのSizeが分割出力で表示するときに使用する。
	/// また、この分割方法では、間にDiffViewを挿入して表示する。
	/// </summary>
	public class ViewManagerEx
	{
		ViewManager manager;

		/// <summary>
		/// The arrays only grow, and each slot stays null until the matching enabled event arrives.
		/// </summary>
		TextItem[] textList = new TextItem[0];
		TextDiff[] diffList = new TextDiff[0];

		public ViewManagerEx( ViewManager manager )
		{
			this.manager = manager;

			manager.ViewCountMaxChanged	+= new ViewManager.ViewCountChanged_EventHandler( manager_ViewCountMaxChanged );

			manager.TextViewEnabled		+= new ViewManager.NotifyTextView_EventHandler( manager_TextViewEnabled );
			manager.TextViewMoved		+= new ViewManager.ViewMoved_EventHandler		( manager_TextViewMoved );
			manager.TextViewDisabled	+= new ViewManager.ViewDisabled_EventHandler	( manager_TextViewDisabled );

			manager.DiffViewEnabled		+= new ViewManager.NotifyDiffView_EventHandler	( manager_DiffViewEnabled );
			manager.DiffViewMoved		+= new ViewManager.ViewMoved_EventHandler		( manager_DiffViewMoved );
			manager.DiffViewDisabled	+= new ViewManager.ViewDisabled_EventHandler	( manager_DiffViewDisabled );
			
			// Sizes the arrays for the manager's current maximum before any view event arrives.
			manager_ViewCountMaxChanged( manager.ViewCountMax );
		}

		/// <summary>
		/// このインスタンスが使用しているViewManagerを解放します。
		/// 解放されたViewManagerは、ViewCount==0になります。
		/// </summary>
		public void Dispose()
		{
			manager.ViewCountMaxChanged	-= new ViewManager.ViewCountChanged_EventHandler( manager_ViewCountMaxChanged );

			manager.TextViewEnabled		-= new ViewManager.NotifyTextView_EventHandler( manager_TextViewEnabled );
			manager.TextViewMoved		-= new ViewManager.ViewMoved_EventHandler		( manager_TextViewMoved );
			manager.TextViewDisabled	-= new ViewManager.ViewDisabled_EventHandler	( manager_TextViewDisabled );

			manager.DiffViewEnabled		-= new ViewManager.NotifyDiffView_EventHandler	( manager_DiffViewEnabled );
			manager.DiffViewMoved		-= new ViewManager.ViewMoved_EventHandler		( manager_DiffViewMoved );
			manager.DiffViewDisabled	-= new ViewManager.ViewDisabled_EventHandler	( manager_DiffViewDisabled );

			manager.Dispose();
		}

		/// <summary>
		/// このインスタンスが使用しているViewManagerインスタンスを取得します。
		/// </summary>
		public ViewManager ViewManager
		{
			get { return manager; }
		}

		/// <summary>
		/// 表示しているテキストの数を取得します。
		/// これは、ViewManager.ViewCountと同じです。
		/// </summary>
		public int ViewCount
		{
			get { return manager.ViewCount; }
		}

		/// <summary>
		/// 指定されたインデックスのTextItemインスタンスを取得します。
		/// </summary>
		/// <param name="index">インデックス</param>
		/// <returns>TextItemインスタンス</returns>
		public TextItem GetTextItem( int index )
		{
			return textList[index];
		}

		/// <summary>
		/// 指定されたインデックスのTextDiffインスタンスを取得します。
		/// </summary>
		/// <param name="index">インデックス</param>
		/// <returns>TextDiffインスタンス</returns>
		public TextDiff GetDiffItem( int index )
		{
			return diffList[index];
		}

		/// <summary>
		/// 指定されたインデックスのTextDiffインスタンスを取得します。
		/// 決められた引数が来たときはNULLを返します。
		/// </summary>
		/// <param name="index">インデックス</param>
		/// <returns>TextDiffインスタンス</returns>
		public TextDiff GetDiffItemEx( int index )
		{
			// Index -1 and the last shown view have no neighbouring diff on that side, so both
			// return null.
			if ( index == -1 || index == manager.ViewCount - 1 ) return null;

			return diffList[index];
		}

		/// <summary>
		/// 表示しているテキストの比較が終わっているか調べます。
		/// -1以外が返ったときは、次のフェーズに移行してください。
		/// </summary>
		/// <param name="posList">比較時の座標をセットした配列</param>
		/// <returns>全体の行数。失敗したときは-1。</returns>
		public int GetBasePositionList( int[] posList )
		{
			// Returns -1 when nothing is shown or while any adjacent diff is not ready. posList
			// needs one slot per shown view.
			if ( ViewCount <= 0 ) return -1;

			if ( ViewCount == 0 )
			{
				posList[0] = 0;
				return GetTextItem( 0 ).LineCount;
			}

			for ( int i = 0; i < ViewCount - 1; i++ )
			{
				if ( !GetDiffItem( i ).IsReady ) return -1;
			}

			int minY = 0;
			int maxY = 0;

			posList[0] = 0;

			// For each adjacent pair, sumDelta adds the right-minus-left offsets at both ends of
			// every segment between consecutive diff entries, so sumDelta / count / 2 is their
			// average offset. For example, entries at (left 0, right 0) and (left 5, right 8) add
			// (0+8)-(0+5) = 3.
			for ( int i = 0; i < ViewCount - 1; i++ )
			{
				DiffResult diff = GetDiffItem( i ).line;
				int count = diff.Count;

				int sumDelta = 0;
				int elemCount = 0;

				// When the first entry has no matching lines and the next entry starts at 0 on one
				// side, the first segment is counted with the next entry's offset at both ends.
				if ( diff[0].sameCount == 0 && count != 1 &&
					!( diff[1].leftPos != 0 && diff[1].rightPos != 0 ) ) 
				{
					elemCount++;
					sumDelta += ( diff[elemCount].rightPos ) * 2;
					sumDelta -= ( diff[elemCount].leftPos ) * 2;
				}

				for ( ; elemCount < count - 1; elemCount++ )
				{
					sumDelta += diff[elemCount].rightPos + diff[elemCount + 1].rightPos;
					sumDelta -= diff[elemCount].leftPos + diff[elemCount + 1].leftPos;
				}

				// When the last entry's matching lines reach the final position on both sides,
				// there is no trailing block and that segment is left out. Otherwise the last
				// entry's offset is counted twice as the closing segment.
				if ( diff[count].leftPos == diff[count - 1].leftPos + diff[count - 1].sameCount &&
					diff[count].rightPos == diff[count - 1].rightPos + diff[count - 1].sameCount )
				{
					// 最後に空きが入らないようにする
					count--;
				}
				else
				{
					sumDelta += ( diff[elemCount].rightPos ) * 2;
					sumDelta -= ( diff[elemCount].leftPos ) * 2;
				}

				// The next text starts at the previous text's row minus the average offset, using
				// integer division. For example, sumDelta 3 and count 1 give 0 - 1 = -1.
				posList[i + 1] = posList[i];
				if ( count != 0 )
				{
					posList[i + 1] -= sumDelta / count / 2;
				}

				minY = Math.Min( posList[i + 1], minY );
			}

			for ( int i = 0; i < ViewCount; i++ )
			{
				// maxY is the lowest bottom row over all texts before shifting.
				maxY = Math.Max( maxY, posList[i] + GetTextItem( i ).LineCount );
			}


			for ( int i = 0; i < ViewCount; i++ )
			{
				// Shifts every row so the highest text starts at 0. The return value is then the
				// total number of rows needed.
				posList[i] -= minY;
			}

			return maxY - minY;
		}

		event ViewManager.NotifyTextView_EventHandler textViewDisabled;

		/// <summary>
		/// TextViewが解放されたとき用のイベントです。
		/// </summary>
		public event ViewManager.NotifyTextView_EventHandler TextViewDisabled
		{
			// Synchronized add and remove lock on this instance while the handler list changes.
			[MethodImpl( MethodImplOptions.Synchronized )]
			add { textViewDisabled += value; }
			[MethodImpl( MethodImplOptions.Synchronized )]
			remove { textViewDisabled -= value; }
		}

		event ViewManager.NotifyDiffView_EventHandler diffViewDisabled;

		/// <summary>
		/// DiffViewが解放されたとき用のイベントです。
		/// </summary>
		public event ViewManager.NotifyDiffView_EventHandler DiffViewDisabled
		{
			[MethodImpl( MethodImplOptions.Synchronized )]
			add { diffViewDisabled += value; }
			[MethodImpl( MethodImplOptions.Synchronized )]
			remove { diffViewDisabled -= value; }
		}

		void manager_ViewCountMaxChanged( int count )
		{
			// The arrays never shrink; a smaller maximum keeps the existing slots.
			if ( count <= textList.Length ) return;

			TextItem[] textList2 = new TextItem[count];
			Array.Copy( textList, textList2, textList.Length );
			textList = textList2;

			// diffList gets count - 1 slots, one per adjacent pair of views.
			TextDiff[] diffList2 = new TextDiff[count - 1];
			Array.Copy( diffList, diffList2, diffList.Length );
			diffList = diffList2;
		}

		void manager_TextViewEnabled( int index, TextItem item )
		{
			textList[index] = item;
		}

		void manager_TextViewMoved( int src, int dest )
		{
			// The source slot is cleared so the item stays in only one slot.
			textList[dest] = textList[src];
			textList[src] = null;
		}

		void manager_TextViewDisabled( int index )
		{
			// The slot is cleared before listeners run, and they receive the index and the removed
			// item.
			TextItem item = textList[index];
			textList[index] = null;

			if ( textViewDisabled != null ) textViewDisabled( index, item );
		}

		void manager_DiffViewEnabled( int index, TextDiff item )
		{
			diffList[index] = item;
		}

		void manager_DiffViewMoved( int src, int dest )
		{
			diffList[dest] = diffList[src];
			diffList[src] = null;
		}

		void manager_DiffViewDisabled( int index )
		{
			TextDiff item = diffList[index];
			diffList[index] = null;

			if ( diffViewDisabled != null ) diffViewDisabled( index, item );
		}
	}
}
