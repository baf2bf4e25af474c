/*
 * Two-way binding converter between a byte source and its text, which shows either as two hex
 * digits or as a plain number, depending on ConvertToHex.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Alrano.Utilities.Decompiler;

namespace Alrano.Utilities.Converters.Binding
{
    public class HexConverter : IValueConverter
    {
        public bool ConvertToHex { get; set; }

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The value must be a boxed byte, or the unboxing cast throws. With hex on, 10 becomes
            // "0A".
            if (ConvertToHex)
                return ((byte)value).ToString("X2", CultureInfo.CurrentCulture);
            else
                return (byte)value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string returnValue = value as string;
            if (ConvertToHex)
            {
                // The text is parsed by HexStringToInt32, and the Int32 it returns is narrowed to
                // byte.
                return (byte)returnValue.HexStringToInt32();
            }
            else
                return System.Convert.ToByte(returnValue, CultureInfo.CurrentCulture);
        }
    }
}
