/*
 * Wrappers that let delegates, enumerators and sequences cross .NET Remoting or AppDomain
 * boundaries by reference. Each one derives from MarshalByRefObject, so another domain gets a
 * proxy, and Invoke, MoveNext and the other members run where the wrapper was created.
 * RemotableMethodBase keeps the delegate and bases equality, hashing and ToString on it. The
 * generic subclasses add a typed Invoke for zero to three arguments, with or without a return
 * value.
 */
using System;
using System.Collections.Generic;
using System.Collections;

namespace QuaveZa.Remoting
{
	public class RemotableMethodBase<T> : MarshalByRefObject
	{
		protected T method;

		public RemotableMethodBase(T method)
		{
			this.method = method;
		}

		/// <summary>
		/// Two wrappers are equal when their delegates are equal, which for delegates means the
		/// same target and method; a wrapper is never equal to a bare delegate.
		/// </summary>
		public override bool Equals(object obj)
		{
			RemotableMethodBase<T> remotable = obj as RemotableMethodBase<T>;
			if (remotable == null) return false;
			return method.Equals(remotable.method);
		}
		public override string ToString()
		{
			return "Remotable:" + method.ToString();
		}
		public override int GetHashCode()
		{
			// Adding one keeps hashes consistent with Equals, since equal delegates hash alike.
			return method.GetHashCode() + 1;
		}
	}

	public class RemotableMethod : RemotableMethodBase<MethodT>
	{
		public RemotableMethod(MethodT method) : base(method){}
		public void Invoke() { method(); }
	}
	public class RemotableMethod<T1> : RemotableMethodBase<MethodT<T1>>
	{
		public RemotableMethod(MethodT<T1> method) : base(method) { }
		public void Invoke(T1 param1) { method(param1); }
	}
	public class RemotableMethod<T1, T2> : RemotableMethodBase<MethodT<T1, T2>>
	{
		public RemotableMethod(MethodT<T1, T2> method) : base(method) { }
		public void Invoke(T1 param1, T2 param2) { method(param1, param2); }
	}
	public class RemotableMethod<T1, T2, T3> : RemotableMethodBase<MethodT<T1, T2, T3>>
	{
		public RemotableMethod(MethodT<T1, T2, T3> method) : base(method) { }
		public void Invoke(T1 param1, T2 param2, T3 param3) { method(param1, param2, param3); }
	}

	public class RemotableFunction<R> : RemotableMethodBase<FunctionT<R>>
	{
		public RemotableFunction(FunctionT<R> method) : base(method) { }
		public R Invoke()  { return method(); }
	}

	public class RemotableFunction<T1, R> : RemotableMethodBase<FunctionT<T1, R>>
	{
		public RemotableFunction(FunctionT<T1, R> method) : base(method) { }
		public R Invoke(T1 param1){ return method(param1); }
	}
	public class RemotableFunction<T1, T2, R> : RemotableMethodBase<FunctionT<T1, T2, R>>
	{
		public RemotableFunction(FunctionT<T1, T2, R> method) : base(method) { }
		public R Invoke( T1 param1, T2 param2) { return method(param1, param2); }
	}
	public class RemotableFunction<T1, T2, T3, R> : RemotableMethodBase<FunctionT<T1, T2, T3, R>>
	{
		public RemotableFunction(FunctionT<T1, T2, T3, R> method) : base(method) { }
		public R Invoke(T1 param1, T2 param2, T3 param3) { return method(param1, param2, param3); }
	}

	/// <summary>
	/// Every member forwards to the wrapped enumerator, so Reset and Dispose behave exactly as that
	/// enumerator does.
	/// </summary>
	public class RemotableEnumerator<T> : MarshalByRefObject, IEnumerator<T>
	{
		IEnumerator<T> value;
		public RemotableEnumerator(IEnumerator<T> value)
		{
			if (value == null) throw new ArgumentNullException("value");
			this.value = value;
		}
		#region IEnumerator<T> メンバ

		public T Current
		{
			get { return this.value.Current; }
		}

		#endregion

		#region IDisposable メンバ

		public void Dispose()
		{
			this.value.Dispose();
		}

		#endregion

		#region IEnumerator メンバ

		object IEnumerator.Current
		{
			get { return ((IEnumerator)this.value).Current; }
		}

		public bool MoveNext()
		{
			return this.value.MoveNext();
		}

		public void Reset()
		{
			this.value.Reset();
		}

		#endregion
	}

	/// <summary>
	/// Internal sequence wrapper; each GetEnumerator call is forwarded to the wrapped sequence, and
	/// that enumerator is returned as it is.
	/// </summary>
	class RemotableEnumerable<T> : MarshalByRefObject, IEnumerable<T>
	{
		readonly IEnumerable<T> value;
		public RemotableEnumerable(IEnumerable<T> value)
		{
			if (value == null) throw new ArgumentNullException("value");
			this.value = value;
		}
		#region IEnumerable<T> メンバ

		public IEnumerator<T> GetEnumerator()
		{
			return value.GetEnumerator();
		}

		#endregion

		#region IEnumerable メンバ

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		#endregion
	}
}
