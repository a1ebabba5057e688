/*
 * Declares the classes that XmlSerializer fills from an Atom 1.0 document. A feed, source or entry
 * collects its children in one Items array, with a parallel ItemsElementName array of tags that
 * tells which element each item came from. Leaf constructs hold attributes and text. Text and
 * content constructs also keep any embedded elements as raw XML nodes. The classes only hold data,
 * and later code reads them through the tag arrays.
 */
using System;
using System.Xml;
using System.Xml.Serialization;

namespace QuaveZa.Web.Feeds.Atom.Serialization
{
	// The Atom 1.0 document model read by XmlSerializer (http://www.w3.org/2005/Atom); only the
	// members that AtomFeed, AtomEntry and their parts map.

	[Serializable]
	[XmlType(Namespace = "http://www.w3.org/2005/Atom")]
	public class atomCommonAttributes
	{
		/// <summary>
		/// Both attributes are bound to the xml: namespace, so xml:base and xml:lang are read on
		/// any construct derived from this class.
		/// </summary>
		[XmlAttribute("base", Namespace = "http://www.w3.org/XML/1998/namespace", DataType = "anyURI")]
		public string @base;

		[XmlAttribute("lang", Namespace = "http://www.w3.org/XML/1998/namespace")]
		public string lang;
	}

	[Serializable]
	[XmlType(Namespace = "http://www.w3.org/2005/Atom")]
	[XmlRoot(Namespace = "http://www.w3.org/2005/Atom", IsNullable = false)]
	public class feed : atomCommonAttributes
	{
		/// <summary>
		/// Each child element listed here is stored in Items in document order, and its name goes
		/// into ItemsElementName at the same index. Author and contributor share a type, so only
		/// the tag tells them apart.
		/// </summary>
		[XmlElement("author", typeof(atomPersonConstruct))]
		[XmlElement("category", typeof(category))]
		[XmlElement("contributor", typeof(atomPersonConstruct))]
		[XmlElement("generator", typeof(generator))]
		[XmlElement("icon", typeof(icon))]
		[XmlElement("id", typeof(id))]
		[XmlElement("link", typeof(link))]
		[XmlElement("logo", typeof(logo))]
		[XmlElement("rights", typeof(atomTextConstruct))]
		[XmlElement("subtitle", typeof(atomTextConstruct))]
		[XmlElement("title", typeof(atomTextConstruct))]
		[XmlElement("updated", typeof(atomDateConstruct))]
		[XmlChoiceIdentifier("ItemsElementName")]
		public object[] Items;

		/// <summary>
		/// XmlIgnore keeps the tag array from being read as an element of its own, while
		/// XmlChoiceIdentifier still fills it.
		/// </summary>
		[XmlElement("ItemsElementName")]
		[XmlIgnore]
		public ItemsChoiceType1[] ItemsElementName;

		/// <summary>
		/// Entries are collected in their own array outside the choice list.
		/// </summary>
		[XmlElement("entry")]
		public entry[] entry;
	}

	[Serializable]
	[XmlType(Namespace = "http://www.w3.org/2005/Atom")]
	public class source : atomCommonAttributes
	{
		/// <summary>
		/// The same choices as feed apart from entries, with the source's own tag enum.
		/// </summary>
		[XmlElement("author", typeof(atomPersonConstruct))]
		[XmlElement("category", typeof(category))]
		[XmlElement("contributor", typeof(atomPersonConstruct))]
		[XmlElement("generator", typeof(generator))]
		[XmlElement("icon", typeof(icon))]
		[XmlElement("id", typeof(id))]
		[XmlElement("link", typeof(link))]
		[XmlElement("logo", typeof(logo))]
		[XmlElement("rights", typeof(atomTextConstruct))]
		[XmlElement("subtitle", typeof(atomTextConstruct))]
		[XmlElement("title", typeof(atomTextConstruct))]
		[XmlElement("updated", typeof(atomDateConstruct))]
		[XmlChoiceIdentifier("ItemsElementName")]
		public object[] Items;

		[XmlElement("ItemsElementName")]
		[XmlIgnore]
		public ItemsChoiceType2[] ItemsElementName;
	}

	[Serializable]
	[XmlType(Namespace = "http://www.w3.org/2005/Atom")]
	public class entry : atomCommonAttributes
	{
		/// <summary>
		/// Adds content, published, source and summary to the set of children read for feed, with
		/// the entry's own tag enum.
		/// </summary>
		[XmlElement("author", typeof(atomPersonConstruct))]
		[XmlElement("category", typeof(category))]
		[XmlElement("content", typeof(entryContent))]
		[XmlElement("contributor", typeof(atomPersonConstruct))]
		[XmlElement("id", typeof(id))]
		[XmlElement("link", typeof(link))]
		[XmlElement("published", typeof(atomDateConstruct))]
		[XmlElement("rights", typeof(atomTextConstruct))]
		[XmlElement("source", typeof(source))]
		[XmlElement("summary", typeof(atomTextConstruct))]
		[XmlElement("title", typeof(atomTextConstruct))]
		[XmlElement("updated", typeof(atomDateConstruct))]
		[XmlChoiceIdentifier("ItemsElementName")]
		public object[] Items;

