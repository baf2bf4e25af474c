/*
 * Validates bound text first against a character set chosen by TextType, and then against the
 * MinLength to MaxLength range. InputType names the field in each error message.
 */
using System;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Windows.Controls;

using Alrano.Utilities.Enums;

namespace Alrano.Utilities.ValidationRules
{
    public class TextLengthAndTypeValidationRule : ValidationRule
    {
        #region Properties

        public int MinLength { get; set; }
        public int MaxLength { get; set; }
        public String InputType { get; set; }
        public TextType TextType { get; set; }

        #endregion

        #region Methods
        /// <summary>
        /// Assigned on every Validate call before it is read, so no result carries over from one
        /// call to the next.
        /// </summary>
        private bool _textTypePassed;
        public override ValidationResult Validate(Object value, CultureInfo cultureInfo)
        {
            String str = value as String;

            //alpha characters with spaces.
            Regex alphaRegex = new Regex("^[a-zA-Z\\s]+$");
            //numeric characters with spaces.
            Regex numericRegex = new Regex("^[0-9\\s]+$");
            //alpha-numeric characters with spaces.
            Regex alphaNumericRegex = new Regex("^[a-zA-Z0-9\\s]+$");
            //hexadecimal characters with spaces.
            Regex hexadecimalRegex = new Regex("^[a-fA-F0-9\\s]+$");

            // Empty text skips the character check, so it fails only when MinLength is above 0.
            if (str.Length > 0)
            {
                switch (TextType)
                {
                    case TextType.Alpha:
                        _textTypePassed = alphaRegex.IsMatch(str);
                        break;
                    case TextType.Numeric:
                        _textTypePassed = numericRegex.IsMatch(str);
                        break;
                    case TextType.AlphaNumeric:
                        _textTypePassed = alphaNumericRegex.IsMatch(str);
                        break;
                    case TextType.HexaDecimal:
                        _textTypePassed = hexadecimalRegex.IsMatch(str);
                        break;
                    // Any TextType not listed here passes the character check.
                    default:
                        _textTypePassed = true;
                        break;
                }
            }
            else
            {
                _textTypePassed = true;
            }

            if (_textTypePassed)
            {
                // Both bounds are inclusive. With MinLength and MaxLength both 4, text of 3 or 5
                // characters gets "must be 4 characters."; with bounds of 2 and 8, the range
                // message is used instead.
                if (str.Length < MinLength || str.Length > MaxLength)
                {
                    return new ValidationResult(false,
                        MinLength == MaxLength ? InputType + " must be " + MinLength + " characters." :
                        InputType + " must be within the range of " + MinLength + " and " + MaxLength + " characters.");
                }
                else
                {
                    return new ValidationResult(true, null);
                }
            }
            else
            {
                // The message uses the member name in lower case, so AlphaNumeric reads as
                // "alphanumeric" and HexaDecimal as "hexadecimal".
                return new ValidationResult(false, InputType + " must be " + TextType.ToString().ToLower());
            }
        }

        #endregion
    }
}
