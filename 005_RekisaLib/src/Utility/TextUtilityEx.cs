/*
 * Classifies characters as double-byte by looking them up in a table of boundary characters. It
 * then sums column widths, where such characters count as two columns and all others as one.
 */
using System;
using System.Collections.Generic;
using QuaveZa;
using QuaveZa.Collections;

namespace RekisaLib.Utility {
	public class TextUtilityEx {
		/// <summary>
		/// 文字が全角か半角かを判定します。
		/// ※制御文字は半角扱いになる
		/// </summary>
		public static bool IsDoubleByteChar(char ch)
		{
			return new IsDoubleByteCharImpl(ch).Run();
		}
		private class IsDoubleByteCharImpl {
			/// <summary>
			/// Boundary characters for the width classes; IsOver turns the table into flags telling
			/// whether ch lies below each entry.
			/// </summary>
			private static readonly char[] table = new char[] { '\x0000', '\x008C', '\x00A0', '§',
			'©', '°', '²', '´', 'µ', '¶', '·', '×', 'Ø', '÷', 'ø', 'ƕ', 'ƙ', 'Ƣ', 'ƨ', 'ǋ', 'ǩ',
			'ǵ', 'Ǻ', 'ȡ', 'ȥ', 'ȴ', 'ɐ', 'ʮ', 'ʷ', '˟', '\x0374', 'Ͷ', 'ͺ', 'ͻ', '\x037E', 'Ϳ',
			'΄', '\x038B', 'Ό', '\x038D', 'Ύ', 'Α', 'Ϊ', 'α', 'ς', 'σ', 'ϊ', 'Ϗ', 'ϛ', 'Ϸ', 'Ђ',
			'А', 'ђ', '҇', 'Ґ', 'ӏ', 'Ӑ', 'Ӷ', 'Ӹ', 'Ӻ', 'բ', 'ֈ', 'ר', '\x05EB', 'ر', 'ػ', 'ل',
			'ٖ', 'ڑ', 'ۮ', '܌', '\x070E', 'ܘ', 'ܞ', 'މ', '\x07B2', 'र', 'ऺ', 'ऽ', 'ा', '੭', 'ੵ',
			'ઽ', 'ા', '૧', '૰', '౩', '\x0C70', '೯', '\x0CF0', 'จ', '\x0E3B', 'ไ', '\x0E5C', 'ბ',
			'ლ', 'მ', 'ჷ', '჻', 'ჼ', 'ḉ', 'Ẇ', 'ẋ', 'ẜ', 'Ỳ', 'Ỻ', 'ἐ', '\x1F16', 'Ἲ', '\x1F46',
			'ὲ', '\x1F7E', '\x2000', '\x2001', '\x2002', '\x2003', '\x2004', '‑', '‒', '―', '‗',
			'‘', '‚', '“', '„', '†', '•', '‥', '‧', '\x202F', '‱', '′', '‴', '※', '‼', '⁇', '⁰',
			'ⁱ', '⁴', '\x208F', '₠', '₯', '℀', '℃', '℄', '№', '℗', '℡', '™', '\x212B', 'ℬ', 'ℹ',
			'⅓', 'Ⅰ', '↔', '⇒', '⇓', '⇔', '⇕', '⇫', '∁', '∂', '∄', '∇', '∉', '∋', '∌', '∑', '−',
			'√', '∛', '∝', '∡', '∥', '∦', '∧', '∭', '∮', '∯', '∴', '∶', '∽', '∾', '≒', '≓', '≠',
			'≢', '≦', '≨', '≪', '≬', '⊂', '⊄', '⊆', '⊈', '⊥', '⊦', '⊿', '⋀', '⋲', '⌂', '⌃', '⌐',
			'⌑', '⌠', '⌤', '┄', '┌', '┍', '┏', '┑', '┓', '┕', '┗', '┙', '┛', '┞', '┠', '┡', '┣',
			'┦', '┨', '┩', '┫', '┭', '┯', '┱', '┳', '┵', '┷', '┹', '┻', '┽', '┿', '╀', '╂', '╃',
			'╋', '╌', '▖', '▢', '▲', '▴', '▼', '▾', '◆', '◈', '○', '◌', '◎', '◐', '◯', '☹', '☽',
			'♠', '♨', '♩', '♪', '♫', '♭', '♮', '♯', '\xD800', '\xE000', '\xE7C7', '\xE7C9',
			'\xF001', '\xF003', '\xF700', '\xF71B', '\xF817', '\xF81C', 'ﬁ', 'ﬃ', '\xFB48', '﮲',
			'ﺭ', '\xFEFD', '｡', '\xFFA0', '￨', '\xFFEF' };
			public IsDoubleByteCharImpl(char ch) { this.ch = ch; }
			public bool Run()
			{
				// Wraps the table as a list of flags computed on demand by IsOver; an even index
				// returned by the lookup means the character is double-byte.
				return SortedAlgorithm.IndexOf((IList<bool>)new CustomList<bool>(table.Length,
					(FunctionT<Int32, Boolean>)IsOver)) % 2 == 0;
			}
			private bool IsOver(int index) { return ch < table[index]; }
			private char ch;
		}
		/// <summary>
		/// 全角半角を考慮して文字列の幅を求めます。
		/// </summary>
		public static int GetColumnSize(string str, int index, int count)
		{
			// Rejects a negative index, or a span that runs past the end of the string.
			if (index < 0 || str.Length < index + count) {
				throw new ArgumentOutOfRangeException();
			}
			// Starts from one column per character and adds one for each double-byte character;
			// three characters with one double-byte among them give 4.
			int len = count;
			for (int i = 0; i < count; i++) {
				if (IsDoubleByteChar(str[index + i])) {
					len++;
				}
			}
			return len;
		}
	}
}
