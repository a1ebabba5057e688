/*
 * Models the generator entry of an Atom feed: optional uri and version, plus text. Create copies
 * the fields from a serialized generator element, converting base and uri through ToUri and
 * joining the text parts into one string. Only the three-argument constructor requires the text to
 * be non-null.
 */
namespace QuaveZa.Web.Feeds.Atom
{
	using System;
	using Serialization;

	public class AtomGenerator : AtomCommon
	{
		public Uri Uri;
		public string Version;
		public string Value;

		public AtomGenerator()
		{
		}
		public AtomGenerator(Uri uri, string version, string value)
		{
			if (value == null) throw new ArgumentNullException("value");

			this.Uri = uri;
			this.Version = version;
			this.Value = value;
		}

		public static AtomGenerator Create(generator src)
		{
			return new AtomGenerator()
			{
				BaseUri = ToUri(src.@base),
				Lang = src.lang,
				Uri = ToUri(src.uri),
				Version = src.version,
				Value = string.Concat(src.Text),
			};
		}
	}
}
