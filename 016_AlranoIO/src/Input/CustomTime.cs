/*
 * Pairs a display label with a stored integer for two fixed choice lists, hold times and update
 * times. Each list is built on the first read of its static property and then cached. GetHoldTime
 * and GetUpdateTime return the single entry whose Value matches, and throw when none or more than
 * one matches. ToString shows the value in hex beside the label.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alrano.IO.Properties;
using System.Collections.ObjectModel;

namespace Alrano.IO.Input
{
    public class CustomTime
    {
        public string Time { get; private set; }

        private static Collection<CustomTime> _holdTimes;

        public static Collection<CustomTime> HoldTimes
        {
            get
            {
                // The list is built once on the first read, and every later call returns that same
                // collection.
                if (_holdTimes == null)
                {
                    _holdTimes = InitializeHoldTimes();
                }

                return _holdTimes;
            }
        }

        private static Collection<CustomTime> _updateTimes;
        
        public static Collection<CustomTime> UpdateTimes
        {
            get
            {
                if (_updateTimes == null)
                {
                    _updateTimes = InitializeUpdateTimes();
                }

                return _updateTimes;
            }
        }

        public int Value { get; private set; }

        public CustomTime(string time, int value)
        {
            Time = time;
            Value = value;
        }

        /// <summary>
        /// Gets the appropriate CustomTime object for the HoldTime value provided. 
        /// Throws an ArgumentException if the HoldTime value is out of range.
        /// </summary>
        public static CustomTime GetHoldTime(int holdTime)
        {
            // Only exact matches count, so a value between entries, such as 11, finds nothing and
            // throws.
            IEnumerable<CustomTime> results = HoldTimes.Where(time => time.Value == holdTime);

            // Requiring exactly one match also rejects duplicate values. Count() and ElementAt
            // each enumerate the filter again.
            if (results.Count() != 1)
			{
				throw new ArgumentException(Strings.HoldTimeMessage);
			}

            return results.ElementAt(0);

        }

        /// <summary>
        /// Gets the appropriate CustomTime object for the UpdateTime value provided. 
        /// Throws an ArgumentException if the UpdateTime value is out of range.
        /// </summary>
        public static CustomTime GetUpdateTime(int updateTime)
        {
            // For example, 5 returns the "100 ms" entry, and 0 or 11 throws.
            IEnumerable<CustomTime> results = UpdateTimes.Where(time => time.Value == updateTime);

            if (results.Count() != 1)
            {
                throw new ArgumentException(Strings.UpdateTimeMessage);
            }

            return results.ElementAt(0);

        }

        /// <summary>
        /// Value counts in 100 ms steps: 15 is 1.5 sec, 600 is 1 min and 6000 is 10 min.
        /// </summary>
        private static Collection<CustomTime> InitializeHoldTimes()
        {
            return new Collection<CustomTime>()
            {
                new CustomTime("100 ms.", 1),
                new CustomTime("200 ms.", 2),
                new CustomTime("300 ms.", 3),
                new CustomTime("400 ms.", 4),
                new CustomTime("500 ms.", 5),
                new CustomTime("600 ms.", 6),
                new CustomTime("700 ms.", 7),
                new CustomTime("800 ms.", 8),
                new CustomTime("900 ms.", 9),
                new CustomTime("1 sec.", 10),
                new CustomTime("1.5 sec.", 15),
                new CustomTime("2 sec.", 20),
                new CustomTime("3 sec.", 30),
                new CustomTime("4 sec.", 40),
                new CustomTime("5 sec.", 50),
                new CustomTime("6 sec.", 60),
                new CustomTime("7 sec.", 70),
                new CustomTime("8 sec.", 80),
                new CustomTime("9 sec.", 90),
                new CustomTime("10 sec.", 100),
                new CustomTime("20 sec.", 200),
                new CustomTime("30 sec.", 300),
                new CustomTime("1 min.", 600),
                new CustomTime("2 min.", 1200),
                new CustomTime("3 min.", 1800),
                new CustomTime("4 min.", 2400),
                new CustomTime("5 min.", 3000),
                new CustomTime("10 min.", 6000)
            };
        }

        /// <summary>
        /// Here each unit is 20 ms, from 1 (20 ms) to 10 (200 ms).
        /// </summary>
        private static Collection<CustomTime> InitializeUpdateTimes()
        {
            return new Collection<CustomTime>()
            {
                new CustomTime("20 ms", 1),
                new CustomTime("40 ms", 2),
                new CustomTime("60 ms", 3),
                new CustomTime("80 ms", 4),
                new CustomTime("100 ms", 5),
                new CustomTime("120 ms", 6),
                new CustomTime("140 ms", 7),
                new CustomTime("160 ms", 8),
                new CustomTime("180 ms", 9),
                new CustomTime("200 ms", 10)
            };
        }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Time))
            {
                // For example, value 15 shows as "[0x0F] 1.5 sec.". Values above 255 take more
                // digits, so 6000 gives "[0x1770] 10 min.".
                return $"[0x{Value.ToString("X2")}] {Time}";
            }

            return this.GetType().ToString();
        }
    }
}
