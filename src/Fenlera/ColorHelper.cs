using System.Globalization;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Fenlera {
    /// <summary>Colours written as hex: RRGGBB or RRGGBBAA, with or without a leading '#'.</summary>
    public static class ColorHelper
    {
        private static readonly Regex HexColor = new Regex("^#?([0-9A-Fa-f]{6}|[0-9A-Fa-f]{8})$");

        public static bool IsHexColorValid(string hex)
        {
            return HexColor.IsMatch(hex);
        }

        /// <summary>Expects a valid hex colour; alpha is opaque when not given.</summary>
        public static Color32 HexToColor(string hex)
        {
            hex = hex.TrimStart('#');
            byte r = byte.Parse(hex.Substring(0, 2), NumberStyles.HexNumber);
            byte g = byte.Parse(hex.Substring(2, 2), NumberStyles.HexNumber);
            byte b = byte.Parse(hex.Substring(4, 2), NumberStyles.HexNumber);
            byte a = hex.Length == 8 ? byte.Parse(hex.Substring(6, 2), NumberStyles.HexNumber) : (byte)255;
            return new Color32(r, g, b, a);
        }
    }
}
