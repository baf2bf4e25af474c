/*
 * Wraps a trip point object whose TripPoint and Range are byte step counts, and exposes its window
 * as upper and lower edges at 0.06 per step. The constructor derives both edges from the object.
 * Setting either edge recomputes Range and TripPoint and writes them back into the object.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Alrano.Cantrol.Properties;
using Alrano.Core.ViewModel;
using Alrano.IO.Input;

namespace Alrano.Cantrol.ViewModel
{
	#region TripPointObjectViewModel

	public class TripPointObjectViewModel : ViewModelBase
	{
		#region Fields

		TripPointObject _tripPointObject;
		IEnumerable<double> _lowerBounds;
		/// <summary>
		/// Both edge fields hold scaled values, which are steps times 0.06, not step counts.
		/// </summary>
		double _lowerTripPoint;
		IEnumerable<double> _upperBounds;
		double _upperTripPoint;

		#endregion

		#region Properties

		public IEnumerable<double> LowerBounds
		{
			get
			{
				return _lowerBounds;
			}
			internal set
			{
				if (value == _lowerBounds)
				{
					return;
				}

				_lowerBounds = value;
				OnPropertyChanged("LowerBounds");
			}
		}

		public double LowerTripPoint
		{
			get
			{
				return _lowerTripPoint;
			}
			set
			{
				if (value == _lowerTripPoint)
				{
					return;
				}

				_lowerTripPoint = value;
				// Range is half the span between the edges in steps, and the byte cast drops any
				// fraction, so part of a step can be lost.
				Range = (byte)(((_upperTripPoint - _lowerTripPoint) / 2) / .06);
				// TripPoint becomes lower/0.06 + Range, counted up from the edge that was just
				// set, rather than an average of both edges.
				TripPoint = (byte)(((_lowerTripPoint + (Range * .06)) / .06));

				if (TripPoint > byte.MaxValue)
				{
					throw new ArgumentOutOfRangeException(Strings.TripPointObjectParameter);
				}
				OnPropertyChanged("LowerTripPoint");
			}
		}

		public string Name
		{
			get;
			set;
		}

		/// <summary>
		/// Range and TripPoint read and write the wrapped object directly and raise no property
		/// change themselves.
		/// </summary>
		public byte Range
		{
			get
			{
				return _tripPointObject.Range;
			}
			set
			{
				if (value == _tripPointObject.Range)
				{
					return;
				}
				_tripPointObject.Range = value;
			}
		}

		public byte TripPoint
		{
			get
			{
				return _tripPointObject.TripPoint;
			}
			set
			{
				if (value == _tripPointObject.TripPoint)
				{
					return;
				}
				_tripPointObject.TripPoint = value;
			}

		}

		public IEnumerable<double> UpperBounds
		{
			get
			{
				return _upperBounds;
			}
			internal set
			{
				if (value == _upperBounds)
				{
					return;
				}

				_upperBounds = value;
				OnPropertyChanged("UpperBounds");
			}
		}

		public double UpperTripPoint
		{
			get
			{
				return _upperTripPoint;
			}
			set
			{
				if (value == _upperTripPoint)
				{
					return;
				}

				_upperTripPoint = value;
				Range = (byte)(((_upperTripPoint - _lowerTripPoint) / 2) / .06);
				// Mirrors the lower edge: TripPoint becomes upper/0.06 minus Range, counted down
				// from the edge that was just set.
				TripPoint = (byte)(((_upperTripPoint - (Range * .06)) / .06));

				if (TripPoint > byte.MaxValue)
				{
					throw new ArgumentOutOfRangeException(Strings.TripPointObjectParameter);
				}
				OnPropertyChanged("UpperTripPoint");
			}
		}

		#endregion

		#region Constructors

		public TripPointObjectViewModel(TripPointObject tripPointObject)
		{
			if (tripPointObject == null)
			{
			  throw new ArgumentNullException(Strings.TripPointObjectParameter);  
			}
			_tripPointObject = tripPointObject;

			Name = "OFF";
			// With TripPoint 50 and Range 10, the upper edge is 60 × 0.06 = 3.6 and the lower edge
			// is 40 × 0.06 = 2.4, each rounded to one decimal. The fields are assigned directly,
			// so no recomputation runs.
			_upperTripPoint = Math.Round((_tripPointObject.TripPoint + _tripPointObject.Range) * .06, 1);
			_lowerTripPoint = Math.Round((_tripPointObject.TripPoint - _tripPointObject.Range) * .06, 1);
		}

		#endregion

		#region Methods

		public override string ToString()
		{
			// Prints the centre and half-width in scaled units rounded to one decimal, so
			// TripPoint 50 with Range 10 gives "TripPoint: 3, Range: 0.6".
			return String.Format(CultureInfo.InvariantCulture, "TripPoint: {0}, Range: {1}",
				String.Format(CultureInfo.InvariantCulture, Math.Round(_tripPointObject.TripPoint*.06,1).ToString(CultureInfo.InvariantCulture)),
				String.Format(CultureInfo.InvariantCulture, Math.Round(_tripPointObject.Range*.06,1).ToString(CultureInfo.InvariantCulture)));
		}

		#endregion
	}

	#endregion
}
