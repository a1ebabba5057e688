/*
 * Finds places where every item of key appears in a list in order, with other items allowed
 * between them. FindFirst picks the leftmost placement, then makes a pass from the right to find
 * the last index each key item may take while leaving room for the rest. FindNext then steps
 * through later placements like an odometer, changing the rightmost item first. Result holds the
 * indices of the current placement, and FindNext works only after a FindFirst that returned true.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace QuaveZa.Collections
{
    /// <summary>
    /// list から key を検索する。
    /// key の中に欠番があっても検索できる。
    /// ( key が {1,2,3} でリストが {1,3,2,3,4,5,3} なら最初の結果は {0,2,3} になる。
    /// )
    /// </summary>
    public class SkipMatcher<T>
        where T : IEquatable<T>
    {
        /// <summary>作成する。</summary>
        public SkipMatcher(IList<T> key)
        {
            if (key == null)
            {
                throw new ArgumentNullException("key");
            }

            if (key.Count == 0)
            {
                throw new ArgumentException("key");
            }

            this.result = new int[key.Count];
            this.end = new int[key.Count];
            this.key = key;
            this.result_ReadOnly = ReadOnlyListFactory.Create<int>(this.result);
        }



        /// <summary>
        /// list の中に key があるかを調べ、見つかった場合は、
        /// 条件に見合った最も先頭にあるパターンのみを見つけ出す。
        /// 先頭にあるというよりかは、パターンの辞書順トップのもの、と考えた方がよい。
        /// ( key が {1,2,3} でリストが {1,3,2,3,4,5,3} なら {0,2,3} になる。
        /// )
        /// </summary>
        public bool FindFirst(IList<T> target, int firstHitLength)
        {
            if (target == null)
            {
                throw new ArgumentNullException("target");
            }

            // The first key item cannot start later than Count-key.Count, so the cap is lowered to
            // that; a target shorter than key gives 0 or less and returns false.
            firstHitLength = Math.Min(target.Count - this.key.Count + 1, firstHitLength);

            if (firstHitLength <= 0)
            {
                return false;
            }

            int i = 0;
            // Greedy pass placing each key item at its earliest index after the previous one; it
            // quits once the rest of target is shorter than the rest of key. For key {1,2,3} in
            // {1,3,2,3,4,5,3} it yields {0,2,3}.
            for (int key = 0; key < this.key.Count; )
            {
                for (; !this.key[key].Equals(target[i]); )
                {
                    i++;
                    if (target.Count - i < this.key.Count - key)
                    {
                        return false;
                    }
                }

                this.result[key] = i;
                i++;
                key++;
            }

            // The greedy placement has the earliest possible start, so if it starts at or past the
            // cap, no placement starts before it.
            if (this.result[0] >= firstHitLength)
            {
                return false;
            }

            i = target.Count - 1;
            // Pass from the right that stores in end the last index each key item may take; in the
            // example end becomes {0,2,6}. A match is already known to exist, so i stays in range.
            for (int key = this.key.Count - 1; key > 0; )
            {
                for (; !this.key[key].Equals(target[i]); )
                {
                    i--;
                    Debug.Assert(i >= 0);
                }

                this.end[key] = i;
                i--;
                key--;
            }

            // The first key item's last index is also held below the cap.
            for (i = Math.Min(i, firstHitLength - 1); !this.key[0].Equals(target[i]); )
            {
                i--;
                Debug.Assert(i >= 0);
            }

            this.end[0] = i;

            this.list = target;
            return true;
        }

        /// <summary>
        /// list の中に key があるかを調べ、見つかった場合は最も先頭にあるパターンを見つけ出す。
        /// </summary>
        public bool FindFirst(IList<T> target)
        {
            return this.FindFirst(target, int.MaxValue);
        }



        /// <summary>
        /// 次のパターンを探す。
        /// </summary>
        /// <returns>最後まで探したら false。</returns>
        public bool FindNext()
        {
            // Tries to move item key to its next match at or before end[key]; on success key rises
            // and the same inner loop goes on placing the following items after it, and when
            // nothing fits, the outer loop steps back to the earlier item. In the example the
            // first call gives {0,2,6} and the second returns false. Since end holds the latest
            // index that still leaves room, an item placed at or before its end always lets the
            // rest be placed.
            for (int key = this.key.Count - 1; key >= 0; key--)
            {
                for (int i = this.result[key] + 1; i <= this.end[key]; i++)
                {
                    if (this.key[key].Equals(this.list[i]))
                    {
                        this.result[key] = i;
                        key++;

                        if (key == this.key.Count)
                        {
                            return true;
                        }
                    }
                }
            }

            return false;
        }



        /// <summary>結果を配列の形で取得する。</summary>
        public IList<int> Result { get { return this.result_ReadOnly; } }



        readonly IList<T> key;
        IList<T> list;
        /// <summary>
        /// Overwritten by each search; Result is made from this array once, in the constructor.
        /// </summary>
        readonly int[] result;
        readonly int[] end;

        readonly IList<int> result_ReadOnly;
    }
}
