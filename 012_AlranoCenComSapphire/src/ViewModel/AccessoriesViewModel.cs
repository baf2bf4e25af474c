using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml;
using Alrano.CenCom.Sapphire.Enums;
using Alrano.CenCom.Sapphire.Model;
using Alrano.CenCom.Sapphire.Properties;
using Alrano.Controllers;
using Alrano.Infrastructure;
using Alrano.IO;
using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;
using Alrano.IO.Instructions;
using Alrano.IO.Interfaces;
using Alrano.IO.Output;
using Alrano.Core.ViewModel;
using Alrano.WPF;
using Alrano.Utilities.ExtensionMethods;

namespace Alrano.CenCom.Sapphire.ViewModel
{
    /// <summary>
    /// The ViewModel for the CenCom / Sapphire accessories.
    /// </summary>
    public class AccessoriesViewModel : ViewModelBase
    {
        /// <summary>
        /// Starting accessory view; the ActiveAccessoryView setter only rebuilds and re-parses when
        /// a different view is assigned.
        /// </summary>
        private AccessoryView _activeAccessoryView = AccessoryView.Two; 
        private Delay _activeDelay = Delay.None;
        private PatternMode _patternMode = PatternMode.Normal;
        private LightheadViewMode _viewMode = LightheadViewMode.Pattern;
        
        /// <summary>
        /// Taken from the owner at construction. Its Controller.Accessories list is edited by
        /// ChangeAccessory and read by UpdateAccessoryViewModels, so both work on the same object.
        /// </summary>
        private readonly CenComConfiguration _configuration;

        private bool _disposed;

        /// <summary>
        /// Supplies the active input that every programming call writes into, plus the input list
        /// and traffic advisor view models used by LoadTrafficAdvisor.
        /// </summary>
        private ProgramViewModel _owner; 
        private IAccessoryViewModel _accessoryViewModel;
        /// <summary>
        /// Cached values shown for the current selection. Setters program them into instructions,
        /// while HandleIOutputSelected overwrites them through ref calls without programming.
        /// </summary>
        private BarPattern _activeBarPattern;
        private CruiseMode _activeCruiseMode;
        private CoreFlashPattern _activeFlashPattern;
        private Alrano.IO.Enums.OutputType _activeOutputType;
        private Phase _activePhase;
        private PowerMode _activePowerMode;
        private ICommand _alternatePhaseCommand;
        
        /// <summary>
        /// Built once on first read, so the same AccessoryItemHelper instances are reused and
        /// SelectedAccessory comparisons keep matching.
        /// </summary>
        private Collection<AccessoryItemHelper> _availableAccessories;
        private ICollectionView _availableFlashPatterns;
        private ICommand _deselectAllCommand;
        private ICommand _removeBarPatternCommand;
        private ICommand _removeCruiseInstructionsCommand;
        private ICommand _removeFlashPatternCommand;
        private ICommand _removePowerInstructionsCommand;
        private Visibility _outputTypeVisibility;
        private AccessoryItemHelper _selectedAccessory;
        /// <summary>
        /// Created on first read through SelectedIOutputs, so code that goes through the property
        /// gets a list, not null.
        /// </summary>
        private ObservableCollection<IOutputViewModel> _selectedIOutputs;
        private ICommand _simulateCommand;
        private bool _simulatorActive;
        private ICommand _simultaneousPhaseCommand;
        private ICommand _synchDelayCommand;
        private ICommand _unsynchDelayCommand;

        /// <summary>
        /// Gets a flag that indicates if the AccessoryImage should be visible of not, based on the AccessoryId.
        /// </summary>
        public Visibility AccessoryImageVisibility
        {
            // Only an expansion module shows the image; every other id, None included, collapses
            // it. It reads AccessoryViewModel without a null check, so it relies on the
            // constructor having assigned one.
            get { return AccessoryViewModel.AccessoryId != AccessoryId.ExpansionModule ? Visibility.Collapsed : Visibility.Visible; }
        }

        /// <summary>
        /// The IAccessoryViewmodel that includes all of the IOutoutViewmodels/IInputViewModels.
        /// </summary>
        public IAccessoryViewModel AccessoryViewModel
        {
            get { return _accessoryViewModel; }
            set
            {
                // Assigning the same instance again raises no notification.
                if (value == _accessoryViewModel) return;
                _accessoryViewModel = value;
                OnPropertyChanged("AccessoryViewModel");
            }
        }

        /// <summary>
        /// Gets/sets the active AccessoryView.
        /// </summary>
        public AccessoryView ActiveAccessoryView
        {
            get { return _activeAccessoryView; }
            set
            {
                // The order matters: the selection is cleared while the old view model still owns
                // its outputs, then the view model is rebuilt from the controller and the
                // instructions are parsed into the new outputs. Notifications come last so
                // bindings read the refreshed state.
                if (value == _activeAccessoryView) return;
                _activeAccessoryView = value;
                ClearAccessorySelectedIOutputs();
                UpdateAccessoryViewModels();
                ParseInstructions();
                OnPropertyChanged("ActiveAccessoryView");
                OnPropertyChanged("AvailableAccessories");
                OnPropertyChanged("SelectedAccessory");
                OnPropertyChanged("EnableBarPatterns");
            }
        }

        /// <summary>
        /// Invokes a programming change for the selected outputs and the active BarPattern, raises the ActiveBarPattern property.
        /// </summary>
        public BarPattern ActiveBarPattern
        {
            get { return _activeBarPattern; }
            set
            {
                // Unlike most setters here there is no equality check, so assigning the current
                // bar pattern again still reprograms the selected outputs. Null is passed through
                // as well, which is the value RemoveBarPatternCommandExecuted sends.
                ProgrammingHelper.UpdateBarPatternInstructions(_configuration, ActiveInputViewModel, (byte)AccessoryViewModel.DeviceId,
                    SelectedIOutputs, AccessoryViewModel.IOutputViewModels, value, AccessoryViewModel.PortMappingTableKey);

                _activeBarPattern = value;
                OnPropertyChanged("ActiveBarPattern");
            }
        }

        /// <summary>
        /// Invokes a programming change for the selected outputs and the active CruiseMode, raises the ActiveCruiseMode property.
        /// </summary>
        public CruiseMode ActiveCruiseMode
        {
            get { return _activeCruiseMode; }
            set
            {
                if (value == _activeCruiseMode) return;
                // Instructions are written before the field changes. An unchanged value returns
                // early and writes nothing.
                ProgrammingHelper.UpdateCruiseInstructions(ActiveInputViewModel, (byte)AccessoryViewModel.DeviceId,
                    SelectedIOutputs, value);

                _activeCruiseMode = value;
                OnPropertyChanged("ActiveCruiseMode");
            }
        }

        /// <summary>
        /// Invokes a programming change for the selected outputs and the active Delay, raises the ActiveDelay property.
        /// </summary>
        public Delay ActiveDelay
        {
            get { return _activeDelay; }
            set
            {
                if (value == _activeDelay) return;
                // Uses the Delay overload of UpdateFlashPatternInstructions, which leaves the
                // pattern of each selected output as it is.
                ProgrammingHelper.UpdateFlashPatternInstructions(ActiveInputViewModel, (byte)AccessoryViewModel.DeviceId,
                    SelectedIOutputs, value);

                _activeDelay = value;
                OnPropertyChanged("ActiveDelay");
            }
        }

