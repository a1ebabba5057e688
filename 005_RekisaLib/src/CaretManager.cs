/*
 * Propagates the caret of one text across a chain of texts held by a DataManager, mapping it
 * through the diff between each neighbouring pair. Starting from SyncBase, SyncToLeft walks down
 * to SyncBegin and SyncToRight up to SyncEnd - 1. Each walk stops at the first diff that is not
 * ready and remembers where it stopped. When that diff's ReadyDiffEvent fires, the work is posted
 * through the ISyncInvoke and both walks resume from their saved indices. Changing the base or the
 * range cancels any pending wait and restarts both walks from the base.
 */
using System;

using RekisaLib.Diff;
using RekisaLib.Text;

namespace RekisaLib
{
	public class CaretManager: System.IDisposable
	{
		// public	

		public CaretManager( DataManager manager, ISyncInvoke syncInvoke )
		{
			this.manager = manager;
			this.syncInvoke = syncInvoke;
			syncIndex = 0;
			syncLength = 0;
			syncBase = -1;

			ClearWaitState();

			waitForReadyDiff_Left = null;
			waitForReadyDiff_Right = null;
		}

		public void Dispose()
		{
			ClearWaitState();
		}


		/// <summary>
		/// Raised after every sync pass, including passes that stopped at an unready diff.
		/// </summary>
		public event NoParamMethod CaretSyncFinished;


		// 同期の基準テキストの index
		public int SyncBase
		{
			get
			{
				return syncBase;
			}
			set
			{
				// 値を変更し、同期を中止
				syncBase = value;
				ClearWaitState();
			}
		}

		public int SyncBegin
		{
			get
			{
				return syncIndex;
			}
		}

		public int SyncEnd
		{
			get
			{
				return syncIndex + syncLength;
			}
		}

		public void SetSyncRange( int index, int length )
		{
			syncIndex = index;
			syncLength = length;
			ClearWaitState();
		}

		public void SyncCaret()
		{
			ClearWaitState();
			SyncToLeft();
			SyncToRight();
			if ( CaretSyncFinished != null )
			{
				CaretSyncFinished();
			}
		}

		// private

		// 同期状態のクリア
		private void ClearWaitState()
		{
			ClearDiffNotify();
			nextSyncIndex_Left = syncBase;
			nextSyncIndex_Right = syncBase;
		}

		private void ClearDiffNotify()
		{
			if (waitForReadyDiff_Left != null)
			{
				waitForReadyDiff_Left.ReadyDiffEvent -= OnDiffReady;
				waitForReadyDiff_Left = null;
			}
			if (waitForReadyDiff_Right != null)
			{
				waitForReadyDiff_Right.ReadyDiffEvent -= OnDiffReady;
				waitForReadyDiff_Right = null;
			}			
		}

		private void OnDiffReady(object sender, EventArgs args )
		{
			// Posted through syncInvoke so the caret update runs on the thread syncInvoke targets,
			// not on the thread that raised the event.
			syncInvoke.BeginInvoke(new EventHandler(OnDiffReady_Impl), new object[] {sender, args});
		}

		private void OnDiffReady_Impl(object sender, EventArgs args)
		{
			// Drops both pending subscriptions before resuming; a walk that meets another unready
			// diff subscribes again.
			ClearDiffNotify();
			SyncToLeft();
			SyncToRight();
			if (CaretSyncFinished != null)
			{
				CaretSyncFinished();
			}
		}

		// 左へ同期
		private void SyncToLeft()
		{
			int i = nextSyncIndex_Left;
			for (; i > syncIndex; i--)
			{
				// テキストを取得
				TextItem item_left = manager.GetTextItem(i - 1);
				TextItem item_right = manager.GetTextItem(i);

				// 変更を判定
				TextDiff diff;
				// Skips a pair whose caret was already carried across in either direction: the
				// left item's cached CaretRight equals the right caret, or the right item's cached
				// CaretLeft equals the left caret.
				if (item_left.CaretRight != item_right.CaretState.Range.Range
						&& item_right.CaretLeft != item_left.CaretState.Range.Range)
				{
					diff = manager.GetDiffItem(i - 1);
					if (diff.IsReady == false)
					{
						diff.ReadyDiffEvent += OnDiffReady;
						waitForReadyDiff_Left = diff;
						// Leaves i at this pair, so the next call restarts here and does not
						// revisit pairs nearer the base.
						break;
					}


					// キャレットを移動
					CaretState state_left = item_right.CaretState;
					// Caching the mapped range in CaretLeft lets the test above recognise this
					// pair as synced on a later pass.
					item_right.CaretLeft = diff.RightToLeft(state_left.Range.Range);
					state_left.Range = TextRangeEx.Make(item_right.CaretLeft);
					item_left.CaretState = state_left;
				}
			}
			nextSyncIndex_Left = i;
		}

		// 右へ同期
		private void SyncToRight()
		{
			int i = nextSyncIndex_Right;
			// The last pair handled is (SyncEnd - 2, SyncEnd - 1), so SyncEnd is exclusive.
			for (; i < syncIndex + syncLength - 1; i++)
			{
				// テキストを取得
				TextItem item_left = manager.GetTextItem(i);
				TextItem item_right = manager.GetTextItem(i + 1);

				// 変更を判定
				TextDiff diff;
				if (item_left.CaretRight != item_right.CaretState.Range.Range
						&& item_right.CaretLeft != item_left.CaretState.Range.Range)
				{
					diff = manager.GetDiffItem(i);
					if (diff.IsReady == false)
					{
						diff.ReadyDiffEvent += OnDiffReady;
						waitForReadyDiff_Right = diff;
						break;
					}

					// キャレットを移動
					CaretState state_right = item_left.CaretState;
					item_left.CaretRight = diff.LeftToRight(state_right.Range.Range);
					state_right.Range = TextRangeEx.Make(item_left.CaretRight);
					item_right.CaretState = state_right;
				}
			}
			nextSyncIndex_Right = i;
		}

		DataManager manager;

		int nextSyncIndex_Left;
		TextDiff waitForReadyDiff_Left;

		int nextSyncIndex_Right;
		TextDiff waitForReadyDiff_Right;

		int syncIndex;
		int syncLength;
		int syncBase;
 
		ISyncInvoke syncInvoke;
	}
}
