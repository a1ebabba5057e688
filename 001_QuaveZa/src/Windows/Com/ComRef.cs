/*
 * Wraps a COM interface as a disposable typed object. Create builds it from a raw IUnknown
 * pointer, and Dispose releases the runtime wrapper.
 */
using System;
using System.Runtime.InteropServices;

namespace QuaveZa.Windows.Com
{
	/// <summary>
	/// COMオブジェクトを管理する。
	/// </summary>
	/// <typeparam name="T">Interfaceを指定。</typeparam>
	public class ComRef<T>
		: IDisposable
		where T : class
	{
		T value;

		public static ComRef<T> Create(IntPtr ptr)
		{
			// The pointer's reference is released in the finally block even when wrapping fails,
			// so Create always consumes the caller's reference.
			try
			{
				T dt = (T)Marshal.GetTypedObjectForIUnknown(ptr, typeof(T));
				if (dt == null)
					return null;

				return new ComRef<T>(dt);
			}
			finally
			{
				// RefCountを戻す。
				Marshal.Release(ptr);
			}
		}

		public ComRef(T value)
		{
			this.value = value;
		}

		#region IDisposable メンバ

		public void Dispose()
		{
			Marshal.ReleaseComObject(value);
			value = null;
		}

		#endregion

		public T Value
		{
			get { return value; }
		}

	}
}
