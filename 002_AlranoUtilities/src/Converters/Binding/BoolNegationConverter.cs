/*
 * Negates values in both directions of a WPF binding, reading an int as true unless it is zero.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace Alrano.Utilities.Converters.Binding
{
  public class BoolNegationConverter : IValueConverter
  {
    #region IValueConverter Members

    public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
    {
      if ((targetType == typeof(bool)) ||
          (targetType == typeof(bool?)))
      {
        if (value is bool)
        {
          return (!((bool)value));
        }
        else if (value is int)
        {
          // Zero becomes true and any other int, such as 5, becomes false.
          return ((int)value) == 0;
        }
      }

      // Any other target type or value, including null, yields null.
      return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
    {
      if (value is bool)
      {
        if ((targetType == typeof(bool)) ||
          (targetType == typeof(bool?)))
        {
          return (!((bool)value));
        }
        else if ((targetType == typeof(int)) && (((bool)value) == true))
        {
          // Only true maps back to 0; false aimed at an int target falls through to null.
          return 0;
        }
      }

      return null;
    }

    #endregion
  }
}
