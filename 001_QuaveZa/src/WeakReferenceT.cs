using System;

namespace QuaveZa
{
	/// <summary>
	/// A typed weak reference; Target is null once the object has been collected.
	/// </summary>
	public class WeakReferenceT<T> where T : class
	{
		private readonly WeakReference reference;

		public WeakReferenceT(T target)
		{
			this.reference = new WeakReference(target);
		}

		public T Target
		{
			get { return this.reference.Target as T; }
		}
	}
}
