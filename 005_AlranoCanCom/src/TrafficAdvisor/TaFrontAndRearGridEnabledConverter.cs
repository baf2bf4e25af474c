/*
 * Converter that returns true when at least four lamps in the bound ImportLightbarOutput
 * collection are flagged for the requested traffic-advisor position. The position comes from the
 * converter parameter: "Rear", in any case, selects IsRearTA, and any other value selects
 * IsFrontTA. While CoreState.LightbarLocked is set, every flagged lamp counts; otherwise lamps
 * coloured Off are left out.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using Alrano.CanCom.Output;
using Alrano.Utilities.Converters.Binding;

namespace Alrano.CanCom.TrafficAdvisor
{
    public class TaFrontAndRearGridEnabledConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            ObservableCollection<ImportLightbarOutput> importLightbarOutputs = new ObservableCollection<ImportLightbarOutput>();
            string taPosition = String.Empty;
            IEnumerable<ImportLightbarOutput> query;

            // A null value or parameter yields false; the value must be an
            // ObservableCollection<ImportLightbarOutput>, because the as cast below gives null for
            // any other type.
            if(value == null || parameter == null)
                return false;

            importLightbarOutputs = value as ObservableCollection<ImportLightbarOutput>;
            taPosition = parameter.ToString();

            if (Alrano.CanCom.State.CoreState.LightbarLocked)
            {
                if (String.Equals(taPosition, "Rear", StringComparison.CurrentCultureIgnoreCase))
                {
                    query = from lamps in importLightbarOutputs where lamps.IsRearTA select lamps;
                    return query.Count() >= 4;
                }
                else
                {
                    query = from lamps in importLightbarOutputs where lamps.IsFrontTA select lamps;
                    return query.Count() >= 4;
                }
            }
            else
            {
                if (String.Equals(taPosition, "Rear", StringComparison.CurrentCultureIgnoreCase))
                {
                    // Example: six rear lamps with two set to Off count as four and return true,
                    // while three Off would leave three and return false.
                    query = from lamps in importLightbarOutputs where lamps.IsRearTA && lamps.Color.Color != AlranoColor.Colors.Off select lamps;
                    return query.Count() >= 4;
                }
                else
                {
                    query = from lamps in importLightbarOutputs where lamps.IsFrontTA && lamps.Color.Color != AlranoColor.Colors.Off select lamps;
                    return query.Count() >= 4;
                }
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
