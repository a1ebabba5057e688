/*
 * Checks the QuaveZa feed readers against three fixed inline documents, one each in Atom, RSS 2.0
 * and RSS 1.0 (RDF) form. Each test turns a constant into an XmlDocument through Load, then passes
 * it to a format's static Create or IsFeed. The parsed objects are compared with values written in
 * the source text. The constants are never changed, so the tests do not depend on their order.
 */
using System;
using System.Xml;
using QuaveZa.Web.Feeds.Atom;
using QuaveZa.Web.Feeds.Rdf;
using QuaveZa.Web.Feeds.Rss;
using Xunit;
using Assert = Xunit.Assert;

namespace Rekisa.Tests
{
	public class FeedTests
	{
		/// <summary>
		/// Atom sample with feed-level parts and two entries. The first entry has an html title
		/// with escaped markup, a link with a length attribute, a category and text content. The
		/// second has an xhtml title and content wrapped in an XHTML div, plus a published time.
		/// </summary>
		const string Atom = @"<?xml version='1.0' encoding='utf-8'?>
<feed xmlns='http://www.w3.org/2005/Atom' xml:lang='ja'>
  <title>Example Feed</title>
  <link href='http://example.org/'/>
  <updated>2003-12-13T18:30:02Z</updated>
  <author><name>John Doe</name><email>john@example.org</email></author>
  <id>urn:uuid:60a76c80-d399-11d9-b93C-0003939e0af6</id>
  <generator uri='http://example.org/gen' version='1.0'>Gen</generator>
  <entry>
    <title type='html'>First &lt;b&gt;entry&lt;/b&gt;</title>
    <link rel='alternate' href='http://example.org/2003/12/13/atom03' length='10'/>
    <id>urn:uuid:1225c695-cfb8-4ebb-aaaa-80da344efa6a</id>
    <updated>2003-12-13T18:30:02Z</updated>
    <category term='news' scheme='http://example.org/cat' label='News'/>
    <content type='text'>Some text.</content>
  </entry>
  <entry>
    <title type='xhtml'><div xmlns='http://www.w3.org/1999/xhtml'>Second <b>entry</b></div></title>
    <id>urn:uuid:2</id>
    <updated>2004-01-02T03:04:05Z</updated>
    <published>2004-01-01T00:00:00Z</published>
    <content type='xhtml'><div xmlns='http://www.w3.org/1999/xhtml'><p>Hello</p></div></content>
  </entry>
</feed>";

		/// <summary>
		/// RSS 2.0 sample in which only the first item has a pubDate, so items must still be read
		/// when optional parts are absent.
		/// </summary>
		const string Rss = @"<?xml version='1.0'?>
<rss version='2.0'><channel>
  <title>RSS Feed</title><link>http://example.org/</link><description>desc</description>
  <item><title>One</title><link>http://example.org/1</link><description>first</description><pubDate>Sat, 13 Dec 2003 18:30:02 GMT</pubDate></item>
  <item><title>Two</title><link>http://example.org/2</link><description>second</description></item>
</channel></rss>";

		/// <summary>
		/// RDF sample whose items use the RSS 1.0 default namespace and Dublin Core elements; only
		/// the first item carries the dc elements.
		/// </summary>
		const string Rdf = @"<?xml version='1.0'?>
<rdf:RDF xmlns:rdf='http://www.w3.org/1999/02/22-rdf-syntax-ns#' xmlns='http://purl.org/rss/1.0/' xmlns:dc='http://purl.org/dc/elements/1.1/'>
  <channel rdf:about='http://example.org/'><title>RDF Feed</title><link>http://example.org/</link><description>d</description></channel>
  <item rdf:about='http://example.org/1'><title>One</title><link>http://example.org/1</link><dc:creator>Alice</dc:creator><dc:date>2003-12-13T18:30:02Z</dc:date></item>
  <item rdf:about='http://example.org/2'><title>Two</title><link>http://example.org/2</link></item>
</rdf:RDF>";

		/// <summary>
		/// LoadXml throws XmlException on malformed text, so a broken sample fails the test before
		/// any feed reader runs.
		/// </summary>
		static XmlDocument Load(string xml)
		{
			var document = new XmlDocument();
			document.LoadXml(xml);
			return document;
		}

