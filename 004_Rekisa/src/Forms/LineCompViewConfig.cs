/*
 * Plain layout spacing values for the line comparison strip; Clone returns a shallow memberwise
 * copy.
 */
namespace Rekisa.Forms
{
    public class LineCompViewConfig
    {
        public int LineSpaceHeight;
        public int Padding_X;

        public int Padding_Top, Padding_Bottom;

        public int Margin;

        public LineCompViewConfig Clone()
        {
            return (LineCompViewConfig)MemberwiseClone();
        }
    }
}
