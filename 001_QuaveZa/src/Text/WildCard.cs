/*
 * Pattern matcher in which '*' stands for any run of characters and '?' for any single character.
 * The constructor splits the pattern at '*', drops empty inner pieces, and precomputes the total
 * literal length and the length still needed after each inner piece. IsMatch checks the fixed
 * prefix and suffix first, then places the inner pieces from left to right. Equality, hashing and
 * ToString all use the stored pieces.
 */
using System;
using QuaveZa.Collections;

namespace QuaveZa.Text
{
	/// <summary>
	/// ワイルドカードを使用したパターンマッチングが可能な文字列
	/// </summary>
	public class WildCard : IEquatable<WildCard>
	{
		readonly int itemsLen;
		readonly string[] items;
		readonly int[] afterLens;

		public WildCard(string value)
		{
			string[] stringList = value.Split('*');

			int deleteCount = 0;
			for (int i = 1; i < stringList.Length -1; ++i)
			{
				if (stringList[i].Length == 0)
					++deleteCount;
			}

			if (deleteCount == 0 )
			{
				items = stringList;
			}
			else
			{
				items = new string[stringList.Length - deleteCount];

				items[0] = stringList[0];
				items[items.Length - 1] = stringList[stringList.Length - 1];

				int itemsPosition = 1;
				for (int i = 1; i < stringList.Length - 1; ++i)
				{
					if (stringList[i].Length != 0)
					{
						items[itemsPosition] = stringList[i];
						++itemsPosition;
					}
				}
			}

			// Example: "a*bc*d" gives pieces [a,bc,d], afterLens [3] (bc plus d) and itemsLen 4,
			// the shortest text that can match. "a**b" collapses to [a,b], so it equals "a*b" and
			// prints as "a*b".
			itemsLen = items[items.Length - 1].Length;

			if (items.Length > 2)
			{
				afterLens = new int[items.Length - 2];

				for (int i = afterLens.Length - 1; i >= 0; --i)
				{
					itemsLen += items[i + 1].Length;
					afterLens[i] = itemsLen;
				}
			}

			if (items.Length > 1)
				itemsLen += items[0].Length;
		}

		public bool IsMatch(string text)
		{
			if (items.Length == 1)
			{
				return text.Length == itemsLen && MatchPart(items[0], text, 0);
			}

			if (text.Length < itemsLen) return false;

			if (!MatchPart(items[0], text , 0)) return false;

			string endItem = items[items.Length - 1];
			if (!MatchPart(endItem, text, text.Length - endItem.Length)) return false;

			if (items.Length == 2) return true;

			// Each inner piece takes its earliest match after the previous one, and a miss moves
			// one character on. Reaching text.Length - afterLens[i] without a match means the
			// remaining pieces can no longer fit.
			for (int beginIndex = items[0].Length, i = 0; i < afterLens.Length; )
			{
				if (MatchPart(items[i + 1], text, beginIndex))
				{
					beginIndex += items[i + 1].Length;
					++i;
					continue;
				}

				if (beginIndex == text.Length - afterLens[i]) return false;

				++beginIndex;
			}

			return true;
		}

		#region private
		static bool MatchPart(string value, string text, int index)
		{
			for (int i = 0; i < value.Length; ++i)
			{
				if ((value[i] != '?') && (value[i] != text[index + i])) return false;
			}
			return true;
		}
		#endregion

		#region IEquality<WildCard>

		public bool Equals(WildCard other)
		{
			return other != null && ListAlgorithm.ListEquals(items, other.items);
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as WildCard);
		}

		public override int GetHashCode()
		{
			return items.ToHashCode();
		}

		public override string ToString()
		{
			return String.Join("*", items);
		}

		#endregion
	}
}
