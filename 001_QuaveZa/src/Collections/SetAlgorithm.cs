using System;
using System.Collections.Generic;
using System.Text;

namespace QuaveZa.Collections {
	/// <summary>
	/// 集合の計算を行う機能を提供します。
	/// </summary>
	public static class SetAlgorithm {
		/// <summary>
		/// 指定したリストの和集合を求めます。
		/// </summary>
		/// <typeparam name="T">リスト要素の型を指定します。</typeparam>
		/// <typeparam name="U"><paramref name = "r" /> の型を指定します。</typeparam>
		/// <param name="l">比較に用いるリストです。</param>
		/// <param name="r">比較に用いるリストです。</param>
		/// <returns>和集合を求めた値です。</returns>
		public static IEnumerable<T> Union<T, U>(IEnumerable<T> l, IEnumerable<U> r)
			where U : T {
			if (l == null) {
				throw new ArgumentNullException("l");
			}
			if (r == null) {
				throw new ArgumentNullException("r");
			}

			var hashSet = new HashSetT<T>();
			hashSet.UnionWith(l);
			// Each element of r is cast up to T so both lists feed one hash set; duplicates
			// collapse.
			hashSet.UnionWith(ListOp.Of(r).Select<T>(value => (T)value));
			return hashSet;
		}
		/// <summary>
		/// 指定した列挙可能オブジェクトが同じかを判定します。
		/// </summary>
		/// <param name="l">比較に用いる列挙可能オブジェクトです。</param>
		/// <param name="r">比較に用いる列挙可能オブジェクトです。</param>
		/// <typeparam name="T"><paramref name = "l" />列挙可能オブジェクトを参照するときの型を指定します。</typeparam>
		/// <typeparam name="U"><paramref name = "r" />列挙可能オブジェクトを参照するときの型を指定します。</typeparam>
		/// <returns>要素が同じならば true、そうでなければ false。</returns>
		public static bool Equals<T, U>(IEnumerable<T> l, IEnumerable<U> r)
			where U : T {
			if (l == null) {
				throw new ArgumentNullException("l");
			}
			if (r == null) {
				throw new ArgumentNullException("r");
			}

			// Set equality: duplicates in l count once, and a second copy of the same item in r
			// fails because the first copy already removed it.
			HashSetT<T> hashL = new HashSetT<T>();
			hashL.UnionWith(l);
			foreach (U value in r) {
				T itemR = value;
				if (hashL.Remove(itemR) == false) {
					return false;
				}
			}

			// Anything left in l has no match in r.
			return hashL.Count == 0;
		}
		/// <summary>
		/// 列挙可能オブジェクトの詳細な差分計算を行います。
		/// </summary>
		/// <typeparam name="T"><paramref name = "l" />列挙可能オブジェクトを参照するときの型を指定します。</typeparam>
		/// <typeparam name="U"><paramref name = "r" />列挙可能オブジェクトを参照するときの型を指定します。</typeparam>
		/// <param name="l"> <paramref name="T"/>列挙可能オブジェクトを指定します。</param>
		/// <param name="r"> <paramref name="U"/>列挙可能オブジェクトを指定します。</param>
		/// <returns>左辺だけにあるオブジェクト、右辺だけにあるオブジェクト、共通にある<paramref name="T"/>オブジェクトを返します。</returns>
		public static SedCompareDetail<T, U> CompareDetail<T, U>(IEnumerable<T> l, IEnumerable<U> r)
			where U : T {
			if (l == null) {
				throw new ArgumentNullException("l");
			}
			if (r == null) {
				throw new ArgumentNullException("r");
			}

			var hashL = new HashSetT<T>();
			var left = new List<T>();
			var right = new List<U>();

			// After the loop hashL holds only items unique to l, the first list holds items found
			// on both sides, and the second holds items only in r.
			hashL.UnionWith(l);
			foreach (U value in r) {
				if (hashL.Remove(value)) {
					left.Add(value);
				} else {
					right.Add(value);
				}
			}

			// The constructor takes left, right, common, so the shared list goes last.
			return new SedCompareDetail<T, U>(hashL, right, left);
		}
		/// <summary>
		/// 列挙可能オブジェクトの要素数の最小値を取得します。
		/// </summary>
		/// <typeparam name="T"><paramref name = "list" />列挙可能オブジェクトを参照するときの型を指定します。</typeparam>
		/// <param name="list"> 要素を持つ列挙可能オブジェクトです。</param>
		/// <returns>要素数の最小値です。</returns>
		public static int GetMinCount<T>(IEnumerable<T> list) {
			// Gives 0 when the count cannot be known without enumerating, so the result is only a
			// lower bound.
			if (list == null) {
				throw new ArgumentNullException("list");
			}
			ICollection<T> col = list as ICollection<T>;
			if (col == null) {
				return 0;
			}
			return col.Count;
		}
		/// <summary>
		/// 必要とする値を格納されているか判定します。
		/// </summary>
		/// <typeparam name="T"><paramref name = "list" />列挙可能オブジェクトを参照するときの型を指定します。</typeparam>
		/// <param name="list">判定を行う列挙可能オブジェクトを指定します。</param>
		/// <param name="value">探す要素の値です。</param>
		/// <returns>含まれていれば true、そうでなければ false。</returns>
		public static bool Contains<T>(IEnumerable<T> list, T value) {
			return Contains<T>(list, value, EqualityComparer<T>.Default);
		}
		/// <summary>
		/// <see cref = "Contains{T}(IEnumerable{T},T)" /> 関数のオーバーロードです。
		/// </summary>
		public static bool Contains<T>(IEnumerable<T> list, T value, IEqualityComparer<T> equals) {
			if (list == null) {
				throw new ArgumentNullException("list");
			}
			if (equals == null) {
				throw new ArgumentNullException("equals");
			}

			foreach (T item in list) {
				if (equals.Equals(item, value)) {
					return true;
				}
			}
			return false;
		}
	}

