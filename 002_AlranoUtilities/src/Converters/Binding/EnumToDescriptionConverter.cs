/*
 * Maps enum members to the text of their DescriptionAttribute and back, both for bindings and for
 * listing an enum's members as display strings. The enum is set through Type, from XAML or the
 * constructor, and both conversion directions and Descriptions read it. Every lookup uses
 * reflection on the enum's public fields. When a field has no description, the member name is used
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Reflection;
using System.Windows.Data;
using System.Windows.Markup;

namespace Alrano.Utilities.Converters.Binding
{
    [ContentProperty("Descriptions")]
    public class EnumToDescriptionConverter : IValueConverter
    {
        #region Constructors

        public EnumToDescriptionConverter()
        {
        }

        /// <summary>
        /// A null or non-enum type is ignored here, which leaves Type unset instead of throwing as
        /// the setter would.
        /// </summary>
        public EnumToDescriptionConverter(Type type)
        {
            if (type != null && type.IsEnum)
                Type = type;
        }
        #endregion

        private Type _type;
        public Type Type
        {
            get { return _type; }
            set
            {
                if (!value.IsEnum)
                    throw new ArgumentException("parameter is not an Enumermated type", "value");
                _type = value;
            }
        }

        /// <summary>
        /// Rebuilt on every read, in the order Enum.GetValues returns, which is sorted by
        /// underlying value. Each entry is the member's description or, when it has none, its name.
        /// With no Type set the list is empty.
        /// </summary>
        public ReadOnlyCollection<string> Descriptions
        {
            get
            {
                if (Type == null)
                {
                    List<string> empty = new List<string>();
                    return new ReadOnlyCollection<string>(empty);
                }

                Array values = Enum.GetValues(Type);

                List<string> descriptions = new List<string>();
                if (values.Length > 0)
                {
                    for (int i = 0; i < values.Length; i++)
                    {
                        FieldInfo fieldInfo = values.GetValue(i).GetType().GetField(values.GetValue(i).ToString());

                        DescriptionAttribute[] attributes = (DescriptionAttribute[])fieldInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
                        descriptions.Add(attributes.Length > 0 ? attributes[0].Description : values.GetValue(i).ToString());
                    }
                }
                return new ReadOnlyCollection<string>(descriptions);
            }
        }

        public static string GetEnumDescription(Enum value)
        {
            if (value == null)
                return string.Empty;

            FieldInfo fi = value.GetType().GetField(value.ToString());
            // No field matches when the value is not a single named member, such as a combined
            // flags value or a cast number, so its ToString text is returned.
            if (fi == null)
                return value.ToString();

            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes.Length > 0)
                return attributes[0].Description;
            else
                return value.ToString();
        }

        public static string GetEnumDescription(Type value, string name)
        {
            if (value == null)
                return string.Empty;

            // Convert passes a member name here, and a name that matches no field is returned
            // unchanged.
            FieldInfo fi = value.GetField(name);
            if (fi == null)
                return name;

            DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

            if (attributes.Length > 0)
                return attributes[0].Description;
            else
                return name;
        }

        public static object GetEnumValue(Type value, string description)
        {
            if (value == null)
                return null;

            // Fields are checked in declaration order, first by description and then by name, so
            // the first field whose description or name equals the text wins. GetValue reads a
            // static field, so its argument has no effect. When nothing matches, the input string
            // itself is returned, not an enum value.
            FieldInfo[] fis = value.GetFields();

            foreach (FieldInfo fi in fis)
            {
                DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

                if (attributes.Length > 0 && attributes[0].Description == description)
                    return fi.GetValue(fi.Name);
                else if (fi.Name == description)
                    return fi.GetValue(fi.Name);
            }

            return description;
        }

        #region IValueConverter Members

        object IValueConverter.Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Looks up the bound value through its ToString text, so the value must print as a
            // member name for its description to be found.
            return GetEnumDescription(Type, value.ToString());
        }

        object IValueConverter.ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Yields the member whose description or name equals the text, or the text itself when
            // none does.
            return GetEnumValue(Type, value.ToString());
        }

        private object Convert(object value, object parameter)
        {
            if (parameter == null)
                return value;

            ConvertBackType type = (ConvertBackType)Enum.Parse(typeof(ConvertBackType), parameter.ToString());
            switch (type)
            {               
                case ConvertBackType.Enum:
                    return GetEnumValue(Type, value.ToString());
                case ConvertBackType.Int:
                    return value;
                case ConvertBackType.String:
                    return GetEnumDescription(Type, value.ToString());
                default:
                    return GetEnumValue(Type, value.ToString());
            }
        }

        #endregion IValueConverter Members
    }
}
