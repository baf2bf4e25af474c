/*
 * View model for the hardware-selection window. It keeps two copies of most choices: "Current…"
 * values that the window edits, and committed values (LightbarOption, CanModuleOption,
 * ExpansionOption, the selected accessory and rear inner edge strings, HasArmIntegratedLamps) that
 * SetHardwareValuesFromCurrentConfiguration copies across when the user accepts. The constructor
 * seeds state from the owner's configuration, application resources and the connected USB product
 * id, then subscribes to the owner's ACM-connected event. Control head and committed CAN/expansion
 * changes flow into the shared configuration through UpdateSirenOption and
 * UpdateExtraInputsIdentifier. The update command validates, warns if the configuration checksum
 * differs, commits, pushes accessories to the controller and closes the window.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using log4net;
using Alrano.Cantrol.Enums;
using Alrano.Cantrol.Model;
using Alrano.Cantrol.Properties;
using Alrano.Cantrol.StaticHelper;
using Alrano.Cantrol.View;
using Alrano.Core.Model;
using Alrano.Core.ViewModel;
using Alrano.IO;
using Alrano.IO.Enums;
using Alrano.WPF;
using Alrano.WPF.Controls;

namespace Alrano.Cantrol.ViewModel
{
    /// <summary>
    ///   ChooseHardwareViewModel presents the user with hardware options
    /// </summary>
    public class ChooseHardwareViewModel : ViewModelBase
    {
        /// <summary>
        /// Configuration object taken from the owner. ControlHeadIdentifier, ExpansionOption,
        /// ExtraInputsIdentifier and the ARM identifier are read and written on it directly, with
        /// no local backing field.
        /// </summary>
        private readonly CantrolConfiguration _configuration;
        /// <summary>
        /// Starts at 8, the first entry of AvailableLampCounts; the setter does not check the value
        /// against that list.
        /// </summary>
        private int _activeArmTaLampCount;
        private bool _bottomRowEnabled = true;
        /// <summary>
        /// Committed CAN module choice. Its setter recomputes InputAccessoryOption and the
        /// configuration's ExtraInputsIdentifier, unlike the editing copy in
        /// _currentCanModuleOption.
        /// </summary>
        private CanModuleOption _canModuleOption;
        private ArmIdentifier _currentAcmGenerationOption;
        /// <summary>
        /// Starts as the description text of AccessoryId.None. Accessory fields hold display
        /// strings, so all later matching is by exact string comparison against enum descriptions.
        /// </summary>
        private string _currentAccessory = WPF.EnumHelper.GetDescription(AccessoryId.None);
        private CanModuleOption _currentCanModuleOption;
        private bool _currentExpansionOption;
        private bool _currentExternalSirenOption;
        private LightbarOption _currentLightbarOption;
        /// <summary>
        /// The three rear inner edge editing fields are null until chosen. Validate rejects null or
        /// empty values while rear options are enabled, and choosing a non-rear accessory resets
        /// them to null.
        /// </summary>
        private string _currentSelectedRearInnerEdgeLightCount;
        private string _currentSelectedRearInnerEdgeLightType;
        private string _currentSelectedRearInnerEdgePosition;
        private ICommand _discardMyHardwareCommand;
        private bool _defaultLightbarEnabled = true;
        private bool _expansionSoftwareEnabled = true;
        private bool _externalSirenOption;
        private ExtraInputsIdentifier _extraInputsIdentifier;
        private bool _hasArmIntegratedLamps;
        private InputAccessory _inputAccessoryOption;
        private bool _isInitialHardwareSetup;
        private LightbarOption _lightbarOption;
        private OutputType _lightType;
        /// <summary>
        /// Committed accessory string that SetSelectedAccessories translates into the controller's
        /// two accessory slots.
        /// </summary>
        private string _selectedAccessory = WPF.EnumHelper.GetDescription(AccessoryId.None);
        private string _selectedRearInnerEdgeLightCount;
        private string _selectedRearInnerEdgeLightType;
        private string _selectedRearInnerEdgePosition;
        private ICommand _setupMyHardwareCommand;
        /// <summary>
        /// Starts on TopRow; UpdateSirenOption may also force TopRow for some control heads during
        /// construction.
        /// </summary>
        private SirenOption _sirenOption = SirenOption.TopRow;
        private Visibility _sirenOptionVisibility;
        private TrafficAdvisorOption _trafficAdvisorOption = TrafficAdvisorOption.Yes;
        private ICommand _updateMyHardwareCommand;
        private bool _currentHasArmIntegratedLamps;
        private ShellWindowViewModel _owner;
        /// <summary>
        /// Non-null only while an ACM mismatch dialog is open. Both OwnerOnAcmConnected and the
        /// CurrentAcmGenerationOption setter check it, so a second mismatch dialog is not stacked
        /// on top of the first.
        /// </summary>
        private AlranoDialogWindowView _acmDialogView;
        
        /// <summary>
        /// Becomes true only after an ACM-connected event arrives with initializing set. Until
        /// then, every connect event is accepted without asking the user.
        /// </summary>
        private bool hasInitialized;

        /// <summary>
        ///   ChooseHardwareViewModel constructor
        /// </summary>
        /// <param name="owner">ShellWindowViewModel - the initiating view model</param>
        /// <exception cref="ArgumentNullException">
        ///   When the <paramref name="owner" /> parameter is <see langword="null" />.
        /// </exception>
        public ChooseHardwareViewModel(ShellWindowViewModel owner)
        {
            // The exception's parameter name comes from the Strings resource.
            _owner = owner ?? throw new ArgumentNullException(Strings.OwnerParameter);
            
            // Must be set before CurrentAcmGenerationOption is assigned below, because that setter
            // and the methods it calls read _configuration and _owner.
            _configuration = owner.Configuration;

            // so far, the CurrentAcmGenerationOption is (or, ideally, SHOULD BE)
            // set to ArmIdentifier.None - this mean nothing is connected. next
            // step is to set the CurrentAcmGenerationOption by iterating through
            // our currently known ACMS and selecting the right one based on the
            // ProductId of the connected device.
            var tuple =
                Controllers.CantrolController.ValidUsbProductIdCollection?.FirstOrDefault(tuple =>
                tuple?.Item3 == owner.AsynchronousCommunication?.ProductId);
            
            // Looks up the connected device's product id in the controller's table; each entry is
            // a tuple whose Item3 is a product id and Item2 the matching ARM identifier. A null
            // table or no match yields ArmIdentifier.None. Assigning through the property means a
            // value that differs from the field runs the setter's mismatch check and
            // UpdateOptionsForGeneration2.
            CurrentAcmGenerationOption = _configuration.ArmIdentifier = tuple?.Item2 ?? ArmIdentifier.None;

            // Optional resource. It is written straight into the configuration, bypassing the
            // ControlHeadIdentifier setter, so the siren rules are applied by the explicit
            // UpdateSirenOption call below. A resource of another type would throw on the cast.
            if (Application.Current.Resources.Contains("DefaultControlHead"))
            {
                _configuration.ControlHeadIdentifier = (ControlHeadIdentifier)Application.Current.Resources["DefaultControlHead"];
            }
            // Optional resource that preselects the input accessory; it feeds the initial CAN
            // module choice below.
            if (Application.Current.Resources.Contains("InputAccessoryOption"))
            {
                InputAccessoryOption = (InputAccessory)Application.Current.Resources["InputAccessoryOption"];
            }

            // Sets BottomRowEnabled and may force SirenOption to TopRow for the configured head.
            UpdateSirenOption(_configuration.ControlHeadIdentifier);
            
            // InputAccessoryOption is read before CanModuleOption is assigned, because that setter
            // can overwrite it. For example, with the resource set to Auxiliary this gives None.
            // If that differs from the committed field, UpdateExtraInputsIdentifier then sets
            // InputAccessoryOption to Auxiliary only when the configuration's
            // ExpansionOutputOption is true, and to None otherwise.
            var currentCanModuleOption = InputAccessoryOption == InputAccessory.CanModule ? CanModuleOption.Yes : CanModuleOption.None;
            CurrentCanModuleOption = currentCanModuleOption;
            CanModuleOption = currentCanModuleOption;
            // Construction starts in first-time mode; this makes AcmGenerationIsEnabled true and
            // turns on the grey border brush.
            _isInitialHardwareSetup = true;
            _hasArmIntegratedLamps = _currentHasArmIntegratedLamps = true;

            // Fields are set directly here, so no change notifications are raised before the view
            // binds.
            _activeArmTaLampCount = 8;
            _lightType = OutputType.Off;
            // From here on, ACM connect events from the owner drive CurrentAcmGenerationOption.
            owner.OnAcmConnected += OwnerOnAcmConnected;
        }

        /// <summary>
        /// Handles an ACM being connected. Any event marked initializing, and every event before
        /// the first such one, simply adopts the reported id. Later events that report a different
        /// id either switch automatically, are declined, or ask the user first.
        /// </summary>
        private void OwnerOnAcmConnected(ArmIdentifier id, bool initializing)
        {
            if (initializing || !hasInitialized)
            {
                // UpdateOptionsForGeneration2 is called explicitly as well, so it also runs when
                // id already equals the current value and the setter returns early.
                CurrentAcmGenerationOption = id;
                UpdateOptionsForGeneration2();
                // Only an event with initializing true latches the flag; a non-initializing first
                // event leaves it false, so the next event is also accepted without asking.
                hasInitialized |= initializing;
            }
            else if (id != CurrentAcmGenerationOption && _acmDialogView is null)
            {
                // Defaults to Yes, so when the hardware window is not visible the connected id is
                // adopted without a prompt.
                var statusVal = AlranoDialogWindowResult.Yes;
                if (_owner?.ChooseHardwareIsVisible ?? false)
                {
                    // Outside first-time setup, a generation-three control head locks the ACM
                    // selector (see AcmGenerationIsEnabled), so the switch is declined without
                    // asking.
                    if(!IsInitialHardwareSetup && Constants.CANTROL_GENERATION_THREE_CONTROL_HEADS.Contains(this.ControlHeadIdentifier))
                    {
                        statusVal = AlranoDialogWindowResult.No;
                    }
                    else
                    {
                        var vm = new AlranoDialogWindowViewModel();
                        _acmDialogView = new AlranoDialogWindowView(vm);
                        vm.DefaultButton = 1;
                        vm.ImageSource = new Uri("pack://application:,,,/Images/warningIcon.png", UriKind.Absolute);
                        vm.ButtonOneText = "Yes";
                        vm.ButtonTwoText = "No";
                        vm.ButtonOneResult = AlranoDialogWindowResult.Yes;
                        vm.ButtonTwoResult = AlranoDialogWindowResult.No;
                        vm.WindowTitle = "Difference Found";
                        vm.WindowHeader = "Difference Between Connected ACM and Selection";
                        vm.WindowText = "The connected CanTrol ACM version does not match the currently " +
                                        "selected ACM version, would you like to switch the ACM " +
                                        "selection to the currently connected version?";
                        // Modal call; it blocks until the dialog closes. _acmDialogView stays set
                        // meanwhile, which blocks nested prompts.
                        _acmDialogView.ShowDialog();
                        // WindowResult is nullable; if the dialog closes with no result, statusVal
                        // keeps its default of Yes and the switch still happens.
                        if (vm.WindowResult.HasValue)
                        {
                            statusVal = vm.WindowResult.Value;
                        }
                    }
                }
                if(statusVal == AlranoDialogWindowResult.Yes)
                {
                    // _acmDialogView is still non-null here when the dialog was shown, so the
                    // setter skips its own confirmation prompt.
                    CurrentAcmGenerationOption = id;
                    UpdateOptionsForGeneration2();
                }
                
                // Cleared on every path through this branch so the next mismatch can prompt again.
                _acmDialogView = null;
            }
        }

        #region Public Properties

        /// <summary>
        /// Retrieves a <see cref="Collection{int}"/> for displaying the
        /// <see cref="Alrano.Cantrol.ViewModel.ChooseHardwareViewModel.ActiveArmTaLampCount"/>
        /// options.
        /// </summary>
        public static Collection<int> AvailableLampCounts => new Collection<int> { 8, 7, 6, 5, 4 };

        /// <summary>
        ///   Gets/Sets the <see cref="_currentHasArmIntegratedLamps" />
        /// </summary>
        public bool CurrentHasArmIntegratedLamps
        {
            // No equality check, so every assignment raises PropertyChanged.
            get { return _currentHasArmIntegratedLamps; }
            set
            {
                _currentHasArmIntegratedLamps = value;
                OnPropertyChanged("CurrentHasArmIntegratedLamps");
            }
        }

        /// <summary>
        ///   Gets/Sets the <see cref="_activeArmTaLampCount" />
        /// </summary>
        public int ActiveArmTaLampCount
        {
            get
            {
                return _activeArmTaLampCount;
            }
            set
            {
                // Equality check avoids redundant change notifications; the same pattern recurs in
                // most setters below.
                if (value == _activeArmTaLampCount)
                {
                    return; 
                }
                _activeArmTaLampCount = value;
                OnPropertyChanged("ActiveArmTaLampCount");
            }
        }

        /// <summary>
        ///   Gets the AvailableAccessories
        /// </summary>
        public Collection<string> AvailableAccessories
        {
            get
            {
                // Builds a new list on each read. The entries are enum description strings, and
                // the "(rear)" check in the accessory setters and the comparisons in
                // SetSelectedAccessories depend on these exact texts.
                var accessories = new Collection<string>
                {
                    WPF.EnumHelper.GetDescription(AccessoryId.None),
                    WPF.EnumHelper.GetDescription(AccessoryId.Auxiliary360OrClearwaterLightsUnit),
                    WPF.EnumHelper.GetDescription(AccessoryId.TwoWayLed),
                    WPF.EnumHelper.GetDescription(AccessoryId.TwoWayLedHigh),
                    WPF.EnumHelper.GetDescription(AccessoryId.RearInnerEdgeLight),
                    WPF.EnumHelper.GetDescription(AccessoryId.Auxiliary2OWithOutput5LightsUs2Way),
                    WPF.EnumHelper.GetDescription(AccessoryId.Auxiliary2OWithOutput5LightsUs2WayAndTwoWayLed),
                    WPF.EnumHelper.GetDescription(AccessoryId.Auxiliary2OWithOutput5LightsUs2WayAndTwoWayLedHigh),
                    WPF.EnumHelper.GetDescription(AccessoryId.RearInnerEdgeSixLampDuoAndAuxiliary2OWithOutput5Lights),
                    WPF.EnumHelper.GetDescription(AccessoryId.RearInnerEdgeSixLampDuoAndTwoWayLed),
                    WPF.EnumHelper.GetDescription(AccessoryId.RearInnerEdgeSixLampDuoAndTwoWayLedHigh)
                };

                return accessories;
            }
        }

        /// <summary>
        ///   Gets the AvailableRearInnerEdgeLightCount
        /// </summary>
        public Collection<string> AvailableRearInnerEdgeLightCount
        {
            get
            {
                // Six, six with end flasher and eight are always offered. Eight with end flasher
                // is added only when the chosen position is not Upper, and a null position also
                // allows it.
                var availableRearInnerEdgeLightCount = new Collection<string>
                {
                    WPF.EnumHelper.GetDescription(RearInnerEdgeLightCount.Six),
                    WPF.EnumHelper.GetDescription(RearInnerEdgeLightCount.SixAndEndFlasher),
                    WPF.EnumHelper.GetDescription(RearInnerEdgeLightCount.Eight)
                };

                // Mirrors the rule in AvailableRearInnerEdgePosition, so Upper and
                // EightAndEndFlasher are never offered together. The position setter raises a
                // change for this list so the view re-reads it.
                if (_currentSelectedRearInnerEdgePosition != WPF.EnumHelper.GetDescription(RearInnerEdgePosition.Upper))
                {
                    availableRearInnerEdgeLightCount.Add(WPF.EnumHelper.GetDescription(RearInnerEdgeLightCount.EightAndEndFlasher));
                }

                return availableRearInnerEdgeLightCount;
            }
        }

        /// <summary>
        ///   Gets the AvailableRearInnerEdgeLightType
        /// </summary>
        public Collection<string> AvailableRearInnerEdgeLightType
        {
            get
            {
                // Fixed two-item list, rebuilt on every read.
                return new Collection<string>
                    {
                        WPF.EnumHelper.GetDescription(RearInnerEdgeType.Duo),
                        WPF.EnumHelper.GetDescription(RearInnerEdgeType.Solo)
                    };
            }
        }

        /// <summary>
        ///   Gets the AvailableRearInnerEdgePosition
        /// </summary>
        public Collection<string> AvailableRearInnerEdgePosition
        {
            get
            {
                // Lower is always offered. Upper is offered unless the chosen count is
                // EightAndEndFlasher; the count setter raises a change for this list.
                var availableRearInnerEdgePosition = new Collection<string>
                    {
                        WPF.EnumHelper.GetDescription(RearInnerEdgePosition.Lower)
                    };

                if (CurrentSelectedRearInnerEdgeLightCount != WPF.EnumHelper.GetDescription(RearInnerEdgeLightCount.EightAndEndFlasher))
                {
                    availableRearInnerEdgePosition.Add(WPF.EnumHelper.GetDescription(RearInnerEdgePosition.Upper));
                }

                return availableRearInnerEdgePosition;
            }
        }

        /// <summary>
        ///   Gets/Sets the BottomRowEnabled
        /// </summary>
        public bool BottomRowEnabled
        {
            get
            {
                return _bottomRowEnabled;
            }
            set
            {
                if (value == _bottomRowEnabled)
                {
                    return;
                }
                _bottomRowEnabled = value;
                OnPropertyChanged("BottomRowEnabled");
            }
        }

        /// <summary>
        ///   Gets/Sets CanModuleOption
        /// </summary>
        public CanModuleOption CanModuleOption
        {
            get
            {
                return _canModuleOption;
            }
            set
            {
                if (value == _canModuleOption)
                {
                    return; 
                }
                _canModuleOption = value;
                // Recomputes the input accessory and extra inputs for the current head, with the
                // CAN module taking priority over the expansion option.
                UpdateExtraInputsIdentifier(ControlHeadIdentifier);

                OnPropertyChanged("CanModuleOption");
            }
        }

        /// <summary>
        ///   Gets/Sets ControlHeadIdentifier
        /// </summary>
        public ControlHeadIdentifier ControlHeadIdentifier
        {
            get
            {
                // Backed by the shared configuration, so any other holder of that configuration
                // sees the change immediately.
                return _configuration.ControlHeadIdentifier;
            }
            set
            {
                if (value == _configuration.ControlHeadIdentifier)
                {
                    return;
                }

                _configuration.ControlHeadIdentifier = value;

                // Order matters: UpdateSirenOption may force SirenOption, and through it the
                // lightbar options, before the extra inputs are recomputed for the new head.
                UpdateSirenOption(value);
                UpdateExtraInputsIdentifier(value);
                OnPropertyChanged("ControlHeadIdentifier");
            }
        }

        /// <summary>
        ///   Gets/Sets the CurrentAccessory
        /// </summary>
        public string CurrentAccessory
        {
            get
            {
                return _currentAccessory;
            }
            set
            {
                // Null assignments are ignored, so the value is never null.
                if (value == null)
                {
                    return;
                }
                else if (value == _currentAccessory)
                {
                    return;
                }

                // Case-insensitive substring test. Any description containing "(rear)" turns on
                // the rear inner edge pickers; any other accessory clears the three rear choices
                // through their setters.
                if(value.ToLower().Contains("(rear)"))
                {
                    EnableRearInnerEdgeOptions = true;
                }
                else
                {
                    ClearCurrentSelectedRearInnerEdge();
                    EnableRearInnerEdgeOptions = false;
                }

                _currentAccessory = value;
                // EnableRearInnerEdgeOptions has a private auto-setter that raises nothing, so
                // this notification is how bindings learn of its change.
                OnPropertyChanged("CurrentSelectedRearInnerEdgeLightCount");
                OnPropertyChanged("CurrentSelectedRearInnerEdgeLightType");
                OnPropertyChanged("CurrentSelectedRearInnerEdgePosition");
                OnPropertyChanged("CurrentAccessory");
                OnPropertyChanged("EnableRearInnerEdgeOptions");
            }
        }

        /// <summary>
        ///   Gets/Sets the CurrentAcmGenerationOption
        /// </summary>
        public ArmIdentifier CurrentAcmGenerationOption
        {
            get
            {
                return _currentAcmGenerationOption;
            }
            set
            {
                if (value == _currentAcmGenerationOption)
                {
                    return;
                }

                // Kept so a declined confirmation can restore the previous generation.
                var oldVal = _currentAcmGenerationOption;
                _currentAcmGenerationOption = value;
                // if this value doesn't match the connected ACM, bring up a dialog to confirm.
                if(_owner?.ConnectedAcm != null)
                {
                    // The prompt appears only when a device is connected, the hardware window is
                    // visible, no mismatch dialog is already open, and the new value differs from
                    // the connected ACM's identifier (ConnectedAcm.Item2).
                    if ((_owner?.ChooseHardwareIsVisible ?? false) && _acmDialogView is null && _owner.ConnectedAcm.Item2 != value)
                    {
                        var vm = new AlranoDialogWindowViewModel();
                        _acmDialogView = new AlranoDialogWindowView(vm);
                        vm.DefaultButton = 1;
                        vm.ImageSource = new Uri("pack://application:,,,/Images/warningIcon.png", UriKind.Absolute);
                        vm.ButtonOneText = "Yes";
                        vm.ButtonTwoText = "No";
                        vm.ButtonOneResult = AlranoDialogWindowResult.Yes;
                        vm.ButtonTwoResult = AlranoDialogWindowResult.No;
                        vm.WindowTitle = "Difference Found";
                        vm.WindowHeader = "Difference Between Connected ACM and Selection";
                        vm.WindowText = "The current selection does not match the connected ACM, are " +
                                        "you sure you want to use the current selection?";
                        _acmDialogView.ShowDialog();
                        // Any result other than Yes, including no result, reverts the field. This
                        // is a direct field write, so the setter does not run again.
                        if (AlranoDialogWindowResult.Yes != vm.WindowResult)
                            _currentAcmGenerationOption = oldVal;
                        _acmDialogView = null;
                    }
                }
                // Runs even after a revert; the notification makes the view re-read the restored
                // value.
                UpdateOptionsForGeneration2();
                OnPropertyChanged("CurrentAcmGenerationOption");
            }
        }

        /// <summary>
        ///   Gets/Sets CurrentCanModuleOption
        /// </summary>
        public CanModuleOption CurrentCanModuleOption
        {
            get
            {
                return _currentCanModuleOption;
            }
            set
            {
                if (value == _currentCanModuleOption)
                {
                    return;
                }
                _currentCanModuleOption = value;

                // Choosing the CAN module clears the expansion option, and the expansion setter
                // clears this one in turn. The pair stays mutually exclusive, and the equality
                // checks stop the two setters from calling each other endlessly.
                if (CanModuleOption.Yes == value)
                {
                    CurrentExpansionOption = false;
                }

                OnPropertyChanged("CurrentCanModuleOption");
            }
        }

        /// <summary>
        ///   Gets/Sets the CurrentExternalSirenOption
        /// </summary>
        public bool CurrentExternalSirenOption
        {
            get
            {
                return _currentExternalSirenOption;
            }
            set
            {
                if (value == _currentExternalSirenOption)
                {
                    return;
                }
                _currentExternalSirenOption = value;
                OnPropertyChanged("CurrentExternalSirenOption");
            }
        }

        /// <summary>
        ///   Gets/Sets the CurrentLightbarOption
        /// </summary>
        public LightbarOption CurrentLightbarOption
        {
            get
            {
                return _currentLightbarOption;
            }
            set
            {
                if (value == _currentLightbarOption)
                {
                    return;
                }

                _currentLightbarOption = value;
                OnPropertyChanged("CurrentLightbarOption");
            }
        }

        /// <summary>
        ///   Gets/Sets the CurrentSelectedRearInnerEdgeLightCount
        /// </summary>
        public string CurrentSelectedRearInnerEdgeLightCount
        {
            get
            {
                return _currentSelectedRearInnerEdgeLightCount;
            }
            set
            {
                if (value == _currentSelectedRearInnerEdgeLightCount)
                {
                    return;
                }

                _currentSelectedRearInnerEdgeLightCount = value;
                OnPropertyChanged("CurrentSelectedRearInnerEdgeLightCount");
                OnPropertyChanged("AvailableRearInnerEdgePosition");
            }
        }

        /// <summary>
        ///   Gets/Sets the CurrentSelectedRearInnerEdgeLightType
        /// </summary>
        public string CurrentSelectedRearInnerEdgeLightType
        {
            get
            {
                return _currentSelectedRearInnerEdgeLightType;
            }
            set
            {
                if (value == _currentSelectedRearInnerEdgeLightType)
                {
                    return;
                }
                _currentSelectedRearInnerEdgeLightType = value;
                OnPropertyChanged("CurrentSelectedRearInnerEdgeLightType");
            }
        }

        /// <summary>
        ///   Gets/Sets the CurrentSelectedRearInnerEdgePosition
        /// </summary>
        public string CurrentSelectedRearInnerEdgePosition
        {
            get
            {
                return _currentSelectedRearInnerEdgePosition;
            }
            set
            {
                if (value == _currentSelectedRearInnerEdgePosition)
                {
                    return;
                }
                _currentSelectedRearInnerEdgePosition = value;
                OnPropertyChanged("CurrentSelectedRearInnerEdgePosition");
                OnPropertyChanged("AvailableRearInnerEdgeLightCount");
            }
        }

        /// <summary>
        ///   Gets/Sets the DefaultLightbarEnabled
        /// </summary>
        public bool DefaultLightbarEnabled
        {
            get
            {
                return _defaultLightbarEnabled;
            }
            set
            {
                if (value == _defaultLightbarEnabled)
                {
                    return;
                }
                _defaultLightbarEnabled = value;
                OnPropertyChanged("DefaultLightbarEnabled");
            }
        }

        /// <summary>
        ///   Gets the DiscardMyHardwareCommand
        /// </summary>
        public ICommand DiscardMyHardwareCommand
        {
            get
            {
                // Created on first read and cached, so the view always binds to the same command
                // instance.
                return _discardMyHardwareCommand ??
                       (_discardMyHardwareCommand = new RelayCommand(param => DiscardMyHardwareCommandExecuted()));
            }
        }

        /// <summary>
        ///   Gets the EnableRearInnerEdgeOptions
        /// </summary>
        public bool EnableRearInnerEdgeOptions
        {
            // Set only by the two accessory setters, which raise its change notification
            // themselves.
            get;
            private set;
        }

        /// <summary>
        ///   Gets/Sets CurrentExpansionOption
        /// </summary>
        public bool CurrentExpansionOption
        {
            get
            {
                return _currentExpansionOption;
            }
            set
            {
                if (value == _currentExpansionOption)
                {
                    return;
                }
                _currentExpansionOption = value;
                if (value)
                {
                    // Turning expansion on sets the editing CAN choice to None, keeping the two
                    // mutually exclusive; turning it off leaves the CAN choice alone.
                    CurrentCanModuleOption = CanModuleOption.None;
                }
                OnPropertyChanged("CurrentExpansionOption");
            }
        }

        /// <summary>
        ///   Gets/Sets ExpansionOption
        /// </summary>
        public bool ExpansionOption
        {
            get
            {
                return _configuration.ExpansionOutputOption;
            }
            set
            {
                // Stored in the configuration. When a controller is present its HasExpansionOption
                // is kept in step, and the extra inputs are then recomputed.
                if (value == _configuration.ExpansionOutputOption)
                {
                    return;
                }

                _configuration.ExpansionOutputOption = value;
                if (_configuration?.Controller != null)
                {
                    _configuration.Controller.HasExpansionOption = value;
                }
                UpdateExtraInputsIdentifier(ControlHeadIdentifier);
                OnPropertyChanged("ExpansionOption");
            }
        }

        /// <summary>
        ///   Gets/Sets ExpansionSoftwareEnabled
        /// </summary>
        public bool ExpansionSoftwareEnabled
        {
            get
            {
                return _expansionSoftwareEnabled;
            }
            set
            {
                if (value == _expansionSoftwareEnabled)
                {
                    return;
                }
                _expansionSoftwareEnabled = value;
                OnPropertyChanged("ExpansionSoftwareEnabled");
            }
        }

        /// <summary>
        ///   Gets/Sets ExternalSirenOption
        /// </summary>
        public bool ExternalSirenOption
        {
            get
            {
                return _externalSirenOption;
            }
            set
            {
                if (value == _externalSirenOption)
                {
                    return;
                }

                _externalSirenOption = value;

                OnPropertyChanged("ExternalSirenOption");
            }
        }

        /// <summary>
        /// The extra inputs indicator for the configuration
        /// </summary>
        public ExtraInputsIdentifier ExtraInputsIdentifier
        {
            get
            {
                return _extraInputsIdentifier;
            }
            set
            {
                if (value == _extraInputsIdentifier)
                {
                    return;
                }
                _extraInputsIdentifier = value;
                OnPropertyChanged("ExtraInputsIdentifier");
            }
        }

        /// <summary>
        ///   Gets or sets whether[the HardwareUpdated
        /// </summary>
        /// <value> To set whether [the HardwareUpdated updated]. </value>
        /// <returns>
        ///   Whether [the HardwareUpdated updated].
        /// </returns>
        public bool HardwareUpdated { get; set; }

        /// <summary>
        ///   Gets/Sets the HasArmIntegratedLamps
        /// </summary>
        public bool HasArmIntegratedLamps
        {
            get
            {
                return _hasArmIntegratedLamps;
            }
            set
            {
                if (value == _hasArmIntegratedLamps)
                {
                    return;
                }

                _hasArmIntegratedLamps = value;
                OnPropertyChanged("HasArmIntegratedLamps");
            }
        }

        /// <summary>
        ///   Gets/Sets InputAccessoryOption
        /// </summary>
        public InputAccessory InputAccessoryOption
        {
            get
            {
                return _inputAccessoryOption;
            }
            set
            {
                if (value == _inputAccessoryOption)
                {
                    return;
                }

                _inputAccessoryOption = value;

                OnPropertyChanged("InputAccessoryOption");
            }
        }

        /// <summary>
        ///   Gets/Sets IsInitialHardwareSetup
        ///   this is to indicate that the 'My Hardware' window is in 'First Time' mode
        /// </summary>
        public bool IsInitialHardwareSetup
        {
            get
            {
                return _isInitialHardwareSetup;
            }
            set
            {
                if (value == _isInitialHardwareSetup)
                {
                    return;
                }

                _isInitialHardwareSetup = value;
                OnPropertyChanged("IsInitialHardwareSetup");
                // The border brush depends on this flag, so its binding is refreshed as well.
                OnPropertyChanged("IsInitialHardwareSetupBorder");
            }
        }

        /// <summary>
        ///   Gets IsInitialHardwareSetupBorder
        /// </summary>
        public SolidColorBrush IsInitialHardwareSetupBorder
        {
            get
            {
                // A new brush on each read: opaque grey during first-time setup, fully transparent
                // otherwise.
                return new SolidColorBrush(IsInitialHardwareSetup ? Color.FromArgb(255, 107, 107, 109) : Color.FromArgb(0, 0, 0, 0));
            }
        }

        /// <summary>
        ///   Gets/Sets Lightbar option to use for CenSiCom
        /// </summary>
        public LightbarOption LightbarOption
        {
            get
            {
                return _lightbarOption;
            }
            set
            {
                if (value == _lightbarOption)
                {
                    return;
                }

                _lightbarOption = value;
                OnPropertyChanged("LightbarOption");
            }
        }

        /// <summary>
        ///   Gets/Sets output type to use for controlling a light
        /// </summary>
        public OutputType LightType
        {
            get
            {
                return _lightType;
            }
            set
            {
                if (value == _lightType)
                {
                    return;
                }

                _lightType = value;
                OnPropertyChanged("LightType");
            }
        }

        /// <summary>
        ///   Gets/Sets the SelectedAccessory
        /// </summary>
        public string SelectedAccessory
        {
            get
            {
                return _selectedAccessory;
            }
            set
            {
                // Same pattern as CurrentAccessory, but a non-rear value clears the editing
                // ("Current…") rear fields rather than the committed ones.
                if (value == null)
                {
                    return; 
                }
                else if (value == _selectedAccessory)
                {
                    return;
                }

                if (value.ToLower().Contains("(rear)"))
                {
                    EnableRearInnerEdgeOptions = true;
                }
                else
                {
                    ClearCurrentSelectedRearInnerEdge();
                    EnableRearInnerEdgeOptions = false;
                }

                _selectedAccessory = value;
                OnPropertyChanged("SelectedAccessory");
                OnPropertyChanged("EnableRearInnerEdgeOptions");
            }
        }

        /// <summary>
        ///   Gets/Sets the SelectedRearInnerEdgeLightCount
        /// </summary>
        public string SelectedRearInnerEdgeLightCount
        {
            get
            {
                return _selectedRearInnerEdgeLightCount;
            }
            set
            {
                if (value == _selectedRearInnerEdgeLightCount)
                {
                    return;
                }
                _selectedRearInnerEdgeLightCount = value;
                OnPropertyChanged("SelectedRearInnerEdgeLightCount");
            }
        }

        /// <summary>
        ///   Gets/Sets the SelectedRearInnerEdgeLightType
        /// </summary>
        public string SelectedRearInnerEdgeLightType
        {
            get
            {
                return _selectedRearInnerEdgeLightType;
            }
            set
            {
                if (value == _selectedRearInnerEdgeLightType)
                {
                    return;
                }
                _selectedRearInnerEdgeLightType = value;
                OnPropertyChanged("SelectedRearInnerEdgeLightType");
            }
        }

        /// <summary>
        ///   Gets/Sets the SelectedRearInnerEdgePosition
        /// </summary>
        public string SelectedRearInnerEdgePosition
        {
            get
            {
                return _selectedRearInnerEdgePosition;
            }
            set
            {
                if (value == _selectedRearInnerEdgePosition)
                {
                    return;
                }
                _selectedRearInnerEdgePosition = value;
                OnPropertyChanged("SelectedRearInnerEdgePosition");
            }
        }

        /// <summary>
        ///   Gets the SetupMyHardwareCommand
        /// </summary>
        public ICommand SetupMyHardwareCommand
        {
            get
            {
                // Cached on first read like the other commands.
                return _setupMyHardwareCommand ?? (_setupMyHardwareCommand = new RelayCommand(param => SetupMyHardwareCommandExecuted()));
            }
        }

        /// <summary>
        ///   Gets/Sets SirenOption
        ///   determines which row the siren should use
        /// </summary>
        public SirenOption SirenOption
        {
            get
            {
                return _sirenOption;
            }
            set
            {
                if (value == _sirenOption)
                {
                    return;
                }

                // Runs before the field changes. Choosing None forces LightbarOption to None and
                // disables the default lightbar; any other value re-enables it.
                UpdateLightbarOption(value);
                _sirenOption = value;
                OnPropertyChanged("SirenOption");
            }
        }

        /// <summary>
        ///   Gets/Sets SirenOptionVisibility
        /// </summary>
        public Visibility SirenOptionVisibility
        {
            get
            {
                return _sirenOptionVisibility;
            }
            set
            {
                if (value == _sirenOptionVisibility)
                {
                    return;
                }

                _sirenOptionVisibility = value;
                OnPropertyChanged("SirenOptionVisibility");
            }
        }

        /// <summary>
        ///   Gets/Sets the option for Traffic Advisor use
        /// </summary>
        public TrafficAdvisorOption TrafficAdvisorOption
        {
            get
            {
                return _trafficAdvisorOption;
            }
            set
            {
                if (value == _trafficAdvisorOption)
                {
                    return;
                }

                _trafficAdvisorOption = value;

                OnPropertyChanged("TrafficAdvisorOption");
            }
        }

        /// <summary>
        ///   Gets the UpdateMyHardwareCommand
        /// </summary>
        public ICommand UpdateMyHardwareCommand
        {
            get
            {
                return _updateMyHardwareCommand ??
                       (_updateMyHardwareCommand = new RelayCommand(param => UpdateMyHardwareCommandExecuted()));
            }
        }


        public bool AcmGenerationIsEnabled 
        {
            get
            {
                // The ACM selector is editable in first-time setup, or for any head outside the
                // generation-three list. This matches the automatic decline in
                // OwnerOnAcmConnected.
                return IsInitialHardwareSetup || !Constants.CANTROL_GENERATION_THREE_CONTROL_HEADS.Contains(this.ControlHeadIdentifier);
            }
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Applies generation-2 limits to the editing state, and only while the hardware window is
        /// visible. It clears the CAN module and external siren choices and swaps a
        /// generation-three head for X815New through the setter, which also updates the siren and
        /// extra inputs.
        /// </summary>
        public void UpdateOptionsForGeneration2()
        {
            if (ArmIdentifier.Generation2Main == _currentAcmGenerationOption)
            {
                if (_owner?.ChooseHardwareIsVisible ?? false)
                {
                    CurrentCanModuleOption = CanModuleOption.None;
                    CurrentExternalSirenOption = false;
                    if (Constants.CANTROL_GENERATION_THREE_CONTROL_HEADS.Contains(ControlHeadIdentifier))
                    {
                        ControlHeadIdentifier = ControlHeadIdentifier.X815New;
                    }
                }
            }
        }

        /// <summary>
        ///   Set the hardware options and return if the accessories changed or not.
        /// </summary>
        /// <returns>True if the accessories changed, false otherwise.</returns>
        public bool SetHardwareValuesFromCurrentConfiguration()
        {
            // Commits the editing values. Committed values with side effects go through their
            // setters; the rest are written to fields with no change notification.
            var accessoriesChanged = false;

            LightbarOption = _currentLightbarOption;

            // Field write, so ExternalSirenOption raises no change here.
            _externalSirenOption = _currentExternalSirenOption;

            // CAN goes before expansion, and each real change recomputes the input accessory. For
            // example, going from CAN Yes with expansion off to CAN None with expansion on first
            // yields None, because expansion is still false. The expansion step then yields
            // Auxiliary.
            CanModuleOption = CurrentCanModuleOption;

            ExpansionOption = CurrentExpansionOption;

            // String comparison of committed and editing values; two nulls compare equal, so unset
            // rear fields on both sides do not count as a change.
            if (_selectedAccessory != _currentAccessory ||
                _selectedRearInnerEdgeLightCount != _currentSelectedRearInnerEdgeLightCount ||
                _selectedRearInnerEdgeLightType != _currentSelectedRearInnerEdgeLightType ||
                _selectedRearInnerEdgePosition != _currentSelectedRearInnerEdgePosition)
            {
                accessoriesChanged = true;
            }

            // Field writes without notifications; the window is usually closed right after commit.
            _selectedAccessory = _currentAccessory;
            _selectedRearInnerEdgeLightCount = _currentSelectedRearInnerEdgeLightCount;
            _selectedRearInnerEdgeLightType = _currentSelectedRearInnerEdgeLightType;
            _selectedRearInnerEdgePosition = _currentSelectedRearInnerEdgePosition;
            HasArmIntegratedLamps = CurrentHasArmIntegratedLamps;

            return accessoriesChanged;
        }

        /// <summary>
        ///   Sets the selected accessories
        /// </summary>
        public void SetSelectedAccessories()
        {
            // clear out the currently set accessories - set to none
            _configuration.Controller.ChangeAccessoryOne(AccessoryId.None);
            // Both slots are reset first, so a string matching none of the branches leaves both as
            // None. Every path here calls the controller, so it must be non-null.
            _configuration.Controller.ChangeAccessoryTwo(AccessoryId.None);

            // Independent ifs rather than else-ifs; each compares against a different description,
            // so the one that matches decides the final slot values.
            if (_selectedAccessory == WPF.EnumHelper.GetDescription(AccessoryId.Auxiliary360OrClearwaterLightsUnit))
            {
                _configuration.Controller.ChangeAccessoryOne(AccessoryId.Auxiliary360OrClearwaterLightsUnit);
            }

            if (_selectedAccessory == WPF.EnumHelper.GetDescription(AccessoryId.TwoWayLed))
            {
                _configuration.Controller.ChangeAccessoryTwo(AccessoryId.TwoWayLed);
            }
            if (_selectedAccessory == WPF.EnumHelper.GetDescription(AccessoryId.TwoWayLedFlasherTthreeOrTrooper))
            {
                _configuration.Controller.ChangeAccessoryTwo(AccessoryId.TwoWayLedFlasherTthreeOrTrooper);
            }
            if (_selectedAccessory == WPF.EnumHelper.GetDescription(AccessoryId.TwoWayLedHigh))
            {
                _configuration.Controller.ChangeAccessoryTwo(AccessoryId.TwoWayLedHigh);
            }
            if (_selectedAccessory == WPF.EnumHelper.GetDescription(AccessoryId.RearInnerEdgeLight))
            {
                // Slot one receives the rear inner edge accessory built from the committed rear
                // strings, or None if they are incomplete or unknown.
                _configuration.Controller.ChangeAccessoryOne(GetRearInnerEdgeSelection());
            }


            if (_selectedAccessory == WPF.EnumHelper.GetDescription(AccessoryId.Auxiliary2OWithOutput5LightsUs2Way))
            {
                // The two-output auxiliary puts the same auxiliary id in both slots.
                _configuration.Controller.ChangeAccessoryOne(AccessoryId.Auxiliary360OrClearwaterLightsUnit);
                _configuration.Controller.ChangeAccessoryTwo(AccessoryId.Auxiliary360OrClearwaterLightsUnit);
            }

            if (_selectedAccessory == WPF.EnumHelper.GetDescription(AccessoryId.RearInnerEdgeSixLampDuoAndAuxiliary2OWithOutput5Lights))
            {
                _configuration.Controller.ChangeAccessoryOne(GetRearInnerEdgeSelection());
                _configuration.Controller.ChangeAccessoryTwo(AccessoryId.Auxiliary360OrClearwaterLightsUnit);
            }

            if (_selectedAccessory == WPF.EnumHelper.GetDescription(AccessoryId.RearInnerEdgeSixLampDuoAndTwoWayLed))
            {
                _configuration.Controller.ChangeAccessoryOne(GetRearInnerEdgeSelection());
                _configuration.Controller.ChangeAccessoryTwo(AccessoryId.TwoWayLed);
            }

            if (_selectedAccessory == WPF.EnumHelper.GetDescription(AccessoryId.RearInnerEdgeSixLampDuoAndTwoWayLedFlasherTthreeOrTrooper))
            {
                _configuration.Controller.ChangeAccessoryOne(GetRearInnerEdgeSelection());
                _configuration.Controller.ChangeAccessoryTwo(AccessoryId.TwoWayLedFlasherTthreeOrTrooper);
            }

            if (_selectedAccessory == WPF.EnumHelper.GetDescription(AccessoryId.RearInnerEdgeSixLampDuoAndTwoWayLedHigh))
            {
                _configuration.Controller.ChangeAccessoryOne(GetRearInnerEdgeSelection());
                _configuration.Controller.ChangeAccessoryTwo(AccessoryId.TwoWayLedHigh);
            }

            if (_selectedAccessory == WPF.EnumHelper.GetDescription(AccessoryId.Auxiliary2OWithOutput5LightsUs2WayAndTwoWayLed))
            {
                _configuration.Controller.ChangeAccessoryOne(AccessoryId.Auxiliary360OrClearwaterLightsUnit);
                _configuration.Controller.ChangeAccessoryTwo(AccessoryId.TwoWayLed);
            }

            if (_selectedAccessory == WPF.EnumHelper.GetDescription(AccessoryId.Auxiliary2OWithOutput5LightsUs2WayAndTwoWayLedFlasherTthreeOrTrooper))
            {
                _configuration.Controller.ChangeAccessoryOne(AccessoryId.Auxiliary360OrClearwaterLightsUnit);
                _configuration.Controller.ChangeAccessoryTwo(AccessoryId.TwoWayLedFlasherTthreeOrTrooper);
            }

            if (_selectedAccessory == WPF.EnumHelper.GetDescription(AccessoryId.Auxiliary2OWithOutput5LightsUs2WayAndTwoWayLedHigh))
            {
                _configuration.Controller.ChangeAccessoryOne(AccessoryId.Auxiliary360OrClearwaterLightsUnit);
                _configuration.Controller.ChangeAccessoryTwo(AccessoryId.TwoWayLedHigh);
            }

            if (_selectedAccessory == WPF.EnumHelper.GetDescription(AccessoryId.None))
            {
                // Repeats the reset so the None choice ends in the same state.
                _configuration.Controller.ChangeAccessoryOne(AccessoryId.None);
                _configuration.Controller.ChangeAccessoryTwo(AccessoryId.None);
            }
        }

        /// <summary>
        ///   Validates the current selections
        /// </summary>
        /// <returns>True if valid, false otherwise</returns>
        public bool Validate()
        {
            // Only the rear inner edge choices are checked, and only while that accessory group is
            // enabled; every other state passes.
            if (EnableRearInnerEdgeOptions)
            {
                if ( string.IsNullOrEmpty(CurrentSelectedRearInnerEdgeLightCount) ||
                     string.IsNullOrEmpty(CurrentSelectedRearInnerEdgeLightType) ||
                     string.IsNullOrEmpty(CurrentSelectedRearInnerEdgePosition))
                {
                    return false;
                }
            }

            return true;
        }
        #endregion

        #region Private Methods

        private static void CloseWindow<T>()
        {
            // First throws when no open window is of type T, so callers rely on that window being
            // open.
            Application.Current.Windows.Cast<Window>().First(i => i is T)?.Close();
        }

        private static void DiscardMyHardwareCommandExecuted()
        {
            // Closes the hardware window without committing, so the committed values and the
            // controller stay unchanged.
            CloseWindow<MyHardwareWindow>();
        }

        private void ClearCurrentSelectedRearInnerEdge()
        {
            // Goes through the setters so each raises its change, and the count and position
            // setters also refresh the dependent option lists.
            CurrentSelectedRearInnerEdgeLightCount = null;
            CurrentSelectedRearInnerEdgeLightType = null;
            CurrentSelectedRearInnerEdgePosition = null;
        }

        /// <summary>
        /// Turns the committed rear choices into an AccessoryId. The count description is mapped
        /// back to its enum; an AccessoryId member name is then built from a prefix, the type and
        /// position strings, and an optional "WithEndFlashers" suffix, and looked up by name.
        /// </summary>
        private AccessoryId GetRearInnerEdgeSelection()
        {
            RearInnerEdgeLightCount rearInnerEdgeLightCount;
            try
            {
                // An empty count means no rear accessory can be chosen, so None is returned.
                if (string.IsNullOrEmpty(_selectedRearInnerEdgeLightCount))
                {
                    return AccessoryId.None;
                }

                object selectedRearInnerEdgeLightCount =
                    WPF.EnumHelper.GetEnumValue(typeof(RearInnerEdgeLightCount), _selectedRearInnerEdgeLightCount);
                if (selectedRearInnerEdgeLightCount == null)
                {
                    return AccessoryId.None;
                }
                // A lookup result of the wrong type throws InvalidCastException, which is caught
                // below and also yields None.
                rearInnerEdgeLightCount = (RearInnerEdgeLightCount)selectedRearInnerEdgeLightCount;
            }
            catch (InvalidCastException)
            {
                return AccessoryId.None;
            }

            var enumName = string.Empty;
            switch (rearInnerEdgeLightCount)
            {
                case RearInnerEdgeLightCount.Six:
                    {
                        // The type and position strings are concatenated as stored. If they were
                        // "Duo" and "Lower", this case would look up "RearSixLampDuoLower", and
                        // null parts add nothing to the name.
                        enumName = "RearSixLamp" + _selectedRearInnerEdgeLightType + _selectedRearInnerEdgePosition;
                        break;
                    }
                case RearInnerEdgeLightCount.SixAndEndFlasher:
                    {
                        enumName = "RearSixLamp" + _selectedRearInnerEdgeLightType + _selectedRearInnerEdgePosition +
                                   "WithEndFlashers";
                        break;
                    }
                case RearInnerEdgeLightCount.Eight:
                    {
                        enumName = "RearEightLamp" + _selectedRearInnerEdgeLightType + _selectedRearInnerEdgePosition;
                        break;
                    }
                case RearInnerEdgeLightCount.EightAndEndFlasher:
                    {
                        enumName = "RearEightLamp" + _selectedRearInnerEdgeLightType + _selectedRearInnerEdgePosition +
                                   "WithEndFlashers";
                        break;
                    }
            }

            try
            {
                object selectedRearEdgeAccessory = WPF.EnumHelper.GetEnumValue(typeof(AccessoryId), enumName);
                // A name with no matching member yields None rather than throwing.
                if (selectedRearEdgeAccessory == null)
                {
                    return AccessoryId.None;
                }
                return (AccessoryId)selectedRearEdgeAccessory;
            }
            catch (InvalidCastException)
            {
                return AccessoryId.None;
            }
        }

        private void SetupMyHardwareCommandExecuted()
        {
            // Commits the editing values but skips Validate, the checksum warning and
            // SetSelectedAccessories; the result of the commit is ignored.
            SetHardwareValuesFromCurrentConfiguration();

            // ReSharper disable PossibleNullReferenceException
            var shellWindow = Application.Current.Windows.Cast<Window>().First(i => i is ShellWindow) as ShellWindow;
            // Hands control to the shell window. First throws if no ShellWindow is open, and the
            // cast gives the same instance.
            shellWindow?.HardwareSelectedCommandExecuted();
            // ReSharper restore PossibleNullReferenceException
        }

        /// <summary>
        ///   Evaluate and assign the proper ExtraInputsIdentifier
        /// </summary>
        /// <param name="controlHeadIdentifier">ControlHeadIdentifier to use for the evaluation</param>
        public void UpdateExtraInputsIdentifier(ControlHeadIdentifier controlHeadIdentifier)
        {
            // Uses the committed options, not the editing ones. The CAN module wins over
            // expansion, and neither gives None.
            if (CanModuleOption.Yes == CanModuleOption)
            {
                InputAccessoryOption = InputAccessory.CanModule;
            }
            else if(ExpansionOption)
            {
                InputAccessoryOption = InputAccessory.Auxiliary;
            }
            else
            {
                InputAccessoryOption = InputAccessory.None;
            }

            // Writes the configuration's ExtraInputsIdentifier, not this class's
            // ExtraInputsIdentifier property. For example, X830 with the CAN module gives
            // X830WithCanModule. Heads not listed leave the configuration value unchanged.
            switch (controlHeadIdentifier)
            {
                case ControlHeadIdentifier.X808:
                case ControlHeadIdentifier.X808BottomRow:
                case ControlHeadIdentifier.X810:
                case ControlHeadIdentifier.X812:
                case ControlHeadIdentifier.X815:
                case ControlHeadIdentifier.X810DeskTop:
                    if (InputAccessory.Auxiliary == InputAccessoryOption)
                    {
                        _configuration.ExtraInputsIdentifier = ExtraInputsIdentifier.X810OrX812WithAuxiliary;
                    }
                    else if (InputAccessory.CanModule == InputAccessoryOption)
                    {
                        _configuration.ExtraInputsIdentifier = ExtraInputsIdentifier.X810OrX812WithCanModule;
                    }
                    else
                    {
                        _configuration.ExtraInputsIdentifier = ExtraInputsIdentifier.X810OrX812WithExtraInputs;
                    }
                    break;
                case ControlHeadIdentifier.X815New:
                    if (InputAccessory.Auxiliary == InputAccessoryOption)
                    {
                        _configuration.ExtraInputsIdentifier = ExtraInputsIdentifier.X815NewWithAuxiliary;
                    }
                    else if (InputAccessory.CanModule == InputAccessoryOption)
                    {
                        _configuration.ExtraInputsIdentifier = ExtraInputsIdentifier.X815NewWithCanModule;
                    }
                    else
                    {
                        _configuration.ExtraInputsIdentifier = ExtraInputsIdentifier.X815NewWithExtraInputs;
                    }
                    break;
                case ControlHeadIdentifier.X830:
                    if (InputAccessory.Auxiliary == InputAccessoryOption)
                    {
                        _configuration.ExtraInputsIdentifier = ExtraInputsIdentifier.X830WithAuxiliary;
                    }
                    else if (InputAccessory.CanModule == InputAccessoryOption)
                    {
                        _configuration.ExtraInputsIdentifier = ExtraInputsIdentifier.X830WithCanModule;
                    }
                    else
                    {
                        _configuration.ExtraInputsIdentifier = ExtraInputsIdentifier.X830;
                    }
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Shared by the SirenOption setter: a siren of None also turns the lightbar off and
        /// disables its default, and any other siren only re-enables the default.
        /// </summary>
        private void UpdateLightbarOption(SirenOption sirenOption)
        {
            if (sirenOption == SirenOption.None)
            {
                LightbarOption = LightbarOption.None;
                DefaultLightbarEnabled = false;
                return;
            }
            DefaultLightbarEnabled = true;
        }


        /// <summary>
        /// Order: validate, confirm loss of configuration details, commit, push accessories only
        /// when they changed, flag the update, close. Each early return leaves the window open with
        /// its edits uncommitted.
        /// </summary>
        private void UpdateMyHardwareCommandExecuted()
        {
            if (!Validate())
            {
                ChooseHardwareStaticHelper.ShowUserIncompleteConfigurationMessage();
                return;
            }

            if (!WarnUserOfImpendingChanges())
            {
                return;
            }

            var areAccessoriesChanged = SetHardwareValuesFromCurrentConfiguration();

            // The controller's accessory slots are rewritten only when the accessory or rear
            // choices differ from the last commit.
            if (areAccessoriesChanged)
            {
                SetSelectedAccessories();
            }

            HardwareUpdated = true;
            CloseWindow<MyHardwareWindow>();
        }

        private void UpdateSirenOption(ControlHeadIdentifier controlHeadIdentifier)
        {
            // X808, X810, X815 and X815New force the siren onto the top row and disable the bottom
            // row. Any other head, including X808BottomRow and X812, enables the bottom row and
            // keeps the current siren choice.
            switch (controlHeadIdentifier)
            {
                case ControlHeadIdentifier.X808:
                case ControlHeadIdentifier.X810:
                case ControlHeadIdentifier.X815:
                case ControlHeadIdentifier.X815New:
                    SirenOption = SirenOption.TopRow;
                    BottomRowEnabled = false;
                    break;
                default:
                    BottomRowEnabled = true;
                    break;
            }
        }

        private bool WarnUserOfImpendingChanges()
        {
            // With no controller loaded there is nothing to lose, so no prompt is shown.
            if (_configuration.Controller == null)
            {
                return true;
            }

            // Compares a little-endian checksum of the controller's current data with its stored
            // CurrentCrc; if they are equal the change goes ahead without asking.
            var fileCrc = _configuration.Controller.GetChecksum(ByteOrder.LittleEndian);
            var currentCrc = _configuration.Controller.CurrentCrc;

            if (fileCrc.Equals(currentCrc))
            {
                return true;
            }

            var viewModel = new AlranoDialogWindowViewModel();
            var dialogWindow = new AlranoDialogWindowView(viewModel);
            viewModel.DefaultButton = 1;
            viewModel.ImageSource = new Uri("pack://application:,,,/Images/warningIcon.png", UriKind.Absolute);
            viewModel.ButtonOneResult = AlranoDialogWindowResult.ButtonOne;
            viewModel.ButtonTwoResult = AlranoDialogWindowResult.ButtonTwo;
            viewModel.WindowTitle = ApplicationData.ApplicationName;
            viewModel.WindowHeader = Strings.UnsavedChanges;
            viewModel.WindowText = "Changing hardware will cause current configuration details to be lost.";
            dialogWindow.ShowDialog();
            // Only the first button lets the change go ahead; the second button, or closing with
            // no result, cancels it.
            if (AlranoDialogWindowResult.ButtonOne != viewModel.WindowResult)
            {
                return false;
            }
            return true;
        }
        #endregion
        /// <summary>
        /// Per-class logger named after the declaring type.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()
                                ?.DeclaringType);
    }
}