        /// <summary>
        /// Invokes a programming change for the selected outputs and the active FlashPattern, raises the ActiveFlashPattern property.
        /// </summary>
        public CoreFlashPattern ActiveFlashPattern
        {
            get { return _activeFlashPattern; }

            set
            {
                // _activeDelay and _activePhase are passed by ref, so the helper may rewrite them.
                // That is why ActiveDelay, ActivePhase and EnablePhaseDelayControls are raised as
                // well; the fields change directly, so their setters' programming does not run a
                // second time.
                ProgrammingHelper.UpdateFlashPatternInstructions(ActiveInputViewModel, (byte)AccessoryViewModel.DeviceId, SelectedIOutputs,
                    AccessoryViewModel.IOutputViewModels, value, ref _activeDelay, ref _activePhase);
                _activeFlashPattern = value;

                OnPropertyChanged("ActiveFlashPattern");
                OnPropertyChanged("ActiveDelay");
                OnPropertyChanged("ActivePhase");
                OnPropertyChanged("EnablePhaseDelayControls");
            }
        }

        /// <summary>
        /// Gets the owner's active InputViewModel.
        /// </summary>
        public InputViewModel ActiveInputViewModel
        {
            // Forwarded from the owner. owner_PropertyChanged re-raises this name when the owner's
            // active input changes.
            get { return _owner.ActiveInputViewModel; }
        }

        /// <summary>
        /// Invokes a programming change for the selected outputs and the active OutputType, raises the ActiveOutputType property.
        /// </summary>
        public Alrano.IO.Enums.OutputType ActiveOutputType
        {
            get { return _activeOutputType; }
            set
            {
                // No equality check, so reassigning the same output type reprograms the selection
                // again. This overload takes the configuration, unlike the phase and delay
                // overloads.
                ProgrammingHelper.UpdateFlashPatternInstructions(_configuration, ActiveInputViewModel, (byte)AccessoryViewModel.DeviceId,
                    SelectedIOutputs, value);

                _activeOutputType = value;
                OnPropertyChanged("ActiveOutputType");
            }
        }

        /// <summary>
        /// Invokes a programming change for the selected outputs and the active Phase, raises the ActivePhase property.
        /// </summary>
        public Phase ActivePhase
        {
            get { return _activePhase; }
            set
            {
                // Same value returns early, so RemoveFlashPatternCommandExecuted writes nothing
                // here if the phase is already None.
                if (value == _activePhase) return;
                ProgrammingHelper.UpdateFlashPatternInstructions(ActiveInputViewModel, (byte)AccessoryViewModel.DeviceId,
                            SelectedIOutputs, value);

                _activePhase = value;
                OnPropertyChanged("ActivePhase");
            }
        }

        /// <summary>
        /// Invokes a programming change for the selected outputs and the active PowerMode, raises the ActivePowerMode property.
        /// </summary>
        public PowerMode ActivePowerMode
        {
            get { return _activePowerMode; }
            set
            {
                if (value == _activePowerMode) return;
                // Writes power instructions for the selection;
                // RemovePowerInstructionsCommandExecuted goes around this setter to force an Off
                // write.
                ProgrammingHelper.UpdatePowerInstructions(ActiveInputViewModel, (byte)AccessoryViewModel.DeviceId,
                    SelectedIOutputs, value);

                _activePowerMode = value;
                OnPropertyChanged("ActivePowerMode");
            }
        }

        /// <summary>
        /// Gets a command that toggles the phase between A and B. This is relative to manual mode.
        /// </summary>
        public ICommand AlternatePhaseCommand
        {
            get
            {
                // Created once on first read. All four phase and delay commands share
                // PhaseDelayCommandCanExecute, so they enable together with
                // EnablePhaseDelayControls.
                return _alternatePhaseCommand ?? (_alternatePhaseCommand = new RelayCommand(
                                                                         param => UpdateAlternatePhaseCommandExecuted(), 
                                                                         param => PhaseDelayCommandCanExecute()));
            }
        }

        /// <summary>
        /// The available accessories.
        /// </summary>
        public Collection<AccessoryItemHelper> AvailableAccessories
        {
            get
            {
                // The first entry, None with DeviceId.None, is how the user removes the accessory.
                // XLP entries sit on Accessory1 and RTX entries on Accessory2, and each Bytes
                // value is resource content that LoadIAccessory later decodes as ASCII XML.
                return _availableAccessories ?? (_availableAccessories = new Collection<AccessoryItemHelper>
                           {

                               new AccessoryItemHelper(AccessoryId.None, DeviceId.None),
                               new AccessoryItemHelper(AccessoryId.XlpDuoSedanUpper, DeviceId.Accessory1)
                                   { Bytes = Resources.XLP_DUO_12 },
                               new AccessoryItemHelper(AccessoryId.XlpDuoSuv, DeviceId.Accessory1)
                                   { Bytes = Resources.XLP_DUO_6P },

                               new AccessoryItemHelper(AccessoryId.RtxSoloUpperSuv10, DeviceId.Accessory2)
                                   { Bytes = Resources.RTX_SOLO_10_Sedan_Lower },
                               new AccessoryItemHelper(AccessoryId.RtxSoloUpperSedan8, DeviceId.Accessory2)
                                   { Bytes = Resources.RTX_SOLO_8_8_SUV_Upper },
                               new AccessoryItemHelper(AccessoryId.RtxSoloLowerSuv8, DeviceId.Accessory2)
                                   { Bytes = Resources.RTX_SOLO_8_8_Sedan_Lower },
                               new AccessoryItemHelper(AccessoryId.RtxSoloUpperSedan86, DeviceId.Accessory2)
                                   { Bytes = Resources.RTX_SOLO_8_6_SUV_Upper },
                               new AccessoryItemHelper(AccessoryId.RtxSoloLowerSuv86, DeviceId.Accessory2)
                                   { Bytes = Resources.RTX_SOLO_8_6_Sedan_Lower },
                               new AccessoryItemHelper(AccessoryId.RtxSoloUpperSedan6, DeviceId.Accessory2)
                                   { Bytes = Resources.RTX_SOLO_6_6_SUV_Upper },
                               new AccessoryItemHelper(AccessoryId.RtxSoloLowerSuv6, DeviceId.Accessory2)
                                   { Bytes = Resources.RTX_SOLO_6_6_Sedan_Lower },

                               new AccessoryItemHelper(AccessoryId.RtxDuoUpperSuv10, DeviceId.Accessory2)
                                   { Bytes = Resources.RTX_DUO_10_Sedan_Lower },
                               new AccessoryItemHelper(AccessoryId.RtxDuoUpperSedan8, DeviceId.Accessory2)
                                   { Bytes = Resources.RTX_DUO_8_8_SUV_Upper },
                               new AccessoryItemHelper(AccessoryId.RtxDuoLowerSuv8, DeviceId.Accessory2)
                                   { Bytes = Resources.RTX_DUO_8_8_Sedan_Lower },
                               new AccessoryItemHelper(AccessoryId.RtxDuoUpperSedan86, DeviceId.Accessory2)
                                   { Bytes = Resources.RTX_DUO_8_6_SUV_Upper },
                               new AccessoryItemHelper(AccessoryId.RtxDuoLowerSuv86, DeviceId.Accessory2)
                                   { Bytes = Resources.RTX_DUO_8_6_Sedan_Lower },
                               new AccessoryItemHelper(AccessoryId.RtxDuoUpperSedan6, DeviceId.Accessory2)
                                   { Bytes = Resources.RTX_DUO_6_6_SUV_Upper },
                               new AccessoryItemHelper(AccessoryId.RtxDuoLowerSuv6, DeviceId.Accessory2)
                                   { Bytes = Resources.RTX_DUO_6_6_Sedan_Lower}
                           });
            }
        }

        /// <summary>
        /// Gets the BarPatterns available to invoke a programming change.
        /// </summary>
        public static Collection<BarPattern> AvailableBarPatterns
        {
            // Static and shared by every instance, so it does not depend on the current accessory.
            get { return PatternReader.UniqueBarPatterns; }
        }

        /// <summary>
        /// Gets the FlashPatterns available to invoke a programming change.
        /// </summary>
        public ICollectionView AvailableFlashPatterns
        {
            // Built once. LoadTrafficAdvisor calls Refresh on this same view instead of rebuilding
            // it.
            get { return _availableFlashPatterns ?? (_availableFlashPatterns = InitializeAvailableFlashPatterns()); }
        }

