using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using Alrano.CanCom.FlashPattern;
using Alrano.CanCom.Input;
using Alrano.CanCom.Input.Enums;
using Alrano.CanCom.Output.Enums;
using Alrano.CanCom.State;
using Alrano.Infrastructure;
using Alrano.Utilities.DraggingSupport;
using Alrano.Utilities.ExtensionMethods;
using Alrano.Utilities.Enums;
using Point = System.Drawing.Point;

namespace Alrano.CanCom.Output
{
    /// <summary>
    /// Interaction logic for OutputSimulatorPage.xaml
    /// </summary>
    public partial class OutputSimulatorPage : UserControl, IDisposable
    {
        /// <summary>
        /// Changing ActiveInput or ActiveState rebuilds the canvas, side-panel and compare
        /// collections.
        /// </summary>
        public static readonly DependencyProperty ActiveInputProperty =
            DependencyProperty.Register("ActiveInput", typeof(CoreInput), typeof(OutputSimulatorPage),
            new FrameworkPropertyMetadata(null, OnActiveInputChanged));

        public static readonly DependencyProperty ActiveStateProperty =
            DependencyProperty.Register("ActiveState", typeof(CoreState), typeof(OutputSimulatorPage),
            new FrameworkPropertyMetadata(null, OnActiveStateChanged));

        public static readonly DependencyProperty ShowDefaultLightbarMessageProperty =
            DependencyProperty.Register("ShowDefaultLightbarMessage",
                                        typeof(bool),
                                        typeof(OutputSimulatorPage),
                                        new FrameworkPropertyMetadata(false));


        #region Fields

        /// <summary>
        /// These collections are static, so every page instance shares them and one page's rebuild
        /// replaces what the others show.
        /// </summary>
        private static ObservableCollection<CoreOutput> _controlInterfaceBoxHCOutputs
            = new ObservableCollection<CoreOutput>();
        private static ObservableCollection<CoreOutput> _controlInterfaceBoxLEDOutputs
            = new ObservableCollection<CoreOutput>();
        private static ObservableCollection<object> _canvasOutputItems
            = new ObservableCollection<object>();
        private static ObservableCollection<object> _outputArrays
            = new ObservableCollection<object>();
        private static ObservableCollection<object> _ledOutputsCompare
            = new ObservableCollection<object>();
        private static ObservableCollection<object> _highCurrentOutputsCompare
            = new ObservableCollection<object>();

        public static RoutedCommand SimulateCommand = new RoutedCommand();

        #endregion

        #region Properties

        public static ObservableCollection<string> UniqueDisplayedTaPatterns { get; set; }

        private static ObservableCollection<TAFlashPattern> UniqueTaPatterns { get; set; }

        /// <summary>
        /// Gets or sets the ActiveInput dependency property.  This dependency property 
        /// indicates the currently active input.
        /// </summary>
        public CoreInput ActiveInput
        {
            get { return (CoreInput)GetValue(ActiveInputProperty); }
            set { SetValue(ActiveInputProperty, value); }
        }

        public CoreState ActiveState
        {
            get { return (CoreState)GetValue(ActiveStateProperty); }
            set { SetValue(ActiveStateProperty, value); }
        }

        public bool ShowDefaultLightbarMessage
        {
            get { return (bool)GetValue(ShowDefaultLightbarMessageProperty); }
            set { SetValue(ShowDefaultLightbarMessageProperty, value); }
        }

        public ObservableCollection<CoreOutput> ControlInterfaceBoxLEDOutputs
        {
            get { return _controlInterfaceBoxLEDOutputs; }
        }

        public ObservableCollection<CoreOutput> ControlInterfaceBoxHCOutputs
        {
            get { return _controlInterfaceBoxHCOutputs; }
        }

        public ObservableCollection<object> CanvasOutputItems
        {
            get { return _canvasOutputItems; }
        }

        public ObservableCollection<object> OutputArrays
        {
            get { return _outputArrays; }
        }
        /// <summary>
        /// Used to find out if we need to add or remove an output from
        /// the output arrays list (left panel of the simulator)
        /// </summary>
        public ObservableCollection<object> LEDOutputsCompare
        {
            get { return _ledOutputsCompare; }
        }
        /// <summary>
        /// Used to find out if we need to add or remove an output from
        /// the output arrays list (left panel of the simulator)
        /// </summary>
        public ObservableCollection<object> HighCurrentOutputsCompare
        {
            get { return _highCurrentOutputsCompare; }
        }
        #endregion


        #region Constructor
        public OutputSimulatorPage()
        {
            InitializeComponent();

            // Handlers are added per instance to static collections; Dispose must remove them or
            // the page stays referenced.
            ControlInterfaceBoxHCOutputs.CollectionChanged += ControlInterfaceBoxOutputs_CollectionChanged;
            ControlInterfaceBoxLEDOutputs.CollectionChanged += ControlInterfaceBoxOutputs_CollectionChanged;
            OutputArrays.CollectionChanged += OutputArrays_CollectionChanged;

            DragDropHelper.SimulatorItemMovedEvent += DragDropHelper_SimulatorItemMovedEvent;
        }