		[XmlElement("ItemsElementName")]
		[XmlIgnore]
		public ItemsChoiceType3[] ItemsElementName;
	}

	/// <summary>
	/// Content is text when neither type nor src is given (RFC 4287 4.1.3.1).
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.w3.org/2005/Atom")]
	public class entryContent : atomCommonAttributes
	{
		/// <summary>
		/// "text" remains when the attribute is absent.
		/// </summary>
		[XmlAttribute]
		public string type = "text";

		[XmlAttribute(DataType = "anyURI")]
		public string src;

		/// <summary>
		/// With both attributes, mixed content is kept as text and element nodes in document order.
		/// The array starts empty rather than null.
		/// </summary>
		[XmlText]
		[XmlAnyElement]
		public XmlNode[] Any = new XmlNode[0];
	}

	[Serializable]
	[XmlType(Namespace = "http://www.w3.org/2005/Atom")]
	public class link : atomCommonAttributes
	{
		[XmlAttribute(DataType = "anyURI")]
		public string href;

		[XmlAttribute]
		public string rel;

		[XmlAttribute]
		public string type;

		[XmlAttribute]
		public string hreflang;

		[XmlAttribute]
		public string title;

		/// <summary>
		/// The value is kept as the string from the document and is not converted to a number.
		/// </summary>
		[XmlAttribute(DataType = "positiveInteger")]
		public string length;
	}

	[Serializable]
	[XmlType(Namespace = "http://www.w3.org/2005/Atom")]
	public class category : atomCommonAttributes
	{
		[XmlAttribute]
		public string term;

		[XmlAttribute(DataType = "anyURI")]
		public string scheme;

		[XmlAttribute]
		public string label;
	}

	[Serializable]
	[XmlType(Namespace = "http://www.w3.org/2005/Atom")]
	public class generator : atomCommonAttributes
	{
		[XmlAttribute(DataType = "anyURI")]
		public string uri;

		[XmlAttribute]
		public string version;

		/// <summary>
		/// A string array because XmlSerializer may hand over the text in several pieces.
		/// </summary>
		[XmlText]
		public string[] Text;
	}

	/// <summary>
	/// Plain or html text in Text; the div of xhtml text in atomXHTMLTextConstruct.
	/// </summary>
	[Serializable]
	[XmlType(Namespace = "http://www.w3.org/2005/Atom")]
	public class atomTextConstruct : atomCommonAttributes
	{
		/// <summary>
		/// When the attribute is absent, the field keeps the enum's default value.
		/// </summary>
		[XmlAttribute]
		public atomTextConstructType type;

		[XmlText]
		public string[] Text;

		[XmlAnyElement]
		public XmlElement[] Any = new XmlElement[0];

		[XmlIgnore]
		public atomXHTMLTextConstruct atomXHTMLTextConstruct
		{
			// Each read makes a new wrapper around the same Any array, so changes to the wrapper's
			// nodes show in this construct.
			get { return new atomXHTMLTextConstruct { Any = this.Any }; }
		}
	}

	public class atomXHTMLTextConstruct
	{
		public XmlNode[] Any;
	}

	[Serializable]
	[XmlType(Namespace = "http://www.w3.org/2005/Atom")]
	public class atomDateConstruct
	{
		/// <summary>
		/// The element text is parsed as an xs:dateTime by XmlSerializer.
		/// </summary>
		[XmlText]
		public DateTime Value;
	}

	[Serializable]
	[XmlType(Namespace = "http://www.w3.org/2005/Atom")]
	public class id
	{
		[XmlText(DataType = "anyURI")]
		public string[] Text;
	}

	[Serializable]
	[XmlType(Namespace = "http://www.w3.org/2005/Atom")]
	public class icon
	{
		[XmlText(DataType = "anyURI")]
		public string[] Text;
	}

	[Serializable]
	[XmlType(Namespace = "http://www.w3.org/2005/Atom")]
	public class logo
	{
		[XmlText(DataType = "anyURI")]
		public string[] Text;
	}

	[Serializable]
	[XmlType(Namespace = "http://www.w3.org/2005/Atom")]
	public class atomPersonConstruct
	{
		/// <summary>
		/// The person's name, email and uri children are read like the feed choices, and the
		/// parallel tag array tells them apart.
		/// </summary>
		[XmlElement("email", typeof(string))]
		[XmlElement("name", typeof(string))]
		[XmlElement("uri", typeof(string), DataType = "anyURI")]
		[XmlChoiceIdentifier("ItemsElementName")]
		public object[] Items;

		[XmlElement("ItemsElementName")]
		[XmlIgnore]
		public ItemsChoiceType[] ItemsElementName;
	}
}
