// Makes src/Text/TextDecoders/DefaultDB.bin, the statistics behind EncodingStatistics.Default:
// the project's own EncodingStatistics learns the short texts below in each Japanese encoding.
//   mcs MakeDefaultDB.cs -r:../bin/Debug/net48/QuaveZa.dll && mono MakeDefaultDB.exe ../src/Text/TextDecoders/DefaultDB.bin
using System;
using System.IO;
using System.Text;
using QuaveZa.Text;

class MakeDefaultDB
{
	static readonly string[] Texts = {
		"これは日本語のテキストです。漢字とひらがな、カタカナを含みます。",
		"二つのファイルを開いて、違いを並べて表示します。",
		"設定と履歴はXMLファイルに保存されます。次の差分へ移動する。",
		"今日は良い天気ですね。明日も晴れるでしょう。",
		"ソースコードのコメントを読み、変更点を確認してください。",
	};
	static readonly string[] Names = { "UTF-8", "SHIFT-JIS", "ISO-2022-JP", "EUC-JP" };

	static void Main(string[] args)
	{
		var encodings = Array.ConvertAll(Names, Encoding.GetEncoding);
		var statistics = new EncodingStatistics(false);
		var decoder = new AutoTextDecoder(encodings, statistics);
		foreach (string text in Texts)
		{
			foreach (Encoding encoding in encodings)
			{
				var result = decoder.Decode(new MemoryStream(encoding.GetBytes(text)));
				decoder.Learn(new DecodedText { Text = text, Encoding = encoding }, result);
			}
		}
		using (var stream = File.Create(args[0]))
		{
			statistics.SaveTo(stream);
		}
	}
}
