/*
 * Picks an edit-graph implementation for two lists and tries three options in order, returning the
 * first that fits. Two plain int[] arrays with no comparer get the array version. Two
 * SubsetList<int> views over int[] sources get the subset version. Anything else gets the generic
 * list version, using the given comparer or the type's default comparer.
 */
using System;
using System.Collections.Generic;
using QuaveZa.Collections;

namespace QuaveZa.Algorithm
{
	public class EditGraphFactory
	{
		public static IEditGraph Create<T>(IList<T> xList, IList<T> yList)
		{
			return Create(xList, yList, null);
		}
		public static IEditGraph Create<T>(IList<T> xList, IList<T> yList, IEqualityComparer<T> comparer)
		{
			if (xList == null) { throw new ArgumentNullException("xList"); }
			if (yList == null) { throw new ArgumentNullException("yList"); }

			// --------- int[] による高速版
			if (xList.GetType() == typeof(int[]) && yList.GetType() == typeof(int[]) && comparer == null)
			{
				return new EditGraph.EditGraph_ByIntArray(xList as int[], yList as int[]);
			}

			// --------- int[] による SubsetList 高速版
			IEditGraph eg = To_EditGraph_ByIntArraySubset(xList as SubsetList<int>, yList as SubsetList<int>);
			if (eg != null) { return eg; }

			// --------- 汎用版
			if (comparer == null) { comparer = EqualityComparer<T>.Default; }
			return new EditGraph.EditGraph_ByList<T>(xList, yList, comparer);
		}
		static bool EqualsT<T>(T left, T right)
		{
			return Object.Equals(left, right);
		}

		/// <summary>
		/// Returns null unless both lists are SubsetList&lt;int&gt; views whose SourceList is an
		/// int[]; otherwise it passes each source array with its SourceIndex and Count.
		/// </summary>
		static IEditGraph To_EditGraph_ByIntArraySubset(SubsetList<int> xList, SubsetList<int> yList)
		{
			if (xList == null || yList == null) { return null; }
			int[] xSource = xList.SourceList as int[];
			int[] ySource = yList.SourceList as int[];
			if (xSource == null || ySource == null) { return null; }
			return new EditGraph.EditGraph_ByIntArraySubset(xSource, xList.SourceIndex, xList.Count, ySource, yList.SourceIndex, yList.Count);
		}
	}
}
