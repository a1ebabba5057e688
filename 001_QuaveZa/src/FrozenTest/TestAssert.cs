/*
 * Static assertion helpers for the FrozenTest harness. Most checks hand their arguments to
 * AssertImpl, which returns an error string, and only a non-null string leads to Fail, which
 * throws. Short overloads forward with a null message or a null comparer. Failures on the object
 * AreEqual path throw AssertEqualException carrying both values, and every other failure throws
 * AssertException.
 */
using System;
using System.Collections.Generic;
using QuaveZa;

namespace FrozenTest
{
	public class TestAssert
	{
		/// <summary>
		/// Goes through AreEqual, so a failure throws AssertEqualException with true and the actual
		/// value; the message overload below throws a plain AssertException instead.
		/// </summary>
		public static void IsTrue(bool actual)
		{
			AreEqual(true, actual);
		}
		public static void IsTrue(bool actual, string message)
		{
			if(actual == false) Fail(message);
		}
		public static void IsFalse(bool actual)
		{
			AreEqual(false, actual);
		}
		public static void IsFalse(bool actual, string message)
		{
			if(actual == true) Fail(message);
		}
		/// <summary>
		/// Compares against null through AreEqual, so a failure reports both values; the message
		/// overload only tests the reference.
		/// </summary>
		public static void IsNull(object actual)
		{
			AreEqual(null, actual);
		}
		public static void IsNull(object actual, string message)
		{
			if(actual != null) Fail(message);
		}
		/// <summary>
		/// Has no AssertImpl path: a null value fails with a fixed message.
		/// </summary>
		public static void IsNotNull(object actual)
		{
			if(actual == null) Fail("値がnullです。");
		}
		public static void IsNotNull(object actual, string message)
		{
			if(actual == null) Fail(message);
		}
		public static void AreEqual(object expected, object actual)
		{
			AreEqual(expected, actual, null);
		}
		/// <summary>
		/// Receives the null message from the shorter overload unchanged; any non-null error ends
		/// in Fail with expected and actual attached.
		/// </summary>
		public static void AreEqual(object expected, object actual, string message)
		{
			string error = AssertImpl.AreEqual(expected, actual, message);
			if(error != null) Fail(error, expected, actual);
		}
		public static void AreEqual(double expected, double actual, double tolerance)
		{
			AreEqual(expected, actual, tolerance, null);
		}
		/// <summary>
		/// Tolerance comparison: a failure uses the one-argument Fail, so the exception carries no
		/// expected or actual values.
		/// </summary>
		public static void AreEqual(double expected, double actual, double tolerance, string message)
		{
			string error = AssertImpl.AreEqual(expected, actual, tolerance, message);
			if(error != null) Fail(error);
		}
		public static void AreNotEqual(object expected, object actual)
		{
			AreNotEqual(expected, actual, null);
		}
		public static void AreNotEqual(object expected, object actual, string message)
		{
			string error = AssertImpl.AreNotEqual(expected, actual, message);
			if(error != null) Fail(error);
		}
		public static void Greater<T>(T actual, T threshold) where T : IComparable<T>
		{
			Greater(actual, threshold, null);
		}
		/// <summary>
		/// Delegates to AssertImpl.Greater, a greater-than comparison.
		/// </summary>
		public static void Greater<T>(T actual, T threshold, string message) where T : IComparable<T>
		{
			string error = AssertImpl.Greater(actual, threshold, message);
			if(error != null) Fail(error);
		}
		public static void GreaterEqual<T>(T actual, T threshold) where T : IComparable<T>
		{
			GreaterEqual(actual, threshold, null);
		}
		public static void GreaterEqual<T>(T actual, T threshold, string message) where T : IComparable<T>
		{
			string error = AssertImpl.GreaterEqual(actual, threshold, message);
			if(error != null) Fail(error);
		}
		public static void Less<T>(T actual, T threshold) where T : IComparable<T>
		{
			Less(actual, threshold, null);
		}
		/// <summary>
		/// Delegates to AssertImpl.Less, a less-than comparison.
		/// </summary>
		public static void Less<T>(T actual, T threshold, string message) where T : IComparable<T>
		{
			string error = AssertImpl.Less(actual, threshold, message);
			if(error != null) Fail(error);
		}
		public static void LessEqual<T>(T actual, T threshold) where T : IComparable<T>
		{
			LessEqual(actual, threshold, null);
		}
		public static void LessEqual<T>(T actual, T threshold, string message) where T : IComparable<T>
		{
			string error = AssertImpl.LessEqual(actual, threshold, message);
			if(error != null) Fail(error);
		}
		/// <summary>
		/// Checks actual against threshold with a caller-supplied predicate through AssertImpl.Are;
		/// a non-null error fails the test.
		/// </summary>
		public static void Are<T>(T actual, T threshold, FunctionT<T, T, bool> pred)
		{
			Are<T>(actual, threshold, pred, null);
		}
		public static void Are<T>(T actual, T threshold, FunctionT<T, T, bool> pred, string message)
		{
			string error = AssertImpl.Are(actual, threshold, pred, message);
			if(error != null) Fail(error);
		}
		/// <summary>
		/// Element types T and U may differ; when no equality function is given, null is passed to
		/// AssertImpl.AreEqualList.
		/// </summary>
		public static void AreEqualList<T, U>(IEnumerable<T> expected, IEnumerable<U> actual)
		{
			AreEqualListAs(expected, actual, null, null);
		}
		public static void AreEqualList<T, U>(IEnumerable<T> expected, IEnumerable<U> actual, string message)
		{
			AreEqualListAs(expected, actual, null, message);
		}
		public static void AreEqualListAs<T, U>(IEnumerable<T> expected, IEnumerable<U> actual, FunctionT<T, U, bool> equals)
		{
			AreEqualListAs(expected, actual, equals, null);
		}
		public static void AreEqualListAs<T, U>(IEnumerable<T> expected, IEnumerable<U> actual, FunctionT<T, U, bool> equals, string message)
		{
			string error = AssertImpl.AreEqualList(expected, actual, equals, message);
			if(error != null) Fail(error);
		}
		/// <summary>
		/// Set comparison has no message or comparer overload; the error comes from
		/// AssertImpl.AreEqualSet alone.
		/// </summary>
		public static void AreEqualSet<T>(IEnumerable<T> expected, IEnumerable<T> actual)
		{
			string error = AssertImpl.AreEqualSet(expected, actual);
			if(error != null) Fail(error);
		}
		public static void AreEqualMatrix<T>(T[,] expected, T[,] actual)
		{
			AreEqualMatrix(expected, actual, null);
		}
		/// <summary>
		/// Uses EqualityComparer&lt;T&gt;.Default.Equals, converted to FunctionT&lt;T, T, bool&gt;,
		/// as the element test.
		/// </summary>
		public static void AreEqualMatrix<T>(T[,] expected, T[,] actual, string message)
		{
			AreEqualMatrixAs(expected, actual, EqualityComparer<T>.Default.Equals, message);
		}
		public static void AreEqualMatrixAs<T>(T[,] expected, T[,] actual, FunctionT<T, T, bool> equals)
		{
			AreEqualMatrixAs(expected, actual, equals, null);
		}
		public static void AreEqualMatrixAs<T>(T[,] expected, T[,] actual, FunctionT<T, T, bool> equals, string message)
		{
			string error = AssertImpl.AreEqualMatrix(expected, actual, equals, message);
			if(error != null) Fail(error);
		}
		/// <summary>
		/// Fails with AssertException whenever AssertImpl.ExpectedException&lt;T&gt; returns an
		/// error for the given method.
		/// </summary>
		public static void ExpectedException<T>(MethodT method) where T : Exception
		{
			string error = AssertImpl.ExpectedException<T>(method);
			if(error != null) Fail(error);
		}
		/// <summary>
		/// Always throws, so no code after a failed check in the calling test runs.
		/// </summary>
		public static void Fail(string message)
		{
			throw new AssertException(message);
		}
		/// <summary>
		/// Within this class it is reached only from the object AreEqual path, which keeps both
		/// compared values on the exception.
		/// </summary>
		public static void Fail(string message, object expected, object actual)
		{
			throw new AssertEqualException(message, expected, actual);
		}
	}
}
