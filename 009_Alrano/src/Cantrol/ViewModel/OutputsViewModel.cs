/*
 * Builds one OutputViewModel per controller output and drives the output-programming panel from
 * the user's selection of those outputs. Checking or unchecking an output updates SelectedOutputs,
 * and the Active* values are then recomputed from the new selection. Setting an Active* property
 * goes the other way: ProgrammingHelper writes the value into the instructions of the owner's
 * active input and state for every selected output. When the owner's ActiveInputViewModel changes,
 * the selection is cleared and the instructions are parsed back into the output view models. The
 * class also shows the outputs as sorted, per-connector views and manages the single
 * update-control-head TA display instruction and its rules through a modal rules window.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Alrano.Cantrol.Enums;
using Alrano.Cantrol.Interfaces;
using Alrano.Cantrol.Model;
using Alrano.Cantrol.Properties;
using Alrano.Cantrol.View;
using Alrano.Controllers;
using Alrano.Core.ViewModel;
using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Alrano.IO.Output;
using Alrano.WPF;

namespace Alrano.Cantrol.ViewModel
{
    /// <summary>
    /// Implements IRuleViewModel, and the rules window opened for the update-control-head
    /// instruction uses this object as its DataContext, so that window binds to the
    /// RulesWindowViewModel property.
    /// </summary>
    public class OutputsViewModel : ViewModelBase, IRuleViewModel
    {
        #region Fields

        /// <summary>
        /// Taken from the owner in the constructor. It supplies the controller's outputs and arm
        /// identifier and is passed into pattern updates and rule editors.
        /// </summary>
        private readonly CantrolConfiguration _configuration;
        /// <summary>
        /// Set by Dispose, so handlers are detached only on the first call.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Supplies ActiveInputViewModel and the reference search. Its PropertyChanged subscription
        /// is added in the constructor and removed in Dispose.
        /// </summary>
        private ProgramViewModel _owner;
        /// <summary>
        /// These Active* fields summarize the current selection. Several are passed by ref into
        /// ProgrammingHelper, which can rewrite them, so they may change without their own setter
        /// running.
        /// </summary>
        private CruiseMode _activeCruiseMode;
        private Delay _activeDelay = Delay.None;
        private CoreFlashPattern _activeFlashPattern;
        private OutputType _activeOutputType;
        private Phase _activePhase;
        private PowerMode _activePowerMode;
        private ICommand _changeOutputViewCommand;
        private ICommand _deselectAllCommand;
        private ICommand _editCruiseRuleCommand;
        private ICommand _editPatternRuleCommand;
        private ICommand _editPowerRuleCommand;
        private ICommand _editUpdateControlHeadRuleCommand;
        private ICommand _findOutputReferencesCommand;
        /// <summary>
        /// Three-valued, where null is the indeterminate state. Pattern updates treat null as
        /// false.
        /// </summary>
        private bool? _flashPatternOverrideIsChecked;
        /// <summary>
        /// Starts true to match the initial null value of the override field.
        /// </summary>
        private bool _flashPatternOverrideCheckBoxIsThreeState = true;
        /// <summary>
        /// These two flags are cached and refreshed by ParseUpdateControlHeadInstructions.
        /// </summary>
        private bool _hasUpdateControlHeadInstruction;
        private bool _hasUpdateControlHeadRule;
        /// <summary>
        /// These four views are built lazily on first access by the InitializeJ*Outputs methods.
        /// </summary>
        private ICollectionView _j1Outputs;
        private ICollectionView _j10Outputs;
        private ICollectionView _j2Outputs;
        private ICollectionView _j4Outputs;
        private ObservableCollection<IOutputViewModel> _outputViewModels;
        private ICommand _removeCruiseInstructionsCommand;
        private ICommand _removeFlashPatternCommand;
        private ICommand _removePowerInstructionsCommand;
        /// <summary>
        /// Kept in step with each output's IsChecked by OutputViewModel_OutputSelectedEvent.
        /// </summary>
        private ObservableCollection<IOutputViewModel> _selectedOutputs;
        private Visibility _updateControlHeadVisibility;
        private ICommand _updateFlashPatternOverrideIsCheckedCommand;
        /// <summary>
        /// Starts in Pattern mode. _updateControlHeadVisibility starts at Visibility.Visible, the
        /// enum default, which agrees with Pattern mode.
        /// </summary>
        private ProgrammingViewMode _viewMode = ProgrammingViewMode.Pattern;

        #endregion //Fields

        #region Constructors

        #region OutputsViewModel(owner)

        /// <summary>
        /// Initializes a new instance of the OutputsViewModel class.
        /// </summary>
        /// <param name="owner">The <see cref="ProgramViewModel"/> that owns this instance.</param>
        /// <exception cref="ArgumentNullException">Thrown when <paramref name="owner"/> is null.</exception>
        public OutputsViewModel(ProgramViewModel owner)
        {
            // The exception carries the parameter name from the string resources.
            if (owner == null)
                throw new ArgumentNullException(Strings.OwnerParameter);

            _owner = owner;
            // Subscribing here means any later change of the owner's active input triggers a
            // selection reset and a reparse.
            _owner.PropertyChanged += owner_PropertyChanged;

            // This must come before InitializeOutputViewModels, which reads
            // _configuration.Controller.Outputs.
            _configuration = owner.Configuration;

            InitializeOutputViewModels();
            // The selection is empty at this point, so bindings read both flags as false.
            OnPropertyChanged("ControlsEnabled");
            OnPropertyChanged("FindOutputReferencesEnabled");
        }

        #endregion //OutputsViewModel(owner)

        #endregion //Constructors

        #region Properties

        #region Public

        /// <summary>
        /// Non-null only while EditUpdateControlHeadRuleCommandExecuted has the rules dialog open.
        /// It is an auto-property without change notification, so it has to be assigned before the
        /// window is shown.
        /// </summary>
        public RulesWindowViewModel RulesWindowViewModel { get; set; }

        #region ActiveCruiseMode

        /// <summary>
        /// The equality guard keeps a re-asserted value from rewriting instructions. The
        /// instructions are updated before the field is stored.
        /// </summary>
        public CruiseMode ActiveCruiseMode
        {
            get { return _activeCruiseMode; }
            set
            {
                if (value == _activeCruiseMode)
                    return;

                // Applies the mode to the selected outputs in the active input's instructions.
                ProgrammingHelper.UpdateCruiseInstructions(ActiveInputViewModel, value, SelectedOutputs, OutputViewModels);

                _activeCruiseMode = value;
                OnPropertyChanged("ActiveCruiseMode");
            }
        }

        #endregion //ActiveCruiseMode

        #region ActiveDelay

        /// <summary>
        /// The new delay is passed by ref, so ProgrammingHelper may adjust it before it is stored.
        /// Phase and output type are also passed by ref, with PatternChangeType.Delay marking which
        /// value changed.
        /// </summary>
        public Delay ActiveDelay
        {
            get
            { return _activeDelay; }
            set
            {
                if (value == _activeDelay)
                    return;

                // A null override state counts as false here.
                ProgrammingHelper.UpdatePatternInstructions(_configuration, ActiveInputViewModel, SelectedOutputs, OutputViewModels,
                                                            ActiveFlashPattern, ref _activePhase, ref value, ref _activeOutputType,
                                                            PatternChangeType.Delay,
                                                            FlashPatternOverrideIsChecked != null && FlashPatternOverrideIsChecked.Value);
                _activeDelay = value;
                OnPropertyChanged("ActiveDelay");
            }
        }

        #endregion //ActiveDelay

        #region ActiveFlashPattern

        /// <summary>
        /// This setter has no equality guard, so choosing the same pattern again still rewrites the
        /// instructions of the selected outputs.
        /// </summary>
        public CoreFlashPattern ActiveFlashPattern
        {
            get { return _activeFlashPattern; }
            set
            {
                // The helper can rewrite phase, delay and output type through their refs. That is
                // why ActiveDelay and ActivePhase are raised below.
                ProgrammingHelper.UpdatePatternInstructions(_configuration, ActiveInputViewModel, SelectedOutputs, OutputViewModels,
                                                            value, ref _activePhase, ref _activeDelay,
                                                            ref _activeOutputType, PatternChangeType.Pattern,
                                                            FlashPatternOverrideIsChecked != null && FlashPatternOverrideIsChecked.Value);
                _activeFlashPattern = value;
                OnPropertyChanged("ActiveFlashPattern");
                OnPropertyChanged("ActiveDelay");
                OnPropertyChanged("ActivePhase");
                // This writes the override field directly rather than through its setter, so
                // FlashPatternOverrideCheckBoxIsThreeState is not recomputed here.
                ProgrammingHelper.UpdatePatternOverrideCheckBoxState(ActiveInputViewModel, ref _flashPatternOverrideIsChecked,
                                                                     SelectedOutputs);
                OnPropertyChanged("FlashPatternOverrideIsChecked");
            }
        }

        #endregion ActiveFlashPattern

        #region ActiveInputViewModel

        /// <summary>
        /// Read through the owner on every access, with no local copy. TAOutputsEnabled and the
        /// update-control-head methods dereference it without a null check, so they assume an
        /// active input exists.
        /// </summary>
        public InputViewModel ActiveInputViewModel
        {
            get { return _owner.ActiveInputViewModel; }
        }

        #endregion //ActiveInputViewModel

        #region ActiveOutputType

        /// <summary>
        /// There is no equality guard, so each assignment passes through ProgrammingHelper with
        /// PatternChangeType.OutputType.
        /// </summary>
        public OutputType ActiveOutputType
        {
            get { return _activeOutputType; }
            set
            {
                ProgrammingHelper.UpdatePatternInstructions(_configuration, ActiveInputViewModel, SelectedOutputs, OutputViewModels,
                                                            ActiveFlashPattern,
                                                            ref _activePhase, ref _activeDelay,
                                                            ref value, PatternChangeType.OutputType,
                                                            FlashPatternOverrideIsChecked != null && FlashPatternOverrideIsChecked.Value);
                _activeOutputType = value;
                OnPropertyChanged("ActiveOutputType");
            }
        }

        #endregion //ActiveOutputType

        #region ActivePhase

        /// <summary>
        /// The change is ignored when the value is unchanged. Otherwise it is written with
        /// PatternChangeType.Phase, passing the new phase by ref so the helper can adjust it before
        /// it is stored.
        /// </summary>
        public Phase ActivePhase
        {
            get
            { return _activePhase; }
            set
            {
                if (value == _activePhase)
                    return;

                ProgrammingHelper.UpdatePatternInstructions(_configuration, ActiveInputViewModel, SelectedOutputs, OutputViewModels,
                                                            ActiveFlashPattern, ref value, ref _activeDelay,
                                                            ref _activeOutputType, PatternChangeType.Phase,
                                                            FlashPatternOverrideIsChecked != null && FlashPatternOverrideIsChecked.Value);
                _activePhase = value;
                OnPropertyChanged("ActivePhase");
            }
        }

        #endregion //ActivePhase

        #region ActivePowerMode

        /// <summary>
        /// Works like ActiveCruiseMode: if the value changed, it is written to the instructions
        /// first and then stored.
        /// </summary>
        public PowerMode ActivePowerMode
        {
            get { return _activePowerMode; }
            set
            {
                if (value == _activePowerMode)
                    return;

                ProgrammingHelper.UpdatePowerInstructions(ActiveInputViewModel, value, SelectedOutputs, OutputViewModels);

                _activePowerMode = value;
                OnPropertyChanged("ActivePowerMode");
            }
        }

        #endregion //ActivePowerMode

        #region AvailableFlashPatterns

        /// <summary>
        /// Static, so every instance exposes the same collection from PatternReader. The selection
        /// handler uses it to resolve the active pattern.
        /// </summary>
        public static Collection<CoreFlashPattern> AvailableFlashPatterns
        {
            get { return PatternReader.FlashPatterns; }
        }

        #endregion //AvailableFlashPatterns

        #region ChangeOutputViewCommand

        /// <summary>
        /// Clears the selection when the user switches output views, which is the same action as
        /// DeselectAllCommand. Like the other commands here, it is created on first access and then
        /// reused.
        /// </summary>
        public ICommand ChangeOutputViewCommand
        {
            get
            {
                if (_changeOutputViewCommand == null)
                {
                    _changeOutputViewCommand = new RelayCommand(param =>
                    {
                        ProgrammingHelper.ClearSelectedIOutputs(SelectedOutputs, OutputViewModels);
                    });
                }

                return _changeOutputViewCommand;
            }
        }

        #endregion //ChangeOutputViewCommand

        #region ControlsEnabled

        /// <summary>
        /// True only when at least one output is selected. It is raised by hand from the
        /// constructor and the selection handler, because nothing else notifies it.
        /// </summary>
        public bool ControlsEnabled
        {
            get
            {
                if (SelectedOutputs == null)
                    return false;

                return SelectedOutputs.Count > 0;
            }
        }

        #endregion //ControlsEnabled

        #region DeselectAllCommand

        public ICommand DeselectAllCommand
        {
            get
            {
                if (_deselectAllCommand == null)
                {
                    _deselectAllCommand = new RelayCommand(param =>
                    {
                        ProgrammingHelper.ClearSelectedIOutputs(SelectedOutputs, OutputViewModels);
                    });
                }

                return _deselectAllCommand;
            }
        }

        #endregion //DeselectAllCommand

        #region Edit Cruise Rule Command
        /// <summary>
        /// Delegates to ProgrammingHelper and passes this instance as the rule host, along with the
        /// active input, the outputs and the selection.
        /// </summary>
        public ICommand EditCruiseRuleCommand
        {
            get
            {
                if (_editCruiseRuleCommand == null)
                {
                    _editCruiseRuleCommand = new RelayCommand(
                        param => ProgrammingHelper.EditCruiseRuleCommandExecuted(param, ActiveInputViewModel, OutputViewModels, _configuration, this, SelectedOutputs),
                        param => ProgrammingHelper.EditCruiseRuleCommandCanExecute(param));
                }

                return _editCruiseRuleCommand;
            }
        }
        #endregion Edit Cruise Rule Command

        #region Edit Pattern Rule Command
        public ICommand EditPatternRuleCommand
        {
            get
            {
                if (_editPatternRuleCommand == null)
                {
                    _editPatternRuleCommand = new RelayCommand(
                        param => ProgrammingHelper.EditPatternRuleCommandExecuted(param, ActiveInputViewModel, OutputViewModels, _configuration, this, SelectedOutputs),
                        param => ProgrammingHelper.EditPatternRuleCommandCanExecute(param));
                }

                return _editPatternRuleCommand;
            }
        }
        #endregion Edit Pattern Rule Command

        #region EditPowerRuleCommand
        public ICommand EditPowerRuleCommand
        {
            get
            {
                if (_editPowerRuleCommand == null)
                {
                    _editPowerRuleCommand = new RelayCommand(
                        param => ProgrammingHelper.EditPowerRuleCommandExecuted(param, ActiveInputViewModel, OutputViewModels, _configuration, this, SelectedOutputs),
                        param => ProgrammingHelper.EditPowerRuleCommandCanExecute(param));
                }

                return _editPowerRuleCommand;
            }
        }
        #endregion Edit Power Rule Command

        #region EditUpdateControlHeadRuleCommand

        /// <summary>
        /// Can run only while the state holds an update-control-head instruction, as cached in
        /// HasUpdateControlHeadInstruction.
        /// </summary>
        public ICommand EditUpdateControlHeadRuleCommand
        {
            get
            {
                if (_editUpdateControlHeadRuleCommand == null)
                {
                    _editUpdateControlHeadRuleCommand = new RelayCommand(
                        param => EditUpdateControlHeadRuleCommandExecuted(param),
                        param => EditUpdateControlHeadRuleCommandCanExecute());
                }

                return _editUpdateControlHeadRuleCommand;
            }
        }

        #endregion //EditUpdateControlHeadRuleCommand

        #region FindOutputReferencesCommand

        /// <summary>
        /// This command has no CanExecute. It reads SelectedOutputs[0], so it needs a non-empty
        /// selection, and the view's enablement comes from FindOutputReferencesEnabled.
        /// </summary>
        public ICommand FindOutputReferencesCommand
        {
            get
            {
                if (_findOutputReferencesCommand == null)
                {
                    _findOutputReferencesCommand = new RelayCommand(param =>
                    {
                        _owner.FindOutputReferencesCommandExecuted(SelectedOutputs[0].DeviceId, SelectedOutputs[0].BitmapIndex);
                    });
                }

                return _findOutputReferencesCommand;
            }
        }

        #endregion //FindOutputReferencesCommand

        #region FindOutputReferencesEnabled

        /// <summary>
        /// True only when exactly one output is selected. For example, with two outputs checked it
        /// returns false.
        /// </summary>
        public bool FindOutputReferencesEnabled
        {
            get
            {
                if (SelectedOutputs == null)
                    return false;

                return SelectedOutputs.Count == 1;
            }
        }

        #endregion //FindOutputReferencesEnabled

        #region FlashPatternOverrideIsChecked

        public bool? FlashPatternOverrideIsChecked
        {
            get { return _flashPatternOverrideIsChecked; }
            set
            {
                // The checkbox is three-state only while the value is null. For example, a mixed
                // selection gives null and three states, and after the user picks true,
                // IsThreeState turns false so clicks cycle only true and false.
                FlashPatternOverrideCheckBoxIsThreeState = (value == null);
                _flashPatternOverrideIsChecked = value;
                OnPropertyChanged("FlashPatternOverrideIsChecked");
            }
        }

        /// <summary>
        /// Its setter is private, so it changes only through the FlashPatternOverrideIsChecked
        /// setter.
        /// </summary>
        public bool FlashPatternOverrideCheckBoxIsThreeState
        {
            get { return _flashPatternOverrideCheckBoxIsThreeState; }
            private set
            {
                _flashPatternOverrideCheckBoxIsThreeState = value;
                OnPropertyChanged("FlashPatternOverrideCheckBoxIsThreeState");
            }
        }

        #endregion //FlashPatternOverrideIsChecked

        #region HasUpdateControlHeadInstruction

        /// <summary>
        /// Unlike a plain flag, assigning this property adds or removes the instruction in the
        /// active state before storing the value.
        /// </summary>
        public bool HasUpdateControlHeadInstruction
        {
            get { return _hasUpdateControlHeadInstruction; }
            set
            {
                if (value == _hasUpdateControlHeadInstruction)
                    return;

                UpdateHasControlHeadInstruction(value);

                _hasUpdateControlHeadInstruction = value;
                OnPropertyChanged("HasUpdateControlHeadInstruction");
            }
        }

        #endregion //HasUpdateControlHeadInstruction

        #region HasUpdateControlHeadRule

        /// <summary>
        /// Its setter only stores the value and notifies. The rule flag is otherwise derived from
        /// the state by ParseUpdateControlHeadInstructions.
        /// </summary>
        public bool HasUpdateControlHeadRule
        {
            get { return _hasUpdateControlHeadRule; }
            set
            {
                if (value == _hasUpdateControlHeadRule)
                    return;

                _hasUpdateControlHeadRule = value;
                OnPropertyChanged("HasUpdateControlHeadRule");
            }
        }

        #endregion //HasUpdateControlHeadRule

        #region J1Outputs

        /// <summary>
        /// Built on first read, and the same view is returned afterwards.
        /// </summary>
        public ICollectionView J1Outputs
        {
            get
            {
                if (_j1Outputs == null)
                    _j1Outputs = InitializeJ1Outputs();

                return _j1Outputs;
            }
        }

        #endregion //J1Outputs

        #region J1OutputsVisibility

        /// <summary>
        /// Visible only for the Legacy and NoFlashPattern arm identifiers. It is computed on every
        /// read and raises no change notification.
        /// </summary>
        public Visibility J1OutputsVisibility
        {
            get { return _configuration.Controller.ArmIdentifier == ArmIdentifier.Legacy ||
                _configuration.Controller.ArmIdentifier == ArmIdentifier.NoFlashPattern ?
                Visibility.Visible :
                Visibility.Collapsed; }
        }

        #endregion //J1OutputsVisibility

        #region J10Outputs

        public ICollectionView J10Outputs
        {
            get
            {
                if (_j10Outputs == null)
                    _j10Outputs = InitializeJ10Outputs();

                return _j10Outputs;
            }
        }

        #endregion //J10Outputs

        #region J10OutputsVisibility

        /// <summary>
        /// Collapsed only for the NoTrafficAdvisor arm identifier and visible for every other one.
        /// </summary>
        public Visibility J10OutputsVisibility
        {
            get { return _configuration.Controller.ArmIdentifier == ArmIdentifier.NoTrafficAdvisor ? 
                Visibility.Collapsed : 
                Visibility.Visible; }
        }

        #endregion //J10OutputsVisibility

        #region J2Outputs

        public ICollectionView J2Outputs
        {
            get
            {
                if (_j2Outputs == null)
                    _j2Outputs = InitializeJ2Outputs();

                return _j2Outputs;
            }
        }

        #endregion //J2Outputs

        #region J2OutputsVisibility

        /// <summary>
        /// Uses the same rule as J1OutputsVisibility: visible for Legacy or NoFlashPattern.
        /// </summary>
        public Visibility J2OutputsVisibility
        {
            get { return _configuration.Controller.ArmIdentifier == ArmIdentifier.Legacy ||
                _configuration.Controller.ArmIdentifier == ArmIdentifier.NoFlashPattern ?
                Visibility.Visible :
                Visibility.Collapsed; }
        }

        #endregion //J2OutputsVisibility

        #region J4Outputs

        public ICollectionView J4Outputs
        {
            get
            {
                if (_j4Outputs == null)
                    _j4Outputs = InitializeJ4Outputs();

                return _j4Outputs;
            }
        }

        #endregion //J4Outputs

        #region OutputViewModels

        /// <summary>
        /// Creates an empty collection if the field is null, which is also the case after Dispose.
        /// </summary>
        public ObservableCollection<IOutputViewModel> OutputViewModels
        {
            get
            {
                if (_outputViewModels == null)
                    _outputViewModels = new ObservableCollection<IOutputViewModel>();

                return _outputViewModels;
            }
        }

        #endregion //OutputViewModels

        #region RemoveCruiseInstructionCommand

        /// <summary>
        /// Enabled only when something is selected.
        /// </summary>
        public ICommand RemoveCruiseInstructionsCommand
        {
            get
            {
                if (_removeCruiseInstructionsCommand == null)
                {
                    _removeCruiseInstructionsCommand = new RelayCommand(
                        param => RemoveCruiseInstructionsCommandExecuted(),
                        param => RemoveCruiseInstructionsCommandCanExecute());
                }

                return _removeCruiseInstructionsCommand;
            }
        }

        #endregion //RemoveCruiseInstructionCommand

        #region RemoveFlashPatternCommand

        /// <summary>
        /// This command has no CanExecute.
        /// </summary>
        public ICommand RemoveFlashPatternCommand
        {
            get
            {
                if (_removeFlashPatternCommand == null)
                {
                    _removeFlashPatternCommand = new RelayCommand(param =>
                    {
                        RemoveFlashPatternCommandExecuted();
                    });
                }

                return _removeFlashPatternCommand;
            }
        }

        #endregion //RemoveFlashPatternCommand

        #region RemovePowerInstructionsCommand

        public ICommand RemovePowerInstructionsCommand
        {
            get
            {
                if (_removePowerInstructionsCommand == null)
                {
                    _removePowerInstructionsCommand = new RelayCommand(
                        parm => RemovePowerInstructionsCommandExecuted(),
                        param => RemovePowerInstructionsCommandCanExecute());
                }

                return _removePowerInstructionsCommand;
            }
        }

        #endregion //RemovePowerInstructionsCommand

        #region SelectedOutputs

        /// <summary>
        /// Never returns null, because an empty collection is created on first access.
        /// </summary>
        public ObservableCollection<IOutputViewModel> SelectedOutputs
        {
            get
            {
                if (_selectedOutputs == null)
                    _selectedOutputs = new ObservableCollection<IOutputViewModel>();

                return _selectedOutputs;
            }
        }

        #endregion //SelectedOutputs

        #region TAOutputsEnabled

        /// <summary>
        /// Asks the active state whether it has a single-byte pattern instruction for the TA device
        /// id over the listed output numbers, and returns the negation. It is raised at the end of
        /// ParseInstructions.
        /// </summary>
        public bool TAOutputsEnabled
        {
            get { return !ActiveInputViewModel.ActiveStateViewModel.State
                .HasSingleBytePatternInstruction((byte)SpecialDeviceId.Ta, new Collection<byte> 
                    { (byte)0, (byte)1, (byte)2, (byte)3, (byte)4, (byte)5, (byte)6, (byte)7 }); }
        }

        #endregion //TAOutputsEnabled

        #region UpdateControlHeadVisibility

        /// <summary>
        /// Driven by ViewMode. Notification fires only on a real change.
        /// </summary>
        public Visibility UpdateControlHeadVisibility
        {
            get { return _updateControlHeadVisibility; }
            set
            {
                if (value == _updateControlHeadVisibility)
                    return;

                _updateControlHeadVisibility = value;
                OnPropertyChanged("UpdateControlHeadVisibility");
            }
        }

        #endregion //UpdateControlHeadVisibility

        #region UpdateFlashPatternOverrideIsCheckedCommand

        /// <summary>
        /// Runs after the user toggles the override checkbox and writes the new value into the
        /// selected outputs' instructions.
        /// </summary>
        public ICommand UpdateFlashPatternOverrideIsCheckedCommand
        {
            get
            {
                if (_updateFlashPatternOverrideIsCheckedCommand == null)
                {
                    _updateFlashPatternOverrideIsCheckedCommand = new RelayCommand(param =>
                    {
                        UpdateFlashPatternOverrideIsCheckedCommandExecuted();
                    });
                }

                return _updateFlashPatternOverrideIsCheckedCommand;
            }
        }

        #endregion //UpdateFlashPatternOverrideIsCheckedCommand

        #region ViewMode

        /// <summary>
        /// The selection is cleared before the mode changes, so outputs chosen in one mode are not
        /// edited in another. The control-head section is shown only in Pattern mode.
        /// </summary>
        public ProgrammingViewMode ViewMode
        {
            get { return _viewMode; }
            set
            {
                if (value == _viewMode)
                    return;

                ProgrammingHelper.ClearSelectedIOutputs(SelectedOutputs, OutputViewModels);

                _viewMode = value;
                OnPropertyChanged("ViewMode");

                UpdateControlHeadVisibility = _viewMode == ProgrammingViewMode.Pattern
                                                    ? Visibility.Visible
                                                    : Visibility.Collapsed;
            }
        }

        #endregion //ViewMode

        #endregion //Public

        #region Private

        private void UpdateOnOffProperties(BitArray onMask, BitArray offMask)
        {
            foreach (OutputViewModel avm in OutputViewModels.OfType<OutputViewModel>())
            {
            }
        }

        #endregion //Private

        #endregion //Properties

        #region Methods

        #region Private

        /// <summary>
        /// Returns an index only when exactly one update-control-head TaDisplayInstruction exists.
        /// With zero or two or more matches it returns -1.
        /// </summary>
        int GetUpdateControlHeadInstructionIndex()
        {
            IEnumerable<TaDisplayInstruction> instructions = ActiveInputViewModel.ActiveStateViewModel.Instructions.
                OfType<TaDisplayInstruction>().Where(instruction => instruction.Pattern.Equals((byte)TaDisplayPattern.UpdateControlHead));

            if (instructions.Count() == 1)
            {
                return ActiveInputViewModel.ActiveStateViewModel.Instructions.IndexOf(instructions.ElementAt(0));
            }

            return -1;
        }

        /// <summary>
        /// Mirrors the cached instruction flag, so the command stays disabled until the state holds
        /// the instruction.
        /// </summary>
        private bool EditUpdateControlHeadRuleCommandCanExecute()
        {
            if (!HasUpdateControlHeadInstruction)
                return false;

            return true;
        }

        /// <summary>
        /// Opens the rules dialog for the update-control-head instruction and writes the edited
        /// rules back in front of that instruction.
        /// </summary>
        private void EditUpdateControlHeadRuleCommandExecuted(object param)
        {
            int instructionIndex = GetUpdateControlHeadInstructionIndex();

            if (instructionIndex == -1)
                throw new ArgumentException(Strings.TaDisplayInstructionNotFoundErrorMessage);

            var rulesWindow = new RulesWindow
            {
                Owner = Application.Current.MainWindow,
                WindowStartupLocation = WindowStartupLocation.CenterOwner
            };

            // Hands the rule collection that RemoveRules returns for this index to the dialog as
            // its starting content.
            Collection<InstructionBase> instructions = ActiveInputViewModel.ActiveStateViewModel.State.RemoveRules(instructionIndex);

            RulesWindowViewModel = new RulesWindowViewModel(_configuration, instructions, "Update Control Head Display");
            // This is set after RulesWindowViewModel is assigned, so the dialog finds its data
            // when it binds.
            rulesWindow.DataContext = this;

            // ShowDialog won't return until the window is closed.
            rulesWindow.ShowDialog();

            // Reads the edited instructions back from the dialog's view model after the modal
            // window closes.
            Collection<InstructionBase> instructions2 = RulesWindowViewModel.GetInstructions(4);

            // The index is looked up again, because the instruction list may have changed while
            // rules were removed and the dialog was open.
            instructionIndex = GetUpdateControlHeadInstructionIndex();
            if (instructionIndex == -1)
                throw new ArgumentException(Strings.TaDisplayInstructionNotFoundErrorMessage);

            foreach (InstructionBase instruction in instructions2)
            {
                // Each rule is inserted at the instruction's current position, so the rules keep
                // their order and the instruction moves down. For example, with index 5 and two
                // rules, the rules land at 5 and 6 and the instruction at 7.
                ActiveInputViewModel.ActiveStateViewModel.Instructions.Insert(instructionIndex++, instruction);
            }

            // Cleared once the dialog is done. The reparse then recomputes
            // HasUpdateControlHeadRule from the state.
            RulesWindowViewModel = null;
            ParseUpdateControlHeadInstructions();
        }

        /// <summary>
        /// The outputs are wrapped in a new Collection before GetDefaultView is called. WPF keeps
        /// one default view per collection instance, so each connector view gets its own filter and
        /// sort instead of all four sharing one view. Items are sorted by ConnectorDesignator in
        /// ascending order.
        /// </summary>
        ICollectionView InitializeJ1Outputs()
        {
            ICollectionView cv = CollectionViewSource.GetDefaultView(new Collection<IOutputViewModel>(OutputViewModels));
            cv.SortDescriptions.Add(new SortDescription("ConnectorDesignator", ListSortDirection.Ascending));
            cv.Filter = J1Filter;
            return cv;
        }

        ICollectionView InitializeJ10Outputs()
        {
            ICollectionView cv = CollectionViewSource.GetDefaultView(new Collection<IOutputViewModel>(OutputViewModels));
            cv.SortDescriptions.Add(new SortDescription("ConnectorDesignator", ListSortDirection.Ascending));
            cv.Filter = J10Filter;
            return cv;
        }

        ICollectionView InitializeJ2Outputs()
        {
            ICollectionView cv = CollectionViewSource.GetDefaultView(new Collection<IOutputViewModel>(OutputViewModels));
            cv.SortDescriptions.Add(new SortDescription("ConnectorDesignator", ListSortDirection.Ascending));
            cv.Filter = J2Filter;
            return cv;
        }

        ICollectionView InitializeJ4Outputs()
        {
            ICollectionView cv = CollectionViewSource.GetDefaultView(new Collection<IOutputViewModel>(OutputViewModels));
            cv.SortDescriptions.Add(new SortDescription("ConnectorDesignator", ListSortDirection.Ascending));
            cv.Filter = J4Filter;
            return cv;
        }

        /// <summary>
        /// Creates one OutputViewModel per controller output and subscribes to its selection event,
        /// which Dispose later removes. The field is replaced outright, not cleared.
        /// </summary>
        void InitializeOutputViewModels()
        {
            _outputViewModels = new ObservableCollection<IOutputViewModel>();

            foreach (CoreOutput output in _configuration.Controller.Outputs)
            {
                var newVm = new OutputViewModel(output);
                newVm.OutputSelectedEvent += OutputViewModel_OutputSelectedEvent;
                _outputViewModels.Add(newVm);
            }

            OnPropertyChanged("OutputViewModels");
        }

        /// <summary>
        /// Rejects items that are not a concrete OutputViewModel, and any OutputViewModel on a
        /// connector other than J1. The J10, J2 and J4 filters apply the same test to their own
        /// connectors.
        /// </summary>
        bool J1Filter(object item)
        {
            var outputViewModel = item as OutputViewModel;

            if (outputViewModel == null)
                return false;

            if (outputViewModel.OwnerConnector != OutputConnector.J1)
                return false;

            return true;
        }

        bool J10Filter(object item)
        {
            var outputViewModel = item as OutputViewModel;

            if (outputViewModel == null)
                return false;

            if (outputViewModel.OwnerConnector != OutputConnector.J10)
                return false;

            return true;
        }

        bool J2Filter(object item)
        {
            var outputViewModel = item as OutputViewModel;

            if (outputViewModel == null)
                return false;

            if (outputViewModel.OwnerConnector != OutputConnector.J2)
                return false;

            return true;
        }

        bool J4Filter(object item)
        {
            var outputViewModel = item as OutputViewModel;

            if (outputViewModel == null)
                return false;

            if (outputViewModel.OwnerConnector != OutputConnector.J4)
                return false;

            return true;
        }

        /// <summary>
        /// Applies TA single-byte pattern instructions to the matching output view models. It runs
        /// after the general pattern parse, so TA values are written last.
        /// </summary>
        void ParseArmIntegratedTrafficAdvisorInstructions()
        {
            //Get bitmaps that alter TA
            IEnumerable<byte> bitmaps = from output in J10Outputs.SourceCollection.OfType<OutputViewModel>() select output.BitmapIndex;

            //Find the instructions that affect the TA
            IEnumerable<SingleBytePatternInstruction> taSingleBytePatternInstructions = from instruction in ActiveInputViewModel.ActiveStateViewModel.Instructions.OfType<SingleBytePatternInstruction>()
                                                        where instruction.DeviceId == (byte)SpecialDeviceId.Ta &&
                                                        bitmaps.Contains(instruction.OutputNumber)
                                                        select instruction;
            // The LINQ queries are lazy, so Count and the foreach below each evaluate them again
            // against the current instruction list.
            if (taSingleBytePatternInstructions.Count() > 0)
            {
                foreach (SingleBytePatternInstruction instruction in taSingleBytePatternInstructions)
                {
                    IEnumerable<IOutputViewModel> taOutputViewModels = from outputViewModel in OutputViewModels
                                                                       where outputViewModel.BitmapIndex == instruction.OutputNumber
                                                                       select outputViewModel;
        
                    // An instruction is applied only when exactly one output view model has that
                    // bitmap index. With zero or several matches it is skipped.
                    if (taOutputViewModels.Count() == 1)
                    {
                        // The TA pattern list is tried first. When it has no pattern for this id,
                        // the general flash pattern list is used.
                        taOutputViewModels.ElementAt(0).FlashPattern = PatternReader.GetTAPatternCloneById((FlashPatternId)instruction.Pattern);

                        if (taOutputViewModels.ElementAt(0).FlashPattern == null)
                        {
                            taOutputViewModels.ElementAt(0).FlashPattern =
                                PatternReader.GetFlashPatternCloneById((FlashPatternId)instruction.Pattern); 
                        }
                                                                           
                        // Phase and delay come from the instruction rather than from the pattern's
                        // own values.
                        taOutputViewModels.ElementAt(0).FlashPattern.Phase = instruction.Phase;
                        taOutputViewModels.ElementAt(0).FlashPattern.Delay = instruction.Delay;
                        // Refreshes every binding on the output, since several of its values were
                        // changed directly.
                        taOutputViewModels.ElementAt(0).ThrowAllOnPropertyChanged();
                    }
                }
            }
        }

        /// <summary>
        /// Does nothing without an active input. Patterns are parsed before the TA pass so the TA
        /// values are the ones left in place, followed by cruise, power, control head and override
        /// state.
        /// </summary>
        internal void ParseInstructions()
        {
            if (ActiveInputViewModel == null)
                return;

            ProgrammingHelper.ParsePatternInstructions(ActiveInputViewModel, OutputViewModels, (int)SpecialDeviceId.Ta);
            ParseArmIntegratedTrafficAdvisorInstructions();

            ProgrammingHelper.ParseCruiseInstructions(ActiveInputViewModel, OutputViewModels, (int)SpecialDeviceId.Ta);
            ProgrammingHelper.ParsePowerInstructions(ActiveInputViewModel, OutputViewModels, (int)SpecialDeviceId.Ta);

            ParseUpdateControlHeadInstructions();

            ProgrammingHelper.UpdatePatternOverrideCheckBoxState(ActiveInputViewModel, ref _flashPatternOverrideIsChecked, SelectedOutputs);
            OnPropertyChanged("TAOutputsEnabled");
        }

        /// <summary>
        /// Writes the backing fields directly because the HasUpdateControlHeadInstruction setter
        /// would add or remove an instruction. Here the flags must only reflect the state. As with
        /// lookup, two or more matches count as no instruction.
        /// </summary>
        private void ParseUpdateControlHeadInstructions()
        {
            IEnumerable<TaDisplayInstruction> instructions = ActiveInputViewModel.ActiveStateViewModel.Instructions.OfType<TaDisplayInstruction>().
                Where(instruction => instruction.Pattern.Equals((byte)TaDisplayPattern.UpdateControlHead));

            if (instructions.Count() == 1)
            {
                _hasUpdateControlHeadInstruction = true;

                int index = ActiveInputViewModel.ActiveStateViewModel.Instructions.IndexOf(instructions.ElementAt(0));
                if (index == -1)
                {
                    _hasUpdateControlHeadRule = false;
                }
                else
                {
                    // The rule flag comes from the state's HasRule check at the instruction's
                    // index.
                    _hasUpdateControlHeadRule = (ActiveInputViewModel.ActiveStateViewModel.State.HasRule(index));
                }
            }
            else
            {
                _hasUpdateControlHeadInstruction = false;
                _hasUpdateControlHeadRule = false;
            }

            OnPropertyChanged("HasUpdateControlHeadInstruction");
            OnPropertyChanged("HasUpdateControlHeadRule");
        }

        bool RemoveCruiseInstructionsCommandCanExecute()
        {
            if (SelectedOutputs == null)
                return false;

            return SelectedOutputs.Count > 0;
        }

        /// <summary>
        /// Writes the field directly to skip the setter's equality guard, so the instructions are
        /// rewritten with NoChange even when the mode is already NoChange.
        /// </summary>
        private void RemoveCruiseInstructionsCommandExecuted()
        {
            _activeCruiseMode = CruiseMode.NoChange;
            ProgrammingHelper.UpdateCruiseInstructions(ActiveInputViewModel, _activeCruiseMode, SelectedOutputs, OutputViewModels);
            OnPropertyChanged("ActiveCruiseMode");
        }

        private void RemoveFlashPatternCommandExecuted()
        {
            // The pattern is cleared first. Phase and delay then go through their setters, which
            // do nothing if the values are already None.
            ActiveFlashPattern = null;
            // ActiveFlashPattern has no guard, so the null pattern always reaches
            // ProgrammingHelper, even when the outputs already have no pattern.
            ActivePhase = Phase.None;
            ActiveDelay = Delay.None;
        }

        bool RemovePowerInstructionsCommandCanExecute()
        {
            if (SelectedOutputs == null)
                return false;

            return SelectedOutputs.Count > 0;
        }

        /// <summary>
        /// Works like RemoveCruiseInstructionsCommandExecuted: it bypasses the guard so NoChange is
        /// always written to the selected outputs.
        /// </summary>
        private void RemovePowerInstructionsCommandExecuted()
        {
            _activePowerMode = PowerMode.NoChange;
            ProgrammingHelper.UpdatePowerInstructions(ActiveInputViewModel, _activePowerMode, SelectedOutputs, OutputViewModels);
            OnPropertyChanged("ActivePowerMode");
        }

        /// <summary>
        /// True appends a new instruction at the end of the list. False removes the instruction
        /// together with its rules, but only when exactly one exists. Either way the rule flag is
        /// reset, since a new instruction has no rules and the removed one's rules are gone.
        /// </summary>
        private void UpdateHasControlHeadInstruction(bool value)
        {                                   
            if (value)
            {
                ActiveInputViewModel.ActiveStateViewModel.Instructions.Add(new TaDisplayInstruction(
                    (byte)TaDisplayPattern.UpdateControlHead));
            }
            else
            {
                IEnumerable<TaDisplayInstruction> instructions = ActiveInputViewModel.ActiveStateViewModel.Instructions.
                OfType<TaDisplayInstruction>().Where(instruction => instruction.Pattern.Equals((byte)TaDisplayPattern.UpdateControlHead));

                if (instructions.Count() == 1)
                {
                    int index = ActiveInputViewModel.ActiveStateViewModel.Instructions.IndexOf(instructions.ElementAt(0));
                    ActiveInputViewModel.ActiveStateViewModel.State.RemoveRulesAndInstruction(index);
                }
            }

            HasUpdateControlHeadRule = false;
        }

        /// <summary>
        /// A null, indeterminate state changes nothing. Otherwise each selected output gets an On
        /// instruction with the inverse of the checkbox, so checking the override passes false, and
        /// the output's own flag is set to match.
        /// </summary>
        private void UpdateFlashPatternOverrideIsCheckedCommandExecuted()
        {
            if (FlashPatternOverrideIsChecked == null)
                return;

            foreach (IOutputViewModel outputViewModel in SelectedOutputs)
            {
                // The active input and its state view model may be null and are skipped. The State
                // they expose is assumed non-null.
                ActiveInputViewModel?.ActiveStateViewModel?.State.UpdateOnInstruction(outputViewModel.DeviceId,
                        !FlashPatternOverrideIsChecked.Value, new Collection<byte> { outputViewModel.BitmapIndex });

                outputViewModel.FlashPatternOverrideIsChecked = FlashPatternOverrideIsChecked != null &&
                                                                FlashPatternOverrideIsChecked.Value;
            }
        }

        #endregion //Private

        #region EventHandlers

        /// <summary>
        /// Adds or removes the output according to IsChecked, then recomputes each Active* value
        /// from the new selection. The backing fields are written by ref instead of through the
        /// setters, so the recomputed summary is not pushed back into the instructions.
        /// </summary>
        void OutputViewModel_OutputSelectedEvent(object sender, OutputSelectedEventArgs e)
        {
            if (e.OutputViewModel.IsChecked)
                SelectedOutputs.Add(e.OutputViewModel);
            else
                SelectedOutputs.Remove(e.OutputViewModel);

            OnPropertyChanged("ControlsEnabled");
            OnPropertyChanged("FindOutputReferencesEnabled");

            // Resolves the shared pattern of the selection against AvailableFlashPatterns.
            ProgrammingHelper.UpdateActiveFlashPattern(ref _activeFlashPattern, SelectedOutputs, AvailableFlashPatterns);
            OnPropertyChanged("ActiveFlashPattern");

            ProgrammingHelper.UpdateActivePhase(ref _activePhase, SelectedOutputs);
            OnPropertyChanged("ActivePhase");

            ProgrammingHelper.UpdateActiveDelay(ref _activeDelay, SelectedOutputs);
            OnPropertyChanged("ActiveDelay");

            ProgrammingHelper.UpdateActiveCruiseMode(ref _activeCruiseMode, SelectedOutputs);
            OnPropertyChanged("ActiveCruiseMode");

            ProgrammingHelper.UpdateActivePowerMode(ref _activePowerMode, SelectedOutputs);
            OnPropertyChanged("ActivePowerMode");

            ProgrammingHelper.UpdateActiveOutputType(ref _activeOutputType, SelectedOutputs);
            OnPropertyChanged("ActiveOutputType");

            ProgrammingHelper.UpdatePatternOverrideCheckBoxState(ActiveInputViewModel, ref _flashPatternOverrideIsChecked,
                                                                 SelectedOutputs);
            OnPropertyChanged("FlashPatternOverrideIsChecked");
        }

        /// <summary>
        /// Reacts only to ActiveInputViewModel. It re-raises that change for this object's bindings
        /// and clears the selection before the new input's instructions are parsed.
        /// </summary>
        void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ActiveInputViewModel")
            {
                OnPropertyChanged("ActiveInputViewModel");
                ProgrammingHelper.ClearSelectedIOutputs(SelectedOutputs, OutputViewModels);
                ParseInstructions();
            }
        }

        #endregion //EventHandlers

        #region IDisposable Members

        #region Dispose(disposing)

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        /// <param name="disposing">If true, both managed and unmanaged resources can be disposed; otherwise, only unmanaged resources can be disposed.</param>
        protected override void Dispose(bool disposing)
        {
            // Detaches from the owner and from every output view model. The loop casts each item
            // to OutputViewModel, which holds because InitializeOutputViewModels creates only that
            // type.
            if (!_disposed)
            {
                if (disposing)
                {
                    _owner.PropertyChanged -= owner_PropertyChanged;

                    if (_outputViewModels != null)
                    {
                        foreach (OutputViewModel outputViewModel in OutputViewModels)
                        {
                            outputViewModel.OutputSelectedEvent -= OutputViewModel_OutputSelectedEvent;
                        }

                        // After this, the OutputViewModels getter would return a new empty
                        // collection.
                        _outputViewModels = null;

                    }
                }
            }

            // The object is marked disposed and the base class is called even when disposing is
            // false.
            _disposed = true;
            base.Dispose(disposing);
        }

        #endregion //Dispose(disposing)

        #endregion //IDisposable Members

        #endregion //Methods
    }
}
