using System;
using System.CodeDom.Compiler;
using System.Xml.Serialization;

namespace QuaveZa.Web.Feeds.Atom.Serialization
{
	[Serializable]
	[GeneratedCode("xsd", "2.0.50727.42")]
	[XmlType(Namespace = "http://www.w3.org/2005/Atom", IncludeInSchema = false)]
	public enum ItemsChoiceType
	{
		[XmlEnum("##any:")]
		Item,
		email,
		name,
		uri,
	}

	[Serializable]
	[GeneratedCode("xsd", "2.0.50727.42")]
	[XmlType(Namespace = "http://www.w3.org/2005/Atom", IncludeInSchema = false)]
	public enum ItemsChoiceType1
	{
		[XmlEnum("##any:")]
		Item,
		author,
		category,
		contributor,
		generator,
		icon,
		id,
		link,
		logo,
		rights,
		subtitle,
		title,
		updated,
	}

	[Serializable]
	[GeneratedCode("xsd", "2.0.50727.42")]
	[XmlType(Namespace = "http://www.w3.org/2005/Atom", IncludeInSchema = false)]
	public enum ItemsChoiceType2
	{
		[XmlEnum("##any:")]
		Item,
		author,
		category,
		contributor,
		generator,
		icon,
		id,
		link,
		logo,
		rights,
		subtitle,
		title,
		updated,
	}

	[Serializable]
	[GeneratedCode("xsd", "2.0.50727.42")]
	[XmlType(Namespace = "http://www.w3.org/2005/Atom", IncludeInSchema = false)]
	public enum ItemsChoiceType3
	{
		[XmlEnum("##any:")]
		Item,
		author,
		category,
		content,
		contributor,
		id,
		link,
		published,
		rights,
		source,
		summary,
		title,
		updated,
	}

	[Serializable]
	[GeneratedCode("xsd", "2.0.50727.42")]
	[XmlType(AnonymousType = true)]
	public enum atomTextConstructType
	{
		text,
		html,
		xhtml,
	}
}
