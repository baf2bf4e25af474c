/*
 * Multi-value converter that gives a boolean for a binding. values[0] is read as an integer count
 * and values[1] as an InputOperation. The result is false whenever either value is null or unset.
 */
using Alrano.CanCom.Input.Enums;
using System;
using System.Windows;
using System.Windows.Data;

namespace Alrano.CanCom.State
{
    public class AllowRemoveStateMultiConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (values[0] != DependencyProperty.UnsetValue && values[0] != null && values[1] != DependencyProperty.UnsetValue && values[1] != null)
            {
                InputOperation inputOption = (InputOperation)values[1];

                // Needs more than 2, and one of the four operations listed below: a count of 3
                // with Analog gives true, while 2 with Analog or 3 with any other operation gives
                // false.
                if (System.Convert.ToInt32(values[0]) > 2)
                {
                    if (inputOption == InputOperation.Momentary
                        || inputOption == InputOperation.MomentaryDouble
                        || inputOption == InputOperation.MomentaryHoldOff
                        || inputOption == InputOperation.Analog)
                        return true;
                }

                return false;
            }
            else
                return false;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
