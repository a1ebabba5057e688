/*
 * Models an Atom link element. The public constructor requires an href, while Create copies each
 * field of a deserialized link and converts href, base and length.
 */
using System;
using QuaveZa.Web.Feeds.Atom.Serialization;
namespace QuaveZa.Web.Feeds.Atom
{
	public class AtomLink : AtomCommon
	{
		public Uri Href;
		public string Title;
		public string Rel;
		public string Type;
		public string HrefLang;
		public long? Length;
		
		public AtomLink()
		{
		}
		
		public AtomLink(Uri href, string title, string rel, string type, string hreflang, long? length)
		{
			if (href == null)
			{
				throw new ArgumentNullException("href");
			}
			this.Href = href;
			this.Title = title;
			this.Rel = rel;
			this.Type = type;
			this.HrefLang = hreflang;
			this.Length = length;
		}
		
		public static AtomLink Create(link src)
		{
			AtomLink link = new AtomLink();
			link.BaseUri = AtomCommon.ToUri(src.@base);
			link.Lang = src.lang;
			// Create does not enforce the constructor's non-null href rule.
			link.Href = AtomCommon.ToUri(src.href);
			link.Rel = src.rel;
			link.Type = src.type;
			link.HrefLang = src.hreflang;
			link.Title = src.title;
			if (src.length != null)
			{
				// Length stays null when the attribute is absent; non-numeric text makes
				// long.Parse throw.
				link.Length = long.Parse(src.length);
			}
			return link;
		}
	}
}
