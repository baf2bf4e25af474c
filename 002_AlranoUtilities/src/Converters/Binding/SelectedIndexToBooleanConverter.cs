/*
 * Turns a selector's SelectedIndex into whether anything is selected, for one-way bindings only.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Alrano.Utilities.Converters.Binding
{
    public class SelectedIndexToBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            int selectedIndex = (int)value;
            // The value must be a boxed int, and only -1 (no selection) gives false.
            if (selectedIndex == -1)
            {
                return false;
            }

            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
