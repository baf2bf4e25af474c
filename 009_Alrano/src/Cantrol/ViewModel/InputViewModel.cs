/*
 * Wraps one CoreInput from the model in a WPF view model; most properties read and write the input
 * directly and raise a change notification, while averaging and update time apply only when the
 * input's runtime type is exactly AnalogInput. It keeps an observable list of StateViewModel
 * objects mirrored with the input's States collection in both directions, and each sync handler
 * detaches the other while it works so edits are not echoed back. For inputs that are AnalogInput
 * it also holds one TripPointObjectViewModel per trip point object. Their names and the 0.1-step
 * ranges offered for their lower and upper trip points are recomputed whenever a trip point or the
 * state count changes. Switching the mode to Static or Override with more than two states first
 * needs confirmation in a modal dialog. The owning ProgramViewModel supplies the control head
 * identifier and triggers a refresh when its active input changes.
 */
namespace Alrano.Cantrol.ViewModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Media;
    using System.Windows.Threading;
    using IO.Enums;
    using ControlHeads.Helpers;
    using Core.ViewModel;
    using IO.Input;
    using Model;
    using Properties;
    using WPF;
    using WPF.Controls;
    using Utilities.ExtensionMethods;

    public class InputViewModel : ViewModelBase, IDisposable
    {
        /// <summary>
        /// The owning program view model; the constructor subscribes to its PropertyChanged, and it
        /// supplies ControlHeadIdentifier.
        /// </summary>
        private readonly ProgramViewModel _owner;
        /// <summary>
        /// Starts at Visible, the enum's default value; the image label setter and RemoveImageLabel
        /// switch it so that either the label or the abbreviation is shown.
        /// </summary>
        private Visibility _abbreviationVisibility;
        private StateViewModel _activeStateViewModel;
        private bool _disposed;
        /// <summary>
        /// Cached only for the setter's equality check; the getter always rebuilds the value from
        /// the model's hold time.
        /// </summary>
        private CustomTime _holdTime;
        private ImageLabel _imageLabel;
        private CoreInput _input;
        /// <summary>
        /// A view-only flag; it is never written to the model.
        /// </summary>
        private bool _isChecked;
        /// <summary>
        /// Built lazily from the model's states; UpdateStateList can replace the instance, so the
        /// mirroring handler has to be moved with it.
        /// </summary>
        private ObservableCollection<StateViewModel> _stateViewModels;
        private ObservableCollection<TripPointObjectViewModel> _tripPointObjectViewModels;
        /// <summary>
        /// Like _holdTime, used only by the setter's equality check.
        /// </summary>
        private CustomTime _updateTime;

        /// <summary>
        /// Throws ArgumentNullException for a null input, owner or owner configuration before any
        /// event is subscribed.
        /// </summary>
        public InputViewModel(ProgramViewModel owner, CoreInput input)
        {
            if (input == null)
            {
                throw new ArgumentNullException("input");
            }

            if (owner == null)
            {
                throw new ArgumentNullException("owner");
            }

            if (owner.Configuration == null)
            {
                throw new ArgumentNullException("Configuration");
            }

            _owner = owner;
            // Every instance subscribes, so each input of the owner refreshes itself when the
            // owner's active input changes.
            _owner.PropertyChanged += owner_PropertyChanged;

            _input = input;

            // Reading StateViewModels builds the list from the model's states here, which needs a
            // non-null States collection; index 1 needs at least two states, or the indexer throws
            // ArgumentOutOfRangeException.
            ActiveStateViewModel = StateViewModels[1];

            // We always want the states to be in sync between both.
            if (_input.States != null)
            {
                _input.States.CollectionChanged += InputStates_OnCollectionChanged;
            }

            // Attached after the lazy build, so the initial adds are not mirrored back into the
            // model.
            StateViewModels.CollectionChanged += StateViewModels_CollectionChanged;

            // Goes through the ImageLabel setter, which stores the index back and hides the
            // abbreviation; a null result is ignored and the abbreviation stays visible.
            ImageLabel = ImageLabel.GetImageLabel(_input.ImageLabelIndex);
            InitializeTripPointObjectViewModels();
        }

        public string Abbreviation
        {
            get
            {
                return _input.Abbreviation;
            }

            set
            {
                if (value == _input.Abbreviation)
                {
                    return;
                }

                _input.Abbreviation = value;
                
                OnPropertyChanged("Abbreviation");
            }
        }

        public Visibility AbbreviationVisibility
        {
            get
            {
                return _abbreviationVisibility;
            }

            set
            {
                if (value == _abbreviationVisibility)
                {
                    return;
                }

                _abbreviationVisibility = value;

                OnPropertyChanged("AbbreviationVisibility");
            }
        }

        public string ActiveStateDescription
        {
            get
            {
                // A null input falls back to Macro.Invalid, which appears in none of the lists
                // below.
                var macro = _input?.GetMacro() ?? Macro.Invalid;
                var chMaxAssoc = new Collection<Macro>
                {
                    Macro.CV_MaxAssocChannel, Macro.IM_MaxAssocChannel, Macro.NM_MaxAssocChannel,
                    Macro.PTT_MaxAssocChannel
                };

                Collection<Macro> chIncAssocList = new Collection<Macro>();
                // The dictionary indexer throws KeyNotFoundException when the control head has no
                // entry; a null entry gives false.
                var isButton = ControlHeadStaticHelper.ControlHeadButtonDictionary[ControlHeadIdentifier]
                    ?.Contains(PhysicalId) ?? false;

                // Only this control head treats its analog and slide switches as knob positions;
                // they join both lists, so the knob test below must come before the max-channel
                // test.
                if (ControlHeadIdentifier == ControlHeadIdentifier.EfloraWideScreen7)
                {
                    chIncAssocList.AddRange(new Collection<Macro>
                    {
                        Macro.K_09_Left_Horizontal_Analog_Switch,
                        Macro.K_10_Right_Horizontal_Analog_Switch,
                        Macro.K_11_Right_Vertical_Analog_Switch,
                        Macro.SlideSwitchInc, Macro.SlideSwitchDec,
                        Macro.LeftSlideSwitchInc, Macro.LeftSlideSwitchDec
                    });
                    chMaxAssoc.AddRange(chIncAssocList);
                }

                if (chMaxAssoc.Contains(macro))
                {
                    isButton = false;
                }

                // Example: CV_MaxAssocChannel gives an empty name, so the result starts with " is
                // "; SlideSwitchInc on EfloraWideScreen7 gives the knob position text; anything
                // else gives the button text when PhysicalId is in the control head's button list,
                // else the input text.
                var inputName = chIncAssocList.Contains(macro)
                    ? Strings.KnobPostionNoCaps
                    : chMaxAssoc.Contains(macro)
                        ? string.Empty
                        : isButton
                            ? Strings.ButtonNoCaps
                            : Strings.InputNoCaps;

                return $"{inputName} is {Strings.SwitchedToNoCaps}";
            }
        }

        /// <summary>
        /// Null and same-instance assignments are ignored, so once the constructor has set it the
        /// property does not become null through this setter.
        /// </summary>
        public StateViewModel ActiveStateViewModel
        {
            get
            {
                return _activeStateViewModel;
            }

            set
            {
                if (value == null)
                {
                    return;
                }

                if (value == _activeStateViewModel)
                {
                    return;
                }

                _activeStateViewModel = value;

                OnPropertyChanged("ActiveStateViewModel");
            }
        }

        public int Average
        {
            get
            {
                // Exact type comparison: only an object whose runtime type is AnalogInput itself
                // counts, unlike the `is` tests used for trip points; any other input reads 1 here
                // and ignores writes.
                if (_input.GetType() != typeof(AnalogInput))
                {
                    return 1;
                }

                return (_input as AnalogInput).Average;    
            }

            set
            {
                if (_input.GetType() != typeof(AnalogInput))
                {
                    return;
                }

                if (value == (_input as AnalogInput).Average)
                {
                    return;
                }

                (_input as AnalogInput).Average = value;

                OnPropertyChanged("Average");
            }
        }

        /// <summary>
        /// Builds a new brush on each read and raises no change of its own when the active state
        /// changes; RefreshView raises it. State index 0 gets one color pair and every other index
        /// the other pair.
        /// </summary>
        public LinearGradientBrush ControlHeadButtonBackgroundBrush
        {
            get
            {
                return new LinearGradientBrush
                {
                    StartPoint = new Point(0, 0), 
                    EndPoint = new Point(0, 1),
                    GradientStops =
                    {
                        new GradientStop
                        {
                            Color = ActiveStateViewModel.Index != 0 ? Color.FromArgb(255, 253, 90, 68) : Color.FromArgb(255, 98, 192, 253),
                            Offset = 0
                        },
                        new GradientStop
                        {
                            Color = ActiveStateViewModel.Index != 0 ? Color.FromArgb(255, 255, 63, 38) : Color.FromArgb(255, 43, 145, 207),
                            Offset = 1.1
                        }
                    }
                };
            }
        }

        public SolidColorBrush ControlHeadButtonOuterBorderBrush
        {
            get
            {
                // Same index rule as the background brush.
                return new SolidColorBrush(ActiveStateViewModel.Index != 0 ? Color.FromArgb(255, 173, 22, 2) : Color.FromArgb(255, 30, 122, 178));
            }
        }

        public ControlHeadIdentifier ControlHeadIdentifier
        {
            get
            {
                return _owner.ControlHeadIdentifier;
            }
        }

        public ActivationType ElectricalConnection
        {
            get
            {
                return _input.ActivationType;
            }

            set
            {
                if (value == _input.ActivationType)
                {
                    return;
                }

                _input.ActivationType = value;

                OnPropertyChanged("ElectricalConnection");
            }
        }

        public CustomTime HoldTime
        {
            get
            {
                return CustomTime.GetHoldTime(_input.HoldTime);
            }

            set
            {
                if (value == null)
                {
                    return;
                }

                // Compares with the cached instance, not with the getter's result; _holdTime
                // starts null, so the first non-null assignment always reaches the model.
                if (value == _holdTime)
                {
                    return;
                }

                _input.HoldTime = value.Value;
                _holdTime = value;
                OnPropertyChanged("HoldTime");
            }
        }

        public ImageLabel ImageLabel
        {
            get
            {
                return _imageLabel;
            }

            set
            {
                if (value == null)
                {
                    return;
                }

                if (value == _imageLabel)
                {
                    return;
                }

                // The index goes to the model before the cache is updated, and the abbreviation is
                // hidden because a label now takes its place.
                _input.ImageLabelIndex = value.Index;
                _imageLabel = value;

                OnPropertyChanged("ImageLabel");
                AbbreviationVisibility = Visibility.Hidden;
            }
        }

        public InputMode InputMode
        {
            get
            {
                return _input.InputMode;
            }

            set
            {
                if (value == _input.InputMode)
                {
                    return;
                }

                // When the confirmation is declined the model keeps its old mode, but the
                // notifications below are still raised.
                if (CommitInputModeChange(value))
                {
                    _input.InputMode = value;    
                }

                // The queued notification runs after the current binding update finishes, so a
                // control that shows a rejected mode reads the model's unchanged value again; the
                // immediate one covers the accepted case.
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() => OnPropertyChanged("InputMode")));

                OnPropertyChanged("InputMode");
                // Reading this property afterwards can reset SaveState and Wrapping, as its getter
                // shows.
                OnPropertyChanged("WrapSaveStateVisibility");
            }
        }

        public bool IsChecked
        {
            get
            {
                return _isChecked;
            }

            set
            {
                if (value == _isChecked)
                {
                    return;
                }

                _isChecked = value;
                OnPropertyChanged("IsChecked");
            }
        }

        public bool IsEnabled
        {
            get
            {
                return _input.Enabled;
            }

            set
            {
                if (value == _input.Enabled)
                {
                    return;
                }

                _input.Enabled = value;
                OnPropertyChanged("IsEnabled");
            }
        }

        public string LastAnalogTripPointStateName
        {
            get
            {
                // Example: 4 states give "Press 3", the same name UpdateTripObjectProperties gives
                // the trip point at index 3.
                return string.Format(CultureInfo.InvariantCulture, "Press {0}", StateViewModels.Count - 1);
            }
        }

        public string Name
        {
            get
            {
                return _input.Name;
            }

            set
            {
                if (value == _input.Name)
                {
                    return;
                }

                _input.Name = value;
                OnPropertyChanged("Name");
            }
        }

        public byte PhysicalId
        {
            get
            {
                return _input.PhysicalId;
            }
        }

        /// <summary>
        /// Hides the Power Input's option.
        /// </summary>
        public Visibility PowerInputVisibility
        {
            get
            {
                return Visibility.Collapsed;
            }
        }

        public byte Priority
        {
            get
            {
                return _input.Priority;
            }

            set
            {
                if (value == _input.Priority)
                {
                    return;
                }

                _input.Priority = value;
                OnPropertyChanged("Priority");
            }
        }

        public bool SaveState
        {
            get
            {
                return _input.SaveState;
            }

            set
            {
                if (value == _input.SaveState)
                {
                    return;
                }

                _input.SaveState = value;
                OnPropertyChanged("SaveState");
            }
        }
        
        public ObservableCollection<StateViewModel> StateViewModels
        {
            get
            {
                if (_stateViewModels == null)
                {
                    InitializeStateViewModels();
                }

                return _stateViewModels;
            }
        }

        /// <summary>
        /// Stays null for inputs that are not AnalogInput; otherwise it is the default view of
        /// TripPointObjectViewModels, sorted by TripPoint descending.
        /// </summary>
        public ICollectionView TripPointObjectsCollectionView { get; set; }

        public ObservableCollection<TripPointObjectViewModel> TripPointObjectViewModels
        {
            get
            {
                if (_tripPointObjectViewModels == null)
                {
                    _tripPointObjectViewModels = new ObservableCollection<TripPointObjectViewModel>();
                }

                return _tripPointObjectViewModels;
            }
        }

        public CustomTime UpdateTime
        {
            get
            {
                if (_input.GetType() != typeof(AnalogInput))
                {
                    // Inputs not exactly of type AnalogInput report the first entry of
                    // CustomTime.UpdateTimes and ignore writes.
                    return CustomTime.UpdateTimes[0];
                }

                return CustomTime.GetUpdateTime((_input as AnalogInput).Update);
            }

            set
            {
                if (_input.GetType() != typeof(AnalogInput))
                {
                    return;
                }

                if (value == null)
                {
                    return;
                }

                if (value == _updateTime)
                {
                    return;
                }

                (_input as AnalogInput).Update = value.Value;
                _updateTime = value;
                OnPropertyChanged("UpdateTime");
            }
        }

        public bool Wrapping
        {
            get
            {
                return _input.Wrapping;
            }

            set
            {
                if (value == _input.Wrapping)
                {
                    return;
                }

                _input.Wrapping = value;
                OnPropertyChanged("Wrapping");
            }
        }

        /// <summary>
        /// Hides the Wrapping and SaveState options for inputs, which don't 
        /// apply to the input, which aren't a toggle or lock mode.
        /// </summary>
        public Visibility WrapSaveStateVisibility
        {
            // The getter has side effects: for any mode other than Lock, Toggle or Sync each read
            // forces SaveState to false and Wrapping to true through their setters, which raise
            // their own notifications if the values change.
            get
            {
                switch (InputMode)
                {
                    case InputMode.Lock:
                    case InputMode.Toggle:
                    case InputMode.Sync:
                        return Visibility.Visible;
                    default:
                        SaveState = false;
                        Wrapping = true;
                        return Visibility.Collapsed;
                }
            }
        }
        
        /// <summary>
        /// Raises notifications for values that can go stale without their own setters running,
        /// such as the description and brushes that depend on the active state and the macro.
        /// </summary>
        public void RefreshView()
        {
            OnPropertyChanged("Abbreviation");
            OnPropertyChanged("Name");
            OnPropertyChanged("ActiveStateDescription");
            OnPropertyChanged("PowerInputVisibility");
            OnPropertyChanged("ControlHeadButtonBackgroundBrush");
            OnPropertyChanged("ControlHeadButtonOuterBorderBrush");
        }

        /// <summary>
        /// Bypasses the setter, which ignores null, so the cached label can be cleared; the
        /// abbreviation is shown in its place.
        /// </summary>
        public void RemoveImageLabel()
        {
            _imageLabel = null;
            _input.ImageLabelIndex = 255;
            OnPropertyChanged("ImageLabel");
            AbbreviationVisibility = Visibility.Visible;
        }

        public override string ToString()
        {
            if (!string.IsNullOrEmpty(Name))
            {
                // Example: PhysicalId 10, name "Horn" and priority 3 give "[0x0A] | Horn |
                // Priority:3".
                return string.Format(CultureInfo.InvariantCulture, "[0x{0}] | {1} | Priority:{2}", PhysicalId.ToString("X2", CultureInfo.InvariantCulture), Name, (int)Priority);
            }
            
            // With no name, the full type name is returned.
            return GetType().ToString();
        }

        public void UpdateImageLabels()
        {
            // Goes through the setter, so a null or identical label leaves everything unchanged.
            ImageLabel = ImageLabel.GetKnobSlideSwitchImageLabel(_input.ImageLabelIndex);
        }

        public void UpdateName()
        {
            OnPropertyChanged("Name");
        }

        public void UpdateStateList()
        {
            // This replaces the collection and moves StateViewModels_CollectionChanged to the new
            // list, so edits to it are mirrored to the model.
            var activeIndex = _stateViewModels == null ? -1 : _stateViewModels.IndexOf(_activeStateViewModel);

            if (_stateViewModels != null)
            {
                _stateViewModels.CollectionChanged -= StateViewModels_CollectionChanged;
            }

            InitializeStateViewModels();
            _stateViewModels.CollectionChanged += StateViewModels_CollectionChanged;

            // If the rebuilt list is too short for the old active position, ActiveStateViewModel
            // keeps its previous object.
            if (activeIndex >= 0 && activeIndex < _stateViewModels.Count)
            {
                ActiveStateViewModel = _stateViewModels[activeIndex];
            }

            OnPropertyChanged("StateViewModels");
        }

        protected override void Dispose(bool disposing)
        {
            // The flag makes a repeated call skip the unhooking, while the base Dispose still runs
            // each time.
            if (!_disposed)
            {
                if (disposing)
                {
                    // This must be the same collection instance the handler was attached to.
                    // UpdateStateList replaces it and moves the handler to the new instance.
                    StateViewModels.CollectionChanged -= StateViewModels_CollectionChanged;

                    foreach (var tripPointObjectViewModel in TripPointObjectViewModels)
                    {
                        tripPointObjectViewModel.PropertyChanged -= InputViewModel_PropertyChanged;
                    }
                }

                _disposed = true;
            }

            base.Dispose(disposing);
        }

        private bool CommitInputModeChange(InputMode newInputMode)
        {
            // Only a switch to Static or Override with more than two states asks the user; any
            // other case returns true at once. Button1 confirms, while Button2 or a null result
            // refuses.
            if (newInputMode == InputMode.Static || newInputMode == InputMode.Override)
            {
                if (StateViewModels.Count > 2)
                {
                    var result = ShowCommitInputModeChangeWindow();
                    return result != null && result == AlranoDialogWindowResult.Button1;
                }
            }

            return true;
        }

        private void InitializeStateViewModels()
        {
            // Replaces the collection without moving any handler; the constructor and
            // UpdateStateList attach StateViewModels_CollectionChanged to the new instance
            // themselves.
            _stateViewModels = new ObservableCollection<StateViewModel>();

            foreach (var state in _input.States)
            {
                _stateViewModels.Add(new StateViewModel(state));
            }
        }

        private void InitializeTripPointObjectViewModels()
        {
            // An `is` test, so classes derived from AnalogInput also get trip point view models.
            if (!(_input is AnalogInput))
            {
                return;
            }

            foreach (var tripPointObject in (_input as AnalogInput).TripPointObjects)
            {
                TripPointObjectViewModels.Add(new TripPointObjectViewModel(tripPointObject));
                TripPointObjectViewModels.Last().PropertyChanged += InputViewModel_PropertyChanged;
            }

            // Runs once every view model exists, because each one's ranges depend on its
            // neighbours.
            UpdateTripObjectProperties();

            // GetDefaultView returns the shared default view of this collection, so the sort
            // applies to every control bound to it; the bound calculations still use the unsorted
            // collection order.
            TripPointObjectsCollectionView = CollectionViewSource.GetDefaultView(TripPointObjectViewModels);
            TripPointObjectsCollectionView.SortDescriptions.Add(
                new SortDescription("TripPoint", ListSortDirection.Descending));
        }

        private void InputViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only these two values shift neighbouring ranges; UpdateTripObjectProperties sets
            // just Name and the bound arrays.
            if (e.PropertyName == "UpperTripPoint" || e.PropertyName == "LowerTripPoint")
            {
                UpdateTripObjectProperties();
            }
        }

        /// <summary>
        /// Model states changed from outside: rebuilds the view models in the same collection
        /// instance, so bindings and Dispose still refer to it.
        /// </summary>
        private void InputStates_OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Before the list has been built there is nothing to sync; the lazy getter reads the
            // model later.
            if (_stateViewModels == null)
            {
                return;
            }
            
            // Prevent udnecessary recursions.
            _stateViewModels.CollectionChanged -= StateViewModels_CollectionChanged;

            // Clear raises Reset and each Add raises Add on this list; with the handler still
            // attached they would be mirrored back into the model.
            _stateViewModels.Clear();
            
            if (_input == null || _input.States == null)
            {
                return;
            }

            for (var i = 0; i < _input.States.Count; i++)
            {
                _stateViewModels.Add(new StateViewModel(_input.States[i]));
            }

            _stateViewModels.CollectionChanged += StateViewModels_CollectionChanged;
        }

        private void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if ((sender as ProgramViewModel)?.ActiveInputViewModel == null)
            {
                return;
            }

            // Make sure that the view sees the new ActiveInputViewModel instance.
            if (e.PropertyName == "ActiveInputViewModel")
            {
                // Refreshes this instance whether or not it is the new active input.
                RefreshView();
            }
        }

        /// <summary>
        /// Shows a modal warning and blocks until it closes, then returns whatever result the
        /// dialog's view model recorded.
        /// </summary>
        private AlranoDialogWindowResult? ShowCommitInputModeChangeWindow()
        {
            var viewModel = new AlranoDialogWindowViewModel();
            var view = new AlranoDialogWindowView(viewModel);

            viewModel.ImageSource = new Uri("pack://application:,,,/Images/warningIcon.png", UriKind.Absolute);
            viewModel.DefaultButton = 1;
            viewModel.ButtonOneResult = AlranoDialogWindowResult.Button1;
            viewModel.ButtonTwoResult = AlranoDialogWindowResult.Button2;
            viewModel.WindowTitle = Strings.RemoveStateWarning;
            viewModel.WindowHeader = "Attempting to remove states.";
            viewModel.WindowText = Strings.CommitInputModeChangeWarningMessage;

            view.ShowDialog();

            return viewModel.WindowResult;
        }

        /// <summary>
        /// Mirrors edits of the view model list into the model; only Add and Remove are forwarded,
        /// each using only the first item of the event, while Replace, Move and Reset are not
        /// forwarded.
        /// </summary>
        private void StateViewModels_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Prevent udnecessary recursions.
            _input.States.CollectionChanged -= InputStates_OnCollectionChanged;

            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    _input.States.Add((e.NewItems[0] as StateViewModel).State);

                    if (_input is AnalogInput)
                    {
                        // Relies on adding the state to the model having appended a trip point
                        // object; the last one in the model's list is wrapped and hooked.
                        TripPointObjectViewModels.Add(
                            new TripPointObjectViewModel((_input as AnalogInput).TripPointObjects[(_input as AnalogInput).TripPointObjects.Count - 1]));
                        TripPointObjectViewModels.Last().PropertyChanged += InputViewModel_PropertyChanged;
                        UpdateTripObjectProperties();
                    }

                    break;
                case NotifyCollectionChangedAction.Remove:
                    if (e.OldItems != null)
                    {
                        _input.States.Remove((e.OldItems[0] as StateViewModel).State);

                        // Renumbers the remaining states by position; removing index 1 of 4 moves
                        // the former indices 2 and 3 to 1 and 2.
                        foreach (var stateViewModel in StateViewModels)
                        {
                            // Make sure that we keep state names up-to-date and in order.
                            stateViewModel.UpdateNameAndIndex(StateViewModels.IndexOf(stateViewModel));
                        }
                        
                        // Always drops the last trip point view model whichever state was removed,
                        // then recomputes names and bounds for the rest.
                        if (_input is AnalogInput && TripPointObjectViewModels.Count > 0)
                        {
                            TripPointObjectViewModels[TripPointObjectViewModels.Count - 1].PropertyChanged -=
                                InputViewModel_PropertyChanged;
                            TripPointObjectViewModels.RemoveAt(TripPointObjectViewModels.Count - 1);
                            UpdateTripObjectProperties();
                        }
                    }

                    break;
            }

            // Put this event handler back in action --- this could very well trigger a recursion.
            _input.States.CollectionChanged += InputStates_OnCollectionChanged;
        }

        /// <summary>
        /// For each trip point view model in collection order, sets its name and the 0.1-step
        /// values offered for its lower and upper trip points, so neighbouring ranges don't
        /// overlap.
        /// </summary>
        private void UpdateTripObjectProperties()
        {
            if (TripPointObjectViewModels == null)
            {
                return;
            }
            if (TripPointObjectViewModels.Count == 0)
            {
                return;
            }

            foreach (var tripPointObject in TripPointObjectViewModels)
            {
                var index = TripPointObjectViewModels.IndexOf(tripPointObject);

                // Index 0 is named "OFF" and any index i above 0 is named "Press i".
                tripPointObject.Name = index == 0 ? "OFF" : "Press " + index;

                var previousTripPointObject = index > 0 ? TripPointObjectViewModels[index - 1] : null;
                var nextTripPointObject = index + 1 <= TripPointObjectViewModels.Count - 1
                                              ? TripPointObjectViewModels[index + 1]
                                              : null;

                if (previousTripPointObject == null)
                {
                    // First trip point: lower choices run from 0.0 to one step past its upper trip
                    // point; an upper value of 2.0 gives 22 values, 0.0 through 2.1. Math.Round(i
                    // * .1, 1) removes float noise such as 0.30000000000000004.
                    tripPointObject.LowerBounds = Enumerable.Range(0, (int)(tripPointObject.UpperTripPoint / .1) + 2).Select(i => Convert.ToDouble(Math.Round(i * .1, 1))).ToArray();
                }
                else
                {
                    // Otherwise choices start one step above the previous upper trip point and end
                    // at this one: previous 2.0 and own 3.5 give start 21 and count 15, so 2.1
                    // through 3.5; an own upper below the previous makes the count negative and
                    // Enumerable.Range throws ArgumentOutOfRangeException.
                    var start = (int)Math.Round((previousTripPointObject.UpperTripPoint / .1) + 1);
                    var count = (int)Math.Round((tripPointObject.UpperTripPoint / .1)) - start + 1;
                    tripPointObject.LowerBounds = Enumerable.Range(start, count).Select(i => Convert.ToDouble(Math.Round(i * .1, 1))).ToArray();
                }

                if (nextTripPointObject == null)
                {
                    // Last trip point: upper choices run from its lower trip point to 15.3; a
                    // lower value of 5.0 gives start 50 and count 104, so 5.0 through 15.3, while
                    // a lower value above 15.4 makes the count negative.
                    var start = (int)Math.Round((tripPointObject.LowerTripPoint / .1));
                    var count = (int)Math.Round((15.3 / .1)) - start + 1;
                    tripPointObject.UpperBounds = Enumerable.Range(start, count).Select(i => Convert.ToDouble(Math.Round(i * .1, 1))).ToArray();
                }
                else
                {
                    // Otherwise they stop one step below the next trip point's lower value: own
                    // lower 2.1 and next lower 3.6 give start 21 and count 35 - 21 + 1 = 15, so
                    // 2.1 through 3.5.
                    var start = (int)Math.Round((tripPointObject.LowerTripPoint / .1));
                    var count = (int)Math.Round(nextTripPointObject.LowerTripPoint / .1 - 1) - start + 1;
                    tripPointObject.UpperBounds = Enumerable.Range(start, count).Select(i => Convert.ToDouble(Math.Round(i * .1, 1))).ToArray();
                }
            }
        }
    }
}
