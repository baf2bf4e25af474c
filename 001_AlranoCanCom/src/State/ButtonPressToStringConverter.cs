/*
 * WPF binding converter between a button-press count and its text. Zero shows as the localized off
 * string and other counts as numbers in the current culture.
 */
using System.Windows.Data;
using System;
using System.Globalization;
using Alrano.CanCom.Properties;

namespace Alrano.CanCom.State
{
    public class ButtonPressToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter,
            CultureInfo culture)
        {
            int buttonStates = (int)value;
            if(buttonStates != 0)
            {
                return buttonStates.ToString(CultureInfo.CurrentCulture);
            }
            else
            {
                return Resources.off;   
            }
        }

        /// <summary>
        /// A null string converts back to 1 and the off text to 0. Any other text goes through
        /// int.Parse in the current culture, which throws on non-numeric input.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            string state = (string)value;
            if(state != null)
            {
                return (state == Resources.off) ? 0 : int.Parse(state);
            }
            else
            {
                return 1;
            }
        }
    }
}
