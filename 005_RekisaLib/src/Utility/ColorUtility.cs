/*
 * Mixes two colours by averaging each RGB channel. The result is opaque, since the alpha of the
 * inputs is not used.
 */
using System.Drawing;

namespace RekisaLib.Utility
{
    public class ColorUtility
    {
        private ColorUtility()
        {
        }

        public static Color BlendRGB(Color color1, Color color2)
        {
            return Color.FromArgb(Avg(color1.R, color2.R), Avg(color1.G, color2.G), Avg(color1.B, color2.B));
        }

        private static int Avg(int left, int right)
        {
            // Integer division rounds down, so 255 and 0 give 127.
            return ((left + right) / 2);
        }
    }
}
