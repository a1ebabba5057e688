/*
 * Drives ViewManager over a DataManager with a TestSyncInvoke, so posted work runs only when a
 * test pumps it. The constructor records every view event in log as short codes that tests compare
 * with expected sequences. T and D mark text and diff views, with + for enabled, - for disabled
 * and > for moved; N marks the view count and A the active view change. ViewManagerEx follows the
 * same events to hold its own per-slot items, and AssertSlotsFollowData checks them against
 * DataManager.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using QuaveZa.Text;
using Rekisa.Config;
using RekisaLib;
using RekisaLib.Diff;
using RekisaLib.Text;
using Xunit;
using Assert = Xunit.Assert;

namespace Rekisa.Tests
{
	public class ViewManagerTests : IDisposable
	{
		readonly TestSyncInvoke sync = new TestSyncInvoke();
		readonly DataManager data = new DataManager();
		readonly ViewManager manager;
		readonly ViewManagerEx managerEx;
		readonly List<string> log = new List<string>();

		public ViewManagerTests()
		{
			this.manager = new ViewManager(this.data, this.sync);
			// With at most two views, three texts give a range of two texts with one diff between
			// them.
			this.manager.ViewCountMax = 2;
			this.managerEx = new ViewManagerEx(this.manager);
			this.manager.TextViewEnabled += (i, item) => this.log.Add("T+" + i + ":" + item.Title);
			this.manager.TextViewMoved += (s, d) => this.log.Add("T" + s + ">" + d);
			this.manager.TextViewDisabled += i => this.log.Add("T-" + i);
			this.manager.DiffViewEnabled += (i, diff) => this.log.Add("D+" + i);
			this.manager.DiffViewMoved += (s, d) => this.log.Add("D" + s + ">" + d);
			this.manager.DiffViewDisabled += i => this.log.Add("D-" + i);
			this.manager.ViewCountChanged += n => this.log.Add("N" + n);
			this.manager.ActiveViewChanged += (o, n) => this.log.Add("A" + o + ">" + n);
			this.data.Start();
		}

		public void Dispose()
		{
			// The managerEx is disposed before the data it follows.
			this.managerEx.Dispose();
			this.data.Dispose();
		}

		static TextItem Text(string title, string text)
		{
			return new TextItem(new TextSource_String(title, text));
		}

		/// <summary>What ViewManagerEx, following the events, holds must be what DataManager has in range.</summary>
		void AssertSlotsFollowData()
		{
			// Text slot i shows item ViewFirst + i. Diff slot i lies between texts i and i+1, so
			// there is one fewer diff slot than views.
			for (int i = 0; i < this.manager.ViewCount; i++)
			{
				Assert.Same(this.data.GetTextItem(this.manager.ViewFirst + i), this.managerEx.GetTextItem(i));
			}
			for (int i = 0; i < this.manager.ViewCount - 1; i++)
			{
				Assert.Same(this.data.GetDiffItem(this.manager.ViewFirst + i), this.managerEx.GetDiffItem(i));
			}
		}

		[Fact]
		public void ThreeTextsInTwoViewsMoveWithTheRange()
		{
			this.manager.Insert(0, new[] { Text("a", "x\ny\n"), Text("b", "x\nz\n"), Text("c", "w\nz\n") });
			// Insert enables text views 0 and 1 and the diff between them, then sets the count to
			// 2 and the active view from -1 (none) to 0.
			Assert.Equal(new[] { "T+0:a", "T+1:b", "D+0", "N2", "A-1>0" }, this.log);
			Assert.Equal(2, this.manager.ViewCount);
			AssertSlotsFollowData();
			// Diffs are built in posted work, so the test pumps until the first one is ready.
			Assert.True(this.sync.PumpUntil(() => this.managerEx.GetDiffItem(0).IsReady));

			this.log.Clear();
			this.manager.MoveViewRange(1);
			Assert.Equal(1, this.manager.ViewFirst);
			// Moving by one disables slot 0, moves text b from slot 1 to 0, brings c into slot 1
			// and replaces the diff. The active slot stays 0 and now shows text 1.
			Assert.Equal(new[] { "T-0", "T1>0", "T+1:c", "D-0", "D+0", "A0>0" }, this.log);
			AssertSlotsFollowData();
			Assert.Same(this.data.GetTextItem(1), this.manager.ActiveTextItem);

			this.log.Clear();
			// With slot 0 active, a move of -1 scrolls the range back to 0 and keeps slot 0
			// active, now on text 0.
			this.manager.SetActiveView_ByMove(-1);
			Assert.Equal(0, this.manager.ViewFirst);
			Assert.Equal(0, this.manager.ActiveViewIndex);
			Assert.Same(this.data.GetTextItem(0), this.manager.ActiveTextItem);
			AssertSlotsFollowData();
		}

		[Fact]
		public void OpenInfoInsertsAtTheActiveViewOfTheMovedRange()
		{
			// Four texts; the range starts at 1 and slot 1 is active, so the active text is c at
			// index 2.
			this.manager.Insert(0, new[] { Text("a", "1"), Text("b", "2"), Text("c", "3"), Text("d", "4") });
			this.manager.MoveViewRange(1);
			this.manager.SetActiveView(1);
			string path = Path.GetTempFileName();
			string folder = path + ".d";
			try
			{
				// Opening one file with title "new" inserts it at the active text's index, ahead
				// of c.
				new OpenInfo(path, new[] { "UTF-8" }, null, null, "new").Open(this.manager, new InputFilter[0]);
				Assert.Equal(new[] { "a", "b", "new", "c", "d" }, Enumerable.Range(0, this.data.Count).Select(i => this.data.GetTextItem(i).Title));

				// A pattern segment followed by a plain folder looks inside each matched folder.
				Directory.CreateDirectory(Path.Combine(folder, "x1", "sub"));
				// Only x1 is created, so exactly one file matches, and it is titled with its full
				// path at index 2, making six texts.
				File.WriteAllText(Path.Combine(folder, "x1", "sub", "f.txt"), "f");
				new OpenInfo(folder + "/?x.*/sub/f.txt", new[] { "UTF-8" }, null, null, null).Open(this.manager, new InputFilter[0]);
				Assert.Equal(6, this.data.Count);
				Assert.Equal(Path.Combine(folder, "x1", "sub", "f.txt"), this.data.GetTextItem(2).Title);
			}
			finally
			{
				File.Delete(path);
				if (Directory.Exists(folder)) Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void MoveViewRangeClampsWithoutOverflow()
		{
			this.manager.Insert(0, new[] { Text("a", "1"), Text("b", "2"), Text("c", "3"), Text("d", "4") });
			// Four texts in two views give a last start of 2. int.MaxValue clamps to 2,
			// int.MinValue to 0, and moving by ViewCount from 0 reaches 2.
			this.manager.MoveViewRange(int.MaxValue);
			Assert.Equal(2, this.manager.ViewFirst);
			this.manager.MoveViewRange(int.MinValue);
			Assert.Equal(0, this.manager.ViewFirst);
			this.manager.MoveViewRange(this.manager.ViewCount);
			Assert.Equal(2, this.manager.ViewFirst);
			AssertSlotsFollowData();

			// The colour phase stays with the data while the range moves.
			this.manager.ColorIndexEnd = 2;
			// With the range at 2 and two colours, the first colour index is 0; after moving back
			// to 1 it becomes 1.
			Assert.Equal(0, this.manager.ColorIndexFirst);
			this.manager.MoveViewRange(-1);
			Assert.Equal(1, this.manager.ColorIndexFirst);
		}

		[Fact]
		public void RemovingAndReloadingRefreshTheSlots()
		{
			this.manager.Insert(0, new[] { Text("a", "1"), Text("b", "2"), Text("c", "3") });
			this.manager.MoveViewRange(1);
			this.manager.SetActiveView(1);
			// The diff between b and c is kept so the test can see it replaced after the reload.
			TextDiff old = this.managerEx.GetDiffItem(0);

			// A reloaded text is released and loaded again: its view is disabled and enabled anew,
			// while the range and the active text stay.
			this.log.Clear();
			// Reload(2, 1) reloads text c alone, which sits in slot 1.
			this.data.Reload(2, 1);
			Assert.Contains("T-1", this.log);
			Assert.Equal("T+1:c", this.log.Last(e => e.StartsWith("T+")));
			Assert.Equal(1, this.manager.ViewFirst);
			Assert.Equal("c", this.manager.ActiveTextItem.Title);
			Assert.NotSame(old, this.managerEx.GetDiffItem(0));
			AssertSlotsFollowData();

			// Removing text a, which lies outside the range, keeps c active. Removing the last two
			// empties the manager: no views, active index -1, no active text.
			this.data.Remove(0, 1);
			AssertSlotsFollowData();
			Assert.Equal("c", this.manager.ActiveTextItem.Title);
			this.data.Remove(0, 2);
			Assert.Equal(0, this.manager.ViewCount);
			Assert.Equal(-1, this.manager.ActiveViewIndex);
			Assert.Null(this.manager.ActiveTextItem);
		}

		[Fact]
		public void FindGoesOnInTheNextFile()
		{
			// Only the text in view is loaded, so b is not ready until the search brings it into view.
			this.data.SetReadyRange(0, 0);
			this.manager.ViewCountMax = 1;
			this.manager.Insert(0, new[] { Text("a", "alpha\nbeta\n"), Text("b", "gamma\nneedle here\n") });
			// OverFile lets the search pass from the end of a into b.
			var finder = new FindConfig { Text = "needle", OverFile = true };
			bool changed = false;
			this.manager.SearchStateChanged += () => changed = true;
			this.manager.Find(finder, true);
			// The search runs as pumped work; wait until it stops and the range has moved onto b.
			Assert.True(this.sync.PumpUntil(() => !this.manager.IsSearchNow && this.manager.ViewFirst == 1));
			Assert.Equal("b", this.manager.ActiveTextItem.Title);
			Assert.Equal(new TextPos(1, 0), this.manager.ActiveTextItem.CaretState.Range.Begin.Pos);
			Assert.Equal(new TextPos(1, 6), this.manager.ActiveTextItem.CaretState.Range.End.Pos);
			Assert.True(changed);
		}

		[Fact]
		public void FindSelectionDiffStopsAtTheFirstDifferingNeighbour()
		{
			this.manager.ViewCountMax = 3;
			this.manager.Insert(0, new[] { Text("a", "same\nkeep\n"), Text("b", "same\nkeep\n"), Text("c", "same\nother\n") });
			Assert.True(this.sync.PumpUntil(() => this.managerEx.GetDiffItem(0).IsReady && this.managerEx.GetDiffItem(1).IsReady));
			TextItem a = this.data.GetTextItem(0);
			a.CaretState = new CaretState(true, new TextRangeEx(new TextPosEx(1, 0, 0), new TextPosEx(1, 4, 0)));
			this.manager.FindSelectionDiff(true);
			Assert.True(this.sync.PumpUntil(() => !this.manager.IsSearchNow));
			Assert.Equal(2, this.manager.ActiveViewIndex);
			Assert.Equal(1, this.manager.ActiveTextItem.CaretState.Range.Begin.Line);
		}

		[Fact]
		public void CaretOfTheActiveTextIsSyncedToItsNeighbours()
		{
			this.manager.ViewCountMax = 3;
			this.manager.Insert(0, new[] { Text("a", "a\nb\nc\n"), Text("b", "x\na\nb\nc\n"), Text("c", "b\nc\n") });
			Assert.True(this.sync.PumpUntil(() => this.managerEx.GetDiffItem(0).IsReady && this.managerEx.GetDiffItem(1).IsReady));
			int finished = 0;
			this.manager.CaretSyncFinished += () => finished++;
			this.manager.SetActiveView(1);
			this.manager.ActiveTextItem.CaretState = new CaretState(new TextPosEx(2, 0, 0));
			Assert.True(this.sync.PumpUntil(() => finished > 0));
			Assert.Equal(1, this.data.GetTextItem(0).CaretState.CaretPos.Line);
			Assert.Equal(0, this.data.GetTextItem(2).CaretState.CaretPos.Line);
		}

		[Theory]
		[InlineData("ISO-2022-JP")]
		[InlineData("UTF-16")]
		public void FileTextsDecodeWholeWithTheDetectedOrGivenEncoding(string name)
		{
			Encoding encoding = Encoding.GetEncoding(name);
			// Forty non-ASCII lines give the detector enough bytes to decide on an encoding.
			string text = string.Concat(Enumerable.Range(1, 40).Select(i => "差分の表示を確認します、" + i + "行目です。\n"));
			string path = Path.GetTempFileName();
			try
			{
				// The byte order mark, where the encoding has one, is not part of the text.
				File.WriteAllBytes(path, encoding.GetPreamble().Concat(encoding.GetBytes(text)).ToArray());
				var auto = new TextSource_File(path);
				Assert.Equal(text, auto.Text);
				Assert.Equal(encoding.CodePage, auto.Encoding.CodePage);
				// Given an explicit encoding list, the file must decode to the same text.
				Assert.Equal(text, new TextSource_File(path, new[] { encoding }).Text);

				// A decoded text that is still held is not handed back once the file is written again.
				string held = auto.Text;
				File.WriteAllBytes(path, encoding.GetPreamble().Concat(encoding.GetBytes("変更\n")).ToArray());
				// The last-write time is moved ahead so it differs from the time seen at the first
				// read.
				File.SetLastWriteTimeUtc(path, DateTime.UtcNow.AddMinutes(1));
				Assert.Equal("変更\n", auto.Text);
				// KeepAlive keeps the earlier string referenced up to here, so the check above ran
				// while the old text was still held.
				GC.KeepAlive(held);
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void ArgumentParserReadsOptionsAndFiles()
		{
			var parser = new ArgumentParser(
				new[] { "-Sort=Title_Reverse", "-Encoding=UTF-8", "-ActiveFile=b.txt", "-Y+1=3", "a.txt", "b.txt" },
				null, null, null, new InputFilter[0]);
			OpenInfo info = parser.OpenInfo;
			Assert.Equal(OpenInfo.SortType.Title_Reverse, info.Groups[0].SortType);
			// Files are kept relative to the folder of the command line, as the current folder changes with the next one.
			string folder = Environment.CurrentDirectory;
			Assert.Equal(new[] { Path.Combine(folder, "a.txt"), Path.Combine(folder, "b.txt") }, info.Groups[0].ItemGroups.Select(g => g.Path));
			Assert.Equal(new[] { "UTF-8" }, info.Groups[0].ItemGroups[0].EncodingList);
			// Each file keeps the encoding list given by -Encoding.
			Assert.Equal(2, info.CaretPos.Line);
			Assert.Equal(Path.Combine(folder, "b.txt"), info.ActiveFileId);

			// Every sort name between First and Last is accepted, Original included.
			var original = new ArgumentParser(new[] { "-Sort=Original", "x" }, null, null, null, new InputFilter[0]);
			Assert.Equal(OpenInfo.SortType.Original, original.OpenInfo.Groups[0].SortType);
			// An unknown sort name throws exactly Exception, since Assert.Throws requires that
			// exact type.
			Assert.Throws<Exception>(() => new ArgumentParser(new[] { "-Sort=Bogus", "x" }, null, null, null, new InputFilter[0]));
		}
	}
}
