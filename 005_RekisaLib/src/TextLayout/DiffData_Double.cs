/*
 * Builds lists of diff boundaries: each entry is a position and the diff type that holds from it
 * up to the next entry, with a last entry marking the end. Convert turns one side's groups,
 * alternating common and changed text, into such a list. Merge walks a left and a right list
 * together and emits each boundary with the set of sides inside a difference at that point.
 */
using System;
using QuaveZa;
using RekisaLib.Diff;

namespace RekisaLib.TextLayout
{
	public class DiffData_Double
	{
		/// <summary>
		/// Holds Count entries plus the end marker.
		/// </summary>
		public ItemType[] items;

		public bool isPixel;

		#region DiffDataBlockType

		[System.Xml.Serialization.XmlType("DiffData_Double_ItemType")]
		public struct ItemType
		{
			public int pos;

			public Diff.DiffType type;

			public ItemType(int pos, Diff.DiffType type)
			{
				this.pos = pos;
				this.type = type;
			}
		}

		#endregion

		public DiffData_Double(int count)
		{
			items = new ItemType[count + 1];
			isPixel = false;
		}

		public int Count
		{
			get
			{
				return items.Length - 1;
			}
		}

		public ItemType this[int n]
		{
			get
			{
				return items[n];
			}
		}

		public bool IsPixel
		{
			get
			{
				return isPixel;
			}
			set
			{
				isPixel = value;
			}
		}

		/// <summary>
		/// One unchanged span from range.Index to range.End.
		/// </summary>
		public static DiffData_Double MakeNonDiff(IntRange range)
		{
			DiffData_Double result = new DiffData_Double(1);
			result.items[0] = new DiffData_Double.ItemType(range.Index, Diff.DiffType.None);
			result.items[1] = new DiffData_Double.ItemType(range.End, Diff.DiffType.None);
			return result;
		}

		public static DiffData_Double[] Convert(DiffData_Single[] items, Diff.DiffType type)
		{
			DiffData_Double[] result = new DiffData_Double[items.Length];
			for (int i = 0; i < items.Length; i++)
			{
				result[i] = Convert(items[i], type);
			}
			return result;
		}

		public static DiffData_Double Convert(DiffData_Single items, Diff.DiffType type)
		{
			if (items == null)
			{
				return null;
			}
			// Item i spans pos to diffPos as common text and diffPos to item i+1's pos as changed
			// text; items (0,3), (5,7), (9,_) give (0,None), (3,type), (5,None), (7,type),
			// (9,None).
			DiffData_Double result = new DiffData_Double(items.Count * 2);
			int n = 0;
			int i;
			for (i = 0; i < items.Count; i++)
			{
				result.items[n] = new DiffData_Double.ItemType(items[i].pos, Diff.DiffType.None);
				n++;
				result.items[n] = new DiffData_Double.ItemType(items[i].diffPos, type);
				n++;
			}
			// The loop leaves i at items.Count, so the last item's pos ends the list and its
			// diffPos is never read.
			result.items[n] = new DiffData_Double.ItemType(items[i].pos, Diff.DiffType.None);
			return result;
		}

		public static DiffData_Double[] Merge(DiffData_Single[] left, DiffData_Single[] right)
		{
			// Pairs entries by index, sized by left, so right needs at least as many.
			DiffData_Double[] result = new DiffData_Double[left.Length];
			for (int i = 0; i < left.Length; i++)
			{
				result[i] = Merge(left[i], right[i]);
			}
			return result;
		}

