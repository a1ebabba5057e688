/*
 * Bundles the brushes, pens, font and numeric settings used to paint a text layout. MakeSwapColor
 * returns a copy in which the left and right diff backgrounds and underlines are exchanged. Every
 * other colour and metric it copies carries over unchanged.
 */
using System.Drawing;

namespace RekisaLib.TextLayout
{
    public class LayoutDrawResource
    {
        public Brush Out;
        public Brush Same_Background;
        public Brush DiffLeft_Background;
        public Pen DiffLeft_UnderLine;
        public Brush DiffRight_Background;
        public Pen DiffRight_UnderLine;
        public Brush DiffBoth_Background;
        public Pen DiffBoth_UnderLine;
        public Brush TextSelected_Background;
        public Brush TextSelected_Text;
        public Brush TextNonSelected_Text;
        public Brush LineNumber_Text;
        public Pen LineNumber_Border;
        public Font Font;
        public int TabSize;
        public bool LineNumber_Visible;
        public int LineNumber_PaddingLeft;
        public int LineNumber_PaddingRight;
        public bool IsReturn;
        public int CaretWidth;

        public LayoutDrawResource()
        {
        }

        /// <summary>
        /// The copy refers to the same Brush, Pen and Font objects as this instance, so disposing
        /// them through either instance affects both.
        /// </summary>
        public LayoutDrawResource MakeSwapColor()
        {
            return new LayoutDrawResource
            {
                Out = this.Out,
                Same_Background = this.Same_Background,
                DiffLeft_Background = this.DiffRight_Background,
                DiffLeft_UnderLine = this.DiffRight_UnderLine,
                DiffRight_Background = this.DiffLeft_Background,
                DiffRight_UnderLine = this.DiffLeft_UnderLine,
                DiffBoth_Background = this.DiffBoth_Background,
                DiffBoth_UnderLine = this.DiffBoth_UnderLine,
                TextSelected_Background = this.TextSelected_Background,
                TextSelected_Text = this.TextSelected_Text,
                TextNonSelected_Text = this.TextNonSelected_Text,
                LineNumber_Text = this.LineNumber_Text,
                LineNumber_Border = this.LineNumber_Border,
                Font = this.Font,
                TabSize = this.TabSize,
                LineNumber_PaddingLeft = this.LineNumber_PaddingLeft,
                LineNumber_PaddingRight = this.LineNumber_PaddingRight,
                LineNumber_Visible = this.LineNumber_Visible,
                CaretWidth = this.CaretWidth,
            };
        }

        /// <summary>
        /// The row height in pixels is the font's own height.
        /// </summary>
        public int LineHeight
        {
            get
            {
                return Font.Height;
            }
        }
    }
}
