/*
 * Reads an RSS 1.0 item element. The base class takes the rdf:about attribute and the Dublin Core
 * data; then title, link and description come from children in the RSS namespace. Children in
 * other namespaces or with other names are skipped, and a repeated child overwrites the earlier
 * value.
 */
using System;
using System.Xml;

namespace QuaveZa.Web.Feeds.Rdf
{
	public class RdfSubject : ValueClassBase
	{
		internal const string rdfNsUri = "http://www.w3.org/1999/02/22-rdf-syntax-ns#";
		internal const string rssNsUri = "http://purl.org/rss/1.0/";

		public Uri About;
		public RdfDublinCore DublinCore = new RdfDublinCore();

		public RdfSubject()
			: base() { }
		protected void SetByElement(XmlElement element)
		{
			if (element == null)
				throw new ArgumentNullException("element");

			XmlAttribute attr = element.Attributes.GetNamedItem("about", rdfNsUri) as XmlAttribute;
			if (attr != null)
			{
				About = new Uri(attr.Value);
			}
			DublinCore.SetByElement(element);
		}
	}

	public class RdfItem
		: RdfSubject
	{
		public Uri Link;
		public string Title;
		public string Description;

		internal static RdfItem Parse(XmlElement itemRoot)
		{
			RdfItem item = new RdfItem();
			item.SetByElement(itemRoot);

			// 子供の取得。
			foreach (XmlElement child in itemRoot.SelectNodes("child::*"))
			{
				if (child.NamespaceURI != rssNsUri)
					continue;

				switch (child.LocalName)
				{
					case "title":
						item.Title = child.InnerText;
						break;
					case "link":
						// The Uri constructor throws on relative or malformed link text, which
						// fails the whole item.
						item.Link = new Uri(child.InnerText);
						break;
					case "description":
						item.Description = child.InnerText;
						break;
				}
			}
			return item;
		}
	}
}
