/*
 * Maps PatternPhase members to angles in degrees as doubles for WPF bindings, and maps numbers
 * back to the enum. The two switches mirror each other, so any number other than the seven listed
 * multiples of 45 comes back as Phase0.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using Alrano.Utilities.Enums;

namespace Alrano.Utilities.Converters.Binding
{
	public class ValueToPatternPhaseConverter : IValueConverter
	{
		#region IValueConverter Members

		public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
		{
			var val = (PatternPhase)value;
			switch (val)
			{
				case PatternPhase.Phase45: return 45d;
				case PatternPhase.Phase90: return 90d;
				case PatternPhase.Phase135: return 135d;
				case PatternPhase.Phase180: return 180d;
				case PatternPhase.Phase225: return 225d;
				case PatternPhase.Phase270: return 270d;
				case PatternPhase.Phase315: return 315d;
				// Phase0 and any other member both give 0 degrees.
				default: return 0d;
			}
		}

		public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
		{
			// ToInt32 rounds a double first, so 44.6 becomes 45 and gives Phase45, while 100
			// matches no case and gives Phase0.
			var val = System.Convert.ToInt32(value);
			switch (val)
			{
				case 45: return PatternPhase.Phase45;
				case 90: return PatternPhase.Phase90;
				case 135: return PatternPhase.Phase135;
				case 180: return PatternPhase.Phase180;
				case 225: return PatternPhase.Phase225;
				case 270: return PatternPhase.Phase270;
				case 315: return PatternPhase.Phase315;
				default: return PatternPhase.Phase0;
			}
		}

		#endregion
	}
}
