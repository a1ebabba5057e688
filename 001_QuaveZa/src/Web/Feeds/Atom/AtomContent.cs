/*
 * Models the content of an Atom entry as one of four kinds, chosen by AtomContent.Create from a
 * deserialized entryContent. Text or html content keeps only the joined text, and xhtml content is
 * turned into a div. Other types with no src keep their raw XML, and content with a src keeps just
 * the URI. Each kind copies the base URI and the language from the source and reports its type
 * through Type.
 */
using QuaveZa.Web.Feeds.Atom.Serialization;

namespace QuaveZa.Web.Feeds.Atom
{
	/// <summary>全文格納を格納します。</summary>
	public abstract class AtomContent : AtomCommon
	{
		// - 実装

		public abstract string Type { get; }

		// - static

		public static AtomContent Create(entryContent src)
		{
			// Require
			if (src == null)
			{
				throw new System.ArgumentNullException("src");
			}

			// The type is tested before src, so text, html or xhtml content is stored inline even
			// when src is set; a null type matches no case and falls through to the src test.
			switch (src.type)
			{
				case "text":
				case "html":
					{
						return AtomTextContents.Create(src);
					}
				case "xhtml":
					{
						return AtomXHTMLContents.Create(src);
					}
			}
			if (src.src == null)
			{
				return AtomOtherContent.Create(src);
			}
			return AtomOutOfLineContent.Create(src);
		}

		// - actual

		/// <summary>初期設定で、<see cref="AtomContent"/> の値の 内容を格納するコンストラクタです。</summary>
		protected AtomContent()
		{
			// do nothing
		}
	}

	/// <summary>テキスト形式の全文格納を格納します。</summary>
	public class AtomTextContents : AtomContent
	{
		// - 実装

		private string type;
		private string text;

		public AtomTextContents()
		{
			// do nothing
		}

		/// <summary>指定した値で AtomTextContents の値を初期化します。</summary>
		/// <param name="type">型。</param>
		/// <param name="texts">テキスト。</param>
		public AtomTextContents(string type, string texts)
		{
			this.type = type;
			this.text = texts;
		}

		// - static

		public static AtomTextContents Create(entryContent src)
		{
			// The InnerText of each node is appended in order, so element markup is dropped: the
			// nodes "a" and <b>c</b> give "ac".
			AtomTextContents xhtml = new AtomTextContents();
			xhtml.BaseUri = AtomCommon.ToUri(src.@base);
			xhtml.Lang = src.lang;
			xhtml.type = src.type;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			foreach (System.Xml.XmlNode node in src.Any)
			{
				sb.Append(node.InnerText);
			}
			xhtml.text = sb.ToString();
			return xhtml;
		}
	
		// - 実装

		// AtomContent のメンバ
		public override string Type
		{
			get { return this.type; }
		}
	}

	/// <summary>XHTML形式の全文格納を格納します。</summary>
	public class AtomXHTMLContents : AtomContent
	{
		// - 実装

		private AtomXHTMLDiv xhtmlDiv;

		// - static

		public static AtomXHTMLContents Create(entryContent src)
		{
			// Unlike the other kinds, no type string is stored here; Type is fixed to "xhtml".
			return new AtomXHTMLContents()
			{
				BaseUri = AtomCommon.ToUri(src.@base),
				Lang = src.lang,
				xhtmlDiv = AtomXHTMLDiv.Create(src.Any),
			};
		}		

		public AtomXHTMLContents()
		{
			// do nothing
		}

		/// <summary>指定した値で AtomXHTMLContents の値を初期化します。</summary>
		/// <param name="div">文章。</param>
		public AtomXHTMLContents(AtomXHTMLDiv div)
		{
			this.xhtmlDiv = div;
		}

		// AtomContent のメンバ

		public override string Type
		{
			get { return "xhtml"; }
		}
	}

	/// <summary>その他の形式の全文格納を格納します。</summary>
	public class AtomOtherContent : AtomContent
	{
		// - プロパティ

		#region プロパティ
		private string type;
		private string xml;
		#endregion

		// - static

		public static AtomOtherContent Create(entryContent src)
		{
			AtomOtherContent other = new AtomOtherContent();
			other.BaseUri = AtomCommon.ToUri(src.@base);
			other.Lang = src.lang;
			other.type = src.type;
			System.Text.StringBuilder sb = new System.Text.StringBuilder();
			// OuterXml keeps each node's own tags, so the stored string is the markup itself, not
			// only its text.
			foreach (System.Xml.XmlNode node in src.Any)
			{
				sb.Append(node.OuterXml);
			}
			other.xml = sb.ToString();
			return other;
		}

		// - 実装

		// AtomContent のメンバ
		public override string Type
		{
			get { return this.type; }
		}

		/// <summary>初期設定で、AtomOtherContent の値を初期化します。</summary>
		public AtomOtherContent()
		{
			// do nothing
		}
	}

	/// <summary>Out of line content を格納します。</summary>
	public class AtomOutOfLineContent : AtomContent
	{
		// - プロパティ

		public System.Uri Src;

		// - 実装

		private string type;

		// - static

		public static AtomOutOfLineContent Create(entryContent src)
		{
			// Only the URI is kept; any child nodes in src.Any are not read.
			return new AtomOutOfLineContent()
			{
				BaseUri = AtomCommon.ToUri(src.@base),
				Lang = src.lang,
				type = src.type,
				Src = AtomCommon.ToUri(src.src),
			};
		}

		public AtomOutOfLineContent()
		{
			// do nothing
		}
		/// <summary>指定した値で AtomOutOfLineContent の値を初期化します。</summary>
		/// <param name="type">MIMEの種類。</param>
		/// <param name="src">非XML文書の場所。</param>
		public AtomOutOfLineContent(string type, System.Uri src)
		{
			this.type = type;
			this.Src = src;
		}

		// AtomContent のメンバ

		public override string Type
		{
			get { return this.type; }
		}
	}
}
