/*
 * Tests the core libraries without any form: text positions and ranges, line and character diffs,
 * the edit-graph and delta algorithms, Japanese encoding detection, XML save and load, folder
 * sync, column widths of full-width characters, list change events, HRESULT building and the
 * synchronised set. Each test builds its input inline and checks exact results, so a change in any
 * of these algorithms shows up as a concrete mismatch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using QuaveZa;
using QuaveZa.Algorithm;
using QuaveZa.IO;
using QuaveZa.Text;
using RekisaLib.Diff;
using RekisaLib.Text;
using Xunit;
using Assert = Xunit.Assert;

namespace Rekisa.Tests
{
	public class CoreTests
	{
		[Fact]
		public void TextRangeUnionAndIntersectionFollowTextPosOrder()
		{
			// a spans (1,5) to (3,0) and b spans (2,0) to (4,2), so they overlap from (2,0) to
			// (3,0).
			var a = new TextRange(new TextPos(1, 5), new TextPos(3, 0));
			var b = new TextRange(new TextPos(2, 0), new TextPos(4, 2));
			Assert.True(new TextPos(1, 9) < new TextPos(2, 0));
			// The | operator gives the smallest range covering both, and & gives their overlap.
			Assert.Equal(new TextRange(new TextPos(1, 5), new TextPos(4, 2)), a | b);
			Assert.Equal(new TextRange(new TextPos(2, 0), new TextPos(3, 0)), a & b);
		}

		[Fact]
		public void LineAndCharDiffOfTwoTexts()
		{
			var left = new TextItem(new TextSource_String("l", "keep\nold line\nsame\n"));
			var right = new TextItem(new TextSource_String("r", "keep\nnew line\nsame\nadded\n"));
			// Both items are made ready before Set, and the diff is ready right after it.
			left.Ready();
			right.Ready();
			var diff = new TextDiff();
			diff.Set(left, right);
			Assert.True(diff.IsReady);

			// Groups of common lines with the differing lines between them (the texts end in an empty line).
			var groups = Enumerable.Range(0, diff.line.Count + 1).Select(i => diff.line[i]).ToArray();
			Assert.Equal(new[] { 0, 2, 3, 4 }, groups.Select(g => g.leftPos));
			Assert.Equal(new[] { 0, 2, 4, 5 }, groups.Select(g => g.rightPos));
			Assert.Equal(new[] { 1, 1, 1, 0 }, groups.Select(g => g.sameCount));
			Assert.Equal(4, diff.LeftToRight(3));

			// Inside the changed line only "old"/"new" differ.
			TextRange chars = diff.LeftInfo.GetNextDiffChars(new TextRange(new TextPos(0, 0), new TextPos(0, 0)));
			Assert.Equal(new TextRange(new TextPos(1, 0), new TextPos(1, 3)), chars);
			Assert.Equal(new TextRange(new TextPos(1, 0), new TextPos(1, 3)), diff.RightInfo.GetNextDiffChars(new TextRange(new TextPos(0, 0), new TextPos(0, 0))));
		}

		[Fact]
		public void EditGraphOfListsUsesTheComparer()
		{
			// Matching items differ only in case, and y also has an extra "x".
			var x = new List<string> { "A", "b", "C" };
			var y = new List<string> { "a", "B", "x", "c" };
			SedResult[] exact = new SedAlgorithm().Run(EditGraphFactory.Create<string>(x, y));
			SedResult[] folded = new SedAlgorithm().Run(EditGraphFactory.Create<string>(x, y, StringComparer.OrdinalIgnoreCase));
			// The exact comparer finds no common items; the case-insensitive one pairs A/a, b/B
			// and C/c, which gives 3.
			Assert.Equal(0, exact.Sum(r => r.Common));
			Assert.Equal(3, folded.Sum(r => r.Common));
			Assert.Equal(3, new DeltaAlgorithm_Quality<string>().Run(x, y, StringComparer.OrdinalIgnoreCase, v => 0).Sum(r => r.Common));
			// The reverse graph swaps the axes.
			IEditGraph graph = EditGraphFactory.Create<string>(x, y, StringComparer.OrdinalIgnoreCase);
			// The reverse graph swaps width and height, so GetValue(x, y) equals the reverse
			// graph's GetValue(y, x).
			Assert.Equal(graph.Width, graph.GetReverse().Height);
			Assert.Equal(graph.GetValue(2, 3), graph.GetReverse().GetValue(3, 2));
		}

		[Theory]
		[InlineData("SHIFT-JIS")]
		[InlineData("EUC-JP")]
		[InlineData("ISO-2022-JP")]
		[InlineData("UTF-8")]
		public void AutoTextDecoderDetectsJapaneseEncodings(string name)
		{
			Encoding encoding = Encoding.GetEncoding(name);
			string text = "差分の表示を確認します。";
			var result = AutoTextDecoder.Default.Decode(new MemoryStream(encoding.GetBytes(text)));
			// The decoder must report the same code page that encoded the bytes and must decode
			// them back to the exact text.
			Assert.Equal(encoding.CodePage, result.FirstDecoder.Encoding.CodePage);
			Assert.Equal(text, result.FirstDecoder.Text);
		}

		/// <summary>
		/// XML serialization reaches only public types and public members, which is why Sample and
		/// its fields are public.
		/// </summary>
		public class Sample
		{
			public string Name;
			public int[] Values;
		}

		[Fact]
		public void IOUtilityXmlRoundTrip()
		{
			string path = Path.GetTempFileName();
			try
			{
				// The non-ASCII name checks that the round trip keeps non-ASCII text intact.
				IOUtility.SaveTo(new Sample { Name = "名前", Values = new[] { 1, 2 } }, path);
				var loaded = IOUtility.LoadFrom<Sample>(path);
				Assert.Equal("名前", loaded.Name);
				Assert.Equal(new[] { 1, 2 }, loaded.Values);
			}
			finally
			{
				File.Delete(path);
			}
		}

		[Fact]
		public void SyncReportsEntriesOnEitherOrBothSides()
		{
			string root = Path.Combine(Path.GetTempPath(), "rekisa-sync-" + Guid.NewGuid().ToString("N"));
			string src = Path.Combine(root, "src"), dest = Path.Combine(root, "dest");
			try
			{
				// src holds a.txt, b.txt and sub/c.txt; dest holds b.txt, z.txt and an empty
				// folder named old.
				Directory.CreateDirectory(Path.Combine(src, "sub"));
				Directory.CreateDirectory(Path.Combine(dest, "old"));
				foreach (string f in new[] { "a.txt", "b.txt", "sub/c.txt" }) File.WriteAllText(Path.Combine(src, f), f);
				foreach (string f in new[] { "b.txt", "z.txt" }) File.WriteAllText(Path.Combine(dest, f), f);
				var files = new List<string>();
				var folders = new List<string>();
				IOUtility.Sync(src, dest,
					arg => files.Add(Path.GetFileName(arg.Source) + ":" + arg.Mode),
					arg => { folders.Add(Path.GetFileName(arg.Source) + ":" + arg.Mode); return true; });
				// Results are sorted because callback order is not checked. c.txt inside sub is
				// reported as well, and a file on both sides is reported once as Both.
				Assert.Equal(new[] { "a.txt:SourceOnly", "b.txt:Both", "c.txt:SourceOnly", "z.txt:DestinationOnly" }, files.OrderBy(f => f));
				Assert.Equal(new[] { "old:DestinationOnly", "sub:SourceOnly" }, folders.OrderBy(f => f));
			}
			finally
			{
				Directory.Delete(root, true);
			}
		}

		[Fact]
		public void ColumnSizeCountsFullWidthCharactersTwice()
		{
			// Columns for the five characters: a is 1, あ is 2, b is 1, half-width ｱ is 1 and 漢 is
			// 2, which totals 7.
			Assert.Equal(7, RekisaLib.Utility.TextUtilityEx.GetColumnSize("aあbｱ漢", 0, 5));
			Assert.True(RekisaLib.Utility.TextUtilityEx.IsDoubleByteChar('漢'));
			Assert.False(RekisaLib.Utility.TextUtilityEx.IsDoubleByteChar('ｱ'));
			// Full-width Latin Ａ counts double, while ASCII ~ does not.
			Assert.True(RekisaLib.Utility.TextUtilityEx.IsDoubleByteChar('Ａ'));
			Assert.False(RekisaLib.Utility.TextUtilityEx.IsDoubleByteChar('~'));
		}

		[Fact]
		public void NotifyListReportsRemovalBeforeAndAfter()
		{
			var list = new QuaveZa.Collections.NotifyList<int>();
			var log = new List<string>();
			// Each entry records the event sign, the index, the length and the list's Count when
			// the event fired.
			list.ItemsInserted += (o, e) => log.Add("+" + e.Index + "," + e.Length + "=" + list.Count);
			list.ItemsRemove += (o, e) => log.Add("?" + e.Index + "," + e.Length + "=" + list.Count);
			list.ItemsRemoved += (o, e) => log.Add("-" + e.Index + "," + e.Length + "=" + list.Count);
			list.AddRange(new[] { 1, 2, 3, 4 });
			QuaveZa.Collections.ListAlgorithm.RemoveRange(list, 1, 2);
			Assert.Equal(new[] { 1, 4 }, list);
			// ItemsRemove fires before the removal, while Count is still 4, and ItemsRemoved fires
			// after it, when Count is 2.
			Assert.Equal(new[] { "+0,4=4", "?1,2=4", "-1,2=2" }, log);
		}

		[Fact]
		public void MakeHresultTakesTheShiftedFacilityConstants()
		{
			// Severity 1, the Win32 facility and code 5 must build the same value as the
			// E_ACCESSDENIED constant.
			Assert.Equal(QuaveZa.Windows.Com.HRESULTs.E_ACCESSDENIED,
				QuaveZa.Windows.Com.HRESULTs.MAKE_HRESULT(1, QuaveZa.Windows.Com.FACILITYs.FACILITY_WIN32, 5));
		}

		[Fact]
		public void SyncSetStartsWithTheItemsAlreadyInItsSource()
		{
			var source = new QuaveZa.Collections.NotifyDictionary<int, string>();
			source.Add(1, "a");
			// Item 1 exists before ToSyncSet, so it has to be copied in; item 2 arrives through
			// the Added event.
			var sync = QuaveZa.Collections.NotifySetOp.Of(source.Values).ToSyncSet(v => v.ToUpper());
			source.Add(2, "b");
			Assert.Equal(new[] { "A", "B" }, sync.OrderBy(v => v));
			// The removal reaches the set through the Removed event, which leaves only "B".
			source.Remove(1);
			Assert.Equal(new[] { "B" }, sync);
		}
	}
}
