/*
 * Floating window that edits the trip points of an analog input. Setting ActiveInput moves the
 * CollectionChanged subscription from the old input's TripObjects to the new one, then raises the
 * bubbling ValueChanged event. Adding or removing a trip point, or changing a quantity inside a
 * listed trip, sends one TripObject to UpdateUI. UpdateUI narrows that trip's lower and upper
 * ranges against its neighbours in lbTripPointHolders and tightens the neighbours' facing limits
 * to match, so adjacent trips keep a gap between them.
 */
using Alrano.Infrastructure;
using System;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alrano.Utilities.VisualTreeHelpers;
using System.Collections.Specialized;

namespace Alrano.CanCom.Input
{
    /// <summary>
    /// Interaction logic for AnalogSlider.xaml
    /// </summary>
    public partial class AnalogSlider : Window
    {
        /// <summary>
        /// Raised from OnInputChanged with the old and new AnalogInput each time ActiveInput
        /// changes.
        /// </summary>
        public static readonly RoutedEvent ValueChangedEvent = EventManager.RegisterRoutedEvent("ValueChanged", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventHandler<AnalogInput>), typeof(AnalogSlider));

        public static readonly DependencyProperty ActiveInputProperty = DependencyProperty.Register("ActiveInput", typeof(AnalogInput),
        typeof(AnalogSlider), new FrameworkPropertyMetadata(null, FrameworkPropertyMetadataOptions.None, new PropertyChangedCallback(AnalogSlider.OnInputChanged)));

        public static readonly DependencyProperty PreviousTripObjectProperty = DependencyProperty.Register("PreviousTripObject", typeof(TripObject), typeof(AnalogSlider));
        public static readonly DependencyProperty NextTripObjectProperty = DependencyProperty.Register("NextTripObject", typeof(TripObject), typeof(AnalogSlider));
        public static readonly DependencyProperty TripMaximumProperty = DependencyProperty.Register("TripMaximum", typeof(int), typeof(AnalogSlider));
        public static readonly DependencyProperty TripMinimumProperty = DependencyProperty.Register("TripMinimum", typeof(int), typeof(AnalogSlider));
        public static readonly DependencyProperty RangeMaximumProperty = DependencyProperty.Register("RangeMaximum", typeof(int), typeof(AnalogSlider));

        public AnalogInput ActiveInput
        {
            get { return (AnalogInput)GetValue(ActiveInputProperty); }
            set { SetValue(ActiveInputProperty, value); }
        }

        public TripObject PreviousTripObject
        {
            get { return (TripObject)GetValue(PreviousTripObjectProperty); }
            set { SetValue(PreviousTripObjectProperty, value); }
        }

        public TripObject NextTripObject
        {
            get { return (TripObject)GetValue(NextTripObjectProperty); }
            set { SetValue(NextTripObjectProperty, value); }
        }

        public int TripMaximum
        {
            get { return (int)GetValue(TripMaximumProperty); }
            set { SetValue(TripMaximumProperty, value); }
        }

        public int TripMinimum
        {
            get { return (int)GetValue(TripMinimumProperty); }
            set { SetValue(TripMinimumProperty, value); }
        }

        public int RangeMaximum
        {
            get { return (int)GetValue(RangeMaximumProperty); }
            set { SetValue(RangeMaximumProperty, value); }
        }

        public event RoutedPropertyChangedEventHandler<AnalogInput> ValueChanged { add { AddHandler(ValueChangedEvent, value); } remove { RemoveHandler(ValueChangedEvent, value); } }

        public AnalogSlider()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The sender sits inside a ContentPresenter whose DataContext is the TripObject that
        /// changed, so that presenter is looked up first.
        /// </summary>
        void OnQuantityValueChanged(object sender, RoutedEventArgs e)
        {
            //Get visual tree from sender and find TripObject. TripObject sender is nested in a ContentPresenter, so go find that first
            DependencyObject presenterObject = VisualTreeHelperExtended.SearchVisualTree(((DependencyObject) sender), typeof(ContentPresenter));
            ContentPresenter presenter = presenterObject as ContentPresenter;
            UpdateUI((TripObject)presenter.DataContext);
        }

