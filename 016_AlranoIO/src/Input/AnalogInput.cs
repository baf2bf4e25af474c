/*
 * Specializes CoreInput for analog mode and keeps a list of trip points in step with the States
 * collection. Average and Update are mirrored into the base HoldTime and DoubleClickTime. The
 * constructor builds the first trip points from the base's two default states and then subscribes
 * to States changes. From then on each added state appends a trip point above the last one, and
 * each removal drops the last one. Dispose unsubscribes.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using Alrano.IO.Enums;
using Alrano.IO.Properties;

namespace Alrano.IO.Input
{
	public class AnalogInput : CoreInput
    {
        private int _average;
		private int _update;

		/// <summary>
		/// Setting Average also overwrites HoldTime with the same value, so the two stay equal
		/// unless HoldTime is set directly afterwards.
		/// </summary>
		public int Average
		{
			get
			{
				return _average;
			}
			set
			{
				_average = value;

				HoldTime = value;
			}
		}
		
		public ObservableCollection<TripPointObject> TripPointObjects { get; private set; }

        /// <summary>
        /// Every set is copied into DoubleClickTime, the same way Average feeds HoldTime.
        /// </summary>
        public int Update
        {
            get
            {
                return _update;
            }
            set
            {
                _update = value;

                DoubleClickTime = value;
            }
        }

        public AnalogInput()
		{
			InputMode = InputMode.Analog;
			Average = 1;
			Update = 1;

			// This runs before the handler is attached, so the two default states build the list
			// directly instead of arriving as Add notifications.
			InitializeTripPointObjects();

			States.CollectionChanged += States_CollectionChanged;

		}

		/// <summary>
		/// Builds the trip points for the input states. The first trip point is at 127;
		/// each further middle state gets a trip point above it, stepping in 0.06 V units.
		/// </summary>
		public void InitializeTripPointObjects()
		{
			// With no states the list is not rebuilt and keeps its previous value, which is null
			// if it was never built.
			if (States.Count == 0)
			{
				return;
			}

			byte tripPoint = 10;
			const double tripPointIncrement = 0.1;

			// The first trip point is 127 with range 10. With two states or fewer, that single
			// entry is the whole list.
			TripPointObjects = new ObservableCollection<TripPointObject>
			{
				new TripPointObject((byte)127, tripPoint)
			};

			if (States.Count <= 2) { return; }

			// Trace: 10 * 0.06 + 0.1 = 0.7, so the first loop pass gives 127 + 0.7/0.06 ≈ 138.67,
			// which Convert.ToInt16 rounds to 139. The next passes give 140 and 142. The loop runs
			// States.Count - 2 times, once per middle state.
			double uiTripPoint = (tripPoint * 0.06) + tripPointIncrement;

			for (int x = 1; x < States.Count - 1; x++)
			{
				var tripPointVal = System.Convert.ToInt16(127 + (uiTripPoint / 0.06));

				// A value above 255 cannot fit the byte cast, so the build throws instead. Entries
				// added before that point stay in the list.
				if (tripPointVal > 255)
				{
					throw new ArgumentException(Strings.InvalidTripPointMessage, new ArgumentException(Strings.TripPointErrorMessage));
				}

				TripPointObjects.Add(new TripPointObject((byte)tripPointVal, 0));

				uiTripPoint = uiTripPoint + tripPointIncrement;

			}

		}


        //maintains visual representation of TripPointObject as user adds or removes analog states.
        private void States_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
			// Any removal, whichever state went, drops the last trip point, so the list always
			// shrinks from the top.
			if (e.Action == NotifyCollectionChangedAction.Remove)
			{
                if (TripPointObjects.Count > 0)
				{
					TripPointObjects.RemoveAt(TripPointObjects.Count - 1);
				}
				return;
			}

            // Only Add extends the list. Replace, Move and Reset notifications are ignored.
            if (e.Action != NotifyCollectionChangedAction.Add) { return; }


            if (TripPointObjects.Count == 0)
            {
				//this exception cannot be user fixed but should not technically occur.
                throw new ArgumentException(Strings.TripPointCollectionEmptyErrorMessage);
            }

			// The new point is the last TripPoint plus the last Range plus 1.6667. For example,
			// 127 + 10 + 1.67 = 138.67, which Convert.ToByte rounds to 139.
			const double tripPointIncrement = 1.6666666666666667;

			double tripPoint = Convert.ToDouble(TripPointObjects[TripPointObjects.Count - 1].TripPoint);
			double tripPointRange = Convert.ToDouble(TripPointObjects[TripPointObjects.Count - 1].Range);

			var calculatedTripPoint = tripPoint + tripPointRange + tripPointIncrement;

			// Checking first reports an over-range result as ArgumentOutOfRangeException rather
			// than the overflow Convert.ToByte would raise.
			if (calculatedTripPoint > 255)
            {
				throw new ArgumentOutOfRangeException(Strings.InvalidTripPointMessage, new ArgumentException(Strings.TripPointErrorMessage));
            }

			var tripPointValue = System.Convert.ToByte(calculatedTripPoint);

            TripPointObjects.Add(new TripPointObject(tripPointValue, 0));
        }

		protected override void Dispose(bool disposing)
		{
			// Detaches the handler attached in the constructor before the base disposal runs.
			States.CollectionChanged -= States_CollectionChanged;

			base.Dispose(disposing);
		}
    }
}
