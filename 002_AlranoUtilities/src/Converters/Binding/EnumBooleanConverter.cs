/*
 * Maps an enum value to a bool and back, with the converter parameter naming the enum member that
 * counts as true. Convert compares the bound value with the parsed parameter, and ConvertBack
 * returns that member only when it gets true.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace Alrano.Utilities.Converters.Binding
{
    /// <summary>
    /// Converts a radio button results into the appropriate binding value.
    /// </summary>
    public class EnumBooleanConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string parameterString = parameter as string;
            if (parameterString == null)
                return DependencyProperty.UnsetValue;

            // A value that is not a defined member of its enum gives UnsetValue before the
            // parameter is parsed.
            if (Enum.IsDefined(value.GetType(), value) == false)
                return DependencyProperty.UnsetValue;

            object parameterValue = Enum.Parse(value.GetType(), parameterString);

            if (parameterValue.Equals(value))
                return true;
            else 
                return false;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string parameterString = parameter as string;
            if (parameterString == null)
                return DependencyProperty.UnsetValue;

            // Unchecking gives false, which is answered with DoNothing so the source property
            // keeps the member selected by another control instead of being overwritten.
            if (value is bool && (bool)value == false)
                return global::System.Windows.Data.Binding.DoNothing;

            return Enum.Parse(targetType, parameterString);
        }
        #endregion
    }
}
