using System;
using System.Linq;
using System.Text;
using System.Windows.Media;

namespace PRIVARA.Common
{
    public static class ColorConvert
    {
        /// <summary>
        /// Returns a .NET Framework media color structure from a long value.
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static Color RBGToColor(int color)
        {
            // -1 is reserved for transparent, and ColorToRBG maps Transparent back to it.
            if (color == -1) return System.Windows.Media.Colors.Transparent;
            // The bytes follow machine order. On little-endian the low byte is R, so 255 gives
            // R=255, G=0, B=0.
            byte[] raw = BitConverter.GetBytes(color);
            Color retVal = new Color() { R = raw[0], G = raw[1], B = raw[2], A = raw[3] };
            // A value with no alpha byte set is shown opaque rather than invisible.
            if (retVal.A == 0) retVal.A = 255;
            return retVal;
        }
        /// <summary>
        /// Returns the long value representation
        /// of a .NET Media Color structure.
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public static int ColorToRBG(Color color)
        {
            if (color == System.Windows.Media.Colors.Transparent) return -1;
            // Uses the same byte order as RBGToColor, so opaque colors round-trip.
            return BitConverter.ToInt32(new byte[] { color.R, color.G, color.B, color.A }, 0);
        }
    }
}
