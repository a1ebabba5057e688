/*
 * Keeps a list in a gap buffer. Elements before the cursor sit at the start of the array, the rest
 * sit just below end, and the free slots between them form the gap; slots after end are spare
 * margin. Inserts and removes move the gap to the edit point and grow or shrink it in place, so
 * runs of edits at one spot avoid shifting the whole list. Reserve and ReserveEnd choose between
 * shifting the cursor, relocating the tail and reallocating. Virtual hooks are applied to every
 * value or block that crosses between head and tail, and by default they change nothing.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

namespace QuaveZa.Collections
{
	/// <summary>
	/// 隙間付き可変長配列。
	/// カーソル位置を挿入/削除しつつ、隙間を移動させて副次的にListへの操作を行う。
	/// ReadOnlyではない。
	/// </summary>
	/// <typeparam name="T">対象の型。</typeparam>
	public class GapBuffer<T>
		: ListBase<T>
	{
		const int ReserveCount = 128;

		/// <summary>
		/// AssertValid checks the invariant 0 &lt;= cursor &lt;= count &lt;= end &lt;=
		/// array.Length. Logical index i below cursor is array[i]; from cursor on it is array[end -
		/// count + i], so the gap holds end - count slots.
		/// </summary>
		protected int count;
		protected int cursor;
		protected int end;
		protected T[] array = EmptyArray<T>.Instance;

		public GapBuffer()
		{
		}
		public GapBuffer(IEnumerable<T> collection)
		{
			AddRange(collection);
		}
		public GapBuffer(int capacity)
		{
			Capacity = capacity;
		}

		public override int Count { get { return count; } }
		public override bool IsReadOnly { get { return false; } }

		/// <summary>
		/// 使用可能なItemの数。
		/// </summary>
		public int Capacity
		{
			get
			{
				return array.Length;
			}
			set
			{
				if (value < count) throw new ArgumentOutOfRangeException("value");
				if (value == array.Length) return;
				// Keeps the cursor and splits the extra space, value - count, between gap and
				// trailing margin, so the new length is exactly value.
				Allocate(cursor, value - count);
				AssertValid();
			}
		}

		/// <summary>
		/// カーソル位置。カーソル位置でAdd/Removeを行う。
		/// </summary>
		/// <remarks>
		/// カーソル位置のソースを存在すると見なし、
		/// Insert前に後続メソッドでバラバラの場所でInsert/RemoveするとおかしくなるためCursorを設定してから。
		/// </remarks>
		public int Cursor
		{
			get
			{
				return cursor;
			}
			set
			{
				if (value < 0 || count < value) throw new ArgumentOutOfRangeException("value");
				if (value == cursor) return;

				// Moving right pulls the next tail elements into the head; moving left pushes head
				// elements into the tail. For example, with count 5, end 8 and cursor 2, moving
				// the cursor to 4 copies array[5..7) to array[2..4).
				if (cursor < value)
					TailToHead(array, end - count + cursor, array, cursor, value - cursor);
				else
					HeadToTail(array, value, array, end - count + value, cursor - value);
				cursor = value;
				AssertValid();
			}
		}

		/// <summary>
		/// バッファを破棄する。
		/// </summary>
		public override void Clear()
		{
			// Only the counters are reset. end and the array are kept, so the whole used region
			// becomes gap.
			count = 0;
			cursor = 0;
			OnListModified();
		}

		/// <summary>
		/// 指定のアイテムのインデックスを取得する。
		/// </summary>
		public override int IndexOf(T item)
		{
			var i = Array.IndexOf(array, item, 0, cursor);
			if (i != -1) return i;
			// Tail slots hold values passed through ValueToTail, so the item is converted the same
			// way before searching, and a found slot is mapped back to a list index.
			i = Array.IndexOf(array, ValueToTail(item), end - count + cursor, count - cursor);
			if (i == -1) return -1;
			return i - (end - count);
		}

		public override void CopyTo(T[] array, int arrayIndex)
		{
			Array.Copy(this.array, 0, array, arrayIndex, this.cursor);
			TailToHead(this.array, end - count + cursor, array, arrayIndex + cursor, count - cursor);
		}

		public void CopyTo(int index, T[] array, int arrayIndex, int count)
		{
			if (index < 0 || this.count < index)
				throw new ArgumentOutOfRangeException("index");
			if (arrayIndex < 0 || array.Length < arrayIndex)
				throw new ArgumentOutOfRangeException("arrayIndex");
			if (count < 0 || this.count - count < index || array.Length - count < arrayIndex)
				throw new ArgumentOutOfRangeException("count");

			// Copies the part before the cursor directly, then copies the rest from the tail,
			// starting at the later of cursor and index.
			if (index < cursor)
				Array.Copy(this.array, index, array, arrayIndex, Math.Min(count, cursor - index));

			if (cursor < index + count)
				TailToHead(this.array, end - this.count + Math.Max(cursor, index), array, arrayIndex + Math.Max(cursor, index) - index, index + count - Math.Max(cursor, index));
		}

		protected override T GetValue(int index)
		{
			if (index < cursor) return array[index];
			return ValueToHead(array[end - count + index]);
		}

		protected override void SetValue(int index, T value)
		{
			if (index < cursor)
				array[index] = value;
			else
				array[end - count + index] = ValueToTail(value);
			AssertValid();
		}

		/// <summary>
		/// Indexに挿入を行う。
		/// </summary>
		/// <remarks>
		/// カーソル位置を変更するが、カーソル位置は指定のIndex。
		/// </remarks>
		protected override void InsertImpl(int index, T value)
		{
			// Appending goes through ReserveEnd and AddImpl. Anywhere else, Reserve leaves the
			// cursor at index with at least one gap slot to write into.
			if (index == count)
			{
				ReserveEnd(1);
				AddImpl(value);
			}
			else
			{
				Reserve(index, 1);
				array[cursor] = value;
				cursor++;
				count++;
			}
			OnListModified();
		}
		protected override void InsertRangeImpl(int index, IEnumerable<T> values)
		{
			// A collection with a known count is reserved in one go. Any other sequence grows the
			// space by ReserveCount whenever it runs out.
			var col = values as ICollection<T>;
			if (index == count)
			{
				if (col != null)
					ReserveEnd(col.Count);
				foreach (var item in values)
				{
					if (end == array.Length) ReserveEnd(ReserveCount);
					AddImpl(item);
				}
			}
			else
			{
				if (col != null)
					Reserve(index, col.Count);
				Cursor = index;
				foreach (var item in values)
				{
					if (end == count) Reserve(cursor, ReserveCount);
					array[cursor] = item;
					cursor++;
					count++;
				}
			}
			OnListModified();
		}

		protected override void RemoveAtImpl(int index)
		{
			RemoveRangeImpl(new IntRange(index, 1));
		}

		protected override void RemoveRangeImpl(IntRange range)
		{
			// A range wholly after the cursor is either cut off the end or absorbed into the gap
			// by moving the cursor to its start. A range touching the head loses its head part
			// when the cursor is lowered, and the count change below drops any tail part. For
			// example, with count 10 and cursor 5, removing [3, 7) sets cursor to 3 and count to
			// 6. Old index 7, at end - 10 + 7, now maps as index 3 at end - 6 + 3.
			if (cursor < range.Index)
			{
				if (range.End == count)
				{
					// 回収のみ。
					end -= range.Length;
					// RemoveRangeをCountで呼ばれるとCursorがCountを超える。ここでカット。
					cursor = Math.Min(cursor, end);
				}
				else
				{
					Cursor = range.Index;
				}
			}
			else
			{
				// A range wholly inside the head is first moved to the end of the head, so that
				// lowering the cursor drops it.
				if (range.End < cursor)
					Cursor = range.End;
				cursor = range.Index;
			}

			count -= range.Length;
			OnListModified();
		}

		void AddImpl(T item)
		{
			// With no tail, the item goes into the gap at the cursor, and end is extended when
			// there is no gap. Otherwise the item is written after the tail at end. Either way,
			// callers must have left a free slot.
			if (cursor == count)
			{
				array[cursor] = item;
				if (cursor == end)
					end++;
				cursor++;
			}
			else
			{
				array[end] = ValueToTail(item);
				end++;
			}
			count++;
		}

		/// <summary>
		/// バッファを確保し、移動を行う。
		/// </summary>
		void Allocate(int cursor, int gap_margin)
		{
			// Gives the gap the larger half of the extra space; for example, 5 gives a gap of 3
			// and a margin of 2.
			var gapHalf = gap_margin / 2;
			var gap = gap_margin - gapHalf;
			Allocate(cursor, gap, gapHalf);
		}
		void Allocate(int cursor, int gap, int margin)
		{
			Debug.Assert(cursor >= 0);
			Debug.Assert(cursor <= count);
			Debug.Assert(gap >= 0);
			Debug.Assert(margin >= 0);

			// The new length is count + gap + margin, and end becomes count + gap.
			var size = count + gap;
			var newArray = new T[checked(size + margin)];

			var offset = size - count; // newArrayで左へずらすオフセット。
			var orgGap = end - count; // array側での隙間サイズ。

			// The stretch between the old and new cursor changes side, so it goes through
			// HeadToTail or TailToHead. The remaining head and tail are copied straight across.
			if (cursor <= this.cursor)
			{
				Array.Copy(array, 0, newArray, 0, cursor);
				HeadToTail(array, cursor, newArray, offset + cursor, this.cursor - cursor);
				Array.Copy(array, orgGap + this.cursor, newArray, offset + this.cursor, count - this.cursor);
			}
			else
			{
				Array.Copy(array, 0, newArray, 0, this.cursor);
				TailToHead(array, orgGap + this.cursor, newArray, this.cursor, cursor - this.cursor);
				Array.Copy(array, orgGap + cursor, newArray, offset + cursor, count - cursor);
			}

			array = newArray;
			this.cursor = cursor;
			end = size;
		}

		/// <summary>
		/// Makes at least count gap slots with the cursor at index. If the gap is already large
		/// enough, shifting the cursor suffices. Otherwise, moving the tail to the array end adds
		/// the margin to the gap. Only when neither is enough is the array reallocated.
		/// </summary>
		void Reserve(int index, int count)
		{
			// カーソルが末尾、下線分がない時はそもそも呼ばれない。

			Debug.Assert(index != this.count, "代わりにReserveEndを使用して下さい。");

			// シフトだけで間に合う場合。
			if (end - this.count >= count)
			{
				/*
				 [cursor:index][cc:c]
				 [cc:cursor]
				 */
				Cursor = index;
				return;
			}

			// 移動とシフトで間に合う場合。
			if (array.Length - this.count >= count)
			{
				/*
				 [cursor:index][cc:c]
				 [cc:c][cursor:index]
				 */
				if (cursor <= index)
				{
					// The order runs SetEnd while the tail is smaller, after the cursor moves
					// right or before it moves left, so fewer elements are shifted.
					Cursor = index;
					SetEnd(array.Length);
				}
				else
				{
					SetEnd(array.Length);
					Cursor = index;
				}
				return;
			}

			// Reallocation reserves at least the current count as gap plus the current count as
			// margin. For example, count 10 needing 1 gives a new length of 30.
			Allocate(index, Math.Max(count, this.count), this.count);
		}

		/// <summary>
		/// Makes room to append count items. Spare margin may already suffice. If not, moving the
		/// cursor to the end leaves only free space after the head. Failing both, the array is
		/// reallocated with the cursor at the end and at least double the count as extra space.
		/// </summary>
		void ReserveEnd(int count)
		{
			// 末尾の空きに間に合う場合。
			if (array.Length - end >= count)
			{
				/*
				 * [cursor:index][cc:c]
				 * [cc:cursor[
				 */
				return;
			}

			// カーソルを移動させれば間に合う場合。
			if (array.Length - this.count >= count)
			{
				/*
				 * [cursor:index][cc:c]
				 * [cc:c][cursor:index]
				 */
				Cursor = this.count;
				return;
			}

			Allocate(this.count, Math.Max(count, checked(this.count * 2)));
		}

		void SetEnd(int end)
		{
			Debug.Assert(end >= this.end);
			Debug.Assert(end <= array.Length);
			// Shifts the tail up so it ends at the new end, widening the gap by the difference.
			Array.Copy(array, this.end - count + cursor, array, end - count + cursor, count - cursor);
			this.end = end;
		}

		void OnListModified()
		{
			AssertValid();
			OnCollectionModified();
		}

		[Conditional("DEBUG")]
		void AssertValid()
		{
			Debug.Assert(end <= array.Length);
			Debug.Assert(count <= end);
			Debug.Assert(cursor <= count);
			Debug.Assert(0 <= cursor);
		}

		/// <summary>
		/// This hook and the three below it run whenever a block or value moves between head and
		/// tail. The defaults copy or return values unchanged.
		/// </summary>
		protected virtual void HeadToTail(T[] sourceArray, int sourceIndex, T[] destinationArray, int destinationIndex, int length)
		{
			Array.Copy(sourceArray, sourceIndex, destinationArray, destinationIndex, length);
		}

		protected virtual void TailToHead(T[] sourceArray, int sourceIndex, T[] destinationArray, int destinationIndex, int length)
		{
			Array.Copy(sourceArray, sourceIndex, destinationArray, destinationIndex, length);
		}

		protected virtual T ValueToTail(T value)
		{
			return value;
		}
		protected virtual T ValueToHead(T value)
		{
			return value;
		}
	}
}
