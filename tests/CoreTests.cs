using System.Collections.Generic;
using System.IO;
using System.Text;
using QuaveZa;
using QuaveZa.Algorithm;
using QuaveZa.IO;
using QuaveZa.Text;
using Xunit;
using Assert = Xunit.Assert;

namespace Rekisa.Tests
{
	public class CoreTests
	{
		[Fact]
		public void TextRangeUnionAndIntersectionFollowTextPosOrder()
		{
			var a = new TextRange(new TextPos(1, 5), new TextPos(3, 0));
			var b = new TextRange(new TextPos(2, 0), new TextPos(4, 2));
			Assert.True(new TextPos(1, 9) < new TextPos(2, 0));
			Assert.Equal(new TextRange(new TextPos(1, 5), new TextPos(4, 2)), a | b);
			Assert.Equal(new TextRange(new TextPos(2, 0), new TextPos(3, 0)), a & b);
		}

		[Fact]
		public void LineDiffThroughEditGraphFactoryFindsCommonRuns()
		{
			var x = new List<string> { "a", "b", "c", "d" };
			var y = new List<string> { "a", "x", "c", "d", "e" };
			SedResult[] result = new SedAlgorithm().Run(EditGraphFactory.Create<string>(x, y));
			int common = 0;
			foreach (var r in result) { common += r.Common; }
			Assert.Equal(3, common);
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
			Assert.Equal(encoding.CodePage, result.FirstDecoder.Encoding.CodePage);
			Assert.Equal(text, result.FirstDecoder.Text);
		}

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
	}
}
