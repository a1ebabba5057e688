/*
 * Pairs lists from two collections, or one collection with itself, and yields each chosen pair as
 * a NearListFinderResult whose Delta comes from DeltaSizeAlgorithm plus the size difference. Each
 * index pair that passes the static filter becomes an ItemType, and the sorted size differences of
 * those pairs become a rising series of limits. At each limit, the items whose size difference
 * fits are prepared and run. Found pairs are yielded sorted by Delta, and the dynamic filter
 * retires remaining pairs that conflict with each find. After the size limits are used up, the
 * leftover items are retried with a limit that grows by one until none remain, and all of this
 * work happens lazily during MoveNext.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QuaveZa.Collections;

namespace QuaveZa.Algorithm
{
	/// <summary>
	/// ListContainerを探索し、近いリストを検索する。
	/// </summary>
	public static class NearListFinder
	{
		static public IEnumerator<NearListFinderResult> Run<T, L>(IList<L> left, IList<L> right, StaticFilter staticFilter, DynamicFilter dynamicFilter, IEqualityComparer<T> equals) 
			where L : IList<T>
		{
			if (left == null) throw new ArgumentNullException("left");
			if (right == null) throw new ArgumentNullException("right");
			if (staticFilter == null) throw new ArgumentNullException("staticFilter");
			if (dynamicFilter == null) throw new ArgumentNullException("dynamicFilter");
			if (equals == null) equals = EqualityComparer<T>.Default;

			if (left.Count == 0 || right.Count == 0)
				return EmptyEnumerator<NearListFinderResult>.Instance;

			Worker<T> worker = new Worker<T>(
					GetDeltaSizeList<T, L>(left, right, staticFilter),
					Worker<T>.CreateItems(left, right, staticFilter),
					dynamicFilter,
					equals);
			return worker.Run();
		}

		static public IEnumerator<NearListFinderResult> Run<T, L>(IList<L> left, IList<L> right, bool allowLeftDuplicate, bool allowRightDuplicate, IEqualityComparer<T> equals)
			where L : IList<T>
		{
			// Two-collection form: every pair is a candidate, and a found pair retires later pairs
			// that reuse its left index or its right index, unless duplicates are allowed on that
			// side.
			return
				Run(left, right,
				(l, r) => { return true; },
				delegate(NearListFinderResult result, int l, int r)
				{
					if (!allowLeftDuplicate && result.Left == l) return false;
					if (!allowRightDuplicate && result.Right == r) return false;
					return true;
				},
				equals);
		}

		static public IEnumerator<NearListFinderResult> Run<T, L>(IList<L> list, bool allowDuplicate, IEqualityComparer<T> equals)
			where L : IList<T>
		{
			// Self-pairing form: the static filter drops an index paired with itself, and the
			// dynamic filter always retires the mirror (b,a) once (a,b) is found; without
			// allowDuplicate, any pair sharing either index with a find is retired too.
			return
				Run(list, list,
				(l, r) => { return l != r; },
				delegate(NearListFinderResult result, int l, int r)
				{
					if (result.Left == r && result.Right == l) return false;
					if (!allowDuplicate && (result.Left == l || result.Left == r || result.Right == l || result.Right == r)) return false;
					return true;
				},
				equals);
		}

		/// <summary>
		/// 出力される要素数の差リストを配列の順に並べたリストを返す。
		/// </summary>
		static private int[] GetDeltaSizeList<T, L>(IList<L> left, IList<L> right, StaticFilter filter)
			where L : IList<T>
		{
			// Example: left counts [3,5] and right count [4] give differences 1 and 1. Sorting
			// puts equal values next to each other before Unique runs, and the array holds the
			// ascending limits that GetWorker steps through.
			List<int> deltaList = new List<int>();

			for(int l = 0; l < left.Count; ++l)
			for (int r = 0; r <right.Count; ++r)
			{
				if (filter(l, r))
					deltaList.Add(Math.Abs(left[l].Count - right[r].Count));
			}

			deltaList.Sort();

			ListAlgorithm.Unique(deltaList);

			return deltaList.ToArray();
		}

		#region Worker
		public delegate bool StaticFilter(int left, int right);
		public delegate bool DynamicFilter(NearListFinderResult result, int left, int right);

		class Worker<T>
		{
			#region private

			IEqualityComparer<T> equals;
			DynamicFilter filter;
			IEnumerator<NearListFinderResult> worker;

			public Worker(int[] deltaSizeList, List<ItemType> items, DynamicFilter filter, IEqualityComparer<T> equals)
			{
				this.equals = equals;
				this.filter = filter;

				// GetWorker is an iterator, so this only creates the enumerator; no item is run
				// until the caller's first MoveNext.
				worker = GetWorker(deltaSizeList, items);
			}

			public IEnumerator<NearListFinderResult> Run()
			{
				return worker;
			}

			IEnumerator<NearListFinderResult> GetWorker(int[] deltaSizeList, List<ItemType> items)
			{
				List<NearListFinderResult> results = new List<NearListFinderResult>();

				for (int i = 0; i < deltaSizeList.Length; ++i)
				{
					int limit = deltaSizeList[i];

					foreach (var item in items)
					{
						// Run is reached only after ReadyAlgorithm has given the item an
						// algorithm. SetFinishedList can finish items this same foreach has not
						// reached yet, and the Finished test then skips them; removal waits until
						// after the pass.
						if (!item.Finished && item.ReadyAlgorithm(limit, equals) && item.Run(limit))
						{
							SetFinishedList(items, item.Result);

							results.Add(item.Result);
						}
					}

					items.RemovesAs(item => item.Finished);
					results.Sort((l, r) => l.Delta.CompareTo(r.Delta));
					
					for (int j = 0; j < results.Count; ++j)
						yield return results[j];

					results.Clear();
				}

				// The last delta is the largest, so every unfinished item already got an algorithm
				// in the final pass above and can be run directly. Here the limit grows by one per
				// pass, and results are yielded as they are found, not sorted within a pass.
				for (int limit = deltaSizeList.Length == 0 ? 0 : deltaSizeList[deltaSizeList.Length - 1]; items.Count != 0; ++limit)
				{
					foreach (var item in items)
					{
						if (!item.Finished && item.Run(limit))
						{
							SetFinishedList(items, item.Result);
							yield return item.Result;
						}
					}

					items.RemovesAs(item => item.Finished);
				}
			}

			/// <summary>
			/// Asks the dynamic filter about each item's index pair against the new result and
			/// finishes every item it rejects; finished items keep their indices in Result, so they
			/// can be passed as well.
			/// </summary>
			void SetFinishedList(List<ItemType> items, NearListFinderResult result)
			{
				foreach(var item in items)
				{
					if (!filter(result, item.Result.Left, item.Result.Right))
					{
						item.Finish();
					}
				}
			}

			#endregion

			public static List<ItemType> CreateItems<L>(IList<L> left, IList<L> right, StaticFilter filter)
				where L : IList<T>
			{
				var list = new List<ItemType>();

				for (int l = 0; l < left.Count; ++l)
					for (int r = 0; r < right.Count; ++r)
					{
						if (filter(l, r))
							list.Add(new ItemType(left[l], right[r], l, r));
					}

				return list;
			}

			public class ItemType
			{
				DeltaSizeAlgorithm<T> algorithm;

				//処理のターゲットになるリスト。nullの時は終了している時
				IList<T> left;
				IList<T> right;

				//結果の情報
				NearListFinderResult result;

				public ItemType(IList<T> left, IList<T> right, int leftN, int rightN)
				{
					if (left == null) throw new ArgumentNullException("left");
					if (right == null) throw new ArgumentNullException("right");

					this.left = left;
					this.right = right;
					result.Left = leftN;
					result.Right = rightN;
					result.Delta = 0;
				}

				public DeltaSizeAlgorithm<T> Algorithm { get { return algorithm; } }
				public IList<T> Left { get { return left; } }
				public IList<T> Right { get { return right; } }

				public bool Finished { get { return left == null; } }
				public NearListFinderResult Result { get { return result; } }

				public int BaseDelta { get { return Math.Abs(left.Count - right.Count); } }

				public bool ReadyAlgorithm(int limit, IEqualityComparer<T> equals)
				{
					if (algorithm != null) return true;
					if (BaseDelta > limit) return false;

					algorithm = new DeltaSizeAlgorithm<T>(equals);
					algorithm.SetList(left, right);

					return true;
				}

				/// <summary>
				/// BaseDelta is taken off the limit before the call and added back after it. For
				/// example, sizes 3 and 5 with limit 4 pass 2, and a return of 1 becomes Delta 3. A
				/// return of -1 counts as no match within this limit and leaves the item open.
				/// </summary>
				public bool Run(int limit)
				{
					result.Delta = algorithm.Run(limit - BaseDelta);

					if (result.Delta == -1) return false;

					result.Delta += BaseDelta;

					Finish();
					return true;
				}

				/// <summary>
				/// Drops the algorithm and both lists, so Finished reads true; BaseDelta must not
				/// be read after this because it uses the lists.
				/// </summary>
				public void Finish()
				{
					algorithm = null;

					left = null;
					right = null;
				}
			}
		}
		#endregion
	}
}
