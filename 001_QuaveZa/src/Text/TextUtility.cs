/*
 * Parses text containing {name} placeholders, where {{ stands for a literal brace, and expands
 * them through a lookup callback. It also splits text on a set of literal separators.
 * ParseVariables drives the callbacks that ExpandVariables and ContainVariables build on.
 */
using System;
using System.Text;
using System.Text.RegularExpressions;

namespace QuaveZa.Text
{
	public static class TextUtility
	{
		static class ExpandVariablesImpl
		{
			/// <summary>
			/// Matches either an escaped {{ or a brace pair with no closing brace inside; a lone {
			/// with no } stays literal.
			/// </summary>
			public static readonly Regex regex = new Regex(@"{{|{([^}]*)}");
		}


		public static string ExpandVariables(string input, FunctionT<string, string> variables)
		{
			if (input == null)
				throw new ArgumentNullException("input");
			if (variables == null)
				throw new ArgumentNullException("variables");

			var builder = new StringBuilder();
			ParseVariables(input,
				i =>
				{
					builder.Append(i);
					return true;
				},
				i =>
				{
					var tmp = variables(i);
					// An unknown name is written back unchanged, braces included.
					if (tmp == null)
						tmp = "{" + i + "}";
					builder.Append(tmp);
					return true;
				});
			return builder.ToString();
		}


		public static bool ParseVariables(string input, FunctionT<string, bool> stringAction, FunctionT<string, bool> variableAction)
		{
			if (input == null)
				throw new ArgumentNullException("input");
			if (stringAction == null)
				throw new ArgumentNullException("stringAction");
			if (variableAction == null)
				throw new ArgumentNullException("variableAction");

			var i0 = 0;
			foreach (Match match in ExpandVariablesImpl.regex.Matches(input))
			{
				var index = match.Index;
				var isMaskedVariable = match.Value == "{{";
				// For {{, the first brace stays in the literal text and the second is skipped. For
				// example, a{{b{x} gives a{, b, the variable x, then an empty tail.
				if (isMaskedVariable)
					index++;

				// Either callback returning false stops the walk and makes the result false.
				if (!stringAction(input.Substring(i0, index - i0)))
					return false;

				if (!isMaskedVariable && !variableAction(match.Groups[1].Value))
					return false;

				i0 = match.Index + match.Length;
			}
			return stringAction(input.Substring(i0));
		}
		public static bool ContainVariables(string input)
		{
			// Only a real placeholder stops the walk, so {{ on its own does not count.
			return !ParseVariables(input, i => true, i => false);
		}

		public static void Split(string input, string[] separators, Action<string> partAction, Action<string> separatorAction)
		{
			if (input == null)
				throw new ArgumentNullException("input");
			if (separators == null)
				throw new ArgumentNullException("separators");
			if (partAction == null)
				throw new ArgumentNullException("partAction");
			if (separatorAction == null)
				throw new ArgumentNullException("separatorAction");

			var i0 = 0;
			for (var i1 = 0; i1 < input.Length; i1++)
			{
				// Separators are tried in list order, and the first match at a position wins. An
				// empty separator, once reached, matches at every position without advancing.
				foreach (var separator in separators)
				{
					if (input.Length >= i1 + separator.Length)
					{
						var isMatch = true;
						for (var i2 = 0; i2 < separator.Length; i2++)
						{
							if (input[i1 + i2] != separator[i2])
							{
								isMatch = false;
								break;
							}
						}
						if (isMatch)
						{
							partAction(input.Substring(i0, i1 - i0));
							separatorAction(separator);
							i0 = i1 + separator.Length;
							if (separator.Length > 0)
								i1 = i0 - 1;// +forでインクリメントされるためにマイナス1。i0>=1 保障
							break;
						}
					}
				}
			}
			// The last part is always emitted, so empty input or a trailing separator yields an
			// empty final part.
			partAction(input.Substring(i0));
		}
	}
}