        /// <summary>
        /// True if there is at least one Output selected.
        /// </summary>
        public bool ControlsEnabled
        {
            // The null test cannot fail, because the getter creates the collection on first read;
            // the count decides.
            get { return SelectedIOutputs != null && SelectedIOutputs.Count > 0; }
        }

        /// <summary>
        /// Gets a command that deselects all Outputs.
        /// </summary>
        public ICommand DeselectAllCommand
        {
            get
            {
                // Has no CanExecute, so the command stays enabled. ClearAccessorySelectedIOutputs
                // does nothing itself when no accessory device is set.
                return _deselectAllCommand ?? (_deselectAllCommand = new RelayCommand(param => ClearAccessorySelectedIOutputs()));
            }
        }

        /// <summary>
        /// Gets a flag that indicates whether the Accessory settings can be edited.
        /// </summary>
        public bool EnableAccessory { get { return !SimulatorActive; } }

        /// <summary>
        /// True if at least one Output is selected, the AccessoryViewModel is not null and its Accessory is an InnerEdge.
        /// </summary>
        public bool EnableBarPatterns
        {
            get
            {
                // An empty selection disables bar patterns before the accessory type is even
                // checked.
                if (SelectedIOutputs.Count == 0) return false;
                // Bar patterns are offered only for InnerEdge accessories, which covers both XLP
                // and RTX as ChangeAccessory builds them. Expansion modules fail this test.
                return AccessoryViewModel != null && AccessoryViewModel.Accessory is InnerEdge;
            }
        }

        /// <summary>
        /// True if at least one Output is selected.
        /// </summary>
        public bool EnableCruise
        {
            get { return SelectedIOutputs.Count != 0; }
        }

        /// <summary>
        /// True if at least one Output is selected.
        /// </summary>
        public bool EnablePatterns
        {
            get { return SelectedIOutputs.Count != 0; }
        }

        /// <summary>
        /// True if there is at least one FlashPattern selected as an Output's active FlashPattern.
        /// </summary>
        public bool EnablePhaseDelayControls
        {
            get
            {
                // Returns true at the first selected output that has any flash pattern. When none
                // has one, including an empty selection, the result falls back to whether the
                // combo box value ActiveFlashPattern is set.
                foreach (IOutputViewModel iOutputViewModel in SelectedIOutputs)
                {
                    if (iOutputViewModel.FlashPattern != null) { return true; }
                    if (iOutputViewModel.FlashPattern is BarPattern) { return false; }
                }

                return ActiveFlashPattern != null;
            }
        }

        /// <summary>
        /// True if at least one Output is selected.
        /// </summary>
        public bool EnablePower
        {
            get { return SelectedIOutputs.Count != 0; }
        }

        /// <summary>
        /// Gets/sets the PatternMode. The available PatternModes are: Normal and Bar.
        /// </summary>
        public PatternMode PatternMode
        {
            get { return _patternMode; }
            set
            {
                if (value == _patternMode) return;
                // The selection is cleared before the mode changes, so outputs picked under one
                // mode do not carry over into the other.
                ClearAccessorySelectedIOutputs();
                _patternMode = value;
                OnPropertyChanged("PatternMode");
            }
        }

        /// <summary>
        /// Invokes a programming change that removes the BarPattern programming from all selected outputs.
        /// </summary>
        public ICommand RemoveBarPatternCommand
        {
            get
            {
                // No CanExecute, so the command can run with nothing selected; the bar pattern
                // setter then works on an empty selection.
                return _removeBarPatternCommand ?? (_removeBarPatternCommand = new RelayCommand(
                                                                          param => RemoveBarPatternCommandExecuted()));
            }
        }

        /// <summary>
        /// Invokes a programming change that removes the CruiseInstructions programming from all selected outputs.
        /// </summary>
        public ICommand RemoveCruiseInstructionsCommand
        {
            get
            {
                // Enabled only while at least one output is selected.
                return _removeCruiseInstructionsCommand ?? (_removeCruiseInstructionsCommand = new RelayCommand(
                                                                      param => RemoveCruiseInstructionsCommandExecuted(),
                                                                      param => RemoveCruiseInstructionsCommandCanExecute()));
            }
        }

        /// <summary>
        /// Invokes a programming change that removes the FlashPatternInstructions programming from all selected outputs.
        /// </summary>
        public ICommand RemoveFlashPatternCommand
        {
            get
            {
                return _removeFlashPatternCommand ?? (_removeFlashPatternCommand = new RelayCommand(
                                                                             param => RemoveFlashPatternCommandExecuted()));
            }
        }

        /// <summary>
        /// Invokes a programming change that removes the PowerInstructions programming from all selected outputs.
        /// </summary>
        public ICommand RemovePowerInstructionsCommand
        {
            get
            {
                // Enabled only while at least one output is selected, as with the cruise removal
                // command.
                return _removePowerInstructionsCommand ?? (_removePowerInstructionsCommand = new RelayCommand(
                                                                param => RemovePowerInstructionsCommandExecuted(), param => RemovePowerInstructionsCommandCanExecute()));
            }
        }

        /// <summary>
        /// Gets the visibility of the Accessory OutputType UI.
        /// </summary>
        public Visibility OutputTypeVisibility
        {
            get { return _outputTypeVisibility; }
            set
            {
                // Written by UpdateOutputTypeVisibility each time the accessory view model is
                // rebuilt or instructions are parsed.
                if (value == _outputTypeVisibility) return ;
                _outputTypeVisibility = value;
                OnPropertyChanged("OutputTypeVisibility");
            }
        }

        /// <summary>
        /// The currently selected Accessory.
        /// </summary>
        public AccessoryItemHelper SelectedAccessory
        {
            get { return _selectedAccessory; }
            set
            {
                // Null is ignored, so a binding that clears its selection leaves the accessory
                // unchanged. Removing the accessory goes through the None entry instead.
                if (value == null) return;
                if (value == _selectedAccessory) return;
                // The controller is reprogrammed before the field changes: old device instructions
                // are removed, the new accessory is added, and outputs are rebuilt and parsed.
                UpdateSelectedAccessory(value);
                _selectedAccessory = value;
                OnPropertyChanged("SelectedAccessory");
                // Makes WPF re-query every CanExecute, since SimulateCommand depends on the
                // accessory id that just changed.
                CommandManager.InvalidateRequerySuggested();
            }
        }

        /// <summary>
        /// A collection of selected IOutputViewModels
        /// </summary>
        public ObservableCollection<IOutputViewModel> SelectedIOutputs
        {
            get { return _selectedIOutputs ?? (_selectedIOutputs = new ObservableCollection<IOutputViewModel>()); }
        }


        /// <summary>
        /// Gets a command that runs a simulation on the current Outputs.
        /// </summary>
        public ICommand SimulateCommand
        {
            // Enabled outside Cruise and Power view, and only while an accessory other than None
            // is loaded.
            get { return _simulateCommand ?? (_simulateCommand = new RelayCommand(param => SimulateCommandExecuted(), param => SimulateCommandCanExecute())); }
        }

        /// <summary>
        /// Raises the SimulatorActive property.
        /// </summary>
        public bool SimulatorActive
        {
            get { return _simulatorActive; }
            set
            {
                if (value == _simulatorActive) return;
                // EnableAccessory is derived from this flag, so both names are raised so the
                // accessory picker locks during simulation.
                _simulatorActive = value;
                OnPropertyChanged("SimulatorActive");
                OnPropertyChanged("EnableAccessory");
            }
        }

