/*
 * Validation rule that accepts text only when it passes the hex character check and is one or two
 * characters long, so it fits in a single byte.
 */
using System.Globalization;
using System.Windows.Controls;
using Alrano.Utilities.Decompiler;

namespace Alrano.Utilities.Converters.Binding
{
    public class HexRangeRule : ValidationRule
    {

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            string numericText = (string)value;
            // The character check runs first, so "G" gets the invalid-character message rather
            // than the length one.
            if (numericText.IsNotHex())
                return new ValidationResult(false, string.Format(CultureInfo.CurrentCulture, "Value contains invalid hexadecimal characters"));

            else if (numericText.Length > 2 || numericText.Length <= 0)
                return new ValidationResult(false, string.Format(CultureInfo.CurrentCulture, "Value must be a single byte"));
            else
                return ValidationResult.ValidResult;
        }
    }
}
