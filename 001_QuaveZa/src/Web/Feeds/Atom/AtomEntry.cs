/*
 * Converts the XML-serialization type entry into an AtomEntry. The entry's child elements arrive
 * as parallel ItemsElementName and Items arrays, and each AtomCommon helper call selects the items
 * tagged with one ItemsChoiceType3 value. The content and source children go through
 * AtomContent.Create and AtomFeed.Create.
 */
using System;
using QuaveZa.Collections;
using QuaveZa.Web.Feeds.Atom.Serialization;

namespace QuaveZa.Web.Feeds.Atom {
	public class AtomEntry : AtomCommon {
		public static AtomEntry Create(entry  src) {
			AtomEntry v;
			v = new AtomEntry();
			v.BaseUri = ToUri(src.@base);
			v.Lang = src.lang;
			ItemToId (src.ItemsElementName, src.Items, ItemsChoiceType3.id, ref v.Id);
			ItemToText (src.ItemsElementName, src.Items, ItemsChoiceType3.title, ref v.Title);
			ItemToText (src.ItemsElementName, src.Items, ItemsChoiceType3.summary, ref v.Summary);
			ItemToValue (src.ItemsElementName, src.Items, ItemsChoiceType3.content, new FunctionT<entryContent, AtomContent>(AtomContent.Create), ref v.Content);
			ItemToDateTime (src.ItemsElementName, src.Items, ItemsChoiceType3.updated, ref v.Updated);
			v.Links = ItemToLinks (src.ItemsElementName, src.Items, ItemsChoiceType3.link);
			v.Categories = ItemToCategories (src.ItemsElementName, src.Items, ItemsChoiceType3.category);
			v.Authors = ItemToPersons (src.ItemsElementName, src.Items, ItemsChoiceType3.author);
			v.Contributors = ItemToPersons (src.ItemsElementName, src.Items, ItemsChoiceType3.contributor);
			ItemToDateTime (src.ItemsElementName, src.Items, ItemsChoiceType3.published, ref v.Published);
			ItemToText (src.ItemsElementName, src.Items, ItemsChoiceType3.rights, ref v.Rights);
			ItemToValue (src.ItemsElementName, src.Items, ItemsChoiceType3.source, new FunctionT<source, AtomFeed>(AtomFeed.Create), ref v.Source);
			return v;
		}
		public Uri      Id;
		public AtomText Title;
		public DateTime Updated;
		/// <summary>
		/// The collection fields start as EmptyArray instances, so an AtomEntry made with new has
		/// no null arrays until Create or a caller assigns them.
		/// </summary>
		public AtomLink[]     Links = EmptyArray<AtomLink>.Instance;
		public AtomCategory[] Categories = EmptyArray<AtomCategory>.Instance;
		public AtomPerson[]   Authors = EmptyArray<AtomPerson>.Instance;
		public AtomPerson[]   Contributors = EmptyArray<AtomPerson>.Instance;
		public AtomText        Summary;
		public AtomContent     Content;
		/// <summary>
		/// Published is nullable while Updated is not, so its ItemToDateTime call passes a ref
		/// DateTime? and cannot use the same parameter type as the call for Updated.
		/// </summary>
		public DateTime?       Published;
		public AtomText        Rights;
		public AtomFeed        Source;
 	}
}
