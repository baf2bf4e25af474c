/*
 * Converts between bool and int values, treating 1 as true, and returns null for any value and
 * target pair it does not handle.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Alrano.Utilities.Converters.Binding
{
    public class BoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Only bool or nullable bool targets are produced. An int source gives true only for
            // exactly 1, so 0, 2 and -1 all give false.
            if (targetType == typeof(bool) || targetType == typeof(bool?))
            {
                if (value is bool)
                {
                    return (bool)value;
                }
                else if (value is int)
                {
                    return (int)value == 1;
                }
            }
            return null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value is bool)
            {
                // Toward bool targets the value passes straight through, and a true value bound to
                // an int target becomes 1.
                if (targetType == typeof(bool) || targetType == typeof(bool?))
                {
                    return (bool)value;
                }
                else if (targetType == typeof(int) && (bool)value)
                {
                    return 1;
                }
            }
            return null;
        }
    }
}
