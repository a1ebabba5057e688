/*
 * Reads an RSS source element into a value holding its optional url attribute as a Uri and its
 * inner text.
 */
namespace QuaveZa.Web.Feeds.Rss
{
    using System;
    using System.Xml;
    using QuaveZa.Collections;

    public class RssSource : ValueClassBase
    {
        public Uri Url;
        public string Value;

        public static RssSource Parse(XmlElement element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }

            RssSource item = new RssSource();
            XmlAttribute sourceUrl = element.Attributes["url"];
            if (sourceUrl != null)
            {
                // A url that is not an absolute URI makes the Uri constructor throw; a missing
                // attribute leaves Url null.
                item.Url = new Uri(sourceUrl.Value);
            }
            item.Value = element.InnerText;

            return item;
        }
    }
}
