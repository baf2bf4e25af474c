/*
 * One-way converter that turns a lamp state into a red brush: nearly transparent for Off and fully
 * opaque for every other state.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using Alrano.Utilities.Enums;

namespace Alrano.Utilities.Converters.Binding
{
    public class LampStateToOpacityMaskBrushConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // For any target type other than Brush, the binding gets null instead of a brush.
            if (targetType != typeof(Brush))
                return null;

            PatternLampState lampState = (PatternLampState)value;

            // Alpha 255 is fully opaque; Off uses alpha 25 out of 255, about 10% opacity.
            if (lampState == PatternLampState.StepOn)
                return new SolidColorBrush(Color.FromArgb(255, Colors.Red.R, Colors.Red.G, Colors.Red.B));
            else if (lampState == PatternLampState.Off)
                return new SolidColorBrush(Color.FromArgb(25, Colors.Red.R, Colors.Red.G, Colors.Red.B));

            // States other than StepOn and Off fall through to here and get the same opaque red as
            // StepOn.
            return new SolidColorBrush(Color.FromArgb(255, Colors.Red.R, Colors.Red.G, Colors.Red.B));

        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }


        #endregion
    }
}
