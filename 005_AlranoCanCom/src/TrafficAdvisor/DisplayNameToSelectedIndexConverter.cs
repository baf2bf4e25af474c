/*
 * Converts a display name to its index in TrafficAdvisorPage.UniqueDisplayedTaPatterns and back; a
 * null name gives -1.
 */
using System;
using System.Windows.Data;
using Alrano.CanCom.Properties;

namespace Alrano.CanCom.TrafficAdvisor
{
    public class DisplayNameToSelectedIndexConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return value == null 
                ? -1
                : TrafficAdvisorPage.UniqueDisplayedTaPatterns.IndexOf(System.Convert.ToString(value));
        }

        /// <summary>
        /// Index -1 maps to the localized None text; value must be a boxed int, and any other index
        /// must lie within the list.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (int)value == -1 
                ? Resources.None
                : TrafficAdvisorPage.UniqueDisplayedTaPatterns[(int)value];
        }
    }
}
