/*
 * Reads an RSS item element into an RssItem: each known child element fills one field, category
 * elements accumulate into Categories, and unknown elements are skipped. RssCategory reads one
 * category element into its text and its optional domain.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using QuaveZa.Collections;

namespace QuaveZa.Web.Feeds.Rss
{
	public class RssItem : ValueClassBase
	{
		#region プロパティ
		/// <summary>タイトルを表す値。</summary>
		public string Title;
		/// <summary>アイテムのＵＲＩ。</summary>
		public Uri Link;
		/// <summary>概要。</summary>
		public string Description;
		/// <summary>作者。</summary>
		public string Author;
		/// <summary>この項目の分類。</summary>
		public RssCategory[] Categories = EmptyArray<RssCategory>.Instance;
		/// <summary>この項目に対する解説へのＵＲＩ。</summary>
		public Uri Comments;
		/// <summary>ダウンロード可能なメディアファイル。</summary>
		public RssEnclosure Enclosure;
		/// <summary>この項目を一意に識別するＵＲＩ。</summary>
		public RssGuid Guid;
		/// <summary>投稿日。</summary>
		public Nullable<DateTime> PubDate;
		/// <summary>記事元。</summary>
		public RssSource Source;
		#endregion

		// static

		internal static RssItem Parse(XmlElement itemRoot)
		{
			RssItem item = new RssItem();
			List<RssCategory> categories = new List<RssCategory>();
			foreach (XmlElement child in itemRoot.SelectNodes("child::*"))
			{
				// Matches the qualified Name, so a prefixed element such as x:title is not
				// matched; a repeated element other than category overwrites the earlier value.
				switch (child.Name)
				{
					case "title": item.Title = child.InnerText; break;
					case "link": item.Link = new Uri(child.InnerText); break;
					case "description": item.Description = child.InnerText; break;
					case "author": item.Author = child.InnerText; break;
					case "category": categories.Add(RssCategory.Parse(child)); break;
					case "comments": item.Comments = new Uri(child.InnerText); break;
					case "enclosure": item.Enclosure = RssEnclosure.Parse(child); break;
					case "guid": item.Guid = RssGuid.Parse(child); break;
					// Parsed with the current culture's rules and converted to UTC; text that does
					// not parse throws FormatException.
					case "pubDate": item.PubDate = DateTime.Parse(child.InnerText).ToUniversalTime(); break;
					case "source": item.Source = RssSource.Parse(child); break;
				}
			}
			// Replaces the empty default even when no category was found, which leaves an empty
			// array.
			item.Categories = categories.ToArray();
			return item;
		}
	}

	public class RssCategory : ValueClassBase
	{
		public string Value;
		public string Domain;

		public static RssCategory Parse(XmlElement element)
		{
			if (element == null) throw new ArgumentNullException("element");

			RssCategory category = new RssCategory();
			XmlAttribute attrDomain = element.Attributes["domain"];
			// Domain stays null when the attribute is absent.
			if (attrDomain != null) category.Domain = attrDomain.Value;
			category.Value = element.InnerText;
			return category;
		}
	}
}
