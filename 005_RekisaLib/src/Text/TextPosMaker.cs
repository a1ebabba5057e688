using System;
using System.Collections.Generic;
using QuaveZa.Text;

namespace RekisaLib.Text
{
    /// <summary>
    /// Maps a character offset to line and column through a sorted list of line starts.
    /// </summary>
    public class TextPosMaker
    {
		private int[] posList;
        public TextPosMaker(string text)
        {
			var list = new List<int>();
			// Line 0 starts at offset 0; the text length is added last so that offsets at the end
			// still find a line.
			list.Add(0);
			for (int i = 0; i < text.Length; i++)
			{
                char c = text[i];
                if (c == '\n')
                {
                    // Stores the offset just after the newline, so the first character of each
                    // line is column 0.
                    list.Add(i + 1);
                }
            }
			list.Add(text.Length);
			posList = list.ToArray();
        }

		public TextPos this[int pos]
		{
			get
			{
				var line = Array.BinarySearch(posList, pos);
				if (line < 0)
				{
					line = ~line - 1;
				}
				return new TextPos(line, pos - posList[line]);
			}
		}
    }
}
