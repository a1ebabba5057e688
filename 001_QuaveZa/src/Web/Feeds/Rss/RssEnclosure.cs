/*
 * Reads an RSS enclosure from the url, length and type attributes of an XML element. Attributes
 * with other names are ignored, and a missing attribute leaves its field at null or 0.
 */
namespace QuaveZa.Web.Feeds.Rss
{
	using System;
	using System.Xml;

	public class RssEnclosure : ValueClassBase
	{
		public Uri Url;
		public long Length;
		public string Type;

		public static RssEnclosure Parse(XmlElement element)
		{
			if (element == null) throw new ArgumentNullException("element");

			RssEnclosure a = new RssEnclosure();
			foreach (XmlAttribute src in element.Attributes)
			{
				// Matching uses the qualified attribute name, so a prefixed attribute of the same
				// local name is not matched.
				switch (src.Name)
				{
					case "url":
						{
							a.Url = new Uri(src.Value);
							break;
						}
					case "length":
						{
							// Non-numeric or out-of-range text throws, because long.Parse is used
							// rather than TryParse.
							a.Length = long.Parse(src.Value);
							break;
						}
					case "type":
						{
							a.Type = src.Value;
							break;
						}
				}
			}
			return a;
		}
	}
}
