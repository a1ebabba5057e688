/*
 * Builds a small Subversion repository with the real svnadmin and svn tools in a temporary folder
 * per test instance. It then opens three revisions of one file through ArgumentParser, once by
 * repository URL and once by working-copy path. A second test reads a fixed svn log XML text with
 * SvnLog, needing no tools. Dispose deletes the folder.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using RekisaLib;
using RekisaLib.Svn;
using RekisaLib.Text;
using Xunit;
using Assert = Xunit.Assert;

namespace Rekisa.Tests
{
	public class SvnTests : IDisposable
	{
		readonly string folder = Path.Combine(Path.GetTempPath(), "rekisa-svn-" + Guid.NewGuid().ToString("N"));

		public void Dispose()
		{
			// Only IOException is swallowed, so a folder still held open is left behind rather
			// than failing the run.
			try { Directory.Delete(this.folder, true); } catch (IOException) { }
		}

		void Run(string tool, string arguments, string directory)
		{
			// Each tool runs without the shell in the given folder; a non-zero exit fails the test
			// at once, before later steps depend on it.
			var info = new ProcessStartInfo(tool, arguments) { UseShellExecute = false, WorkingDirectory = directory };
			using (Process p = Process.Start(info))
			{
				p.WaitForExit();
				Assert.Equal(0, p.ExitCode);
			}
		}

		static string[] OpenTexts(string argument)
		{
			// The argument goes through the same parser as a command line. Each item of the first
			// group is made ready so its Text is loaded, then reduced to "title:lines joined by
			// |".
			var parser = new ArgumentParser(new[] { argument }, null, null, null, new InputFilter[0]);
			TextItem[] items = parser.OpenInfo.Groups[0].GetTextItems(new InputFilter[0]);
			foreach (TextItem item in items) item.Ready();
			return items.Select(i => i.ShortTitle + ":" + string.Join("|", i.Text)).ToArray();
		}

		[Fact]
		public void RevisionsOfAFileOpenFromTheRepositoryAndTheWorkingCopy()
		{
			Directory.CreateDirectory(this.folder);
			string url = "file://" + this.folder + "/repo";
			Run("svnadmin", "create repo", this.folder);
			Run("svn", "-q mkdir " + url + "/trunk -m init", this.folder);
			Run("svn", "-q checkout " + url + "/trunk wc", this.folder);
			string wc = Path.Combine(this.folder, "wc");
			File.WriteAllText(Path.Combine(wc, "a.txt"), "one\n");
			Run("svn", "-q add a.txt", wc);
			Run("svn", "-q commit -m r2", wc);
			File.WriteAllText(Path.Combine(wc, "a.txt"), "one\ntwo\n");
			Run("svn", "-q commit -m r3", wc);
			File.WriteAllText(Path.Combine(wc, "a.txt"), "one\n2\n");
			Run("svn", "-q commit -m r4", wc);

			// Revisions 2 to 4 come newest first. Each line ends with a newline, so every text
			// ends with an empty element, as in "one|".
			var expected = new[] { "r4 a.txt:one|2|", "r3 a.txt:one|two|", "r2 a.txt:one|" };
			Assert.Equal(expected, OpenTexts("Subversion:" + url + "/trunk/a.txt[2:4]"));
			Assert.Equal(expected, OpenTexts("Subversion:" + Path.Combine(wc, "a.txt") + "[2:4]"));
		}

		[Fact]
		public void SvnLogReadsEntriesAndCopySources()
		{
			// Laid out as svn prints it, one element a line.
			const string xml = @"<?xml version='1.0' encoding='UTF-8'?>
<log>
<logentry
   revision='3'>
<author>bob</author>
<date>2020-01-02T03:04:05.000000Z</date>
<paths>
<path
   action='A'
   copyfrom-path='/trunk/a.txt'
   copyfrom-rev='2'
   kind='file'>/branches/b/a.txt</path>
</paths>
<msg>copy</msg>
</logentry>
<logentry
   revision='5'>
<author>amy</author>
<date>2020-02-01T00:00:00.000000Z</date>
<paths>
<path
   action='M'
   kind='file'>/branches/b/a.txt</path>
</paths>
<msg>edit</msg>
</logentry>
</log>";
			// SortByNew puts revision 5 before 3. Action 'A' maps to Add, a path with no
			// copyfrom-rev gives -1, and the date must match once converted to UTC.
			var log = new SvnLog(new MemoryStream(Encoding.UTF8.GetBytes(xml)), null);
			log.SortByNew();
			Assert.Equal(new[] { 5, 3 }, log.LogEntryList.Select(e => e.Revision));
			SvnLog.PathItem copy = log.LogEntryList[1].Paths[0];
			Assert.Equal(SvnLog.Action.Add, copy.Action);
			Assert.Equal("/branches/b/a.txt", copy.Path);
			Assert.Equal("/trunk/a.txt", copy.CopyFrom_Path);
			Assert.Equal(2, copy.CopyFrom_Revision);
			Assert.Equal(-1, log.LogEntryList[0].Paths[0].CopyFrom_Revision);
			Assert.Equal("amy", log.LogEntryList[0].Author);
			Assert.Equal(new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc), log.LogEntryList[1].Date.ToUniversalTime());
		}
	}
}
