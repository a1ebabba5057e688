/*
 * Owns an unmanaged pointer, releases it with Marshal.FreeHGlobal on Dispose, and leaves Value as
 * IntPtr.Zero afterwards.
 */
namespace QuaveZa.Windows {
	using System;
	using System.Runtime.InteropServices;
	using System.Security.Permissions;
	
	public class HGlobalRef : IDisposable {
		private IntPtr ptr;

		public HGlobalRef(IntPtr ptr) {
			this.ptr = ptr;
		}
		public void Dispose() {
			Marshal.FreeHGlobal(this.ptr);
			this.ptr = IntPtr.Zero;
		}
		public IntPtr Value {
			get { return this.ptr; }
		}
	}
}
