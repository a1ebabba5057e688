/*
 * Keeps, for one class of documents, a count of how often each item appears across every document
 * added, plus the number of documents. GetResults then scores a new document against several such
 * records at once. Each record's prior is its share of all documents. Each item of the document
 * that any record has seen adds a smoothed per-record ratio. These ratios are merged and
 * normalised so that the scores sum to 1. Remove only works for a document added earlier with the
 * same items, and Dump copies the counts out into a plain data object.
 */
namespace QuaveZa.Algorithm
{
	using System;
	using System.Collections.Generic;

	[Serializable]
	public class BaysRecord<T>
	{
		/// <summary>
		/// Item to occurrence count. Only positive counts are stored, because Remove deletes a key
		/// when its count would drop to zero.
		/// </summary>
		private Dictionary<T, int> db = new Dictionary<T, int>();
		private int count;

		public void Add(IEnumerable<T> document)
		{
			if (document == null) throw new ArgumentNullException("document");

			int value;
			// Duplicates are counted each time they occur, so a document holding "a" twice raises
			// the count for "a" by 2.
			foreach (T item in document)
			{
				// For an item not yet stored, TryGetValue leaves value at 0, so the item starts at
				// 1.
				this.db.TryGetValue(item, out value);
				this.db[item] = value + 1;
			}
			this.count++;
		}
		public void Remove(IEnumerable<T> document)
		{
			if (document == null) throw new ArgumentNullException("document");

			int value;
			foreach (T item in document)
			{
				// An item that was never added throws. Items already handled in this call stay
				// decremented, and count is left unchanged.
				if (!this.db.TryGetValue(item, out value))
				{
					throw new InvalidOperationException();
				}
				if (value == 1)
				{
					this.db.Remove(item);
				}
				else
				{
					this.db[item] = value - 1;
				}
			}
			this.count--;
		}

		public static double[] GetResults(BaysRecord<T>[] records, IEnumerable<T> document, double countEffect)
		{
			if (document == null) throw new ArgumentNullException("document");
			if (records == null) throw new ArgumentNullException("records");
			if (countEffect < 0) throw new ArgumentOutOfRangeException("countEffect");

			double[] rslt = new double[records.Length];

			double[] pSample = new double[records.Length];
			double[] pInv = new double[records.Length];

			int[] counts = new int[records.Length];

			int sum = 0;
			int n;
			for (n = 0; n < records.Length; n++)
			{
				sum += records[n].count;
				pSample[n] = 1;
				pInv[n] = 1;
			}

			for (n = 0; n < records.Length; n++)
			{
				// Prior per record, its share of all documents. For example, counts of 30 and 10
				// give 0.75 and 0.25.
				rslt[n] = (double)records[n].count / (double)sum;
			}

			int sampleCount = 0;
			foreach (T value in document)
			{
				int sumCount = 0;
				for (int i = 0; i < records.Length; i++)
				{
					// An absent item leaves counts[i] at 0.
					records[i].db.TryGetValue(value, out counts[i]);
					sumCount += counts[i];
				}
				// An item that no record has seen is skipped entirely and does not raise
				// sampleCount.
				if (sumCount != 0)
				{
					sampleCount++;
					for (int i = 0; i < records.Length; i++)
					{
						// The prior is blended in with weight countEffect, so every p lies
						// strictly between 0 and 1 when countEffect is above 0. The p values
						// across records sum to 1. For example, with priors 0.5 and 0.5, counts 3
						// and 1, and countEffect 0.1: p0 = 3.05 / 4.1 ≈ 0.744 and p1 ≈ 0.256.
						double p = (countEffect * rslt[i] + counts[i]) / (countEffect + sumCount);
						pSample[i] *= p;
						pInv[i] *= 1.0 - p;
					}
				}
			}

			// When no item of the document is known to any record, the priors are the result.
			if (sampleCount == 0)
			{
				return rslt;
			}

			// After the swap, pSample holds the product of (1 - p) and pInv holds the product of
			// p. The lines below take the geometric mean of each over sampleCount.
			BasicUtility.Swap(ref pSample, ref pInv);

			double s = 0;
			for (n = 0; n < records.Length; n++)
			{
				pSample[n] = 1.0 - Math.Pow(pSample[n], 1.0 / sampleCount);
				pInv[n] = 1.0 - Math.Pow(pInv[n], 1.0 / sampleCount);
				// Each score lies in 0..2. For one sample with p = 0.744: pSample = 0.744 and pInv
				// = 0.256, so the score is 1 + 0.488 / 1.0 = 1.488. The other record gets 0.512,
				// and dividing by their sum of 2 gives 0.744 and 0.256.
				rslt[n] = 1.0 + (pSample[n] - pInv[n]) / (pSample[n] + pInv[n]);
				s += rslt[n];
			}

			// All scores are 0 only in degenerate cases. An even split is returned there instead
			// of dividing by zero.
			if (s == 0)
			{
				for (n = 0; n < records.Length; n++)
				{
					rslt[n] = 1.0 / records.Length;
				}
			}
			else
			{
				for (n = 0; n < records.Length; n++)
				{
					rslt[n] /= s;
				}
			}

			return rslt;
		}
		/// <summary>
		/// Uses a smoothing weight of 0.1.
		/// </summary>
		public static double[] GetResults(BaysRecord<T>[] records, IEnumerable<T> document)
		{
			return GetResults(records, document, 0.1);
		}

		public int Count
		{
			get
			{
				return this.count;
			}
		}

		/// <summary>
		/// The order of pairs follows the dictionary's enumeration and is not sorted.
		/// </summary>
		public BaysRecordData<T> Dump()
		{
			BaysRecordData<T> value = new BaysRecordData<T>();
			value.Count = this.count;
			List<ValuePair<T, int>> list = new List<ValuePair<T, int>>();
			foreach (KeyValuePair<T, int> item in this.db)
			{
				list.Add(new ValuePair<T, int>(item.Key, item.Value));
			}
			value.DB = list.ToArray();
			return value;
		}
	}

	/// <summary>
	/// Plain holder for a dumped record: the document count and the item/count pairs.
	/// </summary>
	public class BaysRecordData<T>
	{
		public int Count;
		public ValuePair<T, int>[] DB;
	}
}
