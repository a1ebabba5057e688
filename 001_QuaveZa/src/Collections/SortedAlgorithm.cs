using System;
using System.Collections.Generic;

namespace QuaveZa.Collections {
	/// <summary>
	/// One item of a union of two sorted sequences.
	/// </summary>
	public struct UnionResult<T> {
		public UnionResult(UnionResultModes mode, T value1, T value2) {
			this.Mode = mode;
			this.Value1 = value1;
			this.Value2 = value2;
		}
		public readonly UnionResultModes Mode;
		public readonly T Value1;
		public readonly T Value2;
		/// <summary>
		/// The value of the side that holds it (the first when both do).
		/// </summary>
		public T Value {
			get { return this.Mode == UnionResultModes.Only2 ? this.Value2 : this.Value1; }
		}
	}

	/// <summary>
	/// Algorithms over sorted sequences.
	/// </summary>
	public static class SortedAlgorithm {
		/// <summary>
		/// Walks two sequences sorted by the default comparer together.
		/// </summary>
		public static IEnumerable<UnionResult<T>> Union<T>(IEnumerable<T> list1, IEnumerable<T> list2) {
			if (list1 == null) { throw new ArgumentNullException("list1"); }
			if (list2 == null) { throw new ArgumentNullException("list2"); }
			Comparer<T> comparer = Comparer<T>.Default;
			using (IEnumerator<T> e1 = list1.GetEnumerator())
			using (IEnumerator<T> e2 = list2.GetEnumerator()) {
				bool has1 = e1.MoveNext();
				bool has2 = e2.MoveNext();
				while (has1 || has2) {
					int cmp = !has1 ? 1 : !has2 ? -1 : comparer.Compare(e1.Current, e2.Current);
					if (cmp < 0) {
						yield return new UnionResult<T>(UnionResultModes.Only1, e1.Current, default(T));
						has1 = e1.MoveNext();
					} else if (cmp > 0) {
						yield return new UnionResult<T>(UnionResultModes.Only2, default(T), e2.Current);
						has2 = e2.MoveNext();
					} else {
						yield return new UnionResult<T>(UnionResultModes.Both, e1.Current, e2.Current);
						has1 = e1.MoveNext();
						has2 = e2.MoveNext();
					}
				}
			}
		}
		/// <summary>
		/// Index of the first true in a list of false...true; Count when none.
		/// </summary>
		public static int IndexOf(IList<bool> list) {
			if (list == null) { throw new ArgumentNullException("list"); }
			int lo = 0, hi = list.Count;
			while (lo < hi) {
				int mid = lo + (hi - lo) / 2;
				if (list[mid]) { hi = mid; } else { lo = mid + 1; }
			}
			return lo;
		}
	}
}
