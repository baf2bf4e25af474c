/*
 * Reports whether both a control head and an arm have been chosen, for a one-way multi-binding
 * whose first value is a ControlHeadIdentifier and whose second is an ArmIdentifier.
 */
using System;
using System.Windows;
using System.Windows.Data;
using Alrano.Utilities.Enums;

namespace Alrano.Utilities.Converters.Binding
{
    public class HardwareChosenMultiConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            
            //object binding
            if (values[0] != null && values[1] != null)
            {
               // A null or UnsetValue in either slot falls through to false before any cast is
               // tried.
               if ( values[0] != DependencyProperty.UnsetValue && values[1] != DependencyProperty.UnsetValue)
               {//valid
                   // The order of the values matters: the first is cast as a head and the second
                   // as an arm, and NONE in either means not chosen.
                   if((ControlHeadIdentifier)values[0] == ControlHeadIdentifier.NONE ||
                      (ArmIdentifier)values[1] == ArmIdentifier.NONE)
                   {
                       return false;
                   }
                                    
                   return true;
               }
                                                           
            }

            return false;
        }
        
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
