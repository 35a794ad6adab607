using System.Globalization;
using UnityEngine;

namespace DorsaLor
{
    /// <summary>
    /// Colours written as numbers or hex text: 0xRRGGBB, 0xRRGGBBAA, "RRGGBB" or "RRGGBBAA" (an
    /// optional leading '#').
    /// </summary>
    public static class ColorExtension
    {
        public static Color FromRGB(this uint rgb)
        {
            return new Color32((byte)(rgb >> 16), (byte)(rgb >> 8), (byte)rgb, 255);
        }

        public static Color FromRGBA(this uint rgba)
        {
            return new Color32((byte)(rgba >> 24), (byte)(rgba >> 16), (byte)(rgba >> 8), (byte)rgba);
        }

        /// <summary>
        /// Text that is not a 6 or 8 digit hex colour gives white.
        /// </summary>
        public static Color FromHex(this string hex)
        {
            uint value;
            if (hex != null && hex.StartsWith("#"))
                hex = hex.Substring(1);
            if (hex == null || (hex.Length != 6 && hex.Length != 8)
                || !uint.TryParse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture, out value))
            {
                return Color.white;
            }
            return hex.Length == 6 ? value.FromRGB() : value.FromRGBA();
        }
    }
}