        /// <summary>
        /// Gets a command that sets all flashing lightheads to have phase A
        /// </summary>
        public ICommand SimultaneousPhaseCommand
        {
            get
            {
                // Shares PhaseDelayCommandCanExecute with the other phase and delay commands.
                return _simultaneousPhaseCommand ?? (_simultaneousPhaseCommand = new RelayCommand(
                                                                              param => SimultaneousPhaseCommandExecuted(),
                                                                                    param => PhaseDelayCommandCanExecute()));
            }
        }

        /// <summary>
        /// Gets a command that sets all flashing lightheads to have no delay, which means synchronized.
        /// </summary>
        public ICommand SynchDelayCommand
        {
            get
            {
                // Created once on first read; runs SynchDelayCommandExecuted, which sets
                // Delay.Zero through the ActiveDelay setter.
                return _synchDelayCommand ?? (_synchDelayCommand = new RelayCommand(param => SynchDelayCommandExecuted(), param => PhaseDelayCommandCanExecute()));
            }
        }

        /// <summary>
        /// Gets a command that adds the original programming to the flashing lightheads.
        /// </summary>
        public ICommand UnsynchDelayCommand
        {
            get
            {
                // Created once on first read; restores each selected output's mapped delay through
                // UpdateUnsynchDelayCommandExecuted.
                return _unsynchDelayCommand ?? (_unsynchDelayCommand = new RelayCommand(param => UpdateUnsynchDelayCommandExecuted(), param => PhaseDelayCommandCanExecute()));
            }
        }

        /// <summary>
        /// Gets/sets the LightheadViewMode. The available LightheadViewModes are: Cruise, Pattern and Power.
        /// </summary>
        public LightheadViewMode ViewMode
        {
            get { return _viewMode; }
            set
            {
                if (value == _viewMode) return;
                // The selection is cleared before the view mode changes, so outputs chosen for,
                // say, cruise editing are not reused for pattern editing.
                ClearAccessorySelectedIOutputs();
                _viewMode = value;
                OnPropertyChanged("ViewMode");
            }
        }

        /// <summary>
        /// Initializes a new instance of the AccessoriesViewModel
        /// </summary>
        public AccessoriesViewModel(ProgramViewModel owner)
        {
            // A null owner throws at once, since the active input, configuration and traffic
            // advisor view models all come from it.
            if (owner == null) throw new ArgumentNullException(Strings.OwnerParameter);

            _owner = owner;
            // Subscribed here and unsubscribed in Dispose; the handler re-parses whenever the
            // owner's active input changes.
            _owner.PropertyChanged += owner_PropertyChanged;

            _configuration = owner.Configuration;

            // Wraps the controller's first accessory. FirstOrDefault gives null when the list is
            // empty, the same case UpdateAccessoryViewModels passes along.
            AccessoryViewModel = new IAccessoryViewModel(this, _configuration.Controller.Accessories.FirstOrDefault());
            // Set through the field so the SelectedAccessory setter, which would reprogram the
            // controller, does not run. The result is null when no entry matches the loaded
            // accessory id.
            _selectedAccessory = AvailableAccessories.FirstOrDefault(accessory => accessory.Id == AccessoryViewModel.AccessoryId);
            // Parses into the new outputs only; unlike the parameterless overload it does not
            // touch OutputTypeVisibility.
            ParseInstructions(AccessoryViewModel);
        }
        
        /// <summary>
        /// Replaces the controller's accessory with the one described by the given helper.
        /// </summary>
        /// <param name="accessoryItemHelper"></param>
        public void ChangeAccessory(AccessoryItemHelper accessoryItemHelper)
        {
            // Only the first accessory is handled. Its device instructions are removed before the
            // accessory is taken out, so no instructions stay addressed to a device that is gone.
            IAccessory accessory = _configuration.Controller.Accessories.FirstOrDefault();
            if (accessory != null)
            {
                _configuration.Controller.RemoveDeviceRelatedInstructions((byte)accessory.DeviceId);
            }
            _configuration.Controller.Accessories.Remove(accessory);

            // Null returns after the removal, so the controller is left without an accessory.
            if (accessoryItemHelper == null) return;

            switch (accessoryItemHelper.Id)
            {
                case AccessoryId.FourFiftySignal:
                case AccessoryId.ExpansionModule:
                    _configuration.Controller.Accessories.Add(
                        new ExpansionModule(accessoryItemHelper.Id, DeviceId.Accessory2));
                    break;
                case AccessoryId.Zx5:
                    _configuration.Controller.Accessories.Add(
                        new InnerEdge(accessoryItemHelper.Id, DeviceId.Accessory1));
                    break;
                case AccessoryId.XlpDuoSedanUpper:
                case AccessoryId.XlpDuoSuv:
                case AccessoryId.XlpSolo:
                    // XLP ids are parsed from their XML bytes when present; without bytes a plain
                    // InnerEdge on Accessory1 is added instead.
                    if (accessoryItemHelper.Bytes != null && accessoryItemHelper.Bytes.Count() > 0)
                    {
                        _configuration.Controller.Accessories.Add(LoadIAccessory(accessoryItemHelper));
                    }
                    else
                    {
                        _configuration.Controller.Accessories.Add(
                        new InnerEdge(accessoryItemHelper.Id, DeviceId.Accessory1));
                    }
                    break;
                case AccessoryId.RtxSoloUpperSuv10:
                case AccessoryId.RtxSoloUpperSedan8:
                case AccessoryId.RtxSoloLowerSuv8:
                case AccessoryId.RtxSoloUpperSedan86:
                case AccessoryId.RtxSoloLowerSuv86:
                case AccessoryId.RtxSoloUpperSedan6:
                case AccessoryId.RtxSoloLowerSuv6:
                case AccessoryId.RtxDuoUpperSuv10:
                case AccessoryId.RtxDuoUpperSedan8:
                case AccessoryId.RtxDuoLowerSuv8:
                case AccessoryId.RtxDuoUpperSedan86:
                case AccessoryId.RtxDuoLowerSuv86:
                case AccessoryId.RtxDuoUpperSedan6:
                case AccessoryId.RtxDuoLowerSuv6:
                    // RTX ids always go through LoadIAccessory and then get their traffic advisor
                    // instructions set up.
                    _configuration.Controller.Accessories.Add(LoadIAccessory(accessoryItemHelper));
                    // FirstOrDefault picks the accessory just added when the list held only the
                    // one removed above.
                    LoadTrafficAdvisor(_configuration.Controller.Accessories.FirstOrDefault());
                    break;
                // Ids not listed throw. None is placed after default but still matches its own
                // case, so it just leaves the accessory removed.
                default:
                    throw new InvalidEnumArgumentException(Strings.InvalidAccessoryMessage);
                case AccessoryId.None:
                    break;
            }
        }

        /// <summary>
        /// Clears any selected items and highlights. Called programmatically, sets visuals to a deselected state.
        /// </summary>
        public void ClearAccessorySelectedIOutputs()
        {
            // With no view model, or a view model on DeviceId.None, the selection is left
            // untouched.
            if (AccessoryViewModel != null && AccessoryViewModel.DeviceId != DeviceId.None)
            {
                ProgrammingHelper.ClearSelectedLightheads(SelectedIOutputs, AccessoryViewModel.IOutputViewModels);
            }
        }

        /// <summary>
        /// Initializes the available FlashPatterns for programming.
        /// </summary>
        /// <returns></returns>
        private static ICollectionView InitializeAvailableFlashPatterns()
        {
            // Starts from a copy of the flash patterns so the appended bar patterns do not alter
            // PatternReader's own collection.
            Collection<CoreFlashPattern> patternCollection = new Collection<CoreFlashPattern>(PatternReader.FlashPatterns.ToList());
            // Adds only bar patterns whose Id is not already present. For example, flash ids 1 and
            // 2 plus bar ids 2 and 5 give a list of 1, 2, 5.
            IEnumerable<CoreFlashPattern> patternsToAdd = PatternReader.GetExplicitNameBarPatternCollection().Where(barPattern => !patternCollection.Exists(pattern => pattern.Id == barPattern.Id));
            patternCollection.AddRange(patternsToAdd);

            // The default collection view of this new collection, which the combo box binds to and
            // LoadTrafficAdvisor refreshes.
            ICollectionView itemsList = CollectionViewSource.GetDefaultView(patternCollection);
            
            return itemsList;
        }
        
