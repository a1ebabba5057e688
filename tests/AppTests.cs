/*
 * Runs the Rekisa program end to end under xUnit. Each test writes small text files into its own
 * temporary folder and opens them in a MainForm the way the program starts. It then reaches the
 * form's private fields through reflection to drive views, searches, painting, dialogs and
 * reports, and checks what they show or write. The last test copies the program into the folder
 * and runs it as separate mono processes to check how a second start hands its files to the
 * running server. Parallelization is disabled for the whole assembly, so tests that share the
 * message loop, the settings file and lock files in the temp folder run one at a time.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using QuaveZa;
using QuaveZa.Framework.AppServer;
using Rekisa.Forms;
using RekisaLib;
using RekisaLib.Text;
using Xunit;
using Assert = Xunit.Assert;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Rekisa.Tests
{
	/// <summary>
	/// xUnit builds a new instance for each test and calls Dispose after it, so each test gets and
	/// removes its own folder.
	/// </summary>
	public class AppTests : IDisposable
	{
		/// <summary>
		/// The GUID in "N" form is 32 hex digits without dashes, which keeps the folder name unique
		/// across tests and runs.
		/// </summary>
		readonly string folder = Path.Combine(Path.GetTempPath(), "rekisa-app-" + Guid.NewGuid().ToString("N"));

		public AppTests()
		{
			Directory.CreateDirectory(this.folder);
		}

		public void Dispose()
		{
			// The delete is recursive; an IOException is swallowed so cleanup never fails a test
			// that has already passed.
			try { Directory.Delete(this.folder, true); } catch (IOException) { }
		}

		/// <summary>
		/// Returns the full path, which tests pass to the program as command-line arguments.
		/// </summary>
		string Write(string name, string text)
		{
			string path = Path.Combine(this.folder, name);
			File.WriteAllText(path, text);
			return path;
		}

		/// <summary>
		/// GetField returns null when no such private instance field exists on the runtime type, so
		/// a wrong name ends in a NullReferenceException and a wrong T ends in an
		/// InvalidCastException.
		/// </summary>
		static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
		}

		/// <summary>Opens the files in a MainForm as the program does, and waits until every diff in view is ready.</summary>
		MainForm Open(params string[] args)
		{
			var form = new MainForm(new Program(), args);
			MainView view = Field<MainView>(form, "mainView");
			// Waits up to 15000 ms until the number of visible, ready DiffViews is one less than
			// the view count; with -ViewCount=2 that is one diff.
			TestSupport.PumpUntil(() => view.Controls.OfType<DiffView>().Count(d => d.Visible && d.IsReady) == view.ViewManager.ViewCount - 1
				&& view.ViewManager.ViewCount > 0, 15000);
			return form;
		}

		[Fact]
		public void TwoFilesShowTwoTextViewsAndTheirDiff()
		{
			// Only the middle line differs, so the diff has exactly one change between equal
			// lines.
			string a = Write("a.txt", "same\nleft\nsame2\n"), b = Write("b.txt", "same\nright\nsame2\n");
			using (MainForm form = Open("-ViewCount=2", a, b))
			{
				MainView view = Field<MainView>(form, "mainView");
				Assert.Equal(2, view.Controls.OfType<TextView>().Count(t => t.Visible));
				DiffView diff = view.Controls.OfType<DiffView>().Single(d => d.Visible);
				Assert.True(diff.IsReady);
				// ShortTitle is the bare file name, without the temp folder.
				Assert.Equal("a.txt", diff.LeftTextView.TextItem.ShortTitle);
				Assert.Equal("b.txt", diff.RightTextView.TextItem.ShortTitle);
				form.Close();
			}
		}

		static string Lines(int from, int to, string prefix = "line ")
		{
			return string.Concat(Enumerable.Range(from, to - from + 1).Select(i => prefix + i + "\n"));
		}

		[Fact]
		public void FindNextMovesTheCaretToTheNextDifferenceAndIntoView()
		{
			string a = Write("a.txt", Lines(1, 120)), b = Write("b.txt", Lines(1, 99) + "changed\n" + Lines(101, 110));
			using (MainForm form = Open("-ViewCount=2", a, b))
			{
				MainView view = Field<MainView>(form, "mainView");
				TextItem active = view.ViewManager.ActiveTextItem;
				// The caret is only moved once every visible view reports IsReadyEx.
				TestSupport.PumpUntil(() => view.Controls.OfType<TextView>().All(t => !t.Visible || t.IsReadyEx));
				Assert.Equal(0, active.CaretState.CaretPos.Line);
				view.Cmd_FindNext();
				// The differing line is selected, with the caret at its end.
				Assert.Equal(99, active.CaretState.Range.Begin.Line);
				Assert.Equal(100, active.CaretState.CaretPos.Line);
				// The active view scrolls to its caret.
				TextView activeView = view.Controls.OfType<TextView>().Single(t => t.TextItem == active);
				TestSupport.PumpUntil(() => activeView.ViewRange.Contains(100));
				Assert.True(activeView.ViewRange.Contains(100));
				form.Close();
			}
		}

		[Fact]
		public void FindOverFilesScrollsTheFoundFileToItsMatch()
		{
			string a = Write("a.txt", "one\ntwo\n"), b = Write("b.txt", Lines(1, 601) + "zebra\n");
			using (MainForm form = Open("-ViewCount=2", a, b))
			{
				MainView view = Field<MainView>(form, "mainView");
				// The search starts in the first file, so an OverFile search must move on to b.txt
				// to find the text.
				view.ViewManager.SetActiveView_ByDataIndex(0);
				view.ViewManager.Find(new Config.FindConfig { Text = "zebra", OverFile = true }, true);
				TextView found = view.Controls.OfType<TextView>().Single(t => t.Visible && t.TextItem.ShortTitle == "b.txt");
				// The search runs while IsSearchNow is true, so the wait covers both the end of
				// the search and the scroll.
				TestSupport.PumpUntil(() => !view.ViewManager.IsSearchNow && found.ViewRange.Contains(601));
				Assert.Equal(601, view.ViewManager.ActiveTextItem.CaretState.Range.Begin.Line);
				Assert.True(found.ViewRange.Contains(601));
				form.Close();
			}
		}

		[Fact]
		public void PaintToFileWritesTheWholeTexts()
		{
			// b has 7 lines, and its final newline adds an empty eighth line.
			string a = Write("a.txt", "1\n2\n3\n"), b = Write("b.txt", "1\n2\n3\n4\n5\n6\n7\n");
			using (MainForm form = Open("-ViewCount=2", a, b))
			{
				MainView view = Field<MainView>(form, "mainView");
				TestSupport.PumpUntil(() => view.Controls.OfType<TextView>().All(t => !t.Visible || t.IsReady));
				string png = Path.Combine(this.folder, "out.png");
				view.PaintToFile(png, ImageFormat.Png, EmfType.EmfPlusOnly);
				using (var image = Image.FromFile(png))
				{
					// The image width follows the view's client width, while the height follows
					// the longest text rather than the window.
					Assert.Equal(view.ClientSize.Width, image.Width);
					// The longer text has 8 lines, the last one empty.
					Assert.Equal(8 * view.DrawResource.Font.Height, image.Height);
				}
				form.Close();
			}
		}

		[Fact]
		public void ASelectedLineKeepsItsUnselectedTextUnderAPaintClip()
		{
			string a = Write("a.txt", "aaa\nbbb\nccc ddd\n"), b = Write("b.txt", "x\n");
			using (MainForm form = Open("-ViewCount=2", a, b))
			{
				MainView view = Field<MainView>(form, "mainView");
				TextView textView = view.Controls.OfType<TextView>().Single(t => t.Visible && t.TextItem.ShortTitle == "a.txt");
				textView.TextItem.CaretState = new CaretState(true, new TextRangeEx(new TextPosEx(2, 0, 0), new TextPosEx(2, 3, 0)));
				int lineHeight = view.DrawResource.Font.Height;
				// The bitmap has room for four lines; the third line occupies y from 2 *
				// lineHeight up to 3 * lineHeight.
				using (var bitmap = new Bitmap(300, 4 * lineHeight))
				using (Graphics g = Graphics.FromImage(bitmap))
				{
					g.Clear(Color.White);
					// A paint clips to its invalid rectangle.
					g.Clip = new Region(new Rectangle(0, 0, bitmap.Width, bitmap.Height));
					textView.PaintTo(g, new Rectangle(0, 0, bitmap.Width, bitmap.Height));
					// " ddd" after the selection on line 3 is drawn in the unselected (black) text colour.
					bool dark = false;
					// Scans every pixel of the third line's band; a single dark pixel is enough.
					for (int x = 0; x < bitmap.Width; x++)
						for (int y = 2 * lineHeight; y < 3 * lineHeight; y++)
						{
							Color c = bitmap.GetPixel(x, y);
							// A pixel counts as dark when all three channels are below 80.
							dark |= c.R < 80 && c.G < 80 && c.B < 80;
						}
					Assert.True(dark);
				}
				form.Close();
			}
		}

		[Fact]
		public void SettingsDialogOkSavesTheProgramWideSettings()
		{
			string a = Write("a.txt", "x\n"), b = Write("b.txt", "y\n");
			// No -ViewCount is given, so the program opens with its default view count.
			using (MainForm form = Open(a, b))
			{
				var program = Field<Program>(form, "program");
				// The dialog is built from the form's own program, views, config and menu, the
				// same objects the menu would pass.
				var dialog = new ConfigForm(program, Field<MainView>(form, "mainView"), Field<OutlineView>(form, "outlineView"),
					Field<Config.AppConfig>(form, "config"), Field<MainMenu>(form, "mainMenu"));
				dialog.Show();
				var view = Field<QuaveZa.Forms.AppServerConfigView>(dialog, "appServerConfigView");
				view.Value = new AppServerConfig { ExitMode = AppServer_ExitMode.ExitDelay, ExitDelay = TimeSpan.FromSeconds(12) };
				// Pressing OK must both apply the value to program.Config and write it to the
				// settings file.
				Field<Button>(dialog, "button_OK").PerformClick();
				dialog.Close();
				try
				{
					Assert.Equal(AppServer_ExitMode.ExitDelay, program.Config.AppServer.ExitMode);
					// Load reads the file back, showing the value was saved and not only held in
					// memory.
					AppServerConfig saved = RekisaConfig.Load().AppServer;
					Assert.Equal(AppServer_ExitMode.ExitDelay, saved.ExitMode);
					Assert.Equal(TimeSpan.FromSeconds(12), saved.ExitDelay);
				}
				finally
				{
					// The settings file is deleted even when an assert fails, so the written
					// settings do not outlive the test.
					File.Delete(RekisaConfig.ConfigFilePath);
				}
				form.Close();
			}
		}

		[Fact]
		public void TextReportCoversTheViewRangeOnly()
		{
			// The DataManager is used without a form; it is started before any text is inserted
			// and disposed in finally.
			var data = new DataManager();
			data.Start();
			try
			{
				data.Insert(0, new[] {
					new TextItem(new TextSource_String("a", "zero\n")),
					new TextItem(new TextSource_String("b", "one\ncommon\n")),
					new TextItem(new TextSource_String("c", "two\ncommon\n")) });
				var writer = new StringWriter();
				// The range picks texts b and c only, so "zero" from a must not appear in the
				// report.
				new ReportFileMaker(data, new IntRange(1, 2)).SaveFCTypeReport(writer, new ReportFileMaker.FCTypeReportConfig());
				string report = writer.ToString();
				Assert.Contains("one", report);
				Assert.Contains("two", report);
				Assert.DoesNotContain("zero", report);

				// A text that cannot be read stops the report instead of leaving it waiting.
				data.SetReadyRange(0, 0);
				// The file source points at a file that is never created in the test folder.
				data.Insert(2, new[] { new TextItem(new TextSource_File(Path.Combine(this.folder, "missing.txt"))) });
				// The report runs on a pool thread, and the exception thrown there reaches Wait
				// wrapped in an AggregateException. If Wait timed out instead, it would return
				// false and Assert.Throws would fail.
				var failing = System.Threading.Tasks.Task.Run(() => new ReportFileMaker(data, new IntRange(2, 2)).SaveFCTypeReport(new StringWriter(), new ReportFileMaker.FCTypeReportConfig()));
				Assert.Throws<AggregateException>(() => failing.Wait(15000));
			}
			finally
			{
				data.Dispose();
			}
		}

		[Fact]
		public void TextReportListsEachTextsOwnLinesOfEveryBlock()
		{
			var data = new DataManager();
			data.Start();
			try
			{
				// b inserts N1-N3 and changes L8; c deletes L4 of b.
				string b = "N1\nN2\nN3\n" + Lines(1, 7, "L") + "CHANGED\nL9\nL10\n";
				data.Insert(0, new[] {
					new TextItem(new TextSource_String("a", Lines(1, 10, "L"))),
					new TextItem(new TextSource_String("b", b)),
					new TextItem(new TextSource_String("c", b.Replace("L4\n", ""))) });
				var writer = new StringWriter();
				// This range takes in all three texts, so every block lists a, b and c.
				new ReportFileMaker(data, new IntRange(0, 3)).SaveFCTypeReport(writer, new ReportFileMaker.FCTypeReportConfig());
				// Each block has a "**** name:line" header per text, with its zero-based start
				// line and that text's own lines, and ends with "****" and a blank line. L4 sits
				// at a:3 and at b:6, after b's three inserted lines, while c lists nothing at c:6.
				// L8 sits at a:7, and CHANGED sits at b:10 and at c:9, one lower because c lost
				// L4.
				string expected = "**** a:0\n**** b:0\nN1\nN2\nN3\n**** c:0\nN1\nN2\nN3\n****\n\n"
					+ "**** a:3\nL4\n**** b:6\nL4\n**** c:6\n****\n\n"
					+ "**** a:7\nL8\n**** b:10\nCHANGED\n**** c:9\nCHANGED\n****\n\n";
				// "\r\n" is turned into "\n" so the comparison holds whichever line ending the
				// writer uses.
				Assert.Equal(expected, writer.ToString().Replace("\r\n", "\n"));
			}
			finally
			{
				data.Dispose();
			}
		}

		/// <summary>Runs a menu handler of the form and presses the button that accept picks on the dialog it shows.</summary>
		static void RunMenuDialog(MainForm form, string handler, Func<Form, IButtonControl> accept)
		{
			// A WinForms timer ticks on the UI thread, so while the handler's dialog is open it
			// can poll every 200 ms for the first visible form other than the main one.
			var timer = new Timer { Interval = 200 };
			timer.Tick += delegate
			{
				Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != form && f.Visible);
				if (dialog == null) return;
				timer.Stop();
				accept(dialog).PerformClick();
			};
			timer.Start();
			// The handler is private, so it is found by reflection and invoked with the form as
			// sender and empty event args.
			typeof(MainForm).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { form, EventArgs.Empty });
			// The timer is disposed once the handler has returned.
			timer.Dispose();
		}

		[Fact]
		public void FileOutputUnderAllFilesWritesTheTextReportForAPlainName()
		{
			string a = Write("a.txt", "same\nleft\n"), b = Write("b.txt", "same\nright\n");
			using (MainForm form = Open("-ViewCount=2", a, b))
			{
				// The first showing makes the dialog, with "all files" chosen.
				RunMenuDialog(form, "menuItem_File_Output_Click", d => d.CancelButton);
				string report = Path.Combine(this.folder, "report.txt");
				// Setting the save dialog's file name directly lets the second showing write there
				// without user input.
				Field<SaveFileDialog>(form, "outputFileDialog").FileName = report;
				RunMenuDialog(form, "menuItem_File_Output_Click", d => d.AcceptButton);
				// "right" occurs only in b.txt, so finding it shows the report covers both files.
				Assert.Contains("right", File.ReadAllText(report));
				form.Close();
			}
		}

		/// <summary>A copy of the program in its own folder, so it has its own server and settings.</summary>
		string InstallProgram()
		{
			string bin = Path.Combine(this.folder, "bin");
			Directory.CreateDirectory(bin);
			// The files are copied from the folder holding the Program assembly loaded by the
			// tests.
			string source = Path.GetDirectoryName(typeof(Program).Assembly.Location);
			foreach (string file in Directory.GetFiles(source))
			{
				string name = Path.GetFileName(file);
				// Only files starting with "Rekisa.exe", .dll and .dll.config files and native .so
				// libraries are copied.
				if (name.StartsWith("Rekisa.exe") || name.EndsWith(".dll") || name.EndsWith(".dll.config") || name.EndsWith(".so"))
				{
					File.Copy(file, Path.Combine(bin, name));
				}
			}
			return Path.Combine(bin, "Rekisa.exe");
		}

		Process Start(string exe, params string[] args)
		{
			// Runs the exe under mono, wrapping the exe path and each argument in double quotes so
			// that a path with spaces stays one argument.
			var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")));
			info.UseShellExecute = false;
			// The working directory is the test folder, so the relative names "a.txt" to "d.txt"
			// resolve there.
			info.WorkingDirectory = this.folder;
			return Process.Start(info);
		}

		[Fact]
		public void SecondStartHandsItsCommandLineToTheServerAndExitEndsIt()
		{
			string exe = InstallProgram();
			Write("a.txt", "a\n");
			Write("b.txt", "b\n");
			Write("c.txt", "c\n");
			Write("d.txt", "d\n");
			// Lock files already present before the start are recorded so the new server's lock
			// can be told apart from them.
			string[] before = Directory.GetFiles(Path.GetTempPath(), "*_server.lock");
			using (Process server = Start(exe, "a.txt", "b.txt"))
			{
				// The server's lock is the new lock file; another process can't take it while the server runs.
				string lockFile = null;
				var watch = Stopwatch.StartNew();
				// Polls every 100 ms, for up to 20 seconds, for a lock file that was not there
				// before.
				while (lockFile == null && watch.ElapsedMilliseconds < 20000)
				{
					System.Threading.Thread.Sleep(100);
					lockFile = Directory.GetFiles(Path.GetTempPath(), "*_server.lock").Except(before).FirstOrDefault();
				}
				Assert.NotNull(lockFile);
				// The mutex name is the lock file's name without its extension.
				var mutex = new MutexEx(Path.GetFileNameWithoutExtension(lockFile));
				Assert.False(mutex.TryLock());

				using (Process second = Start(exe, "c.txt", "d.txt"))
				{
					// The second instance must exit with code 0 within 20 seconds while the server
					// keeps running, so it handed its files over instead of staying open itself.
					Assert.True(second.WaitForExit(20000));
					Assert.Equal(0, second.ExitCode);
				}
				Assert.False(server.HasExited);

				using (Process exit = Start(exe, "-Exit"))
				{
					// Starting with -Exit must end both that process and the server within 30
					// seconds each.
					Assert.True(exit.WaitForExit(30000));
				}
				Assert.True(server.WaitForExit(30000));
				// Once the server has exited the lock is free; Unlock releases it again for later
				// runs.
				Assert.True(mutex.TryLock());
				mutex.Unlock();
			}

			// Each window saved what it showed into the history as it closed: the server's own and the handed-over one.
			string history = File.ReadAllText(Directory.GetFiles(Path.Combine(this.folder, "bin", "config"), "histories.xml", SearchOption.AllDirectories).Single());
			Assert.Contains("a.txt", history);
			Assert.Contains("c.txt", history);
		}
	}
}
