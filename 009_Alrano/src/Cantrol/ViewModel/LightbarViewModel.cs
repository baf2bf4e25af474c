/*
 * Lets the user program the lightbar for the active input. Each configured lighthead is wrapped in
 * a LightheadViewModel, and selection events maintain SelectedLightheads. The pattern, phase,
 * delay, cruise, power and bar-pattern properties are then recomputed from that selection. When
 * the user sets one of those properties, ProgrammingHelper writes instructions into the active
 * input's state for the selected lightheads. When the owner ProgramViewModel changes its active
 * input, the selection is cleared and the instructions are parsed back into the lighthead view
 * models. Importing, designing, replacing or removing a lightbar rebuilds the lighthead list.
 * Those flows also re-apply traffic advisor instructions by switching the owner's active input to
 * each traffic advisor macro input and then back.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml;
using System.Xml.XPath;
using Alrano.Cantrol.Enums;
using Alrano.Cantrol.Interfaces;
using Alrano.Cantrol.Model;
using Alrano.Core.ViewModel;
using Alrano.IO;
using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Alrano.IO.Output;
using Alrano.LightbarDesigner.ViewModels;
using Alrano.LightbarDesigner.Views;
using Alrano.WPF;
using Alrano.WPF.Controls;
using Alrano.Utilities.ExtensionMethods;
using IOutputViewModel = Alrano.Cantrol.Interfaces.IOutputViewModel;
using RelayCommand = Alrano.WPF.RelayCommand;
using Strings = Alrano.Cantrol.Properties.Strings;
using ViewModelBase = Alrano.Core.ViewModel.ViewModelBase;

namespace Alrano.Cantrol.ViewModel
{
    public class LightbarViewModel : ViewModelBase, IRuleViewModel, Alrano.LightbarDesigner.Interfaces.IControlManager
    {
        #region Member Variables
        /// <summary>
        /// Taken from the owner in the constructor. Lightbar geometry, device id, lightheads and
        /// every input's states are read and changed through this reference.
        /// </summary>
        private readonly CantrolConfiguration _configuration;
        private bool _disposed;
        private ProgramViewModel _owner;
        private readonly StatusBarViewModel _statusBarViewModel;

        private BarPattern _activeBarPattern;
        private CruiseMode _activeCruiseMode;
        private CoreFlashPattern _activeFlashPattern;
        private Phase _activePhase;
        private PowerMode _activePowerMode;
        private ICommand _alternatePhaseCommand;
        private ICollectionView _availableFlashPatterns;
        private ICommand _deselectAllCommand;
        private ICommand _designLightbarCommand;
        private ICommand _editCruiseRuleCommand;
        private ICommand _editPatternRuleCommand;
        private ICommand _editPowerRuleCommand;
        private ICommand _findOutputReferencesCommand;
        /// <summary>
        /// Null makes the override check box three-state through the property setter. Wherever
        /// instructions are written, null is treated as unchecked.
        /// </summary>
        private Nullable<bool> _flashPatternOverrideIsChecked;
        private ICommand _importLightbarCommand;
        private ObservableCollection<IOutputViewModel> _lightheadViewModels;
        private ICommand _removeBarPatternCommand;
        private ICommand _removeCruiseInstructionsCommand;
        private ICommand _removeFlashPatternCommand;
        private ICommand _removeLightbarCommand;
        private ICommand _removePowerInstructionsCommand;
        private ICommand _replaceDefaultLightbarCommand;
        private ObservableCollection<IOutputViewModel> _selectedLightheads;
        private ICommand _simultaneousPhaseCommand;
        private ICommand _synchDelayCommand;
        private bool _updateRectangleAttachedProperties;
        private ICommand _updateFlashPatternOverrideIsCheckedCommand;
        private ICommand _unsynchDelayCommand;
        /// <summary>
        /// Start values: delay Off, a three-state override check box, normal (non-bar) pattern mode
        /// and the pattern view. RemoveFlashPatternCommandExecuted restores delay Off.
        /// </summary>
        private Delay _activeDelay = Delay.Off;
        private bool _flashPatternOverrideCheckBoxIsThreeState = true;
        private PatternMode _patternMode = PatternMode.Normal;
        private ProgrammingViewMode _viewMode = ProgrammingViewMode.Pattern;
        #endregion // Member Variables

        #region Public Properties
        public RulesWindowViewModel RulesWindowViewModel { get; set; }

        public BarPattern ActiveBarPattern
        {
            get { return _activeBarPattern; }

            // There is no equality check, so assigning the current pattern or null still rewrites
            // the bar pattern instructions for the selected lightheads. The helper receives the
            // new value before the field is stored, together with the lightbar's device id and
            // port mapping table key.
            set
            {
                ProgrammingHelper.UpdateBarPatternInstructions(_configuration, ActiveInputViewModel,
                    _configuration.Controller.Lightbar.DeviceId, SelectedLightheads, LightheadViewModels, value,
                    _configuration.Controller.Lightbar.PortMappingTableKey);

                _activeBarPattern = value;
                OnPropertyChanged("ActiveBarPattern");
            }
        }

        public CruiseMode ActiveCruiseMode
        {
            get { return _activeCruiseMode; }

            set
            {
                // The equality guard stops a re-selection of the same mode from rewriting
                // instructions. RemoveCruiseInstructionsCommandExecuted writes the field directly
                // so that it can still force Off.
                if (value == _activeCruiseMode)
                {
                    return;
                }

                ProgrammingHelper.UpdateCruiseInstructions(ActiveInputViewModel, value, SelectedLightheads,
                    LightheadViewModels);

                _activeCruiseMode = value;
                OnPropertyChanged("ActiveCruiseMode");
            }
        }

        public Delay ActiveDelay
        {
            get { return _activeDelay; }

            set
            {
                if (value == _activeDelay)
                {
                    return;
                }

                // Passed by ref because the helper's signature takes it; its value afterwards is
                // not read here.
                OutputType type = OutputType.Undefined;
                // The new delay is passed by ref, so the helper may change it before it is stored,
                // and the phase field itself is passed by ref too. PatternChangeType.Delay names
                // which aspect changed. A null override check box counts as unchecked.
                ProgrammingHelper.UpdatePatternInstructions(_configuration, ActiveInputViewModel, SelectedLightheads,
                                                            LightheadViewModels, ActiveFlashPattern, ref _activePhase, ref value, ref type, PatternChangeType.Delay,
                                                            FlashPatternOverrideIsChecked.HasValue && FlashPatternOverrideIsChecked.Value);

                _activeDelay = value;

                OnPropertyChanged("ActiveDelay");
            }
        }

        public CoreFlashPattern ActiveFlashPattern
        {
            get { return _activeFlashPattern; }
            set
            {
                // A pattern change passes both the phase and the delay backing fields by ref, so
                // the helper can reset them directly. That is why ActiveDelay and ActivePhase
                // notifications are raised below without going through their setters.
                OutputType outputType = OutputType.Undefined;
                ProgrammingHelper.UpdatePatternInstructions(_configuration, ActiveInputViewModel, SelectedLightheads, LightheadViewModels,
                                                            value, ref _activePhase, ref _activeDelay, ref outputType, PatternChangeType.Pattern,
                                                            FlashPatternOverrideIsChecked.HasValue && FlashPatternOverrideIsChecked.Value);
                _activeFlashPattern = value;

                OnPropertyChanged("ActiveFlashPattern");
                OnPropertyChanged("ActiveDelay");
                OnPropertyChanged("ActivePhase");
                // The override check box state is recomputed after the pattern change and written
                // straight into the backing field. The three-state flag that the setter maintains
                // is therefore left as it was.
                ProgrammingHelper.UpdatePatternOverrideCheckBoxState(ActiveInputViewModel, ref _flashPatternOverrideIsChecked, SelectedLightheads);
                OnPropertyChanged("FlashPatternOverrideIsChecked");
            }
        }

        public InputViewModel ActiveInputViewModel
        {
            // Always read from the owner, so it follows the owner's current input;
            // owner_PropertyChanged relays the owner's change notification for it.
            get { return _owner.ActiveInputViewModel; }
        }

        public Phase ActivePhase
        {
            get { return _activePhase; }

            set
            {
                if (value == _activePhase)
                {
                    return;
                }

                OutputType outputType = OutputType.Undefined;
                // The new phase is passed by ref and may be adjusted by the helper before being
                // stored; the delay field is passed by ref alongside it.
                ProgrammingHelper.UpdatePatternInstructions(_configuration, ActiveInputViewModel, SelectedLightheads, LightheadViewModels, ActiveFlashPattern,
                                                            ref value, ref _activeDelay, ref outputType, PatternChangeType.Phase,
                                                            FlashPatternOverrideIsChecked.HasValue && FlashPatternOverrideIsChecked.Value);

                _activePhase = value;

                OnPropertyChanged("ActivePhase");
            }
        }

        public PowerMode ActivePowerMode
        {
            get { return _activePowerMode; }

            set
            {
                if (value == _activePowerMode)
                {
                    return;
                }

                // Instructions are updated before the field is stored.
                // RemovePowerInstructionsCommandExecuted bypasses this equality guard by writing
                // the field directly.
                ProgrammingHelper.UpdatePowerInstructions(ActiveInputViewModel, value, SelectedLightheads, LightheadViewModels);
                _activePowerMode = value;
                OnPropertyChanged("ActivePowerMode");
            }
        }

        public ICommand AlternatePhaseCommand
        {
            get
            {
                if (_alternatePhaseCommand == null)
                {
                    // Created once on first read. The can-execute delegate is shared with the
                    // other phase and delay commands and returns EnablePhaseDelayControls, which
                    // is always true.
                    _alternatePhaseCommand = new RelayCommand(param => UpdateAlternatePhaseCommandExecuted(),
                                                              param => PhaseDelayCommandCanExecute());
                }

                return _alternatePhaseCommand;
            }
        }

        public Collection<BarPattern> AvailableBarPatterns
        {
            // Read from PatternReader on every access; nothing is cached here.
            get { return PatternReader.UniqueBarPatterns; }
        }

        public ICollectionView AvailableFlashPatterns
        {
            get
            {
                if (_availableFlashPatterns == null)
                {
                    // Built once on first read. Later lightbar changes re-run its filter with
                    // Refresh instead of rebuilding the view.
                    _availableFlashPatterns = InitializeAvailableFlashPatterns(_configuration);
                }

                return _availableFlashPatterns;
            }
        }

        public bool ControlsEnabled
        {
            get
            {
                // True once at least one lighthead is selected. The notification is raised from
                // the constructor and after every selection change.
                if (SelectedLightheads == null)
                {
                    return false;
                }

                return SelectedLightheads.Count > 0;
            }
        }

        public string DefaultImagePath
        {
            get
            {
                // Recomputed on every read from the control head type and the active input.
                // owner_PropertyChanged raises its change when the active input switches.
                return GetDefaultLightbarImage();
            }
        }

        public Visibility DefaultPlaceholderVisibility
        {
            get
            {
                // The default placeholder shows only while the configuration marks the lightbar as
                // the default one; LightbarVisibility is its inverse.
                return _configuration.Controller.Lightbar.IsDefaultLightbar
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        public ICommand DeselectAllCommand
        {
            get
            {
                if (_deselectAllCommand == null)
                {
                    // The helper is given both the selection and the full lighthead list so it can
                    // uncheck heads and empty the selection together.
                    _deselectAllCommand = new RelayCommand(param => ProgrammingHelper.ClearSelectedIOutputs(SelectedLightheads, LightheadViewModels));
                }

                return _deselectAllCommand;
            }
        }

        public ICommand DesignLightbarCommand
        {
            get
            {
                if (_designLightbarCommand == null)
                {
                    // Opens the designer for the configuration's lightbar. It is only allowed
                    // while no lightheads exist.
                    _designLightbarCommand = new RelayCommand(param => OpenLightbarDesignerExecuted(_configuration),
                                                              param => OpenLightbarDesignerCanExecute());
                }

                return _designLightbarCommand;
            }

        }

        public ICommand EditCruiseRuleCommand
        {
            get
            {
                if (_editCruiseRuleCommand == null)
                {
                    // The command parameter is passed unchanged to the helper for both execute and
                    // can-execute, together with the active input, the lightheads, the
                    // configuration, this view model and the selection.
                    _editCruiseRuleCommand = new RelayCommand(param => ProgrammingHelper.EditCruiseRuleCommandExecuted(param, ActiveInputViewModel, LightheadViewModels,
                                                                                                                        _configuration, this, SelectedLightheads),
                                                              param => ProgrammingHelper.EditCruiseRuleCommandCanExecute(param));
                }

                return _editCruiseRuleCommand;
            }
        }

        public ICommand EditPatternRuleCommand
        {
            get
            {
                if (_editPatternRuleCommand == null)
                {
                    _editPatternRuleCommand = new RelayCommand(param => ProgrammingHelper.EditPatternRuleCommandExecuted(param, ActiveInputViewModel, LightheadViewModels,
                                                                                                                         _configuration, this, SelectedLightheads),
                                                               param => ProgrammingHelper.EditPatternRuleCommandCanExecute(param));
                }

                return _editPatternRuleCommand;
            }
        }

        public ICommand EditPowerRuleCommand
        {
            get
            {
                if (_editPowerRuleCommand == null)
                {
                    _editPowerRuleCommand = new RelayCommand(param => ProgrammingHelper.EditPowerRuleCommandExecuted(param, ActiveInputViewModel, LightheadViewModels,
                                                                                                                      _configuration, this, SelectedLightheads),
                                                             param => ProgrammingHelper.EditPowerRuleCommandCanExecute(param));
                }

                return _editPowerRuleCommand;
            }
        }

        public bool EnableBarPatterns
        {
            get
            {
                if (SelectedLightheads.Count == 0)
                {
                    return false;
                }

                // Needs a selection and a port mapping table key whose numeric value is not 0. For
                // example, one selected head with key value 0 gives false.
                return (int)_configuration.Controller.Lightbar.PortMappingTableKey != 0;
            }
        }

        public bool EnableCruise
        {
            // Cruise, pattern and power controls depend only on there being at least one selected
            // lighthead.
            get { return SelectedLightheads.Count != 0; }
        }

        public bool EnablePatterns
        {
            get { return SelectedLightheads.Count != 0; }
        }

        public bool EnablePhaseDelayControls
        {
            // Always true, which also makes PhaseDelayCommandCanExecute, and so the four phase and
            // delay commands, always executable.
            get { return true; }
        }

        public bool EnablePower
        {
            get { return SelectedLightheads.Count != 0; }
        }

        public ICommand FindOutputReferencesCommand
        {
            get
            {
                if (_findOutputReferencesCommand == null)
                {
                    // Uses the first selected lighthead's device id and bitmap index. There is no
                    // can-execute delegate; FindOutputReferencesEnabled separately reports whether
                    // exactly one head is selected.
                    _findOutputReferencesCommand = new RelayCommand(param => _owner.FindOutputReferencesCommandExecuted(SelectedLightheads[0].DeviceId,
                                                                                                                       SelectedLightheads[0].BitmapIndex));
                }

                return _findOutputReferencesCommand;
            }
        }

        public bool FindOutputReferencesEnabled
        {
            get
            {
                if (SelectedLightheads == null)
                {
                    return false;
                }

                return SelectedLightheads.Count == 1;
            }
        }

        public Nullable<bool> FlashPatternOverrideIsChecked
        {
            get
            {
                return _flashPatternOverrideIsChecked;
            }
            set
            {
                // The check box is three-state only while the value is null. Assigning true or
                // false turns the three-state mode off again.
                FlashPatternOverrideCheckBoxIsThreeState = !value.HasValue;
                _flashPatternOverrideIsChecked = value;
                OnPropertyChanged("FlashPatternOverrideIsChecked");
            }
        }

        public bool FlashPatternOverrideCheckBoxIsThreeState
        {
            get { return _flashPatternOverrideCheckBoxIsThreeState; }
            private set
            {
                _flashPatternOverrideCheckBoxIsThreeState = value;
                OnPropertyChanged("FlashPatternOverrideCheckBoxIsThreeState");
            }
        }

        public ICommand ImportLightbarCommand
        {
            get
            {
                if (_importLightbarCommand == null)
                {
                    _importLightbarCommand = new RelayCommand(param => ImportLightbarCommandExecuted(), param => ImportLightbarCommandCanExecute());
                }

                return _importLightbarCommand;
            }
        }

        public Visibility LightbarPlaceholderVisibility
        {
            get
            {
                // The placeholder is visible while there are no lightheads. LightheadViewModels
                // creates its list on demand, so the count is read from a real collection.
                return LightheadViewModels?.Count > 0
                    ? Visibility.Collapsed
                    : Visibility.Visible;
            }
        }

        public Visibility LightbarVisibility
        {
            get
            {
                // The lightbar is shown whenever the default placeholder is not.
                return DefaultPlaceholderVisibility != Visibility.Visible
                    ? Visibility.Visible
                    : Visibility.Collapsed;
            }
        }

        public int LightbarWidth
        {
            // Bound straight to the configured lightbar length. Its notification is raised after
            // an import or a design.
            get { return _configuration.Controller.Lightbar.Length; }
        }

        public ObservableCollection<IOutputViewModel> LightheadViewModels
        {
            get
            {
                // Created on demand. InitializeLightheadViewModels replaces the instance wholesale
                // and Dispose sets the field to null, after which this getter yields a new empty
                // list.
                if (_lightheadViewModels == null)
                {
                    _lightheadViewModels = new ObservableCollection<IOutputViewModel>();
                }

                return _lightheadViewModels;
            }
        }

        public PatternMode PatternMode
        {
            get { return _patternMode; }

            set
            {
                // Selecting the same mode again does nothing. A real change clears the selection
                // before the new mode is stored.
                if (value == _patternMode)
                {
                    return;
                }

                ProgrammingHelper.ClearSelectedIOutputs(SelectedLightheads, LightheadViewModels);
                _patternMode = value;
                OnPropertyChanged("PatternMode");
            }
        }

        public ICommand RemoveBarPatternCommand
        {
            get
            {
                if (_removeBarPatternCommand == null)
                {
                    _removeBarPatternCommand = new RelayCommand(param => RemoveBarPatternCommandExecuted());
                }

                return _removeBarPatternCommand;
            }
        }

        public ICommand RemoveCruiseInstructionsCommand
        {
            get
            {
                if (_removeCruiseInstructionsCommand == null)
                {
                    _removeCruiseInstructionsCommand = new RelayCommand(param => RemoveCruiseInstructionsCommandExecuted(),
                                                                        param => RemoveCruiseInstructionsCommandCanExecute());
                }

                return _removeCruiseInstructionsCommand;
            }
        }

        public ICommand RemoveFlashPatternCommand
        {
            get
            {
                if (_removeFlashPatternCommand == null)
                {
                    _removeFlashPatternCommand = new RelayCommand(param => RemoveFlashPatternCommandExecuted());
                }

                return _removeFlashPatternCommand;
            }
        }

        public ICommand RemoveLightbarCommand
        {
            get
            {
                if (_removeLightbarCommand == null)
                {
                    _removeLightbarCommand = new RelayCommand(param => RemoveLightbarCommandExecuted(true), param => RemoveLightbarCommandCanExecute());
                }

                return _removeLightbarCommand;
            }
        }

        public ICommand RemovePowerInstructionsCommand
        {
            get
            {
                if (_removePowerInstructionsCommand == null)
                {
                    _removePowerInstructionsCommand = new RelayCommand(parm => RemovePowerInstructionsCommandExecuted(),
                                                                       param => RemovePowerInstructionsCommandCanExecute());
                }

                return _removePowerInstructionsCommand;
            }
        }

        public ICommand ReplaceDefaultLightbarCommand
        {
            get
            {
                if (_replaceDefaultLightbarCommand == null)
                {
                    _replaceDefaultLightbarCommand = new RelayCommand(param => ReplaceDefaultLightbarCommandExecuted());
                }

                return _replaceDefaultLightbarCommand;
            }
        }

        public double Scale
        {
            // Depends only on length: above 1000 gives 1.0, otherwise 1.25. For example, length
            // 1000 gives 1.25 and 1001 gives 1.0.
            get { return _configuration.Controller.Lightbar.Length > 1000 ? 1.0 : 1.25; }
        }

        public ObservableCollection<IOutputViewModel> SelectedLightheads
        {
            get
            {
                if (_selectedLightheads == null)
                {
                    // Created on demand and never replaced. Items are added and removed by
                    // LightheadViewModel_LightheadSelectedEvent.
                    _selectedLightheads = new ObservableCollection<IOutputViewModel>();
                }

                return _selectedLightheads;
            }
        }

        public ICommand SimultaneousPhaseCommand
        {
            get
            {
                if (_simultaneousPhaseCommand == null)
                {
                    _simultaneousPhaseCommand = new RelayCommand(param => SimultaneousPhaseCommandExecuted(),
                                                                 param => PhaseDelayCommandCanExecute());
                }

                return _simultaneousPhaseCommand;
            }
        }

        public ICommand SynchDelayCommand
        {
            get
            {
                if (_synchDelayCommand == null)
                {
                    _synchDelayCommand = new RelayCommand(param => SynchDelayCommandExecuted(),
                                                          param => PhaseDelayCommandCanExecute());
                }

                return _synchDelayCommand;
            }
        }

        public bool UpdateRectangleAttachedProperties
        {
            get { return _updateRectangleAttachedProperties; }
            set
            {
                // There is no change check, so every assignment raises the notification, even when
                // the value is unchanged.
                _updateRectangleAttachedProperties = value;
                OnPropertyChanged("UpdateRectangleAttachedProperties");
            }
        }

        public ICommand UpdateFlashPatternOverrideIsCheckedCommand
        {
            get
            {
                if (_updateFlashPatternOverrideIsCheckedCommand == null)
                {
                    // Applies the current FlashPatternOverrideIsChecked value to each selected
                    // lighthead's On instruction. There is no can-execute delegate.
                    _updateFlashPatternOverrideIsCheckedCommand = new RelayCommand(param => UpdateFlashPatternOverrideIsCheckedCommandExecuted());
                }

                return _updateFlashPatternOverrideIsCheckedCommand;
            }
        }

        public ICommand UnsynchDelayCommand
        {
            get
            {
                if (_unsynchDelayCommand == null)
                {
                    _unsynchDelayCommand = new RelayCommand(param => UpdateUnsynchDelayCommandExecuted(), param => PhaseDelayCommandCanExecute());
                }

                return _unsynchDelayCommand;
            }
        }

        public ProgrammingViewMode ViewMode
        {
            get { return _viewMode; }

            set
            {
                if (value == _viewMode)
                {
                    return;
                }

                // The selection is cleared and the mode stored before traffic advisor heads are
                // locked. LockLightheadsWithTrafficAdvisorPatterns reads ViewMode to decide
                // whether to disable them.
                ProgrammingHelper.ClearSelectedIOutputs(SelectedLightheads, LightheadViewModels);
                _viewMode = value;
                LockLightheadsWithTrafficAdvisorPatterns();
                OnPropertyChanged("ViewMode");
            }
        }
        #endregion // Public Properties

        #region Constructors
        public LightbarViewModel(ProgramViewModel owner)
        {
            // The guard comes first because every later step dereferences the owner.
            if (owner == null)
            {
                throw new ArgumentNullException(Alrano.Cantrol.Properties.Strings.OwnerParameter);
            }

            _owner = owner;
            // Keeps this view model in step with the owner's active input; Dispose removes the
            // subscription.
            _owner.PropertyChanged += owner_PropertyChanged;
            _configuration = owner.Configuration;
            _statusBarViewModel = owner.StatusBarViewModel;
            // Must come after _owner and _configuration are set. Building the lighthead view
            // models reads the configured lightbar and calls the owner to update photocell
            // visibility.
            InitializeLightheadViewModels();
            OnPropertyChanged("ControlsEnabled");
            OnPropertyChanged("FindOutputReferencesEnabled");
        }
        #endregion // Constructors

        #region Member Functions
        /// <summary>
        /// Returns a relative image path chosen by the control head type and the active input's
        /// PhysicalId. Fixed ids map straight to slide images. Alley and takedown ids give their
        /// image only when the active state holds that instruction for the lightbar's device id;
        /// otherwise the switch breaks out. Unlisted ids and missing instructions end at the locked
        /// image. For example, ComRecII with PhysicalId 9 and no left alley instruction returns
        /// defaultLightbarLocked.png.
        /// </summary>
        private string GetDefaultLightbarImage()
        {
            switch (_configuration.ControlHeadIdentifier)
            {
                case ControlHeadIdentifier.ComRecII:
                    switch (ActiveInputViewModel.PhysicalId)
                    {
                        case 0:
                            return "../Images/defaultLightbarSlide1.png";
                        case 1:
                            return "../Images/defaultLightbarSlide2.png";
                        case 2:
                            return "../Images/defaultLightbarSlide3.png";
                        case 9:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasLeftAlleyInstruction(
                                _configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultLeftAlley.png";
                            }
                            break;
                        case 10:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasRightAlleyInstruction(
                                _configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultRightAlley.png";
                            }
                            break;
                        case 11:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasTakedownsInstruction(
                                _configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultTakedowns.png";
                            }
                            break;
                    }
                    break;
                case ControlHeadIdentifier.ComRec:
                    switch (ActiveInputViewModel.PhysicalId)
                    {
                        case 3:
                        case 13:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasLeftAlleyInstruction(
                                _configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultLeftAlley.png";
                            }
                            break;
                        case 4:
                        case 14:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasRightAlleyInstruction(
                                _configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultRightAlley.png";
                            }
                            break;
                        case 5:
                        case 15:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasTakedownsInstruction(
                                _configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultTakedowns.png";
                            }
                            break;
                        case 21:
                            return "../Images/defaultLightbarSlide3.png";
                    }
                    break;
                case ControlHeadIdentifier.ComRecProMDD:
                case ControlHeadIdentifier.ComRecProTwoMDD:
                    switch (ActiveInputViewModel.PhysicalId)
                    {
                        // Ids 16 to 19 are listed so that they break out and fall to the locked
                        // image.
                        case 16:
                        case 17:
                        case 18:
                        case 19:
                            break;
                        case 20:
                            return "../Images/defaultLightbarSlide1.png";
                        case 21:
                            return "../Images/defaultLightbarSlide2.png";
                        case 22:
                            return "../Images/defaultLightbarSlide3.png";
                        case 3:
                        case 13:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasLeftAlleyInstruction(
                                _configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultLeftAlley.png";
                            }
                            break;
                        case 4:
                        case 14:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasRightAlleyInstruction(
                                _configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultRightAlley.png";
                            }
                            break;
                        case 5:
                        case 15:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasTakedownsInstruction(
                                _configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultTakedowns.png";
                            }
                            break;
                    }
                    break;
                case ControlHeadIdentifier.Lightbar:
                    switch (ActiveInputViewModel.PhysicalId)
                    {
                        case 6:
                            return "../Images/defaultLightbarSlide1.png";
                        case 7:
                            return "../Images/defaultLightbarSlide2.png";
                        case 8:
                            return "../Images/defaultLightbarSlide3.png";
                        // For the lightbar control head, id 2 checks both alleys: both give the
                        // combined image, then right alone, then left alone; neither falls to the
                        // locked image.
                        case 2:
                            bool isRightAlleyDefined =
                                ActiveInputViewModel.ActiveStateViewModel.State.HasRightAlleyInstruction(
                                    _configuration.Controller.Lightbar.DeviceId);
                            bool isLeftAlleyDefined =
                                ActiveInputViewModel.ActiveStateViewModel.State.HasLeftAlleyInstruction(
                                    _configuration.Controller.Lightbar.DeviceId);

                            if (isRightAlleyDefined && isLeftAlleyDefined)
                            {
                                return "../Images/defaultAlleys.png";
                            }

                            if (isRightAlleyDefined)
                            {
                                return "../Images/defaultRightAlley.png";
                            }

                            if (isLeftAlleyDefined)
                            {
                                return "../Images/defaultLeftAlley.png";
                            }
                            break;
                        case 4:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasTakedownsInstruction(
                                _configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultTakedowns.png";
                            }
                            break;
                    }
                    break;
                case ControlHeadIdentifier.CenCom:
                    switch (ActiveInputViewModel.PhysicalId)
                    {
                        case 13:
                            return "../Images/defaultLightbarSlide1.png";
                        case 14:
                            return "../Images/defaultLightbarSlide2.png";
                        case 15:
                            return "../Images/defaultLightbarSlide3.png";
                        case 0:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasLeftAlleyInstruction(
                                _configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultLeftAlley.png";
                            }
                            break;
                        case 1:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasRightAlleyInstruction(
                                _configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultRightAlley.png";
                            }
                            break;
                        case 2:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasTakedownsInstruction(
                                _configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultTakedowns.png";
                            }
                            break;
                    }
                    break;
                case ControlHeadIdentifier.ComRecPro:
                    switch (ActiveInputViewModel.PhysicalId)
                    {
                        case 16:
                        case 17:
                        case 18:
                            break;
                        case 13:
                            return "../Images/defaultLightbarSlide1.png";
                        case 14:
                            return "../Images/defaultLightbarSlide2.png";
                        case 15:
                            return "../Images/defaultLightbarSlide3.png";
                        case 3:
                        case 19:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasLeftAlleyInstruction(
                                _configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultLeftAlley.png";
                            }
                            break;
                        case 4:
                        case 20:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasRightAlleyInstruction(
                                _configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultRightAlley.png";
                            }
                            break;
                        case 5:
                        case 21:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasTakedownsInstruction(
                                _configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultTakedowns.png";
                            }
                            break;
                    }
                    break;
            }

            return "../Images/defaultLightbarLocked.png";
        }

        /// <summary>
        /// Expects an XmlDocument. The argument is converted with as, so any other implementation
        /// leaves lightbarData null and the DocumentElement access throws. Only the root attributes
        /// and the Output elements are read.
        /// </summary>
        public DeviceInformation GetLightbarDeviceInformation(IXPathNavigable xmlPath)
        {
            XmlDocument lightbarData = xmlPath as XmlDocument;
            XmlAttributeCollection lightbarAttributes = lightbarData.DocumentElement.Attributes;
            DeviceInformation lightbarInformation = new DeviceInformation();
            List<CoreLighthead> lightheads = new List<CoreLighthead>();
            // A missing DeviceId defaults to 0x10. Values are parsed as int with the invariant
            // culture and then cast to byte, so non-numeric text throws FormatException and values
            // above 255 wrap. For example, "272" becomes 16.
            lightbarInformation.DeviceId = (lightbarAttributes.GetNamedItem("DeviceId") != null) ?
                                           (byte)int.Parse(lightbarAttributes["DeviceId"].Value, CultureInfo.InvariantCulture) : (byte)0x10;
            // True only when the attribute exists and parses to a non-zero number; "2" counts as
            // true and "0" as false.
            lightbarInformation.AutoHighLow = ((lightbarAttributes.GetNamedItem("AutoHighLow") != null) &&
                                               int.Parse(lightbarAttributes["AutoHighLow"].Value, CultureInfo.InvariantCulture) != 0);

            // Each Output element becomes a temporary lighthead used only to derive the two flags
            // below; the list itself is not returned.
            foreach (XmlNode lightNode in lightbarData.GetElementsByTagName("Output"))
            {
                // A missing LampMapping or DualPortMapping defaults to byte.MaxValue, and a
                // missing LightType defaults to 0.
                CoreLighthead lighthead =
                    new CoreLighthead(
                        (lightNode.Attributes.GetNamedItem("LampMapping") != null)
                            ? (byte)int.Parse(lightNode.Attributes["LampMapping"].Value, CultureInfo.InvariantCulture)
                            : byte.MaxValue,
                        OutputType.Undefined)
                        { DualPortIndex = (((lightNode.Attributes.GetNamedItem("DualPortMapping") != null)) ? (byte)int.Parse(lightNode.Attributes["DualPortMapping"].Value, CultureInfo.InvariantCulture)
                        : byte.MaxValue), LightType = (LightType)((lightNode.Attributes.GetNamedItem("LightType") == null) ? 0 : int.Parse(lightNode.Attributes["LightType"].Value, CultureInfo.InvariantCulture)) };
                lightheads.Add(lighthead);
            }

            // DualPortTrafficAdvisor is true if any output is a traffic advisor light.
            // DualPortSupport is true if any output has a dual port index other than 255, so
            // outputs without the attribute count as single port.
            lightbarInformation.DualPortTrafficAdvisor = lightheads.Any(light => light.LightType == LightType.TrafficAdvisor);
            lightbarInformation.DualPortSupport = lightheads.Any(light => !(light.DualPortIndex == (byte)255));

            return lightbarInformation;
        }

        private static ICollectionView InitializeAvailableFlashPatterns(CantrolConfiguration _configuration)
        {
            // Starts from the flash patterns and appends explicit-name bar patterns whose Id is
            // not already present. A bar pattern sharing an Id with a flash pattern is dropped,
            // and the flash pattern is kept.
            Collection<CoreFlashPattern> patternCollection = new Collection<CoreFlashPattern>(PatternReader.FlashPatterns.ToList());
            IEnumerable<CoreFlashPattern> explicitNameBarPatterns =
                PatternReader.GetExplicitNameBarPatternCollection().Where(barPattern => !patternCollection.Exists(pattern => pattern.Id == barPattern.Id));
            patternCollection.AddRange(explicitNameBarPatterns);

            // The default view of a newly built collection, so no other code shares this view
            // through that collection.
            ICollectionView availablePatterns = CollectionViewSource.GetDefaultView(patternCollection);
            // The filter reads the lightbar's device id each time it runs, so Refresh after a
            // lightbar change re-evaluates it. Device id 16 hides patterns whose Version is "2";
            // any other device id shows every pattern. Items that are not CoreFlashPattern are
            // hidden.
            availablePatterns.Filter = item =>
            {
                CoreFlashPattern flashPattern = item as CoreFlashPattern;
                if (flashPattern == null)
                {
                    return false;
                }

                if ((_configuration.Controller.Lightbar.DeviceId == 16) && (flashPattern.Version == "2"))
                {
                    return false;
                }
                return true;
            };

            return availablePatterns;
        }

        /// <summary>
        /// Builds a new collection instance from the configured lightheads, each bound to the
        /// lightbar's device id. It subscribes to each head's selection event so
        /// LightheadViewModel_LightheadSelectedEvent can maintain SelectedLightheads.
        /// </summary>
        internal void InitializeLightheadViewModels()
        {
            _lightheadViewModels = new ObservableCollection<IOutputViewModel>();
            foreach (CoreLighthead lighthead in _configuration.Controller.Lightbar.Lightheads)
            {
                LightheadViewModel lightheadViewModel = new LightheadViewModel(lighthead, _configuration.Controller.Lightbar.DeviceId);
                lightheadViewModel.LightheadSelectedEvent += LightheadViewModel_LightheadSelectedEvent;
                _lightheadViewModels.Add(lightheadViewModel);
            }

            // Raises the list and the two placeholder visibilities derived from the configuration
            // and the list, then lets the owner recompute photocell visibility.
            OnPropertyChanged("LightheadViewModels");
            OnPropertyChanged("LightbarPlaceholderVisibility");
            OnPropertyChanged("DefaultPlaceholderVisibility");
            _owner.UpdatePhotocellVisibility();
        }

        private bool ImportLightbarCommandCanExecute()
        {
            // Import is allowed only while the lightbar has no lightheads;
            // ReplaceDefaultLightbarCommand handles loading over an existing one.
            if (LightheadViewModels.Count != 0)
            {
                return false;
            }

            return true;
        }

        private void ImportLightbarCommandExecuted()
        {
            // A null document from a cancelled or failed selection is ignored by
            // LoadImportedLightbar.
            LoadImportedLightbar(ImportLightBarXmlDocument());
        }

        /// <summary>
        /// Shows an open-file dialog and returns the loaded document, or null after reporting the
        /// reason on the status bar. Rejections are for a wrong extension, a load failure or a
        /// wrong root element; cancelling returns null without a message.
        /// </summary>
        private XmlDocument ImportLightBarXmlDocument()
        {
            Microsoft.Win32.OpenFileDialog dialog = GlobalMethods.GetOpenFileDialog(true, true,
                                                                                   true, Strings.FileDialogLightbarFilter);

            dialog.ShowDialog();

            // An empty file name is taken as a cancelled dialog; the ShowDialog result itself is
            // not read.
            if (string.IsNullOrEmpty(dialog.FileName))
            {
                return null;
            }

            string fileName = Path.GetFileName(dialog.FileName);

            // The extension check is a case-insensitive substring test on the file name. Any name
            // that contains the extension text anywhere passes.
            if (fileName == null || !fileName.ToLowerInvariant().Contains(Strings.LightbarExtension.ToLowerInvariant()))
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError,
                                                    Strings.LightbarFileExtensionMismatchError);

                return null;
            }

            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by the file are not fetched
            // during Load.
            xmlDoc.XmlResolver = null;

            // The catch order is required: C# rejects a catch placed after a more general one.
            // ArgumentNullException therefore precedes ArgumentException, and the path and
            // not-found exceptions precede IOException. Each handler reports the error and returns
            // null.
            try
            {
                xmlDoc.Load(dialog.FileName);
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
            catch (System.Security.SecurityException ex)
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError, ex);
                return null;
            }

            // The root element name is compared ordinally, so a difference in case is rejected.
            if (string.Compare(xmlDoc.DocumentElement.Name, Strings.LightbarFileRootXmlName, StringComparison.Ordinal) != 0)
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError,
                                                    Strings.LightbarFileInvalidRootElemenError);
                return null;
            }

            return xmlDoc;
        }

        /// <summary>
        /// Loads a document into the configured lightbar and refreshes everything that depends on
        /// it. It does nothing for null.
        /// </summary>
        private void LoadImportedLightbar(XmlDocument xmlDoc)
        {
            if (xmlDoc == null)
            {
                return;
            }

            // An existing lightbar is removed with false, so instructions that refer to the
            // lightbar's device id are kept.
            if (_configuration.Controller.Lightbar.Lightheads.Count > 0)
            {
                RemoveLightbar(false);
            }

            _configuration.Controller.Lightbar.LoadLightbar(xmlDoc);
            InitializeLightheadViewModels();
            // Saved first because the steps below change the owner's active input.
            byte displayVehicleStateLocation = _owner.ActiveInputViewModel.PhysicalId;
            // byte.MaxValue marks a macro not assigned to any input. Each assigned location
            // becomes the active input while the traffic advisor view model refreshes its existing
            // instructions. The traffic advisor macro is refreshed as rear, the TA split macro as
            // front and the input named "TA Split" as split.
            byte TALocation = _configuration.Controller.GetMacroLocation(Macro.TrafficAdvisor);
            byte TASplitLocation = _configuration.Controller.GetMacroLocation(Macro.TASplit);
            byte TASplitIndexLocation = _configuration.Controller.GetMacroLocationByName("TA Split");

            if (TALocation != byte.MaxValue)
            {
                _owner.ActiveInputViewModel = _owner.InputViewModels[TALocation];
                _owner.TrafficAdvisorViewModel.UpdateExistingTaInstructions(TADirection.Rear);
            }

            if (TASplitLocation != byte.MaxValue)
            {
                _owner.ActiveInputViewModel = _owner.InputViewModels[TASplitLocation];
                _owner.TrafficAdvisorViewModel.UpdateExistingTaInstructions(TADirection.Front);
            }

            if (TASplitIndexLocation != byte.MaxValue)
            {
                _owner.ActiveInputViewModel = _owner.InputViewModels[TASplitIndexLocation];
                _owner.TrafficAdvisorViewModel.UpdateExistingTaInstructions(TADirection.Split);
            }

            // Restores the original input by indexing InputViewModels with the saved PhysicalId.
            _owner.ActiveInputViewModel = _owner.InputViewModels[displayVehicleStateLocation];

            OnPropertyChanged("EnableBarPatterns");
            OnPropertyChanged("EnableCruise");
            OnPropertyChanged("EnablePatterns");
            OnPropertyChanged("EnablePower");

            // Refresh re-runs the flash pattern filter, which depends on the device id of the
            // newly loaded lightbar.
            AvailableFlashPatterns.Refresh();
            OnPropertyChanged("AvailableFlashPatterns");
            OnPropertyChanged("Scale");
            OnPropertyChanged("LightbarWidth");
            _owner.RefreshCollectionViewsAfterLightbarImport();
        }

        private void LockLightheadsWithTrafficAdvisorPatterns()
        {
            // In pattern view, traffic advisor light heads that already carry a pattern instruction
            // cannot be selected.
            bool lightbarIsDisabled = false;
            // Only the pattern view can lock heads; the cruise, output type and power views
            // re-enable them. For example, in the pattern view a pattern instruction on any front
            // traffic advisor output disables every front traffic advisor head and its
            // lighting-group mates. Switching to the cruise view enables them again.
            switch (ViewMode)
            {
                case ProgrammingViewMode.Pattern:
                    lightbarIsDisabled = true;
                    break;
                case ProgrammingViewMode.Cruise:
                case ProgrammingViewMode.OutputType:
                case ProgrammingViewMode.Power:
                    lightbarIsDisabled = false;
                    break;
            }

            // Handle front.
            Collection<byte> frontTABitmapIndexCollection = _configuration.Controller.Lightbar.FrontTrafficAdvisorBitmapIndexes;
            Collection<byte> frontUpperTABitmapCollection = _configuration.Controller.Lightbar.FrontUpperTrafficAdvisorBitmapIndexes;
            Collection<byte> frontCollection = new Collection<byte>(frontTABitmapIndexCollection);
            frontCollection.AddRange(frontUpperTABitmapCollection);

            // One test covers the front and front-upper outputs together, so a pattern on either
            // set locks both sets.
            bool frontTAOnExists = ActiveInputViewModel.ActiveStateViewModel.State.HasSingleBytePatternInstruction(_configuration.Controller.Lightbar.DeviceId, frontCollection);

            foreach (LightheadViewModel lightheadViewModel in LightheadViewModels.Where(lighthead => frontTABitmapIndexCollection.Contains(lighthead.BitmapIndex) ||
                                                                                                     frontUpperTABitmapCollection.Contains(lighthead.BitmapIndex)))
            {
                lightheadViewModel.IsEnabled = !(frontTAOnExists && lightbarIsDisabled);
                // Lighting-group mates take the same enabled state as the traffic advisor head;
                // group -1 means ungrouped and is excluded. The casts need every entry to be a
                // LightheadViewModel, which InitializeLightheadViewModels provides.
                foreach (LightheadViewModel lightbar in LightheadViewModels.Where(light =>
                                     (((LightheadViewModel)light).LightingGroup == lightheadViewModel.LightingGroup) &&
                                     (light.BitmapIndex != lightheadViewModel.BitmapIndex) &&
                                     !(((LightheadViewModel)light).LightingGroup == -1)))
                {
                    lightbar.IsEnabled = !(frontTAOnExists && lightbarIsDisabled);
                }
            }

            // Handle rear.
            Collection<byte> rearTABitmapIndexCollection = _configuration.Controller.Lightbar.RearTrafficAdvisorBitmapIndexes;
            Collection<byte> rearUpperTABitmapCollection = _configuration.Controller.Lightbar.RearUpperTrafficAdvisorBitmapIndexes;
            // RearTrafficAdvisorBitmapIndexes builds a new collection on each read, so adding the
            // upper indexes to it does not change the lightbar.
            Collection<byte> rearCollection = rearTABitmapIndexCollection;
            rearCollection.AddRange(rearUpperTABitmapCollection);

            bool rearTAOnExists = ActiveInputViewModel.ActiveStateViewModel.State.HasSingleBytePatternInstruction(_configuration.Controller.Lightbar.DeviceId, rearCollection);

            // Same as the front pass, using the rear and rear-upper sets and the rear pattern
            // test.
            foreach (LightheadViewModel lightheadViewModel in LightheadViewModels.Where(lighthead => rearTABitmapIndexCollection.Contains(lighthead.BitmapIndex) ||
                                                                                                     rearUpperTABitmapCollection.Contains(lighthead.BitmapIndex)))
            {
                lightheadViewModel.IsEnabled = !(rearTAOnExists && lightbarIsDisabled);
                foreach (LightheadViewModel lightbar in LightheadViewModels.Where(light =>
                                     (((LightheadViewModel)light).LightingGroup == lightheadViewModel.LightingGroup) &&
                                     (light.BitmapIndex != lightheadViewModel.BitmapIndex) &&
                                     !(((LightheadViewModel)light).LightingGroup == -1)))
                {
                    lightbar.IsEnabled = !(rearTAOnExists && lightbarIsDisabled);
                }
            }
        }

        /// <summary>
        /// Design, like import, requires an empty lightbar.
        /// </summary>
        private bool OpenLightbarDesignerCanExecute()
        {
            return LightheadViewModels.Count == 0;
        }

        private void OpenLightbarDesignerExecuted(CantrolConfiguration _configuration)
        {
            DesignLightbarWindow designWindow = new DesignLightbarWindow();

            DesignLightbarViewModel designViewModel = new DesignLightbarViewModel(_configuration.Controller.Lightbar);
            designWindow.Owner = Application.Current.MainWindow;
            designWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            designWindow.DataContext = designViewModel;
            // Modal, so the code below runs only after the designer window closes.
            designWindow.ShowDialog();

            // If the designer closed without a lightbar being chosen, RemoveLightbar(true) clears
            // the lightbar and every instruction for its device id. The designer view model is
            // disposed only after lightbarChosen has been read.
            if (!designViewModel.lightbarChosen)
            {
                RemoveLightbar(true);
            }
            designViewModel.Dispose();

            if (_configuration.Controller.Lightbar.Lightheads.Count == 0)
            {
                // Nothing in the lightbar so there is nothing to do to update the UI.
                return;
            }

            // From here the steps match LoadImportedLightbar. Traffic advisor instructions are
            // re-applied per macro input, the original input is restored, and the flash pattern
            // filter and dependent properties are refreshed.
            InitializeLightheadViewModels();
            byte displayVehicleStateLocation = _owner.ActiveInputViewModel.PhysicalId;
            byte TALocation = _configuration.Controller.GetMacroLocation(Macro.TrafficAdvisor);
            byte TASplitLocation = _configuration.Controller.GetMacroLocation(Macro.TASplit);
            byte TASplitIndexLocation = _configuration.Controller.GetMacroLocationByName("TA Split");

            if (TALocation != byte.MaxValue)
            {
                _owner.ActiveInputViewModel = _owner.InputViewModels[TALocation];
                _owner.TrafficAdvisorViewModel.UpdateExistingTaInstructions(TADirection.Rear);
            }

            if (TASplitLocation != byte.MaxValue)
            {
                _owner.ActiveInputViewModel = _owner.InputViewModels[TASplitLocation];
                _owner.TrafficAdvisorViewModel.UpdateExistingTaInstructions(TADirection.Front);
            }

            if (TASplitIndexLocation != byte.MaxValue)
            {
                _owner.ActiveInputViewModel = _owner.InputViewModels[TASplitIndexLocation];
                _owner.TrafficAdvisorViewModel.UpdateExistingTaInstructions(TADirection.Split);
            }

            _owner.ActiveInputViewModel = _owner.InputViewModels[displayVehicleStateLocation];

            OnPropertyChanged("EnableBarPatterns");
            OnPropertyChanged("EnableCruise");
            OnPropertyChanged("EnablePatterns");
            OnPropertyChanged("EnablePower");

            AvailableFlashPatterns.Refresh();
            OnPropertyChanged("AvailableFlashPatterns");
            OnPropertyChanged("Scale");
            OnPropertyChanged("LightbarWidth");
            _owner.RefreshCollectionViewsAfterLightbarImport();
        }

        /// <summary>
        /// Rebuilds the lighthead display state from the active input's instructions and does
        /// nothing without an active input. The pattern, traffic advisor, cruise and power passes
        /// run in order, then override flags from the On instruction mask, then the check box state
        /// from the selection.
        /// </summary>
        internal void ParseInstructions()
        {
            if (ActiveInputViewModel == null)
            {
                return;
            }

            ProgrammingHelper.ParsePatternInstructions(ActiveInputViewModel, LightheadViewModels, _configuration.Controller.Lightbar.DeviceId);
            ParseTAInstructions();
            ProgrammingHelper.ParseCruiseInstructions(ActiveInputViewModel, LightheadViewModels, _configuration.Controller.Lightbar.DeviceId);
            ProgrammingHelper.ParsePowerInstructions(ActiveInputViewModel, LightheadViewModels, _configuration.Controller.Lightbar.DeviceId);
            ProgrammingHelper.UpdatePatternOverrideProperties(ActiveInputViewModel.ActiveStateViewModel.State.GetOnInstructionMask(_configuration.Controller.Lightbar.DeviceId), LightheadViewModels);
            ProgrammingHelper.UpdatePatternOverrideCheckBoxState(ActiveInputViewModel, ref _flashPatternOverrideIsChecked, SelectedLightheads);
        }

        /// <summary>
        /// Locks traffic advisor heads for the current view first, then applies the front and rear
        /// traffic advisor pattern instructions to the matching lightheads.
        /// </summary>
        private void ParseTAInstructions()
        {
            LockLightheadsWithTrafficAdvisorPatterns();
            Collection<TrafficAdvisor> trafficAdvisors = new Collection<TrafficAdvisor>(_configuration.Controller.Lightbar.GetTrafficAdvisorCollection());
            Collection<byte> taOutputCollection = new Collection<byte>();

            // Collects the bitmap indexes of front traffic advisors, chosen by their location.
            foreach (TrafficAdvisor trafficAdvisor in trafficAdvisors.Where(trafficAdvisor => TrafficAdvisor.FrontTrafficAdvisorFilter.Contains(trafficAdvisor.Location)))
            {
                taOutputCollection.AddRange(trafficAdvisor.BitmapCollection);
            }

            IEnumerable<SingleBytePatternInstruction> instructions = ActiveInputViewModel.ActiveStateViewModel.Instructions.OfType<SingleBytePatternInstruction>().Where(instruction => instruction.DeviceId == _configuration.Controller.Lightbar.DeviceId &&
                                                                                                                                                                                  taOutputCollection.Contains(instruction.OutputNumber));
            // For each single-byte pattern instruction on the lightbar's device that targets one
            // of those outputs, every lighthead with that bitmap index gets the traffic advisor
            // pattern for the instruction's pattern id. The instruction's phase and delay are set
            // on it, then all of the lighthead's bindings are refreshed.
            if (instructions.Count() > 0)
            {
                foreach (SingleBytePatternInstruction instruction in instructions)
                {
                    foreach (LightheadViewModel lightheadViewModel in LightheadViewModels.Where(lightheadViewModel => lightheadViewModel.BitmapIndex == instruction.OutputNumber))
                    {
                        lightheadViewModel.FlashPattern = PatternReader.GetTAPatternCloneById((FlashPatternId)instruction.Pattern);
                        lightheadViewModel.FlashPattern.Phase = instruction.Phase;
                        lightheadViewModel.FlashPattern.Delay = instruction.Delay;
                        lightheadViewModel.ThrowAllOnPropertyChanged();
                    }
                }
            }

            // A new collection for the rear pass so that front indexes do not match rear
            // instructions.
            taOutputCollection = new Collection<byte>();
            foreach (TrafficAdvisor trafficAdvisor in trafficAdvisors.Where(trafficAdvisor => TrafficAdvisor.RearTrafficAdvisorFilter.Contains(trafficAdvisor.Location)))
            {
                taOutputCollection.AddRange(trafficAdvisor.BitmapCollection);
            }

            instructions = ActiveInputViewModel.ActiveStateViewModel.Instructions.OfType<SingleBytePatternInstruction>().Where(instruction => instruction.DeviceId == _configuration.Controller.Lightbar.DeviceId &&
                                                                                                                                             taOutputCollection.Contains(instruction.OutputNumber));
            if (instructions.Count() > 0)
            {
                foreach (SingleBytePatternInstruction instruction in instructions)
                {
                    foreach (LightheadViewModel lightheadViewModel in LightheadViewModels.Where(lightheadViewModel => lightheadViewModel.BitmapIndex == instruction.OutputNumber))
                    {
                        lightheadViewModel.FlashPattern = PatternReader.GetTAPatternCloneById((FlashPatternId)instruction.Pattern);
                        lightheadViewModel.FlashPattern.Phase = instruction.Phase;
                        lightheadViewModel.FlashPattern.Delay = instruction.Delay;
                        lightheadViewModel.ThrowAllOnPropertyChanged();
                    }
                }
            }
        }

        private bool PhaseDelayCommandCanExecute()
        {
            return EnablePhaseDelayControls;
        }

        /// <summary>
        /// Goes through the setter so the bar pattern instructions are rewritten with null.
        /// </summary>
        private void RemoveBarPatternCommandExecuted()
        {
            ActiveBarPattern = null;
        }

        private bool RemoveCruiseInstructionsCommandCanExecute()
        {
            if (SelectedLightheads == null)
            {
                return false;
            }

            return SelectedLightheads.Count > 0;
        }

        private void RemoveCruiseInstructionsCommandExecuted()
        {
            // Written to the field because the setter returns early when the mode is already Off.
            // This command must still clear the selected heads' cruise instructions.
            _activeCruiseMode = CruiseMode.Off;
            ProgrammingHelper.UpdateCruiseInstructions(ActiveInputViewModel, _activeCruiseMode, SelectedLightheads, LightheadViewModels);
            OnPropertyChanged("ActiveCruiseMode");
        }

        private void RemoveFlashPatternCommandExecuted()
        {
            // Uses the setters in order: pattern null, then phase Zero, then delay Off. The phase
            // and delay setters skip their update if already at that value.
            ActiveFlashPattern = null;
            ActivePhase = Phase.Zero;
            ActiveDelay = Delay.Off;
        }

        private bool RemoveLightbarCommandCanExecute()
        {
            return LightheadViewModels.Count > 0;
        }

        private void RemoveLightbarCommandExecuted(bool removeAllLightbarInstructions)
        {
            AlranoDialogWindowViewModel dataContext = new AlranoDialogWindowViewModel();
            AlranoDialogWindowView dialogWindow = new AlranoDialogWindowView(dataContext, Application.Current.MainWindow);

            // The warning dialog preselects button one, which is bound to the affirmative result.
            dataContext.DefaultButton = 1;
            dataContext.ImageSource = new Uri("pack://application:,,,/Images/warningIcon.png", UriKind.Absolute);
            dataContext.ButtonOneResult = Alrano.WPF.Controls.AlranoDialogWindowResult.Affirmative;
            dataContext.ButtonTwoResult = Alrano.WPF.Controls.AlranoDialogWindowResult.Negative;
            dataContext.WindowTitle = Alrano.Core.Model.ApplicationData.ApplicationName;
            dataContext.WindowHeader = "Lightbar removal warning";
            dataContext.WindowText = "Are you sure you want to remove this lightbar?";
            dialogWindow.ShowDialog();

            // Anything other than a closed window or a Negative answer goes on to remove the
            // lightbar.
            if ((dataContext.WindowResult == null) ||
                ((AlranoDialogWindowResult)dataContext.WindowResult == AlranoDialogWindowResult.Negative))
            {
                // This is the default response.  However, if the user closes the dialog window, the 'X' box, no selecion is made
                // and the result for the window is null.
                return;
            }

            RemoveLightbar(removeAllLightbarInstructions);
        }

        /// <summary>
        /// Clears the configured lightbar and its view models, optionally dropping its device's
        /// instructions, photocell instructions and traffic advisor display instructions. It
        /// refreshes the owner's views and the placeholders last.
        /// </summary>
        public void RemoveLightbar(bool removeAllLightbarInstructions)
        {
            bool removePhotocellInstructions = false;

            if (removeAllLightbarInstructions)
            {
                // With true, every instruction tied to the lightbar's device id is removed; import
                // passes false and keeps them.
                _configuration.Controller.RemoveDeviceRelatedInstructions(_configuration.Controller.Lightbar.DeviceId);
            }

            // When the lightbar has AutoHighLow set, photocell input instructions and references
            // to that input are cleared. The photocell priority is recalculated only after the
            // lightbar is cleared and the traffic advisor view model has re-parsed.
            if (_configuration.Controller.Lightbar.AutoHighLow)
            {
                removePhotocellInstructions = true;
                _configuration.Controller.ClearInstructions(GeneralInput.Photocell);
                _configuration.Controller.RemoveInstructionsReferencingInput(GeneralInput.Photocell);
            }

            _configuration.Controller.Lightbar.ClearLightbar();
            // The list instance is kept and emptied rather than replaced.
            _lightheadViewModels.Clear();
            _owner.UpdatePhotocellVisibility();

            // Only when no arm traffic advisor pattern is active are the GUI helper and display
            // instructions removed, and only from the active input's state.
            if (_owner.TrafficAdvisorViewModel.ActiveArmTAPattern == null)
            {
                ActiveInputViewModel.ActiveStateViewModel.State.RemoveGuiTAHelperInstruction();
                ActiveInputViewModel.ActiveStateViewModel.State.RemoveTADisplayInstructions();
            }

            _owner.TrafficAdvisorViewModel.ParseInstructions();

            if (removePhotocellInstructions)
            {
                _configuration.Controller.UpdatePhotocellPriority();
            }

            _owner.RefreshCollectionViewsAfterLightbarImport();
            OnPropertyChanged("DefaultPlaceholderVisibility");
            OnPropertyChanged("LightbarVisibility");
            OnPropertyChanged("LightbarPlaceholderVisibility");
        }

        private bool RemovePowerInstructionsCommandCanExecute()
        {
            if (SelectedLightheads == null)
            {
                return false;
            }

            return SelectedLightheads.Count > 0;
        }

        private void RemovePowerInstructionsCommandExecuted()
        {
            _activePowerMode = PowerMode.Off;
            ProgrammingHelper.UpdatePowerInstructions(ActiveInputViewModel, _activePowerMode, SelectedLightheads, LightheadViewModels);
            OnPropertyChanged("ActivePowerMode");
        }

        public void RemoveTrafficAdvisorPatterns(Collection<byte> bitmap)
        {
            // For example, if two heads share bitmap index 5, index 5 is skipped entirely; a
            // unique index has its pattern cleared and grouped heads' off pattern updated.
            foreach (var bitmapIndex in bitmap)
            {
                IEnumerable<IOutputViewModel> lightheads = LightheadViewModels.Where(lightheadViewModel => lightheadViewModel.BitmapIndex == bitmapIndex);

                if (lightheads.Count() == 1) // only if the selection is a pattern only group
                {
                    lightheads.ElementAt(0).FlashPattern = null;
                    ProgrammingHelper.UpdateGroupedLightheadOffPattern(ActiveInputViewModel, lightheads.ElementAt(0), LightheadViewModels);
                }
            }
        }

        /// <summary>
        /// Loads a new lightbar over the current one and moves existing instructions onto it. On
        /// instructions and pattern masks for heads that no longer exist are turned off, and
        /// instructions are re-addressed if the device id changed.
        /// </summary>
        private void ReplaceDefaultLightbarCommandExecuted()
        {
            XmlDocument xmlDoc = ImportLightBarXmlDocument();

            if (xmlDoc == null)
            {
                return;
            }

            DeviceInformation deviceInformation = GetLightbarDeviceInformation(xmlDoc);
            // For device id 18 the owner first loads its legacy default configuration from the
            // parsed device information.
            if (deviceInformation.DeviceId == 18)
            {
                _owner.LoadDefaultLegacyConfiguration(deviceInformation);
            }

            // Bitmap indexes and device id are snapshotted before import replaces them.
            List<byte> originalLightheads = LightheadViewModels.Select(lighthead => lighthead.BitmapIndex).ToList();
            byte originalLightbarDeviceId = _configuration.Controller.Lightbar.DeviceId;

            LoadImportedLightbar(xmlDoc);
            // Removes each new index once from the original list. For example, original [1,2,3,3]
            // and new [1,3] leave the missing list [2,3].
            foreach (byte lightheadBitmapIndex in LightheadViewModels.Select(lighthead => lighthead.BitmapIndex).ToList())
            {
                originalLightheads.Remove(lightheadBitmapIndex);
            }

            Collection<byte> missingLightheadCollection = new Collection<byte>(originalLightheads);

            // Move default state instructions to the default lightbar.

            // Update on instructions.
            foreach (CoreState state in _configuration.Controller.Inputs
                .Where(input => input.GetMacro() != Macro.CenterConsolePhotocell &&
                                input.GetMacro() != Macro.ExteriorLightsPhotocell)
                .SelectMany(input => input.States, (input, state) => new { input, state })
                .SelectMany(e => e.state.Instructions.OfType<OnInstruction>(), (e, instruction) => new { e, instruction })
                .Where(e => e.instruction.DeviceId == originalLightbarDeviceId)
                .Select(e => e.e.state)
                .Distinct()
                .ToList())
            {
                // The states are those of every input other than the two photocell macros that
                // hold an On instruction on the old device id. Distinct merges repeats, and ToList
                // completes the query before any state changes. On bits for the missing heads are
                // set off.
                state.UpdateOnInstruction(originalLightbarDeviceId, false, missingLightheadCollection);
                // Update pattern mask instructions.
                foreach (PatternMaskInstruction instruction in state.Instructions.OfType<PatternMaskInstruction>().Where(instruction => instruction.DeviceId == originalLightbarDeviceId).ToList())
                {
                    foreach (byte lightheadNumber in missingLightheadCollection)
                    {
                        // Each pattern mask instruction on the old device has every missing head
                        // turned off, keeping its pattern, phase, delay and duty cycle. The inner
                        // ToList takes the instructions before the loop changes the state.
                        state.UpdatePatternMaskInstruction(originalLightbarDeviceId, lightheadNumber,
                                                                    false, (FlashPatternId)instruction.Pattern, instruction.Phase, instruction.Delay, instruction.MaxOnTimeLowPowerDutyCycle);
                    }
                }
            }

            // Update all other default instructions.
            if (originalLightbarDeviceId != _configuration.Controller.Lightbar.DeviceId)
            {
                // Only when the new lightbar uses a different device id: every state holding any
                // instruction has the old id rewritten to the new one.
                foreach (CoreState state in _configuration.Controller.Inputs
                    .SelectMany(input => input.States, (input, state) => new { input, state })
                    .SelectMany(e => e.state.Instructions.OfType<InstructionBase>(), (e, instruction) => e.state)
                    .Distinct()
                    .ToList())
                {
                    state.UpdateInstructionsDeviceId(originalLightbarDeviceId, _configuration.Controller.Lightbar.DeviceId);
                }
            }

            // Re-parses so the view shows the moved instructions, then forces each lighthead to
            // refresh all its bindings.
            ParseInstructions();

            foreach (IOutputViewModel lighthead in LightheadViewModels)
            {
                ((LightheadViewModel)lighthead).ThrowAllOnPropertyChanged();
            }

            OnPropertyChanged("EnableBarPatterns");
            OnPropertyChanged("EnableCruise");
            OnPropertyChanged("EnablePatterns");
            OnPropertyChanged("EnablePower");
        }

        /// <summary>
        /// Keeps duplicate bitmap indexes in step by setting value on every other lighthead with
        /// the same index whose IsChecked differs from the source's. ToList takes a snapshot first,
        /// and heads already matching are skipped.
        /// </summary>
        private void SetSelectedDuplicateBitmapLights(IOutputViewModel iOutputViewModel, bool value)
        {
            foreach (IOutputViewModel outputViewModel in LightheadViewModels.ToList().Where(outputViewModel => ((outputViewModel.BitmapIndex == iOutputViewModel.BitmapIndex) && (outputViewModel.IsChecked != iOutputViewModel.IsChecked))))
            {
                outputViewModel.IsChecked = value;
            }
        }

        private void SimultaneousPhaseCommandExecuted()
        {
            ActivePhase = Phase.Simultaneous;
        }

        private void SynchDelayCommandExecuted()
        {
            ActiveDelay = Delay.Time0;
        }

        /// <summary>
        /// Each selected head receives the phase stored for its location and is updated on its own
        /// through a one-item collection. ActivePhase is then recomputed from the selection via the
        /// field.
        /// </summary>
        private void UpdateAlternatePhaseCommandExecuted()
        {
            foreach (IOutputViewModel lightbarViewModel in SelectedLightheads)
            {
                ObservableCollection<IOutputViewModel> selectLightbar = new ObservableCollection<IOutputViewModel> { lightbarViewModel };
                Phase phase = _configuration.Controller.Lightbar.GetPhaseByLocation(lightbarViewModel.BitmapIndex);
                ProgrammingHelper.UpdateFlashPatternInstructions(ActiveInputViewModel, _configuration.Controller.Lightbar.DeviceId, selectLightbar, phase);
            }

            ProgrammingHelper.UpdateActivePhase(ref _activePhase, SelectedLightheads);
            OnPropertyChanged("ActivePhase");
        }

        private void UpdateFlashPatternOverrideIsCheckedCommandExecuted()
        {
            // A three-state (null) value does nothing.
            if (!FlashPatternOverrideIsChecked.HasValue)
            {
                return;
            }

            foreach (IOutputViewModel outputViewModel in SelectedLightheads)
            {
                // The On instruction is written with the inverse of the check box. For example,
                // checked true writes false for that head's bitmap index, and the head's own flag
                // is set to true.
                ActiveInputViewModel.ActiveStateViewModel.State.UpdateOnInstruction(_configuration.Controller.Lightbar.DeviceId,
                                                                                    !FlashPatternOverrideIsChecked.Value,
                                                                                    new Collection<byte>() { outputViewModel.BitmapIndex } );
                outputViewModel.FlashPatternOverrideIsChecked = FlashPatternOverrideIsChecked.HasValue && FlashPatternOverrideIsChecked.Value;
            }
        }

        /// <summary>
        /// Same per-index rule as RemoveTrafficAdvisorPatterns, but assigns taPattern instead of
        /// null. It then raises the enable flags.
        /// </summary>
        public void UpdateOffPatternsFromTrafficAdvisor(Collection<byte> bitmap, TAFlashPattern taPattern)
        {
            foreach (var bitmapIndex in bitmap)
            {
                IEnumerable<IOutputViewModel> lightheads = LightheadViewModels.Where(lightheadViewModel => lightheadViewModel.BitmapIndex == bitmapIndex);

                if (lightheads.Count() == 1) // only if the selection is a pattern only group
                {
                    lightheads.ElementAt(0).FlashPattern = taPattern;
                    ProgrammingHelper.UpdateGroupedLightheadOffPattern(ActiveInputViewModel, lightheads.ElementAt(0), LightheadViewModels);
                }
            }

            OnPropertyChanged("EnableBarPatterns");
            OnPropertyChanged("EnableCruise");
            OnPropertyChanged("EnablePatterns");
            OnPropertyChanged("EnablePower");
        }

        /// <summary>
        /// Unchecks other selected lightheads in the same lighting group as the newly selected one;
        /// group -1 is excluded. ToList takes a snapshot so the loop is unaffected if
        /// SelectedLightheads changes while heads are unchecked.
        /// </summary>
        private void UpdateSelectedGroupedLights(LightheadViewModel selectedLightViewModel)
        {
            foreach (LightheadViewModel lightViewModel in SelectedLightheads.OfType<LightheadViewModel>().ToList().
                Where(lightViewModel =>  (lightViewModel.LightingGroup == selectedLightViewModel.LightingGroup) && 
                                         (lightViewModel.BitmapIndex != selectedLightViewModel.BitmapIndex) &&
                                         !(lightViewModel.LightingGroup == -1)))
            {
                lightViewModel.IsChecked = false;
            }
        }

        /// <summary>
        /// Mirrors UpdateAlternatePhaseCommandExecuted with the delay stored for each head's
        /// location, then recomputes ActiveDelay from the selection.
        /// </summary>
        private void UpdateUnsynchDelayCommandExecuted()
        {
            foreach (IOutputViewModel lightbarViewModel in SelectedLightheads)
            {
                ObservableCollection<IOutputViewModel> selectLightbar = new ObservableCollection<IOutputViewModel>() { lightbarViewModel };
                Delay delay = _configuration.Controller.Lightbar.GetDelayByLocation(lightbarViewModel.BitmapIndex);
                ProgrammingHelper.UpdateFlashPatternInstructions(ActiveInputViewModel, _configuration.Controller.Lightbar.DeviceId, selectLightbar, delay);
            }

            ProgrammingHelper.UpdateActiveDelay(ref _activeDelay, SelectedLightheads);
            OnPropertyChanged("ActiveDelay");
        }
        #endregion // Member Functions

        #region Disposable

        protected override void Dispose(bool disposing)
        {
            // _disposed makes a second call skip the cleanup; base.Dispose is still called every
            // time.
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_owner != null)
                    {
                        _owner.PropertyChanged -= owner_PropertyChanged;
                    }

                    // Unhooks each lighthead's selection event before dropping the list; the cast
                    // requires LightheadViewModel entries.
                    if (_lightheadViewModels != null)
                    {
                        foreach (IOutputViewModel lightheadViewModel in LightheadViewModels)
                        {
                            ((LightheadViewModel)lightheadViewModel).LightheadSelectedEvent -= LightheadViewModel_LightheadSelectedEvent;
                        }

                        _lightheadViewModels = null;
                    }
                }

                _disposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion

        #region IControlManager Members

        public void PreviewMouseLeftButtonDown(object sender)
        {
        }

        public void PreviewMouseLeftButtonUp(object sender)
        {
            // A null sender means the release did not hit a lighthead, so every lighthead is
            // unchecked.
            if (sender == null)
            {
                foreach (IOutputViewModel lightheadViewModel in LightheadViewModels)
                {
                    ((LightheadViewModel)lightheadViewModel).IsChecked = false;
                }
            }
        }

        public void SetSelected(object sender, bool value)
        {
            if (!value)
            {
                // A deselect request is ignored while either Ctrl key is held, which keeps the
                // current selection during Ctrl-click.
                if (Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                {
                    return;
                }
            }

            LightheadViewModel lightOutput = sender as LightheadViewModel;
            if (lightOutput != null)
            {
                // Heads with bitmap index 255 and disabled heads, such as locked traffic advisor
                // heads, cannot change selection.
                if (lightOutput.BitmapIndex == byte.MaxValue) return;
                if (!lightOutput.IsEnabled) return;
                lightOutput.IsChecked = value;
            }
            else if (sender == null)
            {
                // A null sender applies the value to every eligible head, with the same skips as
                // the single-head case.
                foreach (LightheadViewModel lightheadViewModel in LightheadViewModels)
                {
                    if (lightheadViewModel.BitmapIndex == byte.MaxValue) continue;
                    if (!lightheadViewModel.IsEnabled) continue;
                    lightheadViewModel.IsChecked = value;
                }
            }
        }

        #endregion

        #region Events
        /// <summary>
        /// Runs when a lighthead's selection changes. It updates SelectedLightheads and duplicate
        /// heads, and in the pattern view unchecks group mates on selection. It then recomputes
        /// every displayed value from the new selection.
        /// </summary>
        private void LightheadViewModel_LightheadSelectedEvent(object sender, LightheadSelectedEventArgs e)
        {
            if (e.LightheadViewModel.IsChecked)
            {
                SelectedLightheads.Add(e.LightheadViewModel);
                // Iterate through LightbarViewModels (i.e., the lightbar) and select or deselect duplicates.
                SetSelectedDuplicateBitmapLights(e.LightheadViewModel, true);
                if ((e.LightheadViewModel.LightingGroup != -1) && (ViewMode == ProgrammingViewMode.Pattern))
                {
                    // If the selected light head is part of a lightbar light group, deselect all other members of the light group
                    // if the other members are not already clicked.
                    UpdateSelectedGroupedLights(e.LightheadViewModel);
                }
            }
            else
            {
                SelectedLightheads.Remove(e.LightheadViewModel);
                // Iterate through LightbarViewModels (i.e., the lightbar) and select or deselect duplicates.
                SetSelectedDuplicateBitmapLights(e.LightheadViewModel, false);
            }

            OnPropertyChanged("ControlsEnabled");
            OnPropertyChanged("FindOutputReferencesEnabled");

            // The active values are written into the backing fields by ref instead of through the
            // setters. Reflecting the selection therefore never rewrites any instructions.
            switch (PatternMode)
            {
                case PatternMode.BarPattern:
                    ProgrammingHelper.UpdateActiveBarPatternComboBox(ref _activeBarPattern, SelectedLightheads, AvailableBarPatterns);
                    OnPropertyChanged("ActiveBarPattern");
                    break;
                case PatternMode.Normal :
                    // The pattern is matched against the filtered view, so patterns hidden for
                    // this device id are not offered.
                    ProgrammingHelper.UpdateActiveFlashPattern(ref _activeFlashPattern, SelectedLightheads, AvailableFlashPatterns.OfType<CoreFlashPattern>());
                    OnPropertyChanged("ActiveFlashPattern");
                    break;
            }

            ProgrammingHelper.UpdateActivePhase(ref _activePhase, SelectedLightheads);
            OnPropertyChanged("ActivePhase");
            ProgrammingHelper.UpdateActiveDelay(ref _activeDelay, SelectedLightheads);
            OnPropertyChanged("ActiveDelay");
            ProgrammingHelper.UpdateActiveCruiseMode(ref _activeCruiseMode, SelectedLightheads);
            OnPropertyChanged("ActiveCruiseMode");
            ProgrammingHelper.UpdateActivePowerMode(ref _activePowerMode, SelectedLightheads);
            ProgrammingHelper.UpdatePatternOverrideCheckBoxState(ActiveInputViewModel, ref _flashPatternOverrideIsChecked, SelectedLightheads);
            OnPropertyChanged("ActivePowerMode");
            OnPropertyChanged("EnableBarPatterns");
            OnPropertyChanged("EnableCruise");
            OnPropertyChanged("EnablePatterns");
            OnPropertyChanged("EnablePower");
            OnPropertyChanged("EnablePhaseDelayControls");
            OnPropertyChanged("FlashPatternOverrideIsChecked");
        }

        private void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the owner's active input change is handled. It relays the notification, clears
            // the selection, parses the new input's instructions into the lightheads and refreshes
            // the default image.
            switch (e.PropertyName)
            {
                case "ActiveInputViewModel":
                    OnPropertyChanged("ActiveInputViewModel");
                    ProgrammingHelper.ClearSelectedIOutputs(SelectedLightheads, LightheadViewModels);
                    ParseInstructions();
                    OnPropertyChanged("DefaultImagePath");
                    break;
            }
        }

        #endregion // Events
    }
}
