/*
 * Declares a text layout: line height, count and widths, per-line text and lengths, conversions
 * between view and logical lines, ranges and positions, mapping of view lines to left and right
 * diff groups, conversions between positions and pixels measured with a Graphics, and painting.
 */
using QuaveZa;
using QuaveZa.Text;
using RekisaLib.Text;

namespace RekisaLib.TextLayout
{
    public interface Layout
    {
		int LineHeight { get; }

		int LineCount { get; }

		int Width { get; }

		int LineNumberWidth { get; }

		string GetText(int line);

		int GetTextLength(int line);

		int GetTextLengthEx(int line);

		int GetTextWidth(int line);

		int ViewToLogical(int line);

		IntRange ViewToLogical(IntRange line);

		TextPosEx ViewToLogical(TextPos pos);

		int LogicalToView(int line);

		IntRange LogicalToView(IntRange line);

		TextPos LogicalToView(TextPosEx pos);

		IntRange ViewToDiffGroup_Left(IntRange line);

		IntRange ViewToDiffGroup_Right(IntRange line);

		int ViewToPixel(TextPos pos, System.Drawing.Graphics g);

		IntRange ViewToPixel(int line, IntRange pos, System.Drawing.Graphics g);

		int PixelToView(int line, int x, System.Drawing.Graphics g);

		IntRange PixelToView(int line, IntRange x, System.Drawing.Graphics g);

		void Paint(LayoutPaintArgs args);
    }
}
