// Test-only stand-in for WPF's PresentationCore, which Mono lacks: the colour types of CoreLighthead's colour map
// (Color, ColorConverter.ConvertFromString, SolidColorBrush(Color)) and the Brush a CanCom input's display holds.
using System.Globalization;

namespace System.Windows.Media
{
    public struct Color
    {
        public byte A { get; set; }

        public byte R { get; set; }

        public byte G { get; set; }

        public byte B { get; set; }
    }

    public class ColorConverter
    {
        /// <summary>
        /// Reads a colour written as #AARRGGBB (the form the lighthead colour map uses).
        /// </summary>
        public static object ConvertFromString(string value)
        {
            uint argb = uint.Parse(value.TrimStart('#'), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return new Color { A = (byte)(argb >> 24), R = (byte)(argb >> 16), G = (byte)(argb >> 8), B = (byte)argb };
        }
    }

    public abstract class Brush
    {
    }

    public sealed class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }

        public Color Color { get; }
    }
}
