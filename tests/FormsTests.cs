/*
 * Tests the custom WinForms controls and helpers by showing them in real forms. They cover chart
 * drawing, checked by counting pixel colours captured from the screen, tree layout with floating
 * windows and its editor, the app-threads message loop, the form layout XML round trip and point
 * geometry. Several tests call PumpUntil with a condition that is never true, which just pumps
 * messages for a fixed time so that layout and painting finish before results are read.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using QuaveZa.Drawing;
using QuaveZa.Forms;
using QuaveZa.Forms.Chart;
using QuaveZa.Forms.ConfigClasses;
using QuaveZa.Framework.AppServer;
using QuaveZa.IO;
using Xunit;
using Assert = Xunit.Assert;

namespace Rekisa.Tests
{
	public class FormsTests
	{
		/// <summary>
		/// Checks every pixel of area with GetPixel and counts those that match.
		/// </summary>
		static int CountPixels(Bitmap bitmap, Rectangle area, Func<Color, bool> match)
		{
			int count = 0;
			for (int x = area.Left; x < area.Right; x++)
				for (int y = area.Top; y < area.Bottom; y++)
					if (match(bitmap.GetPixel(x, y))) count++;
			return count;
		}

		[Fact]
		public void ChartDrawsItsLineGraphAndAxisMarks()
		{
			using (var form = new Form { ClientSize = new Size(400, 300) })
			{
				var chart = new ChartControl { Dock = DockStyle.Fill };
				form.Controls.Add(chart);
				// The X axis lays out numeric marks and the Y axis lays out date marks.
				chart.XAxis.AxisLayoutFactory = new AxisLayoutFactory_Double();
				chart.YAxis.AxisLayoutFactory = new AxisLayoytFactory_Date();
				var graph = new SequentialLineGraph { Pen = new Pen(Color.Red, 3) };
				// All three points lie inside the view ranges set after Show: X from 0 to 150 and
				// Y from -5 to 40.
				graph.Points = new[] { new GraphPoint(new PointF(20, 0)), new GraphPoint(new PointF(50, 30)), new GraphPoint(new PointF(120, 10)) };
				chart.Graphs.Add(graph);
				form.Show();
				chart.XAxis.ViewRange = new QuaveZa.FloatRange(0, 150);
				chart.YAxis.ViewRange = new QuaveZa.FloatRange(-5, 40);
				// The condition is never true, so this only pumps messages for 300 ms, giving the
				// chart time to paint.
				TestSupport.PumpUntil(() => false, 300);

				using (var bitmap = new Bitmap(chart.Width, chart.Height))
				{
					// What is on the screen: Mono's DrawToBitmap leaves the child controls out.
					using (Graphics g = Graphics.FromImage(bitmap))
					{
						g.CopyFromScreen(chart.PointToScreen(Point.Empty), Point.Empty, chart.Size);
					}
					// More than 50 strongly red pixels show that the 3-pixel red line was drawn.
					Assert.True(CountPixels(bitmap, new Rectangle(Point.Empty, bitmap.Size), c => c.R > 200 && c.G < 60 && c.B < 60) > 50);
					// Mark labels are drawn on the axis strips outside the graph area.
					Assert.True(CountPixels(bitmap, new Rectangle(0, 0, 30, bitmap.Height), c => c.R < 80 && c.G < 80 && c.B < 80) > 0);
				}
			}
		}

		/// <summary>
		/// The label's name and text are both name, so layout data can refer to it by name.
		/// </summary>
		static Control Named(string name)
		{
			return new Label { Name = name, Text = name };
		}

		/// <summary>
		/// a and b are split horizontally, while c floats in a window at (10,20) with size 200 by
		/// 100.
		/// </summary>
		static TreeLayout.LayoutData SplitWithFloating()
		{
			return new TreeLayout.LayoutData
			{
				RootNode = new TreeLayout.LayoutNodeData(TreeLayout.SplitMode.HSplit,
					new TreeLayout.LayoutNodeData(new[] { Named("a") }),
					new TreeLayout.LayoutNodeData(new[] { Named("b") })),
				WindowNodes = new[] { new TreeLayout.WindowNodeData(new TreeLayout.ControlNodeData(Named("c")), new Rectangle(10, 20, 200, 100)) },
			};
		}

		[Fact]
		public void TreeLayoutFloatsTheControlsOutsideItsTree()
		{
			using (var form = new Form())
			{
				Control[] controls = { Named("a"), Named("b"), Named("c") };
				var layout = new TreeLayout(form, controls) { Dock = DockStyle.Fill };
				form.Controls.Add(layout);
				form.Show();
				// A new layout shows its first control, and its data says so.
				Assert.Equal(new[] { true, false, false }, layout.TreeLayoutData.RootNode.ControlNodes.Select(n => n.Visible));
				// The new data is matched to the existing controls by name; c is not in the tree,
				// so it moves into a window.
				layout.TreeLayoutData = SplitWithFloating();
				TestSupport.PumpUntil(() => false, 200);

				// The floated control shows in its window, at its saved place relative to the layout.
				Assert.IsType<TreeLayoutWindow>(controls[2].Parent);
				Assert.True(controls[2].Parent.Visible);
				Assert.True(controls[2].Visible);
				Point origin = layout.Parent.PointToScreen(layout.Location);
				// Window bounds are kept relative to the layout's screen origin, so (10,20)
				// becomes that offset on screen.
				Assert.Equal(new Point(origin.X + 10, origin.Y + 20), controls[2].Parent.Location);
				TreeLayout.LayoutData data = layout.TreeLayoutData;
				Assert.Equal(TreeLayout.SplitMode.HSplit, data.RootNode.Mode);
				Assert.Equal("a", data.RootNode.LayoutNodeLT.ControlNodes[0].Name);
				Assert.Equal("c", data.WindowNodes.Single().ControlNode.Name);
				Assert.Equal(new Rectangle(10, 20, 200, 100), data.WindowNodes[0].Bounds);

				// Hiding b closes the split: a's panel leaves the split container.
				Assert.IsType<SplitterPanel>(controls[0].Parent.Parent);
				layout.GetControlNode(controls[1]).Visible = false;
				Assert.IsNotType<SplitterPanel>(controls[0].Parent.Parent);

				// Esc on the floating window hides its node; the layout keeps it as a window.
				layout.GetControlNode(controls[2]).Visible = false;
				Assert.False(controls[2].Parent.Visible);
				Assert.False(layout.TreeLayoutData.WindowNodes[0].ControlNode.Visible);
			}
		}

		[Fact]
		public void TreeLayoutEditorGivesBackTheLayoutItWasGiven()
		{
			using (var form = new Form())
			{
				var editor = new TreeLayoutEditor();
				form.Controls.Add(editor);
				form.Show();
				TreeLayout.LayoutData data = SplitWithFloating();
				editor.SetLayoutData(data, name => name.ToUpper());
				// The data compares equal by value, but the editor holds copies rather than the
				// given objects.
				Assert.Equal(data, editor.LayoutData);
				Assert.NotSame(data.WindowNodes[0], editor.LayoutData.WindowNodes[0]);
			}
		}

		[Fact]
		public void AppThreadsRunPostedWorkOnTheirUIThread()
		{
			// The two start with different values, so if neither is set, the equality check cannot
			// pass.
			int uiThread = -1, workThread = -2;
			var threads = new AppThreads_WinForms();
			threads.Startup += delegate
			{
				uiThread = Thread.CurrentThread.ManagedThreadId;
				// The work is posted from a pool thread, so it has to be carried back to the UI
				// thread to run there.
				ThreadPool.QueueUserWorkItem(_ => threads.MainThread.QueueWorkAsync(() =>
				{
					workThread = Thread.CurrentThread.ManagedThreadId;
					threads.Shutdown();
				}));
			};
			// Run on the calling thread, as the program's Main does; it returns after Shutdown.
			threads.Run();
			Assert.Equal(Thread.CurrentThread.ManagedThreadId, uiThread);
			Assert.Equal(uiThread, workThread);
		}

		[Fact]
		public void FormLayoutRestoresSplitterDistancesThroughItsXml()
		{
			using (var form = new Form { ClientSize = new Size(300, 200) })
			{
				var split = new SplitContainer { Name = "split", Dock = DockStyle.Fill };
				form.Controls.Add(split);
				form.Show();
				// The distance is set after Show, when the container has its real size.
				split.SplitterDistance = 60;
				var saved = new FormLayout();
				saved.Save(form);
				// Going through an XML string and back means Restore works only from serialized
				// state.
				FormLayout loaded = IOUtility.LoadFromString<FormLayout>(IOUtility.SaveToString(saved));

				// The distance is changed before Restore, so the check shows that Restore set it
				// back.
				split.SplitterDistance = 120;
				loaded.Restore(form);
				Assert.Equal(60, split.SplitterDistance);
			}
		}

		[Fact]
		public void GeometryOnPointD()
		{
			PointD a = new PointD(0, 0), b = new PointD(10, 0);
			// The line through a and b is the x axis, so (25,3) is 3 from it even though it lies
			// past b. For the segment, (13,4) is nearest to endpoint b at (10,0), which is sqrt(9
			// + 16) = 5 away.
			Assert.Equal(3, GeometryAlgorithm.GetDistance_PointToLine(a, b, new PointD(25, 3)), 9);
			Assert.Equal(5, GeometryAlgorithm.GetDistance_PointToLineSegment(a, b, new PointD(13, 4)), 9);
			// When both line points coincide, the distance is taken to that point: sqrt(9 + 16) =
			// 5.
			Assert.Equal(5, GeometryAlgorithm.GetDistance_PointToLine(a, a, new PointD(3, 4)), 9);
			// The line from (0,0) to (10,10) meets x = 5 at y = 5; the line to (8,4) meets y = 2
			// at x = 4.
			Assert.Equal(5, GeometryAlgorithm.GetIntersenction_WithVerticalLine(a, new PointD(10, 10), 5), 9);
			Assert.Equal(4, GeometryAlgorithm.GetIntersenction_WithHorizontalLine(a, new PointD(8, 4), 2), 9);
			// A vertical line at x = 0 never meets x = 1, which gives positive infinity.
			Assert.Equal(double.PositiveInfinity, GeometryAlgorithm.GetIntersenction_WithVerticalLine(a, new PointD(0, 5), 1));
		}
	}
}
