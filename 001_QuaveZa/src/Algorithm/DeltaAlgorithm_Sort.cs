/*
 * Turns two lists of any element type into two int id lists and hands them to an int diff
 * algorithm, so that elements comparing equal share one id. Run sorts one combined index of both
 * lists by the comparison and then walks the equal runs. EqualRange_Begin opens a run,
 * EqualRange_Item notes which lists it touches, and EqualRange_End gives it an id and writes that
 * id back to each member's original position. Ids index levelList, which IdToLevel exposes to the
 * inner algorithm, and slot 0 holds int.MinValue.
 */
namespace QuaveZa.Algorithm {
	using System;
	using System.Collections.Generic;

	


	/// <summary>
	/// ネットプログラミング 第９回  差分プログラムの作成 キズ（共通要素）を使う方法(23P目のプログラム)より求める。
	/// </summary>
	public class DeltaAlgorithm_Sort<T> {
		/// <summary>
		/// Points at one element: IxX selects xList or yList, and Index is its position in that
		/// list.
		/// </summary>
		private struct OriginalIndex {
			public bool IxX;
			public int Index;
			public override string ToString() {
				return BasicUtility.MemberToString(this);
			}
		}

		private bool includeX;
		private bool includeY;
		private int beginN;
		private T beginValue;

		private IDeltaAlgorithm<int> algorithm;
		private IList<T> xList;
		private IList<T> yList;
		private Comparison<T> comparison;
		private LevelProvider<T> levelOf;

		private OriginalIndex[] original;
		private int[] xIdList;
		private int[] yIdList;

		public DeltaAlgorithm_Sort() : this(new DeltaAlgorithm_Quality<int>()) { }
		public DeltaAlgorithm_Sort(IDeltaAlgorithm<int> algorithm) {
			if (algorithm == null) {
				throw new ArgumentNullException("algorithm");
			}
			this.algorithm = algorithm;
		}

		private List<int> levelList = new List<int>();
		public SedResult[] Run(IList<T> xList, IList<T> yList, Comparison<T> comparison, LevelProvider<T> levelOf) {
			// When FromWidthHeight yields a result for the two counts, it is returned without any
			// sorting.
			SedResult[] simple = SedResult.FromWidthHeight(xList.Count, yList.Count);
			if (simple != null) {
				return simple; // 単純な変更。
			}

			// 特殊処理してでも今まで失った変更にかける！
			this.xList = xList;
			this.yList = yList;
			if (comparison == null) {
				comparison = Comparer<T>.Default.Compare;
			}
			if (levelOf == null) {
				levelOf = delegate(T value) {
					return 0;
				};
			}
			this.comparison = comparison;
			this.levelOf = levelOf;
			// CompareOriginalIndex reads this.comparison and both lists, so they must be assigned
			// before this sort.
			this.CreateOriginalIndexList();
			this.xIdList = new int[xList.Count];
			this.yIdList = new int[yList.Count];
			this.levelList.Clear();
			this.levelList.Add(int.MinValue);
			// EqualRange_Begin(0) reads original[0], so the combined list must hold at least one
			// element here.
			this.EqualRange_Begin(0);
			this.EqualRange_Item(0);
			for (int index = 1; index < this.original.Length; index++) {
				T value = this.ToValue(this.original[index]);
				// A run ends at the first value that differs from the run's first value; sorting
				// groups equal values, so their order inside a run does not matter.
				if (comparison(this.beginValue, value) != 0) {
					this.EqualRange_End(index);
					this.EqualRange_Begin(index);
				}
				this.EqualRange_Item(index);
			}
			this.EqualRange_End(this.original.Length);
			// The ids are passed with a null comparison, and IdToLevel supplies each id's level.
			return this.algorithm.Run(this.xIdList, this.yIdList, null, this.IdToLevel);
		}
		private int IdToLevel(int n) {
			return this.levelList[n];
		}

		private void EqualRange_Begin(int n) {
			this.includeX = false;
			this.includeY = false;
			this.beginN = n;
			this.beginValue = this.ToValue(this.original[n]);
		}
		private void EqualRange_Item(int n) {
			if (this.original[n].IxX) {
				this.includeX = true;
			} else {
				this.includeY = true;
			}
		}
		private void EqualRange_End(int n) {
			int id = 0; // lebel==int.MinValue も同じ0。
			// idを取る
			if (this.includeX && this.includeY) {
				int level = this.levelOf(this.beginValue);
				// A level of int.MinValue keeps id 0 instead of taking a new slot.
				if (level != int.MinValue) {
					id = this.levelList.Count;
					this.levelList.Add(level);
				}
			}
			// idを設定する
			for (int nn = this.beginN; nn < n; nn++) {
				if (this.original[nn].IxX) {
					this.xIdList[this.original[nn].Index] = id;
				} else {
					this.yIdList[this.original[nn].Index] = id;
				}
			}
		}

		private void CreateOriginalIndexList() {
			this.original = new OriginalIndex[this.xList.Count + this.yList.Count];
			for (int index = 0; index < this.xList.Count; index++) {
				this.original[index].Index = index;
				this.original[index].IxX = true;
			}
			for (int index = 0; index < this.yList.Count; index++) {
				this.original[this.xList.Count + index].Index = index;
				this.original[this.xList.Count + index].IxX = false;
			}
			Array.Sort(this.original, this.CompareOriginalIndex);
		}

		private int CompareOriginalIndex(OriginalIndex left, OriginalIndex right) {
			return this.comparison(this.ToValue(left), this.ToValue(right));
		}

		private T ToValue(OriginalIndex index) {
			if (index.IxX) {
				return this.xList[index.Index];
			} else {
				return this.yList[index.Index];
			}
		}
	}
}
