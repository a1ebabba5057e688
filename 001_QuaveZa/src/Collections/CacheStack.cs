/*
 * Holds the most recently pushed object by a strong reference and earlier ones only by weak
 * reference. Pop therefore always returns the latest object, but older ones only if the garbage
 * collector has not yet reclaimed them.
 */
using System.Collections.Generic;
using QuaveZa.Collections;

namespace QuaveZa.Collections
{
	/// <summary>保持したインスタンスをキャッシュしておき、次のPush、またはPopを行うまでクリアされないものです。</summary>
	public class CacheStack<T>
		where T : class
	{
		private T cache;
		private Stack<WeakReferenceT<T>> cacheStack = new Stack<WeakReferenceT<T>>();

		/// <summary>コンストラクタです。</summary>
		public CacheStack()
		{
			cache = null;
		}

		/// <summary>指定したインスタンスを保持します。保持するインスタンスがnewされたインスタンスなどの場合、すぐにGCがキャッシュしているとは限らないので、Popする前にGCされてしまうかもしれません。</summary>
		public void Push(T obj)
		{
			if(obj==null) return;
			if(cache!=null)
			{
				cacheStack.Push( new WeakReferenceT<T>(cache) );
			}
			cache = obj;
		}
		/// <summary>保持したインスタンスを返します。保持していない場合はnullを返します。</summary>
		public T Pop()
		{
			T result = default(T);
			if(cache!=null)
			{
				result = cache;
				cache = null;
				return result;
			}
			// Entries whose Target comes back null are dropped; the loop ends at the first live
			// entry or when the stack is empty.
			while(cacheStack.Count!=0 && result==null)
			{
				result = cacheStack.Pop().Target;
			}
			return result;
		}

		/// <summary>保持されているインスタンスを破棄します。</summary>
		public void Clear()
		{
			cache = null;
			cacheStack.Clear();
		}
	}
}
