/*
 * Multi-binding converter that returns true only when all three bound values are present, the
 * first value converts to an integer below the second, and the third is a momentary-type or analog
 * InputOperation.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace Alrano.CanCom.State
{
    public class AllowAddNewStateMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            // A binding that has not resolved yet passes UnsetValue, so any unset or null value
            // yields false.
            if (values[0] != DependencyProperty.UnsetValue && values[0] != null &&
                values[1] != DependencyProperty.UnsetValue && values[1] != null &&
                values[2] != DependencyProperty.UnsetValue && values[2] != null)
            {

                int inputIndex = System.Convert.ToInt32(values[0]);
                int stateNumber = System.Convert.ToInt32(values[1]);
                var inputOperation = (Input.Enums.InputOperation)values[2];

                // For example, index 2 with state number 3 passes, but index 3 with 3 does not.
                if (inputIndex < stateNumber)
                {
                    if (inputOperation == Input.Enums.InputOperation.Momentary ||
                        inputOperation == Input.Enums.InputOperation.MomentaryDouble ||
                        inputOperation == Input.Enums.InputOperation.MomentaryHoldOff ||
                        inputOperation == Input.Enums.InputOperation.Analog)
                    {
                        return true;
                    }
                }

                return false;
            }

            return false;
        }

        /// <summary>
        /// Only one-way binding is supported, so converting back throws.
        /// </summary>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
