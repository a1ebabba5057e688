/*
 * Adapts two lists into an edit graph whose cells say whether item x of the first list equals item
 * y of the second under the given comparer.
 */
using System.Collections.Generic;

namespace QuaveZa.Algorithm.EditGraph {
	internal class EditGraph_ByList<T> : IEditGraph {
		private IList<T> xList;
		private IList<T> yList;
		private IEqualityComparer<T> comparer;

		public EditGraph_ByList(IList<T> xList, IList<T> yList, IEqualityComparer<T> comparer) {
			this.xList = xList;
			this.yList = yList;
			this.comparer = comparer;
		}
		public int Width {
			get { return this.xList.Count; }
		}
		public int Height {
			get { return this.yList.Count; }
		}
		public bool GetValue(int x, int y) {
			return this.comparer.Equals(this.xList[x], this.yList[y]);
		}
		/// <summary>
		/// The lists and comparer are passed on as they are, so the reversed graph's GetValue(y, x)
		/// gives the same answer as this graph's GetValue(x, y).
		/// </summary>
		public IEditGraph GetReverse() {
			return new EditGraph_ByList<T>(this.yList, this.xList, this.comparer);
		}
	}
}