        /// <summary>
        /// Load in the correct IAccessory based on selected Accessory byte code.
        /// </summary>
        /// <param name="accessoryItemHelper"></param>
        /// <returns></returns>
        private IAccessory LoadIAccessory(AccessoryItemHelper accessoryItemHelper)
        {
            // A missing helper, missing bytes or empty bytes give null without trying to parse.
            if (accessoryItemHelper == null) return null;
            if (accessoryItemHelper.Bytes == null) return null;
            if (accessoryItemHelper.Bytes.Count() == 0) return null;

            IAccessory accessory = null;

            // With XmlResolver set to null, external resources referenced by the document are not
            // fetched.
            XmlDocument xml = new XmlDocument { XmlResolver = null };
            try
            {
                // The bytes are decoded as ASCII before being parsed as XML.
                xml.LoadXml(Encoding.ASCII.GetString(accessoryItemHelper.Bytes));
                // The helper's id overrides whatever id the XML would leave on the accessory.
                accessory = new InnerEdge(xml) { AccessoryId = accessoryItemHelper.Id };
            }
            catch (Exception exception)
            {
                // A parse or construction failure shows the exception message, and null is
                // returned to the caller.
                MessageBox.Show(exception.Message);
            }

            return accessory;
        }

        /// <summary>
        /// Loads the traffic advisor instructions for the given accessory.
        /// </summary>
        /// <param name="accessory"></param>
        private void LoadTrafficAdvisor(IAccessory accessory)
        {
            // Save the active InputViewModel so it can be restored.
            byte oldInput = _owner.ActiveInputViewModel.PhysicalId;
            
            // Accessories other than InnerEdge skip the traffic advisor setup but still get the
            // input restore and refreshes below.
            InnerEdge innerEdge = accessory as InnerEdge;
            if (innerEdge != null)
            {
                // Each macro location is a byte index into the owner's InputViewModels.
                // byte.MaxValue is treated below as "macro not present", and that step is skipped.
                byte ar = _configuration.Controller.GetMacroLocation(Macro.TaDirectionArrow);
                byte r = _configuration.Controller.GetMacroLocation(Macro.TaDirectionR);
                byte ra = _configuration.Controller.GetMacroLocation(Macro.TaDirectionRa);
                // The split macro is found by its name, while the others are found through the
                // Macro enum.
                byte trafficAdvisorSplit = _configuration.Controller.GetMacroLocationByName("TA Split");
                byte trafficAdvisorFlash = _configuration.Controller.GetMacroLocation(Macro.TaFlash);

                // Without a front or rear traffic advisor on the accessory, no traffic advisor
                // instructions are written for any macro.
                bool hasTaCollection = innerEdge.HasFrontTrafficAdvisor || innerEdge.HasRearTrafficAdvisor;


                // Add the TA Input so the byte can be tweeked and populated.
                if (!ar.Equals(byte.MaxValue))
                {
                    if (hasTaCollection)
                    {
                        // The direction view model works on the owner's active input, so that
                        // input is switched to the macro's input before each update.
                        _owner.ActiveInputViewModel = _owner.InputViewModels[ar];
                        _owner.TaDirectionViewModel.UpdateExistingTaInstructions();
                    }
                }

                // Add R TA inputs so the byte can be populated if they are not zero.
                if (!r.Equals(byte.MaxValue))
                {
                    if (hasTaCollection)
                    {
                        _owner.ActiveInputViewModel = _owner.InputViewModels[r];
                        _owner.TaDirectionViewModel.UpdateExistingTaInstructions();
                    }
                }

                // Add a Ra TA Input so the byte can be tweeked and populated.
                if (!ra.Equals(byte.MaxValue))
                {
                    if (hasTaCollection)
                    {
                        _owner.ActiveInputViewModel = _owner.InputViewModels[ra];
						        // The rear arrow input gets rear instructions built from the
						        // currently active rear pattern, instead of the update of existing
						        // instructions used for the other inputs.
						        _owner.TaDirectionViewModel.AddRearTAInstructions(ra, _owner.TaDirectionViewModel.ActiveArmRearTAPattern, false);
                    }
                }

                if (!trafficAdvisorSplit.Equals(byte.MaxValue))
                {
                    if (hasTaCollection)
                    {
                        _owner.ActiveInputViewModel = _owner.InputViewModels[trafficAdvisorSplit];
                        _owner.TaDirectionViewModel.UpdateExistingTaInstructions();
                    }
                }

                // Add TA Flash Input so the byte can be tweeked and populated.
                if (!trafficAdvisorFlash.Equals(byte.MaxValue))
                {
                    if (hasTaCollection)
                    {
                        // The flash macro location is passed straight to the flash view model, so
                        // the active input is not switched for this step.
                        _owner.TaFlashViewModel.UpdateFrontTAFlashInstructions(trafficAdvisorFlash);
                        _owner.TaFlashViewModel.UpdateRearTAFlashInstructions(trafficAdvisorFlash);
                    }
                }

                // Make sure that the rear off is selected.
                if (_owner.TaDirectionViewModel != null) _owner.TaDirectionViewModel.SetAllowNonTaOffPattern();
            }

            // Restore original active InputViewModel.
            _owner.ActiveInputViewModel = _owner.InputViewModels[oldInput];

            // By this point the saved active input has been restored. The enable flags are raised
            // again because the accessory and its outputs changed.
            OnPropertyChanged("EnableBarPatterns");
            OnPropertyChanged("EnableCruise");
            OnPropertyChanged("EnablePatterns");
            OnPropertyChanged("EnablePower");

            // Refreshes the shared flash pattern view so the combo box re-reads its collection.
            AvailableFlashPatterns.Refresh();
            OnPropertyChanged("AvailableFlashPatterns");

            // Lets the owner refresh its own views after the new accessory's instructions were
            // written.
            _owner.RefreshCollectionViewsAfterLightbarImport();
        }

        private void LockLightheadsWithTrafficAdvisorPatterns()
        {
            // Locking applies only in Pattern view; Cruise, Power and OutputType leave value
            // false.
            bool value = false;
            InnerEdge innerEdge = AccessoryViewModel?.Accessory as InnerEdge;

            switch (ViewMode)
            {
                case LightheadViewMode.Pattern:
                    value = true;
                    break;
                case LightheadViewMode.Cruise:
                case LightheadViewMode.Power:
                case LightheadViewMode.OutputType:
                    value = false;
                    break;
            }

            if (innerEdge != null)
            {
                // Lighthead view models are matched to traffic advisor lightheads by BitmapIndex.
                // Front advisors come first, then rear.
                List<LightheadViewModel> lightheads = new List<LightheadViewModel>(AccessoryViewModel.IOutputViewModels.OfType<LightheadViewModel>());
                Collection<TrafficAdvisor> trafficAdvisors = new Collection<TrafficAdvisor>(innerEdge.GetTrafficAdvisorCollection(TALocation.Front));
                trafficAdvisors.AddRange(new Collection<TrafficAdvisor>(innerEdge.GetTrafficAdvisorCollection(TALocation.Rear)));

                foreach (TrafficAdvisor trafficAdvisor in trafficAdvisors)
                {
                    // Checks whether the active state's instructions for this device already hold
                    // traffic advisor patterns on this advisor's bitmaps.
                    bool hasTaPatterns = TaInstructionHelper.HasTaInstructions(
                        ActiveInputViewModel.ActiveStateViewModel.State.Instructions, (byte)innerEdge.DeviceId, trafficAdvisor.BitmapCollection);

                    foreach (CoreLighthead lighthead in trafficAdvisor.LightheadCollection)
                    {
                        // Several view models can share one BitmapIndex, so every match is locked.
                        IEnumerable<LightheadViewModel> lightheadsToLock = lightheads.Where(lh => lighthead.BitmapIndex == lh.BitmapIndex);
                        // now set that lighthead as a TA so that it won't registering its delay or phase.

                        foreach (var lightheadViewModel in lightheadsToLock)
                         {
                             // Disabled only when both hold. In Pattern view with TA patterns the
                             // head is disabled; in Cruise view it is enabled whether or not TA
                             // patterns exist.
                             lightheadViewModel.IsEnabled = !(hasTaPatterns && value);
                             // Other lights in the same lighting group as the locked head, with -1
                             // meaning ungrouped, get !value. In Pattern view they are disabled
                             // even when the advisor has no TA patterns; in other views they are
                             // enabled.
                             IEnumerable<LightheadViewModel> grouppedLightsToLock = lightheads.Where(light => light.LightingGroup == lightheadViewModel.LightingGroup && light.BitmapIndex != lightheadViewModel.BitmapIndex && light.LightingGroup != -1);
                             foreach (LightheadViewModel grouppedLight in grouppedLightsToLock)
                             {
                                 grouppedLight.IsEnabled = !value;
                             }
                         }
                    }
                }
            }
        }

