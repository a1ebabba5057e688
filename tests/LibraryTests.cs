/*
 * Exercises QuaveZa library parts one at a time through their public entry points. These cover RTF
 * writing, graph grouping and topological sort, difference scripts and patches, wildcard matching
 * and variable expansion. They also cover work flows and queues driven by a main-thread loop, a
 * deque and a gap buffer, an enumerator over remoting, and the module manager. Tests that need a
 * loop create a MainThreadRoot, start the work, then call WaitForNext repeatedly under a
 * wall-clock limit, so a hang ends as a failed assertion. The nested types near the end serve only
 * as fixtures for the remoting and module tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Lifetime;
using System.Text;
using QuaveZa;
using QuaveZa.Algorithm;
using QuaveZa.Algorithm.Graph;
using QuaveZa.Collections;
using QuaveZa.Framework.ExtensionModule;
using QuaveZa.Remoting;
using QuaveZa.Rtf;
using QuaveZa.Text;
using QuaveZa.Threading;
using QuaveZa.Threading.WorkFlowComponents;
using Xunit;
using Assert = Xunit.Assert;

namespace Rekisa.Tests
{
	/// <summary>001's own features that the program doesn't call, through their public entry.</summary>
	public class LibraryTests
	{
		[Fact]
		public void RtfWriterWritesAGroupWithEscapedText()
		{
			var output = new StringWriter();
			// The default font is added so the header writes a font table, which the fonttbl
			// assertion checks.
			var header = new RtfHeader { Encoding = Encoding.ASCII };
			header.AddFont(RtfFont.Default);
			// Disposing the writer closes the outer group that EndsWith checks, so the output is
			// read only after the using block.
			using (var writer = new RtfWriter(output, header))
			{
				// Braces and the backslash must come out escaped with a backslash, and the CR LF
				// pair as a single \line control word, as the escaped-text assertion expects.
				writer.WriteText("a{b}\\c\r\nd");
				// A space after a control word is kept: the delimiting space comes before it.
				writer.WriteControlWord("b", false);
				writer.WriteText(" after");
			}
			string rtf = output.ToString();
			Assert.StartsWith("{\\rtf1", rtf);
			Assert.EndsWith("}", rtf);
			Assert.Contains("{\\fonttbl", rtf);
			Assert.Contains("a\\{b\\}\\\\c\\line", rtf);
			// WriteControlWord("b", false) writes b0; one delimiting space follows it, then the
			// text's own leading space, giving two spaces.
			Assert.Contains("\\b0  after", rtf);
		}

		[Fact]
		public void GraphAlgorithmGroupsCyclesAndSortsTopologically()
		{
			// Arcs 1→2 and 2→1 form a cycle, so 1 and 2 fall into one strong component while 0 and
			// 3 stay alone, giving three groups.
			var arcs = new[] { new Arc<int>(1, 2), new Arc<int>(2, 1), new Arc<int>(2, 3), new Arc<int>(0, 1) };
			Vertex<int[]>[] groups = GraphAlgorithm.GroupByStrongComponent(new[] { 0, 1, 2, 3 }, arcs);
			Assert.Equal(3, groups.Length);
			Assert.Equal(new[] { 1, 2 }, groups.Single(g => g.Value.Length == 2).Value.OrderBy(v => v));
			// The sort returns the original values; 0 leads into the cycle and the cycle leads to
			// 3, so 0 must precede 1 and 2 must precede 3.
			int[] order = GraphAlgorithm.TopologicalSort(groups, null);
			Assert.True(Array.IndexOf(order, 0) < Array.IndexOf(order, 1));
			Assert.True(Array.IndexOf(order, 2) < Array.IndexOf(order, 3));
		}

		[Fact]
		public void GraphAlgorithmGroupsAComponentThatLinksToItselfWhileMerging()
		{
			// 2 and 3 reach each other and both lead to 1, which has no outgoing arc, so the
			// expected groups are {1} and {2,3}.
			var arcs = new[] { new Arc<int>(2, 1), new Arc<int>(2, 3), new Arc<int>(3, 1), new Arc<int>(3, 2) };
			Vertex<int[]>[] groups = GraphAlgorithm.GroupByStrongComponent(new[] { 1, 2, 3 }, arcs);
			Assert.Equal(new[] { "1", "2,3" }, groups.Select(g => string.Join(",", g.Value.OrderBy(v => v))).OrderBy(v => v));
		}

		[Theory]
		[InlineData(new[] { 1, 1 }, new[] { 0, 2, 2, 1 }, 3)]
		[InlineData(new[] { 3, 3, 3, 0, 0, 1 }, new[] { 1, 1, 1, 2 }, 4)]
		public void DeltaAlgorithmWithLevelsCoversBothLists(int[] x, int[] y, int levels)
		{
			// Levels come from v % levels. Summing X plus Common over the records must give x's
			// length, and Y plus Common must give y's length, so the script covers every element
			// of both lists. For example, the first case needs sums of 2 and 4.
			SedResult[] script = new DeltaAlgorithm_Quality<int>().Run(x, y, EqualityComparer<int>.Default, v => v % levels);
			Assert.Equal(x.Length, script.Sum(r => r.X + r.Common));
			Assert.Equal(y.Length, script.Sum(r => r.Y + r.Common));
		}

		[Fact]
		public void PatchTurnsTheSourceIntoTheDestination()
		{
			var factory = new PatchFactory();
			// A patch built from source to destination turns the source into the destination. The
			// int case needs a deletion (2), an insertion (9) and an appended value (6).
			Assert.Equal("kitten sat", factory.Create("sitting sat", "kitten sat").ApplyString("sitting sat"));
			int[] src = { 1, 2, 3, 4, 5 }, dest = { 1, 3, 4, 9, 5, 6 };
			Assert.Equal(dest, factory.Create<int>(src, dest).Apply(src));
		}

		[Theory]
		[InlineData("a*c", "abbbc", true)]
		[InlineData("a*c", "abbbd", false)]
		[InlineData("a?c", "abc", true)]
		[InlineData("a?c", "abbc", false)]
		[InlineData("*b*d*", "abcde", true)]
		[InlineData("*b*d*", "adcbe", false)]
		[InlineData("ab**cd", "abcd", true)]
		public void WildCardMatches(string pattern, string text, bool match)
		{
			// '*' matches any run, including an empty one, and repeated stars act as one; '?'
			// matches exactly one character. The whole text must match, so "a*c" rejects "abbbd",
			// and "*b*d*" rejects "adcbe" because d comes before b there.
			Assert.Equal(match, new WildCard(pattern).IsMatch(text));
		}

		[Fact]
		public void ExpandVariablesReplacesKnownNamesAndKeepsTheRest()
		{
			// "{{" gives a literal "{", so "{{x}" becomes "{x}". A name the callback maps to null
			// is left as written, braces included.
			string result = TextUtility.ExpandVariables("{{x} {name} {unknown}", n => n == "name" ? "Rekisa" : null);
			Assert.Equal("{x} Rekisa {unknown}", result);
		}

		/// <summary>
		/// Records each value before yielding it, so the list shows how far the sequence was
		/// stepped. The lock guards the list against the thread that steps it.
		/// </summary>
		static IEnumerable<int> Counted(List<int> seen)
		{
			for (int i = 1; i <= 3; i++)
			{
				lock (seen) seen.Add(i);
				yield return i;
			}
		}

		[Fact]
		public void WorkFlowRunsABackgroundTaskOverASequenceToItsEnd()
		{
			using (var main = new MainThreadRoot())
			{
				var seen = new List<int>();
				// The flow has one step, made by BGInvoke from a BGThreads bound to main and the
				// Counted sequence; SetActive(true) starts it.
				var flow = new WorkFlow(main, new[] { WorkFlowBase.BGInvoke(new BGThreads(main), Counted(seen)) });
				flow.SetActive(true);
				// WaitForNext runs main-thread work in 20 ms slices; the ten-second limit turns a
				// hang into a failed assertion.
				var limit = DateTime.Now.AddSeconds(10);
				while (!flow.IsCompleted && DateTime.Now < limit) main.WaitForNext(TimeSpan.FromMilliseconds(20));
				Assert.True(flow.IsCompleted);
				Assert.Equal(new[] { 1, 2, 3 }, seen);
			}
		}

		[Fact]
		public void AsyncQueuePopsOnlyWhatWasQueried()
		{
			// Pushed values stay held until Query asks for them. Pop returns null before any
			// Query, even with "a" queued. Query(1) raises PopEnabled once, and then Pop yields
			// "a". After PushEnd and another Query, Pop returns false to mark the end.
			var queue = new AsyncQueue<string>();
			int enabled = 0;
			queue.PopEnabled += delegate { enabled++; };
			queue.Push("a");
			string value;
			Assert.Null(queue.Pop(out value));
			queue.Query(1);
			Assert.Equal(1, enabled);
			Assert.True(queue.Pop(out value));
			Assert.Equal("a", value);
			queue.PushEnd();
			queue.Query(2);
			Assert.False(queue.Pop(out value));
		}

		[Fact]
		public void DelayEventDispatcherRaisesOnceAfterTheDelay()
		{
			using (var main = new MainThreadRoot())
			using (var dispatcher = new DelayEventDispatcher(main))
			{
				int raised = 0;
				dispatcher.Raised += delegate { raised++; };
				dispatcher.MinDelay = TimeSpan.FromMilliseconds(50);
				// Both Raise calls fall within MinDelay, so no event fires synchronously and the
				// two are merged into one.
				dispatcher.Raise();
				dispatcher.Raise();
				Assert.Equal(0, raised);
				var limit = DateTime.Now.AddSeconds(5);
				while (raised == 0 && DateTime.Now < limit) main.WaitForNext(TimeSpan.FromMilliseconds(20));
				// The extra 100 ms gives a second event time to appear, so a count of one shows
				// the merge; no work should remain afterwards.
				main.WaitForNext(TimeSpan.FromMilliseconds(100));
				Assert.Equal(1, raised);
				Assert.False(dispatcher.IsWorkExists);
			}
		}

		[Fact]
		public void DequeAndGapBufferKeepTheirOrder()
		{
			var deque = new Deque<int>();
			deque.PushLast(2);
			deque.PushFirst(1);
			deque.PushLast(3);
			Assert.Equal(new[] { 1, 2, 3 }, deque.ToList());
			Assert.Equal(1, deque.PopFirst());
			Assert.Equal(3, deque.PopLast());

			// Trace: "hlo"; Insert(1,'e') gives "helo"; after the cursor moves to 0, Insert(3,'l')
			// gives "hello"; RemoveAt(0) leaves "ello".
			var buffer = new GapBuffer<char>("hlo".ToCharArray());
			buffer.Insert(1, 'e');
			buffer.Cursor = 0;
			buffer.Insert(3, 'l');
			buffer.RemoveAt(0);
			Assert.Equal("ello", string.Concat(buffer));
		}

		/// <summary>
		/// Each Items call returns a new RemoteItems. Because that enumerator is itself a
		/// MarshalByRefObject, the client holds a proxy and each MoveNext crosses the channel.
		/// </summary>
		public class RemoteList : MarshalByRefObject
		{
			public IEnumerator<int> Items() { return new RemoteItems(); }
		}

		public class RemoteItems : MarshalByRefObject, IEnumerator<int>
		{
			int current;
			public int Current { get { return this.current; } }
			object System.Collections.IEnumerator.Current { get { return this.current; } }
			/// <summary>
			/// Pre-increment makes MoveNext yield 1, 2 and 3, then return false.
			/// </summary>
			public bool MoveNext() { return ++this.current <= 3; }
			public void Reset() { this.current = 0; }
			public void Dispose() { }
		}

		[Fact]
		public void RemoteEnumeratorEnumeratesOverAnIpcChannel()
		{
			// A GUID-based port name keeps runs from colliding. The finally block unregisters the
			// channel even when an assertion fails.
			string port = "rekisa-test-" + Guid.NewGuid().ToString("N");
			var channel = new IpcChannel(port);
			ChannelServices.RegisterChannel(channel, false);
			try
			{
				// Marshal publishes the instance under "list", and GetObject returns a proxy to it
				// through the ipc URL built from the port.
				RemotingServices.Marshal(new RemoteList(), "list");
				var list = (RemoteList)Activator.GetObject(typeof(RemoteList), "ipc://" + port + "/list");
				var sponsor = new ClientSponsor();
				var values = new List<int>();
				// The factory wraps the remote enumerator together with the sponsor; for this
				// source it must return a RemoteEnumerator<int>.
				using (IEnumerator<int> items = RemoteEnumeratorFactory.Create(list.Items(), sponsor))
				{
					Assert.IsType<RemoteEnumerator<int>>(items);
					while (items.MoveNext()) values.Add(items.Current);
				}
				Assert.Equal(new[] { 1, 2, 3 }, values);
			}
			finally
			{
				ChannelServices.UnregisterChannel(channel);
			}
		}

		/// <summary>
		/// Marker attribute the manager scans for. NotAModule implements the interface without it
		/// and so must not be found.
		/// </summary>
		[AttributeUsage(AttributeTargets.Class)]
		public class TestModuleAttribute : Attribute { }

		public interface ITestModule { string Name { get; } }

		[TestModule]
		public class FirstModule : ITestModule { public string Name { get { return "first"; } } }

		[TestModule]
		public class SecondModule : ITestModule { public string Name { get { return "second"; } } }

		public class NotAModule : ITestModule { public string Name { get { return "none"; } } }

		[Fact]
		public void ModuleManagerFindsTheMarkedTypesOfAnAssembly()
		{
			// The manager takes the marker type and a function that gives each module's Info.
			// Scanning this test assembly must find exactly the two marked classes, and
			// GetModule(false) must yield an instance with the matching Name.
			var manager = new ModuleManager<ITestModule, string>(typeof(TestModuleAttribute), m => m.Name);
			manager.AddModuleAssembly(typeof(LibraryTests).Assembly);
			Assert.Equal(new[] { "first", "second" }, manager.Modules.Select(h => h.Info).OrderBy(n => n));
			Assert.Equal("first", manager.Modules.Single(h => h.Info == "first").GetModule(false).Name);
		}
	}
}
