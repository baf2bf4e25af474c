using System;
using System.Linq;
using System.Globalization;
using System.Windows.Data;


namespace Alrano.CanCom.State
{
	/// <summary>
	/// A converter that converts from a count index to a total press count.
	/// </summary>
	public class StateCountToTotalPressesConverter : IValueConverter {

	  /// <summary>
	  /// The value must be a boxed int; any other type makes the cast throw. The first state needs
	  /// no extra press, so the result is count minus one. For example, 3 states shows "2", and 1
	  /// state shows empty text.
	  /// </summary>
	  public object Convert(object value, Type targetType, object parameter, CultureInfo culture) {
         int totalPresses = (int)value;
         totalPresses--;
         
         if (totalPresses == 0)
            return string.Empty;

         return totalPresses.ToString(CultureInfo.CurrentCulture);
		}

	  public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) {
         string totalPresses = (string)value;
         
         // A null value or an empty string maps to 1 state. Any other text is parsed
         // and one is added back, so "2" gives 3. Non-numeric text makes int.Parse throw a
         // FormatException.
         if (totalPresses == null)
            return 1;

         if (string.IsNullOrEmpty(totalPresses))
            return 1;

         int count = 0;

         count = int.Parse(totalPresses);
         count++;

			return count;
		}
	}
}