        /// <summary>
        /// Parses the instructions of the active InputViewModel for the active Accessory.
        /// </summary>
        internal void ParseInstructions()
        {
            // With no accessory view model, neither parsing nor the output type visibility update
            // happens.
            if (AccessoryViewModel == null) return;
            ParseInstructions(AccessoryViewModel);
            UpdateOutputTypeVisibility(AccessoryViewModel.AccessoryId);
        }

        internal void ParseInstructions(IAccessoryViewModel currentAccessoryViewModel)
        {
            // Needs both an active input and a view model, since every parse reads the active
            // input's instructions for that device.
            if (ActiveInputViewModel == null) return;
            if (currentAccessoryViewModel == null) return;
            // Pattern, traffic advisor, cruise and power instructions are parsed in this order.
            // Traffic advisor parsing runs after the general pattern parse, so its patterns
            // replace what that parse set on the same outputs.
            ProgrammingHelper.ParsePatternInstructions(ActiveInputViewModel, (byte)currentAccessoryViewModel.DeviceId, currentAccessoryViewModel.IOutputViewModels);
            ParseTAInstructions();
            ProgrammingHelper.ParseCruiseInstructions(ActiveInputViewModel, (byte)currentAccessoryViewModel.DeviceId, currentAccessoryViewModel.IOutputViewModels);
            ProgrammingHelper.ParsePowerInstructions(ActiveInputViewModel, (byte)currentAccessoryViewModel.DeviceId, currentAccessoryViewModel.IOutputViewModels);
        }

        private void ParseTAInstructions()
        {
            // Locks or unlocks the lightheads first, whatever the accessory type turns out to be.
            LockLightheadsWithTrafficAdvisorPatterns();

            InnerEdge innerEdge = AccessoryViewModel?.Accessory as InnerEdge;
            if (innerEdge != null)
            {
                List<LightheadViewModel> lightheads = new List<LightheadViewModel>(AccessoryViewModel.IOutputViewModels.OfType<LightheadViewModel>());
                Collection<TrafficAdvisor> trafficAdvisors = new Collection<TrafficAdvisor>(innerEdge.GetTrafficAdvisorCollection(TALocation.Front));
                trafficAdvisors.AddRange(new Collection<TrafficAdvisor>(innerEdge.GetTrafficAdvisorCollection(TALocation.Rear)));
                foreach (TrafficAdvisor trafficAdvisor in trafficAdvisors)
                {
                    // Picks single-byte pattern instructions aimed at this advisor's device whose
                    // output number is one of the advisor's bitmaps.
                    IEnumerable<SingleBytePatternInstruction> instructions =
                        ActiveInputViewModel.ActiveStateViewModel.Instructions.OfType<SingleBytePatternInstruction>().Where(instruction =>
                            instruction.DeviceId == trafficAdvisor.DeviceId &&
                            trafficAdvisor.BitmapCollection.Contains(instruction.OutputNumber));

                    if (instructions.Count() > 0)
                    {
                        foreach (SingleBytePatternInstruction instruction in instructions)
                        {
                            IEnumerable<LightheadViewModel> lightheadsToPattern = lightheads.Where(lightheadViewModel => lightheadViewModel.BitmapIndex == instruction.OutputNumber);
                            foreach (LightheadViewModel iOutputViewModel in lightheadsToPattern)
                            {
                                // The instruction's pattern byte is looked up first as a traffic
                                // advisor pattern, then as an ordinary flash pattern. When neither
                                // matches, the output keeps its current pattern.
                                CoreFlashPattern flashPattern = PatternReader.GetTAPatternCloneById((FlashPatternId)instruction.Pattern);

                                if (flashPattern == null)
                                {
                                    flashPattern = PatternReader.GetFlashPatternCloneById((FlashPatternId)instruction.Pattern);
                                }
                                if (flashPattern != null)
                                {
                                    iOutputViewModel.FlashPattern = flashPattern;
                                    // Phase and delay come from the instruction, not from the
                                    // pattern's defaults.
                                    iOutputViewModel.FlashPattern.Phase = instruction.Phase;
                                    iOutputViewModel.FlashPattern.Delay = instruction.Delay;
                                    // Raises every property of the output so its display picks up
                                    // the new pattern, phase and delay.
                                    iOutputViewModel.ThrowAllOnPropertyChanged();
                                }
                            }
                        }
                    }
                }
            }
        }

        private bool PhaseDelayCommandCanExecute()
        {
            // Ties the four phase and delay commands to the same rule shown in
            // EnablePhaseDelayControls.
            return EnablePhaseDelayControls;
        }

        private void RemoveBarPatternCommandExecuted()
        {
            // Goes through the setter, which has no equality check, so the removal is programmed
            // even when the shown value is already null.
            ActiveBarPattern = null;
        }

        private bool RemoveCruiseInstructionsCommandCanExecute()
        {
            // SelectedIOutputs creates its list on first read, so the count test is what decides.
            if (SelectedIOutputs == null) return false;
            return SelectedIOutputs.Count > 0;
        }

        private void RemoveCruiseInstructionsCommandExecuted()
        {
            // Writes the field directly instead of using the setter. The setter's equality check
            // would skip programming when the shown mode is already Off, while this path writes
            // Off for the selection every time.
            _activeCruiseMode = CruiseMode.Off;
            ProgrammingHelper.UpdateCruiseInstructions(ActiveInputViewModel, (byte)AccessoryViewModel.DeviceId, SelectedIOutputs, _activeCruiseMode);

            OnPropertyChanged("ActiveCruiseMode");
        }

        private void RemoveFlashPatternCommandExecuted()
        {
            // The pattern is cleared first because its setter can rewrite phase and delay through
            // ref. The phase and delay setters that follow write only if their values are not
            // already None.
            ActiveFlashPattern = null;
            ActivePhase = Phase.None;
            ActiveDelay = Delay.None;
        }

        private bool RemovePowerInstructionsCommandCanExecute()
        {
            if (SelectedIOutputs == null) return false;
            return SelectedIOutputs.Count > 0;
        }

        private void RemovePowerInstructionsCommandExecuted()
        {
            // Same direct write as the cruise removal, so Off is programmed even when the shown
            // power mode is already Off.
            _activePowerMode = PowerMode.Off;
            ProgrammingHelper.UpdatePowerInstructions(ActiveInputViewModel, (byte)AccessoryViewModel.DeviceId, SelectedIOutputs, _activePowerMode);

            OnPropertyChanged("ActivePowerMode");
        }

