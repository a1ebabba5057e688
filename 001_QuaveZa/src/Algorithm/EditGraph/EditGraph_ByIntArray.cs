/*
 * Edit graph over two int sequences, with Width from the first and Height from the second; point
 * (x, y) matches when the two ints are equal, and GetReverse swaps the sequences so the axes trade
 * places.
 */
namespace QuaveZa.Algorithm.EditGraph {
	internal class EditGraph_ByIntArray : IEditGraph {
		private int[] xList;
		private int[] yList;

		public EditGraph_ByIntArray(int[] xList, int[] yList) {
			this.xList = xList;
			this.yList = yList;
		}
		public int Width {
			get { return this.xList.Length; }
		}
		public int Height {
			get { return this.yList.Length; }
		}
		public bool GetValue(int x, int y) {
			return this.xList[x] == this.yList[y];
		}
		public IEditGraph GetReverse() {
			return new EditGraph_ByIntArray(this.yList, this.xList);
		}
	}
}
