/*
 * Holds one analog trip point and its range as raw byte steps, shows both in volts, and clones
 * itself.
 */
using System;
using System.Globalization;

namespace Alrano.IO.Input
{
    public class TripPointObject : ICloneable
    {
        public byte Range { get; set; }

        public byte TripPoint { get; set; }

        public TripPointObject(byte tripPoint, byte range)
        {
            Range = range;
            TripPoint = tripPoint;
        }
		
        public override string ToString()
        {
            // Each step counts as 0.06, so trip point 127 with range 10 prints as 7.6 and 0.6. The
            // inner ToString calls use the current culture's decimal separator.
            double tripPointValues = TripPoint * 0.06;
            double rangeValues = Range * 0.06;
            return string.Format(CultureInfo.InvariantCulture, "TripPoint: {0}, Range: {1}", string.Format(CultureInfo.InvariantCulture, Math.Round(tripPointValues, 1).ToString()), string.Format(CultureInfo.InvariantCulture, Math.Round(rangeValues, 1).ToString()));
        }

		public object Clone()
		{
			// Both values are bytes, so the copy shares nothing with the source.
			return new TripPointObject(TripPoint, Range);
		}
	}
}
