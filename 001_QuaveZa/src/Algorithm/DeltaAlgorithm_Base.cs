/*
 * Splits a list into alternating runs by a per-item level, so a diff can first work on a reduced
 * list of the higher-level items. CreateRangeList records each run of items at or above a
 * threshold ("enabled"), followed by the run below it ("disabled") and that run's highest level.
 * CreateCurrentList copies only the enabled items. CreateDataSet bundles the original list, the
 * reduced list and the range list. DataPosition then walks the range list so a position in the
 * reduced list can be mapped back to an index in the original list. The level function must be set
 * through LevelOf before these methods run, because they call levelOf directly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;

namespace QuaveZa.Algorithm
{
	public class DeltaAlgorithm_Base<T>
	{
		/// <summary>
		/// If the last real range has no disabled part, it is replaced by the End sentinel, so the
		/// trailing enabled run reads as unbounded (EnableLength int.MaxValue). CreateDataSet calls
		/// this only after CreateCurrentList has summed the real lengths.
		/// </summary>
		protected static void FixRangeList(Range[] rangeList)
		{
			if (rangeList.Length >= 2)
			{
				if (rangeList[rangeList.Length - 2].DisableLength == 0)
				{
					rangeList[rangeList.Length - 2] = Range.End;
				}
			}
		}

		protected int GetMaxLevel(IList<T> list)
		{
			return this.GetMaxLevel(list, 0, list.Count);
		}

		protected int GetMaxLevel(IList<T> list, int index, int count)
		{
			// For count 0 this stays int.MinValue, which DeltaAlgorithm_Light.Run_Impl treats as
			// having no levels to split on.
			var origin = int.MinValue;
			for (int i = 0; i < count; i++)
			{
				origin = Math.Max(origin, levelOf(list[index + i]));
			}

			return origin;
		}

		/// <summary>
		/// Example with level 2 and item levels [2,2,0,1,2]: the result is Range(2,2,1),
		/// Range(1,0,int.MinValue), End. An empty list gives only [End], and a list that starts
		/// with low items gives a first range with EnableLength 0.
		/// </summary>
		protected Range[] CreateRangeList(IList<T> list, int level)
		{
			var result = new List<Range>();

			int iBegin = 0;
			int iLast = 0;
			int levelMax;

			int i = 0;
			while (i < list.Count)
			{
				iBegin = i;
				while (i < list.Count)
				{
					if (levelOf(list[i]) < level)
					{
						break;
					}

					i++;
				}

				iLast = i;

				levelMax = int.MinValue;
				// Consumes items below the threshold and keeps their maximum. An item not above
				// levelMax is skipped without a test, because it is then below level as well.
				while (i < list.Count)
				{
					var item = levelOf(list[i]);
					if (item > levelMax)
					{
						if (item >= level)
						{
							break;
						}

						levelMax = item;
					}

					i++;
				}

				result.Add(new Range(iLast - iBegin, i - iLast, levelMax));

			}

			result.Add(Range.End);

			return result.ToArray();
		}

		/// <summary>
		/// Using the example above, count is 3 and the result holds original items 0, 1 and 4. The
		/// list is returned unchanged when it is empty or when nothing is disabled.
		/// </summary>
		protected IList<T> CreateCurrentList(Range[] rangeList, IList<T> src)
		{
			if (rangeList.Length == 0 || rangeList.Length == 1 && rangeList[0].DisableLength == 0)
			{
				return src;
			}

			int count = 0;
			// The loop bound leaves out the trailing End, whose EnableLength is int.MaxValue.
			for (int i = 0; i < rangeList.Length - 1; i++)
			{
				count += rangeList[i].EnableLength;
			}

			if (count == src.Count)
			{
				return src;
			}

			var result = new T[count];

			int inSrc = 0;
			int inResult = 0;
			for (int iRange = 0; iRange < rangeList.Length - 1; iRange++)
			{
				var range = rangeList[iRange];

				for (int i = 0; i < range.EnableLength; i++)
				{
					result[inResult + i] = src[inSrc + i];
				}

				inSrc += range.EnableLength;
				inSrc += range.DisableLength;
				inResult += range.EnableLength;
			}

			return result;

		}

		protected DataSet CreateDataSet(IList<T> list, int level)
		{
			var result = new DataSet();
			result.OriginalList = list;
			result.RangeList = this.CreateRangeList(list, level);
			result.CurrentList = this.CreateCurrentList(result.RangeList, list);

			FixRangeList(result.RangeList);
			return result;
		}

		protected int DefaultLevelProvider(T item)
		{
			return 0;
		}

		protected LevelProvider<T> LevelOf
		{
			get
			{
				return this.levelOf;
			}
			set
			{
				if (value == null)
				{
					// Null maps to a provider that gives every item level 0.
					this.levelOf = DefaultLevelProvider;
				}
				else
				{
					this.levelOf = value;
				}
			}
		}
		private LevelProvider<T> levelOf;

		protected struct Range
		{
			public static readonly Range Zero = new Range(0, 0);
			/// <summary>
			/// Sentinel: its huge EnableLength stops every walk in DataPosition before it can pass
			/// the end of the range list.
			/// </summary>
			public static readonly Range End = new Range(int.MaxValue, 0);
			public int EnableLength;
			public int DisableLength;
			public int DisableLevelMax;
			private Range(int enableLength, int disableLength) : this(enableLength, disableLength, int.MinValue)
			{
			}
			public Range(int enableLength, int disableLength, int disableLevelMax)
			{
				this.EnableLength = enableLength;
				this.DisableLength = disableLength;
				this.DisableLevelMax = disableLevelMax;
			}
			public override string ToString()
			{
				return BasicUtility.MemberToString(this);
			}
		}

		/// <summary>
		/// NBase is an index into the original list and NRange is the current index in the range
		/// list. Range is a working copy whose EnableLength shrinks as the position moves through
		/// the enabled run.
		/// </summary>
		protected struct DataPosition
		{
			public int NBase;
			public int NRange;
			public Range Range;

			public void MoveInEnable(int n)
			{
				Debug.Assert(n <= this.Range.EnableLength);
				this.NBase += n;
				this.Range.EnableLength -= n;
			}

			public void MoveToDisable(ref int n)
			{
				Debug.Assert(n >= this.Range.EnableLength);

				this.NBase += this.Range.EnableLength;
				n -= this.Range.EnableLength;
				this.Range.EnableLength = 0;
			}

			public void MoveToEnable(Range[] rangeList)
			{
				Debug.Assert(this.Range.EnableLength == 0);
				this.NBase += this.Range.DisableLength;
				this.NRange++;
				this.Range = rangeList[this.NRange];
			}

			/// <summary>
			/// Adds the skipped disabled length to count, so count grows from reduced-list items to
			/// original-list items.
			/// </summary>
			public void MoveToEnable(Range[] rangeList, ref int count)
			{
				Debug.Assert(this.Range.EnableLength == 0);
				this.NBase += this.Range.DisableLength;
				count += this.Range.DisableLength;
				this.NRange++;
				this.Range = rangeList[this.NRange];
			}

			/// <summary>
			/// Moves forward count reduced-list items. Each disabled run crossed on the way is
			/// added to count and its level is folded into levelMax. Because the test is &lt;=,
			/// landing exactly at the end of an enabled run also crosses the disabled run after it.
			/// Example: at Range(2,2,1) followed by End, count 3 gives NBase 5, count 5 and
			/// levelMax 1.
			/// </summary>
			public void MoveToDeltaEnd(DataSet data, ref int count, ref int levelMax)
			{
				var n = count;

				while (this.Range.EnableLength <= n)
				{
					this.MoveToDisable(ref n);
					levelMax = Math.Max(levelMax, this.Range.DisableLevelMax);

					this.MoveToEnable(data.RangeList, ref count);
				}

				this.MoveInEnable(n);

			}

			public static DataPosition GetFirst(Range[] rangeList)
			{
				var result = new DataPosition();
				result.NBase = 0;
				result.NRange = 0;
				result.Range = rangeList[0];
				return result;
			}

			public override string ToString()
			{
				return BasicUtility.MemberToString(this);
			}
		}

		protected struct DataSet
		{
			public IList<T> OriginalList;
			public IList<T> CurrentList;
			public Range[] RangeList;
		}
	}
}
