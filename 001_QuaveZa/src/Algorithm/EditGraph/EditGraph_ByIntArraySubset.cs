/*
 * Presents the match grid between a window of one int array, laid along the width, and a window of
 * another, laid along the height: cell (x, y) is true when the elements at those offsets are
 * equal.
 */
namespace QuaveZa.Algorithm.EditGraph
{
	internal class EditGraph_ByIntArraySubset : IEditGraph
	{
		private int[] xList;
		private int[] yList;

		private int xIndex;
		private int yIndex;
		private int xCount;
		private int yCount;

		public EditGraph_ByIntArraySubset(int[] xList, int xIndex, int xCount, int[] yList, int yIndex, int yCount)
		{
			this.xList = xList;
			this.xIndex = xIndex;
			this.xCount = xCount;
			this.yList = yList;
			this.yIndex = yIndex;
			this.yCount = yCount;
		}

		#region IEditGraph メンバ

		public int Width
		{
			get { return this.xCount; }
		}

		public int Height
		{
			get { return this.yCount; }
		}

		public bool GetValue(int x, int y)
		{
			// x and y count from the window starts xIndex and yIndex, so x = 0 reads
			// xList[xIndex].
			return this.xList[this.xIndex + x] == this.yList[this.yIndex + y];
		}

		public IEditGraph GetReverse()
		{
			// The reverse keeps the same array references and swaps which window lies along the
			// width and which along the height.
			return new EditGraph_ByIntArraySubset(
				this.yList, this.yIndex, this.yCount, this.xList, this.xIndex, this.xCount);
		}

		#endregion


	}
}
