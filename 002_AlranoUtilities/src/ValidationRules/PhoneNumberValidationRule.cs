/*
 * Accepts an empty string or a dashed ten-digit number whose first digit is 2 to 9, and rejects
 * any other text with a format message.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;

namespace Alrano.Utilities.ValidationRules
{
    public class PhoneNumberValidationRule : ValidationRule
    {
        public override ValidationResult Validate(Object value, CultureInfo cultureInfo)
        {
            String str = value as String;

            //phone number characters with dashes and area code.
            Regex phoneNumberRegex = new Regex("^[2-9]\\d{2}-\\d{3}-\\d{4}$");

            // Empty input passes, so the field can be left blank. The anchored pattern makes extra
            // characters, spaces or missing dashes fail.
            if (str.Length > 0)
            {
                if (!phoneNumberRegex.IsMatch(str))
                {
                    return new ValidationResult(false, "Invalid phone number format.");
                }

                return new ValidationResult(true, null);
            }
            
            return new ValidationResult(true, null);
        }
    }
}
