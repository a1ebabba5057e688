/*
 * Shared vocabulary of delegates and small interfaces for the library: FunctionT and MethodT
 * families with up to six parameters, typed event handlers, and contracts for cancelling, deep
 * cloning, reference counting and untyped value pairs.
 */
using System;

namespace QuaveZa
{
	public delegate void EventHandlerT<SenderT>(SenderT sender, EventArgs args);
	/// <summary>
	/// ArgsT must derive from EventArgs, unlike the one-parameter form, which always passes a plain
	/// EventArgs.
	/// </summary>
	public delegate void EventHandlerT<SenderT, ArgsT>(SenderT sender, ArgsT args) where ArgsT : EventArgs;

	/// <summary>
	/// FunctionT puts the return type last, so FunctionT&lt;T, bool&gt; takes a T and returns a
	/// bool.
	/// </summary>
	public delegate R FunctionT<R>();
	public delegate R FunctionT<T1, R>(T1 p1);
	public delegate R FunctionT<T1, T2, R>(T1 p1, T2 p2);
	public delegate R FunctionT<T1, T2, T3, R>(T1 p1, T2 p2, T3 p3);
	public delegate R FunctionT<T1, T2, T3, T4, R>(T1 p1, T2 p2, T3 p3, T4 p4);
	public delegate R FunctionT<T1, T2, T3, T4, T5, R>(T1 p1, T2 p2, T3 p3, T4 p4, T5 p5);
	public delegate R FunctionT<T1, T2, T3, T4, T5, T6, R>(T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6);

	public delegate void MethodT();
	public delegate void MethodT<T1>(T1 p1);
	public delegate void MethodT<T1, T2>(T1 p1, T2 p2);
	public delegate void MethodT<T1, T2, T3>(T1 p1, T2 p2, T3 p3);
	public delegate void MethodT<T1, T2, T3, T4>(T1 p1, T2 p2, T3 p3, T4 p4);
	public delegate void MethodT<T1, T2, T3, T4, T5>(T1 p1, T2 p2, T3 p3, T4 p4, T5 p5);
	public delegate void MethodT<T1, T2, T3, T4, T5, T6>(T1 p1, T2 p2, T3 p3, T4 p4, T5 p5, T6 p6);

	public delegate void IndexChangedEventHandler<T>(object sender, IndexChangedEventArgs<T> e);
	public delegate void IndexEventHandler(object sender, IndexEventArgs e);
	public delegate void MessageEventHandler(object sender, MessageEventArgs e);
	public delegate void RangeEventHandler(object sender, RangeEventArgs e);
	/// <summary>
	/// Produces a U from a source value and the current destination value.
	/// </summary>
	public delegate U SetValueFunction<T, U>(T src, U dest);
	public delegate void ValueChangedEventHandler<T>(object sender, ValueChangedEventArgs<T> e);
	public delegate void ValueEventHandler<T>(object sender, ValueEventArgs<T> e);

	public interface ICancelable
	{
		void Cancel();
	}

	public interface IDeepCloneable
	{
		object DeepClone();
	}

	public interface IDeepCloneable<T> : IDeepCloneable
	{
		/// <summary>
		/// Hides the untyped DeepClone so callers holding IDeepCloneable&lt;T&gt; get a T without a
		/// cast; implementers must supply both methods.
		/// </summary>
		new T DeepClone();
	}

	public interface IRefCount
	{
		void AddRef();
		void ReleaseRef();
	}

	public interface IValuePair
	{
		object FirstObject { get; }
		object SecondObject { get; }
	}
}
