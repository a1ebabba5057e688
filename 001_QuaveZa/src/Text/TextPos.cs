/*
 * Zero-based line and column position in text, ordered by line and then by column. Create derives
 * a position from a character offset. The value (-1, -1) serves as null, and IsNull checks only
 * the line.
 */
using System;

namespace QuaveZa.Text
{
	[ValueTreeFromMembers]
	public struct TextPos : IEquatable<TextPos>, IComparable<TextPos>
	{
		public int Line;
		public int Column;

		public bool IsNull
		{
			get { return this.Line == -1; }
		}
		public static TextPos Null
		{
			get { return new TextPos(-1, -1); }
		}

		public TextPos(int line, int column)
		{
			this.Line = line;
			this.Column = column;
		}

		public static TextPos Create(string text, int offset)
		{
			if(text == null) throw new ArgumentNullException("text");
			// offset may equal text.Length, which gives the position just past the last character.
			if(offset < 0 || text.Length < offset) throw new ArgumentOutOfRangeException("offset");

			// Counts line breaks before offset, treating CRLF as one break and a lone CR or LF as
			// one each. Example: for "ab\r\ncd" with offset 5, the CR at index 2 is skipped and
			// the LF at index 3 sets line to 1 and lineStart to 4, giving (1, 1).
			int line = 0;
			int lineStart = 0;
			for(int i = 0; i < offset; i++)
			{
				if(text[i] == '\r')
				{
					// A CR directly before an LF is skipped so that only the LF counts; an offset
					// that falls between the two stays on the earlier line.
					if(i + 1 == text.Length || text[i + 1] != '\n')
					{
						line++;
						lineStart = i + 1;
					}
				}
				if(text[i] == '\n')
				{
					line++;
					lineStart = i + 1;
				}
			}
			return new TextPos(line, offset - lineStart);
		}

		public int CompareTo(TextPos pos)
		{
			int result = this.Line.CompareTo(pos.Line);
			if(result != 0) return result;
			return this.Column.CompareTo(pos.Column);
		}
		public bool Equals(TextPos value)
		{
			return this.Line == value.Line && this.Column == value.Column;
		}
		public override bool Equals(object obj)
		{
			// A boxed TextPos unboxes through the nullable; null or any other type gives false.
			var value = obj as TextPos?;
			if(!value.HasValue) return false;
			return this.Equals(value.Value);
		}
		public override int GetHashCode()
		{
			return BasicUtility.MemberToHash(this);
		}
		public override string ToString()
		{
			return BasicUtility.MemberToString(this);
		}

		public static bool operator ==(TextPos l, TextPos r)
		{
			return l.Equals(r);
		}
		public static bool operator !=(TextPos l, TextPos r)
		{
			return !(l == r);
		}
		public static bool operator <=(TextPos l, TextPos r)
		{
			return l.CompareTo(r) <= 0;
		}
		public static bool operator <(TextPos l, TextPos r)
		{
			return l.CompareTo(r) < 0;
		}
		public static bool operator >=(TextPos l, TextPos r)
		{
			return l.CompareTo(r) >= 0;
		}
		public static bool operator >(TextPos l, TextPos r)
		{
			return l.CompareTo(r) > 0;
		}
	}
}