        /// <summary>
        /// When a new output is added, there will not be an entry in the SimulatorItemsPositions and the default
        /// value for a point is 0,0 which is where we expect our items in canvas that are added by this means to be.
        /// To prevent these new items from being added to this collection and later to our XML file we will
        /// add a new entry
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ControlInterfaceBoxOutputs_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A point of (0,0) marks an item as not placed on the canvas; writing it here creates
            // the entry for a new output so later lookups by BitmapIndex find it.
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems.Count == 1)
            {
                var output = e.NewItems[0] as CoreOutput;

                if (output != null)
                {
                    SimulatorItemsPositions.OutputPositions[output.BitmapIndex] = new System.Drawing.Point(0, 0);
                }
            }
        }

        /// <summary>
        /// When a new output array is added, there will not be an entry in the SimulatorItemsPositions and the default
        /// value for a point is 0,0 which is where we expect our items in canvas that are added by this means to be.
        /// To prevent these new items from being added to this collection and later to our XML file we will
        /// add a new entry
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OutputArrays_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems.Count == 1)
            {
                // A lightbar is recognised by its collection element type and a traffic advisor by
                // ObservableCollection<CoreOutput>; each kind has a single shared position.
                var lightbar = e.NewItems[0] as ObservableCollection<ImportLightbarOutput>;

                if (lightbar != null)
                {
                    SimulatorItemsPositions.LightbarPosition = new System.Drawing.Point(0, 0);
                }

                var ta = e.NewItems[0] as ObservableCollection<CoreOutput>;

                if (ta != null)
                {
                    SimulatorItemsPositions.TrafficAdvisorPosition = new System.Drawing.Point(0, 0);
                }
            }
        }

        /// <summary>
        /// This event will fire when an item is being dragged on the canvas.  It will
        /// update the point in the configuration file.
        /// </summary>
        /// <param name="sender">Null in this case</param>
        /// <param name="e"> Contains the item that is being moved and its current position</param>
        private void DragDropHelper_SimulatorItemMovedEvent(object sender, SimulatorPositionEventArgs e)
        {
            PositionedItemType sourceType = PositionedItemType.None;

            // Assumes the moved element is a FrameworkElement; any other sender throws on the
            // DataContext access.
            FrameworkElement _item = e.Output as FrameworkElement;

            CoreOutput output = _item.DataContext as CoreOutput;
            ObservableCollection<CoreOutput> taPattern = _item.DataContext as ObservableCollection<CoreOutput>;
            ObservableCollection<ImportLightbarOutput> lightbarPattern = _item.DataContext
                                                       as ObservableCollection<ImportLightbarOutput>;

            if (output != null)
            {
                sourceType = PositionedItemType.Output;
            }

            if (taPattern != null)
            {
                sourceType = PositionedItemType.TrafficAdvisor;
            }

            // Checked last, so a lightbar match wins over earlier matches.
            if (lightbarPattern != null)
            {
                sourceType = PositionedItemType.Lightbar;
            }

            if (sourceType == PositionedItemType.None)
                return;

            switch (sourceType)
            {
                case (PositionedItemType.Output):
                    // Position is truncated to whole pixels; (12.7, 40.2) is stored as (12, 40).
                    // An item dropped exactly at (0,0) counts as not on the canvas again.
                    SimulatorItemsPositions.OutputPositions[output.BitmapIndex] =
                        new Point((int)e.Position.X, (int)e.Position.Y);
                    break;

                case (PositionedItemType.Lightbar):
                    SimulatorItemsPositions.LightbarPosition = new Point((int)e.Position.X, (int)e.Position.Y);
                    break;

                case (PositionedItemType.TrafficAdvisor):
                    SimulatorItemsPositions.TrafficAdvisorPosition = new Point((int)e.Position.X, (int)e.Position.Y);
                    break;
            }
        }
        #endregion

        /// <summary>
        /// Updates the simulator collections with the active state of the input
        /// when the ActiveInput property is changed through the binding system.
        /// </summary>
        /// <param name="d">The object whose ActiveInput is being updated.</param>
        /// <param name="e">The event that has occurred.</param>
        private static void OnActiveInputChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // A null input, or an input with no active state, empties the canvas.
            var input = e.NewValue as CoreInput;
            var state = input != null ? input.ActiveState : null;

            // Rebuilding is skipped until positions are loaded, because every lookup indexes
            // OutputPositions.
            if (SimulatorItemsPositions.OutputPositions != null)
            {
                UpdateSimulatorCollections(state);
            }
        }

        private static void OnActiveStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var state = e.NewValue as CoreState;

            if (SimulatorItemsPositions.OutputPositions != null)
            {
                UpdateSimulatorCollections(state);
            }
        }

        private static void UpdateSimulatorCollections(CoreState state)
        {
            // The canvas is cleared before the null check, so a null state leaves it empty while
            // the side panels keep their previous contents.
            _canvasOutputItems.Clear();

            if (state == null)
                return;

            // Canvas items and side-panel items are split by the same (0,0) rule, so each output
            // appears in exactly one place.
            _canvasOutputItems.AddRange(FindOutputsOnCanvas(state.LedOutput1To16Patterns));
            _canvasOutputItems.AddRange(FindOutputsOnCanvas(state.LedOutput17To32Patterns));
            _canvasOutputItems.AddRange(FindOutputsOnCanvas(state.HighCurrentOutputsPatterns));

            AddLightbarIfOnCanvas(state);
            AddTrafficAdvisorIfOnCanvas(state);

            if (state != null)
            {
                _controlInterfaceBoxLEDOutputs.Clear();

                _controlInterfaceBoxLEDOutputs.AddRange(FindOutputsNotOnCanvas(state.LedOutput1To16Patterns));
                _controlInterfaceBoxLEDOutputs.AddRange(FindOutputsNotOnCanvas(state.LedOutput17To32Patterns));

                _controlInterfaceBoxHCOutputs.Clear();

                _controlInterfaceBoxHCOutputs.AddRange(FindOutputsNotOnCanvas(state.HighCurrentOutputsPatterns));

                // populate the ledOutputsCompare and highCurrentOutputsCompare collections so we
                // can compare against them when items are being moved or added (when we are trying to
                // decide whether to add or remove the item from the arrayOutputs collection.
                _ledOutputsCompare.Clear();
                // Holds every output of the state regardless of position, for membership checks
                // when items move between panels.
                _ledOutputsCompare.AddRange(state.LedOutput1To16Patterns.Cast<object>());
                _ledOutputsCompare.AddRange(state.LedOutput17To32Patterns.Cast<object>());

                _highCurrentOutputsCompare.Clear();
                _highCurrentOutputsCompare.AddRange(state.HighCurrentOutputsPatterns.Cast<object>());

                // Add it if there's anything on there.
                _outputArrays.Clear();
                
                // The arrays panel gets a lightbar or traffic advisor only while its stored
                // position is (0,0).
                AddLightbarIfNotOnCanvas(state);
                AddTrafficAdvisorIfNotOnCanvas(state);
            }
        }

        public static void AddLightbarIfNotOnCanvas(CoreState state)
        {
            Point lightbarPosition = SimulatorItemsPositions.LightbarPosition;

            if (lightbarPosition.X == 0)
            {
                if (SimulatorItemsPositions.LightbarPosition.Y == 0)
                {
                    // An empty lightbar, or a locked one, is never offered in the arrays panel.
                    if (state.LightbarPatterns.Count() > 0 && !CoreState.LightbarLocked)
                    {
                        _outputArrays.Add(state.LightbarPatterns);
                    }
                }
            }
        }

        private static void AddLightbarIfOnCanvas(CoreState state)
        {
            Point lightbarPosition = SimulatorItemsPositions.LightbarPosition;

            if (lightbarPosition.X != 0 || SimulatorItemsPositions.LightbarPosition.Y != 0)
            {
                _canvasOutputItems.Add(state.LightbarPatterns);
            }
        }

        private static void AddTrafficAdvisorIfNotOnCanvas(CoreState state)
        {
            Point taPosition = SimulatorItemsPositions.TrafficAdvisorPosition;

            if (taPosition.X == 0)
            {
                if (SimulatorItemsPositions.TrafficAdvisorPosition.Y == 0)
                {
                    // Unlike the lightbar, the traffic advisor is added even when its pattern
                    // collection is empty.
                    _outputArrays.Add(state.TAOutputsPatterns);
                }
            }
        }

        private static void AddTrafficAdvisorIfOnCanvas(CoreState state)
        {
            Point taPosition = SimulatorItemsPositions.TrafficAdvisorPosition;

            if (taPosition.X != 0 || SimulatorItemsPositions.TrafficAdvisorPosition.Y != 0)
            {
                _canvasOutputItems.Add(state.TAOutputsPatterns);
            }
        }

        private static CoreOutput[] FindOutputsNotOnCanvas(IEnumerable<CoreOutput> outputs)
        {
            Collection<CoreOutput> resultArr = new Collection<CoreOutput>();

            foreach (CoreOutput output in outputs)
            {
                // Throws if the output's BitmapIndex has no position entry; new outputs get one
                // when they are added to the side panels.
                Point point = SimulatorItemsPositions.OutputPositions[output.BitmapIndex];

                if (point.X == 0 && point.Y == 0)
                {
                    resultArr.Add(output);
                }
            }

            return resultArr.ToArray();
        }

        private static CoreOutput[] FindOutputsOnCanvas(IEnumerable<CoreOutput> outputs)
        {
            Collection<CoreOutput> resultArr = new Collection<CoreOutput>();

            foreach (CoreOutput output in outputs)
            {
                Point point = SimulatorItemsPositions.OutputPositions[output.BitmapIndex];
                // Any non-zero coordinate counts as placed, so (0,5) is on the canvas.
                if (point.X != 0 || point.Y != 0)
                {
                    resultArr.Add(output);
                }
            }

            return resultArr.ToArray();
        }

        public static void RemoveLightbar()
        {
            int lightbarIndex = -1;

            // If several lightbars are present, only the last one found is removed.
            foreach (var item in _outputArrays)
            {
                if (item is ObservableCollection<ImportLightbarOutput>)
                {
                    lightbarIndex = _outputArrays.IndexOf(item);
                }
            }

            // The removal happens after the loop, because removing while enumerating the
            // collection would throw.
            if (lightbarIndex != -1)
            {
                _outputArrays.RemoveAt(lightbarIndex);
            }
        }

        #region RoutedCommand Handlers
        /// <summary>
        /// The command handler for the SimulateCommand.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void SimulateCanExecute(object sender,
            CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
        }

        /// <summary>Processes a click on the "Simulate" button.</summary>
        private void SimulateExecute(object sender,
            ExecutedRoutedEventArgs e)
        {
            List<CoreFlashPattern> stopPatternList = new List<CoreFlashPattern>();

            List<CoreOutput> allOutputs = GetCanvasOutputs();

            ToggleButton tb = e.OriginalSource as ToggleButton;

            // An unchecked or null IsChecked, or a source that is not a ToggleButton, stops the
            // simulation.
            PatternTimerState state = tb != null && tb.IsChecked.Value
                ? PatternTimerState.Start
                : PatternTimerState.Stop;

            // begin or end the simulation...
            foreach (CoreOutput output in allOutputs)
            {
                if (output.OutputPattern != null)
                {
                    // Outputs whose pattern has no definitions show a steady On lamp instead of
                    // flashing.
                    if (output.OutputPattern.PatternDefinitions.Count > 0)
                    {
                        output.OutputPattern.State = state;

                        if (state == PatternTimerState.Start)
                        {
                            stopPatternList.Add(output.OutputPattern);
                        }
                    }
                    else
                    {
                        output.LampState = PatternLampState.On;
                    }
                }

                // On Stop every canvas output is set to Stop, including those with no pattern.
                if (state == PatternTimerState.Stop)
                {
                    output.LampState = PatternLampState.Stop;
                }
            }

            // ...and reset the started patterns
            stopPatternList.ForEach(pattern => pattern.State = PatternTimerState.Reset);


            // if the state is to stop all the patterns, then turn the master and sub-outputs off as well
            if (state == PatternTimerState.Stop)
            {
                // Assumes an active input with an active state and a pattern on every master
                // output; otherwise this throws on Stop.
                foreach (var ledOut in ActiveInput.ActiveState.OutputsMaster)
                {
                    ledOut.OutputPattern.State = state;
                }
            }
        }

        private List<CoreOutput> GetCanvasOutputs()
        {
            List<CoreOutput> list = new List<CoreOutput>();

            foreach (var item in CanvasOutputItems)
            {
                // check our current item for an output, a collection of outputs, or a collection
                // of lightbar outputs, then add the items to the list
                CoreOutput output = item as CoreOutput;
                ObservableCollection<ImportLightbarOutput> p_lightbar = item as ObservableCollection<ImportLightbarOutput>;
                ObservableCollection<CoreOutput> p_output = item as ObservableCollection<CoreOutput>;

                if (output != null)
                {
                    list.Add(output);
                }
                else if (p_output != null)
                {
                    list.AddRange(p_output);
                }
                else if (p_lightbar != null)
                {
                    // Lightbar entries are cast to CoreOutput; an element that is not a CoreOutput
                    // throws here.
                    list.AddRange(p_lightbar.Cast<CoreOutput>());
                }
            }

            return list;
        }
        #endregion


        #region IDisposable Implementation
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);	// Only used with finalizer
        }

        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                ControlInterfaceBoxHCOutputs.CollectionChanged -= ControlInterfaceBoxOutputs_CollectionChanged;
                ControlInterfaceBoxLEDOutputs.CollectionChanged -= ControlInterfaceBoxOutputs_CollectionChanged;
                OutputArrays.CollectionChanged -= OutputArrays_CollectionChanged;
                DragDropHelper.SimulatorItemMovedEvent -= DragDropHelper_SimulatorItemMovedEvent;
            }
        }
        #endregion
    }
}
