/*
 * Maps a numeric index to the matching entry in the shared OutputNames.Names list for one-way
 * bindings. Indexes outside the list give fixed fallback text, and converting back throws.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Alrano.Infrastructure
{
    public class BitmapIndexToOutputNameConverter : IValueConverter
    {
        public object Convert (object value, Type targetType, object parameter, CultureInfo culture)
        {
            Int32 iIndex = System.Convert.ToInt32(value);
            if (iIndex >= 0 && iIndex < OutputNames.Names.Count)
            {
                return OutputNames.Names[iIndex];
            }

            return "No Output Name.";
        }

        public object ConvertBack (object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new System.NotSupportedException();
        }
    }
}
