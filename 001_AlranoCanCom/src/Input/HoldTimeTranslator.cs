/*
 * Holds a fixed table that links each hold time count to a control tick value and a display
 * string, with three static lookups between them. The display strings show HoldTime counting
 * tenths of a second: 15 reads "1.5 second timer" and 600 reads "1 minute timer". Each lookup
 * filters the shared table by exact equality and accepts a result only when exactly one row
 * matches. Any other result returns a fixed default.
 */
using System.Collections.ObjectModel;
using System.Linq;

namespace Alrano.CanCom.Input
{
    /// <summary>
    /// Represents a mapping of the CAN ID hold time duration and the CAN Com quantity control tick value with the display string.
    /// </summary>
    public class HoldTimeTranslator
    {
        public int HoldTime { get; set; }
        public double TickValue { get; set; }
        public string DisplayString { get; set; }

        /// <summary>
        /// This collection is built once at type initialization, and every lookup reads this one
        /// instance, so any edit to it changes what the lookups return.
        /// </summary>
        public static ObservableCollection<HoldTimeTranslator> HoldTimeTranslations =
            InitializeHoldTimeTranslations();

        /// <summary>
        /// Gets the initialize hold time translations.
        /// </summary>
        /// <returns>A collection of HoldTimeTranslator objects.</returns>
        public static ObservableCollection<HoldTimeTranslator> InitializeHoldTimeTranslations()
        {
            // HoldTime and TickValue are each unique across rows, which keeps the one-match rule
            // and the round trip working: hold time 15 gives tick 11, and tick 11 gives back 15.
            // Ticks rise by 0.8 over the first nine rows and by uneven steps after that.
            var holdTimeTranslator = new ObservableCollection<HoldTimeTranslator>
                {
            new HoldTimeTranslator{TickValue = 0.8, HoldTime = 1, DisplayString = "100 millisecond timer"},
            new HoldTimeTranslator{TickValue = 1.6, HoldTime = 2, DisplayString = "200 millisecond timer"},
            new HoldTimeTranslator{TickValue = 2.4, HoldTime = 3, DisplayString = "300 millisecond timer"},
            new HoldTimeTranslator{TickValue = 3.2, HoldTime = 4, DisplayString = "400 millisecond timer"},
            new HoldTimeTranslator{TickValue = 4, HoldTime = 5, DisplayString = "500 millisecond timer"},
            new HoldTimeTranslator{TickValue = 4.8, HoldTime = 6, DisplayString = "600 millisecond timer"},
            new HoldTimeTranslator{TickValue = 5.6, HoldTime = 7, DisplayString = "700 millisecond timer"},
            new HoldTimeTranslator{TickValue = 6.4, HoldTime = 8, DisplayString = "800 millisecond timer"},
            new HoldTimeTranslator{TickValue = 7.2, HoldTime = 9, DisplayString = "900 millisecond timer"},
            new HoldTimeTranslator{TickValue = 10.4, HoldTime = 10, DisplayString = "1 second timer"},
            new HoldTimeTranslator{TickValue = 11, HoldTime = 15, DisplayString = "1.5 second timer"},
            new HoldTimeTranslator{TickValue = 11.6, HoldTime = 20, DisplayString = "2 second timer"},
            new HoldTimeTranslator{TickValue = 12.8, HoldTime = 30, DisplayString = "3 second timer"},
            new HoldTimeTranslator{TickValue = 14, HoldTime = 40, DisplayString = "4 second timer"},
            new HoldTimeTranslator{TickValue = 15.2, HoldTime = 50, DisplayString = "5 second timer"},
            new HoldTimeTranslator{TickValue = 16.4, HoldTime = 60, DisplayString = "6 second timer"},
            new HoldTimeTranslator{TickValue = 17.6, HoldTime = 70, DisplayString = "7 second timer"},
            new HoldTimeTranslator{TickValue = 18.8, HoldTime = 80, DisplayString = "8 second timer"},
            new HoldTimeTranslator{TickValue = 20, HoldTime = 90, DisplayString = "9 second timer"},
            new HoldTimeTranslator{TickValue = 21.2, HoldTime = 100, DisplayString = "10 second timer"},
            new HoldTimeTranslator{TickValue = 22.7, HoldTime = 200, DisplayString = "20 second timer"},
            new HoldTimeTranslator{TickValue = 24.2, HoldTime = 300, DisplayString = "30 second timer"},
            new HoldTimeTranslator{TickValue = 28.7, HoldTime = 600, DisplayString = "1 minute timer"},
            new HoldTimeTranslator{TickValue = 29.7, HoldTime = 1200, DisplayString = "2 minute timer"},
            new HoldTimeTranslator{TickValue = 30.7, HoldTime = 1800, DisplayString = "3 minute timer"},
            new HoldTimeTranslator{TickValue = 31.7, HoldTime = 2400, DisplayString = "4 minute timer"},
            new HoldTimeTranslator{TickValue = 32.7, HoldTime = 3000, DisplayString = "5 minute timer"},
            new HoldTimeTranslator{TickValue = 35, HoldTime = 6000, DisplayString = "10 minute timer"}
                };

            return holdTimeTranslator;
        }

        public static string RetrieveHoldTimeStringValue(int holdTimeValue)
        {
            var holdTimeString =
                from holdTimeMatch in HoldTimeTranslations
                where holdTimeMatch.HoldTime == holdTimeValue
                select holdTimeMatch;

            // Count runs the deferred query once and ElementAt runs it again. Zero matches, or
            // several, return the error string.
            if (holdTimeString.Count() == 1)
            {
                return holdTimeString.ElementAt(0).DisplayString;
            }

            return "Hold Time Error";
        }

        public static double RetrieveHoldTimeTickValue(int holdTimeValue)
        {
            var holdTimeTickValue =
                from holdTimeMatch in HoldTimeTranslations
                where holdTimeMatch.HoldTime == holdTimeValue
                select holdTimeMatch;

            if (holdTimeTickValue.Count() == 1)
            {
                return holdTimeTickValue.ElementAt(0).TickValue;
            }

            // An unknown hold time yields 0.8, the tick of the 100 millisecond row.
            return 0.8;
        }

        /// <summary>
        /// Doubles are matched with exact ==, so only tick values stored in the table hit. For
        /// example, 11.5 or a computed 11.600000001 falls through to 1.
        /// </summary>
        public static int RetrieveHoldTimeValue(double tickValue)
        {
            var holdTimeValue =
                from holdTimeMatch in HoldTimeTranslations
                where holdTimeMatch.TickValue == tickValue
                select holdTimeMatch;

            if (holdTimeValue.Count() == 1)
            {
                return holdTimeValue.ElementAt(0).HoldTime;
            }

            // Hold time 1 is the 100 millisecond row, so both numeric fallbacks point at the same
            // entry.
            return 1;
        }
    }
}
