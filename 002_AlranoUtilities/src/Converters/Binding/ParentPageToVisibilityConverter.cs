/*
 * Decides whether a named control is shown on the current parent page. The bound value is parsed
 * into a ParentPage, and the converter parameter names the control. Each known name is matched
 * against the set of pages it appears on, giving Visible or Hidden.
 */
using System;
using System.Windows.Data;
using Alrano.Utilities.Enums;
using System.Windows;

namespace Alrano.Utilities.Converters.Binding
{
    public class ParentPageToVisibilityConverter : IValueConverter
    {
        #region IValueConverter Members

        public object Convert(object values, Type targetType, object parameter,  System.Globalization.CultureInfo culture)
        {
            ParentPage currentParentPage;
            // The converter parameter is read with ToString, so a binding must supply it.
            string controlName= parameter.ToString();              

            if (values != null)
            {
                try
                {
                    // Parsing goes through the value's string form and ignores case, so a
                    // ParentPage value and a string such as "setpower" both work. Anything that
                    // fails to parse becomes ParentPage.None, which matches no branch below.
                    currentParentPage = (ParentPage)Enum.Parse(typeof(ParentPage), System.Convert.ToString(values), true);
                }
                catch (Exception)
                {
                    currentParentPage = ParentPage.None;
                } 

                // Intensity appears on two pages. For example, a value of SetCruise with the
                // parameter Intensity gives Visible.
                if(controlName=="Intensity")
                {
                    return currentParentPage == ParentPage.SetCruise || currentParentPage == ParentPage.SetPower ? Visibility.Visible : Visibility.Hidden;
                }
                else if(controlName == "CANTROL")
                {
                   return currentParentPage == ParentPage.OutputSimulatorWindow || currentParentPage == ParentPage.CANTROL ? Visibility.Visible : Visibility.Hidden;
                }
                else if (controlName == "SetPower")
                {
                    return currentParentPage == ParentPage.SetPower ? Visibility.Visible : Visibility.Hidden;
                }
                else if (controlName == "SetCruise")
                {
                    return currentParentPage == ParentPage.SetCruise ? Visibility.Visible : Visibility.Hidden;
                }
                else
                {
                    // Unknown control names stay Hidden, which still reserves layout space, unlike
                    // Collapsed.
                    return Visibility.Hidden;
                }
            }

            return Visibility.Hidden;
        }

        public object ConvertBack(object value, Type targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
        #endregion
    }
}
