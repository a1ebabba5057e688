/*
 * Reads the hour child elements of an RSS skipHours element into an int array in document order.
 * int.Parse throws on text that is not a number, and the values are not range-checked.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace QuaveZa.Web.Feeds.Rss
{
	public class RssSkipHours : ValueClassBase
	{
		public int[] Hours;

		public static RssSkipHours Parse(XmlElement element)
		{
			if (element == null)
			{
				throw new ArgumentNullException("elemenet");
			}

			var list = new List<int>();

			foreach (XmlElement item in element.SelectNodes("child::hour"))
			{
				list.Add(int.Parse(item.InnerText));
			}

			return new RssSkipHours { Hours = list.ToArray() };

		}
	}
}
