using System;
using System.Windows.Forms;
using System.Drawing;

namespace QuaveZa.Forms
{
	/// <summary>
	/// <see cref="ListView"/> 関連のユーティリティ関数
	/// </summary>
	public static class ListViewUtility
	{
		/// <summary>
		/// <see cref="ListView.Items"/>に複数行追加します。
		/// </summary>
		/// <param name="control">対象</param>
		/// <param name="index">挿入するインデックス</param>
		/// <param name="items">行リスト</param>
		/// <exception cref="ArgumentNullException">
		/// <listheader><term>対象</term><description>理由</description></listheader>
		/// <item><term>control</term><description>null参照</description></item>
		/// <item><term>items</term><description>null参照</description></item>
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="index"/> が負または、挿入できない位置
		/// </exception>
		public static void Items_InsertRange( ListView control, int index, ListViewItem [] items )
		{
			if ( control == null ) { throw new ArgumentNullException( "control" ); }
			if ( index < 0 || control.Items.Count < index ) { throw new ArgumentOutOfRangeException( "index" ); }
			if ( items == null ) { throw new ArgumentNullException( "items" ); }

			// Appending at the end uses a single AddRange.
			if ( index == control.Items.Count ) {
				control.Items.AddRange( items );
				return;
			}

			using ( ListViewUtility.BeginUpdateScope( control ) ) {
				for ( int i = 0; i < items.Length; ++i ) {
					// Each item goes at index + i, so the inserted block keeps the order of items.
					control.Items.Insert( index + i, items[i] );
				}
			}
		}

		/// <summary>
		/// <see cref="ListView.Items"/>から複数の行を削除します。
		/// </summary>
		/// <param name="control">対象</param>
		/// <param name="range">削除する範囲</param>
		/// <exception cref="ArgumentNullException">
		/// <listheader><term>対象</term><description>理由</description></listheader>
		/// <item><term>control</term><description>null参照</description></item>
		/// </exception>
		/// <exception cref="ArgumentOutOfRangeException">
		/// <paramref name="range"/>が無効な値である場合。
		/// </exception>
		public static void Items_RemoveRange( ListView control, IntRange range )
		{
			if ( control == null ) { throw new ArgumentNullException( "control" ); }
			if ( range.IsValid( control.Items.Count ) == false ) { throw new ArgumentOutOfRangeException( "range" ); }

			// Removing the whole list uses a single Clear.
			if ( range.Index == 0 && control.Items.Count == range.Length ) {
				// 全部削除。
				control.Items.Clear();
				return;
			}

			using ( ListViewUtility.BeginUpdateScope( control ) ) {
				// Removal runs from the end backwards, so indices still to be removed do not
				// shift.
				for ( int pos = range.End - 1; range.Index <= pos; --pos ) {
					control.Items.RemoveAt( pos );
				}
			}
		}
		/// <summary>
		/// <see cref="ListView.BeginUpdate()"/> および <see cref="ListView.EndUpdate()"/> を<see cref="IDisposable">スコープ</see>で扱います。
		/// <para>using(ListViewUtility.BeginUpdateScope( xxxx )){ ～ }</para>
		/// </summary>
		public static IDisposable BeginUpdateScope( ListView control )
		{
			if ( control == null ) { throw new ArgumentNullException( "control" ); }

			control.BeginUpdate();
			// EndUpdate runs when the returned object is disposed. The BeginUpdate/EndUpdate pair
			// is balanced only if the caller disposes it.
			return new Disposable( delegate()
			{
				control.EndUpdate();
			} );
		}
		/// <summary>
		/// 選択されたインデックスを返します。
		/// </summary>
		/// <param name="control">対象</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="control"/> が無効な値である場合
		/// </exception>
		public static int GetSelectedIndex( ListView control )
		{
			if ( control == null ) { throw new ArgumentNullException( "control" ); }

			// Returns -1 both for no selection and for multiple selection.
			if ( 1 != control.SelectedIndices.Count ) return -1;
			return control.SelectedIndices[0];
		}

		/// <summary>
		/// 指定されたインデックスの行だけを選択します。
		/// </summary>
		/// <param name="control">対象</param>
		/// <param name="index">選択するインデックス。-1 の場合は選択を解除します。</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="control"/> が無効な値である場合
		/// </exception>
		public static void SetSelectedIndex( ListView control, int index )
		{
			if ( control == null ) { throw new ArgumentNullException( "control" ); }
			using ( ListViewUtility.BeginUpdateScope( control ) ) {
				// The handle is created before Selected and Focused are changed.
				control.CreateControl();
				for ( int i = 0; i < control.Items.Count; ++i ) {
					control.Items[i].Selected = false;
					control.Items[i].Focused = false;
				}
				if ( index != -1 ) {
					// Any index other than -1 must be within Items, or the indexer throws.
					control.Items[index].Selected = true;
					control.Items[index].Focused = true;
				}
			}
		}

		/// <summary>
		/// 次の行を選択します。
		/// </summary>
		/// <param name="control">対象</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="control"/> が無効な値である場合
		/// </exception>
		public static void SelectNextItem( ListView control )
		{
			if ( control == null ) { throw new ArgumentNullException( "control" ); }
			int index = GetSelectedIndex( control );
			// With no single selection the index is -1, so this selects row 0 when the list is not
			// empty.
			if ( index + 1 < control.Items.Count ) {
				SetSelectedIndex( control, index + 1 );
			}
		}

		/// <summary>
		/// 前の行を選択します。
		/// </summary>
		/// <param name="control">対象</param>
		/// <exception cref="ArgumentNullException">
		/// <paramref name="control"/> が無効な値である場合
		/// </exception>
		public static void SelectPrevItem( ListView control )
		{
			if ( control == null ) { throw new ArgumentNullException( "control" ); }
			int index = GetSelectedIndex( control );
			// With no single selection nothing happens.
			if ( index > 0 ) {
				SetSelectedIndex( control, index - 1 );
			}
		}

		/// <summary>
		/// <see cref="ListView"/>の項目へスムーズにスクロールします。
		/// </summary>
		/// <param name="control">対象</param>
		/// <param name="index">表示させたい項目のインデックス</param>
		/// <exception cref="ArgumentNullException"><paramref name="control"/>が無効な値である場合</exception>
		/// <exception cref="ArgumentOutOfRangeException"><paramref name="index"/>が無効な値である場合</exception>
		public static void EnsureVisibleAsScroll( ListView control, int index )
		{
			if ( control == null ) { throw new ArgumentNullException( "control" ); }
			if ( index < 0 || control.Items.Count <= index ) { throw new ArgumentOutOfRangeException( "index" ); }
			ListViewItem topItem = control.TopItem;
			// With no top item, fall back to the standard EnsureVisible.
			if ( topItem == null ) {
				control.EnsureVisible( index );
				return;
			}
			Rectangle itemBounds = control.GetItemRect( index );
			Rectangle topBounds = topItem.Bounds;
			// The item is made the top item only when it lies below the visible bottom or above
			// the top. An item already visible leaves the scroll position unchanged.
			if ( topBounds.Top + control.ClientSize.Height <= itemBounds.Bottom ) {
				control.TopItem = control.Items[index];
			} else if ( topItem.Bounds.Top >= itemBounds.Bottom ) {
				control.TopItem = control.Items[index];
			}
		}
	}
}
