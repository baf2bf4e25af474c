/*
 * Backs the lightbar programming view. It wraps each lightbar lighthead in a view model, tracks
 * which lightheads are checked, and turns each change to pattern, phase, delay, cruise or power
 * into instructions. Those instructions go to the state of the owner's active input, or to the
 * owner's input at index 30 when the active input carries the ParkKill macro. Selection events
 * write the displayed Active* values straight into their backing fields, so refreshing the display
 * writes no instructions. Import, design, replace and remove rebuild the configuration's lightbar
 * and the lighthead view models, then rewrite TA instructions on the inputs found by macro.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml;
using System.Xml.XPath;
using Microsoft.Win32;
using Alrano.CenCom.Sapphire.Enums;
using Alrano.CenCom.Sapphire.Model;
using Alrano.CenCom.Sapphire.Properties;
using Alrano.Controllers;
using Alrano.Infrastructure;
using Alrano.Infrastructure.Controls;
using Alrano.IO;
using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Alrano.IO.Output;
using Alrano.LightbarDesigner.Interfaces;
using Alrano.LightbarDesigner.Views;

namespace Alrano.CenCom.Sapphire.ViewModel
{
    /// <summary>
    /// Implements IControlManager. Its three methods take a sender that is either a
    /// LightheadViewModel or null, and null stands for a click outside any lighthead. Lighthead
    /// view models report check changes back through LightheadSelectedEvent once
    /// InitializeLightheadViewModels has subscribed them.
    /// </summary>
    public class LightbarViewModel : ViewModelBase, IControlManager
    {
        #region Constructor(s)
        /// <summary>
        /// Requires a non-null owner. The configuration and the status bar view model are read from
        /// the owner once here and kept in readonly fields. ActiveInputViewModel, InputViewModels
        /// and the TA view models are looked up on the owner each time they are used.
        /// </summary>
        public LightbarViewModel(ProgramViewModel owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException(Strings.OwnerParameter);
            }

            _owner = owner;
            // Lets owner_PropertyChanged react when the owner switches its active input. Dispose
            // removes this handler again, so the owner's event no longer references this instance
            // after disposal.
            _owner.PropertyChanged += owner_PropertyChanged;
            _configuration = owner.Configuration;
            _statusBarViewModel = owner.StatusBarViewModel;
        }
        #endregion Constructor(s)

        #region Dispose
        /// <summary>
        /// The unsubscribe work runs only once, guarded by _disposed, and only when disposing is
        /// true. The base Dispose is called on every call, including repeated ones.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Unsubscribe from ProgramViewModel events
                    if (_owner != null)
                    {
                        _owner.PropertyChanged -= owner_PropertyChanged;
                    }

                    // Unsubscribe from LightheadViewModel events
                    if (_lightheadViewModels != null)
                    {
                        // Each item is read as a LightheadViewModel, the type
                        // InitializeLightheadViewModels creates and subscribes.
                        foreach (LightheadViewModel lightheadViewModel in _lightheadViewModels)
                        {
                            lightheadViewModel.LightheadSelectedEvent -= LightheadViewModel_LightheadSelectedEvent;
                        }
                    }
                    // Once the reference is dropped, a later read of LightheadViewModels creates a
                    // fresh empty collection instead of returning the old lightheads.
                    _lightheadViewModels = null;
                }

                _disposed = true;
            }
            // Make sure base class is disposed
            base.Dispose(disposing); // Unsubscribe all events From ViewModelBase
        }
        #endregion Dispose

        #region IControlManager interface implementation
        /// <summary>
        /// Nothing happens on button down; selection changes are made on button up and through
        /// SetSelected.
        /// </summary>
        public void PreviewMouseLeftButtonDown(object sender)
        {
            
        }

        public void PreviewMouseLeftButtonUp(object sender)
        {
            // Check to see if sender is null - this indicates that the user clicked outside the control
            if (sender == null)
            {
                // Only a null sender reaches this loop. A click on a lighthead leaves the
                // selection to SetSelected.
                foreach (LightheadViewModel lightheadViewModel in LightheadViewModels)
                {
                    lightheadViewModel.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// A LightheadViewModel sender has only its own IsChecked set, a null sender sets IsChecked
        /// on every lighthead, and any other sender type changes nothing. When value is false and
        /// either Ctrl key is held, the method returns before any change, so a deselect request
        /// made with Ctrl down keeps the current selection.
        /// </summary>
        public void SetSelected(object sender, bool value)
        {
            // If the user doesn't want to debounce, don't allow click outs
            if (value == false)
            {
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    return;
                }
            }


            LightheadViewModel senderLightheadViewModel = sender as LightheadViewModel;
            if (senderLightheadViewModel != null)
            {
                senderLightheadViewModel.IsChecked = value;
            }
            else if (sender == null)
            {
                foreach (LightheadViewModel lightheadViewModel in LightheadViewModels)
                {
                    lightheadViewModel.IsChecked = value;
                }
            }
        }
        #endregion IControlManager interface implementation

        #region Properties

        /// <summary>
        /// Starts at 21. GetCruiseIntensityStatus and SetCruiseIntensityInstructions reset it to 21
        /// whenever the target state has no cruise intensity instruction.
        /// </summary>
        private int _activeCruiseIntensity = 21;
        public int ActiveCruiseIntensity 
        {
            get { return _activeCruiseIntensity; }

            // The instruction is written under the constant 11 before the field is stored.
            // Convert.ToByte throws OverflowException for a value below 0 or above 255, which
            // leaves both the instruction and the field unchanged. CruiseOrbOpacity is raised as
            // well because it is computed from this value.
            set
            {
                if (value == _activeCruiseIntensity)
                    return;

                // ParkKillActive picks the target input. When the active input carries ParkKill,
                // instructions go to ParkKillHelperViewModel instead of the active input. Each
                // property setter here that writes instructions makes the same choice.
                if (ParkKillActive)
                {
                    ParkKillHelperViewModel.ActiveStateViewModel.State.UpdateCruiseIntensityInstruction(11, Convert.ToByte(value));
                }
                else
                {
                    ActiveInputViewModel.ActiveStateViewModel.State.UpdateCruiseIntensityInstruction(11, Convert.ToByte(value));
                }
                _activeCruiseIntensity = value;
                OnPropertyChanged("ActiveCruiseIntensity");
                OnPropertyChanged("CruiseOrbOpacity");
            }
        }

        private CruiseMode _activeCruiseMode;
        public CruiseMode ActiveCruiseMode 
        {
            get { return _activeCruiseMode; }

            // Because of the equality guard, choosing the mode already shown writes nothing.
            // RemoveCruiseCommandExecuted writes the field directly so that its removal is applied
            // even when the field already holds None.
            set
            {
                if (value == _activeCruiseMode)
                    return;

                if (ParkKillActive)
                {
                    // The helper applies the mode to every lighthead in SelectedLightheads on the
                    // lightbar's device id. With an empty selection it has no lightheads to apply
                    // to.
                    ProgrammingHelper.UpdateCruiseInstructions(ParkKillHelperViewModel, _configuration.Controller.Lightbar.DeviceId,
                                                               SelectedLightheads, value);
                }
                else
                {
                    ProgrammingHelper.UpdateCruiseInstructions(ActiveInputViewModel, _configuration.Controller.Lightbar.DeviceId,
                                                               SelectedLightheads, value);
                }

                _activeCruiseMode = value;
                OnPropertyChanged("ActiveCruiseMode");
            }
        }

        private IO.Enums.Delay _activeDelay = IO.Enums.Delay.NonSynchronized;
        public IO.Enums.Delay ActiveDelay
        {
            get { return _activeDelay; }

            // One delay is applied to the whole selection through the Delay overload of
            // UpdateFlashPatternInstructions. UpdateUnsynchDelayCommandExecuted calls the same
            // overload once per lighthead with a delay taken from its location.
            set
            {
                if (value == _activeDelay)
                    return; 
                
                if (ParkKillActive)
                {
                    ProgrammingHelper.UpdateFlashPatternInstructions(ParkKillHelperViewModel, _configuration.Controller.Lightbar.DeviceId,
                                                                     SelectedLightheads, value);
                }
                else
                {
                    ProgrammingHelper.UpdateFlashPatternInstructions(ActiveInputViewModel, _configuration.Controller.Lightbar.DeviceId,
                                                                     SelectedLightheads, value);
                }
                _activeDelay = value;
                OnPropertyChanged("ActiveDelay");
            }
        }

        private CoreFlashPattern _activeFlashPattern;
        public CoreFlashPattern ActiveFlashPattern 
        {
            get { return _activeFlashPattern; }

            // This setter has no equality guard, so assigning the same pattern again still
            // rewrites the instructions. The helper may change _activeDelay and _activePhase
            // through ref, so both are raised below.
            set
            {
                if (ParkKillActive)
                {
                    ProgrammingHelper.UpdateFlashPatternInstructions(ParkKillHelperViewModel, _configuration.Controller.Lightbar.DeviceId,
                                                                     SelectedLightheads, LightheadViewModels, value,
                                                                     ref _activeDelay, ref _activePhase);
                }
                else
                {
                    ProgrammingHelper.UpdateFlashPatternInstructions(ActiveInputViewModel, _configuration.Controller.Lightbar.DeviceId,
                                                                     SelectedLightheads, LightheadViewModels, value,
                                                                     ref _activeDelay, ref _activePhase);
                }
                // The field is stored only after the helper has run. The helper therefore receives
                // the new pattern as an argument, while _activeFlashPattern still holds the
                // previous one.
                _activeFlashPattern = value;
                OnPropertyChanged("ActiveFlashPattern");
                OnPropertyChanged("ActivePhase");
                OnPropertyChanged("ActiveDelay");
                // EnablePhaseDelayControls falls back to ActiveFlashPattern, so it is re-evaluated
                // here. The phase and delay commands read that property through
                // PhaseDelayCommandCanExecute.
                OnPropertyChanged("EnablePhaseDelayControls");
            }
        }

        private BarPattern _activeBarPattern;
        public BarPattern ActiveBarPattern
        {
            get { return _activeBarPattern; }

            // Unlike the flash pattern setter, this passes the lightbar's PortMappingTableKey and
            // no ref fields, so ActivePhase and ActiveDelay are not refreshed here. There is no
            // equality guard, and RemoveBarPatternCommandExecuted clears the bar pattern by
            // assigning null through this setter.
            set
            {
                if (ParkKillActive)
                {
                    ProgrammingHelper.UpdateBarPatternInstructions(ParkKillHelperViewModel, _configuration.Controller.Lightbar.DeviceId,
                                                                   SelectedLightheads, LightheadViewModels, value,
                                                                   _configuration.Controller.Lightbar.PortMappingTableKey);
                }
                else
                {
                    ProgrammingHelper.UpdateBarPatternInstructions(ActiveInputViewModel, _configuration.Controller.Lightbar.DeviceId,
                                                                   SelectedLightheads, LightheadViewModels, value,
                                                                   _configuration.Controller.Lightbar.PortMappingTableKey);
                }
                _activeBarPattern = value;
                OnPropertyChanged("ActiveBarPattern");
            }
        }

        /// <summary>
        /// Read from the owner on every access. owner_PropertyChanged raises this name when the
        /// owner reports its own ActiveInputViewModel change, so bindings re-read it.
        /// </summary>
        public InputViewModel ActiveInputViewModel
        {
            get
            {
                return _owner.ActiveInputViewModel;
            }
        }

        private Phase _activePhase;
        public Phase ActivePhase 
        {
            get { return _activePhase; }

            // SimultaneousPhaseCommandExecuted and RemoveFlashPatternCommandExecuted set phases
            // through this setter. A value equal to the field writes nothing, so a phase already
            // shown is not re-applied to the selection.
            set
            {
                if (value == _activePhase)
                    return;

                if (ParkKillActive)
                {
                    ProgrammingHelper.UpdateFlashPatternInstructions(ParkKillHelperViewModel, _configuration.Controller.Lightbar.DeviceId,
                                                                     SelectedLightheads, value);
                }
                else
                {
                    ProgrammingHelper.UpdateFlashPatternInstructions(ActiveInputViewModel, _configuration.Controller.Lightbar.DeviceId,
                                                                     SelectedLightheads, value);
                }
                _activePhase = value;
                OnPropertyChanged("ActivePhase");
            }
        }


        private PowerMode _activePowerMode;
        public PowerMode ActivePowerMode 
        {
            get { return _activePowerMode; }

            set
            {
                // Same guard as the other mode setters. RemoveLowPowerCommandExecuted bypasses it
                // so that Normal can be rewritten even when the field already reads Normal.
                if (value == _activePowerMode)
                    return;

                if (ParkKillActive)
                {
                    ProgrammingHelper.UpdatePowerInstructions(ParkKillHelperViewModel, _configuration.Controller.Lightbar.DeviceId, SelectedLightheads, value);
                }
                else
                {
                    ProgrammingHelper.UpdatePowerInstructions(ActiveInputViewModel, _configuration.Controller.Lightbar.DeviceId, SelectedLightheads, value);
                }
                _activePowerMode = value;
                OnPropertyChanged("ActivePowerMode");
            }
        }

        private ICommand _alternatePhaseCommand;
        public ICommand AlternatePhaseCommand
        {
            get
            {
                if (_alternatePhaseCommand == null)
                {
                    // Can execute only while EnablePhaseDelayControls is true, the same check the
                    // simultaneous, synchronized and non-synchronized commands use.
                    _alternatePhaseCommand = new RelayCommand(delegate { UpdateAlternatePhaseCommandExecuted(); },
                                                              delegate { return PhaseDelayCommandCanExecute(); });
                }

                return _alternatePhaseCommand;
            }
        }

        /// <summary>
        /// Static, so every instance shares it. The list comes straight from PatternReader and is
        /// what UpdateActiveBarPatternComboBox matches the selection against.
        /// </summary>
        public static Collection<BarPattern> AvailableBarPatterns { get { return PatternReader.UniqueBarPatterns; } }


        private ICollectionView _availableFlashPatterns;
        public ICollectionView AvailableFlashPatterns
        {
            get
            {
                // The view is built on first read and reused afterwards. Its filter reads the
                // owner's current state each time Refresh runs, which owner_PropertyChanged and
                // OpenLightbarDesignerExecuted both trigger.
                if (_availableFlashPatterns == null)
                {
                    _availableFlashPatterns = InitializeAvailableFlashPatterns(_owner);
                }

                return _availableFlashPatterns;
            }
        }

        /// <summary>
        /// Maps intensity linearly onto opacity. For example, 21 gives 21 / 200.0 + 0.5 = 0.605, 0
        /// gives 0.5, and 100 gives 1.0. The divisor is a double, so the integer intensity is not
        /// truncated.
        /// </summary>
        public double CruiseOrbOpacity { get { return (ActiveCruiseIntensity / 200.0) + 0.5; } }

        /// <summary>
        /// Recomputed on every read. owner_PropertyChanged raises this name after re-parsing, so
        /// the image follows the new active input.
        /// </summary>
        public string DefaultImagePath { get { return GetDefaultLightbarImage(); } }

        public Visibility DefaultPlaceholderVisibility
        {
            get 
            {
                // Visible only when there are exactly 49 lightheads. Any other count, zero
                // included, collapses it.
                if (LightheadViewModels.Count != 49)                 
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        public Visibility LightbarVisibility
        {
            get
            {
                // Always the inverse of DefaultPlaceholderVisibility, so exactly one of the two is
                // Visible.
                if (DefaultPlaceholderVisibility != Visibility.Visible)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
        }

        private ICommand _deselectAllCommand;
        public ICommand DeselectAllCommand
        {
            get
            {
                if (_deselectAllCommand == null)
                {
                    // Clears the selection with the same helper that runs when PatternMode,
                    // ViewMode or the active input changes.
                    _deselectAllCommand = new RelayCommand(
                        param => ProgrammingHelper.ClearSelectedLightheads(SelectedLightheads, LightheadViewModels));
                }

                return _deselectAllCommand;
            }
        }

        private ICommand _designLightbarCommand;
        public ICommand DesignLightbarCommand
        {
            get
            {
                if (_designLightbarCommand == null)
                {
                    // The designer can be opened only while no lightheads are loaded, the same
                    // rule as import. The command passes the configuration field as the designer
                    // method's argument.
                    _designLightbarCommand = new RelayCommand(
                        param => OpenLightbarDesignerExecuted(_configuration),
                        param => OpenLightbarDesignerCanExecute());
                }

                return _designLightbarCommand;
            }
        }

        public bool EnableBarPatterns
        {
            get
            {
                // Bar patterns are enabled only if all three checks pass. The active input must
                // not be physical id 34 while the input stored at that key carries ParkKill, at
                // least one lighthead must be selected, and the lightbar's port mapping table key
                // must not be None. For example, two selected lightheads on a lightbar with a port
                // mapping key give true, unless the first check blocks them.
                if (ActiveInputViewModel.PhysicalId.Equals(HalloweenPatternLivePhysicalInputId)
                    && _configuration.Controller.Inputs[HalloweenPatternLivePhysicalInputId].GetMacro() == Macro.ParkKill)
                {
                    return false;
                }

                if (SelectedLightheads.Count == 0)
                {
                    return false;
                }
                
                if (_configuration.Controller.Lightbar.PortMappingTableKey != PortMappingTableKey.None)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        public bool EnableCruise
        {
            get
            {
                if (SelectedLightheads.Count == 0)
                    return false; 
                return true;
            }
        }

        /// <summary>
        /// The SimulatorActive setter raises this name, so editing the lightbar is disabled for as
        /// long as the simulation runs.
        /// </summary>
        public bool EnableLightbar
        {
            get
            {
                return !SimulatorActive;
            }
        }

        public bool EnablePatterns
        {
            get
            {
                if (SelectedLightheads.Count == 0)
                    return false;
                return true;
            }
        }

        /// <summary>
        /// Returns true as soon as any selected lighthead has a flash pattern. With no selection,
        /// or no flash pattern anywhere in it, the result falls back to whether ActiveFlashPattern
        /// is set.
        /// </summary>
        public bool EnablePhaseDelayControls
        {
            get
            {
                // Handle the case where we have a bar pattern which has FlashPatterns associated with it.
                foreach (LightheadViewModel lightheadViewModel in SelectedLightheads)
                {
                    if (lightheadViewModel.FlashPattern != null)
                        return true;
                    if (lightheadViewModel.FlashPattern is BarPattern)
                        return false;
                }
                return (ActiveFlashPattern != null);
            }
        }

        public bool EnablePower
        {
            get
            {
                if (SelectedLightheads.Count == 0)
                    return false;
                return true;
            }
        }

        private bool _hasCustomCruiseIntensity;
        public bool HasCustomCruiseIntensity 
        {
            // Reading this property also reloads _activeCruiseIntensity and the backing field from
            // the state and raises ActiveCruiseIntensity. The backing field is used only by the
            // setter's equality check.
            get { return _hasCustomCruiseIntensity = GetCruiseIntensityStatus(); }

            // Turning the flag on writes the current ActiveCruiseIntensity as an instruction.
            // Turning it off removes that instruction and resets the intensity to 21. Both happen
            // in SetCruiseIntensityInstructions, before the field is stored.
            set
            {
                if (value == _hasCustomCruiseIntensity)
                    return;

                SetCruiseIntensityInstructions(value);
                _hasCustomCruiseIntensity = value;
                OnPropertyChanged("HasCustomCruiseIntensity");
            }
        }

        private ICommand _importLightbarCommand;
        public ICommand ImportLightbarCommand
        {
            get
            {
                if (_importLightbarCommand == null)
                {
                    _importLightbarCommand = new RelayCommand(
                        param => ImportLightbarCommandExecuted(),
                        param => ImportLightbarCommandCanExecute());
                }

                return _importLightbarCommand;
            }
        }

        public Visibility ImportPlaceholderVisibility
        {
            get 
            {
                // Visible only while the collection is empty, which is also the only time
                // ImportLightbarCommand and DesignLightbarCommand can execute.
                if (LightheadViewModels.Count > 0)                 
                    return Visibility.Collapsed;
                return Visibility.Visible;
            }
        }

        private ObservableCollection<IOutputViewModel> _lightheadViewModels;
        /// <summary>
        /// Created lazily. InitializeLightheadViewModels assigns a new collection instance and
        /// raises this name, so bindings must re-read the property rather than keep the old
        /// instance.
        /// </summary>
        public ObservableCollection<IOutputViewModel> LightheadViewModels
        {
            get
            {
                if (_lightheadViewModels == null)
                {
                    _lightheadViewModels = new ObservableCollection<IOutputViewModel>();
                }

                return _lightheadViewModels;
            }
        }

        public bool ParkKillActive
        {
            get
            {
                // Evaluated on each read from the active input's macro. Every read and write of
                // lighting instructions in this class that checks it uses its result to choose
                // between ParkKillHelperViewModel and the active input.
                if (ActiveInputViewModel.Input.GetMacro() == Macro.ParkKill)
                    return true;
                else
                    return false;
            }
        }

        public InputViewModel ParkKillHelperViewModel
        {
            get
            {
                // Always the owner's InputViewModels entry at index 30, read on each access.
                return _owner.InputViewModels[30];
            }
        }

        private PatternMode _patternMode = PatternMode.Normal;
        public PatternMode PatternMode 
        {
            get { return _patternMode; }

            // The selection is cleared before the new mode is stored. Setting the mode already in
            // effect leaves the selection as it is.
            set
            {
                if (value == _patternMode)
                    return;

                ProgrammingHelper.ClearSelectedLightheads(SelectedLightheads, LightheadViewModels);
                _patternMode = value;
                OnPropertyChanged("PatternMode");
            }
        }

        private ICommand _removeBarPatternCommand;

        public ICommand RemoveBarPatternCommand
        {
            get
            {
                if (_removeBarPatternCommand == null)
                {
                    // Executes RemoveBarPatternCommandExecuted, which assigns null through the
                    // ActiveBarPattern setter and so writes instructions for the current
                    // selection.
                    _removeBarPatternCommand = new RelayCommand(param => RemoveBarPatternCommandExecuted());
                }

                return _removeBarPatternCommand;
            }
        }

        private ICommand _removeCruiseCommand;
        public ICommand RemoveCruiseCommand
        {
            get
            {
                if (_removeCruiseCommand == null)
                {
                    // Executes RemoveCruiseCommandExecuted, which rewrites the selection's cruise
                    // instructions with None.
                    _removeCruiseCommand = new RelayCommand(param => RemoveCruiseCommandExecuted());
                }

                return _removeCruiseCommand;
            }
        }

        private ICommand _removeFlashPatternCommand;
        public ICommand RemoveFlashPatternCommand
        {
            get
            {
                if (_removeFlashPatternCommand == null)
                {
                    // Executes RemoveFlashPatternCommandExecuted, which clears the pattern and
                    // then sets phase and delay to Steady and NonSynchronized.
                    _removeFlashPatternCommand = new RelayCommand(param => RemoveFlashPatternCommandExecuted());
                }

                return _removeFlashPatternCommand;
            }
        }

        private ICommand _removeLightbarCommand;
        public ICommand RemoveLightbarCommand
        {
            get
            {
                if (_removeLightbarCommand == null)
                {
                    // Passes true, so removing through this command deletes every instruction tied
                    // to the lightbar's device id. An import instead calls RemoveLightbar(false).
                    _removeLightbarCommand = new RelayCommand(
                        param => RemoveLightbarCommandExecuted(true),
                        param => RemoveLightbarCommandCanExecute());
                }

                return _removeLightbarCommand;
            }
        }

        private ICommand _removeLowPowerCommand;
        public ICommand RemoveLowPowerCommand
        {
            get
            {
                if (_removeLowPowerCommand == null)
                {
                    _removeLowPowerCommand = new RelayCommand(param => RemoveLowPowerCommandExecuted()); 
                }

                return _removeLowPowerCommand;
            }
        }

        private ICommand _replaceDefaultLightbarCommand;
        public ICommand ReplaceDefaultLightbarCommand
        {
            get
            {
                if (_replaceDefaultLightbarCommand == null)
                {
                    // Runs the import-and-transfer path in ReplaceDefaultLightbarCommandExecuted,
                    // which keeps existing instructions and adapts them to the new lightbar.
                    _replaceDefaultLightbarCommand = new RelayCommand(param => ReplaceDefaultLightbarCommandExecuted());
                }

                return _replaceDefaultLightbarCommand;
            }
        }

        private ObservableCollection<IOutputViewModel> _selectedLightheads;
        /// <summary>
        /// Holds the checked lightheads in the order they were added.
        /// LightheadViewModel_LightheadSelectedEvent adds and removes items, and the grouped-light
        /// helper it calls may add more.
        /// </summary>
        public ObservableCollection<IOutputViewModel> SelectedLightheads
        {
            get
            {
                if (_selectedLightheads == null)
                {
                    _selectedLightheads = new ObservableCollection<IOutputViewModel>();
                }

                return _selectedLightheads;
            }
        }

        private ICommand _simulateCommand;
        public ICommand SimulateCommand
        {
            get
            {
                if (_simulateCommand == null)
                {
                    _simulateCommand = new RelayCommand(
                        param => SimulateCommandExecuted(),
                        param => SimulateCommandCanExecute());
                }

                return _simulateCommand;
            }
        }

        private bool _simulatorActive;
        public bool SimulatorActive
        {
            get { return _simulatorActive; }

            // owner_PropertyChanged sets this to false when the active input changes.
            // SimulateCommandExecuted reads it to decide whether to start or stop the pattern
            // timers and whether lamps go on or off.
            set
            {
                if (value == _simulatorActive)
                    return;

                _simulatorActive = value;
                OnPropertyChanged("SimulatorActive");
                OnPropertyChanged("EnableLightbar"); // If the simulator is active, the lightbar is not
            }
        }

        private ICommand _simultaneousPhaseCommand;
        public ICommand SimultaneousPhaseCommand
        {
            get
            {
                if (_simultaneousPhaseCommand == null)
                {
                    _simultaneousPhaseCommand = new RelayCommand(
                        param => SimultaneousPhaseCommandExecuted(),
                        param => PhaseDelayCommandCanExecute());
                }

                return _simultaneousPhaseCommand;
            }
        }

        private ICommand _synchDelayCommand;
        public ICommand SynchDelayCommand
        {
            get
            {
                if (_synchDelayCommand == null)
                {
                    _synchDelayCommand = new RelayCommand(
                        param => SynchDelayCommandExecuted(),
                        param => PhaseDelayCommandCanExecute());
                }

                return _synchDelayCommand;
            }
        }

        private ICommand _unsynchDelayCommand;
        public ICommand UnsynchDelayCommand
        {
            get
            {
                if (_unsynchDelayCommand == null)
                {
                    _unsynchDelayCommand = new RelayCommand(
                        param => UpdateUnsynchDelayCommandExecuted(),
                        param => PhaseDelayCommandCanExecute());
                }

                return _unsynchDelayCommand;
            }
        }

        /// <summary>
        /// Defaults to Pattern. Grouped-light selection is expanded only in Pattern mode, and
        /// SimulateCommand cannot execute in None or Power mode.
        /// </summary>
        private LightheadViewMode _viewMode = LightheadViewMode.Pattern;
        public LightheadViewMode ViewMode 
        {
            get { return _viewMode; }

            set
            {
                if (value == _viewMode)
                    return;

                ProgrammingHelper.ClearSelectedLightheads(SelectedLightheads, LightheadViewModels);
                _viewMode = value;
                OnPropertyChanged("ViewMode");
            }
        }

        #endregion Properties

        #region Methods

        #region Event Handlers

        /// <summary>
        /// Adds or removes the lighthead whose check changed, then recomputes every Active* value
        /// from the whole selection. The helpers write the backing fields through ref and so bypass
        /// the setters. Refreshing the display this way writes no instructions. Each ref update is
        /// followed by its own OnPropertyChanged because no setter raises it.
        /// </summary>
        private void LightheadViewModel_LightheadSelectedEvent(object sender, LightheadSelectedEventArgs e)
        {
            if (e.LightheadViewModel.IsChecked)
            {
                SelectedLightheads.Add(e.LightheadViewModel);

                // Check for grouped lights
                if (e.LightheadViewModel.LightingGroup != -1 && ViewMode == LightheadViewMode.Pattern)
                {
                    // Update the selected lightheads collection
                    ProgrammingHelper.UpdateSelectedGroupedLights(SelectedLightheads, e.LightheadViewModel);
                }
            }
            else
            {
                SelectedLightheads.Remove(e.LightheadViewModel);
            }

            // Only the combo box for the current PatternMode is recomputed; the other keeps its
            // last value.
            switch (PatternMode)
            {
                case PatternMode.Normal: // if normal flash pattern is in effect
                    // Update the active flash pattern
                    ProgrammingHelper.UpdateActiveFlashPatternComboBox(ref _activeFlashPattern, SelectedLightheads, AvailableFlashPatterns.OfType<CoreFlashPattern>());
                    OnPropertyChanged("ActiveFlashPattern");
                    break;
                case PatternMode.Bar: // if bar pattern is active
                    // Update the active bar pattern
                    ProgrammingHelper.UpdateActiveBarPatternComboBox(ref _activeBarPattern, SelectedLightheads, AvailableBarPatterns);
                    OnPropertyChanged("ActiveBarPattern");
                    break;
            }

            // Update the phase
            ProgrammingHelper.UpdateActivePhase(ref _activePhase, SelectedLightheads);
            OnPropertyChanged("ActivePhase");

            // Update the delay
            ProgrammingHelper.UpdateActiveDelay(ref _activeDelay, SelectedLightheads);
            OnPropertyChanged("ActiveDelay");

            // Update cruise mode
            ProgrammingHelper.UpdateActiveCruiseMode(ref _activeCruiseMode, SelectedLightheads);
            OnPropertyChanged("ActiveCruiseMode");

            // Update low power
            ProgrammingHelper.UpdateActivePowerMode(ref _activePowerMode, SelectedLightheads);
            OnPropertyChanged("ActivePowerMode");

            // Each of these flags reads SelectedLightheads, so all of them are raised after every
            // selection change.
            OnPropertyChanged("EnableBarPatterns");
            OnPropertyChanged("EnableCruise");
            OnPropertyChanged("EnablePatterns");
            OnPropertyChanged("EnablePower");
            OnPropertyChanged("EnablePhaseDelayControls");
        }

        /// <summary>
        /// Acts only on the owner's ActiveInputViewModel change, and the order of steps matters.
        /// SimulatorActive is set false so that SimulateCommandExecuted then stops timers and
        /// switches lamps off. Next, the pattern view is refreshed so its filter sees the new
        /// input, and the selection is cleared. Only after that are the new input's instructions
        /// parsed into the lightheads and the image path raised.
        /// </summary>
        private void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ActiveInputViewModel")
            {
                SimulatorActive = false;
                SimulateCommandExecuted();
                OnPropertyChanged("ActiveInputViewModel");
                OnPropertyChanged("AvailableFlashPatterns");
                OnPropertyChanged("HasCustomCruiseIntensity");
                OnPropertyChanged("ParkKillActive");
                AvailableFlashPatterns.Refresh();
                ProgrammingHelper.ClearSelectedLightheads(SelectedLightheads, LightheadViewModels);

                // Parsing reads from the same input the setters write to, the ParkKill helper
                // input when the new active input carries ParkKill.
                if (ParkKillActive)
                {
                    ProgrammingHelper.ParseLightingInstructions(ParkKillHelperViewModel, _configuration.Controller.Lightbar.DeviceId, LightheadViewModels);
                }
                else
                {
                    ProgrammingHelper.ParseLightingInstructions(ActiveInputViewModel, _configuration.Controller.Lightbar.DeviceId, LightheadViewModels);
                }

                OnPropertyChanged("DefaultImagePath");
            }
        }
        #endregion Event Handlers

        #region Member Methods

        /// <summary>
        /// Checks for a cruise intensity instruction, always under the constant 11, on the input
        /// chosen by ParkKillActive. When one is present, its stored intensity is copied into
        /// _activeCruiseIntensity; when none is present, the field resets to 21.
        /// ActiveCruiseIntensity is raised in both cases, which is why every read of
        /// HasCustomCruiseIntensity also updates the intensity binding.
        /// </summary>
        private bool GetCruiseIntensityStatus()
        {
            bool hasCustomCruiseIntensity;
            if (ParkKillActive)
            {
                hasCustomCruiseIntensity = ParkKillHelperViewModel.ActiveStateViewModel.State.HasCruiseIntensityInstruction(11);
            }
            else
            {
                hasCustomCruiseIntensity = ActiveInputViewModel.ActiveStateViewModel.State.HasCruiseIntensityInstruction(11);
            }
            
            if (hasCustomCruiseIntensity)
            {
                if (ParkKillActive)
                {
                    _activeCruiseIntensity = ParkKillHelperViewModel.ActiveStateViewModel.State.GetCruiseIntensity(11);
                }
                else
                {
                    _activeCruiseIntensity = ActiveInputViewModel.ActiveStateViewModel.State.GetCruiseIntensity(11);
                }

                OnPropertyChanged("ActiveCruiseIntensity");
            }
            else
            {
                _activeCruiseIntensity = 21;
                OnPropertyChanged("ActiveCruiseIntensity");
            }

            return hasCustomCruiseIntensity;
        }

        /// <summary>
        /// Picks an image path from the control head type and the active input's physical id, and
        /// ParkKill short-circuits to the locked image. Some ids map straight to a slide image.
        /// Others map to an image only when the active state holds the matching alley or takedowns
        /// instruction for the lightbar's device id. For example, ObcAlt with id 21 gives slide 2,
        /// whereas ProgrammerObcPro with id 21 gives slide 3.
        /// </summary>
        private string GetDefaultLightbarImage()
        {
            if (ParkKillActive)
            {
                return "../Images/defaultLightbarLocked.png";
            }

            bool rightAlleyInstruction;
            bool leftAlleyInstruction;
            // The alley and takedowns checks here always read ActiveInputViewModel's state,
            // because the ParkKill case has already returned above.
            switch (_configuration.ControlHeadIdentifier)
            {
                case ControlHeadIdentifier.ProgrammerObcAlt:
                    byte alt82InputPhysicalId = ActiveInputViewModel.Input.PhysicalId;
                    switch (alt82InputPhysicalId)
                    {
                        case 0:
                            return "../Images/defaultLightbarSlide1.png";
                        case 1:
                            return "../Images/defaultLightbarSlide2.png";
                        case 2:
                            return "../Images/defaultLightbarSlide3.png";
                        case 9:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasLeftAlleyInstruction(_configuration.Controller.Lightbar.DeviceId))
                                return "../Images/defaultLeftAlley.png";
                            break;
                        case 10:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasRightAlleyInstruction(_configuration.Controller.Lightbar.DeviceId))
                                return "../Images/defaultRightAlley.png";
                            break;
                        case 11:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasTakedownsInstruction(_configuration.Controller.Lightbar.DeviceId))
                                return "../Images/defaultTakedowns.png";
                            break;
                    }
                    break;
                case ControlHeadIdentifier.ProgrammerObcPro:
                    byte pro82InputPhysicalId = ActiveInputViewModel.Input.PhysicalId;
                    switch (pro82InputPhysicalId)
                    {
                        case 13:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasLeftAlleyInstruction(_configuration.Controller.Lightbar.DeviceId))
                                return "../Images/defaultLeftAlley.png";
                            break;
                        case 14:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasRightAlleyInstruction(_configuration.Controller.Lightbar.DeviceId))
                                return "../Images/defaultRightAlley.png";
                            break;
                        case 15:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasTakedownsInstruction(_configuration.Controller.Lightbar.DeviceId))
                                return "../Images/defaultTakedowns.png";
                            break;
                        case 21:
                            return "../Images/defaultLightbarSlide3.png";
                    }
                    break;
                case ControlHeadIdentifier.ObcAlt:
                case ControlHeadIdentifier.ObcPro:
                    byte inputPhysicalId = ActiveInputViewModel.Input.PhysicalId;
                    switch (inputPhysicalId)
                    {
                        case 20:
                            return "../Images/defaultLightbarSlide1.png";
                        case 21:
                            return "../Images/defaultLightbarSlide2.png";
                        case 22:
                            return "../Images/defaultLightbarSlide3.png";
                        case 13:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasLeftAlleyInstruction(_configuration.Controller.Lightbar.DeviceId))
                                return "../Images/defaultLeftAlley.png";
                            break;
                        case 14:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasRightAlleyInstruction(_configuration.Controller.Lightbar.DeviceId))
                                return "../Images/defaultRightAlley.png";
                            break;
                        case 15:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasTakedownsInstruction(_configuration.Controller.Lightbar.DeviceId))
                                return "../Images/defaultTakedowns.png";
                            break;
                    }
                    break;
                case ControlHeadIdentifier.ProgrammerObcLegacy:
                    byte physicalId = ActiveInputViewModel.Input.PhysicalId;

                    switch (physicalId)
                    {
                        case 6:
                            return "../Images/defaultLightbarSlide1.png";
                        case 7:
                            return "../Images/defaultLightbarSlide2.png";
                        case 8:
                            return "../Images/defaultLightbarSlide3.png";
                        // Legacy input 2 needs both the right and the left alley instruction. With
                        // only one of them, the lookup falls through to the locked image at the
                        // end.
                        case 2:
                            rightAlleyInstruction = ActiveInputViewModel.ActiveStateViewModel.State.HasRightAlleyInstruction(_configuration.Controller.Lightbar.DeviceId);
                            leftAlleyInstruction = ActiveInputViewModel.ActiveStateViewModel.State.HasLeftAlleyInstruction(_configuration.Controller.Lightbar.DeviceId);
                            if (rightAlleyInstruction && leftAlleyInstruction)
                                return "../Images/defaultAlleys.png";
                            break;
                        case 4:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasTakedownsInstruction(_configuration.Controller.Lightbar.DeviceId))
                                return "../Images/defaultTakedowns.png";
                            break;
                    }
                    break;
                case ControlHeadIdentifier.ProgrammerMpo:
                    switch (ActiveInputViewModel.Input.PhysicalId)
                    {
                        case 13:
                            return "../Images/defaultLightbarSlide1.png";
                        case 14:
                            return "../Images/defaultLightbarSlide2.png";
                        case 15:
                            return "../Images/defaultLightbarSlide3.png";
                        case 0:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasLeftAlleyInstruction(_configuration.Controller.Lightbar.DeviceId))
                                return "../Images/defaultLeftAlley.png";
                            break;
                        case 1:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasRightAlleyInstruction(_configuration.Controller.Lightbar.DeviceId))
                                return "../Images/defaultRightAlley.png";
                            break;
                        case 2:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasTakedownsInstruction(_configuration.Controller.Lightbar.DeviceId))
                                return "../Images/defaultTakedowns.png";
                            break;
                    }
                    break;
            }

            // Also the result for a control head type with no case, and for any id whose case did
            // not return.
            return "../Images/defaultLightbarLocked.png";
        }

        // Here is a quick example of what the code should look like after it is imported.
        //<DevXML DeviceId="18" AutoHighLow="1" >
        //    <Output LampMapping="1" DualPortMapping="255" LightType="2" />
        //    <Output LampMapping="2" DualPortMapping="255" LightType="2" />
        //    <Output LampMapping="3" DualPortMapping="255" LightType="2" />
        //    <Output LampMapping="4" DualPortMapping="255" LightType="2" />
        //    <Output LampMapping="5" DualPortMapping="255" LightType="2" />
        //    <Output LampMapping="6" DualPortMapping="255" LightType="2" />
        //    <Output LampMapping="7" DualPortMapping="255" LightType="2" />
        //    <Output LampMapping="8" DualPortMapping="255" LightType="2" />
        //    <Output LampMapping="9" DualPortMapping="255" LightType="1" />
        //    <Output LampMapping="10" DualPortMapping="255" LightType="1" />
        //    <Output LampMapping="11" DualPortMapping="255" LightType="1" />
        //    <Output LampMapping="12" DualPortMapping="255" LightType="1" />
        //    <Output LampMapping="13" DualPortMapping="255" LightType="1" />
        //    <Output LampMapping="14" DualPortMapping="255" LightType="1" />
        //    <Output LampMapping="15" DualPortMapping="255" LightType="1" />
        //    <Output LampMapping="16" DualPortMapping="255" LightType="1" />
        //    <Output LampMapping="17" DualPortMapping="255" LightType="1" />
        //    <Output LampMapping="18" DualPortMapping="255" LightType="1" />
        //    <Output LampMapping="19" DualPortMapping="255" LightType="1" />
        //    <Output LampMapping="20" DualPortMapping="255" LightType="1" />
        //    <Output LampMapping="21" DualPortMapping="255" LightType="1" />
        //    <Output LampMapping="22" DualPortMapping="255" LightType="1" />
        //    <Output LampMapping="23" DualPortMapping="255" LightType="1" />
        //    <Output LampMapping="24" DualPortMapping="255" LightType="1" />
        //    <Output LampMapping="25" DualPortMapping="255" LightType="1" />
        //    <Output LampMapping="26" DualPortMapping="255" LightType="1" />
        //    <Output LampMapping="27" DualPortMapping="255" LightType="1" />
        //    <Output LampMapping="28" DualPortMapping="255" LightType="1" />
        //    <Output LampMapping="29" DualPortMapping="255" LightType="1" />
        //    <Output LampMapping="30" DualPortMapping="255" LightType="1" />
        //</DevXML>
        public DeviceInformation GetLightbarDeviceInformation(IXPathNavigable xmlPath)
        {
            // Reads the root element's attributes and every Output element anywhere in the
            // document, taking the argument through an as-cast to XmlDocument. Missing attributes
            // take defaults: DeviceId 16, AutoHighLow false, LampMapping and DualPortMapping 0xFF,
            // LightType 0. Any nonzero AutoHighLow number counts as true, so "2" gives true. A
            // non-numeric value makes int.Parse throw FormatException.
            XmlDocument xmlDocument = xmlPath as XmlDocument;
            XmlAttributeCollection deviceAttributes = xmlDocument.DocumentElement.Attributes;

            DeviceInformation deviceInfo = new DeviceInformation();
            List<CoreLighthead> coreLightheads = new List<CoreLighthead>();

            deviceInfo.DeviceId = deviceAttributes.GetNamedItem("DeviceId") == null ? (byte)16 :
                (byte)int.Parse(deviceAttributes["DeviceId"].Value, CultureInfo.InvariantCulture);
            deviceInfo.AutoHighLow = (deviceAttributes.GetNamedItem("AutoHighLow") == null ? 0 :
                int.Parse(deviceAttributes["AutoHighLow"].Value, CultureInfo.InvariantCulture) == 0 ? 0 : 1) == 1;

            foreach (XmlNode node in xmlDocument.GetElementsByTagName("Output"))
            {
                byte lampId = node.Attributes.GetNamedItem("LampMapping") == null ? (byte)0xFF :
                    (byte)int.Parse(node.Attributes["LampMapping"].Value, CultureInfo.InvariantCulture);

                CoreLighthead light = new CoreLighthead(lampId, OutputType.Lightbar);
                light.DualPortIndex = node.Attributes.GetNamedItem("DualPortMapping") == null ? (byte)0xFF :
                    (byte)int.Parse(node.Attributes["DualPortMapping"].Value, CultureInfo.InvariantCulture);
                light.LightType = (LightType)(node.Attributes.GetNamedItem("LightType") == null ? 0 :
                    int.Parse(node.Attributes["LightType"].Value, CultureInfo.InvariantCulture));

                // The list built here feeds only the two dual-port flags below; it is not stored
                // on the returned DeviceInformation.
                coreLightheads.Add(light);
            }
            // True when at least one output's LightType value converts to DualPortTrafficAdvisor;
            // an empty Output list gives false for both flags.
            deviceInfo.DualPortTrafficAdvisor = coreLightheads.Any(light => light.LightType == LightType.DualPortTrafficAdvisor);

            // Check to see if any lights use dual port mapping
            deviceInfo.DualPortSupport = coreLightheads.Any(light => light.DualPortIndex != 0xFF);

            return deviceInfo;
        }

        private bool ImportLightbarCommandCanExecute()
        {
            // Import is offered only while no lighthead view models exist. Replacing a loaded
            // lightbar goes through ReplaceDefaultLightbarCommand instead.
            if (LightheadViewModels.Count != 0)
            {
                return false;
            }
            
            return true;
        }

        private void ImportLightbarCommandExecuted()
        {
            // A null document, from a cancelled dialog or a failed load, makes
            // LoadImportedLightbar return at once without changing anything.
            LoadImportedLightbar(ImportLightBarXmlDocument());
        }

        /// <summary>
        /// Returns null in four cases: the dialog yields no file name, the name lacks the lightbar
        /// extension, Load throws one of the caught exceptions, or the root element name differs
        /// from the expected one in an ordinal comparison. A status bar message is posted in every
        /// case except the empty file name.
        /// </summary>
        private XmlDocument ImportLightBarXmlDocument()
        {
            OpenFileDialog fileDialog = GlobalMethods.GetOpenFileDialog(true, true, true, Strings.FileDialogLightbarFilter);
            fileDialog.ShowDialog();

            if (String.IsNullOrEmpty(fileDialog.FileName)) { return null; }

            // This is a Contains test on the file name, so the extension text may appear anywhere
            // in the name, not only at its end.
            if (!Path.GetFileName(fileDialog.FileName).Contains(Strings.LightbarExtension))
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError, Strings.LightbarFileExtensionMismatchError);
                return null;
            }

            XmlDocument xmlDocument = new XmlDocument();
            // With no resolver, Load does not fetch external resources, such as DTDs or entities,
            // that the file refers to.
            xmlDocument.XmlResolver = null;
            // Open the xml file for review
            try
            {
                // Each exception caught below posts the same load error and ends the import with
                // null. FileNotFoundException, DirectoryNotFoundException and PathTooLongException
                // must stay above IOException, because C# rejects a catch clause that an earlier
                // clause already covers.
                xmlDocument.Load(fileDialog.FileName);
            }
            catch (XmlException ex)
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError, ex);
                return null;
            }
            catch (ArgumentNullException ex)
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError, ex);
                return null;
            }
            catch (ArgumentException ex)
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError, ex);
                return null;
            }
            catch (PathTooLongException ex)
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError, ex);
                return null;
            }
            catch (DirectoryNotFoundException ex)
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError, ex);
                return null;
            }
            catch (FileNotFoundException ex)
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError, ex);
                return null;
            }
            catch (IOException ex)
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError, ex);
                return null;
            }
            catch (UnauthorizedAccessException ex)
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError, ex);
                return null;
            }
            catch (NotSupportedException ex)
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError, ex);
                return null;
            }
            catch (SecurityException ex)
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError, ex);
                return null;
            }

            // Make sure the file is an lbxml doc
            if (String.Compare(xmlDocument.DocumentElement.Name,
                                Strings.LightbarFileRootXmlName,
                                StringComparison.Ordinal) != 0)
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError, Strings.LightbarFileInvalidRootElemenError);
                return null;
            }

            return xmlDocument;
        }

        /// <summary>
        /// Combines every PatternReader flash pattern with the explicit-name bar patterns whose Id
        /// is not already present, so a shared Id keeps the flash pattern. The filter captures
        /// owner and runs again on each Refresh. It drops items that are not CoreFlashPattern. It
        /// hides all patterns except Id 0 while the active input is id 34 and that input carries
        /// ParkKill. It also hides version "2" patterns when the lightbar device id is 16.
        /// </summary>
        private static ICollectionView InitializeAvailableFlashPatterns(ProgramViewModel owner)
        {
            Collection<CoreFlashPattern> patternCollection = new Collection<CoreFlashPattern>(PatternReader.FlashPatterns.ToList());

            IEnumerable<CoreFlashPattern> newPatterns = from barPattern in PatternReader.GetExplicitNameBarPatternCollection()
                                                        where !patternCollection.Exists(pattern => pattern.Id == barPattern.Id)
                                                        select barPattern;

            patternCollection.AddRange(newPatterns);

            ICollectionView view = CollectionViewSource.GetDefaultView(patternCollection);
            view.Filter = item =>
            {
                CoreFlashPattern pattern = item as CoreFlashPattern;
                if (pattern == null)
                    return false;
                if (owner == null)
                    return false;
                if (owner.ActiveInputViewModel.PhysicalId.Equals(HalloweenPatternLivePhysicalInputId)
                    && owner.Configuration.Controller.Inputs[HalloweenPatternLivePhysicalInputId].GetMacro() == Macro.ParkKill
                    && pattern.Id != 0)
                {
                    return false;
                }
                if (owner.Configuration.Controller.Lightbar.DeviceId == 16 && pattern.Version == "2")
                    return false;
                return true;
            };
            
            return view;
        }

        /// <summary>
        /// Rebuilds one LightheadViewModel per configuration lighthead, passing the lightbar's
        /// DriversSideCable, and subscribes each one's selection event. After the visibility
        /// notifications and the owner's photocell update, the instructions of the active input or
        /// of the ParkKill helper input are parsed into the new view models. Call it only after the
        /// configuration's lightbar is loaded, since it reads the lightheads from there.
        /// </summary>
        public void InitializeLightheadViewModels()
        {
            _lightheadViewModels = new ObservableCollection<IOutputViewModel>();

            foreach (CoreLighthead light in _configuration.Controller.Lightbar.Lightheads)
            {
                LightheadViewModel lightheadViewModel = new LightheadViewModel(light, _owner.Configuration.Controller.Lightbar.DriversSideCable);
                lightheadViewModel.LightheadSelectedEvent += LightheadViewModel_LightheadSelectedEvent;

                _lightheadViewModels.Add(lightheadViewModel);
            }

            OnPropertyChanged("LightheadViewModels");
            OnPropertyChanged("DefaultPlaceholderVisibility");
            OnPropertyChanged("ImportPlaceholderVisibility");
            OnPropertyChanged("LightbarVisibility");

            _owner.UpdatePhotocellVisibility();

            if (ParkKillActive)
            {
                ProgrammingHelper.ParseLightingInstructions(ParkKillHelperViewModel, _configuration.Controller.Lightbar.DeviceId, LightheadViewModels);
            }
            else
            {
                ProgrammingHelper.ParseLightingInstructions(ActiveInputViewModel, _configuration.Controller.Lightbar.DeviceId, LightheadViewModels);
            }
        }

        /// <summary>
        /// Returns true when the lightbar is a duo-plus bar, when any lighthead has a LightingGroup
        /// other than -1, or when a solo bar has at least one forward- or reverse-facing WH
        /// lighthead with DualPortIndex 0xFF that is not a dual-port traffic advisor. For example,
        /// a solo bar whose WH lightheads all have a dual port index gives false unless a group or
        /// duo-plus applies.
        /// </summary>
        public bool IsLegacyOrDuoBar()
        {
            bool isLegacyOrDuoBar = false;
            bool isDuoPlusBar = _configuration.Controller.Lightbar.IsDuoPlusBar();
            bool isDualPortLightbar = false;

            IEnumerable<CoreLighthead> lightGroup = _configuration.Controller.Lightbar.Lightheads.Where(lighthead => lighthead.LightingGroup != -1);
            IEnumerable<CoreLighthead> singleDualPort = _configuration.Controller.Lightbar.Lightheads.Where(
                                                        lighthead =>
                                                        _configuration.Controller.Lightbar.IsSoloBar() &&
                                                        lighthead.DualPortIndex == 0xFF &&
                                                        lighthead.LightType != LightType.DualPortTrafficAdvisor &&
                                                        (lighthead.LightType == LightType.ForwardFacingWh || lighthead.LightType == LightType.ReverseFacingWh));

            if (singleDualPort.Count() > 0)
                isDualPortLightbar = true;
            if (lightGroup.Count() > 0)
                isDualPortLightbar = true;

            if (isDualPortLightbar || isDuoPlusBar)
                isLegacyOrDuoBar = true;

            return isLegacyOrDuoBar;
        }

        /// <summary>
        /// Replaces any loaded lightbar with RemoveLightbar(false), which calls
        /// ClearLightbarInstructionsOnTaDirectionAndTaFlashInputs instead of removing every device
        /// instruction. Instructions on other inputs stay for ReplaceDefaultLightbarCommandExecuted
        /// to adapt. After the view models are rebuilt, an AutoHighLow lightbar loads its light
        /// sensor on input 55. TA instructions are then rewritten on the inputs holding the
        /// LightbarOn, DisplayTaLeft, DisplayTaRight, TaSplit and RearTaOn macros.
        /// </summary>
        private void LoadImportedLightbar(XmlDocument xmlDoc)
        {
            if (xmlDoc == null)
                return;

            // Only remove the lightbar if there is an active one
            if (_configuration.Controller.Lightbar.Lightheads.Count > 0)
            {
                RemoveLightbar(false);
            }
            _configuration.Controller.Lightbar.LoadLightbar(xmlDoc);
            
            InitializeLightheadViewModels();

            if (_configuration.Controller.Lightbar.AutoHighLow)
            {
                _configuration.Controller.LoadLightbarLightSensor(HighLowPhysicalInput);
                _owner.UpdateBuildLightbarPhotocellInstructionsProperty(HighLowPhysicalInput, true);
            }

            // Without a TA direction view model the method returns here, before the TA updates and
            // before the Enable notifications at the end.
            if (_owner.TaDirectionViewModel == null)
            {
                return;
            }
            // retrieves the TA direction tab TA pattern.
            TAFlashPattern taPattern = _owner.TaDirectionViewModel.RetrieveArmRearTAPattern();
            // When the TA direction tab yields no arm-rear pattern, the first entry of
            // PatternReader.UniqueTAPatterns is used for all the TA updates below.
            if (taPattern == null)
            {
                // use the default TA pattern
                taPattern = PatternReader.UniqueTAPatterns[0]; 
            }
            var physicalId = _configuration.Controller.GetMacroLocation(Macro.LightbarOn);
            // Each macro location is compared with NoPhysicalInputSetOnMacro; an equal result
            // skips the TA update for that macro.
            if (!physicalId.Equals(NoPhysicalInputSetOnMacro))
            {
                // need to update the arm rear TA instruction
                _owner.TaDirectionViewModel.AddRearTAInstructions(physicalId, taPattern, true, false);
            }

            physicalId = _configuration.Controller.GetMacroLocation(Macro.DisplayTaLeft);
            if (!physicalId.Equals(NoPhysicalInputSetOnMacro))
            {
                // need to update the TA direction TA left
                _owner.TaDirectionViewModel.AddTaDirectionLeft(physicalId, taPattern);
            }

            physicalId = _configuration.Controller.GetMacroLocation(Macro.DisplayTaRight);
            if (!physicalId.Equals(NoPhysicalInputSetOnMacro))
            {
                // need to update the TA direction TA right
                _owner.TaDirectionViewModel.AddTaDirectionRight(physicalId, taPattern);
            }

            physicalId = _configuration.Controller.GetMacroLocation(Macro.TaSplit);
            if (!physicalId.Equals(NoPhysicalInputSetOnMacro))
            {
                _owner.TaDirectionViewModel.AddTaSplit(physicalId, taPattern);
            }

            // retrieves the TA flash tab rear TA
            if (_owner.TaFlashViewModel == null)
            {
                return;
            }

            physicalId = _configuration.Controller.GetMacroLocation(Macro.RearTaOn);
            if (!physicalId.Equals(NoPhysicalInputSetOnMacro))
            {
                _owner.TaFlashViewModel.UpdateRearTAInstructions(physicalId, true);
            }
            // Runs after the TA instructions are in place and sets AllowNonTaOffPattern and
            // ApplyOffPattern from the new lightbar's type.
            _owner.TaDirectionViewModel.SetAllowNonTaOffPattern();

            // A legacy or duo bar then forces ApplyOffPattern on and rewrites the non-TA off
            // pattern, whatever SetAllowNonTaOffPattern chose for it.
            if (IsLegacyOrDuoBar())
            {
                _owner.TaDirectionViewModel.ApplyOffPattern = true;
                _owner.TaDirectionViewModel.UpdateNonTaOffPattern(true);
            }
            OnPropertyChanged("EnableBarPatterns");
            OnPropertyChanged("EnableCruise");
            OnPropertyChanged("EnablePatterns");
            OnPropertyChanged("EnablePower");
        }

        private bool OpenLightbarDesignerCanExecute()
        {
            if (LightheadViewModels.Count != 0)
                return false;

            return true;
        }

        /// <summary>
        /// Shows the designer modally over the main window, working on the configuration's
        /// lightbar. If no lightbar was chosen, RemoveLightbar(true) deletes the device's
        /// instructions and clears the lightbar. The designer view model is disposed in either
        /// case. When lightheads exist afterwards, the same follow-up as an import runs, and then
        /// the flash-pattern view and the owner's collection views are refreshed.
        /// </summary>
        private void OpenLightbarDesignerExecuted(CenComConfiguration _configuration)
        {            
            DesignLightbarWindow designLightbarWindow = new DesignLightbarWindow();
            Alrano.LightbarDesigner.ViewModels.DesignLightbarViewModel designLightBarViewModel
                = new Alrano.LightbarDesigner.ViewModels.DesignLightbarViewModel(_configuration.Controller.Lightbar);
            designLightbarWindow.Owner = Application.Current.MainWindow;
            designLightbarWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            designLightbarWindow.DataContext = designLightBarViewModel;
            designLightbarWindow.ShowDialog();

            if (!designLightBarViewModel.lightbarChosen)
            {
                RemoveLightbar(true);
            }

            designLightBarViewModel.Dispose();

            if (_configuration.Controller.Lightbar.Lightheads.Count > 0)
            {
                InitializeLightheadViewModels();
                
                if (_configuration.Controller.Lightbar.AutoHighLow)
                {
                    _configuration.Controller.LoadLightbarLightSensor(HighLowPhysicalInput);
                    _owner.UpdateBuildLightbarPhotocellInstructionsProperty(HighLowPhysicalInput, true);
                }

                if (_owner.TaDirectionViewModel == null)
                {
                    return;
                }
                // retrieves the TA direction tab TA pattern.
                TAFlashPattern taPattern = _owner.TaDirectionViewModel.RetrieveArmRearTAPattern();
                if (taPattern == null)
                {
                    // use the default TA pattern
                    taPattern = PatternReader.UniqueTAPatterns[0];
                }
                var physicalId = _configuration.Controller.GetMacroLocation(Macro.LightbarOn);
                if (!physicalId.Equals(NoPhysicalInputSetOnMacro))
                {
                    // need to update the arm rear TA instruction
                    _owner.TaDirectionViewModel.AddRearTAInstructions(physicalId, taPattern, true, false);
                }

                physicalId = _configuration.Controller.GetMacroLocation(Macro.DisplayTaLeft);
                if (!physicalId.Equals(NoPhysicalInputSetOnMacro))
                {
                    // need to update the TA direction TA left
                    _owner.TaDirectionViewModel.AddTaDirectionLeft(physicalId, taPattern);
                }

                physicalId = _configuration.Controller.GetMacroLocation(Macro.DisplayTaRight);
                if (!physicalId.Equals(NoPhysicalInputSetOnMacro))
                {
                    // need to update the TA direction TA right
                    _owner.TaDirectionViewModel.AddTaDirectionRight(physicalId, taPattern);
                }

                physicalId = _configuration.Controller.GetMacroLocation(Macro.TaSplit);
                if (!physicalId.Equals(NoPhysicalInputSetOnMacro))
                {
                    _owner.TaDirectionViewModel.AddTaSplit(physicalId, taPattern);
                }

                // retrieves the TA flash tab rear TA
                if (_owner.TaFlashViewModel == null)
                {
                    return;
                }
                physicalId = _configuration.Controller.GetMacroLocation(Macro.RearTaOn);
                if (!physicalId.Equals(NoPhysicalInputSetOnMacro))
                {
                    _owner.TaFlashViewModel.UpdateRearTAInstructions(physicalId, true);
                }
                _owner.TaDirectionViewModel.SetAllowNonTaOffPattern();

                if (IsLegacyOrDuoBar())
                {
                    _owner.TaDirectionViewModel.ApplyOffPattern = true;
                    _owner.TaDirectionViewModel.UpdateNonTaOffPattern(true);
                }
                OnPropertyChanged("EnableBarPatterns");
                OnPropertyChanged("EnableCruise");
                OnPropertyChanged("EnablePatterns");
                OnPropertyChanged("EnablePower");

                // Refresh the collectionview of patterns
                AvailableFlashPatterns.Refresh();
                OnPropertyChanged("AvailableFlashPatterns");

                // Bind LightheadViewModels to controls based on HVIs.
                _owner.RefreshCollectionViewsAfterLightbarImport();
            }
        }

        private bool PhaseDelayCommandCanExecute()
        {
            // Shared by the alternate, simultaneous, synchronized and non-synchronized commands.
            return EnablePhaseDelayControls;
        }

        private void RemoveBarPatternCommandExecuted()
        {
            ActiveBarPattern = null;
        }

        private void RemoveCruiseCommandExecuted()
        {
            // The field is written first and then the selection's instructions, bypassing the
            // setter's equality guard so the removal applies even when the field already reads
            // None.
            _activeCruiseMode = CruiseMode.None;
            if (ParkKillActive)
            {
                ProgrammingHelper.UpdateCruiseInstructions(ParkKillHelperViewModel, _configuration.Controller.Lightbar.DeviceId, SelectedLightheads, _activeCruiseMode);
            }
            else
            {
                ProgrammingHelper.UpdateCruiseInstructions(ActiveInputViewModel, _configuration.Controller.Lightbar.DeviceId, SelectedLightheads, _activeCruiseMode);
            }
            OnPropertyChanged("ActiveCruiseMode");
        }

        private void RemoveFlashPatternCommandExecuted()
        {
            // Clearing the pattern runs its setter, which may change _activePhase and _activeDelay
            // through ref. The two assignments that follow write Steady and NonSynchronized only
            // where their setters see a different value.
            ActiveFlashPattern = null;
            ActivePhase = Phase.Steady;
            ActiveDelay = IO.Enums.Delay.NonSynchronized;
        }

        /// <summary>
        /// Instructions are removed first, while the lightbar's DeviceId and AutoHighLow are read
        /// before ClearLightbar runs. true removes every instruction for the device id; false calls
        /// the narrower TA direction and TA flash clear. The LightbarOn input's TA display
        /// instructions are removed next, and input 55 is emptied when AutoHighLow is set. Last,
        /// the lightbar, the selection and the view models are cleared.
        /// </summary>
        private void RemoveLightbar(bool removeAllLightbarInstructions)
        {
            if (removeAllLightbarInstructions)
            {
                _configuration.Controller.RemoveDeviceRelatedInstructions(_configuration.Controller.Lightbar.DeviceId);
            }
            else
            {
                _configuration.Controller.ClearLightbarInstructionsOnTaDirectionAndTaFlashInputs();
            }

            if (_owner.TaDirectionViewModel != null)
            {
                var physicalIdFromMacro = _configuration.Controller.GetMacroLocation(Macro.LightbarOn);
                if (!physicalIdFromMacro.Equals(NoPhysicalInputSetOnMacro))
                {
                    // need to update the arm rear TA instruction
                    _owner.TaDirectionViewModel.RemoveUpdateTADisplayInstructions(physicalIdFromMacro);
                }
            }

            // If light sensor is enabled, remove the instructions associated with the light sensor
            if (_configuration.Controller.Lightbar.AutoHighLow)
            {
                // Clears every instruction on each state of input 55, not only the lightbar ones.
                foreach (CoreState state in _configuration.Controller.Inputs[HighLowPhysicalInput].States)
                {
                    state.Instructions.Clear();
                }
            }

            _configuration.Controller.Lightbar.ClearLightbar();
            SelectedLightheads.Clear();
            // The collection is emptied in place, so the same instance stays bound to the view.
            _lightheadViewModels.Clear();
            _owner.UpdatePhotocellVisibility();

            OnPropertyChanged("DefaultPlaceholderVisibility");
            OnPropertyChanged("ImportPlaceholderVisibility");
            OnPropertyChanged("LightbarVisibility");
        }

        private bool RemoveLightbarCommandCanExecute()
        {
            // Removal is blocked while the simulation runs and when no lightheads are loaded.
            if (SimulatorActive)
            {
                return false;
            }

            if (LightheadViewModels.Count != 0)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Asks for confirmation in a modal dialog whose first button returns Yes and is the
        /// default. Removal is skipped when the result is No or the dialog closed without a result;
        /// any other result goes on to RemoveLightbar.
        /// </summary>
        private void RemoveLightbarCommandExecuted(bool removeAllLightbarInstructions)
        {
            AlranoDialogWindowViewModel viewModel = new AlranoDialogWindowViewModel();
            AlranoDialogWindowView view = new AlranoDialogWindowView(viewModel, Application.Current.MainWindow);

            viewModel.DefaultButton = 1;
            viewModel.ImageSource = new Uri("pack://application:,,,/Images/warningIcon.png", UriKind.Absolute);
            viewModel.ButtonOneResult = AlranoDialogWindowResult.Yes;
            viewModel.ButtonTwoResult = AlranoDialogWindowResult.No;
            viewModel.WindowTitle = StatusBarData.ApplicationName;
            viewModel.WindowHeader = "Lightbar removal warning";
            viewModel.WindowText = "Are you sure you want to remove this lightbar?";
            view.ShowDialog();

            AlranoDialogWindowResult? result = viewModel.WindowResult;
            if (result == AlranoDialogWindowResult.No || !result.HasValue)
            {
                return;
            }

            RemoveLightbar(removeAllLightbarInstructions);            
        }

        private void RemoveLowPowerCommandExecuted()
        {
            // Like the cruise removal, the field is set to Normal first and then written to the
            // selection's instructions without the setter's guard.
            _activePowerMode = PowerMode.Normal;
            if (ParkKillActive)
            {
                ProgrammingHelper.UpdatePowerInstructions(ParkKillHelperViewModel, _configuration.Controller.Lightbar.DeviceId, SelectedLightheads, _activePowerMode);
            }
            else
            {
                ProgrammingHelper.UpdatePowerInstructions(ActiveInputViewModel, _configuration.Controller.Lightbar.DeviceId, SelectedLightheads, _activePowerMode);
            }
            OnPropertyChanged("ActivePowerMode");
        }

        /// <summary>
        /// Swaps the lightbar for an imported one while keeping the programming. Bitmap indices are
        /// captured before the import, and any still present afterwards are removed, leaving the
        /// deprecated ones. For example, old 1, 2, 3, 4 and new 1, 2, 3 leave 4. On, pattern mask,
        /// low power and cruise instructions for the old device id then drop those indices. A
        /// changed device id is rewritten in every instruction and the lightheads are re-parsed.
        /// </summary>
        private void ReplaceDefaultLightbarCommandExecuted()
        {
            XmlDocument xmlDoc = ImportLightBarXmlDocument();
            if (xmlDoc == null)
            {
                return;
            }

            DeviceInformation deviceInfo = GetLightbarDeviceInformation(xmlDoc);
            // A device id of 18 also loads the owner's default legacy configuration from this
            // device information before the import runs.
            if (deviceInfo.DeviceId == 18)
            {
                _owner.LoadDefaultLegacyConfiguration(deviceInfo);
            }

            // Must run before LoadImportedLightbar, which replaces the contents of
            // LightheadViewModels.
            List<byte> newIds = (from lighthead in LightheadViewModels
                                 select lighthead.BitmapIndex).ToList();
            // Captured before the import so the queries below can still find instructions written
            // for the old device id.
            byte originalLightbarDeviceId = _configuration.Controller.Lightbar.DeviceId;

            // Load the newly imported lightbar
            LoadImportedLightbar(xmlDoc);

            // Remove the imported IO indices from the original list so that only deprecated indices remain
            List<byte> importedIds = (from lighthead in LightheadViewModels
                                      select lighthead.BitmapIndex).ToList();
            // List.Remove drops only the first match. An index that appears twice among the old
            // lightheads and once among the new ones therefore stays deprecated once.
            foreach (byte importedId in importedIds)
            {
                newIds.Remove(importedId);
            }
            Collection<byte> deprecatedLightheadBitmapIndices = new Collection<byte>(newIds);

            // Iterate over state and transfer instructions to the new lightbar
            List<CoreState> statesOn = (from input in _configuration.Controller.Inputs
                                        where input.GetMacro() != Macro.LightbarOn &&
                                        input.GetMacro() != Macro.RearTaOn
                                        from state in input.States
                                        from instruction in state.Instructions.OfType<OnInstruction>()
                                        where instruction.DeviceId == originalLightbarDeviceId
                                        select state).Distinct().ToList();

            // The query skipped inputs with the LightbarOn or RearTaOn macro; those receive their
            // instructions from the TA updates in LoadImportedLightbar. Distinct keeps each state
            // once even when it holds several matching On instructions.
            foreach (CoreState state in statesOn)
            {
                state.UpdateOnInstruction(originalLightbarDeviceId, false, false, deprecatedLightheadBitmapIndices);

                List<PatternMaskInstruction> patternMaskInstructions =
                    state.Instructions.OfType<PatternMaskInstruction>().Where(
                    instruction => instruction.DeviceId == originalLightbarDeviceId).ToList();

                foreach (PatternMaskInstruction instruction in patternMaskInstructions)
                {
                    // Each pattern mask instruction is rewritten once per deprecated index with
                    // false, keeping the instruction's own pattern, phase, delay and duty cycle
                    // values.
                    foreach (byte deprecatedLightheadBitmapIndex in deprecatedLightheadBitmapIndices)
                    {
                        state.UpdatePatternMaskInstruction(
                            originalLightbarDeviceId, deprecatedLightheadBitmapIndex, false, 
                            (FlashPatternId)instruction.Pattern, instruction.Phase, 
                            instruction.Delay, instruction.MaxOnTimeLowPowerDutyCycle);
                    }
                }
            }

            List<CoreState> statesLowPower = (from input in _configuration.Controller.Inputs
                                              where input.GetMacro() != Macro.LightbarOn &&
                                              input.GetMacro() != Macro.RearTaOn
                                              from state in input.States
                                              from instruction in state.Instructions.OfType<LowPowerInstruction>()
                                              where instruction.DeviceId == originalLightbarDeviceId
                                              select state).Distinct().ToList();

            // Low power instructions for the old device id get the same deprecated indices
            // removed, one call per state.
            foreach (CoreState state in statesLowPower)
            {
                state.UpdateLowPowerInstruction(originalLightbarDeviceId, false, deprecatedLightheadBitmapIndices);
            }

            List<CoreState> statesCruise = (from input in _configuration.Controller.Inputs
                                            where input.GetMacro() != Macro.LightbarOn &&
                                            input.GetMacro() != Macro.RearTaOn
                                            from state in input.States
                                            from instruction in state.Instructions.OfType<CruiseOnInstruction>()
                                            where instruction.DeviceId == originalLightbarDeviceId
                                            select state).Distinct().ToList();

            foreach (CoreState state in statesCruise)
            {
                state.UpdateCruiseOnInstruction(originalLightbarDeviceId, false, deprecatedLightheadBitmapIndices);
            }

            // If the active lightbar device changed, replace any instructions associated with that device
            if (originalLightbarDeviceId != _configuration.Controller.Lightbar.DeviceId)
            {
                List<CoreState> states = (from input in _configuration.Controller.Inputs
                                          from state in input.States
                                          from instruction in state.Instructions.OfType<InstructionBase>()
                                          select state).Distinct().ToList();

                foreach (CoreState state in states)
                {
                    state.UpdateInstructionsDeviceId(
                        originalLightbarDeviceId, _configuration.Controller.Lightbar.DeviceId);
                }

                // We have to re-parse our lightbar instructions if the device type changed
                InitializeLightheadViewModels();
            }

            // Each lighthead re-raises all of its properties, since the instructions behind them
            // changed through the states and not through the view models.
            foreach (LightheadViewModel light in LightheadViewModels)
            {
                light.ThrowAllOnPropertyChanged();
            }

            OnPropertyChanged("EnableBarPatterns");
            OnPropertyChanged("EnableCruise");
            OnPropertyChanged("EnablePatterns");
            OnPropertyChanged("EnablePower");
        }

        // need to check for any status select relays
        // verify that the duoplus lightbar has a pattern associated
        // check the legacy or duo lightbar
        public void SetAllowNonTaOffPattern()
        {
            if (_owner.TaDirectionViewModel == null)
            {
                return;
            }

            bool isDuoPlusBar = _configuration.Controller.Lightbar.IsDuoPlusBar();
            bool isDualPortLightbar = false;
            
            // Check for any status select relays
            IEnumerable<CoreLighthead> lightGroup = _configuration.Controller.Lightbar.Lightheads.Where(lighthead => lighthead.LightingGroup != -1);

            // Check for a dual port lightbar
            if (lightGroup.Count() > 0)
                isDualPortLightbar = true;

            if (isDualPortLightbar)
            {
                _owner.TaDirectionViewModel.AllowNonTaOffPattern = false;
                _owner.TaDirectionViewModel.ApplyOffPattern = true;
            }

            if (isDuoPlusBar)
            {
                _owner.TaDirectionViewModel.AllowNonTaOffPattern = true;
                _owner.TaDirectionViewModel.ApplyOffPattern = true;
            }

            if (!isDualPortLightbar && !isDuoPlusBar)
            {
                _owner.TaDirectionViewModel.AllowNonTaOffPattern = false;
                _owner.TaDirectionViewModel.ApplyOffPattern = false;
            }
        }

        /// <summary>
        /// true writes ActiveCruiseIntensity as the instruction under the constant 11. false
        /// removes that instruction, resets the intensity to 21 and raises it. The written value is
        /// whatever the field holds at that moment: 21 unless the slider or the last read of
        /// HasCustomCruiseIntensity changed it.
        /// </summary>
        private void SetCruiseIntensityInstructions(bool value)
        {
            if (value)
            {
                if (ParkKillActive)
                {
                    ParkKillHelperViewModel.ActiveStateViewModel.State.UpdateCruiseIntensityInstruction(11, Convert.ToByte(ActiveCruiseIntensity));
                }
                else 
                {
                    ActiveInputViewModel.ActiveStateViewModel.State.UpdateCruiseIntensityInstruction(11, Convert.ToByte(ActiveCruiseIntensity));
                }
            }
            else 
            {
                if (ParkKillActive)
                {
                    ParkKillHelperViewModel.ActiveStateViewModel.State.RemoveCruiseIntensityInstruction(11);
                }
                else
                {
                    ActiveInputViewModel.ActiveStateViewModel.State.RemoveCruiseIntensityInstruction(11);
                }
                _activeCruiseIntensity = 21;
                OnPropertyChanged("ActiveCruiseIntensity");
            }
        }

        private void SimultaneousPhaseCommandExecuted()
        {
            // Goes through the ActivePhase setter, so the same phase is applied to the whole
            // selection on the input chosen by ParkKillActive.
            ActivePhase = Phase.PhasedTogether;
        }

        private bool SimulateCommandCanExecute()
        {
            // Blocked while the 49-lighthead placeholder is shown, when no lightheads exist, or in
            // None or Power view mode.
            if (DefaultPlaceholderVisibility == Visibility.Visible)
                return false;
            if (LightheadViewModels.Count == 0)
                return false;
            if (ViewMode == LightheadViewMode.None || ViewMode == LightheadViewMode.Power)
                return false;
            return true;
        }

        /// <summary>
        /// Applies SimulatorActive to every lighthead. All lamps go On or Off first. Then each
        /// lighthead with a flash pattern either has its pattern timer started or stopped, if the
        /// pattern has root patterns, or has its lamp forced On, if it has none. Patterns that were
        /// started are collected, and at the end their State is set to default(PatternTimerState).
        /// </summary>
        public void SimulateCommandExecuted()
        {
            List<CoreFlashPattern> rootPatterns = new List<CoreFlashPattern>();
            PatternTimerState state = SimulatorActive ? PatternTimerState.Start : PatternTimerState.Stop;

            foreach (LightheadViewModel lightheadViewModel in LightheadViewModels)
            {
                lightheadViewModel.LampState = SimulatorActive ? PatternLampState.On : PatternLampState.Off;
            }

            // Filters on FlashPattern before the loop, so the loop never reads RootPatterns on a
            // null pattern.
            IEnumerable<IOutputViewModel> controlsWithFlashPatterns = LightheadViewModels.Where(lvm => lvm.FlashPattern != null);

            foreach (LightheadViewModel lightheadViewModel in controlsWithFlashPatterns)
            {
                if (lightheadViewModel.FlashPattern.RootPatterns.Count > 0)
                {
                    lightheadViewModel.FlashPattern.State = state;
                    if (state == PatternTimerState.Start)
                        rootPatterns.Add(lightheadViewModel.FlashPattern);
                }
                else
                {
                    lightheadViewModel.LampState = PatternLampState.On;
                }
            }

            rootPatterns.ForEach(pattern => pattern.State = default(PatternTimerState));
        }

        private void SynchDelayCommandExecuted()
        {
            // Goes through the ActiveDelay setter, so one synchronized delay is applied to the
            // whole selection.
            ActiveDelay = IO.Enums.Delay.Synchronized;
        }

        /// <summary>
        /// Gives each selected lighthead the phase the lightbar assigns to its BitmapIndex. The
        /// helper is called with a one-item collection per lighthead, so lightheads can end up with
        /// different phases. The writes go to ActiveInputViewModel's state. ActivePhase is then
        /// recomputed from the whole selection through ref and raised.
        /// </summary>
        private void UpdateAlternatePhaseCommandExecuted()
        {
            foreach (IOutputViewModel lightheadViewModel in SelectedLightheads)
            {
                ObservableCollection<IOutputViewModel> oneLightheadViewModelCollection = new ObservableCollection<IOutputViewModel>() { lightheadViewModel };
                Phase phase = _configuration.Controller.Lightbar.GetPhaseByLocation(lightheadViewModel.BitmapIndex);

                ProgrammingHelper.UpdateFlashPatternInstructions(ActiveInputViewModel, _configuration.Controller.Lightbar.DeviceId, oneLightheadViewModelCollection, phase);
            }

            ProgrammingHelper.UpdateActivePhase(ref _activePhase, SelectedLightheads);
            OnPropertyChanged("ActivePhase");
        }

        /// <summary>
        /// Works like the alternate-phase command but with the delay that the lightbar assigns to
        /// each lighthead's BitmapIndex. ActiveDelay is recomputed from the selection through ref
        /// afterwards.
        /// </summary>
        private void UpdateUnsynchDelayCommandExecuted()
        {
            foreach (IOutputViewModel lightheadViewModel in SelectedLightheads)
            {
                ObservableCollection<IOutputViewModel> oneLightheadViewModelCollection = new ObservableCollection<IOutputViewModel>() { lightheadViewModel };
                IO.Enums.Delay delay = _configuration.Controller.Lightbar.GetDelayByLocation(lightheadViewModel.BitmapIndex);

                ProgrammingHelper.UpdateFlashPatternInstructions(ActiveInputViewModel, _configuration.Controller.Lightbar.DeviceId, oneLightheadViewModelCollection, delay);
            }

            ProgrammingHelper.UpdateActiveDelay(ref _activeDelay, SelectedLightheads);
            OnPropertyChanged("ActiveDelay");
        }
        #endregion Member Methods

        #endregion Methods

        #region Fields

        /// <summary>
        /// Physical input id that EnableBarPatterns and the flash-pattern filter compare with the
        /// active input, and the key used to read that input's macro.
        /// </summary>
        private const byte HalloweenPatternLivePhysicalInputId = 34;
        /// <summary>
        /// Input that receives the light sensor instructions when AutoHighLow is set, and whose
        /// states RemoveLightbar empties.
        /// </summary>
        private const byte HighLowPhysicalInput = 55;
        /// <summary>
        /// Compared with GetMacroLocation results; an equal result skips the TA update for that
        /// macro.
        /// </summary>
        private const byte NoPhysicalInputSetOnMacro = 255;

        /// <summary>
        /// Set by Dispose so the unsubscribe work runs only once.
        /// </summary>
        private bool _disposed;

        private readonly CenComConfiguration _configuration;
        private readonly StatusBarViewModel _statusBarViewModel;
        /// <summary>
        /// Assigned only in the constructor; every owner-derived lookup in this class goes through
        /// it.
        /// </summary>
        private ProgramViewModel _owner;
        #endregion Fields
    }
}
