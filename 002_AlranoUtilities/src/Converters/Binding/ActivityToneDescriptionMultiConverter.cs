/*
 * Builds the help sentence for a tone setting from two bound values, joining them with a colon
 * inside fixed wording.
 */
using System;
using System.Text;
using System.Windows.Data;

namespace Alrano.Utilities.Converters.Binding
{
    public class ActivityToneDescriptionMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            StringBuilder builder = new StringBuilder();

            // Both of the first two values must be non-null, and with either one null the result
            // is an empty string. For example, "Button" and "A" give "Choose whether Button :  A
            // plays a brief, audible tone when pressed."
            if (values[0] != null && values[1] != null)
            {
                string propertyDescription = System.Convert.ToString(values[0]) + " :  " + System.Convert.ToString(values[1]);
                builder.Append("Choose whether ");
                builder.Append(propertyDescription);
                builder.Append(" plays a brief, audible tone when pressed.");

                return builder.ToString();
            }
            return string.Empty;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
