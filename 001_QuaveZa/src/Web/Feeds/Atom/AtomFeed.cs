/*
 * Maps a deserialized Atom feed or source element onto AtomFeed's public fields. The serializer
 * classes keep child elements in an Items array with a parallel ItemsElementName array that names
 * each one. Each field is filled by an ItemTo helper given the choice value for that element, and
 * feed and source use separate choice enums with matching members. Only a feed carries entries,
 * each built by AtomEntry.Create.
 */
using System;
using System.Xml;
using Ser = QuaveZa.Web.Feeds.Atom.Serialization;
using QuaveZa.IO;

namespace QuaveZa.Web.Feeds.Atom
{
    public class AtomFeed : AtomCommon
    {
        public Uri Id;
        public AtomText Title;
        public DateTime? Updated;
        public AtomText SubTitle;
        public AtomGenerator Generator;
        public Uri Icon;
        public Uri Logo;
        public AtomText Rights;
        /// <summary>
        /// The collections start as EmptyArray instances, so a feed without links, categories,
        /// people or entries yields empty arrays rather than null.
        /// </summary>
        public AtomLink[] Links = Collections.EmptyArray<AtomLink>.Instance;
        public AtomCategory[] Categories = Collections.EmptyArray<AtomCategory>.Instance;
        public AtomPerson[] Authors = Collections.EmptyArray<AtomPerson>.Instance;
        public AtomPerson[] Contributors = Collections.EmptyArray<AtomPerson>.Instance;
        public AtomEntry[] Entries = Collections.EmptyArray<AtomEntry>.Instance;

        public AtomFeed()
        {
        }

        /// <summary>
        /// Only the root's local name is checked, so a root named feed in any namespace passes.
        /// </summary>
        public static bool IsFeed(XmlDocument document)
        {
            if (document == null) throw new ArgumentNullException("document");
            XmlElement root = document.DocumentElement;
            return root.LocalName == "feed";
        }

        /// <summary>
        /// Deserializes the whole document into the serializer's feed class, then maps it with the
        /// overload below.
        /// </summary>
        public static AtomFeed Create(XmlDocument document)
        {
            return Create(IO.IOUtility.LoadFrom<Ser.feed>(document));
        }

        public static AtomFeed Create(Ser.feed src)
        {
            var dst = new AtomFeed();
            dst.BaseUri = ToUri(src.@base);
            dst.Lang = src.lang;

            // Each call finds the element kind named by the choice value in ItemsElementName and
            // converts the matching Items entry. Single values are written through ref, and
            // repeated elements come back as arrays.
            ItemToId(src.ItemsElementName, src.Items, Ser.ItemsChoiceType1.id, ref dst.Id);
            ItemToText(src.ItemsElementName, src.Items, Ser.ItemsChoiceType1.title, ref dst.Title);
            ItemToText(src.ItemsElementName, src.Items, Ser.ItemsChoiceType1.subtitle, ref dst.SubTitle);
            ItemToDateTime(src.ItemsElementName, src.Items, Ser.ItemsChoiceType1.updated, ref dst.Updated);
            dst.Links = ItemToLinks(src.ItemsElementName, src.Items, Ser.ItemsChoiceType1.link);
            dst.Categories = ItemToCategories(src.ItemsElementName, src.Items, Ser.ItemsChoiceType1.category);
            dst.Authors = ItemToPersons(src.ItemsElementName, src.Items, Ser.ItemsChoiceType1.author);
            dst.Contributors = ItemToPersons(src.ItemsElementName, src.Items, Ser.ItemsChoiceType1.contributor);
            ItemToGenerator(src.ItemsElementName, src.Items, Ser.ItemsChoiceType1.generator, ref dst.Generator);
            ItemToText(src.ItemsElementName, src.Items, Ser.ItemsChoiceType1.rights, ref dst.Rights);
            // icon and logo content arrives as an array of text pieces, joined with string.Concat
            // before conversion to a Uri.
            ItemToValue(src.ItemsElementName, src.Items, Ser.ItemsChoiceType1.icon, (Ser.icon s)=> ToUri(string.Concat(s.Text)), ref dst.Icon);
            ItemToValue(src.ItemsElementName, src.Items, Ser.ItemsChoiceType1.logo, (Ser.logo s) => ToUri(string.Concat(s.Text)), ref dst.Logo);

            // Without entry elements, src.entry is null and Entries keeps its empty default.
            if (src.entry != null)
            {
                dst.Entries = new AtomEntry[src.entry.Length];
                for (int i = 0; i < dst.Entries.Length; i++)
                    dst.Entries[i] = AtomEntry.Create(src.entry[i]);
            }

            return dst;
        }

        /// <summary>
        /// Builds an AtomFeed from an Atom source element, which carries a feed's metadata inside
        /// an entry. It maps the same children through the second choice enum, and Entries stays
        /// empty because a source holds none.
        /// </summary>
        public static AtomFeed Create(Ser.source src)
        {
            var dst = new AtomFeed();
            dst.BaseUri = ToUri(src.@base);
            dst.Lang = src.lang;

            ItemToId(src.ItemsElementName, src.Items, Ser.ItemsChoiceType2.id, ref dst.Id);
            ItemToText(src.ItemsElementName, src.Items, Ser.ItemsChoiceType2.title, ref dst.Title);
            ItemToText(src.ItemsElementName, src.Items, Ser.ItemsChoiceType2.subtitle, ref dst.SubTitle);
            ItemToDateTime(src.ItemsElementName, src.Items, Ser.ItemsChoiceType2.updated, ref dst.Updated);
            dst.Links = ItemToLinks(src.ItemsElementName, src.Items, Ser.ItemsChoiceType2.link);
            dst.Categories = ItemToCategories(src.ItemsElementName, src.Items, Ser.ItemsChoiceType2.category);
            dst.Authors = ItemToPersons(src.ItemsElementName, src.Items, Ser.ItemsChoiceType2.author);
            dst.Contributors = ItemToPersons(src.ItemsElementName, src.Items, Ser.ItemsChoiceType2.contributor);
            ItemToGenerator(src.ItemsElementName, src.Items, Ser.ItemsChoiceType2.generator, ref dst.Generator);
            ItemToText(src.ItemsElementName, src.Items, Ser.ItemsChoiceType2.rights, ref dst.Rights);
            ItemToValue(src.ItemsElementName, src.Items, Ser.ItemsChoiceType2.icon, (Ser.icon s) => ToUri(string.Concat(s.Text)), ref dst.Icon);
            ItemToValue(src.ItemsElementName, src.Items, Ser.ItemsChoiceType2.logo, (Ser.logo s) => ToUri(string.Concat(s.Text)), ref dst.Logo);

            return dst;
        }
    }
}
