using System;
using System.Windows.Data;

namespace Alrano.CanCom.Input.Converters
{
    /// <summary>
    /// Used in Input Control XAML to add prefix to trip Name
    /// </summary>
    public class AnalogTripNameConverter : IValueConverter
    {
        #region IValueConverter Members

        /// <summary>
        /// Turns a trip name into its display label, e.g. 2 becomes "Press 2". A null value throws.
        /// </summary>
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return "Press " + value.ToString();
        }

        /// <summary>
        /// One-way only, so bindings that use this converter must not write back.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
