/*
 * Base for the Atom model classes that adds Lang and BaseUri. Its static helpers read parallel
 * arrays, where names[i] labels items[i], and build model values from them with a conversion
 * delegate. ItemToArray collects every match and ItemToValue takes only the first. The typed
 * wrappers fix the source and target types for texts, generators, dates, ids, URIs, links, persons
 * and categories.
 */
using System;
using System.Collections.Generic;

namespace QuaveZa.Web.Feeds.Atom
{
	public class AtomCommon : ValueClassBase
	{
		public string Lang;
		public Uri BaseUri;

		protected static TDest[] ItemToArray<TSrc, TDest, TName>(TName[] names, object[] items, TName name, FunctionT<TSrc, TDest> convert)
		{
			List<TDest> list = new List<TDest>();
			for (int n = 0; n < names.Length; n++)
			{
				// Each matching item is cast to TSrc, so an item of another type throws
				// InvalidCastException. An empty array is returned when nothing matches.
				if (EqualityComparer<TName>.Default.Equals(name, names[n]))
				{
					list.Add(convert((TSrc)items[n]));
				}
			}

			return list.ToArray();
		}

		protected static bool ItemToValue<TSrc, TDest, TName>(TName[] names, object[] items, TName name, FunctionT<TSrc, TDest> convert, ref TDest value)
		{
			for (int i = 0; i < names.Length; i++)
			{
				// The first match wins. When nothing matches, false is returned and value keeps
				// whatever the caller passed in.
				if (EqualityComparer<TName>.Default.Equals(name, names[i]))
				{
					value = convert((TSrc)items[i]);
					return true;
				}
			}

			return false;
		}

		protected static bool ItemToText<TName>(TName[] names, object[] items, TName name, ref AtomText value)
		{
			return ItemToValue<Serialization.atomTextConstruct, AtomText, TName>(names, items, name, AtomText.Create, ref value);
		}

		protected static bool ItemToGenerator<TName>(TName[] names, object[] items, TName name, ref AtomGenerator value)
		{
			return ItemToValue<Serialization.generator, AtomGenerator, TName>(names, items, name, AtomGenerator.Create, ref value);
		}

		protected static bool ItemToDateTime<TName>(TName[] names, object[] items, TName name, ref DateTime value)
		{
			return ItemToValue<Serialization.atomDateConstruct, DateTime, TName>(names, items, name, ToDateTime, ref value);
		}

		protected static bool ItemToDateTime<TName>(TName[] names, object[] items, TName name, ref DateTime? value)
		{
			// Unlike the non-nullable overload, a null source element becomes null instead of
			// being dereferenced.
			return ItemToValue(names, items, name, delegate(Serialization.atomDateConstruct src)
			{
				if (src == null)
				{
					return null;
				}

				return (DateTime?)ToDateTime(src);
			}, ref value);
		}

		protected static bool ItemToId<TName>(TName[] names, object[] items, TName name, ref Uri value)
		{
			return ItemToValue<Serialization.id, Uri, TName>(names, items, name, delegate(Serialization.id src)
			{
				// The id's Text pieces are joined into one URI by ToUri(string[]).
				return ToUri(src.Text);
			}, ref value);
		}

		protected static bool ItemToUri<TName>(TName[] names, object[] items, TName name, ref Uri value)
		{
			return ItemToValue<string, Uri, TName>(names, items, name, ToUri, ref value);
		}

		protected static bool ItemToString<TName>(TName[] names, object[] items, TName name, ref string value)
		{
			return ItemToValue<string, string, TName>(names, items, name, delegate(string v)
			{
				return v;
			}, ref value);
		}

		protected static AtomLink[] ItemToLinks<TName>(TName[] names, object[] items, TName name)
		{
			return ItemToArray<Serialization.link, AtomLink, TName>(names, items, name, AtomLink.Create);
		}

		protected static AtomPerson[] ItemToPersons<TName>(TName[] names, object[] items, TName name)
		{
			return ItemToArray<Serialization.atomPersonConstruct, AtomPerson, TName>(names, items, name, AtomPerson.Create);
		}

		protected static AtomCategory[] ItemToCategories<TName>(TName[] names, object[] items, TName name)
		{
			return ItemToArray<Serialization.category, AtomCategory, TName>(names, items, name, AtomCategory.Create);
		}

		protected static DateTime ToDateTime(Serialization.atomDateConstruct src)
		{
			// The parsed date is stored in UTC.
			return src.Value.ToUniversalTime();
		}

		protected static Uri ToUri(string[] src)
		{
			if (src == null)
			{
				return null;
			}

			return new Uri(string.Concat(src));
		}

		protected static Uri ToUri(string src)
		{
			if (src == null)
			{
				return null;
			}

			// RelativeOrAbsolute also accepts relative references such as "../x".
			return new Uri(src, UriKind.RelativeOrAbsolute);
		}
	}
}
