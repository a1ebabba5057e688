/*
 * Marks whether an item occurs only in the first set, only in the second, or in both.
 */
namespace QuaveZa.Collections
{
	public enum UnionResultModes
	{
		Only1,
		Only2,
		Both,
	}
}