		public static DiffData_Double Merge(DiffData_Single left, DiffData_Single right)
		{
			// A missing or empty side yields the other side converted alone; if that side is null
			// too, the result is null.
			if (left == null || left.Count == 0)
			{
				return Convert(right, DiffType.AddRight);
			}
			if (right == null || right.Count == 0)
			{
				return Convert(left, DiffType.AddLeft);
			}
			// Each difference adds at most a start and an end, plus one entry for the start.
			ItemType[] merged = new ItemType[(left.Count + right.Count) * 2 + 1];
			merged[0].pos = Math.Min(left[0].pos, right[0].pos);
			merged[0].type = DiffType.None;
			int count = 1;
			int leftIndex = 0;
			int rightIndex = 0;
			// The last emitted type is the state, naming the sides inside a difference; each step
			// emits the nearest next boundary and advances a side once its change ends. Both
			// lists' positions are compared directly, so they must share one scale. Left change
			// 2..5 and right change 3..8 from 0 give (0,None), (2,AddLeft), (3,AddBoth),
			// (5,AddRight), (8,None).
			while (leftIndex != left.Count && rightIndex != right.Count)
			{
				switch (merged[count - 1].type)
				{
					// The earlier difference start opens its side; equal starts open both.
					case DiffType.None:
						{
							DiffData_Single.ItemType leftItem = left[leftIndex];
							if (leftItem.diffPos < right[rightIndex].diffPos)
							{
								merged[count].pos = left[leftIndex].diffPos;
								merged[count].type = DiffType.AddLeft;
							}
							else
							{
								merged[count].pos = right[rightIndex].diffPos;
								DiffData_Single.ItemType leftItem2 = left[leftIndex];
								if (leftItem2.diffPos == right[rightIndex].diffPos)
								{
									merged[count].type = DiffType.AddBoth;
								}
								else
								{
									merged[count].type = DiffType.AddRight;
								}
							}
							break;
						}
					case DiffType.AddLeft:
						// Either the left change ends first, or the right change starts first, or
						// both happen at one point, where left closes as right opens.
						if (left[leftIndex + 1].pos < right[rightIndex].diffPos)
						{
							merged[count].pos = left[leftIndex + 1].pos;
							merged[count].type = DiffType.None;
							leftIndex++;
						}
						else
						{
							merged[count].pos = right[rightIndex].diffPos;
							if (left[leftIndex + 1].pos == right[rightIndex].diffPos)
							{
								merged[count].type = DiffType.AddRight;
								leftIndex++;
							}
							else
							{
								merged[count].type = DiffType.AddBoth;
							}
						}
						break;
					case DiffType.AddRight:
						if (right[rightIndex + 1].pos < left[leftIndex].diffPos)
						{
							merged[count].pos = right[rightIndex + 1].pos;
							merged[count].type = DiffType.None;
							rightIndex++;
						}
						else
						{
							merged[count].pos = left[leftIndex].diffPos;
							if (right[rightIndex + 1].pos == left[leftIndex].diffPos)
							{
								merged[count].type = DiffType.AddLeft;
								rightIndex++;
							}
							else
							{
								merged[count].type = DiffType.AddBoth;
							}
						}
						break;
					case DiffType.AddBoth:
						// The earlier end closes its side; equal ends close both.
						if (left[leftIndex + 1].pos < right[rightIndex + 1].pos)
						{
							merged[count].pos = left[leftIndex + 1].pos;
							merged[count].type = DiffType.AddRight;
							leftIndex++;
						}
						else
						{
							merged[count].pos = right[rightIndex + 1].pos;
							if (left[leftIndex + 1].pos == right[rightIndex + 1].pos)
							{
								merged[count].type = DiffType.None;
								leftIndex++;
							}
							else
							{
								merged[count].type = DiffType.AddLeft;
							}
							rightIndex++;
						}
						break;
				}
				count++;
			}
			// A side's index only advances as its change ends, so here the last type is None or
			// the remaining side's own type; an open change is closed before the rest are copied.
			if (leftIndex < left.Count)
			{
				if (merged[count - 1].type == DiffType.AddLeft)
				{
					merged[count].pos = left[leftIndex + 1].pos;
					merged[count].type = DiffType.None;
					leftIndex++;
					count++;
				}
				while (leftIndex < left.Count)
				{
					merged[count] = new DiffData_Double.ItemType(left[leftIndex].diffPos, DiffType.AddLeft);
					count++;
					merged[count] = new DiffData_Double.ItemType(left[leftIndex + 1].pos, DiffType.None);
					count++;
					leftIndex++;
				}
			}
			else if (rightIndex < right.Count)
			{
				if (merged[count - 1].type == DiffType.AddRight)
				{
					merged[count].pos = right[rightIndex + 1].pos;
					merged[count].type = DiffType.None;
					rightIndex++;
					count++;
				}
				while (rightIndex < right.Count)
				{
					merged[count] = new DiffData_Double.ItemType(right[rightIndex].diffPos, DiffType.AddRight);
					count++;
					merged[count] = new DiffData_Double.ItemType(right[rightIndex + 1].pos, DiffType.None);
					count++;
					rightIndex++;
				}
			}
			// This allocates exactly count entries, the extra slot being the end marker.
			DiffData_Double result = new DiffData_Double(count - 1);
			for (int i = 0; i < count; i++)
			{
				result.items[i] = merged[i];
			}
			return result;
		}
	}
}
