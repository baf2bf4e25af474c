/*
 * Models a trip point as a centre byte value with a symmetric band, plus upper and lower trip
 * points derived from it. Setting the centre or the range recomputes the upper and lower points.
 * Setting the upper or lower point instead derives a new range and centre from the two edges. The
 * four maximum and minimum values are plain bounds with change notification, defaulting to 0 and
 * 255.
 */
using System;
using System.ComponentModel;
using System.Windows;

namespace Alrano.CanCom.Input {
    public class TripObject : DependencyObject, INotifyPropertyChanged {
        #region Public Events
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
        #region Public Properties

        public string Name { get; set; }

        public byte TripPoint
        {
            get { return _tripPoint; }
            // Example: with a range of 10, a centre of 100 gives an upper point of 110 and a lower
            // point of 90.
            set
            {
                _tripPoint = value;
                UpdateUpperLowerTripPoints();
                OnPropertyChanged("TripPoint");
            }
        }

        public byte Range
        {
            get { return range; }
            set
            {
                range = value;
                UpdateUpperLowerTripPoints();
            }
        }

        public double UpperTripPoint
        {
            get { return upperTripPoint; }
            // Only the range and centre are rederived, and the lower point is kept. From 90/110,
            // setting the upper point to 121 gives range (121 - 90) / 2 = 15.5, truncated to 15 by
            // the byte cast, and a centre of 121 - 15 = 106.
            set
            {
                upperTripPoint = value;
                range = (byte) ((upperTripPoint - lowerTripPoint)/2);
                _tripPoint = (byte) (upperTripPoint - Range);
                OnPropertyChanged("UpperTripPoint");
                OnPropertyChanged("TripPoint");
            }
        }

        public double LowerTripPoint
        {
            get { return lowerTripPoint; }
            set
            {
                // Mirrors the upper setter. From 90/110, setting the lower point to 80 gives range
                // 15 and a centre of 80 + 15 = 95.
                lowerTripPoint = value;
                range = (byte)((upperTripPoint - lowerTripPoint) / 2);
                _tripPoint = (byte) (lowerTripPoint + Range);
                OnPropertyChanged("LowerTripPoint");
                OnPropertyChanged("TripPoint");
            }
        }

        public double UpperMaximum
        {
            get { return upperMaximum; }
            set
            {
                upperMaximum = value;
                OnPropertyChanged("UpperMaximum");
            }
        }

        public double UpperMinimum
        {
            get { return upperMinimum; }
            set
            {
                upperMinimum = value;
                OnPropertyChanged("UpperMinimum");
            }
        }

        public double LowerMaximum
        {
            get { return lowerMaximum; }
            set
            {
                lowerMaximum = value;
                OnPropertyChanged("LowerMaximum");
            }
        }

        public double LowerMinimum
        {
            get { return lowerMinimum; }
            set
            {
                lowerMinimum = value;
                OnPropertyChanged("LowerMinimum");
            }
        }

        #endregion
        #region Private Fields

        private byte _tripPoint;
        private byte range;
        private double upperTripPoint;
        private double lowerTripPoint;
        private double upperMaximum;
        private double upperMinimum;
        private double lowerMaximum;
        private double lowerMinimum;

        #endregion
        #region Public Methods

        public TripObject()
        {
            // The bound fields are written directly here, so construction raises no change
            // notifications.
            Name = "Press 1";
            upperMaximum = 255;
            upperMinimum = 0;
            lowerMaximum = 255;
            lowerMinimum = 0;
        }

        #endregion
        #region Private Methods
        private void UpdateUpperLowerTripPoints()
        {
            // Byte operands are promoted to int, so the results can fall outside 0 to 255. A
            // centre of 250 with range 10 gives an upper point of 260, and a centre of 5 with
            // range 10 gives a lower point of -5.
            upperTripPoint = (_tripPoint + range);
            lowerTripPoint = (_tripPoint - range);
        }
        private void OnPropertyChanged(string propName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propName));
            }
        }

        #endregion
    }
}
