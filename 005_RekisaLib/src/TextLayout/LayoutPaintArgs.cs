/*
 * Carries one paint request for LayoutBase.Paint: the target Graphics, visible view lines,
 * selection, caret flag and the pixel top of the first line.
 */
using System;
using System.Drawing;
using System.Drawing.Text;

using QuaveZa;
using QuaveZa.Text;

using RekisaLib.Text;
using RekisaLib.Diff;

namespace RekisaLib.TextLayout
{
	public class LayoutPaintArgs
	{
		public Graphics Graphics;
		public int Top;
		public int TextXOrigin;
		public Rectangle Rect;
		public IntRange LineRange;
		public TextRange SelectRange;
		public bool IsDrawCaret;

		public int GetLineTop( int line, int lineHeight )
		{
			return ( line - LineRange.Index ) * lineHeight + Top;
		}
	}
}
