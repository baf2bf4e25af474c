using System;
using Alrano.Utilities;

namespace Alrano.WPF
{
    /// <summary>
    /// Description lookups of enum values, through the [Description] attributes
    /// (<see cref="EnumDescriptionConverter"/>).
    /// </summary>
    public static class EnumHelper
    {
        /// <summary>
        /// The [Description] of the value, or its name when it has none.
        /// </summary>
        public static string GetDescription(this Enum value)
        {
            return EnumDescriptionConverter.GetEnumDescription(value);
        }

        /// <summary>
        /// The member of the enum type whose description or name is given; the text itself when
        /// none matches.
        /// </summary>
        public static object GetEnumValue(Type value, string description)
        {
            return EnumDescriptionConverter.GetEnumValue(value, description);
        }
    }
}
