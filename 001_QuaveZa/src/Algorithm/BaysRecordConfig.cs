/*
 * Reduces a sequence to the distinct items worth storing as one document. Occurrences are counted
 * first. Only the most frequent items are then kept: at least UseCount of them, and more until
 * they cover UseRatio of all occurrences. When there are few distinct items, every item is kept.
 */
namespace QuaveZa.Algorithm
{
	using System;
	using System.Collections.Generic;
	using QuaveZa.Collections;

	public class BaysRecordConfig
	{
		public double UseRatio = 0.8;
		public int UseCount = 64;

		public T[] ToBaysRecordDocument<T>(IEnumerable<T> values)
		{
			if (values == null) throw new ArgumentNullException("values");

			return RemoveLongTail(ToTable(values));
		}

		private static Dictionary<T, int> ToTable<T>(IEnumerable<T> values)
		{
			Dictionary<T, int> table = new Dictionary<T, int>();
			int count;

			foreach (T value in values)
			{
				table.TryGetValue(value, out count);
				table[value] = count + 1;
			}
			return table;
		}

		private T[] RemoveLongTail<T>(Dictionary<T, int> table)
		{
			// Here the keys come back in dictionary order, not by frequency.
			if (table.Count <= this.UseCount)
			{
				return ListAlgorithm.ToArray(table.Keys);
			}

			T[] values = new T[table.Count];
			int[] counts = new int[table.Count];

			int index = 0;
			int sum = 0;
			foreach (KeyValuePair<T, int> item in table)
			{
				values[index] = item.Key;
				counts[index] = item.Value;
				sum += item.Value;
				index++;
			}

			// The sort is ascending by count, and both arrays are then reversed to make them
			// descending. The order among equal counts is not defined.
			Array.Sort(counts, values);
			Array.Reverse(counts);
			Array.Reverse(values);

			// Target coverage. For example, 200 occurrences at a ratio of 0.8 give 160.
			sum = (int)(sum * this.UseRatio);

			int s = 0;
			index = 0;
			for (; index < this.UseCount; index++)
			{
				s += counts[index];
			}
			// Items past the first UseCount are taken until coverage reaches the target. For
			// example, with UseCount 2 and counts 100, 40, 30, 20, 10: the first two give 140, the
			// 30 makes 170 ≥ 160, and 3 items are kept.
			for (; index < counts.Length && s < sum; index++)
			{
				s += counts[index];
			}
			T[] rslt = new T[index];
			for (index = 0; index < rslt.Length; index++)
			{
				rslt[index] = values[index];
			}
			return rslt;
		}
	}
}
