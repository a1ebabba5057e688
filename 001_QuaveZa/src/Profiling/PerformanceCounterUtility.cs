/*
 * Maps a process ID to its Windows performance counter instance name in the "Process" category. It
 * reads the "ID Process" counter of each instance and returns the first instance whose value
 * matches. The result is null when the counter is absent or nothing matches.
 */
using System.Diagnostics;

namespace QuaveZa.Profiling
{
	/// <summary>
	/// Windowsのパフォーマンスカウンタを扱う静的メソッドを定義する。
	/// </summary>
	public class PerformanceCounterUtility
	{
		/// <summary>
		/// パフォーマンスカウンタ"\Process(*)\ID Process"のインスタンスを取得する。
		/// </summary>
		public static string GetInstanceName()
		{
			return ProcessIdToInstanceName(Process.GetCurrentProcess().Id);
		}

		/// <summary>
		/// 指定されたプロセスIDに対応するパフォーマンスカウンタ"\Process(*)\ID Process"のインスタンスを取得する。
		/// </summary>
		public static string ProcessIdToInstanceName(long pid)
		{
			PerformanceCounterCategory category = new PerformanceCounterCategory("Process");
			if(!category.CounterExists("ID Process")) return null;
			foreach(string instName in category.GetInstanceNames())
			{
				// Opens a read-only counter for one instance name.
				PerformanceCounter counter = new PerformanceCounter("Process", "ID Process", instName, true);
				try
				{
					// Any exception while reading a single instance is swallowed, and the scan
					// moves on to the next one.
					if(counter.RawValue == pid)
					{
						return instName;
					}
				}
				catch {}
			}
			return null;
		}
	}
}
