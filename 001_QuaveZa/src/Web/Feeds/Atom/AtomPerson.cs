/*
 * Turns a deserialized Atom person element into an AtomPerson. The name, uri and email are filled
 * by passing the element items, their parallel tag array and the tag to look for to helpers in
 * AtomCommon.
 */
using System;
using QuaveZa.Web.Feeds.Atom.Serialization;

namespace QuaveZa.Web.Feeds.Atom
{
	/// <summary>
	/// An author or contributor of a feed or entry.
	/// </summary>
	public class AtomPerson : AtomCommon
	{
		public string Name;
		public Uri Uri;
		public string Email;

		public static AtomPerson Create(atomPersonConstruct src)
		{
			var dst = new AtomPerson();
			ItemToString(src.ItemsElementName, src.Items, ItemsChoiceType.name, ref dst.Name);
			ItemToUri(src.ItemsElementName, src.Items, ItemsChoiceType.uri, ref dst.Uri);
			ItemToString(src.ItemsElementName, src.Items, ItemsChoiceType.email, ref dst.Email);
			return dst;
		}
	}
}
