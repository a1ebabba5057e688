/*
 * Holds an Atom category's term, scheme and label. The values are set directly or copied, with the
 * base URI and language, from a deserialized category element.
 */
using System;
using QuaveZa.Web.Feeds.Atom.Serialization;

namespace QuaveZa
{
	namespace Web.Feeds.Atom
	{
		/// <summary>
		/// カテゴリ情報
		/// </summary>
		public class AtomCategory : AtomCommon
		{
			public string Term;
			public Uri Scheme;
			public string Label;

			public AtomCategory() { }

			public AtomCategory(string term, Uri scheme, string label)
			{
				// Only the term is required; scheme and label may be null.
				if(term == null) throw new ArgumentNullException("term");
				this.Term = term;
				this.Scheme = scheme;
				this.Label = label;
			}

			public static AtomCategory Create(category src)
			{
				return new AtomCategory()
				{
					BaseUri = ToUri(src.@base),
					Lang = src.lang,
					Term = src.term,
					Scheme = ToUri(src.scheme),
					Label = src.label,
				};
			}
		}
	}
}
