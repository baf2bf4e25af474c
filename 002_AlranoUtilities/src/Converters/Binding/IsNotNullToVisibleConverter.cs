/*
 * Maps a value to Visible when it is present and to Collapsed when it is null.
 */
using System;
using System.Windows;
using System.Windows.Data;

using Alrano.Utilities.Enums;

namespace Alrano.Utilities.Converters.Binding
{
    public class IsNotNullToVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (value != null)
            {
                // An ArmIdentifier counts as absent when its underlying value is 0, giving
                // Collapsed. Any other ArmIdentifier, and any non-null value of another type,
                // gives Visible.
                if (value.GetType().Equals(typeof(ArmIdentifier)))
                {
                    if ((ArmIdentifier)value == 0)
                    {
                        return Visibility.Collapsed;
                    }
                    return Visibility.Visible;
                }

                return Visibility.Visible;
            }
            return Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
