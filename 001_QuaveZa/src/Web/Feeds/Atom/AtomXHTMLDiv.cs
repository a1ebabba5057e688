/*
 * Holds the XML of an Atom XHTML div as a string. Create takes the outer XML of the first element
 * among the nodes, skipping non-element nodes, and throws if there is none. GetPlainText parses
 * the string again on every call and returns its text.
 */
using System;

namespace QuaveZa.Web.Feeds.Atom
{
	public class AtomXHTMLDiv : ValueClassBase
	{
		string div;

		public static AtomXHTMLDiv Create(System.Xml.XmlNode[] nodes)
		{
			foreach (var item in nodes)
			{
				var element = item as System.Xml.XmlElement;
				if (element != null)
				{
					return new AtomXHTMLDiv(element.OuterXml);
				}
			}

			throw new ArgumentException("nodes");
		}

		public AtomXHTMLDiv(string div)
		{
			this.div = div;
		}

		public string GetPlainText()
		{
			var doc = new System.Xml.XmlDocument();
			doc.LoadXml(div);
			return doc.InnerText;
		}
	}
}
