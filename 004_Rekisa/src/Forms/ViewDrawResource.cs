/*
 * Turns a ViewDrawConfig into the GDI+ objects used to draw the diff view. Colors from the config
 * become solid brushes for text and the background of each diff state. The underline pens come
 * from the config's own ToPen, and the line-number color is kept as a plain Color. Either the
 * config's custom font or the shared static DefaultFont becomes the body font, and a bold variant
 * of the same face becomes the title font.
 */
using System.Drawing;

using QuaveZa;
using QuaveZa.Forms;
using QuaveZa.IO;

using Rekisa.Config;

using RekisaLib.Diff;
using RekisaLib.Utility;

namespace Rekisa.Forms {
	public class ViewDrawResource {
		
		public Brush Text, Background_Out, Background_Same, Background_DiffHalf1, Background_DiffHalf2, Background_DiffBoth;
		public Pen UnderLine_DiffHalf1, UnderLine_DiffHalf2, UnderLine_DiffBoth;
		public Color LineNumber;
		public Font Font, TitleFont;
		/// <summary>
		/// Shared by every instance; both font branches in the constructor read it.
		/// </summary>
		public static Font DefaultFont;
		
		public ViewDrawResource ( ViewDrawConfig config ) {
			
			Text                 = new SolidBrush ( config.TextColor    .ToColor () );
			Background_Out       = new SolidBrush ( config.Background_Out       .ToColor () );
			Background_Same      = new SolidBrush ( config.Background_Same      .ToColor () );
			Background_DiffHalf1 = new SolidBrush ( config.Background_DiffHalf1 .ToColor () );
			Background_DiffHalf2 = new SolidBrush ( config.Background_DiffHalf2 .ToColor () );
			Background_DiffBoth  = new SolidBrush ( config.Background_DiffBoth  .ToColor () );
			
			UnderLine_DiffHalf1 = config.UnderLine_DiffHalf1 .ToPen ();
			UnderLine_DiffHalf2 = config.UnderLine_DiffHalf2 .ToPen ();
			UnderLine_DiffBoth  = config.UnderLine_DiffBoth  .ToPen ();
			
			LineNumber = config.LineNumber.ToColor ();
			
			FontInfo fontInfo;
			if ( config.UseCustomFont ) {
				Font = config.Font.CreateFont ( DefaultFont );
				fontInfo = config.Font;
			} else {
				Font = DefaultFont;
				// Building a FontInfo from the default font lets the title font below derive from
				// the same face and size as the body font.
				fontInfo = FontInfo.Font_to_FontInfo ( Font );
			}
			
			// Style is overwritten with Bold on whichever font info was chosen above, so the title
			// differs from the body font only in weight.
			fontInfo.Style = FontStyle.Bold;
			TitleFont = fontInfo.CreateFont ( DefaultFont );
		}
		
	}
	
}