        /// <summary>
        /// The static dependency-property callback only converts the arguments and forwards them to
        /// the instance overload.
        /// </summary>
        private static void OnInputChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            AnalogSlider od = d as AnalogSlider;
            RoutedPropertyChangedEventArgs<AnalogInput> oe = new RoutedPropertyChangedEventArgs<AnalogInput>((AnalogInput) e.OldValue,  (AnalogInput) e.NewValue, ValueChangedEvent);
            od.OnInputChanged(oe);
        }

        /// <summary>
        /// Unsubscribing the old collection keeps trip changes on an input that is no longer shown
        /// from recalculating this window's limits.
        /// </summary>
        protected void OnInputChanged(RoutedPropertyChangedEventArgs<AnalogInput> e)
        {
            //If the previous value isn't Null make sure to remove the event listener
            if (e.OldValue != null)
            {
                e.OldValue.TripObjects.CollectionChanged -= TripObjects_CollectionChanged;
            }

            //If the new value isn't null add a listener
            if (e.NewValue != null)
            {
                e.NewValue.TripObjects.CollectionChanged += TripObjects_CollectionChanged;
            }

            RaiseEvent(e);
        }

        /// <summary>
        /// The sender is the TripObjects collection that OnInputChanged subscribed to.
        /// </summary>
        void TripObjects_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ObservableCollection<TripObject> tripObjects = sender as ObservableCollection<TripObject>;

            //Add action signifies adding a trip point to the end
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                // Only the first new item is handled, so an Add carrying several items updates
                // just that one.
                UpdateUI((TripObject)e.NewItems[0]);
            }
            //removing updates the trip point before the removed one
            else if (tripObjects != null && tripObjects.Count > 0)
            {
                // Every non-Add action lands here and reads the item before OldStartingIndex.
                // Removing the first item (index 0) updates the new first item instead.
                UpdateUI(tripObjects[Math.Max(e.OldStartingIndex  - 1, 0)]);
            }
        }

        /// <summary>
        /// Hides instead of closing, so the same window object can be shown again later.
        /// </summary>
        void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Visibility = System.Windows.Visibility.Hidden;
        }

        void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            DragMove();
        }

        /// <summary>
        /// The position comes from the list box items, so those items must be in the same order as
        /// the trip collection. spacing is Math.Round(0.1 / 0.06, 2) = 1.67, the minimum gap kept
        /// between neighbouring trips; a next trip whose lower point is 100 gives this trip an
        /// UpperMaximum of 98.33.
        /// </summary>
        void UpdateUI(TripObject currentTripObject)
        {
            int index = lbTripPointHolders.Items.IndexOf(currentTripObject);
            double spacing = Math.Round(Convert.ToDouble(0.1) / 0.06, 2);

            PreviousTripObject = index > 0 ? (TripObject)lbTripPointHolders.Items[index - 1] : null;
            NextTripObject = index < lbTripPointHolders.Items.Count - 1 ? (TripObject)lbTripPointHolders.Items[index + 1] : null;

            // With no next trip the upper range ends at 255, and with no previous trip the lower
            // range starts at 0; the current trip's lower and upper points also bound each other.
            currentTripObject.UpperMaximum = NextTripObject != null ? Math.Round(NextTripObject.LowerTripPoint - spacing, 2) : 255d;
            currentTripObject.LowerMaximum = currentTripObject.UpperTripPoint;
            currentTripObject.UpperMinimum = currentTripObject.LowerTripPoint;
            currentTripObject.LowerMinimum = PreviousTripObject != null ? Math.Round(PreviousTripObject.UpperTripPoint + spacing, 2) : 0d;

            // Neighbours are tightened from their side too, so a previous trip whose upper point
            // was 50 cannot move closer than spacing to this trip's lower point.
            if (NextTripObject != null)
            {
                NextTripObject.LowerMinimum = Math.Round(currentTripObject.UpperTripPoint + spacing, 2);
            }

            if (PreviousTripObject != null)
            {
                PreviousTripObject.UpperMaximum = Math.Round(currentTripObject.LowerTripPoint - spacing, 2);
            }
        }
    }
}
