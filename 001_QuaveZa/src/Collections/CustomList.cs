/*
 * Read-only list whose size is fixed at construction and whose items come from calling a supplied
 * function with the index.
 */
using System;

namespace QuaveZa.Collections
{
    /// <summary>要素数と値の取得関数で内容を決める読み取り専用リスト。</summary>
    public class CustomList<T>
        : ReadOnlyListBase<T>
    {
        /// <summary>作成する。</summary>
        public CustomList(int count, FunctionT<int, T> getValue)
        {
            // A negative count is rejected; zero gives an empty list.
            if (count < 0)
            {
                throw new ArgumentNullException("count");
            }

            if (getValue == null)
            {
                throw new ArgumentNullException("getValue");
            }

            this.count = count;
            this.getValue = getValue;
        }



        /// <summary>要素数を取得する。</summary>
        public override int Count { get { return this.count; } }

        /// <summary>
        /// The function runs on every access, so no item is stored and repeated reads call it
        /// again.
        /// </summary>
        protected override T GetValue(int index)
        {
            return this.getValue(index);
        }



        // SourceField

        readonly int count;
        readonly FunctionT<int, T> getValue;
    }
}
