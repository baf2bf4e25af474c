/*
 * Validates text as a number between Minimum and Maximum, both inclusive, parsed with the current
 * culture. Empty text counts as 0, so it passes only when 0 lies in range. A null or non-string
 * value, or unparsable text, throws inside the try and is reported as invalid with the exception
 * message.
 */
using System;
using System.Globalization;
using System.Windows.Controls;

namespace Alrano.Infrastructure.ValidationRules
{
    public class QuantityValidationRule : ValidationRule
    {
        public double Maximum { get; set; }
        public double Minimum { get; set; }

        public override ValidationResult Validate(object value, CultureInfo cultureInfo)
        {
            double returnValue = 0;
            try
            {
                if (((string)value).Length > 0)
                {
                    returnValue = Double.Parse((String)value);
                }
            }
            catch (Exception e)
            {
                return new ValidationResult(false, "Invalid quantity " + e.Message);
            }

            return new ValidationResult(returnValue >= Minimum && returnValue <= Maximum, null);
        }
    }
}
