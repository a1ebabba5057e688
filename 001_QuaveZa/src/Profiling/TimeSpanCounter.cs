/*
 * Measures wall-clock time from construction, or from the last Start, to End, which Dispose also
 * calls. The result is reported as name:elapsed through the given callback, or through
 * Trace.WriteLine when none is given.
 */
using System;
using System.Diagnostics;

namespace QuaveZa.Profiling
{
	/// <summary>
	/// 時間計測用のタイマーを簡易に作成する。
	/// </summary>
	public class TimeSpanCounter : IDisposable
	{
		string name;
		DateTime begin;
		MethodT<string> writeLine;

		public TimeSpanCounter(string name)
			: this(name, null) { }
		public TimeSpanCounter(string name, MethodT<string> writeLine)
		{
			if (name == null)
				throw new ArgumentNullException("name");

			if (writeLine == null)
				writeLine = msg => Trace.WriteLine(msg);

			this.name = name;
			this.writeLine = writeLine;

			this.Start();
		}

		#region IDisposable メンバ

		public void Dispose()
		{
			this.End();
		}

		#endregion

		/// <summary>
		/// Resets the start time and returns this, so a counter can be restarted inline.
		/// </summary>
		public TimeSpanCounter Start()
		{
			this.begin = DateTime.Now;
			return this;
		}

		public void End()
		{
			var end = DateTime.Now;
			var span = end - this.begin;
			this.writeLine(name + ":" + span.ToString());
		}
	}
}
