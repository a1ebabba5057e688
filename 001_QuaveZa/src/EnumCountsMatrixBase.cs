/*
 * Counts pairs of enum values in a two-dimensional int array, indexed by each enum's position in
 * EnumInfo<T>.Values. Instances with their own storage come from New, which the static factories
 * and operators call, while construction alone leaves counts pointing at one shared zero array,
 * which is how Zero is built. Row and column totals, predicate sums, and sub-counts returned as
 * one-dimensional EnumCountsBase values all read the array. Addition, subtraction and FromDelta
 * return new instances built from their operands. SerializeData flattens the array in row-major
 * order.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace QuaveZa {
	public class EnumCountsMatrixBase<TThis,TThis1,T1,TThis2,T2> : ValueClassBase
		where TThis : EnumCountsMatrixBase<TThis,TThis1,T1,TThis2,T2>, new()
		where TThis1 : EnumCountsBase<TThis1,T1>, new()
		where T1 : struct
		where TThis2 : EnumCountsBase<TThis2,T2>, new()
		where T2 : struct 
	{
		/// <summary>
		/// The fresh zeroed array means the private indexer setters, used only in the factories,
		/// write to this instance alone and never to the shared zero array.
		/// </summary>
		static TThis New() {
			TThis v = new TThis();
			v.counts = new int[Length1,Length2];
			return v;
		}
		protected EnumCountsMatrixBase() {
			this.counts = counts_zero; // 差の計算に使用するので共通のゼロ値を入れておく。
		}

		/// <summary>
		/// Because this is declared above Zero, static initialization in text order sets it before
		/// Zero's constructor reads it.
		/// </summary>
		new static readonly int[,] counts_zero = new int[Length1, Length2]; // TThis.Zero.SerializeData の代わり

		public static TThis FromValue(T1 item1,T2 item2) {
			TThis v;
			v = New();
			v[item1,item2] += 1;
			return v;
		}
		public static TThis FromValues(IEnumerable<ValuePair<T1,T2>> items) {
			TThis v;
			v = New();
			foreach (ValuePair<T1,T2> e in items) v[e] += 1;
			return v;
		}
		public static TThis FromCounts(IEnumerable<TThis> items) {
			TThis v;
			v = New();
			foreach (TThis e in items) {
				for(int i1=0;i1<Length1;i1++)for(int i2=0;i2<Length2;i2++) {
					v.counts[i1,i2] += e.counts[i1,i2];
				}
			}
			return v;
		}

		// 高速にカウントを計算する目的のメソッド
		// 從来のように Plus Minus で計算しない
		public static TThis FromDelta(T1 old1, T1 new1, T2 old2, T2 new2) {
			TThis v;
			v = New();
			v[old1,old2] -= 1;
			v[new1,new2] += 1;
			return v;
		}
		// 高速にカウントを計算する目的のメソッド
		// 從来のように Plus Minus で計算しない
		public static TThis FromDelta(T1 item1, T2 old2, T2 new2) {
			return FromDelta(item1,item1,old2,new2);
		}
		// 高速にカウントを計算する目的のメソッド
		// 從来のように Plus Minus で計算しない
		public static TThis FromDelta(T1 old1, T1 new1, T2 item2) {
			return FromDelta(old1,new1,item2,item2);
		}

		/// <summary>
		/// In row-major order, cell [i1,i2] sits at index i1*Length2+i2; with Length2=3, cell [1,2]
		/// is at index 5. The setter requires exactly Length1*Length2 values and allocates a new
		/// array, so the shared zero array is left unchanged.
		/// </summary>
		public int[] SerializeData {
			get {
				int[] v = new int[Length1 * Length2];
				int index = 0;
				for(int i1=0;i1<Length1;i1++)for(int i2=0;i2<Length2;i2++) {
					v[index] = this.counts[i1,i2];
					index++; 
				}
				return v;
			}
			set {
				if (value == null) throw new ArgumentNullException("value");
				if (value.Length != Length1 * Length2) throw new ArgumentException();
				this.counts = new int[Length1,Length2];
				int index = 0;
				for(int i1=0;i1<Length1;i1++)for(int i2=0;i2<Length2;i2++) {
					this.counts[i1,i2] = value[index];
					index++; 
				}
			}
		}

		public static readonly TThis Zero = new TThis();

		private int[,] counts;

		/// <summary>
		/// The total for one first-enum value is the sum of its row over every second-enum value;
		/// the next indexer sums a column in the same way.
		/// </summary>
		public int this[T1 item] {
			get {
				int index = ToIndex(item);
				int count = 0; 
				for(int i2=0;i2<Length2;i2++) count += counts[index,i2];
				return count;
			}
		}
		public int this[T2 item] {
			get {
				int index = ToIndex(item);
				int count = 0; 
				for(int i1=0;i1<Length1;i1++) count += counts[i1,index];
				return count;
			}
		}
		public int this[T1 item1,T2 item2] {
			get { return counts[ToIndex(item1),ToIndex(item2)]; }
			private set { counts[ToIndex(item1),ToIndex(item2)] = value; } 
		}
		public int this[ValuePair<T1,T2> item] {
			get { return this[item.First,item.Second]; }
			private set { this[item.First,item.Second] = value; } 
		}

		public int Sum {
			get {
				int v = 0;
				foreach (int e in counts) {
					v += e;
				}
				return v;
			}
		}
		public bool IsZero {
			get {
				foreach (int e in counts) {
					if (e != 0) return false;
				}
				return true;
			}
		} 
		public bool IsNegative {
			get {
				foreach (int e in counts) {
					if (e < 0) return true;
				}
				return false;
			}
		} 

		/// <summary>
		/// The row is copied into a new array before being handed to the new TThis2, so later
		/// changes to either object do not affect the other.
		/// </summary>
		public TThis2 GetSubCounts(T1 item) {
			int index = ToIndex(item);
			int[] src = new int[Length2];
			for(int i=0;i<src.Length;i++) src[i] = counts[index,i];
			TThis2 v = new TThis2();
			v.SerializeData = src;
			return v;
		}

		public TThis1 GetSubCounts(T2 item) {
			int index = ToIndex(item);
			int[] src = new int[Length1];
			for(int i=0;i<src.Length;i++) src[i] = counts[i,index];
			TThis1 v = new TThis1();
			v.SerializeData = src;
			return v;
		}

		public int GetSumOf(FunctionT<T1,T2,bool> pred) {
			int sum = 0;
			for (int i1=0;i1<Length1;i1++) {
				for(int i2=0;i2<Length2;i2++) {
					// The predicate is called once per cell, with the values in their index order.
					// The single-enum overloads below also run over every cell, so the predicate
					// is called once per cell there too, not once per value.
					if (pred(EnumInfo<T1>.Values[i1],EnumInfo<T2>.Values[i2])) {
						sum += counts[i1,i2];
					}
				}
			}
			return sum;
		}

		public int GetSumOf(Predicate<T1> pred) {
			int sum = 0;
			for (int i1=0;i1<Length1;i1++) {
				for(int i2=0;i2<Length2;i2++) {
					if (pred(EnumInfo<T1>.Values[i1])) {
						sum += counts[i1,i2];
					}
				}
			}
			return sum;
		}

		public int GetSumOf(Predicate<T2> pred) {
			int sum = 0;
			for (int i1=0;i1<Length1;i1++) {
				for(int i2=0;i2<Length2;i2++) {
					if (pred(EnumInfo<T2>.Values[i2])) {
						sum += counts[i1,i2];
					}
				}
			}
			return sum;
		}
		/// <summary>
		/// Each first-enum value is printed followed by its row's sub-counts, as formatted by
		/// TThis2's ToString, with commas between rows.
		/// </summary>
		public override string ToString() {
			StringBuilder buf = new StringBuilder();
			for (int i1 = 0; i1 < Length1; i1++) {
				if (i1 != 0) buf.Append(",");
				T1 key = EnumInfo<T1>.Values[i1];
				buf.Append(key);
				buf.Append(GetSubCounts(key));
			}
			return buf.ToString();
		}

		public static TThis operator +(EnumCountsMatrixBase<TThis,TThis1,T1,TThis2,T2> l, EnumCountsMatrixBase<TThis,TThis1,T1,TThis2,T2> r) {
			TThis v = New();
			for (int i1=0;i1<Length1;i1++) {
				for(int i2=0;i2<Length2;i2++) {
					v.counts[i1,i2] = l.counts[i1,i2] + r.counts[i1,i2];
				}
			}
			return v;
		}
		public static TThis operator -(EnumCountsMatrixBase<TThis,TThis1,T1,TThis2,T2> l, EnumCountsMatrixBase<TThis,TThis1,T1,TThis2,T2> r) {
			TThis v = New();
			for (int i1=0;i1<Length1;i1++) {
				for(int i2=0;i2<Length2;i2++) {
					v.counts[i1,i2] = l.counts[i1,i2] - r.counts[i1,i2];
				}
			}
			return v;
		}
		public static TThis operator -(EnumCountsMatrixBase<TThis,TThis1,T1,TThis2,T2> v) {
			TThis result = New();
			for (int i1=0;i1<Length1;i1++) {
				for(int i2=0;i2<Length2;i2++) {
					// Subtracting from the fresh zero array produces the negation of every cell.
					result.counts[i1,i2] -= v.counts[i1,i2];
				}
			}
			return result;
		}

		static int Length1 { get { return EnumInfo<T1>.Values.Length; } }
		static int Length2 { get { return EnumInfo<T2>.Values.Length; } }
		static int ToIndex<T>(T value) { return EnumInfo.ToIndex<T>(value); } 
	}
}
