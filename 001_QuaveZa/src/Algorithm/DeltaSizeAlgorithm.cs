/*
 * Measures how far two lists differ by advancing a furthest-reaching point on each diagonal, round
 * by round. SetList stores the lists with the longer one as listX and resets the state. Run
 * advances rounds until diagonal delta reaches the end of the shorter list and returns that round
 * count. If the limit runs out, Run returns -1 and keeps its state, so a later call with a larger
 * limit resumes. After a success the lists are dropped, and later Run calls return the cached
 * result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace QuaveZa.Algorithm
{
	public class DeltaSizeAlgorithm<T>
	{
		private IList<T> listX;
		private IList<T> listY;
		private IEqualityComparer<T> euqals;
		private int[] yList;
		private int yListBase;

		public DeltaSizeAlgorithm()
			: this(EqualityComparer<T>.Default)
		{
		}

		public DeltaSizeAlgorithm(IEqualityComparer<T> equals)
		{
			if (equals == null)
			{
				throw new ArgumentNullException("equals");
			}
			this.euqals = equals;
		}
		/// <summary>
		/// -1 means SetList has never been called, so Run throws.
		/// </summary>
		int result = -1;

		public void SetList(IList<T> list1, IList<T> list2)
		{
			if (list1 == null)
			{
				throw new ArgumentNullException("list1");
			}
			if (list2 == null)
			{
				throw new ArgumentNullException("list2");
			}

			this.listX = list1;
			this.listY = list2;

			if (this.listX.Count < this.listY.Count)
			{
				BasicUtility.Swap(ref this.listX, ref this.listY);
			}

			this.InitYList();

			this.result = 0;

		}


		public int Run()
		{
			return this.Run(int.MaxValue);
		}

		public int Run(int limit)
		{
			if (this.listX == null)
			{
				if (result == -1)
				{
					throw new InvalidOperationException();
				}
				return result;
			}

			var m = this.listX.Count;
			var n = this.listY.Count;

			var delta = m - n;

			while (result < limit)
			{
				// Each round updates the diagonals below delta from the lowest upward, the
				// diagonals above delta from the highest downward, and then delta itself, so each
				// step reads neighbours already updated this round.
				for (int k = -result; k < delta; k++)
				{
					this.CalcNext(k, n);
				}

				for (int k = result; k > 0; k--)
				{
					// Count n - k keeps y in range so that x = y + k + delta never passes the end
					// of listX.
					CalcNext(k + delta, n - k);
				}

				CalcNext(delta, n);

				if (this.GetY(delta) == n + 2)
				{
					listX = null;
					listY = null;
					return result;
				}
				result++;
			}

			return -1;
		}

		private void CalcNext(int pos, int count)
		{
			CalcNext(
				ref yList[pos + yListBase - 1],
				ref yList[pos + yListBase],
				ref yList[pos + yListBase + 1],
				pos,
				count);
		}

		/// <summary>
		/// Values are stored as y + 2, so 0 means unreached. The new start is the larger of the
		/// left neighbour and the right neighbour plus one, and then it follows matching items
		/// along diagonal pos, where x = pos + y.
		/// </summary>
		private void CalcNext(ref int left, ref int next, ref int right, int pos, int count)
		{
			if (left < right + 1)
			{
				next = right;
				next = next + 1;
			}
			else
			{
				next = left;
			}

			var k = next - 2;

			int k2 = 0;
			while (k2 < count - k)
			{
				if (!this.euqals.Equals(this.listX[pos + k + k2], this.listY[k + k2]))
				{
					break;
				}
				k2++;
			}

			next = k + k2 + 2;
		}

		private int GetY(int n)
		{
			return yList[yListBase + n];
		}

		private void InitYList()
		{
			var m = this.listX.Count;
			var n = this.listY.Count;
			Debug.Assert(m >= n);

			// Covers diagonals from -(n+1) to m+1. yListBase maps diagonal -(n+1) to index 0.
			var count1 = m + n + 3;

			if (this.yList == null || this.yList.Length < count1)
			{
				this.yList = new int[count1];
			}
			else
			{
				for (int i = 0; i < count1; i++)
				{
					yList[i] = 0;
				}
			}

			this.yListBase = n + 1;

			// Gives diagonal 1 the stored value 1 (y = -1), so the first update of diagonal 0
			// starts at y 0.
			this.yList[yListBase + 1] = 1;
		}
	}
}
