/*
 * Builds an RssSkipDays from a skipDays element. Each direct child element named day is parsed
 * into a DayOfWeek in document order, duplicates included. An element without such children gives
 * an empty array.
 */
using System;
using System.Collections.Generic;
using System.Xml;

namespace QuaveZa.Web.Feeds.Rss
{
    /// <summary>RSSで使用する、SkipDaysの情報をカプセル化します。</summary>
    public class RssSkipDays : ValueClassBase
    {
        public DayOfWeek[] Days;

        public static RssSkipDays Parse(XmlElement element)
        {
            if (element == null) throw new ArgumentNullException("element");

            List<DayOfWeek> days = new List<DayOfWeek>();
            foreach (XmlNode item in element.SelectNodes("child::day"))
                days.Add(BasicUtility.ParseEnum<DayOfWeek>(item.InnerText));

            return new RssSkipDays { Days = days.ToArray() };
        }
    }
}
