using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace Alrano.Utilities.Converters.Binding
{
  /// <summary>
  /// This multi-binding converter is used against the beginning val+1 bounds in the MABE calibration values, which 
  /// both have a fallback value and the fallback is dependant on the value of the beginning val. This converter looks at all the bindings
  /// <br> and returns false if any of the multibinding values is a non-empty string; otherwise true.</br>
  /// </summary>
  public class DependencyPropertyUnsetValueMultiConverter : IMultiValueConverter
  {
    #region IMultiValueConverter Members

    public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
    {
      // search througn all values passed in
      // if any one of them is a non-empty string we need to return false

      var unsetValues = values.Where(unsetValue => (unsetValue is string) && (!string.IsNullOrEmpty(unsetValue as string)))
        .Select(unsetValue => unsetValue as string);

      // An empty values array returns true.
      if (unsetValues.Count() > 0)
      {
        return false;
      }
      else
      {
        return true;
      }
    }

    public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
    {
      throw new NotImplementedException();
    }

    #endregion
  }
}
