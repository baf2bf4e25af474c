using System;
using System.Globalization;
using System.Windows.Data;

namespace Alrano.Utilities.Converters.Binding
{
    /*************************************************//*!
    \namespace Converters
    \brief Data converters
    \details This file stores the basic converters used.
    \version 3.0
    \date 07/03/2013
    **********************************************/

    /*************************************************//*!
    \class NoFlashPatternImageToVisibility
    \brief A data converter for WPF binding XAML data
    **********************************************/
    public class NoFlashPatternImageToVisibility : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not null is visible. Null uses Hidden, so the layout space is
            // kept.
            return value != null ? System.Windows.Visibility.Visible : System.Windows.Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
