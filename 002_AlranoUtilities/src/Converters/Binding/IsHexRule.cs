/*
 * Validation rule that accepts any text passing the hex character check, with no limit on length.
 */
using System.Globalization;
using System.Windows.Controls;
using Alrano.Utilities.Decompiler;

namespace Alrano.Utilities.Converters.Binding
{
    public class IsHexRule : ValidationRule
    {
        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            // A value that is not a string makes this cast throw.
            string numericText = (string)value;
            if (numericText.IsNotHex())
                return new ValidationResult(false, string.Format(CultureInfo.CurrentCulture, "Value contains invalid hexadecimal characters"));

            else
                return ValidationResult.ValidResult;
        }
    }
}