        internal void RemoveTrafficAdvisorPatterns(TrafficAdvisor trafficAdvisor)
        {
            // The traffic advisor's patterns are removed only when it belongs to this accessory's
            // device.
            if (trafficAdvisor.DeviceId == (byte)AccessoryViewModel.DeviceId)
            {
                AccessoryViewModel.RemoveTrafficAdvisorPatterns(trafficAdvisor.BitmapCollection);
            }
        }

        internal void SetDefaultSelectedAccessory(AccessoryView accessoryView, AccessoryId accessoryId)
        {
            // With no accessories on the controller, nothing changes, including the accessory
            // view.
            if (_configuration.Controller.Accessories.Count == 0) return;
            // The setter rebuilds AccessoryViewModel from the controller when the view differs, so
            // the check below reads the new one.
            ActiveAccessoryView = accessoryView;
            
            IAccessoryViewModel currentAccessoryViewModel = AccessoryViewModel;
            if (currentAccessoryViewModel != null)
            {
                // Set through the field so ChangeAccessory does not run again. First throws when
                // the loaded accessory id has no entry in AvailableAccessories.
                _selectedAccessory = AvailableAccessories.First(accessoryHelper => accessoryHelper.Id == currentAccessoryViewModel.AccessoryId);
                OnPropertyChanged("SelectedAccessory");
                OnPropertyChanged("AccessoryImageUri");
                OnPropertyChanged("AccessoryInformationMessage");
            }
            else
            {
                // Goes through the setter, which runs UpdateSelectedAccessory unless the None
                // entry is already selected.
                SelectedAccessory = AvailableAccessories.First(accessory => accessory.Id == AccessoryId.None);
            }
        }

        private void SetSelectedDuplicateBitmapLights(IOutputViewModel iOutputViewModel, bool value)
        {
            // A missing accessory view model gives an empty list, so nothing is changed.
            List<IOutputViewModel> iOutputViewModels = AccessoryViewModel?.IOutputViewModels.AsEnumerable().ToList() ?? new List<IOutputViewModel>();
            // Mirrors the check state onto other outputs sharing the same bitmap. For example,
            // checking one of two outputs on bitmap 4 checks the other, and outputs already
            // matching are skipped.
            IEnumerable<IOutputViewModel> outputsToConfigure = iOutputViewModels.Where(outputViewModel => outputViewModel.BitmapIndex == iOutputViewModel.BitmapIndex && outputViewModel.IsChecked != iOutputViewModel.IsChecked);

            foreach (IOutputViewModel outputViewModel in outputsToConfigure) { outputViewModel.IsChecked = value; }
        }

        private bool SimulateCommandCanExecute()
        {
            // Simulation is not offered in Cruise or Power view, and needs an accessory other than
            // None.
            if (ViewMode == LightheadViewMode.Cruise || ViewMode == LightheadViewMode.Power) return false;
            if (AccessoryViewModel == null) return false;
            return AccessoryViewModel.AccessoryId != AccessoryId.None;
        }

        /// <summary>
        /// Starts or stops the FlashPatterns of the selected AccessoryViewModel.
        /// </summary>
        public void SimulateCommandExecuted()
        {
                IAccessoryViewModel accessory = AccessoryViewModel;
                // With no accessory view model, no lamp or timer state is changed.
                if (accessory == null) return;

                List<CoreFlashPattern> patterns = new List<CoreFlashPattern>();

                List<IOutputViewModel> outputs = new List<IOutputViewModel>();

                // SimulatorActive is read, not toggled, here: true gives Start and lamps On, false
                // gives Stop and lamps Off.
                PatternTimerState state = SimulatorActive ? PatternTimerState.Start : PatternTimerState.Stop;
                
                //Save the reference from 'etPatternsForAccessoryViewModel', because if user changes the accessory this viewmodel is different.
                outputs = new List<IOutputViewModel>(accessory.IOutputViewModels.OfType<IOutputViewModel>());
                
                // Every output's lamp is switched first, including outputs without a pattern.
                foreach (IOutputViewModel outputViewModel in outputs) { outputViewModel.LampState = SimulatorActive ? PatternLampState.On : PatternLampState.Off; }

                IEnumerable<IOutputViewModel> outputViewModels = outputs.Where(ovm => ovm.FlashPattern != null);
                foreach (IOutputViewModel outputViewModel in outputViewModels)
                {
                    // Patterns with root patterns get the timer state. Outputs whose pattern has
                    // none are lit steadily instead.
                    if (outputViewModel.FlashPattern.RootPatterns.Count > 0)
                    {
                        outputViewModel.FlashPattern.State = state;

                        // Started patterns are collected only on Start, so stopping resets
                        // nothing.
                        if (state == PatternTimerState.Start) { patterns.Add(outputViewModel.FlashPattern); }
                    }
                    else
                    {
                        outputViewModel.LampState = PatternLampState.On;
                    }
                }

                // Each pattern just started is then set to Reset.
                patterns.ForEach(pattern =>
                {
                    pattern.State = PatternTimerState.Reset;
                });
        }

        /// <summary>
        /// Sets all the phases of the selected outputs to simultaneous.
        /// </summary>
        private void SimultaneousPhaseCommandExecuted()
        {
            ActivePhase = Phase.Simultaneous;
        }

        /// <summary>
        /// Sets the selected outputs' delay to zero.
        /// </summary>
        private void SynchDelayCommandExecuted()
        {
            ActiveDelay = Delay.Zero;
        }

        private void UpdateAccessoryViewModels()
        {
            // Copies the controller's list so the check and index below work on one snapshot.
            List<IAccessory> iAccessories = new List<IAccessory>(_configuration.Controller.Accessories);

            if (AccessoryViewModel != null)
            {
                // The old view model is disposed before it is replaced, so it does not stay
                // attached to its outputs.
                AccessoryViewModel.Dispose();
            }

            if (iAccessories.Count > 0)
            {
                // Only the first accessory gets a view model, which matches ChangeAccessory
                // keeping just one accessory.
                AccessoryViewModel = new IAccessoryViewModel(this, iAccessories[0]);
                UpdateOutputTypeVisibility(AccessoryViewModel.AccessoryId);
            }
            else
            {
                // A view model over null stands for "no accessory". Output type is hidden, and the
                // traffic advisor view model gets its non-TA off pattern allowed again.
                AccessoryViewModel = new IAccessoryViewModel(this, null);
                UpdateOutputTypeVisibility(AccessoryId.None);
                if (_owner.TaDirectionViewModel != null) _owner.TaDirectionViewModel.SetAllowNonTaOffPattern();
            }
        }

        private void UpdateAlternatePhaseCommandExecuted()
        {
            if (AccessoryViewModel == null) return;
            // Each output gets its own phase from the port mapping by bitmap index, so the helper
            // is called once per output with a one-item collection instead of one shared phase.
            foreach (IOutputViewModel iOutputViewModel in SelectedIOutputs)
            {
                ObservableCollection<IOutputViewModel> iOutputViewModels = new ObservableCollection<IOutputViewModel> { iOutputViewModel };

                Phase bitmapPhase = BarMapping.GetPhaseByLocation(AccessoryViewModel.PortMappingTableKey, iOutputViewModel.BitmapIndex);
                
                ProgrammingHelper.UpdateFlashPatternInstructions(ActiveInputViewModel, (byte)AccessoryViewModel.DeviceId,
                        iOutputViewModels, bitmapPhase);
            }
            // The shown phase is then recomputed from the whole selection, since outputs may now
            // differ.
            ProgrammingHelper.UpdateActivePhase(ref _activePhase, SelectedIOutputs);
            OnPropertyChanged("ActivePhase");
        }

