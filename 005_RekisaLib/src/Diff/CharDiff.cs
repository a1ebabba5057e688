/*
 * Turns a list of edit-script runs into a table of groups, each a common run followed by differing
 * text, with start positions on both sides. Positions are running sums of the run lengths, and a
 * last sentinel entry holds the totals. The half-info objects choose the left or right coordinate
 * and binary-search the table, which LeftToRight and RightToLeft use to carry a position across.
 * CharDiff fills the table from a character comparison of two texts and reports which sides
 * differ.
 */
using System;
using System.Collections.Generic;
using System.Text;
using QuaveZa;
using QuaveZa.Algorithm;

namespace RekisaLib.Diff
{
	public class DiffResult
	{
		/// <summary>
		/// Holds Count groups plus the sentinel; the searches depend on positions never decreasing
		/// along it.
		/// </summary>
		private DiffResult.DiffResultItem[] items;

		#region CompLeft/CompRight

		public class CompLeft : IComparer<DiffResultItem>
		{
			public int Compare(DiffResultItem x, DiffResultItem y)
			{
				return x.leftPos.CompareTo(y.leftPos);
			}
		}

		public class CompRight : IComparer<DiffResultItem>
		{
			public int Compare(DiffResultItem x, DiffResultItem y)
			{
				return x.rightPos.CompareTo(y.rightPos);
			}
		}

		#endregion

		#region DiffResultItem

		public struct DiffResultItem
		{
			public int leftPos;

			public int rightPos;

			public int sameCount;
		}

		#endregion

		/// <summary>
		/// Runs (X=2,Y=0,Common=3) and (X=0,Y=1,Common=4) give (0,0,3), (5,3,4) and sentinel
		/// (9,8,0): a group's common run comes first, then its left-only and right-only text.
		/// </summary>
		public DiffResult(SedResult[] items)
		{
			this.items = new DiffResult.DiffResultItem[items.Length + 1];
			int left = 0;
			int right = 0;
			for (int i = 0; i < items.Length; i++)
			{
				this.items[i].leftPos = left;
				this.items[i].rightPos = right;
				this.items[i].sameCount = items[i].Common;
				left += items[i].X + items[i].Common;
				right += items[i].Y + items[i].Common;
			}
			this.items[items.Length].leftPos = left;
			this.items[items.Length].rightPos = right;
			this.items[items.Length].sameCount = 0;
		}

		public DiffResult.DiffResultItem this[int n]
		{
			get
			{
				return this.items[n];
			}
		}

		public int Count
		{
			get
			{
				return this.items.Length - 1;
			}
		}

		public DiffResult.IGetHalfInfo LeftInfo
		{
			get
			{
				return new DiffResult.GetLeftInfoObject(this);
			}
		}

		public DiffResult.IGetHalfInfo RightInfo
		{
			get
			{
				return new DiffResult.GetRightInfoObject(this);
			}
		}

		/// <summary>
		/// True only when the group has no text beyond its common run on either side; an
		/// out-of-range n gives false.
		/// </summary>
		public bool IsNonDiffGroup(int n)
		{
			return n >= 0 && n < this.Count && this.items[n].leftPos + this.items[n].sameCount == this.items[n + 1].leftPos && this.items[n].rightPos + this.items[n].sameCount == this.items[n + 1].rightPos;
		}

		public int LeftToRight(int n)
		{
			if (n < 0)
			{
				return n;
			}
			int group = this.LeftInfo.ToGroup(n);
			n = n - this.items[group].leftPos + this.items[group].rightPos;
			// The sentinel has no successor, so positions past the end map by offset alone.
			if (group < this.Count)
			{
				// Left-only text has no right counterpart, so it is clamped to the next group's
				// right start: in the table above, left 4 is in group 0, maps to 4 and becomes 3.
				n = Math.Min(n, this.items[group + 1].rightPos);
			}
			return n;
		}

		public int RightToLeft(int n)
		{
			if (n < 0)
			{
				return n;
			}
			int group = this.RightInfo.ToGroup(n);
			n = n - this.items[group].rightPos + this.items[group].leftPos;
			if (group < this.Count)
			{
				n = Math.Min(n, this.items[group + 1].leftPos);
			}
			return n;
		}


		#region IGetHalfInfo

		[System.Xml.Serialization.XmlType("DiffResult_IGetHalfInfo")]
		public abstract class IGetHalfInfo
		{
			protected DiffResult result;

			protected IGetHalfInfo(DiffResult result)
			{
				this.result = result;
			}

			public abstract IComparer<DiffResultItem> PosComparer
			{
				get;
			}

			public abstract int ToPos(int group);

			public int ToDiffPos(int group)
			{
				return this.ToPos(group) + result.items[group].sameCount;
			}

