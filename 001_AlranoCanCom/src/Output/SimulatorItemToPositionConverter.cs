/*
 * Converts a simulator element into one coordinate of its on-screen position, for one-way
 * bindings. The element's DataContext decides which entry in SimulatorItemsPositions is read: a
 * single CoreOutput looks up its own slot, while collections of CoreOutput or ImportLightbarOutput
 * use the fixed traffic advisor or lightbar position.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using Alrano.CanCom.Output.Enums;
using Alrano.Infrastructure;
using Point = System.Drawing.Point;

namespace Alrano.CanCom.Output
{
    public class SimulatorItemToPositionConverter:IValueConverter
    {
        #region Implementation of IValueConverter

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            if (value != null)
            {
                var itemType = PositionedItemType.None;
                var val = value as FrameworkElement;
                var output = val.DataContext as CoreOutput;
                // A collection of CoreOutput is treated as the traffic advisor item below,
                // whatever the variable name suggests.
                var sirenSequences = val.DataContext as ObservableCollection<CoreOutput>;
                var lightbarOutputs = val.DataContext as ObservableCollection<ImportLightbarOutput>;

              

                if (output != null)
                    itemType = PositionedItemType.Output;

                if (sirenSequences != null)
                    itemType = PositionedItemType.TrafficAdvisor;

                if (lightbarOutputs != null)
                    itemType = PositionedItemType.Lightbar;


                // A null value or a DataContext of any other type yields 0, placing the element at
                // the origin.
                if (itemType == PositionedItemType.None)
                    return 0d;

                // The converter parameter "X" selects the horizontal coordinate; any other
                // parameter text selects Y.
                bool horizontal = parameter.ToString().Equals("X");

                switch (itemType)
                {
                    case PositionedItemType.Output:
                        #region Output

                        // BitmapIndex indexes OutputPositions, so each output takes its coordinate
                        // from its own slot; the integer coordinate is widened to double for the
                        // binding target.
                        return (double)(horizontal ? SimulatorItemsPositions.OutputPositions[output.BitmapIndex].X : SimulatorItemsPositions.OutputPositions[output.BitmapIndex].Y);

                        #endregion
                    case PositionedItemType.Lightbar:
                        #region Lightbar

                        return (double)(horizontal ? SimulatorItemsPositions.LightbarPosition.X : SimulatorItemsPositions.LightbarPosition.Y);

                        #endregion
                    case PositionedItemType.TrafficAdvisor:
                        #region Traffic Advisor

                        return (double)(horizontal ? SimulatorItemsPositions.TrafficAdvisorPosition.X : SimulatorItemsPositions.TrafficAdvisorPosition.Y);

                    #endregion
                }
            }

            return 0d;
        }

        /// <summary>
        /// Positions cannot be mapped back to items, so only one-way bindings are supported.
        /// </summary>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}
