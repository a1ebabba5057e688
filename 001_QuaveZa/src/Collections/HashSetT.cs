/*
 * Set of distinct items kept as the keys of a Dictionary whose values are a placeholder, so
 * membership, adding and removing are all key lookups. The order of items in enumeration and
 * ToArray follows the dictionary's key order, which is not promised to match the order in which
 * items were added.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QuaveZa.Collections
{
    /// <summary>アイテムの追加順に使わないガバガバ設計の HashSet&lt;T&gt;。</summary>
    public class HashSetT<T>
        : IEnumerable<T>
    {
        /// <summary>作成する。</summary>
        public HashSetT()
        {
        }



        /// <summary>登録されている数を取得する。</summary>
        public int Count { get { return this.table.Count; } }

        /// <summary>登録する。</summary>
        public bool Add(T item)
        {
            // A duplicate leaves the set unchanged and returns false.
            if (this.Contains(item))
                return false;

            this.table.Add(item, EmptyType.Instance);
            return true;
        }

        /// <summary>合成する。</summary>
        public void UnionWith(IEnumerable<T> other)
        {
            foreach (var item in other)
            {
                // The indexer overwrites existing keys, so duplicates within other, or items
                // already present, cause no error.
                this.table[item] = EmptyType.Instance;
            }
        }

        /// <summary>登録を解除する。</summary>
        public bool Remove(T item)
        {
            // Returns false when the item was not there.
            return this.table.Remove(item);
        }

        /// <summary>登録したものをすべて解除する。</summary>
        public void Clear()
        {
            this.table.Clear();
        }

        /// <summary>指定したものが登録されてるか調べる。</summary>
        public bool Contains(T item)
        {
            // A null item throws, since Dictionary does not accept null keys; Add fails the same
            // way through this check.
            return this.table.ContainsKey(item);
        }



        #region IEnumerable<T>



        /// <summary>GetEnumerator</summary> 
        public IEnumerator<T> GetEnumerator()
        {
            return this.table.Keys.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }



        /// <summary>配列に変換する。</summary> 
        public T[] ToArray()
        {
            var result = new T[this.Count];
            // The array is sized from Count right before the copy, so it fits the keys exactly.
            this.table.Keys.CopyTo(result, 0);
            return result;
        }



        #endregion // IEnumerable<T>
        #region private



        // SourceField

        private readonly Dictionary<T, EmptyType> table = new Dictionary<T, EmptyType>();



        #endregion // private
    }
}
