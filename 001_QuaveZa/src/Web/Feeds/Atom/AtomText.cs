/*
 * Atom text constructs built from deserialized atomTextConstruct data. Create sends xhtml content
 * to AtomXHTMLText and every other type to AtomPlainText, which keeps text or HTML as a string.
 * Both variants expose GetPlainText and carry the base URI and language set through AtomCommon.
 */
using System;
using QuaveZa.Web.Feeds.Atom.Serialization;

namespace QuaveZa.Web.Feeds.Atom
{
	public abstract class AtomText : AtomCommon
	{
		abstract public AtomTextTypes Type { get; }
		abstract public string GetPlainText();

		static public AtomText Create(atomTextConstruct src)
		{
			if (src.type == atomTextConstructType.xhtml)
				return AtomXHTMLText.Create(src);

			return AtomPlainText.Create(src);
		}

		public static AtomTextTypes ToAtomTextTypes(atomTextConstructType value)
		{
			switch (value)
			{
				case atomTextConstructType.text: return AtomTextTypes.Text;
				case atomTextConstructType.html: return AtomTextTypes.Html;
				case atomTextConstructType.xhtml: return AtomTextTypes.XHTML;
				// Values outside the three known types are treated as Text.
				default: return AtomTextTypes.Text;
			}
		}
	}

	public class AtomPlainText : AtomText
	{
		AtomTextTypes type = AtomTextTypes.Text;
		string text;

		public string Text { get { return this.text; } }
		override public AtomTextTypes Type { get { return this.type; } }
		
		public AtomPlainText() { }

		public AtomPlainText(AtomTextTypes textType, string text)
		{
			// Only Text and Html are accepted here, because XHTML content belongs to
			// AtomXHTMLText.
			if (AtomTextTypes.Text != textType && AtomTextTypes.Html != textType)
				throw new ArgumentException("textType");

			this.type = textType;
			this.text = text;
		}

		static public AtomPlainText Create(atomTextConstruct src)
		{
			// The object initializer can set the private type and text fields because Create is
			// inside the class; string.Concat turns src.Text into a single string.
			return new AtomPlainText() 
			{
				BaseUri = AtomCommon.ToUri(src.@base),
				Lang = src.lang,
				type = AtomText.ToAtomTextTypes(src.type),
				text = string.Concat(src.Text)
			};
		}

		public override string GetPlainText()
		{
			return this.text; 
		}
	}

	public class AtomXHTMLText : AtomText
	{
		public AtomXHTMLDiv XHTMLDiv;

		public override AtomTextTypes Type { get { return AtomTextTypes.XHTML; } }

		public AtomXHTMLText() { } 

		static public AtomXHTMLText Create(atomTextConstruct src)
		{
			return new AtomXHTMLText()
			{
				BaseUri = AtomCommon.ToUri(src.@base),
				Lang = src.lang,
				XHTMLDiv = AtomXHTMLDiv.Create(src.atomXHTMLTextConstruct.Any)
			};
		}

		public override string GetPlainText()
		{
			// The plain text comes from the XHTML div; XHTMLDiv is a public field that Create
			// sets.
			return XHTMLDiv.GetPlainText();
		}
	}
}
