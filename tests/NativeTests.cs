using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using NativeUtility;
using Xunit;
using Assert = Xunit.Assert;

namespace Rekisa.Tests
{
	public class NativeTests
	{
		[Fact]
		public void ControlFPSetsOnlyTheMaskedBits()
		{
			FPUState before = NativeMethod.ControlFP(0, 0);
			try
			{
				FPUState after = NativeMethod.ControlFP(FPUState.EM_INVALID, FPUState.MCW_EM);
				Assert.Equal(FPUState.EM_INVALID, after & FPUState.MCW_EM);
				Assert.Equal(before & ~FPUState.MCW_EM, after & ~FPUState.MCW_EM);
				Assert.Equal(after, NativeMethod.ControlFP(0, 0));
			}
			finally
			{
				NativeMethod.ControlFP(before, FPUState.MCW_EM);
			}
		}

		class PaintRecorder : Control
		{
			public readonly List<Rectangle> Clips = new List<Rectangle>();
			protected override void OnPaint(PaintEventArgs e)
			{
				this.Clips.Add(e.ClipRectangle);
			}
		}

		internal static void PumpUntil(Func<bool> done, int milliseconds = 3000)
		{
			var watch = Stopwatch.StartNew();
			while (!done() && watch.ElapsedMilliseconds < milliseconds)
			{
				Application.DoEvents();
				System.Threading.Thread.Sleep(10);
			}
		}

		[Fact]
		public void ScrollWindowRepaintsTheClipRectangle()
		{
			using (var form = new Form { ClientSize = new Size(200, 150) })
			{
				var control = new PaintRecorder { Dock = DockStyle.Fill };
				form.Controls.Add(control);
				form.Show();
				PumpUntil(() => control.Clips.Count > 0);
				PumpUntil(() => false, 300);
				control.Clips.Clear();

				var rect = new Rectangle(10, 20, 60, 40);
				NativeMethod.ScrollWindow(control, 0, 12, rect);
				PumpUntil(() => control.Clips.Count > 0);
				Assert.Equal(new[] { rect }, control.Clips.ToArray());
			}
		}
	}
}
