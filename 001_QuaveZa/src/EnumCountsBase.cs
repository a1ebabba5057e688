/*
 * Keeps one int count for each member of enum T, in the order of Enum.GetValues and addressed
 * through EnumInfo.ToIndex. New objects come from FromValue, FromValues, FromCounts and the +, -
 * and negation operators. Each of these allocates a fresh array through New and works element by
 * element. TThis is the derived type itself, so these factories and operators return it directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace QuaveZa
{
	/// <summary>
	/// 列挙型の要素ごとに数値を保持していることのベースクラス。
	/// </summary>
	/// <typeparam name="TThis">保持する数値の種類。</typeparam>
	/// <typeparam name="T">列挙型。</typeparam>
	public class EnumCountsBase<TThis, T> : ValueClassBase
		where TThis : EnumCountsBase<TThis, T>, new()
		where T : struct
	{
		/// <summary>
		/// Its length equals the number of enum members.
		/// </summary>
		private int[] counts;

		/// <summary>
		/// 保持する新しいデータを作る。データがすべて0の場合に有用。
		/// </summary>
		private static TThis New()
		{
			// The constructor first assigns the shared zero array; New replaces it so that later
			// increments never write into counts_zero.
			TThis r = new TThis();
			r.counts = new int[Length];
			return r;
		}

		/// <summary>
		/// オブジェクトを初期化する。
		/// </summary>
		protected EnumCountsBase()
		{
			// Objects built directly, including Zero, share counts_zero until SerializeData
			// assigns an array of their own.
			this.counts = counts_zero;
		}

		/// <summary>
		/// 引数で指定された列挙型の値のデータを一つ持っているオブジェクトを作成する。
		/// </summary>
		public static TThis FromValue(T item)
		{
			TThis r = New();
			// For enum {A,B,C}, FromValue(B) yields counts [0,1,0].
			r[item]++;
			return r;
		}

		/// <summary>
		/// シーケンスで指定された列挙型の値のデータを持っているオブジェクトを作成する。
		/// </summary>
		public static TThis FromValues(IEnumerable<T> items)
		{
			TThis r = New();
			// Duplicates accumulate: A, A, C gives [2,0,1]. An empty sequence gives all zeros.
			foreach (T item in items)
				r[item]++;
			return r;
		}

		/// <summary>
		/// シーケンスで指定されたここで生成したオブジェクトのデータを持っているオブジェクトを作成する。
		/// </summary>
		public static TThis FromCounts(IEnumerable<TThis> items)
		{
			TThis r = New();
			foreach (TThis i in items)
				for (int j = 0; j < Length; j++)
					r.counts[j] += i.counts[j];
			return r;
		}

		/// <summary>
		/// カウント数を取得、設定する。
		/// </summary>
		public int[] SerializeData
		{
			// Returns the array itself, not a copy, so writes through it change this object.
			get { return counts; }
			set
			{
				if (value == null) throw new ArgumentNullException("value");
				// The new array must have exactly one entry per enum member.
				if (value.Length != Length) throw new ArgumentException();
				counts = value;
			}
		}

		/// <summary>
		/// 指定された要素のカウント数を取得、設定する。
		/// </summary>
		public int this[T item]
		{
			// A value that is not a declared member, such as an undeclared cast or a combined
			// flag, throws ArgumentOutOfRangeException.
			get { return counts[ToIndex(item)]; }
			private set { counts[ToIndex(item)] = value; }
		}

		/// <summary>
		/// すべての種類のカウント数の和を取得する。
		/// </summary>
		public int Sum
		{
			get
			{
				int r = 0;
				foreach (int count in counts)
					r += count;
				return r;
			}
		}

		/// <summary>
		/// すべてのカウント数が0かどうかを取得する。
		/// </summary>
		public bool IsZero
		{
			get
			{
				foreach (int count in counts)
					if (count != 0) return false;
				return true;
			}
		}

		/// <summary>
		/// いずれかのカウント数が負の値かどうかを取得する。
		/// </summary>
		public bool IsNegative
		{
			get
			{
				foreach (int count in counts)
					if (count < 0) return true;
				return false;
			}
		}

		/// <inheritdoc/>
		public override string ToString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("{");
			for (int i = 0; i < Length; i++)
			{
				if (i != 0) sb.Append(",");
				// For enum {A,B,C} with counts [2,0,1] this builds "{A=2,B=0,C=1}".
				sb.Append(EnumInfo<T>.Values[i]);
				sb.Append("=");
				sb.Append(counts[i]);
			}
			sb.Append("}");
			return sb.ToString();
		}

		/// <summary>
		/// 2つのオブジェクトの和を算出する。
		/// </summary>
		public static TThis operator +(EnumCountsBase<TThis, T> l, EnumCountsBase<TThis, T> r)
		{
			// Element-wise: [2,0,1] + [1,1,0] gives [3,1,1].
			TThis result = New();
			for (int i = 0; i < Length; i++)
				result.counts[i] = l.counts[i] + r.counts[i];
			return result;
		}

		/// <summary>
		/// 2つのオブジェクトの差を算出する。
		/// </summary>
		public static TThis operator -(EnumCountsBase<TThis, T> l, EnumCountsBase<TThis, T> r)
		{
			TThis result = New();
			for (int i = 0; i < Length; i++)
				result.counts[i] = l.counts[i] - r.counts[i];
			return result;
		}

		/// <summary>
		/// オブジェクトの符号を反転する。
		/// </summary>
		public static TThis operator -(EnumCountsBase<TThis, T> v)
		{
			TThis result = New();
			for (int i = 0; i < Length; i++)
				result.counts[i] = -v.counts[i];
			return result;
		}

		/// <summary>
		/// 列挙型の要素数を取得する。
		/// </summary>
		static int Length { get { return EnumInfo<T>.Values.Length; } }

		/// <summary>
		/// 列挙型の要素を配列のインデックスに変換する。
		/// </summary>
		static int ToIndex(T value) { return EnumInfo.ToIndex(value); }

		/// <summary>
		/// Static initializers run in textual order, so this must precede Zero. If it came later,
		/// Zero's constructor would store null.
		/// </summary>
		private static readonly int[] counts_zero = new int[Length];

		/// <summary>
		/// 保持するデータがすべて0の新しいオブジェクトを取得する。
		/// </summary>
		public static readonly TThis Zero = new TThis();
	}
}