			public int ToGroup(int pos)
			{
				DiffResultItem item;
				// Both coordinates take pos, so one probe works with either comparer.
				item.leftPos = (item.rightPos = pos);
				item.sameCount = 0;
				pos = Array.BinarySearch<DiffResultItem>(this.result.items, 0, this.result.items.Length, item, this.PosComparer);
				if (pos < 0)
				{
					// A miss gives the last group starting before pos: for starts 0, 5, 9 and pos
					// 6, ~2 - 1 is group 1.
					pos = ~pos - 1;
				}
				return pos;
			}


			public IntRange ToGroup(IntRange range)
			{
				IComparer<DiffResult.DiffResultItem> posComparer = this.PosComparer;
				DiffResult.DiffResultItem item;
				item.leftPos = (item.rightPos = range.Index);
				item.sameCount = 0;
				int begin = Array.BinarySearch<DiffResult.DiffResultItem>(this.result.items, 0, this.result.items.Length, item, posComparer);
				if (begin < 0)
				{
					begin = ~begin - 1;
				}
				item.leftPos = (item.rightPos = range.End);
				// The end search starts at begin; a miss gives the first group starting after
				// range.End, a hit gives the group starting at it.
				int end = Array.BinarySearch<DiffResult.DiffResultItem>(this.result.items, begin, this.result.items.Length - begin, item, posComparer);
				if (end < 0)
				{
					end = ~end;
				}
				return IntRange.FromBeginEnd(begin, end);
			}
		}

		private class GetLeftInfoObject : IGetHalfInfo
		{
			public GetLeftInfoObject(DiffResult result) : base(result)
			{
			}

			#region Comp

			private class Comp : IComparer<DiffResultItem>
			{
				public int Compare(DiffResultItem x, DiffResultItem y)
				{
					return x.leftPos.CompareTo(y.leftPos);
				}
			}

			#endregion

			public override IComparer<DiffResultItem> PosComparer
			{
				get
				{
					return new GetLeftInfoObject.Comp();
				}
			}

			public override int ToPos(int group)
			{
				return result.items[group].leftPos;
			}
		}

		private class GetRightInfoObject : IGetHalfInfo
		{
			public GetRightInfoObject(DiffResult result) : base(result)
			{
			}

			public class Comp : IComparer<DiffResultItem>
			{
				public int Compare(DiffResultItem x, DiffResultItem y)
				{
					return x.rightPos.CompareTo(y.rightPos);
				}
			}

			public override IComparer<DiffResultItem> PosComparer
			{
				get
				{
					return new GetRightInfoObject.Comp();
				}
			}

			public override int ToPos(int group)
			{
				return this.result.items[group].rightPos;
			}
		}

		#endregion
	}

	#region CharDiff

	public class CharDiff : DiffResult
	{
		#region CompStringBuilder_EditGraph
		/// <summary>
		/// Exposes two string builders as an edit graph with x across and y down, a cell being true
		/// when the characters match.
		/// </summary>
		public class CompStringBuilder_EditGraph : IEditGraph
		{
			private readonly StringBuilder x;

			private readonly StringBuilder y;

			public CompStringBuilder_EditGraph(StringBuilder x, StringBuilder y)
			{
				this.x = x;
				this.y = y;
			}
			public IEditGraph GetReverse()
			{
				// Swapping the builders transposes the graph.
				return new CharDiff.CompStringBuilder_EditGraph(this.y, this.x);
			}

			public bool GetValue(int x, int y)
			{
				return this.x[x] == this.y[y];
			}
			public int Height
			{
				get
				{
					return this.y.Length;
				}
			}

			public int Width
			{
				get
				{
					return this.x.Length;
				}
			}
		}
		#endregion

		public CharDiff(StringBuilder left, StringBuilder right) : base(new SedAlgorithm().Run(new CharDiff.CompStringBuilder_EditGraph(left, right)))
		{
		}

		public CharDiff(string left, string right) : base(new SedAlgorithm().Run(EditGraphFactory.Create<char>(left.ToCharArray(), right.ToCharArray())))
		{
		}

		public CharDiff(SedResult[] data) : base(data)
		{
		}

		/// <summary>
		/// Ors in AddLeft if any group has left-only text and AddRight if any has right-only text;
		/// with no groups the result is None.
		/// </summary>
		public DiffType GetDiffType()
		{
			DiffType result = DiffType.None;
			for (int i = 0; i < Count; i++)
			{
				if (this[i].leftPos + this[i].sameCount != this[i + 1].leftPos)
				{
					result |= DiffType.AddLeft;
				}
				if (this[i].rightPos + this[i].sameCount != this[i + 1].rightPos)
				{
					result |= DiffType.AddRight;
				}
			}
			return result;
		}
	}

	#endregion

	[Flags]
	public enum DiffType
	{
		None = 0,

		AddLeft = 1,

		AddRight = 2,

		AddBoth = AddLeft | AddRight
	}
}
