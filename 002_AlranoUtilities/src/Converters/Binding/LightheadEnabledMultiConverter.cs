using System;
using System.Globalization;
using System.Windows.Data;
using Alrano.Utilities.Enums;

namespace Alrano.Utilities.Converters.Binding
{
	/// <summary>
	/// Determine if a lighthead should be enabled on the GUI
	/// </summary>
	public class LightheadEnabledMultiConverter : IMultiValueConverter
	{
		#region Implementation of IMultiValueConverter

		/// <summary>
		/// Expects four values: colour, front flag, rear flag and page name. A null first or last
		/// value, or a non-bool flag, leaves the lighthead enabled.
		/// </summary>
		public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
		{
			// If any of the binding values are missing, return enabled (true)
			if (values[0] != null && values[1] is bool? && values[2] is bool? && values[3] != null)
			{
				// Type of lighthead color
				AlranoColor.Colors type = ((AlranoColor)values[0]).Color;

				// Determines if the front lighthead is enabled to be configured
				bool frontEnabled = (bool)values[1];

				// Determines if the rear lighthead is enabled to be configured
				bool rearEnabled = (bool)values[2];

				// Parent page of the configuration screen
				ParentPage parentPage;
				try
				{
					// The parse ignores case. An unknown name falls back to None, and the switch
					// treats None as enabled.
					parentPage = (ParentPage)Enum.Parse(typeof(ParentPage), System.Convert.ToString(values[3]), true);
				}
				catch (Exception)
				{
					parentPage = ParentPage.None;
				}

				// If type is none, return disabled (false)
				if (type == AlranoColor.Colors.None)
					return false;

				// Determine enabled state by looking at the parent screen
				// Screens not defined return lightheads as enabled
				switch (parentPage)
				{
					case ParentPage.ChooseLampsFront:
						return frontEnabled;
					case ParentPage.ChooseLampsRear:
						return rearEnabled;
					default:
						return true;
				}
			}
			return true;
		}

		public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
		{
			throw new NotImplementedException();
		}

		#endregion
	}
}
