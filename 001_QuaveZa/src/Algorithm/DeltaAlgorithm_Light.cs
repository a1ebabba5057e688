using System;
using System.Collections.Generic;
using System.Linq;

using QuaveZa.Collections;

namespace QuaveZa.Algorithm
{
	/// <summary>
	/// Computes a diff as a list of SedResult entries, each a run of Common matching items followed
	/// by X items changed in x and Y items changed in y. Without a level provider it diffs the
	/// whole lists at once. With one, it diffs only the highest-level items, maps each entry back
	/// to original positions, and recurses on the skipped stretches at lower levels. Every step
	/// appends through PushResult into the shared result list, which each Run clears first.
	/// </summary>
	public class DeltaAlgorithm_Light<T> : DeltaAlgorithm_Base<T>, IDeltaAlgorithm<T>
	{
		private List<SedResult> result = new List<SedResult>();
		private IEqualityComparer<T> comparer;
		SedAlgorithm algorithm = new SedAlgorithm();

		public SedResult[] Run(IList<T> xList, IList<T> yList)
		{
			return Run(xList, yList, null);
		}

		public SedResult[] Run(IList<T> xList, IList<T> yList, IEqualityComparer<T> comparer)
		{
			return Run(xList, yList, comparer, null);
		}

		public SedResult[] Run(IList<T> xList, IList<T> yList, IEqualityComparer<T> comparer, LevelProvider<T> levelOf)
		{
			if (levelOf == null)
			{
				return this.algorithm.Run(EditGraphFactory.Create(xList, yList, comparer));
			}

			this.LevelOf = levelOf;
			this.comparer = comparer;

			this.result.Clear();
			// A zero seed entry, so PushResult always has a previous entry to merge with. If it is
			// still the only entry at the end, the lists produced no output and an empty array is
			// returned.
			this.result.Add(new SedResult(0, 0, 0));
			this.Run_Impl(xList, yList);
			if (this.result.Count == 1 && this.result[0] == new SedResult(0, 0, 0))
			{
				this.result.Clear();
			}
			return this.result.ToArray();
		}

		private void Run_Impl(IList<T> xList, IList<T> yList)
		{
			this.Run_Impl(xList, yList, Math.Max(this.GetMaxLevel(xList), this.GetMaxLevel(yList)));
		}

		private void Run_Impl(IList<T> xList, IList<T> yList, int level)
		{
			// int.MinValue means there are no levels to split on, for example an empty side, so
			// the whole stretch becomes one change.
			if (level == int.MinValue)
			{
				this.PushResult(new SedResult(0, xList.Count, yList.Count));
				return;
			}

			var xData = this.CreateDataSet(xList, level);
			var yData = this.CreateDataSet(yList, level);

			var sed = this.algorithm.Run(EditGraphFactory.Create(xData.CurrentList, yData.CurrentList, this.comparer));

			var xPos = DataPosition.GetFirst(xData.RangeList);
			var yPos = DataPosition.GetFirst(yData.RangeList);

			for (int iResult = 0; iResult < sed.Length; iResult++)
			{
				var item = sed[iResult];

				// While the common run crosses a range boundary in either list, emit the shorter
				// remaining enabled part as common and handle the disabled run found at that
				// boundary. End guarantees the loop stops.
				while (true)
				{
					var n = Math.Min(xPos.Range.EnableLength, yPos.Range.EnableLength);
					if (n >= item.Common)
					{
						break;
					}

					this.PushResult(new SedResult(n, 0, 0));
					xPos.MoveInEnable(n);
					yPos.MoveInEnable(n);
					item.Common -= n;


					// After subtracting n, at least one side is at 0, so equality means both lists
					// reached a disabled run together. Those two runs are diffed recursively at
					// the lower of their two maximum levels.
					if (xPos.Range.EnableLength == yPos.Range.EnableLength)
					{
						this.Run_Impl(
							xList.Subset(xPos.NBase, xPos.Range.DisableLength),
							yList.Subset(yPos.NBase, yPos.Range.DisableLength),
							Math.Min(xPos.Range.DisableLevelMax, yPos.Range.DisableLevelMax));

						xPos.MoveToEnable(xData.RangeList);
						yPos.MoveToEnable(yData.RangeList);
					}
					else if (xPos.Range.EnableLength < yPos.Range.EnableLength)
					{
						// Only x reached a disabled run, so the whole of it is reported as items
						// changed on the x side.
						this.PushResult(new SedResult(0, xPos.Range.DisableLength, 0));
						xPos.MoveToEnable(xData.RangeList);
					}
					else
					{
						this.PushResult(new SedResult(0, 0, yPos.Range.DisableLength));
						yPos.MoveToEnable(yData.RangeList);
					}
				}
				xPos.MoveInEnable(item.Common);
				yPos.MoveInEnable(item.Common);

				// The change reaches or crosses a disabled run in one of the lists, so both sides
				// are widened to their original item counts and rediffed at the highest level
				// crossed. If no run is crossed, levelMax stays int.MinValue and the stretch
				// becomes a plain change.
				if (xPos.Range.EnableLength <= item.X || yPos.Range.EnableLength <= item.Y)
				{
					this.PushResult(new SedResult(item.Common, 0, 0));
					int levelMax = int.MinValue;
					xPos.MoveToDeltaEnd(xData, ref item.X, ref levelMax);
					yPos.MoveToDeltaEnd(yData, ref item.Y, ref levelMax);

					Run_Impl(
						xList.Subset(xPos.NBase - item.X, item.X),
						yList.Subset(yPos.NBase - item.Y, item.Y),
						levelMax);
				}
				else
				{
					this.PushResult(item);
					xPos.MoveInEnable(item.X);
					yPos.MoveInEnable(item.Y);
				}
			}

		}

		/// <summary>
		/// Merges entries: a previous entry with no changes is folded into the new item's Common,
		/// and a new item with no Common adds its changes to the previous entry. Example: (3,0,0)
		/// then (2,1,0) gives (5,1,0), and a later (0,0,2) gives (5,1,2).
		/// </summary>
		private void PushResult(SedResult item)
		{
			var old = this.result[this.result.Count - 1];

			if (old.X == 0 && old.Y == 0)
			{
				item.Common += old.Common;
				this.result[this.result.Count - 1] = item;
				return;
			}

			if (item.Common == 0)
			{
				old.X += item.X;
				old.Y += item.Y;
				this.result[this.result.Count - 1] = old;
				return;
			}

			this.result.Add(item);
		}
	}

	public class DeltaAlgorithmFactory_Light : IDeltaAlgorithmFactory
	{
		public IDeltaAlgorithm<T> Create<T>()
		{
			return new DeltaAlgorithm_Light<T>();
		}
	}

}
