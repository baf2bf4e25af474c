using System;
using System.Globalization;
using System.Windows.Data;
using System.Windows.Media;

namespace Alrano.Utilities.Converters.Binding
{
    /// <summary>
    /// Converts a <see cref="AlranoColor"/> to a <see cref="System.Windows.Media.Brush"/>
    /// </summary>
    [ValueConversion(typeof(AlranoColor), typeof(System.Windows.Media.Brush))]
    [ValueConversion(typeof(AlranoColor.Colors), typeof(System.Windows.Media.Brush))]
    public class AlranoColorToSystemDrawingColorConverter : IValueConverter
    {
        /// <summary>
        /// Converts a <see cref="AlranoColor"/> to a <see cref="System.Windows.Media.Brush"/>
        /// </summary>
        /// <param name="value">Color to convert</param>
        /// <param name="targetType"><see cref="System.Windows.Media.Brush"/> type</param>
        /// <param name="parameter">Inherited from <see cref="IValueConverter"/></param>
        /// <param name="culture">Inherited from <see cref="IValueConverter"/></param>
        /// <returns><see cref="System.Windows.Media.Brush"/> mapped from <see cref="AlranoColor"/></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Only a Brush target is served; any other target type yields null instead of
            // throwing.
            if (targetType != typeof(System.Windows.Media.Brush))
                return null;

            // Accepts either a AlranoColor instance or a bare Colors value; anything else,
            // including null, yields null.
            var w = value as AlranoColor;
            if (w != null)
            {
                // Yields null when the colour is a combination such as RedBlue,
                // because the map holds single colours only.
                if (!AlranoColor.SystemDrawingColorMap.ContainsKey(w.Color))
                    return null;
                return new SolidColorBrush(AlranoColor.SystemDrawingColorMap[w.Color]);
            }
            else if (value is AlranoColor.Colors)
            {
                if (!AlranoColor.SystemDrawingColorMap.ContainsKey((AlranoColor.Colors)value))
                    return null;
                return new SolidColorBrush(AlranoColor.SystemDrawingColorMap[(AlranoColor.Colors)value]);
            }
            // A fresh brush is created on each call, so no brush is shared between bindings.
            return null;
        }

        /// <summary>
        /// Converting back is not supported
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
