using System;
using System.Globalization;
using System.Windows.Data;

namespace Alrano.Utilities.Converters
{
    /// <summary>
    /// Base of the converters that OutputIndexBindingExtension creates; LookupIndex is the target's Tag.
    /// </summary>
    public abstract class IndexLookupConverter : IValueConverter
    {
        public string LookupIndex { get; set; }

        public abstract object Convert(object value, Type targetType, object parameter, CultureInfo culture);

        public abstract object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture);
    }
}
