using System;
using System.Xml;

namespace QuaveZa
{
	namespace Web.Feeds.Rss
	{
		/// <summary>
		/// Rssの画像。
		/// </summary>
		public class RssImage : ValueClassBase
		{
			/// <summary>
			/// 表示するイメージへのURLを指定します。
			/// </summary>
			/// <returns>表示するイメージへのURLを指定します。</returns>
			/// <remarks>url は、他のすべての image 派生要素、特に title および link と組み合わせて使用する必要があります。</remarks>
			public Uri Url;

			public string Title;
			public Uri Link;

			/// <summary>
			/// 表示するイメージの幅を取得します。
			/// </summary>
			/// <returns>表示するイメージの幅を取得します。</returns>
			public int Width = 88;

			/// <summary>
			/// 表示するイメージの高さを取得します。
			/// </summary>
			/// <returns>表示するイメージの高さを取得します。</returns>
			public int Height = 31;

			/// <summary>
			/// イメージが開いたときに、表示されるテキストを取得します。
			/// </summary>
			/// <returns>イメージが開いたときに、表示されるテキストを取得します。</returns>
			public string Description;

			/// <summary>
			/// 画像の情報を解釈する
			/// </summary>
			public static RssImage Parse(XmlElement element)
			{
				if(element == null) throw new ArgumentNullException("element");
				RssImage result = new RssImage();
				// Unknown child elements are ignored; child elements that are missing keep their
				// defaults.
				foreach(XmlElement child in element.SelectNodes("child::*"))
				{
					switch(child.Name)
					{
						// new Uri and int.Parse throw on malformed text, so a single bad child
						// makes the whole parse fail.
						case "url": result.Url = new Uri(child.InnerText); break;
						case "title": result.Title = child.InnerText; break;
						case "link": result.Link = new Uri(child.InnerText); break;
						case "width": result.Width= int.Parse(child.InnerText); break;
						case "height": result.Height = int.Parse(child.InnerText); break;
						case "description": result.Description = child.InnerText; break;
					}
				}
				return result;
			}
		}
	}
}
