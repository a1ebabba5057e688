/*
 * Holds Dublin Core metadata read from one XML element. SetByElement scans that element's direct
 * children in the Dublin Core namespace and copies their text into the matching fields.
 * Single-valued terms keep the last occurrence. Subject and relation collect every occurrence, in
 * document order.
 */
using System;
using QuaveZa.Collections;

namespace QuaveZa.Web.Feeds.Rdf
{
	using System.Collections.Generic;
	using System.Xml;

	public class RdfDublinCore : ValueClassBase
	{
		const string rdfNsDC = "http://purl.org/dc/elements/1.1/";

		public string Title;
		public string Creator;
		/// <summary>
		/// Starts empty rather than null, so callers can iterate before any parse.
		/// </summary>
		public string[] Subjects = EmptyArray<string>.Instance;
		public string Description;
		public string Publisher;
		public string Contributor;
		public DateTime? Date;
		public string Type;
		public string Format;
		public string Identifier;
		public string Source;
		public string Language;
		public string[] Relations = EmptyArray<string>.Instance;
		public string Coverage;
		public string Rights;

		public void SetByElement(XmlElement element)
		{
			if (element == null) { throw new ArgumentNullException("element"); }

			var subjects = new List<string>();
			var relations = new List<string>();
			// child::* selects element children only, so text and comments never reach the
			// XmlElement cast.
			foreach (XmlElement e in element.SelectNodes("child::*"))
			{
				if (e.NamespaceURI != rdfNsDC) { continue; }
				switch (e.LocalName)
				{
					case "title": this.Title = e.InnerText; break;
					case "creator": this.Creator = e.InnerText; break;
					case "subject": subjects.Add(e.InnerText); break;
					case "description": this.Description = e.InnerText; break;
					case "publisher": this.Publisher = e.InnerText; break;
					case "contributor": this.Contributor = e.InnerText; break;
					// DateTime.Parse follows the current culture and throws FormatException on bad
					// text, leaving fields set so far in place. Text without a zone is treated as
					// local time before conversion to UTC.
					case "date": this.Date = DateTime.Parse(e.InnerText).ToUniversalTime(); break;
					case "type": this.Type = e.InnerText; break;
					case "format": this.Format = e.InnerText; break;
					case "identifier": this.Identifier = e.InnerText; break;
					case "source": this.Source = e.InnerText; break;
					case "language": this.Language = e.InnerText; break;
					case "relation": relations.Add(e.InnerText); break;
					case "coverage": this.Coverage = e.InnerText; break;
					case "rights": this.Rights = e.InnerText; break;
				}
			}
			// Both arrays are replaced on every call, even when empty. Scalar fields absent from
			// the element keep their earlier values.
			this.Subjects = subjects.ToArray();
			this.Relations = relations.ToArray();
		}
	}
}
