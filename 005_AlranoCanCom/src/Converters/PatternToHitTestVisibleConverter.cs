/*
 * Makes a flash pattern element hit-testable unless its value names a traffic advisor pattern; a
 * null value stays hit-testable, and converting back is not supported.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Alrano.CanCom.FlashPattern;

namespace Alrano.CanCom.Converters
{
    public class PatternToHitTestVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                return !CoreFlashPattern.IsTrafficAdvisorPattern(value.ToString());
            }
            return true;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throwing here limits the converter to one-way bindings.
            throw new NotImplementedException();
        }
    }
}
