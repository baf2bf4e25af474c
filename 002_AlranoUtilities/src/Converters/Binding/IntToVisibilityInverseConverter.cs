using System;
using System.Windows;

/*************************************************//*!
\namespace Converters
\brief The data converters.
\details This file stores the basic converters used.
\version 4.1
\date 6/9/2014 07:31:49 AM
**********************************************/

namespace Alrano.Utilities.Converters.Binding
{
    /*************************************************//*!
\class IntToVisibilityInverseConverter
\brief This class defines the conversion logic from an integer
to a System.Windows.Visibility element.
**********************************************/
    public class IntToVisibilityInverseConverter : System.Windows.Data.IValueConverter
    {
        /*************************************************//*!
\property UseHiddenInsteadOfCollapsed
\brief Whether Visibility.Hidden is preferred over Visibility.Collapsed; not
used by the conversion.
**********************************************/
        public bool UseHiddenInsteadOfCollapsed { get; set; }

        /*************************************************//*!
\fn Convert
\brief Converts the given integer value into a WPF Visibility element.
\param value A boxed integer value.
\param targetType System.Windows.Controls.Label or System.Windows.Visibility
(not used).
\param parameter N/A.
\param culture N/A.
\retval Object A System.Windows.Visibility.
**********************************************/
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // The value must be a boxed int, or the cast throws. Zero means visible. Note that the
            // Hidden option is ignored.
            return (int)value == 0 ? System.Windows.Visibility.Visible : System.Windows.Visibility.Collapsed;
        }

        /*************************************************//*!
\fn ConvertBack
\brief Converts a WPF Visibility element back into an integer.
\param value A boxed System.Windows.Visibility value.
\param targetType System.Windows.Controls.Label or System.Windows.Visibility
(not used).
\param parameter N/A.
\param culture N/A.
\retval Object An integer.
**********************************************/
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Visible (0) converts to 0. Both Hidden and Collapsed convert to 1.
            return System.Convert.ToByte((System.Windows.Visibility)value) == 0 ? 0 : 1;
        }
    }
}
