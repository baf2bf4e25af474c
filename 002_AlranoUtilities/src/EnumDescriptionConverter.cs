using System;
using System.ComponentModel;
using System.Globalization;
using System.Reflection;

namespace Alrano.Utilities
{
	/// <summary>
	/// A TypeConverter class that can be used to convert an
	/// Enum, or compatible object, to a new type.
	/// </summary>
	public class EnumDescriptionConverter : EnumConverter
	{
		/// <summary>
		/// Use this to convert an Enum value to the assigned
         /// Description string.
		/// </summary>
		/// <param name="value">The Enum to retrieve the Description
         /// for.</param>
		/// <returns>If a [Description] has been specified, the
		/// content will be returned; else Enum.ToString() will
		/// be returned.</returns>
		public static string GetEnumDescription(Enum value)
		{
            if (value == null)
                return string.Empty;

			// A value with no named member, such as an undefined number or a combined flags value,
			// prints as digits or a list, finds no field and falls back to ToString.
			FieldInfo fi = value.GetType().GetField(value.ToString());
            if (fi == null)
                return value.ToString();

			// Only the first Description is used, and inherited attributes are not searched.
			DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

			return ((attributes.Length > 0) ? attributes[0].Description : value.ToString());
		}
		
		/// <summary>
		///  Use this to get the assigned Description string
         ///  for all values in an Enum.
		/// </summary>
		/// <param name="values">The array of values for
         /// Enumeration.</param>
		/// <returns>A string array of all Description values.</returns>
		public static string[] GetEnumDescriptions(Array values)
		{
            // Null gives an empty array. Otherwise the result has one entry per input value, in
            // input order.
            if (values == null)
                return new string[] { };

            string[] arStr = new string[values.Length];

            // Is there an Enum?
            if (values.Length > 0)
            {
                // Iterate on every value in the Enum.
                for (int i = 0; i < values.Length; ++i)
                {
                    FieldInfo fi = values.GetValue(i).GetType().GetField(values.GetValue(i).ToString());
                    if (fi == null)
                    {
                        arStr[i] = values.GetValue(i).ToString();
                        continue;
                    }
                    DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

                    arStr[i] = (attributes.Length > 0) ? attributes[0].Description : values.GetValue(i).ToString();
                }
            }

            return arStr;
		}
		
		/// <summary>
		/// Use this to get the [Description] string
         /// for all values in an Enum.
		/// </summary>
		/// <param name="type">The Enum to retrieve the Description
         /// list for.</param>
		/// <returns>Returns an empty string array if 'type' is
         /// null or empty.</returns>
		public static string[] GetEnumDescriptions(Type type)
		{
            if (type == null)
                return new string[] {};

			// Enum.GetValues throws ArgumentException for a non-enum type, and orders values by
			// unsigned magnitude rather than declaration order.
			Array values = Enum.GetValues(type);
            string[] arStr = new string[values.Length];

            // Is there an Enum?
            if (values.Length > 0)
            {
                // Iterate on every value in the Enum.
                for (int i = 0; i < values.Length; ++i)
                {
                    FieldInfo fi = values.GetValue(i).GetType().GetField(values.GetValue(i).ToString());
                    DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);
                    
                    arStr[i] = (attributes.Length > 0) ? attributes[0].Description : values.GetValue(i).ToString();
                }
            }
            
            return arStr;
		}

		/// <summary>
		/// Use this to convert an Enum type and name to the assigned Description
        /// string.
		/// </summary>
		/// <param name="value">The Enum to retrieve the Description for.</param>
		/// <param name="name">The string name of the Enum value.</param>
		/// <returns>If a [Description] has been specified, the content will be
		/// returned; else 'name' will be returned.</returns>
		public static string GetEnumDescription(Type value, string name)
		{
            if (value == null)
                return string.Empty;

            // The name lookup is case-sensitive and public-only. An unknown name is returned
            // unchanged.
            FieldInfo fi = value.GetField(name);
            if (fi == null)
                return name;

			DescriptionAttribute[] attributes = (DescriptionAttribute[])fi.GetCustomAttributes(typeof(DescriptionAttribute), false);

			return ((attributes.Length > 0) ? attributes[0].Description : name);
		}

		/// <summary>
		/// Use this to retrieve a Enumeration from its assigned Description value.
		/// </summary>
		/// <param name="value">The Enum type to enumerate.</param>
		/// <param name="description">The Description string to find.</param>
		/// <returns>Returns the Enum value that matches; 'null' if 'value' is
        /// nulll; else returns 'description'.</returns>
		public static object GetEnumValue(Type value, string description)
		{
            if (value == null)
                return null;

			FieldInfo[] fis = value.GetFields();

            foreach (FieldInfo f in fis)
            {
                DescriptionAttribute[] attributes = (DescriptionAttribute[])f.GetCustomAttributes(typeof(DescriptionAttribute), false);
                
                // The first field whose description or name matches wins, and the description is
                // tried before the name. Both comparisons are ordinal and case-sensitive.
                if (attributes.Length > 0 && attributes[0].Description == description)
                {
                    // For a static field the GetValue argument is ignored, so this returns the
                    // boxed enum member.
                    return f.GetValue(f.Name);
                }
                else if (f.Name == description)
                {
                    return f.GetValue(f.Name);
                }

            }

			// When nothing matches, the input string itself is returned, so callers may get a
			// string instead of an enum value.
			return description;
		}

		#region Instance
		
		Type myVal;
		/// <summary>
		/// Initializes a new instance for the given Enum type.
		/// </summary>
        /// <param name="type">The Enum type that is used for conversion.</param>
		public EnumDescriptionConverter(Type type) : base(type)
		{
			myVal = type;
		}

		/// <summary>
		/// Use this to convert a enum value to another type; in this case, it converts
		/// the Enumeration to a string, based on the [Description].
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType) 
		{
			// An Enum becomes its description, and a string is taken as a member name of myVal.
			// Other cases go to EnumConverter.
			string valueString = value as string;
			Enum valueEnum = value as Enum;
			
			//值转换为描述
			if( valueEnum != null && destinationType == typeof(string) )
				return GetEnumDescription(valueEnum);

			// 字符串转换为描述
			if( valueString != null && destinationType == typeof(string) )
				return GetEnumDescription(myVal, valueString);

            return base.ConvertTo(context, culture, value, destinationType);
		}

        /// <summary>
        /// Converts from the assigned Description to the actual Enum value.
        /// </summary>
		public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value) 
		{
			string valueString = value as string;
			Enum valueEnum = value as Enum;

            // Strings go through GetEnumValue, so unmatched text comes back unchanged instead of
            // reaching the base converter.
            if (valueString != null)
            {
                return GetEnumValue(myVal, valueString);
            }

            // An Enum passed in comes back as its description string, not as an enum.
            if (valueEnum != null)
                return GetEnumDescription(valueEnum);

			return base.ConvertFrom(context, culture, value);
		}

		#endregion
	}	
}
