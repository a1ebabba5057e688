/*
 * Declares a read-only text source with its text, titles, id, local file path, modify time,
 * obsolete flag and encoding lists, and a way to get it under other encodings.
 */
using System;
using System.Text;

namespace RekisaLib.Text
{
    public interface TextSource
    {
		string Text { get; }

		string Title { get; }

		string ShortTitle { get; }

		string Id { get; }

		string LocalFilePath { get; }

		string FileTitle { get; }

		DateTime ModifyTime { get; }

		bool IsObsolete { get; }

		Encoding[] TryEncodingList { get; }

		Encoding Encoding { get; }

		Encoding[] FirstEncodingList { get; }

		Encoding[] NextEncodingList { get; }

		TextSource GetAnotherEncodingSource(Encoding[] encodingList);
    }
}
