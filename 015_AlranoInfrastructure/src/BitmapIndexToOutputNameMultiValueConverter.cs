/*
 * Binds a name and an index together through the shared OutputNames.Names list. Convert reads the
 * index from the second value. When the first value is non-empty text, Convert writes it into the
 * list at that index before returning the entry, so displaying a binding can change the list.
 * ConvertBack returns the edited name as the first value and its position in the list as the
 * second.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Globalization;

namespace Alrano.Infrastructure
{
    public class BitmapIndexToOutputNameMultiValueConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or unset sources, such as bindings not yet resolved, fall through to the
            // out-of-range text.
            if (values[0] != null && values[1] != null && values[0] != DependencyProperty.UnsetValue && values[1] != DependencyProperty.UnsetValue)
            {
                Int32 iIndex = System.Convert.ToInt32(values[1]);
                if (iIndex >= 0 && iIndex < OutputNames.Names.Count)
                {
                   // An empty name leaves the stored entry alone: index 3 with "" returns Names[3]
                   // unchanged.
                   if (values[0].ToString().Length > 0)
                   {
                        OutputNames.Names[iIndex] = values[0].ToString();
                    }

                    return OutputNames.Names[iIndex];
                }

                return "Out of range!";
            }

            return "Out of range!";
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            object[] v = new object[2];
            v[0] = value as object;
            // A name not yet in the list leaves the index unchanged; Convert then stores the new
            // name at that index.
            int index = OutputNames.Names.IndexOf(value.ToString());
            v[1] = index < 0 ? Binding.DoNothing : (byte)index;

            return v;
        }
    }
}
