/*
 * Wraps the User32 AllowSetForegroundWindow function; the overloads pass ASFW_ANY for any process,
 * or a given process's Id.
 */
using System.Runtime.InteropServices;

namespace QuaveZa.Windows
{
	public static class Win32Api
	{
		private const int ASFW_ANY = -1;

		[DllImport("User32.dll")]
		public static extern bool AllowSetForegroundWindow(int pid);

		public static bool AllowSetForegroundWindow()
		{
			return AllowSetForegroundWindow(ASFW_ANY);
		}

		public static bool AllowSetForegroundWindow(System.Diagnostics.Process process)
		{
			// A null process falls back to ASFW_ANY.
			return AllowSetForegroundWindow((process != null) ? process.Id : ASFW_ANY);
		}
	}
}
