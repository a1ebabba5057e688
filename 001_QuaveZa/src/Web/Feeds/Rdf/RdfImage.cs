/*
 * Reads an RDF image node from an XML element. The shared subject attributes are filled first
 * through SetByElement. Then the direct children in the rssNsUri namespace are scanned for link,
 * title and url.
 */
namespace QuaveZa.Web.Feeds.Rdf
{
	using System;
	using System.Xml;

	public class RdfImage : RdfSubject
	{
		public string Title;
		public Uri Url;
		public Uri Link;

		public static RdfImage Parse(XmlElement element)
		{
			if (element == null) throw new ArgumentNullException("element");

			RdfImage a = new RdfImage();
			a.SetByElement(element);
			// Only direct child elements are read, and names in other namespaces are ignored. A
			// repeated child overwrites the value taken from an earlier one.
			foreach (XmlElement src in element.SelectNodes("child::*"))
			{
				if (src.NamespaceURI == rssNsUri && src.LocalName == "link")
				{
					// The text must be an absolute URI, otherwise the Uri constructor throws and
					// the parse fails.
					a.Link = new Uri(src.InnerText);
				}
				else if (src.NamespaceURI == rssNsUri && src.LocalName == "title")
				{
					a.Title = src.InnerText;
				}
				else if (src.NamespaceURI == rssNsUri && src.LocalName == "url")
				{
					a.Url = new Uri(src.InnerText);
				}
			}
			return a;
		}
	}
}
