/*
 * Validation contract that returns WPF's ValidationResult and passes the target object alongside
 * the value and culture.
 */
using System.Globalization;
using System.Windows.Controls;

namespace Alrano.Cantrol.Interfaces
{
	public interface IValidationRule
	{
		ValidationResult Validate(object value, object target, CultureInfo cultureInfo);
	}
}
