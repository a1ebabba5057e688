/*
 * Measures garbage collection over a span of code. The constructor binds four ".NET CLR Memory"
 * performance counters to a process instance and calls Start, which records collection counts and
 * the time. End, also reached through Dispose, prints through writeLine the elapsed time, the
 * per-generation collection counts since Start, and the current % Time in GC.
 */
using System;
using System.Diagnostics;
using System.Runtime;
using QuaveZa;
using QuaveZa.Profiling;

namespace QuaveZa.Profiling
{
	/// <summary>GCの回数をカウントします。</summary>
	public class GCCounter : IDisposable
	{
		private PerformanceCounter c_gen0;
		private PerformanceCounter c_gen1;
		private PerformanceCounter c_gen2;
		private PerformanceCounter c_gc;
		private string name;
		private float b_gen0;
		private float b_gen1;
		private float b_gen2;
		private DateTime b_time;
		/// <summary>
		/// Output sink; Console.WriteLine is used when null is passed.
		/// </summary>
		private MethodT<string> writeLine;
		/// <summary>コンストラクタです。</summary>
		public GCCounter(string name) : this(name, null, null)
		{
		}
		/// <summary>コンストラクタです。</summary>
		public GCCounter(string name, string instanceName, MethodT<string> writeLine)
		{
			if(name==null) throw new ArgumentNullException("name");
			if(instanceName==null) instanceName = PerformanceCounterUtility.GetInstanceName();
			if(writeLine==null) writeLine = Console.WriteLine;
			this.name = name;
			this.writeLine = writeLine;
			c_gen0 = new PerformanceCounter(".NET CLR Memory", "# Gen 0 Collections", instanceName);
			c_gen1 = new PerformanceCounter(".NET CLR Memory", "# Gen 1 Collections", instanceName);
			c_gen2 = new PerformanceCounter(".NET CLR Memory", "# Gen 2 Collections", instanceName);
			c_gc   = new PerformanceCounter(".NET CLR Memory", "% Time in GC", instanceName);
			Start();
		}
		/// <summary>計測を開始します。</summary>
		public void Start()
		{
			// Forces a collection before sampling, so garbage left from earlier work is collected
			// before the baseline instead of inside the measured span.
			GC.Collect();
			b_gen0 = c_gen0.NextValue();
			b_gen1 = c_gen1.NextValue();
			b_gen2 = c_gen2.NextValue();
			b_time = DateTime.Now;
		}
		/// <summary>結果を出力して、計測を終了します。</summary>
		public void End()
		{
			DateTime e_time = DateTime.Now;
			
			float e_gen0 = c_gen0.NextValue();
			float e_gen1 = c_gen1.NextValue();
			float e_gen2 = c_gen2.NextValue();
			float e_gc = c_gc.NextValue();

			writeLine(name);
			writeLine("\tTime:" + (e_time - b_time));
			writeLine("\tGen0:" + (e_gen0 - b_gen0));
			writeLine("\tGen1:" + (e_gen1 - b_gen1));
			writeLine("\tGen2:" + (e_gen2 - b_gen2));
			// This counter is printed as sampled, not as a difference from Start.
			writeLine("\tGC  :" + e_gc);
		}
		/// <summary>計測を終了して、結果を出力します。</summary>
		public void Dispose()
		{
			End();
		}
	}
}
