/*
 * Debug-only assertion helpers and the exception types for assertion failures. Every Assert method
 * is marked Conditional("DEBUG") and hands its check to AssertImpl, which returns null on success
 * or a message text on failure. Any text is passed to Fail, which reports it through Debug.Fail
 * and does not throw either exception type declared here.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Diagnostics;

namespace QuaveZa
{
	/// <summary>
	/// Plain exception for assertion failures; the protected constructor is the serialization
	/// constructor, used when an instance is deserialized.
	/// </summary>
	public class AssertException : Exception
	{
		public AssertException()
			: base()
		{
		}

		public AssertException(string message)
			: base(message)
		{
		}

		public AssertException(
			   string message, Exception innerException)
			: base(message, innerException)
		{
		}

		protected AssertException(
			   System.Runtime.Serialization.SerializationInfo info,
			   System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}
	}


	/// <summary>
	/// Assertion failure that also carries the two compared values, read back through Expected and
	/// Actual.
	/// </summary>
	public class AssertEqualException : AssertException
	{
		public AssertEqualException(string message, object expected, object actual)
			: base(message)
		{
			this.expected = expected;
			this.actual = actual;
		}

		object expected;
		public object Expected { get { return this.expected; } }

		object actual;
		public object Actual { get { return this.actual; } }
	}

	/// <summary>
	/// Conditional("DEBUG") acts at call sites: callers built without DEBUG drop the call and its
	/// argument evaluation. The calls between these methods, down to Debug.Fail, remain only if
	/// this class was itself built with DEBUG.
	/// </summary>
	public class Assert
	{
		#region IsTrue

		[Conditional("DEBUG")]
		static public void IsTrue(bool actual)
		{
			// The boolean is boxed and compared through the object overload of AreEqual, so the
			// failure text comes from AssertImpl.
			AreEqual(true, actual);
		}

		[Conditional("DEBUG")]
		static public void IsTrue(bool actual, string message)
		{
			AreEqual(true, actual, message);
		}

		#endregion

		#region IsFalse

		[Conditional("DEBUG")]
		static public void IsFalse(bool actual)
		{
			AreEqual(false, actual);
		}

		[Conditional("DEBUG")]
		static public void IsFalse(bool actual, string message)
		{
			AreEqual(false, actual, message);
		}

		#endregion

		#region IsNull

		[Conditional("DEBUG")]
		static public void IsNull(object actual)
		{
			// Goes through AreEqual with null as the expected value, while the overload with a
			// message tests for null directly and reports only the given message.
			AreEqual(null, actual);
		}

		[Conditional("DEBUG")]
		static public void IsNull(object actual, string message)
		{
			if (actual != null) Fail(message);
		}

		[Conditional("DEBUG")]
		static public void IsNotNull(object actual)
		{
			// Without a message, a fixed default text is reported.
			if (actual == null) Fail("値がnullです。");
		}

		[Conditional("DEBUG")]
		static public void IsNotNull(object actual, string message)
		{
			if (actual == null) Fail(message);
		}


		#endregion

		#region AreEqual

		[Conditional("DEBUG")]
		static public void AreEqual(object expected, object actual)
		{
			AreEqual(expected, actual, null);
		}

		[Conditional("DEBUG")]
		static public void AreEqual(object expected, object actual, string message)
		{
			// AssertImpl returns null when the check passes; otherwise its text goes to Fail along
			// with both values.
			string alert = AssertImpl.AreEqual(expected, actual, message);
			if (alert != null) Fail(alert, expected, actual);
		}

		[Conditional("DEBUG")]
		static public void AreEqual(double expected, double actual, double tolerance)
		{
			AreEqual(expected, actual, tolerance, null);
		}

		[Conditional("DEBUG")]
		static public void AreEqual(double expected, double actual, double tolerance, string message)
		{
			// The tolerance comparison of doubles happens inside AssertImpl, and on failure only
			// the text is reported.
			string alert = AssertImpl.AreEqual(expected, actual, tolerance, message);
			if (alert != null) Fail(alert);
		}

		#endregion

		#region AreNotEqual

		[Conditional("DEBUG")]
		static public void AreNotEqual(object expected, object actual)
		{
			AreNotEqual(expected, actual, null);
		}

		[Conditional("DEBUG")]
		static public void AreNotEqual(object expected, object actual, string message)
		{
			string alert = AssertImpl.AreNotEqual(expected, actual, message);
			if (alert != null) Fail(alert);
		}

		#endregion

		#region 大小判定

		[Conditional("DEBUG")]
		static public void Greater<T>(T actual, T threshold)
			where T : IComparable<T>
		{
			Greater<T>(actual, threshold, null);
		}

		[Conditional("DEBUG")]
		static public void Greater<T>(T actual, T threshold, string message)
			where T : IComparable<T>
		{
			// The ordering checks pass actual, threshold and message to AssertImpl and report any
			// text it returns; the comparison itself is done there.
			string alert = AssertImpl.Greater<T>(actual, threshold, message);
			if (alert != null) Fail(alert);
		}

		[Conditional("DEBUG")]
		static public void GreaterEqual<T>(T actual, T threshold)
			where T : IComparable<T>
		{
			GreaterEqual<T>(actual, threshold, null);
		}

		[Conditional("DEBUG")]
		static public void GreaterEqual<T>(T actual, T threshold, string message)
			where T : IComparable<T>
		{
			string alert = AssertImpl.GreaterEqual<T>(actual, threshold, message);
			if (alert != null) Fail(alert);
		}

		[Conditional("DEBUG")]
		static public void Less<T>(T actual, T threshold)
			where T : IComparable<T>
		{
			Less<T>(actual, threshold, null);
		}

		[Conditional("DEBUG")]
		static public void Less<T>(T actual, T threshold, string message)
			where T : IComparable<T>
		{
			string alert = AssertImpl.Less<T>(actual, threshold, message);
			if (alert != null) Fail(alert);
		}

		[Conditional("DEBUG")]
		static public void LessEqual<T>(T actual, T threshold)
			where T : IComparable<T>
		{
			LessEqual<T>(actual, threshold, null);
		}

		[Conditional("DEBUG")]
		static public void LessEqual<T>(T actual, T threshold, string message)
			where T : IComparable<T>
		{
			string alert = AssertImpl.LessEqual<T>(actual, threshold, message);
			if (alert != null) Fail(alert);
		}

		[Conditional("DEBUG")]
		static public void Are<T>(T actual, T threshold, FunctionT<T, T, bool> pred)
		{
			Are<T>(actual, threshold, pred, null);
		}

		[Conditional("DEBUG")]
		static public void Are<T>(T actual, T threshold, FunctionT<T, T, bool> pred, string message)
		{
			// Are lets the caller supply the comparison as pred instead of relying on IComparable.
			string alert = AssertImpl.Are<T>(actual, threshold, pred, message);
			if (alert != null) Fail(alert);
		}
		#endregion

		#region List

		[Conditional("DEBUG")]
		static public void AreEqualList<T, U>(IEnumerable<T> expected, IEnumerable<U> actual)
		{
			// A null comparer is passed on, which leaves AssertImpl to choose how elements are
			// compared.
			Assert.AreEqualListAs(expected, actual, null, null);
		}

		[Conditional("DEBUG")]
		static public void AreEqualList<T, U>(IEnumerable<T> expected, IEnumerable<U> actual, string message)
		{
			Assert.AreEqualListAs(expected, actual, null, message);
		}

		[Conditional("DEBUG")]
		static public void AreEqualListAs<T, U>(IEnumerable<T> expected, IEnumerable<U> actual, FunctionT<T, U, bool> equals)
		{
			Assert.AreEqualListAs(expected, actual, equals, null);
		}

		[Conditional("DEBUG")]
		static public void AreEqualListAs<T, U>(IEnumerable<T> expected, IEnumerable<U> actual, FunctionT<T, U, bool> equals, string message)
		{
			string alert = AssertImpl.AreEqualList(expected, actual, equals, message);
			if (alert != null) Fail(alert);
		}

		[Conditional("DEBUG")]
		static public void AreEqualSet<T>(IEnumerable<T> expected, IEnumerable<T> actual)
		{
			// Set comparison has no message or comparer overload.
			string alert = AssertImpl.AreEqualSet(expected, actual);
			if (alert != null) Fail(alert);
		}
		#endregion

		#region Matrix

		[Conditional("DEBUG")]
		static public void AreEqualMatrix<T>(T[,] expected, T[,] actual)
		{
			// EqualityComparer<T>.Default.Equals is passed as a method group to serve as the
			// element comparer.
			Assert.AreEqualMatrixAs(expected, actual, EqualityComparer<T>.Default.Equals, null);
		}

		[Conditional("DEBUG")]
		static public void AreEqualMatrix<T>(T[,] expected, T[,] actual, string message)
		{
			Assert.AreEqualMatrixAs(expected, actual, EqualityComparer<T>.Default.Equals, message);
		}

		[Conditional("DEBUG")]
		static public void AreEqualMatrixAs<T>(T[,] expected, T[,] actual, FunctionT<T, T, bool> equals)
		{
			Assert.AreEqualMatrixAs(expected, actual, equals, null);
		}

		[Conditional("DEBUG")]
		static public void AreEqualMatrixAs<T>(T[,] expected, T[,] actual, FunctionT<T, T, bool> equals, string message)
		{
			string alert = AssertImpl.AreEqualMatrix(expected, actual, equals, message);
			if (alert != null) Fail(alert);
		}

		#endregion

		#region Exception

		[Conditional("DEBUG")]
		static public void ExpectedException<T>(MethodT method)
			 where T : Exception
		{
			string alert = AssertImpl.ExpectedException<T>(method);
			if (alert != null) Fail(alert);
		}
		#endregion

		[Conditional("DEBUG")]
		static public void Fail(string message)
		{
			Debug.Fail(message);
		}

		[Conditional("DEBUG")]
		static public void Fail(string message, object expected, object actual)
		{
			// expected and actual are not used here; only the message is reported.
			Fail(message);
		}
	}

}
