/*
 * Holds a pointer from the COM task allocator, frees it on Dispose and then zeroes it, so Value
 * reads zero afterwards.
 */
using System;
using System.Runtime.InteropServices;

namespace QuaveZa.Windows.Com
{
	/// <summary>CoTaskMem で確保されたアドレスを参照します。</summary>
	public class CoTaskMemRef : IDisposable
	{
		public CoTaskMemRef(IntPtr ptr)
		{
			this.ptr = ptr;
		}

		public void Dispose()
		{
			Marshal.FreeCoTaskMem(this.ptr);
			this.ptr = IntPtr.Zero;
		}

		public IntPtr Value
		{
			get { return this.ptr; }
		}

		private IntPtr ptr;
	}
}
