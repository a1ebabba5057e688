/*
 * Holds a color and stroke width and turns them into a System.Drawing.Pen.
 */
using System.Drawing;

namespace Rekisa.Config
{
	/// <summary>
	/// Pen に変換可能なデータです。
	/// </summary>
	public struct PenInfo
	{
		public	ColorInfo	color;
		public	float		width;

		public	PenInfo(ColorInfo color, float width)
		{
			this.color	= color;
			this.width	= width;
		}

		public	Pen	ToPen()
		{
			// Each call builds a new Pen, which the caller must dispose.
			return new Pen(color.ToColor(), width);
		}
	}
}
