using System;
using System.Globalization;
using System.Windows.Data;

namespace Alrano.CanCom.Input.Converters
{
    /// <summary>
    /// Converts the byte trigger level value from a CAN ID into the string to be displayed in the UI.
    /// </summary>
    public class ByteToVoltageConverter : IValueConverter
    {
        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value produced by the binding source.</param>
        /// <param name="targetType">The type of the binding target property.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Each byte step is 0.06 V, rounded to one decimal; for example 200 becomes 12 and 205
            // becomes 12.3.
            return string.Format("{0:0.#}", Math.Round((System.Convert.ToDouble(value) * 0.06), 1));
        }

        /// <summary>
        /// Converts a value.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The type to convert to.</param>
        /// <param name="parameter">The converter parameter to use.</param>
        /// <param name="culture">The culture to use in the converter.</param>
        /// <returns>
        /// A converted value. If the method returns null, the valid null value is used.
        /// </returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The reverse conversion returns a double rounded to one decimal, not a byte; for
            // example 12.3 becomes 205.
            return Math.Round(System.Convert.ToDouble(value)/0.06, 1);
        }
    }
}
