using System;
using System.Globalization;
using System.Windows.Data;

namespace Alrano.Utilities.Converters.Binding
{
	/// <summary>
	/// Converter to convert a cruise light from the dgi file format to a percentage from 100 to 1
	/// </summary>
	public class CruiseIntensityConverter : IValueConverter
	{
		#region IValueConverter Members

		/// <summary>
		/// Convert the value
		/// </summary>
		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// Levels 1 to 16 map to falling percentages, with 1 the brightest. Any level outside
			// that range shows "1". A null value shows "80", the same text as level 4.
			if (value != null)
			{
				// The results are strings, not numbers.
				int val = System.Convert.ToInt32(value);
				switch (val)
				{
					case 1: return "100";
					case 2: return "93";
					case 3: return "86";
					case 4: return "80";
					case 5: return "74";
					case 6: return "68";
					case 7: return "62";
					case 8: return "54";
					case 9: return "46";
					case 10: return "39";
					case 11: return "33";
					case 12: return "27";
					case 13: return "21";
					case 14: return "15";
					case 15: return "8";
					case 16: return "1";
					default: return "1";
				}
			}
			return "80";
		}

		/// <summary>
		/// Convert the value back (Not Implemented)
		/// </summary>
		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
