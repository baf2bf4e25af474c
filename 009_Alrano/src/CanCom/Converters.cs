using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Alrano.Utilities.Enums;

namespace Alrano.CanCom
{
    /// <summary>
    /// This converter takes in the a value from the new configurations control head selection as 
    /// a ControlHeadIdentifier and the old configuration cds values converted
    /// from the empty and popuated
    /// </summary>
    public class ControlHeadHasSlideSwitchToVisibilityMultiConverter : IMultiValueConverter
    {
        /// <summary>
        /// OneWay Binding: Bindining source to UI
        /// Determines whether or not the old configuration is the same 
        /// as the new configurations selected in the control head page.
        /// 
        /// If the new type is a Slide switch control head, and the old one was
        /// empty (aka not a slide switch) then the selector should not be visible
        /// values[0] = New configuations control head choice.
        /// values[1] = The old configuations visibility
        /// </summary>
        public object Convert(Object[] values, 
            Type targetType, 
            Object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Check if any values came back null
            for (int i = 0; i < values.Length; ++i)
            {
                // Until both bindings resolve, a value may be null or UnsetValue. Returning Hidden
                // then avoids an invalid cast.
                if ((values[i] == null) || (values[i] == DependencyProperty.UnsetValue))
                    return Visibility.Hidden;
            }

            // Convert new from control head type (if it is a slide switch)
            var newControlHead = (ControlHeadIdentifier)values[0];

            // Convert old to a visibility value
            var oldVisibility = (Visibility)values[1];


            // The switch is shown only when both are true: the new head is a 3 or 6 position slide
            // switch, and the older visibility was already Visible. Either one alone gives Hidden.
            if ((newControlHead == ControlHeadIdentifier.SlideSwitch3Position || newControlHead == ControlHeadIdentifier.SlideSwitch6Position) && oldVisibility == Visibility.Visible) 
                return Visibility.Visible;
            else
                return Visibility.Hidden;
        }

        /// <summary>
        /// Oneway only no reverse converter
        /// </summary>
        public Object[] ConvertBack(Object value, 
            Type[] targetTypes, 
            Object parameter, 
            System.Globalization.CultureInfo culture)
        {
            // The converter is one way only, so any binding that writes back through it throws
            // here.
            throw new NotImplementedException();
        }
    }


    /// <summary>
    /// Back Navigation Binding Converter
    /// </summary>
    public class BackNavigationConverter : IValueConverter
    {
        /// <summary>
        /// OneWayToSource Binding: UI to binded object
        /// Determine whether a current page is set
        /// </summary>
        public Object Convert(Object value,
            Type targetType,
            Object parameter,
            System.Globalization.CultureInfo culture)
        {
            // Check that value is not null
            if (value != null)
            {
                // Get the current page from the back button converter specified in the xaml
                var converterParameter = (String) parameter;

                // Get the currentnavigation page
                var currentPage = (CanComPage)value;

                // Returns false when there is no current page.
                if (currentPage == CanComPage.None)
                    return false;
                else
                    return true;
            }
            else
                return false;

        }

        /// <summary>
        /// Oneway only no reverse converter
        /// </summary>
        public Object ConvertBack(Object value,
            Type targetType,
            Object parameter,
            System.Globalization.CultureInfo culture)
        {
            // This converter is one way as well, so writing back through it throws.
            throw new NotImplementedException();
        }
    }
}
