/*
 * Builds the simulator's palettes and canvas from the owning ProgramViewModel, and switches lamps
 * and flash patterns of the outputs placed on the canvas. At construction, high-current, LED,
 * traffic advisor, lightbar and accessory outputs are sorted by position. Items whose Top and Left
 * are both 0 go into a palette collection; any other item goes onto CanvasOutputItems. Handlers
 * attached after that sorting reset an item's position to 0,0 whenever it is added back to a
 * palette. Validate decides which palette may accept an item, and SimulateCommand turns canvas
 * items on or off according to SimulatorActive.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Alrano.CanTables.Headers;
using Alrano.Cantrol.Enums;
using Alrano.Cantrol.Interfaces;
using Alrano.Cantrol.Model;
using Alrano.Cantrol.Properties;
using Alrano.Core.ViewModel;
using Alrano.IO;
using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;
using Alrano.IO.Input;
using Alrano.IO.Output;
using Alrano.WPF;

namespace Alrano.Cantrol.ViewModel {
    /// <summary>
    /// Besides serving as the simulator's view model, the class is its own acceptance rule through
    /// IValidationRule, deciding which ItemsControl an item may be placed in.
    /// </summary>
    public class SimulatorViewModel : ViewModelBase, IValidationRule {

        #region Fields

        private readonly CantrolConfiguration _configuration;
        private bool _disposed;
        private ProgramViewModel _owner;
        private ICommand _simulateCommand;
        /// <summary>
        /// Holds both single IOutputViewModel items and OutputCollectionContainerViewModel groups,
        /// hence the object element type; SimulateCommandExecuted and Validate tell them apart by
        /// type.
        /// </summary>
        private ObservableCollection<object> _canvasOutputItems;
        private ObservableCollection<IOutputViewModel> _expansionOutputs;
        private Visibility _expansionOutputsVisibility;
        private ObservableCollection<IOutputViewModel> _highCurrentOutputs;
        private ObservableCollection<IOutputViewModel> _ledOutputs;
        private ObservableCollection<OutputCollectionContainerViewModel> _outputCollectionViewModels;

        #endregion

        #region Properties

        public InputViewModel ActiveInputViewModel {
            get { return _owner.ActiveInputViewModel; }
        }

        /// <summary>
        /// Created on first read, so the property never returns null; the same lazy pattern backs
        /// the palette collections below.
        /// </summary>
        public ObservableCollection<object> CanvasOutputItems {
            get {
                if ( _canvasOutputItems == null ) {
                    _canvasOutputItems = new ObservableCollection<object>();
                }
                return _canvasOutputItems;
            }
        }

        public Visibility DefaultLightbarMessageVisibility {
            get { return _owner.LightbarViewModel.DefaultPlaceholderVisibility; }
        }

        public ObservableCollection<IOutputViewModel> ExpansionOutputs {
            get {
                if ( _expansionOutputs == null ) {
                    _expansionOutputs = new ObservableCollection<IOutputViewModel>();
                }
                return _expansionOutputs;
            }
        }

        /// <summary>
        /// Raises change notification only when the value actually differs from the stored one.
        /// </summary>
        public Visibility ExpansionOutputsVisibility {
            get { return _expansionOutputsVisibility; }
            set {
                if ( value == _expansionOutputsVisibility ) {
                    return;
                }
                _expansionOutputsVisibility = value;
                OnPropertyChanged( "ExpansionOutputsVisibility" );
            }
        }

        public ObservableCollection<IOutputViewModel> HighCurrentOutputs {
            get {
                if ( _highCurrentOutputs == null ) {
                    _highCurrentOutputs = new ObservableCollection<IOutputViewModel>();
                }
                return _highCurrentOutputs;
            }
        }

        public ObservableCollection<IOutputViewModel> LEDOutputs {
            get {
                if ( _ledOutputs == null ) {
                    _ledOutputs = new ObservableCollection<IOutputViewModel>();
                }
                return _ledOutputs;
            }
        }

        public ObservableCollection<OutputCollectionContainerViewModel> OutputCollectionViewModels {
            get {
                if ( _outputCollectionViewModels == null ) {
                    _outputCollectionViewModels = new ObservableCollection<OutputCollectionContainerViewModel>();
                }
                return _outputCollectionViewModels;
            }
        }

        public ICommand SimulateCommand {
            get {
                if ( _simulateCommand == null ) {
                    _simulateCommand = new RelayCommand( param => SimulateCommandExecuted() );
                }
                return _simulateCommand;
            }
        }

        /// <summary>
        /// Has no change notification and is only read by SimulateCommandExecuted, so it must hold
        /// the wanted state before the command runs.
        /// </summary>
        public Boolean SimulatorActive { get; set; }

        /// <summary>
        /// Builds a new collection on every read from the owner's J10 outputs, or an empty one when
        /// J10 outputs are not visible; callers get a snapshot, not a live view.
        /// </summary>
        public ObservableCollection<OutputViewModel> TrafficAdvisorOutputs {
            get {
                if ( _owner.OutputsViewModel.J10OutputsVisibility != Visibility.Visible ) {
                    return new ObservableCollection<OutputViewModel>();
                }
                return new ObservableCollection<OutputViewModel>( _owner.OutputsViewModel.J10Outputs.OfType<OutputViewModel>() );
            }
        }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// Subscribes to the owner before building collections; the owner's outputs, lightbar and
        /// accessories view models must already exist, because initialization reads them directly.
        /// </summary>
        public SimulatorViewModel( ProgramViewModel owner ) {
            if ( owner == null ) {
                throw new ArgumentNullException( Strings.OwnerParameter );
            }
            _owner = owner;
            _owner.PropertyChanged += owner_PropertyChanged;
            _configuration = owner.Configuration;
            InitializeOutputCollections();
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// Cornering lights contribute their outputs one by one to the expansion palette, each
        /// inner-edge variant becomes one grouped container, and any other accessory id adds
        /// nothing.
        /// </summary>
        private void InitializeAccessoryObjects( IAccessoryViewModel accessoryViewModel ) {
            switch ( accessoryViewModel.AccessoryId ) {
                case AccessoryId.CorneringLight_A:
                    // Fall through
                case AccessoryId.CorneringLight_B:
                    InitializeExpansionOutputs( accessoryViewModel );
                    break;
                case AccessoryId.Innredge_1_NS:
                case AccessoryId.Innredge_1_NW:
                case AccessoryId.Innredge_2_NS:
                case AccessoryId.Innredge_2_NW:
                case AccessoryId.Innredge_1_NS_1:
                case AccessoryId.Innredge_1_NS_2:
                case AccessoryId.Innredge_1_NS_3:
                case AccessoryId.Innredge_1_NS_4:
                case AccessoryId.Innredge_1_NS_5:
                case AccessoryId.Innredge_1_NS_6:
                case AccessoryId.Innredge_1_NS_7:
                case AccessoryId.Innredge_1_NS_8:
                case AccessoryId.Innredge_1_NS_9:
                case AccessoryId.Innredge_1_NS_10:
                case AccessoryId.Innredge_1_NS_11:
                case AccessoryId.Innredge_1_NS_12:
                case AccessoryId.Innredge_1_NS_13:
                case AccessoryId.Innredge_1_NS_14:
                case AccessoryId.Innredge_1_NS_15:
                    InitializeInnerEdgeOutputCollection( accessoryViewModel );
                    break;
            }
        }

        /// <summary>
        /// The traffic advisor container is created even when J10 outputs are hidden, in which case
        /// its OutputCollection is empty.
        /// </summary>
        private void InitializeContainerBasedOutputCollection() {
            OutputCollectionContainerViewModel tempViewModel = new OutputCollectionContainerViewModel {
                OutputCollection = new ObservableCollection<IOutputViewModel>( TrafficAdvisorOutputs.OfType<IOutputViewModel>() ),
                ContainerType = PositionedItemType.TrafficAdvisor,
                LayoutObject = _owner.Configuration.Controller.TrafficAdvisor
            };

            // If the Top and Left values are both 0 then we have not yet created it on the ViewModel, 
            // if the values are not 0 then we created it somewhere in the past, so no need to add it to the OutputsViewModel list
            if ( tempViewModel.Top == 0 && tempViewModel.Left == 0 ) {
                OutputCollectionViewModels.Add( tempViewModel );
            }
            else {
                CanvasOutputItems.Add( tempViewModel );
            }

            // A lightbar container is added only when there are lightheads and the lightbar's
            // default placeholder is not showing.
            if ( _owner.LightbarViewModel.LightheadViewModels.Count() != 0 && _owner.LightbarViewModel.DefaultPlaceholderVisibility != Visibility.Visible ) {
                tempViewModel = new OutputCollectionContainerViewModel {
                    OutputCollection = new ObservableCollection<IOutputViewModel>( _owner.LightbarViewModel.LightheadViewModels.OfType<IOutputViewModel>() ),
                    ContainerType = PositionedItemType.Lightbar,
                    LayoutObject = _owner.Configuration.Controller.Lightbar
                };

                if ( tempViewModel.Top == 0 && tempViewModel.Left == 0 ) {
                    OutputCollectionViewModels.Add( tempViewModel );
                }
                else {
                    CanvasOutputItems.Add( tempViewModel );
                }
            }
        }

        private void InitializeExpansionOutputs( IAccessoryViewModel accessoryViewModel ) {
            if ( accessoryViewModel == null ) {
                return;
            }
            foreach ( OutputViewModel tempOutputViewModel in accessoryViewModel.IOutputViewModels ) {
                // If the Top and Left values are both 0 then we have not yet created it on the ViewModel, 
                // if the values are not 0 then we created it somewhere in the past, so no need to add it to the OutputsViewModel list
                if ( tempOutputViewModel.Top == 0 && tempOutputViewModel.Left == 0 ) {
                    ExpansionOutputs.Add( tempOutputViewModel );
                }
                else {
                    CanvasOutputItems.Add( tempOutputViewModel );
                }
            }
        }

        /// <summary>
        /// When J1 outputs are hidden this returns early and HighCurrentOutputs is later created
        /// empty by its getter. Otherwise the field is replaced with a fresh collection before the
        /// loop fills it.
        /// </summary>
        private void InitializeHighCurrentOutputCollection() {
            if ( _owner.OutputsViewModel.J1OutputsVisibility != Visibility.Visible ) {
                return;
            }
            List<IOutputViewModel> tempList = new List<IOutputViewModel>( _owner.OutputsViewModel.J1Outputs.OfType<IOutputViewModel>() );
            _highCurrentOutputs = new ObservableCollection<IOutputViewModel>();
            foreach ( IOutputViewModel tempOutputViewModel in tempList ) {
                // If the Top and Left values are both 0 then we have not yet created it on the ViewModel, 
                // if the values are not 0 then we created it somewhere in the past, so no need to add it to the OutputsViewModel list
                if ( tempOutputViewModel.Top == 0 && tempOutputViewModel.Left == 0 ) {
                    HighCurrentOutputs.Add( tempOutputViewModel );
                }
                else {
                    CanvasOutputItems.Add( tempOutputViewModel );
                }
            }
        }

        /// <summary>
        /// Wraps all outputs of one inner-edge accessory in a single container, so the accessory is
        /// placed as one unit; LayoutObject is null when Accessory is not an InnerEdge.
        /// </summary>
        private void InitializeInnerEdgeOutputCollection( IAccessoryViewModel accessoryViewModel ) {
            if ( accessoryViewModel == null ) {
                return;
            }
            OutputCollectionContainerViewModel tempViewModel = new OutputCollectionContainerViewModel {
                OutputCollection = new ObservableCollection<IOutputViewModel>( accessoryViewModel.IOutputViewModels ),
                ContainerType = PositionedItemType.InnerEdge,
                LayoutObject = accessoryViewModel.Accessory as InnerEdge
            };

            // If the Top and Left values are both 0 then we have not yet created it on the ViewModel, 
            // if the values are not 0 then we created it somewhere in the past, so no need to add it to the OutputsViewModel list
            if ( tempViewModel.Top == 0 && tempViewModel.Left == 0 ) {
                OutputCollectionViewModels.Add( tempViewModel );
            }
            else {
                CanvasOutputItems.Add( tempViewModel );
            }
        }

        /// <summary>
        /// J4 outputs are always taken first, followed by J2 outputs only when J2 is visible. For
        /// example, with both visible the palette lists unplaced J4 items, then unplaced J2 items.
        /// </summary>
        private void InitializeLEDOutputCollection() {
            List<IOutputViewModel> tempList = new List<IOutputViewModel>();
            tempList.AddRange( _owner.OutputsViewModel.J4Outputs.OfType<IOutputViewModel>() );
            if ( _owner.OutputsViewModel.J2OutputsVisibility == Visibility.Visible ) {
                tempList.AddRange( _owner.OutputsViewModel.J2Outputs.OfType<IOutputViewModel>() );
            }
            _ledOutputs = new ObservableCollection<IOutputViewModel>();
            foreach ( IOutputViewModel tempOutputViewModel in tempList ) {
                // If the Top and Left values are both 0 then we have not yet created it on the ViewModel, 
                // if the values are not 0 then we created it somewhere in the past, so no need to add it to the OutputsViewModel list
                if ( tempOutputViewModel.Top == 0 && tempOutputViewModel.Left == 0 ) {
                    LEDOutputs.Add( tempOutputViewModel );
                }
                else {
                    CanvasOutputItems.Add( tempOutputViewModel );
                }
            }
        }

        /// <summary>
        /// Handlers are attached only after every collection is filled, so the initial sorting does
        /// not reset any positions. Attaching earlier would also lose the handlers on the
        /// high-current and LED lists, because their fields are replaced during initialization.
        /// </summary>
        private void InitializeOutputCollections() {
            InitializeHighCurrentOutputCollection();
            InitializeLEDOutputCollection();
            InitializeContainerBasedOutputCollection();
            InitializeAccessoryObjects( _owner.AccessoriesViewModel.AccessoryOneViewModel );
            InitializeAccessoryObjects( _owner.AccessoriesViewModel.AccessoryTwoViewModel );

            HighCurrentOutputs.CollectionChanged += OutputCollection_CollectionChanged;
            LEDOutputs.CollectionChanged += OutputCollection_CollectionChanged;
            ExpansionOutputs.CollectionChanged += OutputCollection_CollectionChanged;
            OutputCollectionViewModels.CollectionChanged += OutputCollection_CollectionChanged;

            // Counts only expansion outputs still waiting in the palette. If both accessories are
            // inner edges, or all cornering outputs are already on the canvas, the expansion
            // palette is collapsed.
            ExpansionOutputsVisibility = ExpansionOutputs.Count() > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Only canvas items take part: standalone outputs plus the outputs inside each container
        /// on the canvas. Palette items keep their current lamp state.
        /// </summary>
        private void SimulateCommandExecuted() {
            List<CoreFlashPattern> tempFlashPatterns = new List<CoreFlashPattern>();
            List<IOutputViewModel> outputs = new List<IOutputViewModel>( CanvasOutputItems.OfType<IOutputViewModel>() );
            foreach ( OutputCollectionContainerViewModel innerEdge in new List<OutputCollectionContainerViewModel>( CanvasOutputItems.OfType<OutputCollectionContainerViewModel>() ) ) {
                outputs.AddRange( innerEdge.OutputCollection );
            }

            // Every gathered lamp is first set to On when starting and Off when stopping; the
            // pattern loop below can override this.
            if ( SimulatorActive == true ) {
                outputs.ForEach( output => output.LampState = PatternLampState.On );
            }
            else {
                outputs.ForEach( output => output.LampState = PatternLampState.Off );
            }

            List<IOutputViewModel> innerList = outputs.Where( ot => ot.FlashPattern != null ).ToList();
            PatternTimerState timerState = SimulatorActive ? PatternTimerState.Run : PatternTimerState.Stop;
            // An output whose pattern has root patterns gets its pattern timer set to Run or Stop.
            // An output whose pattern has none is set to On in both cases, which overrides the Off
            // set above when stopping.
            foreach ( IOutputViewModel oViewModel in innerList ) {
                if ( oViewModel.FlashPattern == null ) {
                    continue;
                }
                if ( oViewModel.FlashPattern.RootPatterns.Count > 0 ) {
                    oViewModel.FlashPattern.State = timerState;
                    if ( timerState == PatternTimerState.Run ) {
                        tempFlashPatterns.Add( oViewModel.FlashPattern );
                    }
                }
                else {
                    oViewModel.LampState = PatternLampState.On;
                }
            }
            // Patterns started in this call are moved to Idle as the last step; stopped patterns
            // stay in Stop.
            tempFlashPatterns.ForEach( pattern => pattern.State = PatternTimerState.Idle );
        }

        /// <summary>
        /// Only the first new item is inspected. Resetting Top and Left to 0 marks the item as
        /// unplaced, so a later construction sorts it back into a palette rather than onto the
        /// canvas.
        /// </summary>
        private void OutputCollection_CollectionChanged( object sender, NotifyCollectionChangedEventArgs e ) {
            if ( e.Action != NotifyCollectionChangedAction.Add ) {
                return;
            }
            IOutputViewModel newItem = e.NewItems[0] as IOutputViewModel;
            if ( newItem != null ) {
                newItem.Top = 0;
                newItem.Left = 0;
            }
            OutputCollectionContainerViewModel innerEdgeViewModel = e.NewItems[0] as OutputCollectionContainerViewModel;
            if ( innerEdgeViewModel != null ) {
                innerEdgeViewModel.Top = 0;
                innerEdgeViewModel.Left = 0;
            }
        }

        /// <summary>
        /// Relays only ActiveInputViewModel changes, because that property forwards the owner's
        /// value; other owner properties, such as the placeholder visibility, are not relayed.
        /// </summary>
        void owner_PropertyChanged( object sender, PropertyChangedEventArgs e ) {
            if ( e.PropertyName == "ActiveInputViewModel" ) {
                OnPropertyChanged( "ActiveInputViewModel" );
            }
        }

        #region IDisposable

        /// <summary>
        /// The _disposed guard makes a second call skip the stop and the unsubscription, while
        /// base.Dispose runs on every call. Removing the owner handler keeps the owner's event from
        /// referencing this instance after disposal.
        /// </summary>
        protected override void Dispose( Boolean disposing ) {
            if ( !_disposed ) {
                if ( disposing ) {
                    //The simulator window was closed, make sure to stop the simulation.
                    SimulatorActive = false;
                    SimulateCommandExecuted();

                    // Release event handlers
                    _owner.PropertyChanged -= owner_PropertyChanged;
                    if ( HighCurrentOutputs != null ) {
                        HighCurrentOutputs.CollectionChanged -= OutputCollection_CollectionChanged;
                    }
                    if ( LEDOutputs != null ) {
                        LEDOutputs.CollectionChanged -= OutputCollection_CollectionChanged;
                    }
                    if ( ExpansionOutputs != null ) {
                        ExpansionOutputs.CollectionChanged -= OutputCollection_CollectionChanged;
                    }
                    if ( OutputCollectionViewModels != null ) {
                        OutputCollectionViewModels.CollectionChanged -= OutputCollection_CollectionChanged;
                    }
                }
                _disposed = true;
            }
            base.Dispose( disposing );
        }

        #endregion IDisposable

        #region IValidationRule

        /// <summary>
        /// Returns true when the item belongs to the palette shown by the target ItemsControl,
        /// found by comparing ItemsSource by reference. For example, a J1 output offered to a
        /// control bound to LEDOutputs fails, since only J4 or J2 members pass there. Targets that
        /// are not ItemsControls, and other value types, yield false.
        /// </summary>
        public ValidationResult Validate( Object value, object target, CultureInfo cultureInfo ) {
            if ( target == null ) {
                return new ValidationResult( false, null );
            }
            ItemsControl itemsControl = target as ItemsControl;
            IOutputViewModel viewModel = value as IOutputViewModel;

            bool returnValue = false;
            if ( viewModel != null ) {
                if ( itemsControl != null && itemsControl.ItemsSource == LEDOutputs ) {
                    returnValue = _owner.OutputsViewModel.J4Outputs.Contains( viewModel ) || _owner.OutputsViewModel.J2Outputs.Contains( viewModel );
                }
                else if ( itemsControl != null && itemsControl.ItemsSource == HighCurrentOutputs ) {
                    returnValue = _owner.OutputsViewModel.J1Outputs.Contains( viewModel );
                }
                else if ( itemsControl != null && itemsControl.ItemsSource == ExpansionOutputs ) {
                    returnValue = _owner.AccessoriesViewModel.AccessoryOneViewModel.IOutputViewModels.Contains( viewModel ) || _owner.AccessoriesViewModel.AccessoryTwoViewModel.IOutputViewModels.Contains( viewModel );
                }
            }

            // A container is accepted by any control whose ItemsSource is exactly
            // ObservableCollection<OutputCollectionContainerViewModel>, which matches
            // OutputCollectionViewModels. CanvasOutputItems, being ObservableCollection<object>,
            // does not match.
            if ( value is OutputCollectionContainerViewModel && itemsControl != null && itemsControl.ItemsSource.GetType() == typeof( ObservableCollection<OutputCollectionContainerViewModel> ) ) {
                returnValue = true;
            }
            return new ValidationResult( returnValue, null );
        }

        #endregion IValidationRule

        #endregion Methods
    }
}
