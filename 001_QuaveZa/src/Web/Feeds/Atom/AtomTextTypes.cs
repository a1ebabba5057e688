/*
 * Atom text construct types: plain text, HTML, or XHTML content.
 */
namespace QuaveZa.Web.Feeds.Atom
{
	public enum AtomTextTypes
	{
		Text,
		Html,
		XHTML,
	}
}
