/*
 * Radio button converter: each button passes its mode number as ConverterParameter, is checked
 * when the bound value equals it, and writes that mode back when it is checked.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Alrano.Utilities.Converters.Binding
{
    public class TimingModeToRadioButtonCheckedConverter : IValueConverter
    {
        private int targetValue;

        public TimingModeToRadioButtonCheckedConverter()
        { }
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Parameter must unbox to int, so a plain string parameter from XAML fails here.
            int paramValue = (int)parameter;
            targetValue = (int)value;

            return paramValue == targetValue;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Unchecking a button writes nothing, so only the newly checked button sets the
            // source.
            if (value is bool && !(bool)value)
            {
                return System.Windows.Data.Binding.DoNothing;
            }

            targetValue = (int)parameter;
            // The number is turned into text and parsed as the target enum; for example, parameter
            // 2 gives the member whose value is 2.
            return Enum.Parse(targetType, targetValue.ToString(CultureInfo.CurrentCulture));
        }

        #endregion
    }
}
