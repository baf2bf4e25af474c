/*
 * WPF converter that returns false when the bound value is a CoreFindReference or a CoreState, and
 * true for anything else, null included; it works one way only.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Alrano.CanCom.Input;
using Alrano.CanCom.State;

namespace Alrano.CanCom.Converters
{
    public class CoreInputCoreStateBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return !(value is AmplifierIOModule.CoreFindReference || value is CoreState);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
