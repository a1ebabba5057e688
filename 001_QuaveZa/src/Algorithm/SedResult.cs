/*
 * Value type of three counts, Common, X and Y, with value equality and an X/Y swap, plus builders
 * that produce arrays of them from a backward-linked chain of path nodes or from a width and
 * height.
 */
using System;
using System.Collections.Generic;

namespace QuaveZa.Algorithm
{
	public struct SedResult : IEquatable<SedResult>
	{
		public int Common;
		public int X;
		public int Y;

		public SedResult(int common, int x, int y)
		{
			this.Common = common;
			this.X = x;
			this.Y = y;
		}

		public SedResult GetSwapXY()
		{
			return new SedResult(this.Common, this.Y, this.X);
		}

		#region HashEquals

		public bool Equals(SedResult value)
		{
			return
				this.X == value.X &&
				this.Y == value.Y &&
				this.Common == value.Common;
		}

		public override bool Equals(object obj)
		{
			return BasicUtility.EqualsImpl(this, obj);
		}

		public override int GetHashCode()
		{
			// XOR makes (c,x,y) and (c,y,x) hash alike, but Equals still tells them apart.
			return this.X.GetHashCode() ^ this.Y.GetHashCode() ^ this.Common.GetHashCode();
		}

		#endregion

		public override string ToString()
		{
			return string.Format("{{Common={0},X={1},Y={2}}}", Common, X, Y);
		}

		static public void SwapXY(SedResult[] items)
		{
			for (int i = 0; i < items.Length; ++i)
				items[i] = items[i].GetSwapXY();
		}
		/// <summary>
		/// SedのPathNode系で使用する
		/// </summary>
		static public SedResult[] FromPathNode<T>(PathNodeT<T> node)
			where T : PathNodeT<T>
		{
			return FromPathNode(node, 0, 0);
		}
		/// <summary>
		/// Walks the chain back through Prev, closing an entry when matched items have been counted
		/// and a node with X or Y is met, then reverses the list into forward order. Example:
		/// forward nodes (C0,X1,Y0), (C2,X0,Y0), (C0,X0,Y1) give [{0,1,0},{2,0,1}]. lastFixX and
		/// lastFixY go into the entry that ends up first, which becomes a new entry of its own when
		/// both are nonzero and X or Y is already pending.
		/// </summary>
		static public SedResult[] FromPathNode<T>(PathNodeT<T> node, int lastFixX, int lastFixY)
			where T : PathNodeT<T>
		{
			List<SedResult> list = new List<SedResult>();
			SedResult result = new SedResult();

			result.Common = 0;
			result.X = 0;
			result.Y = 0;

			while (node != null)
			{
				result.Common += node.Common;

				if (result.Common != 0)
				{
					if (node.X != 0 || node.Y != 0)
					{
						list.Add(result);
						result.X = 0;
						result.Y = 0;
						result.Common = 0;
					}
				}

				result.X += node.X;
				result.Y += node.Y;

				node = (PathNodeT<T>)node.Prev;
			}

			if (lastFixX != 0 && lastFixY != 0)
			{
				if (result.X != 0 || result.Y != 0)
				{
					list.Add(result);
					result.X = 0;
					result.Y = 0;
					result.Common = 0;
				}
			}

			result.X += lastFixX;
			result.Y += lastFixY;

			if (result.X != 0 || result.Y != 0 || result.Common != 0)
				list.Add(result);

			var res = list.ToArray();

			Array.Reverse(res);

			return res;
		}

		static public SedResult[] FromWidthHeight(int width, int height)
		{
			// Only a zero side gives an answer: both zero yields an empty array, one zero yields a
			// single entry with no Common, and two nonzero sides return null.
			if (width == 0 || height == 0)
			{
				if (width == height) return new SedResult[0];
				return new SedResult[] { new SedResult(0, width, height) };
			}
			else
			{
				return null;
			}
		}

		static public bool operator ==(SedResult left, SedResult right)
		{
			return left.Equals(right);
		}

		static public bool operator !=(SedResult left, SedResult right)
		{
			return !(left == right);
		}
	}
}
