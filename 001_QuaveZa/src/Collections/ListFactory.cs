/*
 * Builds a char list over a string by giving CustomList the string's length and a delegate that
 * reads one character by index.
 */
namespace QuaveZa.Collections
{
	using System.Collections.Generic;

	public static class ListFactory
	{
		public static IList<char> CreateByString(string value)
		{
			return new CustomList<char>(value.Length, delegate (int index)
			{
				return value[index];
			});
		}
	}
}
