/*
 * Binding converter that only casts. Convert returns the value as AnalogInput and ConvertBack
 * returns it as CoreInput, with null whenever the value is not that type.
 */
using System;
using System.Windows.Data;

namespace Alrano.CanCom.Input
{
    class CoreInputAnalogInputConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value as AnalogInput;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value as CoreInput;
        }
    }
}
