/*
 * Walks arrays of any rank and any lower bounds in row-major order, meaning the last dimension
 * varies fastest. This walk drives element-by-element comparison and hashing. GetDeepEquals and
 * GetDeepHashCode recurse through element types, so arrays of arrays are compared and hashed by
 * content at every level rather than by reference.
 */
namespace QuaveZa.Collections
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	public static class ArrayAlgorithm
	{
		public static IEnumerable<object> ToEnumerable(Array array)
		{
			foreach (int[] indices in ToIndices(array))
			{
				yield return array.GetValue(indices);
			}
		}

		public static IEnumerable<int[]> ToIndices(Array array)
		{
			if (array == null) throw new ArgumentNullException("array");

			int[] indices = new int[array.Rank];
			return ToIndices(array, 0, indices);
		}

		/// <summary>
		/// Recursive: one call per dimension sets its index and descends. The same indices array is
		/// yielded every time and overwritten on the next step, so a caller must copy it to keep
		/// it. For bounds [0..1, 0..2], the order is (0,0), (0,1), (0,2), (1,0) and so on.
		/// </summary>
		private static IEnumerable<int[]> ToIndices(Array array, int dimension, int[] indices)
		{
			bool isLast = dimension == array.Rank - 1;

			int upper = array.GetUpperBound(dimension);

			for (int i = array.GetLowerBound(dimension); i <= upper; i++)
			{
				indices[dimension] = i;
				if (isLast)
				{
					yield return indices;
				}
				else
				{
					foreach (int[] value in ToIndices(array, dimension + 1, indices)) yield return value;
				}
			}
		}

		public static bool ItemsEquals(Array l, Array r)
		{
			return ItemsEquals(l, r, object.Equals);
		}

		public static bool ItemsEquals(Array l, Array r, FunctionT<object, object, bool> equals)
		{
			// True for the same instance, including both being null.
			if (l == r)
			{
				return true;
			}
			if (l == null || r == null)
			{
				return false;
			}

			// Length, rank and every dimension's bounds must match before any element is read.
			// This guarantees that the indices taken from l are valid for r as well.
			if (l.Length != r.Length) return false;

			if (l.Rank != r.Rank) return false;

			for (int i = 0; i < l.Rank; i++)
			{
				if (l.GetLowerBound(i) != r.GetLowerBound(i)) return false;
				if (l.GetUpperBound(i) != r.GetUpperBound(i)) return false;
			}

			foreach (int[] indices in ToIndices(l))
			{
				if (!equals.Invoke(l.GetValue(indices), r.GetValue(indices))) return false;
			}

			return true;
		}

		/// <summary>
		/// For int[][], this returns ItemsEquals over rows, where each row uses ItemsEquals with
		/// object.Equals. Non-array types fall back to object.Equals.
		/// </summary>
		public static FunctionT<object, object, bool> GetDeepEquals(Type type)
		{
			if (!type.IsArray)
			{
				return object.Equals;
			}
			FunctionT<object, object, bool> equals = GetDeepEquals(type.GetElementType());
			return delegate (object l, object r)
			{
				return ItemsEquals((Array)l, (Array)r, equals);
			};
		}

		public static FunctionT<object, int> GetDeepHashCode(Type type)
		{
			if (!type.IsArray)
			{
				return BasicUtility.ToHashCode;
			}
			FunctionT<object, int> toHashCode = GetDeepHashCode(type.GetElementType());
			return delegate (object value)
			{
				// A null array hashes to 0. Otherwise each element is hashed with the element-type
				// delegate in walk order.
				return (value != null) ? ListAlgorithm.ToHashCode(ToEnumerable((Array)value), toHashCode) : 0;
			};
		}
	}
}
