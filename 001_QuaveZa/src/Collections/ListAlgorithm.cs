/*
 * Static helpers for sequences, lists and dictionaries: concatenation, conversion to lists and
 * arrays, sortedness checks, in-place duplicate removal, conditional removal, rotation,
 * element-wise equality, lexicographic comparison, text formatting, hashing, index searches,
 * subranges and grouping into runs. Many methods take a comparer or predicate delegate and have an
 * overload that falls back to EqualityComparer<T>.Default or Comparer<T>.Default. Several mutating
 * helpers build on one another: Unique calls Unique_Move and then truncates, and the compacting
 * removal iterator truncates through RemoveRange, which uses the bulk RemoveRange of List<T> and
 * NotifyList<T>. Methods written with yield run lazily, so their argument checks and side effects
 * wait until the caller enumerates, unless a public wrapper checks the arguments before returning
 * a private iterator.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

namespace QuaveZa.Collections
{
    public static class ListAlgorithm
    {
        /// <summary>
        /// Lazily concatenates the sequences in argument order. Nothing is read until enumeration,
        /// and a null entry in lists throws only when the iteration reaches it.
        /// </summary>
        public static IEnumerable<T> Combine<T>(params IEnumerable<T>[] lists)
        {
            foreach (var list in lists)
            {
                foreach (var value in list)
                {
                    yield return value;
                }
            }
        }

        /// <summary>
        /// Builds the concatenation by left-nesting wrappers instead of copying: for lists a, b and
        /// c the result is CombineList(CombineList(a, b), c). With one argument that list itself is
        /// returned, and with none the shared EmptyList instance.
        /// </summary>
        public static IList<T> Combine<T>(params IList<T>[] lists)
        {
            if (lists.Length == 0) return EmptyList<T>.Instance;

            var result = lists[0];
            for (var n = 1; n < lists.Length; n++)
            {
                result = new CombineList<T>(result, lists[n]);
            }
            return result;
        }

        /// <summary>
        /// Uses the same left-nested pairing as the IList overload, but with CombineNotifyList, so
        /// the result is still an INotifyList. With no arguments the shared EmptyNotifyList
        /// instance is returned.
        /// </summary>
        public static INotifyList<T> Combine<T>(params INotifyList<T>[] lists)
        {
            if (lists.Length == 0) return EmptyNotifyList<T>.Instance;

            var result = lists[0];
            for (var n = 1; n < lists.Length; n++)
            {
                result = new CombineNotifyList<T>(result, lists[n]);
            }
            return result;
        }

        /// <summary>
        /// Identity overload: for an argument typed as IList&lt;T&gt; the compiler picks this one,
        /// so the same instance, or null, comes back without a copy.
        /// </summary>
        public static IList<T> ToList<T>(IList<T> list)
        {
            return list;
        }

        /// <summary>
        /// Returns the collection itself when it already implements IList&lt;T&gt;. Otherwise it is
        /// copied into a new array by ToArray, which sizes the array from Count and fills it with
        /// CopyTo.
        /// </summary>
        public static IList<T> ToList<T>(ICollection<T> collection)
        {
            if (collection == null) return null;

            var list = collection as IList<T>;
            if (list != null)
            {
                return list;
            }
            else
            {
                return ToArray(collection);
            }
        }

        public static IList<T> ToList<T>(IEnumerable<T> enumerable)
        {
            if (enumerable == null) return null;

            // The IList<T> result is held in an ICollection<T> variable so the call below binds to
            // the ICollection overload, which hands back the same instance. Any other sequence,
            // including a non-list ICollection, is copied by ToArray.
            ICollection<T> ilist = enumerable as IList<T>;
            if (ilist != null)
            {
                return ListAlgorithm.ToList(ilist);
            }
            else
            {
                return ToArray(enumerable);
            }
        }

        /// <summary>
        /// 引数のListが条件によってソートされているかを調べます。単にソートするより若干高速です。
        /// </summary>
        public static bool IsSorted<T>(IEnumerable<T> values, Comparison<T> comp)
        {
            if (values == null)
            {
                throw new ArgumentNullException("values");
            }
            if (comp == null)
            {
                throw new ArgumentNullException("comp");
            }

            using (var iter = values.GetEnumerator())
            {
                // Checks for non-decreasing order by comparing each element with its predecessor,
                // and stops at the first pair for which comp returns a positive value. Equal
                // neighbours pass, so [1, 2, 2, 3] is sorted and [3, 1] is not. Empty and
                // one-element sequences return true.
                if (!iter.MoveNext()) return true;

                var value0 = iter.Current;

                while (iter.MoveNext())
                {
                    var value1 = iter.Current;

                    if (comp(value0, value1) > 0) return false;

                    value0 = value1;
                }
            }
            return true;
        }

        public static bool IsSorted<T>(IEnumerable<T> enumerable)
        {
            return ListAlgorithm.IsSorted(enumerable, Comparer<T>.Default.Compare);
        }

        /// <summary>
        /// Removes consecutive duplicates in place. Unique_Move packs the kept elements to the
        /// front and reports how many tail slots are left over, and those slots are then cut off.
        /// For example, [1, 1, 2, 2, 2, 3] becomes [1, 2, 3] and 3 is returned.
        /// </summary>
        public static int Unique<T>(List<T> list, FunctionT<T, T, bool> pred)
        {
            var count = Unique_Move(list, pred);
            list.RemoveRange(list.Count - count, count);
            return count;
        }

        public static int Unique<T>(List<T> list)
        {
            return ListAlgorithm.Unique(list, EqualityComparer<T>.Default.Equals);
        }

        /// <summary>
        /// Compacts the list without shrinking it and returns list.Count minus the number kept; the
        /// caller must remove that many items from the end. Each element is compared with the last
        /// kept element (curr), not its raw predecessor, and pred returning true marks a duplicate.
        /// Trace for [1, 1, 2, 2, 2, 3]: 1 is kept, the second 1 is skipped, 2 moves to index 1,
        /// the next two 2s are skipped, 3 moves to index 2, so the result is 6 - 3 = 3. Slots from
        /// the kept count onward keep their old values.
        /// </summary>
        public static int Unique_Move<T>(IList<T> list, FunctionT<T, T, bool> pred)
        {
            if (list.Count == 0) return 0;

            var curr = list[0];
            var n = 1;
            for (int m = list.Count, k = 1; k < m; k++)
            {
                var elem = list[k];
                if (!pred(curr, elem))
                {
                    list[n] = elem;
                    curr = elem;
                    n++;
                }
            }
            return list.Count - n;
        }

        /// <summary>
        /// Removes every element matching pred and returns how many were removed. The iterators
        /// chosen here are lazy, so the counting foreach is what drives the removal. An INotifyList
        /// goes through the reverse scan, which removes each match with its own RemoveAt. Any other
        /// list uses the compacting pass, which truncates once at the end.
        /// </summary>
        public static int RemovesAs<T>(this IList<T> list, FunctionT<T, bool> pred)
        {
            int count = 0;

            IEnumerable<T> iter;
            var notifyList = list as INotifyList<T>;
            if (notifyList == null)
            {
                iter = GetRemovesAs_Opt(list, pred);
            }
            else
            {
                iter = GetRemovesAs_Reverse(notifyList, pred);
            }

            foreach (var elem in iter)
            {
                count++;
            }
            return count;
        }

        /// <summary>
        /// This method is not an iterator itself, so the null checks run at call time. The returned
        /// sequence yields each removed element and removes matches only as it is enumerated.
        /// </summary>
        public static IEnumerable<T> GetRemovesAs<T>(IList<T> list, FunctionT<T, bool> pred)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }
            if (pred == null)
            {
                throw new ArgumentNullException("pred");
            }

            return GetRemovesAs_Opt(list, pred);
        }

        /// <summary>
        /// Walks from the last index down, so a RemoveAt never shifts an element that has not been
        /// visited yet. Matches are therefore yielded in reverse list order.
        /// </summary>
        private static IEnumerable<T> GetRemovesAs_Reverse<T>(IList<T> list, FunctionT<T, bool> pred)
        {
            for (var n = list.Count - 1; n >= 0; n--)
            {
                if (pred(list[n]))
                {
                    yield return list[n];
                    list.RemoveAt(n);
                }
            }
        }

        /// <summary>
        /// Makes a single forward pass: kept elements are copied down to nDest, and matching ones
        /// are yielded and skipped. For [1, 2, 3, 4] with an even-number test, 2 and 4 are yielded,
        /// 3 moves to index 1, and the finally block truncates from index 2, leaving [1, 3]. Count
        /// is read once at the start.
        /// </summary>
        private static IEnumerable<T> GetRemovesAs_Opt<T>(IList<T> list, FunctionT<T, bool> pred)
        {
            var nDest = 0;
            var count = list.Count;
            var nSrc = 0;
            try
            {
                while (nSrc < count)
                {
                    var value = list[nSrc];
                    if (pred(value))
                    {
                        yield return value;
                    }
                    else
                    {
                        list[nDest] = value;
                        nDest++;
                    }
                    nSrc++;
                }
            }
            finally
            {
                // This block runs on normal completion, when the enumeration stops early and when
                // pred throws. Every element from nSrc onward is copied down to nDest before
                // truncating, so the list ends contiguous with no stale gap.
                while (nSrc < count)
                {
                    list[nDest] = list[nSrc];
                    nSrc++;
                    nDest++;
                }
                ListAlgorithm.RemoveRange(list, nDest, list.Count - nDest);
            }
        }

        /// <summary>
        /// Rotates the range [begin, end) left so that the element at newBegin ends up at begin,
        /// copying through a temporary array of end - begin items. Example: [a, b, c, d, e] with
        /// begin 0, newBegin 2 and end 5 becomes [c, d, e, a, b].
        /// </summary>
        public static void Rotate<T>(IList<T> list, int begin, int newBegin, int end)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }
            // The no-op shortcuts return before validation, so an end below begin is not reported
            // when begin equals newBegin or end. Beyond these checks, indices outside the list
            // fail in the list's indexer.
            if (begin == end || newBegin == begin) return;
            if (begin > end)
            {
                throw new ArgumentException("endの値がbeginより小さくなっています", "end");
            }
            if (newBegin < begin || end <= newBegin)
            {
                throw new ArgumentException("newBeginの値が範囲外です。", "newBegin");
            }

            var count = end - begin;
            var newBeginINdex = newBegin - begin;
            var work = new T[count];

            // First the part from newBegin to end is copied to the front of work, then the part
            // from begin to newBegin is copied after it.
            for (var n = newBeginINdex; n < count; n++)
            {
                work[n - newBeginINdex] = list[n + begin];
            }
            for (var n = 0; n < newBeginINdex; n++)
            {
                work[n + count - newBeginINdex] = list[n + begin];
            }
            for (var n = 0; n < count; n++)
            {
                list[n + begin] = work[n];
            }
        }

        /// <summary>
        /// Non-generic copy; value-type elements are boxed into the object array.
        /// </summary>
        public static object[] ToArray(IEnumerable source)
        {
            var list = new List<object>();
            foreach (var elem in source)
            {
                list.Add(elem);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Reads from the enumerator's current position to its end. The enumerator is neither reset
        /// nor disposed here, so the caller still owns it.
        /// </summary>
        public static T[] ToArray<T>(IEnumerator<T> enumerator)
        {
            var list = new List<T>();
            while (enumerator.MoveNext())
            {
                list.Add(enumerator.Current);
            }
            return list.ToArray();
        }

        /// <summary>
        /// ICollection&lt;T&gt; inputs take the CopyTo path with one exact-size allocation. Other
        /// sequences go through a List&lt;T&gt; buffer and then a second copy.
        /// </summary>
        public static T[] ToArray<T>(this IEnumerable<T> enumerable)
        {
            var collection = enumerable as ICollection<T>;
            if (collection != null)
            {
                return ListAlgorithm.ToArray(collection);
            }
            var list = new List<T>(enumerable);
            return list.ToArray();
        }

        public static T[] ToArray<T>(ICollection<T> list)
        {
            var result = new T[list.Count];
            // CopyTo fills exactly Count slots, so the collection must not change size between
            // reading Count and copying.
            list.CopyTo(result, 0);
            return result;
        }

        public static T[] ToArray<T>(IList<T> list, int index)
        {
            // Copies the tail from index to the end; an index equal to Count gives an empty array.
            return ListAlgorithm.ToArray(list, index, list.Count - index);
        }

        public static T[] ToArray<T>(IList<T> list, int index, int count)
        {
            var result = new T[count];
            // Bounds are checked only by the list's indexer, so an out-of-range index or count
            // throws from there and no array is returned.
            for (var n = 0; n < count; n++)
            {
                result[n] = list[index + n];
            }
            return result;
        }

        public static ValuePair<Key, Value>[] ToValuePairs<Key, Value>(this IDictionary<Key, Value> input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            // The array is sized from Count before enumerating, and the pairs come out in the
            // dictionary's own enumeration order.
            var output = new ValuePair<Key, Value>[input.Count];
            var n = 0;
            foreach (var pair in input)
            {
                output[n] = new ValuePair<Key, Value>(pair.Key, pair.Value);
                n++;
            }
            return output;
        }

        public static Dictionary<Key, Value> ToDictionary<Key, Value>(this ValuePair<Key, Value>[] input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            // Capacity is preset to the pair count. A repeated First value makes Dictionary.Add
            // throw ArgumentException.
            var output = new Dictionary<Key, Value>(input.Length);

            ListAlgorithm.ToDictionary(input, output);

            return output;
        }

        public static void ToDictionary<Key, Value>(ValuePair<Key, Value>[] input, IDictionary<Key, Value> output)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }
            if (output == null)
            {
                throw new ArgumentNullException("output");
            }

            // Output is cleared first. If a later Add fails on a duplicate key, the previous
            // content is already lost and only the pairs added so far remain.
            output.Clear();

            foreach (var pair in input)
            {
                output.Add(pair.First, pair.Second);
            }
        }

        /// <summary>
        /// Overwrites every existing slot with value. The list's length does not change, and an
        /// empty list is left as it is.
        /// </summary>
        public static void Fill<T>(T value, IList<T> list)
        {
            for (var n = 0; n < list.Count; n++)
            {
                list[n] = value;
            }
        }

        public static void Fill<T>(T value, T[] list)
        {
            for (var n = 0; n < list.Length; n++)
            {
                list[n] = value;
            }
        }

        public static bool ListEquals2<T, U>(IList<T> left, IList<U> right, FunctionT<T, U, bool> equals)
        {
            // Reference equality is checked first, so two null lists count as equal while a single
            // null list does not. Differing counts return false before equals is ever called.
            if (ReferenceEquals(left, right)) return true;
            if (left == null || right == null) return false;
            if (left.Count != right.Count) return false;

            for (var n = 0; n < left.Count; n++)
            {
                if (!equals(left[n], right[n])) return false;
            }
            return true;
        }

        public static bool ListEquals2<T, U>(IEnumerable<T> left, IEnumerable<U> right, FunctionT<T, U, bool> equals)
        {
            // Both enumerators are advanced together, and a length difference shows up when only
            // one of them moves; for example, [1, 2] against [1, 2, 3] fails on the third step.
            // Neither argument may be null, since there is no null check before GetEnumerator.
            using (var elul = left.GetEnumerator())
            using (var ater = right.GetEnumerator())
            {
                for (; ; )
                {
                    var ulMoved = elul.MoveNext();
                    var rtMoved = ater.MoveNext();
                    if (ulMoved != rtMoved) return false;
                    if (rtMoved == false) return true;

                    if (!equals(elul.Current, ater.Current)) return false;
                }
            }
        }

        /// <summary>
        /// The default element comparison here is BasicMethods.EqualsT, whereas the single-type
        /// ListEquals overloads use EqualityComparer&lt;T&gt;.Default.
        /// </summary>
        public static bool ListEquals2<T, U>(IList<T> left, IList<U> right)
        {
            return ListAlgorithm.ListEquals2(left, right, BasicMethods.EqualsT);
        }

        public static bool ListEquals2<T, U>(IEnumerable<T> left, IEnumerable<U> right)
        {
            return ListAlgorithm.ListEquals2(left, right, BasicMethods.EqualsT);
        }

        /// <summary>
        /// Same-type wrapper. With both arguments typed as IList&lt;T&gt;, the null and count
        /// shortcuts of the IList overload apply.
        /// </summary>
        public static bool ListEquals<T>(IList<T> left, IList<T> right, FunctionT<T, T, bool> equals)
        {
            return ListAlgorithm.ListEquals2(left, right, equals);
        }

        public static bool ListEquals<T>(IEnumerable<T> left, IEnumerable<T> right, FunctionT<T, T, bool> equals)
        {
            return ListAlgorithm.ListEquals2(left, right, equals);
        }

        public static bool ListEquals<T>(IList<T> left, IList<T> right)
        {
            return ListAlgorithm.ListEquals(left, right, EqualityComparer<T>.Default.Equals);
        }

        public static bool ListEquals<T>(IEnumerable<T> left, IEnumerable<T> right)
        {
            return ListAlgorithm.ListEquals(left, right, EqualityComparer<T>.Default.Equals);
        }

        /// <summary>
        /// Compares lexicographically, and the first nonzero comp result is returned as it is, not
        /// reduced to -1 or 1. A null side sorts first, and when one sequence is a prefix of the
        /// other the shorter one sorts first. So [1, 2] against [1, 2, 3] gives -1, while [1, 3]
        /// against [1, 2, 5] returns comp(3, 2). The enumerators are consumed from their current
        /// position.
        /// </summary>
        public static int ListCompare<T>(IEnumerator<T> left, IEnumerator<T> right, Comparison<T> comp)
        {
            if (ReferenceEquals(left, right)) return 0;

            if (left == null) return -1;

            if (right == null) return 1;

            while (left.MoveNext())
            {
                if (!right.MoveNext()) return 1;

                var x = comp(left.Current, right.Current);
                if (x != 0) return x;
            }
            return right.MoveNext() ? -1 : 0;
        }

        public static int ListCompare<T>(IEnumerator<T> left, IEnumerator<T> right)
        {
            return ListAlgorithm.ListCompare(left, right, Comparer<T>.Default.Compare);
        }

        /// <summary>
        /// Null and reference checks are repeated here because GetEnumerator would throw on null;
        /// fresh enumerators are then compared.
        /// </summary>
        public static int ListCompare<T>(IEnumerable<T> left, IEnumerable<T> right, Comparison<T> comp)
        {
            if (ReferenceEquals(left, right)) return 0;
            if (left == null) return -1;
            if (right == null) return 1;

            return ListCompare(left.GetEnumerator(), right.GetEnumerator(), comp);
        }

        public static int ListCompare<T>(IEnumerable<T> left, IEnumerable<T> right)
        {
            return ListAlgorithm.ListCompare(left, right, Comparer<T>.Default.Compare);
        }

        public static int ArrayCompare<T>(T[] l, T[] r)
        {
            return ListAlgorithm.ArrayCompare(l, r, Comparer<T>.Default.Compare);
        }

        public static int ArrayCompare<T>(T[] l, T[] r, Comparison<T> comp)
        {
            // An array binds to the IEnumerable overload, so arrays compare lexicographically and
            // a null array sorts before any other.
            return ListAlgorithm.ListCompare(l, r, comp);
        }

        public static int ArrayCompare<T>(T[][] l, T[][] r)
        {
            return ListAlgorithm.ArrayCompare(l, r, Comparer<T>.Default.Compare);
        }

        public static int ArrayCompare<T>(T[][] l, T[][] r, Comparison<T> comp)
        {
            // Jagged arrays compare row by row, with each row pair compared lexicographically by
            // the inner ArrayCompare. Null rows sort before non-null rows.
            return ListAlgorithm.ListCompare(l, r, (value_l, value_r) => ListAlgorithm.ArrayCompare(value_l, value_r, comp));
        }

        public static string ValueToString(object value)
        {
            var builder = new StringBuilder();
            ListAlgorithm.ValueToString(value, builder);
            return builder.ToString();
        }

        /// <summary>
        /// Formats recursively: null prints as null, any enumerable becomes braces with items
        /// separated by " , ", and everything else goes through Append(object). Strings are matched
        /// by exact type before the enumerable test, so they print as text and not as a list of
        /// characters. Example: an array holding the int array {1, 2} and null prints as { { 1 , 2
        /// } , null }, and an empty sequence prints as {  }.
        /// </summary>
        public static void ValueToString(object value, StringBuilder builder)
        {
            if (value == null)
            {
                builder.Append("null");
            }
            else if (value.GetType() == typeof(string))
            {
                builder.Append(value);
            }
            else
            {
                var list = value as IEnumerable;
                if (list != null)
                {
                    builder.Append("{ ");
                    var iter = list.GetEnumerator();
                    var first = true;
                    while (iter.MoveNext())
                    {
                        if (!first)
                        {
                            builder.Append(" , ");
                        }
                        ValueToString(iter.Current, builder);
                        first = false;
                    }
                    builder.Append(" }");
                }
                else
                {
                    builder.Append(value);
                }
            }
        }

        /// <summary>
        /// The formatter is chosen once from t, and each call of the returned function formats into
        /// a new StringBuilder.
        /// </summary>
        public static FunctionT<object, string> ValueToString_Function(Type t)
        {
            var toString = ValueToString_Method(t);

            return value =>
            {
                var builder = new StringBuilder();
                toString(value, builder);
                return builder.ToString();
            };
        }

        /// <summary>
        /// Unlike ValueToString, the choice is made from the static type t, not from the runtime
        /// value. Array types get a brace formatter whose element formatter is built recursively
        /// from the element type, so int[][] nests two levels. Every other type, including lists
        /// and strings, uses ToString. Null prints as null at every level.
        /// </summary>
        public static MethodT<object, StringBuilder> ValueToString_Method(Type t)
        {
            if (t.IsArray)
            {
                var toString = ValueToString_Method(t.GetElementType());
                return (value, builder) =>
                {
                    if (value == null)
                    {
                        builder.Append("null");
                    }
                    else
                    {
                        var list = (Array)value;
                        builder.Append("{ ");
                        for (var n = 0; n < list.Length; n++)
                        {
                            if (n != 0)
                            {
                                builder.Append(" , ");
                            }
                            toString(list.GetValue(n), builder);
                        }
                        builder.Append(" }");
                    }
                };
            }

            return (value, builder) =>
            {
                if (value == null)
                {
                    builder.Append("null");
                }
                else
                {
                    builder.Append(value.ToString());
                }
            };
        }

        /// <summary>
        /// 配列のハッシュ値を計算します。
        /// </summary>
        public static int ToHashCode<T>(this IEnumerable<T> list)
        {
            // Uses BasicUtility.ToHashCodeAs as the per-element hash function.
            return ListAlgorithm.ToHashCode(list, BasicUtility.ToHashCodeAs);
        }

        /// <summary>
        /// 配列のハッシュ値を計算します。
        /// </summary>
        public static int ToHashCode<T>(IEnumerable<T> list, FunctionT<T, int> toHashCode)
        {
            // toHashCode is checked before list, so a null function throws even when the list is
            // null, while a null list alone gives 0.
            if (toHashCode == null)
            {
                throw new ArgumentNullException("toHashCode");
            }

            if (list == null)
            {
                return 0;
            }
            var count = 0;
            var hashCode = 0;
            foreach (var value in list)
            {
                // Each element hash goes through BasicUtility.RotateShift together with its
                // position, so the position takes part in the result, and the results are combined
                // by XOR. The count is XORed in last. Because int.GetHashCode returns the value
                // itself, an empty sequence hashes to 0, the same as null.
                hashCode ^= BasicUtility.RotateShift(toHashCode(value), count);
                count++;
            }
            hashCode ^= count.GetHashCode();
            return hashCode;
        }

        /// <summary>
        /// This is an iterator, so the null checks run only when enumeration starts, not at the
        /// call. The indices are the zero-based positions of matching items in enumeration order.
        /// </summary>
        public static IEnumerable<int> FindIndices<T>(IEnumerable<T> list, Predicate<T> pred)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }
            if (pred == null)
            {
                throw new ArgumentNullException("pred");
            }

            var i = 0;
            foreach (var item in list)
            {
                if (pred(item))
                {
                    yield return i;
                }
                i++;
            }
        }

        /// <summary>
        /// Yields matching indices from the highest down, again with the null checks deferred until
        /// enumeration. Count is read once when the loop starts.
        /// </summary>
        public static IEnumerable<int> FindLastIndices<T>(IList<T> list, Predicate<T> pred)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }
            if (pred == null)
            {
                throw new ArgumentNullException("pred");
            }

            for (var n = list.Count - 1; n >= 0; n--)
            {
                if (pred(list[n]))
                {
                    yield return n;
                }
            }
        }

        /// <summary>
        /// equals is checked at call time, but a null list fails only when the returned sequence is
        /// enumerated. equals receives the search value first and the list item second.
        /// </summary>
        public static IEnumerable<int> IndicesOf<T>(IEnumerable<T> list, T value, FunctionT<T, T, bool> equals)
        {
            if (equals == null)
            {
                throw new ArgumentNullException("equals");
            }

            return ListAlgorithm.FindIndices(list, i => equals(value, i));
        }

        public static IEnumerable<int> LastIndicesOf<T>(IList<T> list, T value, FunctionT<T, T, bool> equals)
        {
            if (equals == null)
            {
                throw new ArgumentNullException("equals");
            }

            return ListAlgorithm.FindLastIndices(list, i => equals(value, i));
        }

        public static IEnumerable<int> IndicesOf<T>(IEnumerable<T> list, T value)
        {
            return ListAlgorithm.IndicesOf(list, value, EqualityComparer<T>.Default.Equals);
        }

        public static IEnumerable<int> LastIndicesOf<T>(IList<T> list, T value)
        {
            return ListAlgorithm.LastIndicesOf(list, value, EqualityComparer<T>.Default.Equals);
        }

        /// <summary>
        /// Eager counterpart of FindIndices: returns the first matching position, or -1 when
        /// nothing matches or the sequence is empty.
        /// </summary>
        public static int FindIndex<T>(IEnumerable<T> list, Predicate<T> pred)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }
            if (pred == null)
            {
                throw new ArgumentNullException("pred");
            }

            var count = 0;
            foreach (var item in list)
            {
                if (pred(item)) return count;
                count++;
            }
            return -1;
        }

        /// <summary>
        /// Returns a view through SubsetList, not a copy. The range is validated by
        /// IntRange.IsValid against the current Count.
        /// </summary>
        public static IList<T> Subset<T>(this IList<T> list, int index, int count)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }
            if (!new IntRange(index, count).IsValid(list.Count))
            {
                throw new ArgumentOutOfRangeException();
            }

            // A range covering the whole list returns the list itself.
            if (index == 0 && list.Count == count)
            {
                return list;
            }
            // A subset of a SubsetList is re-based on its source so views never nest. For example,
            // taking index 1 and count 3 of a view at source index 2 gives a new view at source
            // index 3 with count 3.
            var subset = list as SubsetList<T>;

            if (subset == null)
            {
                return new SubsetList<T>(list, index, count);
            }
            else
            {
                return new SubsetList<T>(subset.SourceList, subset.SourceIndex + index, count);
            }
        }

        public static IList<T> Subset<T>(this IList<T> list, int index)
        {
            // Tail view from index; an invalid index is rejected by the range check in the main
            // overload.
            return ListAlgorithm.Subset(list, index, list.Count - index);
        }

        /// <summary>
        /// Checks the arguments at call time and defers the grouping to the private iterator.
        /// </summary>
        public static IEnumerable<T[]> GroupBy<T>(IEnumerable<T> input, FunctionT<T, T, bool> equals)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }
            if (equals == null)
            {
                throw new ArgumentNullException("equals");
            }

            return GroupBy_Impl(input, equals);
        }

        /// <summary>
        /// Splits the input into runs of consecutive elements, where each element equals the first
        /// element of its run, not merely its predecessor. With value equality, [1, 1, 2, 1] gives
        /// [1, 1], [2] and [1]. Each run is yielded as a fresh array, so the buffer can be cleared
        /// and reused. Empty input yields nothing.
        /// </summary>
        private static IEnumerable<T[]> GroupBy_Impl<T>(IEnumerable<T> input, FunctionT<T, T, bool> equals)
        {
            var result = new List<T>();

            foreach (var value in input)
            {
                if (result.Count != 0 && !equals(result[0], value))
                {
                    yield return result.ToArray();
                    result.Clear();
                }
                result.Add(value);
            }
            if (result.Count != 0)
            {
                yield return result.ToArray();
            }
        }

        /// <summary>
        /// An ICollection&lt;T&gt; gives Count directly; any other sequence is enumerated once to
        /// its end.
        /// </summary>
        public static int GetCount<T>(IEnumerable<T> enumerable)
        {
            var collection = enumerable as ICollection<T>;
            if (collection != null)
            {
                return collection.Count;
            }

            var iter = enumerable.GetEnumerator();
            var count = 0;
            while (iter.MoveNext())
            {
                count++;
            }
            return count;
        }

        public static T LastOf<T>(IList<T> list)
        {
            // On an empty list the index -1 here, or 0 in FirstOf, is invalid, so the list indexer
            // throws.
            return list[list.Count - 1];
        }

        public static T FirstOf<T>(IList<T> list)
        {
            return list[0];
        }

        public static T FirstOf<T>(IEnumerable<T> list)
        {
            // Returns the first element enumerated; an empty sequence throws
            // InvalidOperationException.
            foreach (var value in list)
            {
                return value;
            }
            throw new InvalidOperationException();
        }

        public static void RemoveRange<T>(IList<T> list, int index, int count)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }

            // List<T> and NotifyList<T> use their own RemoveRange, which does its own range
            // checking. Other lists are validated with IntRange and emptied from the last index
            // down so that earlier indices stay valid; index 2 with count 3 removes at 4, then 3,
            // then 2.
            var list2 = list as List<T>;
            if (list2 != null)
            {
                list2.RemoveRange(index, count);
                return;
            }
            var list3 = list as NotifyList<T>;
            if (list3 != null)
            {
                list3.RemoveRange(index, count);
                return;
            }

            if (!new IntRange(index, count).IsValid(list.Count))
            {
                throw new ArgumentException();
            }

            for (var n = index + count - 1; n >= index; n--)
            {
                list.RemoveAt(n);
            }
        }

        public static T PopLast<T>(IList<T> list)
        {
            if (list == null)
            {
                throw new ArgumentNullException("list");
            }

            // On an empty list the index is -1, and the indexer rejects it before anything is
            // removed.
            var index = list.Count - 1;
            var last = list[index];
            list.RemoveAt(index);
            return last;
        }

        /// <summary>
        /// Removes and returns the value of whichever entry the dictionary enumerates first. The
        /// entry is removed while the enumerator is still open, but MoveNext is not called again
        /// afterwards. An empty dictionary throws InvalidOperationException.
        /// </summary>
        public static V PopFirst<K, V>(IDictionary<K, V> dictionary)
        {
            if (dictionary == null)
            {
                throw new ArgumentNullException("dictionary");
            }

            using (var iter = dictionary.GetEnumerator())
            {
                if (!iter.MoveNext())
                {
                    throw new InvalidOperationException();
                }
                var value = iter.Current.Value;
                dictionary.Remove(iter.Current.Key);
                return value;
            }
        }

        /// <summary>
        /// Exceptionを発生させずにそのまま故障を無視します。
        /// </summary>
        public static IEnumerable<T> IgnoreErrors<T>(IEnumerable<T> items)
        {
            if (items == null)
            {
                // A null sequence gives the shared EmptyList instead of throwing.
                return EmptyList<T>.Instance;
            }

            // The catcher runs each step, logs any exception through Trace.TraceInformation and
            // returns false, which ends the sequence. Items yielded before the failure stay
            // delivered, while the failing item and everything after it are dropped.
            return ListAlgorithm.ConvertErrors(items, action =>
            {
                try
                {
                    action();
                    return true;
                }
                catch (Exception e)
                {
                    System.Diagnostics.Trace.TraceInformation("ListAlgorithm.IgnoreError\n{0}", e);
                    return false;
                }
            });
        }

        /// <summary>
        /// Runs GetEnumerator and every MoveNext/Current step inside catcher, which receives the
        /// step as a callback and returns true to continue or false to stop. Because this is an
        /// iterator, the null checks are deferred until enumeration.
        /// </summary>
        public static IEnumerable<T> ConvertErrors<T>(IEnumerable<T> items, FunctionT<MethodT, bool> catcher)
        {
            if (items == null)
            {
                throw new ArgumentNullException("items");
            }
            if (catcher == null)
            {
                throw new ArgumentNullException("catcher");
            }

            IEnumerator<T> iter = null;
            // If obtaining the enumerator is rejected, iteration ends before the using block, so
            // there is nothing to dispose.
            if (!catcher(() => iter = items.GetEnumerator())) yield break;

            using (iter)
            {
                var hasNext = false;
                var value = default(T);
                // The step stores its results in the captured locals hasNext and value, so they
                // can be read after catcher returns.
                MethodT moveNext = () =>
                {
                    hasNext = iter.MoveNext();
                    if (hasNext)
                    {
                        value = iter.Current;
                    }
                };
                // Stops when catcher returns false or the source is exhausted. The using block
                // disposes the enumerator in both cases, and also when the caller stops early.
                while (catcher(moveNext) && hasNext)
                {
                    yield return value;
                }
            }
        }

        /// <summary>
        /// 非ジェネリックなEnumerableをジェネリックに型変換します。
        /// </summary>
        public static IEnumerable<object> ToGeneric(IEnumerable source)
        {
            // Lazy wrapper that passes each item through as object; a null source fails only on
            // enumeration.
            foreach (var value in source)
            {
                yield return value;
            }
        }
    }
}