	/// <summary>
	/// <see cref="QuaveZa.Collections.SetAlgorithm.CompareDetail"/>の結果を保持します。
	/// </summary>
	/// <typeparam name = "T"><see cref="Left"/>の配列要素です。</typeparam>
	/// <typeparam name = "U"><see cref="Right"/>の配列要素です。</typeparam>
	public class SedCompareDetail<T, U> {
		#region variable

		/// <summary>
		/// 左の列挙可能オブジェクトです。
		/// </summary>
		public T[] Left;
		/// <summary>
		/// 右の列挙可能オブジェクトです。
		/// </summary>
		public U[] Right;
		/// <summary>
		/// 共通する<paramref name="T"/>列挙可能オブジェクトです。
		/// </summary>
		public T[] Common;

		#endregion

		#region function

		/// <summary>
		/// <see cref = "SedCompareDetail{T,U}" /> クラスの新しいインスタンスを初期化します。
		/// </summary>
		/// <param name = "left">左の列挙可能オブジェクトを指定します。</param>
		/// <param name = "right">右の列挙可能オブジェクトを指定します。</param>
		/// <param name = "common">共通する<paramref name="T"/>列挙可能オブジェクトを指定します。</param>
		public SedCompareDetail(IEnumerable<T> left, IEnumerable<U> right, IEnumerable<T> common) {
			this.Left = ListAlgorithm.ToArray(left);
			this.Right = ListAlgorithm.ToArray(right);
			this.Common = ListAlgorithm.ToArray(common);
		}
		/// <override></override>
		public override string ToString() {
			return ToString("Left:", "Right:", "Common:");
		}
		/// <summary>
		/// <see cref="System.Object.ToString"/> メソッドのオーバーロードです。
		/// </summary>
		public string ToString(string leftName, string rightName, string commonName) {
			var sb = new StringBuilder();

			sb.AppendLine(leftName);
			foreach (T value in this.Left) {
				sb.AppendLine(string.Format("\t{0}", value));
			}

			sb.AppendLine(rightName);
			foreach (U value in this.Right) {
				sb.AppendLine(string.Format("\t{0}", value));
			}

			sb.AppendLine(commonName);
			foreach (T value in this.Common) {
				sb.AppendLine(string.Format("\t{0}", value));
			}

			return sb.ToString();
		}
		#endregion
	}
}
