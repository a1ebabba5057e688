/*
 * Holds the value and isPermaLink flag of an RSS guid element; Parse reads both from an XmlElement
 * and keeps IsPermaLink true when the attribute is absent.
 */
using System;
using System.Xml;
using QuaveZa.Web.Feeds.Rss;

namespace QuaveZa.Web.Feeds.Rss
{
	/// <summary>RSSのguid要素を表します。</summary>
	public class RssGuid : ValueClassBase
	{
		/// <summary>guidの値です。</summary>
		public string Value;
		/// <summary>属性名: isPermaLink です。</summary>
		public bool IsPermaLink = true;
		/// <summary>コンストラクタです。</summary>
		public RssGuid() : base()
		{
		}
		/// <summary>コンストラクタです。</summary>
		public RssGuid(string value) : this()
		{
			Value = value;
		}
		/// <summary>コンストラクタです。</summary>
		public RssGuid(string value, bool isPermaLink) : this()
		{
			Value = value;
			IsPermaLink = isPermaLink;
		}

		/// <summary>指定したXmlElementからインスタンスを構築して返します。</summary>
		public static RssGuid Parse(XmlElement element)
		{
			if(element==null) throw new ArgumentNullException("element");

			RssGuid result = new RssGuid();
			XmlAttribute att_isPermaLink = element.Attributes["isPermaLink"];
			if(att_isPermaLink!=null)
			{
				// bool.Parse accepts "true" or "false" in any letter case and throws
				// FormatException for other text such as "1".
				result.IsPermaLink = bool.Parse(att_isPermaLink.Value); 
			}
			result.Value = element.InnerText;
			return result;
		}
	}
}
