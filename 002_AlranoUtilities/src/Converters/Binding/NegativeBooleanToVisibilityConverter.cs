/*
 * Inverts a boolean for WPF binding: false gives Visible, while true gives Collapsed, or Hidden
 * when the parameter is a boxed true or UseHiddenInsteadOfCollapsed is set.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

namespace Alrano.Utilities.Converters.Binding
{
	public class NegativeBooleanToVisibilityConverter : IValueConverter
	{
		public bool UseHiddenInsteadOfCollapsed { get; set; }

		#region Implementation of IValueConverter

		public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			var converter = new BooleanToVisibilityConverter();
			// The standard converter maps true to Visible and anything else to Collapsed, so this
			// branch catches false and non-bool inputs.
			var visibilityState = (Visibility)converter.Convert(value, targetType, parameter, culture);
			if (visibilityState == Visibility.Collapsed || visibilityState == Visibility.Hidden)
			{
				return Visibility.Visible;
			}
			// Only a real bool parameter counts; the XAML string "True" fails this test.
			if (parameter is bool && (bool)parameter)
			{
				return Visibility.Hidden;
			}
			if (UseHiddenInsteadOfCollapsed)
			{
				return Visibility.Hidden;
			}
			return Visibility.Collapsed;
		}

		public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