        private void UpdateOutputTypeVisibility(AccessoryId id)
        {
            switch (id)
            {
                // Only FourFiftySignal and ExpansionModule show the output type UI.
                case AccessoryId.FourFiftySignal:
                case AccessoryId.ExpansionModule:
                    OutputTypeVisibility = Visibility.Visible;
                    break;
                default:
                    OutputTypeVisibility = Visibility.Collapsed;
                    // Leaving OutputType view for an accessory without it forces Pattern view. The
                    // field is written directly so the ViewMode setter does not clear the
                    // selection.
                    if (ViewMode == LightheadViewMode.OutputType)
                    {
                        _viewMode = LightheadViewMode.Pattern;
                        OnPropertyChanged("ViewMode");
                    }
                    break;
            }
        }

        /// <summary>
        /// Occurs when the AccessoryAssignments has a new SelectedIAccessory. 
        /// </summary>
        /// <param name="value"></param>
        private void UpdateSelectedAccessory(AccessoryItemHelper value)
        {
            // The selection is cleared while the old outputs still exist, then the controller
            // changes, then the view model is rebuilt and parsed for the new accessory.
            ClearAccessorySelectedIOutputs();
            ChangeAccessory(value);
            UpdateAccessoryViewModels();
            ParseInstructions();
        }

        private void UpdateSelectedGroupedLights(LightheadViewModel selectedLightViewModel)
        {
            // Unchecks other selected lights in the same lighting group, with -1 meaning
            // ungrouped. For example, selecting bitmap 3 in group 2 unchecks an already selected
            // bitmap 5 in group 2, but not another view model on bitmap 3.
            IEnumerable<LightheadViewModel> outputsToConfigure = SelectedIOutputs.OfType<LightheadViewModel>().ToList().Where(lightViewModel => lightViewModel.LightingGroup == selectedLightViewModel.LightingGroup && lightViewModel.BitmapIndex != selectedLightViewModel.BitmapIndex && lightViewModel.LightingGroup != -1);

            foreach (LightheadViewModel outputViewModel in outputsToConfigure) { outputViewModel.IsChecked = false; }
        }

        private void UpdateUnsynchDelayCommandExecuted()
        {
            // Read once into a local, so the loop and calls below all use the same view model.
            IAccessoryViewModel accessoryViewModel = AccessoryViewModel;
            if (accessoryViewModel == null) return;

            foreach (IOutputViewModel iOutputViewModel in SelectedIOutputs)
            {
                ObservableCollection<IOutputViewModel> iOutputViewModels = new ObservableCollection<IOutputViewModel> { iOutputViewModel };
                // Each output gets the delay mapped for its bitmap index, and is programmed on its
                // own with a one-item collection.
                Delay bitmapDelay = BarMapping.GetDelayByLocation(accessoryViewModel.PortMappingTableKey, iOutputViewModel.BitmapIndex);
                ProgrammingHelper.UpdateFlashPatternInstructions(ActiveInputViewModel, (byte)accessoryViewModel.DeviceId,
                        iOutputViewModels, bitmapDelay);
            }
            // The shown delay is recomputed from the whole selection after the per-output writes.
            ProgrammingHelper.UpdateActiveDelay(ref _activeDelay, SelectedIOutputs);
            OnPropertyChanged("ActiveDelay");
        }

        /// <summary>
        /// Occurs when a light head bitmap has been mouse left
		/// button clicked in the view and is propagated up to the Sapphre view model.
        /// </summary>
        /// <param name="e"></param>
        public void LightheadViewModel_LightheadSelectedEvent(object sender, LightheadSelectedEventArgs e)
        {
            // Unlike the output path below, this does not recompute the shown output type.
            HandleIOutputSelected(e.LightheadViewModel);
        }

        /// <summary>
        /// Occurs when a light head bitmap has been mouse left
		/// button clicked in the view and is propagated up to the Sapphre view model.
        /// </summary>
        /// <param name="e"></param>
        public void OutputViewModel_OutputSelectedEvent(object sender, OutputSelectedEventArgs e)
        {
            HandleIOutputSelected(e.OutputViewModel);
            // Output selections also recompute the shown output type, which applies to accessories
            // with the output type UI.
            ProgrammingHelper.UpdateActiveOutputType(ref _activeOutputType, SelectedIOutputs);
            OnPropertyChanged("ActiveOutputType");
        }

        private void HandleIOutputSelected(IOutputViewModel iOutputViewModel)
        {
            // add the one that is clicked into the list of selected.
            if (iOutputViewModel.IsChecked)
            {
                // IsChecked was already set by the view, so this mirrors it into the selection
                // list and onto outputs sharing the bitmap.
                SelectedIOutputs.Add(iOutputViewModel);
                SetSelectedDuplicateBitmapLights(iOutputViewModel, true);
                // Lighting group exclusion applies only to grouped lightheads in Pattern view.
                if (iOutputViewModel is LightheadViewModel && (iOutputViewModel as LightheadViewModel).LightingGroup != -1 && ViewMode == LightheadViewMode.Pattern)
                {
                    UpdateSelectedGroupedLights(iOutputViewModel as LightheadViewModel);
                }
            }
            else
            {
                SelectedIOutputs.Remove(iOutputViewModel);
                SetSelectedDuplicateBitmapLights(iOutputViewModel, false);
            }

            OnPropertyChanged("ControlsEnabled");

            // Only the combo box of the current pattern mode is recomputed; the other cached value
            // stays as it was.
            switch (PatternMode)
            {
                case PatternMode.Normal:
                    ProgrammingHelper.UpdateActiveFlashPatternComboBox(ref _activeFlashPattern, SelectedIOutputs,
                            AvailableFlashPatterns.OfType<CoreFlashPattern>());
                    OnPropertyChanged("ActiveFlashPattern");
                    break;
                case PatternMode.Bar:
                    ProgrammingHelper.UpdateActiveBarPatternComboBox(ref _activeBarPattern, SelectedIOutputs, AvailableBarPatterns);
                    OnPropertyChanged("ActiveBarPattern");
                    break;
            }

            // Phase, delay, cruise and power are recomputed through ref without going through
            // their setters, so showing a value for the selection programs nothing.
            ProgrammingHelper.UpdateActivePhase(ref _activePhase, SelectedIOutputs);
            OnPropertyChanged("ActivePhase");

            ProgrammingHelper.UpdateActiveDelay(ref _activeDelay, SelectedIOutputs);
            OnPropertyChanged("ActiveDelay");

            ProgrammingHelper.UpdateActiveCruiseMode(ref _activeCruiseMode, SelectedIOutputs);
            OnPropertyChanged("ActiveCruiseMode");

            ProgrammingHelper.UpdateActivePowerMode(ref _activePowerMode, SelectedIOutputs);
            OnPropertyChanged("ActivePowerMode");

            // The enable flags depend on the selection count, so each is raised after any change
            // to it.
            OnPropertyChanged("EnableBarPatterns");
            OnPropertyChanged("EnableCruise");
            OnPropertyChanged("EnablePatterns");
            OnPropertyChanged("EnablePower");
            OnPropertyChanged("EnablePhaseDelayControls");
        }

        /// <summary>
        /// Propagates the change event for the ActiveInputViewModel.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of active input matters here. The selection is cleared and the new
            // input's instructions are parsed into the outputs.
            if (e.PropertyName == "ActiveInputViewModel")
            {
                OnPropertyChanged("ActiveInputViewModel");
                ClearAccessorySelectedIOutputs();
                ParseInstructions();
            }
        }

        /// <summary>
        /// Cleans up controlled resources.
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls do nothing beyond the base call.
            if (!_disposed)
            {
                if (disposing)
                {
                    // Dispose managed resources.
                    if (_owner != null) _owner.PropertyChanged -= owner_PropertyChanged;
                    // The accessory view model is disposed with this view model, as
                    // UpdateAccessoryViewModels does when it replaces it.
                    if (AccessoryViewModel != null) AccessoryViewModel.Dispose();
                }

                _disposed = true;
            }

            // The base class is disposed on every call, including the repeated ones.
            base.Dispose(disposing);
        }
    }
}
