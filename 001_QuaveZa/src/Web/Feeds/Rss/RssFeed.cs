/*
 * Builds an RSS feed model from an XmlDocument. It checks that the root is named rss, takes the
 * first channel child and switches on each child element's name. item and category elements
 * collect into lists that become arrays at the end. For single-valued fields a later element
 * overwrites an earlier one, and elements with unlisted names are ignored.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using QuaveZa.Collections;

namespace QuaveZa.Web.Feeds.Rss
{
	public class RssFeed : ValueClassBase
	{
		public string Title;
		public Uri Link;
		public string Description;
		public string Language;
		public string Copyright;
		public string ManagingEditor;
		public string WebMaster;
		public DateTime? PubDate;
		public DateTime? LastBuildDate;
		public RssCategory[] Categories = EmptyArray<RssCategory>.Instance;
		public string Generator;
		public Uri Docs;
		public Int32? Ttl;
		public string Pics;
		public RssImage Image;
		public RssSkipHours SkipHours;
		public RssSkipDays SkipDays;
		public RssItem[] Items;

		public static bool IsFeed(XmlDocument xml)
		{
			if (xml == null)
			{
				throw new ArgumentNullException("xml");
			}

			// Only the root element's name is checked, not its version or namespace.
			return xml.DocumentElement.Name == "rss";
		}

		public static RssFeed Create(XmlDocument xml)
		{
			if (!RssFeed.IsFeed(xml))
			{
				throw new ArgumentException("xml");
			}

			RssFeed feed = new RssFeed();
			List<RssItem> items = new List<RssItem>();
			List<RssCategory> categories = new List<RssCategory>();
			
			// channel要素
			XmlElement channel = xml.DocumentElement.SelectSingleNode("child::channel") as XmlElement;
			if (channel == null)
			{
				// Without a channel the feed keeps its defaults: Categories is the empty array
				// from the field initializer and Items is null.
				return feed;
			}
			// child::* selects element children only, so text and comment nodes are skipped.
			foreach (XmlElement element in channel.SelectNodes("child::*"))
			{
				switch (element.Name)
				{
				case "title":
					feed.Title = element.InnerText;
					break;
				case "link":
					// This Uri constructor throws for relative or malformed text.
					feed.Link = new Uri(element.InnerText);
					break;
				case "description":
					feed.Description = element.InnerText;
					break;
				case "item":
					items.Add(RssItem.Parse(element));
					break;
				case "language":
					feed.Language = element.InnerText;
					break;
				case "copyright":
					feed.Copyright = element.InnerText;
					break;
				case "managingEditor":
					feed.ManagingEditor = element.InnerText;
					break;
				case "webMaster":
					feed.WebMaster = element.InnerText;
					break;
				case "pubDate":
					// DateTime.Parse throws FormatException on text it cannot read; the result is
					// converted to UTC.
					feed.PubDate = System.DateTime.Parse(element.InnerText).ToUniversalTime();
					break;
				case "lastBuildDate":
					feed.LastBuildDate = System.DateTime.Parse(element.InnerText).ToUniversalTime();
					break;
				case "category":
					categories.Add(RssCategory.Parse(element));
					break;
				case "generator":
					feed.Generator = element.InnerText;
					break;
				case "docs":
					feed.Docs = new Uri(element.InnerText);
					break;
				case "ttl":
					feed.Ttl = int.Parse(element.InnerText);
					break;
				case "image":
					feed.Image = RssImage.Parse(element);
					break;
				case "rating":
					// The rating element is stored in the Pics field.
					feed.Pics = element.InnerText;
					break;
				case "skipHours":
					feed.SkipHours = RssSkipHours.Parse(element);
					break;
				case "skipDays":
					feed.SkipDays = RssSkipDays.Parse(element);
					break;
				}
			}
			// Both arrays are assigned only after all children have been read.
			feed.Categories = categories.ToArray();
			feed.Items = items.ToArray();

			return feed;
		}
	}
}
