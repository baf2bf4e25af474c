/*
 * Analog input that derives trip objects from the inherited States list, one for each state after
 * the first. The constructor spreads trip points evenly across the 0–255 byte range, then listens
 * to States: additions append trip objects and other changes trim them. Average and Update copy
 * their values into the inherited HoldTime and DoubleClickTime before raising change
 * notifications.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Xml.Serialization;
using Alrano.CanCom.Input.Enums;

namespace Alrano.CanCom.Input
{
    [Serializable]
    public class AnalogInput : CoreInput
    {
        static AnalogInput() { }

        /// <summary>
        /// With no id given, the input uses 0xff.
        /// </summary>
        public AnalogInput() : this(0xff) { }

        public AnalogInput(byte id) : base(id)
        {
            TripObjects = new ObservableCollection<TripObject>();
            // TripObjects must exist before seeding, and the CollectionChanged handler is attached
            // afterwards so the seeding is not repeated by it.
            InitializeTripPoints();
            States.CollectionChanged += States_CollectionChanged;
            SwitchValues.InputMode = InputOperation.Analog;
            Update = 1;
            Average = 1;
        }

        private int _average;
        public int Average
        {
            get
            {
                return _average;
            }
            set
            {
                _average = value;
                HoldTime = Average;
                OnPropertyChanged("Average");
            }
        }

        public byte BitCount { get; set; }

        public ObservableCollection<TripObject> TripObjects { get; set; }

        private int _update;
        public int Update
        {
            get
            {
                return _update;
            }
            set
            {
                _update = value;
                DoubleClickTime = Update;
                OnPropertyChanged("Update");
            }
        }

        public void InitializeTripPoints()
        {
            if (States.Count == 0) { return; }

            // Example: 4 states give spacing 63, so trip points 63, 126 and 189, named after
            // states 1 to 3; more than 255 states give spacing 0.
            int tpSpacing = 255 / States.Count;
            int tpGapCounter = tpSpacing;
            for (int i = 0; i < States.Count - 1; i++)
			{
			    TripObjects.Add(new TripObject() 
                { 
                    TripPoint = (byte)tpGapCounter, 
                    Range = 10,
                    Name = States[i+1].Name
                });
                tpGapCounter += tpSpacing;
			}

        }

        private void States_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (States.Count == 0) { return; }

            int tpSpacing = 255 / States.Count;
            int tpGapCounter = tpSpacing;
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Only the missing trip objects are appended. Each one sits 2 past the previous
                // point plus its range, e.g. 189 with range 10 gives 201. Every object added in
                // one pass takes the name of the state at NewStartingIndex.
                for (int i = TripObjects.Count; i < States.Count - 1; i++)
                {
                    byte tp = 0;
                    if (TripObjects.Count > 0)
                    {
                        tp = (byte)(TripObjects[TripObjects.Count - 1].TripPoint + TripObjects[TripObjects.Count - 1].Range);
                        tp += 2;
                        // Byte arithmetic wraps: 250 plus range 10 becomes 4 and then 6, while 254
                        // plus 2 becomes 0. A result of exactly 255 is also set to 0.
                        if (tp >= 255) {tp = 0;}
                    }

                    TripObjects.Add(new TripObject()
                    {
                        TripPoint = tp,
                        Range = 0,
                        Name = States[e.NewStartingIndex].Name
                    });
                } 
            }
            else
            {
                // Any action other than Add trims trip objects from the end until there is one
                // fewer than the number of states.
                for (int i = TripObjects.Count; i > States.Count - 1 ; i--)
                {
                    TripObjects.Remove(TripObjects[TripObjects.Count - 1]);
                }
            }

            //if we had to wrap around, or if we had to add or subtract from the distribution
            if (TripObjects.Count > 0 && TripObjects[TripObjects.Count - 1].TripPoint == 0)
            {
                // Respacing uses the current state count. For example, 3 states with 2 trip
                // objects give 85 and 170. Range values are left unchanged.
                foreach (TripObject tp in TripObjects)
                {
                    tp.TripPoint = (byte)tpGapCounter;
                    tpGapCounter += tpSpacing;
                }
            }
        }

    }
}
