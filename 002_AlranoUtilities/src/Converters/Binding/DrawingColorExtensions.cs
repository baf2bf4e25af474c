/*
 * Formats a System.Drawing.Color as 0x followed by its eight hex ARGB digits.
 */
using System;


namespace Alrano.Utilities.Converters.Binding
{
    public static class DrawingColorExtensions
    {
        public static string WpfHexValue(this System.Drawing.Color color)
        {
            return String.Format("0x{0:X8}", color.ToArgb());
        }
    }
}
