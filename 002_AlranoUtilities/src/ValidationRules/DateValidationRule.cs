using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace Alrano.Utilities.ValidationRules
{
	/// <summary>
	/// Validation rule to ensure date is correct
	/// </summary>
	public class DateValidationRule : ValidationRule
	{
		#region Overridden methods

		/// <summary>
		/// Method to validate the date
		/// </summary>
		/// <param name="value">Date string to validate</param>
		/// <param name="cultureInfo">Culture info</param>
		public override ValidationResult Validate(object value, CultureInfo cultureInfo)
		{
			string dateValue = value as string;
			// Expects MM/DD/YYYY, with the allowed days depending on the month. February accepts
			// up to 29 in every year, so leap years are not checked.
			Regex reg = new Regex(@"^((((0[13578])|(1[02]))[/]((0[1-9])|([12][0-9])|(3[01])))|(((0[469])|(11))[/]((0[1-9])|([12][0-9])|(30)))|(02[/]((0[1-9])|([12][0-9]))))[/]\d{4}$");
			
			// An empty string counts as valid.
			if (0 != dateValue.Length)
			{
				if (!reg.IsMatch(dateValue))
				{
					return new ValidationResult(false, "Invalid date format.");
				}
				return new ValidationResult(true, null);
			}
			return new ValidationResult(true, null);
		}

		#endregion
	}
}
