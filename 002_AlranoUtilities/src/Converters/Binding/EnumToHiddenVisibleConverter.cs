/*
 * Shows an element only while a bound enum equals the member named by the converter parameter, and
 * writes that member back on the reverse binding.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Alrano.Utilities.Converters.Binding
{
    public class EnumToHiddenVisibleConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // parameter is enum value as string
            string checkValue = parameter as string;
            if (checkValue == null)
            {
                return DependencyProperty.UnsetValue;
            }

            // Source Value is not an Enum
            if (!(value is Enum) || !Enum.IsDefined(value.GetType(), value))
            {
                // Also reached for numbers cast to the enum that name no defined member, not only
                // for non-enum values.
                return DependencyProperty.UnsetValue;
            }

            // Cast String to Enum Object
            Object enumValue = Enum.Parse(value.GetType(), checkValue);

            // The Enum.Parse call just before this throws when the parameter names no member of
            // the value's enum type.
            bool isvisible = enumValue.Equals(value);

            // Hidden is used rather than Collapsed, so the element keeps its layout space while
            // invisible.
            return isvisible ? Visibility.Visible : Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // parameter is enum value as string
            string checkValue = parameter as string;
            if (checkValue == null)
            {
                return DependencyProperty.UnsetValue;
            }

            // The bound value is ignored, and the parameter's member is returned, parsed as the
            // target type.
            return Enum.Parse(targetType, checkValue);
        }

        #endregion IValueConverter Members
    }
}
