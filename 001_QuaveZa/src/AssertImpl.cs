/*
 * Builds the failure text for assertion checks. Each method returns null when its condition holds
 * and otherwise returns a message with Japanese labels for the expected and actual values. Scalar
 * checks print values through ValueToString, which expands arrays. The list check prints the
 * matching prefix, the differing middle and the matching suffix of both sequences. The matrix
 * check prints the whole grid with mismatched cells marked. The set and matrix checks settle null
 * inputs first through BasicUtility.NullEquals, and the scalar checks replace a null message with
 * a default one.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using QuaveZa.Collections;
using QuaveZa;

namespace QuaveZa {
	internal static class AssertImpl {
		public static string AreEqual<T>(T expected, T actual, string message) {
			// Object.Equals treats two nulls as equal and otherwise defers to the expected value's
			// Equals, so reference types without an Equals override compare by identity.
			if (Object.Equals (expected, actual)) return null;

			if (message == null) message = "値が異なっています。";

			return  string.Format("{2}\n予想値：{0}\n実測値：{1}\n",
				ValueToString(expected), ValueToString(actual),
				message);
		}

		public static string AreEqual(double expected,double actual,double tolerance,string message) {
			// The comparison is strict, so a tolerance of 0 never passes, and a NaN on either side
			// also fails. For example, expected 1.0, actual 1.05 and tolerance 0.1 give a
			// difference of 0.05, which passes.
			if (Math.Abs(actual - expected) < tolerance) return null;

			if (message == null) message = "値が異なっています。";

			return  string.Format("{4}\n予想値：{0}\n実測値：{1}\n許容値：{2}\n差分値：{3}\n",
				expected,actual,tolerance,actual - expected,
				message);
		}

		public static string AreNotEqual<T>(T expected, T actual, string message) {
			if (Object.Equals (expected, actual) == false) return null;

			if (message == null) message = "値が異なっていなければなりません。";

			return  string.Format("{2}\n基準値：{0}\n実測値：{1}\n",
				ValueToString(expected), ValueToString(actual),
				message);
		}

		public static string Greater<T>(T actual, T threshold, string message) where T:IComparable<T> {
			// Comparer<T>.Default orders values through T's CompareTo, so only the sign of v
			// matters in this check and in the three that follow.
			var v = Comparer<T>.Default.Compare(actual, threshold);
			if (v > 0) return null;

			if (message == null) message = "実測値が基準値より大きくありません。";

			return string.Format("{2}\n実測値:{0}\n基準値:{1}\n",
				ValueToString(actual), ValueToString(threshold),
				message);
		}
		public static string GreaterEqual<T>(T actual, T threshold, string message) where T:IComparable<T> {
			var v = Comparer<T>.Default.Compare(actual, threshold);
			if (v >= 0) return null;

			if (message == null) message = "実測値が基準値以上ではありません。";

			return string.Format("{2}\n実測値:{0}\n基準値:{1}\n",
				ValueToString(actual), ValueToString(threshold),
				message);
		}
		public static string Less<T>(T actual, T threshold, string message) where T:IComparable<T> {
			var v = Comparer<T>.Default.Compare(actual, threshold);
			if (v < 0) return null;

			if (message == null) message = "実測値が基準値より小さくありません。";

			return string.Format("{2}\n実測値:{0}\n基準値:{1}\n",
				ValueToString(actual), ValueToString(threshold),
				message);
		}
		public static string LessEqual<T>(T actual, T threshold, string message) where T:IComparable<T> {
			var v = Comparer<T>.Default.Compare(actual, threshold);
			if (v <= 0) return null;

			if (message == null) message = "実測値が基準値より以下ではありません。";

			return string.Format("{2}\n実測値:{0}\n基準値:{1}\n",
				ValueToString(actual), ValueToString(threshold),
				message);
		}

		/// <summary>
		/// The predicate decides the outcome alone; actual and threshold are passed to it in that
		/// order and are used otherwise only for the message.
		/// </summary>
		public static string Are<T>(T actual, T threshold, FunctionT<T, T, bool> pred, string message) {
			bool v = pred(actual, threshold);
			if (v) return null;

			if (message == null) message = "値が予想値から外れています。";

			return string.Format("{2}\n実測値：{0}\n基準値：{1}\n",
				ValueToString(actual), ValueToString(threshold),
				message);
		}
		
		public static string AreEqualSet<T>(IEnumerable<T> expected, IEnumerable<T> actual) {
			var n = BasicUtility.NullEquals(expected, actual);
			// When NullEquals has a value, at least one side is null: both null passes and exactly
			// one null fails. This call binds to the generic overload that lists the non-null
			// side, because IEnumerable<T> matches it more closely than object.
			if (n.HasValue) return n.Value ? null : NullEqualsMsg(expected, actual);
			var v = SetAlgorithm.CompareDetail(expected, actual);
			// The check passes only when nothing is missing from actual and nothing extra is in
			// it; the matched values are printed only on failure.
			if (v.Left.Length == 0 && v.Right.Length == 0) return null;

			return v.ToString("足りない値:", "余計な値:", "一致した値:");
		}

		public static string AreEqualList<T,U>(IEnumerable<T> expected, IEnumerable<U> actual, FunctionT<T,U,bool> equals, string message) {
			var lt = ListAlgorithm.ToList(expected);
			var rt = ListAlgorithm.ToList(actual);

			// With no comparer given, elements are compared through BasicMethods.EqualsT, which
			// lets expected and actual have different element types.
			if (equals == null) equals = BasicMethods.EqualsT;
			if (ListAlgorithm.ListEquals2(lt, rt, equals)) return null; // 一致しているなら通過

			// Reached only when the lists differ, so here one converted list is null and the other
			// is not.
			if (lt == null || rt == null) {
				return message + "\n" + NullEqualsMsg(expected, actual);
			}

			StringBuilder buf = new StringBuilder();

			int mc = Math.Min(lt.Count, rt.Count);
			int fc; // 前方一致部分
			for (fc=0; fc < mc; fc++) {
				if(!equals(lt[fc], rt[fc])) break;
			}
			int bc; // 後方一致部分
			// The suffix scan stops at mc - fc, so the prefix and suffix never overlap within the
			// shorter list. For example, [1,2,3,4] against [1,9,4] gives fc=1 and bc=1, so the
			// middle parts are [2,3] and [9].
			for (bc=0; bc < mc - fc; bc++) {
				if (!equals(lt[lt.Count - bc - 1], rt[rt.Count - bc - 1])) break;
			}

			if (message != null) buf.AppendLine(message);

			if (lt.Count != rt.Count) {
				buf.AppendLine("要素数が異なっています。");
				buf.Append("予想値：");
				buf.AppendLine(lt.Count.ToString());
				buf.Append("実測値：");
				buf.AppendLine(rt.Count.ToString());
				buf.AppendLine("======");
			} else {
				message = "値が異なっています。";
			}
			
			buf.Append("前方一致部分 (");
			buf.Append(fc.ToString());
			buf.Append(")：");
			ListRangeAppend(lt, 0, fc, buf);
			buf.AppendLine("");
			
			// The middle count is worked out separately for each side because the lengths may
			// differ; in the example above it is 2 for expected and 1 for actual.
			int dc = lt.Count - (fc + bc); // 差異部の個数
			buf.Append("相違部予想値 (");
			buf.Append(dc);
			buf.Append(")：");
			ListRangeAppend(lt, fc, dc, buf);
			buf.AppendLine();

			dc = rt.Count - (fc + bc); // 差異部の個数
			buf.Append("相違部実測値 (");
			buf.Append(dc);
			buf.Append(")：");
			ListRangeAppend(rt, fc, dc, buf);
			buf.AppendLine();

			buf.Append("後方一致部分 (");
			buf.Append(bc.ToString());
			buf.Append(")：");
			// The suffix is taken from the expected list; it matches the end of the actual list
			// element by element.
			ListRangeAppend(lt, lt.Count - bc, bc, buf);
			buf.AppendLine("");

			return buf.ToString();
		}
		
		public static string AreEqualMatrix<T>(T[,] expected, T[,] actual, FunctionT<T,T,bool> equals, string message) {
			StringBuilder buf = new StringBuilder();
			if (message != null) buf.AppendLine(message);

			// As in the set check, a value from NullEquals means at least one side is null. The
			// caller's message is already in buf, so it comes before the null report.
			var n = BasicUtility.NullEquals(expected, actual);
			if(n.HasValue){
				if(n.Value)return null;

				buf.Append(NullEqualsMsg(expected, actual));
				return buf.ToString();
			}
			int el0 = expected.GetLength(0);
			int el1 = expected.GetLength(1);
			int al0 = actual.GetLength(0);
			int al1 = actual.GetLength(1);
			// Shapes are compared first; a size mismatch returns without comparing any cells.
			if (el0 != al0 || el1 != al1) {
				buf.AppendLine("要素数が異なっています。");
				buf.AppendFormat("予想値:{0},{1}", el0, el1);
				buf.AppendLine();
				buf.AppendFormat("実測値:{0},{1}", al0, al1);
				buf.AppendLine();
				return buf.ToString();
			}

			buf.AppendLine("値が異なっています。");

			bool same = true;
			// 下の段ほど軸値を表すように出力
			// x x x
			// x x x
			// x x x
			for (int y = 0; y < el1; y++) {
				for (int x = 0; x < el0; x++) {
					// 横の列
					if (x != 0)
						buf.Append(" , ");
					if (equals(expected[x, y], actual[x, y])) {
						buf.Append(expected[x, y]);
					} else {
						same = false;
						buf.AppendFormat(">>> 予想値：{0} -- 実測値：{1} <<<", expected[x, y], actual[x, y]);
					}
				}
				buf.AppendLine();
			}

			// The header and grid are built in every case, but they are returned only if at least
			// one cell differed.
			if (same) return null;

			return buf.ToString();
		}

		/// <summary>
		/// Null when method throws a T; otherwise the error text.
		/// </summary>
		public static string ExpectedException<T>(MethodT method) where T : Exception {
			try {
				method();
			} catch (T) {
				return null;
			} catch (Exception e) {
				return string.Format("例外 {0} が予想されましたが、{1} が発生しました。", typeof(T).FullName, e.GetType().FullName);
			}
			return string.Format("例外 {0} が予想されましたが、発生しませんでした。", typeof(T).FullName);
		}

		/// <summary>
		/// This overload reports only whether each side is null; it is used for matrices, which are
		/// not IEnumerable&lt;T&gt;.
		/// </summary>
		static string NullEqualsMsg(object expected, object actual) {
			StringBuilder buf = new StringBuilder();
			buf.Append("予想値:");
			buf.AppendLine(ToIsNullMsg(expected));
			buf.Append("実測値:");
			buf.AppendLine(ToIsNullMsg(actual));
			return buf.ToString();
		}

		static string ToIsNullMsg(object value) {
			return value != null ? "非null" : "null";
		}
	

		/// <summary>
		/// Prints the non-null side element by element, so the reader can see what was expected or
		/// received.
		/// </summary>
		static string NullEqualsMsg<T,U>(IEnumerable<T> expected, IEnumerable<U> actual) {
			StringBuilder buf = new StringBuilder();
			buf.AppendLine("片方がnullです。");
			buf.Append("予想値：");
			ListAppend(expected, buf);
			buf.AppendLine("");
			buf.Append("実測値：");
			ListAppend(actual, buf);
			buf.AppendLine("");
			return buf.ToString();
		}
		static void ListAppend<T>(IEnumerable<T> source, StringBuilder output) {
			if (source == null) {
				output.AppendLine("null");
				return;
			}
			foreach (T e in source) {
				// Each element goes on its own line after the label, and a null sequence prints as
				// a single "null".
				output.AppendLine();
				output.Append(ValueToString(e));
			}
		}

		static void ListRangeAppend<T>(IList<T> list, int index, int count, StringBuilder output) {
			// SubsetList presents the range index..index+count of the list to ListAppend.
			ListAppend(new SubsetList<T>(list, index, count), output);
		}
		
		/// <summary>
		/// Arrays are printed element by element in braces, recursing into nested arrays, because
		/// Array.ToString gives only the type name. Multi-dimensional arrays are read flat in
		/// enumeration order.
		/// </summary>
		static string ValueToString(object value) {
			if (null == value) return "null";
			var t = value.GetType();
			if (t.IsArray) {
				var a = (Array) value;
				StringBuilder b = new StringBuilder();
				b.Append("{");
				int i = 0;
				foreach (object e in a) {
					if (i++ != 0) b.Append(",");
					b.Append(ValueToString(e));
				}
				b.Append("}");
				return b.ToString();
			}
			return value.ToString();
		}
	}

}