		[Fact]
		public void AtomFeedReadsEntriesAndTheirParts()
		{
			AtomFeed feed = AtomFeed.Create(Load(Atom));
			// The title is a text construct; GetPlainText yields its text rather than the
			// construct itself.
			Assert.Equal("Example Feed", feed.Title.GetPlainText());
			// Lang comes from xml:lang on the root element.
			Assert.Equal("ja", feed.Lang);
			// DateTime equality compares ticks only, so this passes only if the 'Z' time is kept
			// at its UTC clock value rather than shifted to local time.
			Assert.Equal(new DateTime(2003, 12, 13, 18, 30, 2, DateTimeKind.Utc), feed.Updated);
			Assert.Equal("John Doe", feed.Authors[0].Name);
			Assert.Equal("john@example.org", feed.Authors[0].Email);
			Assert.Equal(new Uri("http://example.org/"), feed.Links[0].Href);
			Assert.Equal("Gen", feed.Generator.Value);
			// Id is parsed as a Uri, so the urn is compared as a Uri rather than as a string.
			Assert.Equal(new Uri("urn:uuid:60a76c80-d399-11d9-b93C-0003939e0af6"), feed.Id);
			Assert.Equal(2, feed.Entries.Length);

			AtomEntry first = feed.Entries[0];
			Assert.Equal(AtomTextTypes.Html, first.Title.Type);
			// For type html the escaped source text decodes to real tags, and GetPlainText returns
			// that decoded string with the tags still in it.
			Assert.Equal("First <b>entry</b>", first.Title.GetPlainText());
			// The link's length attribute is parsed into a number.
			Assert.Equal(10, first.Links[0].Length);
			Assert.Equal("News", first.Categories[0].Label);
			// The content is compared by value against both its type string and its text.
			Assert.Equal(new AtomTextContents("text", "Some text."), first.Content);

			AtomEntry second = feed.Entries[1];
			// For type xhtml the div wrapper and the inner b element are dropped, leaving only the
			// joined text nodes.
			Assert.Equal("Second entry", second.Title.GetPlainText());
			Assert.Equal(new DateTime(2004, 1, 1, 0, 0, 0, DateTimeKind.Utc), second.Published);
			Assert.Equal("xhtml", second.Content.Type);
		}

		[Fact]
		public void RssAndRdfFeedsReadTheirItems()
		{
			RssFeed rss = RssFeed.Create(Load(Rss));
			Assert.Equal("RSS Feed", rss.Title);
			// Items come back in document order.
			Assert.Equal(new[] { "One", "Two" }, Array.ConvertAll(rss.Items, i => i.Title));
			Assert.Equal(new Uri("http://example.org/2"), rss.Items[1].Link);
			// PubDate is nullable; the GMT pubDate, once converted with ToUniversalTime, must
			// equal the expected clock time (ticks only are compared).
			Assert.Equal(new DateTime(2003, 12, 13, 18, 30, 2), rss.Items[0].PubDate.Value.ToUniversalTime());

			RdfFeed rdf = RdfFeed.Create(Load(Rdf));
			Assert.Equal("RDF Feed", rdf.Title);
			Assert.Equal(new[] { "One", "Two" }, Array.ConvertAll(rdf.Items, i => i.Title));
			// Dublin Core values are exposed on a separate DublinCore object of each item.
			Assert.Equal("Alice", rdf.Items[0].DublinCore.Creator);
		}

		[Fact]
		public void IsFeedTellsTheFormatsApart()
		{
			// Each IsFeed is checked against its own format, giving true, and against other
			// formats, giving false.
			XmlDocument atom = Load(Atom), rss = Load(Rss), rdf = Load(Rdf);
			Assert.True(AtomFeed.IsFeed(atom));
			Assert.False(AtomFeed.IsFeed(rss));
			Assert.False(AtomFeed.IsFeed(rdf));
			Assert.True(RssFeed.IsFeed(rss));
			Assert.False(RssFeed.IsFeed(atom));
			Assert.True(RdfFeed.IsFeed(rdf));
			Assert.False(RdfFeed.IsFeed(rss));
		}
	}
}
