/*
 * Builds an RdfFeed from an XmlDocument whose root is an RDF element in the rdfNsUri namespace.
 * Direct children in the rssNsUri namespace are read: channel fills the title, link and
 * description, each item becomes an RdfItem in document order, and image fills Image.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace QuaveZa.Web.Feeds.Rdf
{
	public class RdfFeed : RdfSubject
	{
		#region プロパティ

		/// <summary>チャンネル名。</summary>
		public string Title;
		/// <summary>チャンネルに対応したサイトの URI。</summary>
		public Uri Link;
		/// <summary>概要。</summary>
		public string Description;
		/// <summary>イメージ。</summary>
		public RdfImage Image;
		/// <summary>項目。</summary>
		public RdfItem[] Items;

		#endregion

		// static

		public static bool IsFeed(XmlDocument xml)
		{
			if (xml == null) throw new ArgumentNullException("xml");
			XmlElement root = xml.DocumentElement;
			return root.NamespaceURI == rdfNsUri && root.LocalName == "RDF";
		}

		public static RdfFeed Create(XmlDocument xml)
		{
			if (!IsFeed(xml)) throw new ArgumentException("xml");

			RdfFeed rdf = new RdfFeed();
			List<RdfItem> items = new List<RdfItem>();
			// child::* selects only element children, which lets the XmlElement cast hold.
			foreach (XmlElement child in xml.DocumentElement.SelectNodes("child::*"))
			{
				if (child.NamespaceURI == rssNsUri)
				{
					switch (child.LocalName)
					{
						case "channel": rdf.ParseCannel(child); break;
						case "item": items.Add(RdfItem.Parse(child)); break;
						// A repeated image element overwrites the earlier one.
						case "image": rdf.Image = RdfImage.Parse(child); break;
					}
				}
			}
			rdf.Items = items.ToArray();
			return rdf;
		}

		private void ParseCannel(XmlElement channelRoot)
		{
			this.SetByElement(channelRoot);
			foreach (XmlElement child in channelRoot.SelectNodes("child::*"))
			{
				if (child.NamespaceURI == rssNsUri)
				{
					switch (child.LocalName)
					{
						case "title": this.Title = child.InnerText; break;
						// new Uri throws if the link text is not an absolute URI.
						case "link": this.Link = new Uri(child.InnerText); break;
						case "description": this.Description = child.InnerText; break;
					}
				}
			}
		}
	}
}
