/*
 * Presents any sequence as an INotifySet<T> that never changes: enumeration passes straight to the
 * source, and the Added and Removed accessors drop every handler, so subscribing keeps no
 * reference to the subscriber and nothing is ever raised. EmptyNotifySet builds one shared
 * instance of this over an empty list.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace QuaveZa.Collections
{
    /// <summary>IEnumerable&lt;T&gt; の INotifySet&lt;T&gt; なんちゃって偽装クラス。内容の変更は無し。</summary>
    /// <remarks>
    /// Contains, CopyTo などのコレクションらしい機能は持たない。コレクションじゃない。
    /// foreach で回したり、INotifySet&lt;T&gt; を要求する所へ渡したりする、
    /// そんな感じで使う。
    /// </remarks>
    public class FixedNotifySet<T>
        : INotifySet<T>
    {
        /// <param name="source">デフォルトの列挙子軍。null 不可。</param>
        public FixedNotifySet(IEnumerable<T> source)
        {
            // source is kept as given, so each enumeration sees the source as it is at that time.
            if (source == null)
                throw new ArgumentNullException("source");

            this.source = source;
        }



        #region INotifySetFrom



        /// <summary>追加直後に発生するイベント。内容が変わらないので発生しない。</summary> 
        public event ValueEventHandler<T> Added { add { ;  } remove { ; } }

        /// <summary>削除する直前に発生するイベント。内容が変わらないので発生しない。</summary> 
        public event ValueEventHandler<T> Removed { add { ; } remove { ; } }



        #endregion // INotifySetFrom

        #region IEnumerable<T>



        /// <summary>列挙子を取得する。</summary> 
        public IEnumerator<T> GetEnumerator()
        {
            // Each call asks the source for a new enumerator.
            return this.source.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.source.GetEnumerator();
        }



        #endregion // IEnumerable<T>
        #region private



        // SourceField

        private readonly IEnumerable<T> source;



        #endregion // private
    }



    /// <summary>常に空の INotifySet&lt;T&gt;。</summary>
    public sealed class EmptyNotifySet<T>
        : FixedNotifySet<T>
    {
        /// <summary>インスタンスを取得する。</summary> 
        public static INotifySet<T> GetInstance()
        {
            return EmptyNotifySet<T>.instance;
        }

        /// <summary>
        /// The private constructor leaves instance as the only object of this type for each T.
        /// </summary>
        private EmptyNotifySet()
            : base(EmptyList<T>.Instance)
        {
        }



        /// <summary>
        /// Created once per closed type T, when the class is first used.
        /// </summary>
        private static INotifySet<T> instance = new EmptyNotifySet<T>();
    }
}
