/*
 * Wraps a Dictionary and raises Added or Removed after each successful Add or Remove, passing the
 * affected key and value pair. Reads go straight to the inner table. Keys and Values are readonly
 * sets derived from this instance once, in the constructor.
 */
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using QuaveZa.Threading;

namespace QuaveZa.Collections
{
	/// <summary>
	/// 要素の追加、削除を通知する<see cref="T:QuaveZa.Collections.INotifySet`1"/>を扱う<see cref="T:System.Collections.Generic.Dictionary`2"/>ラッパー。
	/// </summary>
	public class NotifyDictionary<TKey, TValue> : INotifySet<KeyValuePair<TKey, TValue>>
	{
		/// <summary>
		/// 配下の<see cref="T:QuaveZa.Collections.INotifySet`1"/>で<see cref="E:QuaveZa.Collections.INotifySet`1.Added"/>イベントが発生すると<paramref name="sender"/>に配下の<see cref="T:QuaveZa.Collections.INotifySet`1"/>、<paramref name="args"/>に追加した値を持って発生する。
		/// </summary>
		public event ValueEventHandler<KeyValuePair<TKey, TValue>> Added { [MethodImpl(MethodImplOptions.Synchronized)] add { added += value; } [MethodImpl(MethodImplOptions.Synchronized)] remove { added -= value; } }
		/// <summary>
		/// Backing delegate for Added. Its accessors are Synchronized, so subscribing and
		/// unsubscribing lock this instance.
		/// </summary>
		ValueEventHandler<KeyValuePair<TKey, TValue>> added;

		/// <summary>
		/// 配下の<see cref="T:QuaveZa.Collections.INotifySet`1"/>で<see cref="E:QuaveZa.Collections.INotifySet`1.Removed"/>イベントが発生すると<paramref name="sender"/>に配下の<see cref="T:QuaveZa.Collections.INotifySet`1"/>、<paramref name="args"/>に削除した値を持って発生する。
		/// </summary>
		public event ValueEventHandler<KeyValuePair<TKey, TValue>> Removed { [MethodImpl(MethodImplOptions.Synchronized)] add { removed += value; } [MethodImpl(MethodImplOptions.Synchronized)] remove { removed -= value; } }
		ValueEventHandler<KeyValuePair<TKey, TValue>> removed;

		/// <summary>
		/// 空の<see cref="T:QuaveZa.Collections.NotifyDictionary`2"/>クラスの、新規インスタンスを初期化する。
		/// </summary>
		public NotifyDictionary()
		{
			// NotifySetOp.Of wraps this instance, and Select projects it to keys or to values. The
			// resulting Source objects are what Keys and Values return for the dictionary's whole
			// lifetime.
			var self = NotifySetOp.Of(this);
			keys = self.Select(i => i.Key).Source;
			values = self.Select(i => i.Value).Source;
		}

		/// <summary>
		/// 指定するキーおよび値でインスタンスを指定して、<see cref="T:System.Collections.Generic.Dictionary`2"/>に新規の要素を追加する。
		/// </summary>
		public void Add(TKey key, TValue value)
		{
			// The table changes first, so a duplicate key throws before any handler runs and no
			// Added event fires.
			table.Add(key, value);
			if(added != null) added(this, MakeValueEventArgs(key, value));
		}

		/// <summary>
		/// 指定したキーを持っているインスタンスが<see cref="T:System.Collections.Generic.Dictionary`2"/>に存在する場合、そのインスタンスを<see cref="T:System.Collections.Generic.Dictionary`2"/>から削除する。
		/// </summary>
		public bool Remove(TKey key)
		{
			TValue value;
			// The value is fetched before removal so that Removed can carry the whole pair. A
			// missing key returns false without raising any event.
			if(!TryGetValue(key, out value)) return false;
			table.Remove(key);
			if(removed != null) removed(this, MakeValueEventArgs(key, value));
			return true;
		}

		/// <summary>
		/// 指定したキーを持っているインスタンスが<see cref="T:System.Collections.Generic.Dictionary`2"/>に存在する場合は、<see cref="P:System.Collections.Generic.KeyValuePair`2.Value"/>プロパティにそのキーに関連付けられている値を即座に返す。
		/// </summary>
		public bool TryGetValue(TKey key, out TValue value)
		{
			return table.TryGetValue(key, out value);
		}

		/// <summary>
		/// 指定したキーを持っているインスタンスが<see cref="T:System.Collections.Generic.Dictionary`2"/>に存在するかどうかを確認する。
		/// </summary>
		public bool ContainsKey(TKey key)
		{
			return table.ContainsKey(key);
		}

		/// <summary>
		/// 保持する要素を動的に配列のようにして取得する。
		/// </summary>
		public TValue this[TKey key]
		{
			// Read-only; a missing key throws KeyNotFoundException from the inner Dictionary.
			get { return table[key]; }
		}

		/// <summary>
		/// 追加、削除で変更されたキーを列挙する<see cref="T:QuaveZa.Collections.INotifySet`1"/>を取得する。
		/// </summary>
		public INotifySet<TKey> Keys
		{
			get { return keys; }
		}

		/// <summary>
		/// 追加、削除で変更された値を列挙する<see cref="T:QuaveZa.Collections.INotifySet`1"/>を取得する。
		/// </summary>
		public INotifySet<TValue> Values
		{
			get { return values; }
		}

		/// <summary>
		/// 保持している要素数を取得する。
		/// </summary>
		public int Count
		{
			get { return table.Count; }
		}

		/// <summary>
		/// 保持する値を順次列挙する<see cref="T:System.Collections.Generic.IEnumerator`1"/>を取得する。
		/// </summary>
		public IEnumerator<KeyValuePair<TKey, TValue>> GetEnumerator()
		{
			// Enumeration follows the inner Dictionary; changing the dictionary while enumerating
			// throws from its enumerator.
			return table.GetEnumerator();
		}

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		static ValueEventArgs<KeyValuePair<TKey, TValue>> MakeValueEventArgs(TKey key, TValue value)
		{
			return new ValueEventArgs<KeyValuePair<TKey, TValue>>(new KeyValuePair<TKey, TValue>(key, value));
		}

		readonly Dictionary<TKey, TValue> table = new System.Collections.Generic.Dictionary<TKey, TValue>();
		readonly INotifySet<TKey> keys;
		readonly INotifySet<TValue> values;
	}
}
