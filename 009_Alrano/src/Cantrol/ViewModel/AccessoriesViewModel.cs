/*
 * Lets the user choose the accessory fitted in each of the controller's two accessory slots,
 * select outputs on that accessory, and write pattern, bar pattern, phase, delay, output type,
 * cruise and power instructions for the owner's active input. ActiveAccessoryView picks which of
 * the two IAccessoryViewModel instances every setter, command and visibility property acts on, and
 * SelectedIOutputs is the one shared list of checked outputs that all instruction writes target.
 * Selecting or deselecting an output goes through HandleIOutputSelected, which recomputes the
 * _active* fields from the selection without writing anything. Assigning an Active* property
 * writes instructions through ProgrammingHelper and then stores the value. Changing the slot, the
 * accessory, the view mode or the owner's active input first clears the selection and then
 * re-parses the active input's instructions into the output view models, while Dispose undoes the
 * owner subscription made in the constructor.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using System.Xml;
using Alrano.Cantrol.Enums;
using Alrano.Cantrol.Interfaces;
using Alrano.Cantrol.Model;
using Alrano.Cantrol.Properties;
using Alrano.Controllers;
using Alrano.Core.ViewModel;
using Alrano.IO;
using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Alrano.IO.Interfaces;
using Alrano.IO.Output;
using Alrano.WPF;
using Alrano.Utilities.ExtensionMethods;
using TrafficAdvisor = Alrano.IO.Output.TrafficAdvisor;

namespace Alrano.Cantrol.ViewModel
{
    /// <summary>
    /// The <c>AccessoriesViewModel</c> specifies the view model used for establishing light behavior for connected accessories.
    /// </summary>
    public class AccessoriesViewModel : ViewModelBase, IRuleViewModel
    {
        #region ReadOnly Fields

        /// <summary>
        /// Taken from the owner once in the constructor; accessory changes act on its Controller,
        /// and it is handed to ProgrammingHelper for pattern and bar pattern writes.
        /// </summary>
        private readonly CantrolConfiguration _configuration;

        #endregion ReadOnly Fields

        #region Private Fields

        /// <summary>
        /// Starts on slot Two, so assigning AccessoryView.Two before any change hits the setter's
        /// early return and neither clears nor re-parses anything.
        /// </summary>
        private AccessoryView _activeAccessoryView = AccessoryView.Two;
        /// <summary>
        /// The _active* fields back the combo boxes; HandleIOutputSelected refreshes them by ref
        /// from the selection, and several are passed by ref into UpdatePatternInstructions, which
        /// can change them during a write.
        /// </summary>
        private BarPattern _activeBarPattern;
        private CruiseMode _activeCruiseMode;
        private Delay _activeDelay = Delay.Disabled;
        private CoreFlashPattern _activeFlashPattern;
        private OutputType _activeOutputType;
        private Phase _activePhase;
        private PowerMode _activePowerMode;
        /// <summary>
        /// Built on first read of AvailableFlashPatterns and reused afterwards; LoadTrafficAdvisor
        /// only refreshes it.
        /// </summary>
        private ICollectionView _availableFlashPatterns;

        private bool _disposed;
        /// <summary>
        /// Starts true to match the null (indeterminate) starting value of
        /// _flashPatternOverrideIsChecked; the FlashPatternOverrideIsChecked setter keeps it true
        /// exactly when the assigned value is null.
        /// </summary>
        private bool _flashPatternOverrideCheckBoxIsThreeState = true;
        private bool? _flashPatternOverrideIsChecked;
        /// <summary>
        /// Decides in HandleIOutputSelected whether a selection change refreshes the bar pattern
        /// combo or the flash pattern combo.
        /// </summary>
        private PatternMode _patternMode = Cantrol.Enums.PatternMode.Normal;
        private AccessoryItemHelper _selectedAccessory;
        /// <summary>
        /// Created on first read of SelectedIOutputs and kept for the life of the instance; it
        /// holds the checked outputs of the active slot and is the target of every instruction
        /// write.
        /// </summary>
        private ObservableCollection<IOutputViewModel> _selectedIOutputs;
        private Visibility _outputTypeVisibility;
        /// <summary>
        /// Each command field is filled on the first read of its property and the same instance is
        /// returned from then on.
        /// </summary>
        private ICommand _alternatePhaseCommand;
        private ICommand _deselectAllCommand;
        private ICommand _editCruiseRuleCommand;
        private ICommand _editPatternRuleCommand;
        private ICommand _editPowerRuleCommand;
        private ICommand _findOutputReferencesCommand;
        private ICommand _removeBarPatternCommand;
        private ICommand _removeCruiseInstructionsCommand;
        private ICommand _removeFlashPatternCommand;
        private ICommand _removePowerInstructionsCommand;
        private ICommand _simultaneousPhaseCommand;
        private ICommand _synchDelayCommand;
        private ICommand _updateFlashPatternOverrideIsCheckedCommand;
        private ICommand _unsynchDelayCommand;

        /// <summary>
        /// One view model per slot; UpdateAccessoryViewModels disposes the current one and builds a
        /// new one from the controller whenever that slot is rebuilt.
        /// </summary>
        private IAccessoryViewModel _accessoryOneViewModel;
        private IAccessoryViewModel _accessoryTwoViewModel;
        /// <summary>
        /// Supplies the configuration, the active input, the input list and the traffic advisor
        /// view model; its PropertyChanged event is subscribed in the constructor and unsubscribed
        /// in Dispose.
        /// </summary>
        private ProgramViewModel _owner;

        /// <summary>
        /// Filled on first read of AvailableAccessories; the items are kept so that
        /// SelectedAccessory can compare by reference and GetSelectedAccessory returns the same
        /// instances the view is bound to.
        /// </summary>
        private Collection<AccessoryItemHelper> _availableAccessoryOneCollection;
        private Collection<AccessoryItemHelper> _availableAccessoryTwoCollection;
        private ProgrammingViewMode _viewMode = ProgrammingViewMode.Pattern;

        #endregion Private Fields

        #region Public → Properties

        /// <summary>
        /// Gets the owning <c>RulesWindowViewModel</c>.
        /// </summary>
        /// <value>The owning <c>RulesWindowViewModel</c>.</value>
        public RulesWindowViewModel RulesWindowViewModel { get; set; }

        /// <summary>
        /// Visible only when slot One is shown and its accessory id is Output_3; slot Two being
        /// shown, any other id, or any other view value gives Collapsed.
        /// </summary>
        public Visibility AccessoryOneImageVisibility
        {
            get
            {
                switch (ActiveAccessoryView)
                {
                    case AccessoryView.One:
                        return AccessoryOneViewModel.AccessoryId != AccessoryId.Output_3 ? Visibility.Collapsed : Visibility.Visible;
                    case AccessoryView.Two:
                        return Visibility.Collapsed;
                    default:
                        return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Mirror of AccessoryOneImageVisibility for slot Two: Visible only when slot Two is shown
        /// and holds an Output_3 accessory.
        /// </summary>
        public Visibility AccessoryTwoImageVisibility
        {
            get
            {
                switch (ActiveAccessoryView)
                {
                    case AccessoryView.One:
                        return Visibility.Collapsed;
                    case AccessoryView.Two:
                        return AccessoryTwoViewModel.AccessoryId != AccessoryId.Output_3 ? Visibility.Collapsed : Visibility.Visible;
                    default:
                        return Visibility.Collapsed;
                }
            }
        }

        /// <summary>
        /// Replacing the view model raises a change notification only for a different reference;
        /// assigning the same instance does nothing.
        /// </summary>
        public IAccessoryViewModel AccessoryOneViewModel
        {
            get { return _accessoryOneViewModel; }
            set
            {
                if (value == _accessoryOneViewModel) return;
                _accessoryOneViewModel = value;
                OnPropertyChanged("AccessoryOneViewModel");
            }
        }

        public Visibility AccessoryOneVisibility
        {
            get { return ActiveAccessoryView == AccessoryView.One ? Visibility.Visible : Visibility.Collapsed; }
        }

        public IAccessoryViewModel AccessoryTwoViewModel
        {
            get { return _accessoryTwoViewModel; }
            set
            {
                if (value == _accessoryTwoViewModel) return;
                _accessoryTwoViewModel = value;
                OnPropertyChanged("AccessoryTwoViewModel");
            }
        }

        public Visibility AccessoryTwoVisibility
        {
            get { return ActiveAccessoryView == AccessoryView.Two ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Changing the slot changes which accessory every other property reads, so the setter
        /// rebuilds and re-parses before raising notifications for each property whose value
        /// depends on the slot.
        /// </summary>
        public AccessoryView ActiveAccessoryView
        {
            get { return _activeAccessoryView; }
            set
            {
                if (value == _activeAccessoryView) return;
                _activeAccessoryView = value;
                // Since an output is specific to an accessory, ensure that the selected outputs are clear when the active accessory view is updated.
                ClearAccessorySelectedIOutputs();
                // Order matters: the selection is cleared while the old view models still exist,
                // then the new slot's view model is disposed and rebuilt from the controller, and
                // only then are the active input's instructions parsed into the fresh outputs.
                UpdateAccessoryViewModels();
                ParseInstructions();
                OnPropertyChanged("ActiveAccessoryView");
                OnPropertyChanged("AccessoryOneVisibility");
                OnPropertyChanged("AccessoryTwoVisibility");
                OnPropertyChanged("AvailableAccessories");
                OnPropertyChanged("SelectedAccessory");
                OnPropertyChanged("EnableBarPatterns");
                OnPropertyChanged("AccessoryOneImageVisibility");
                OnPropertyChanged("AccessoryTwoImageVisibility");
            }
        }

        /// <summary>
        /// No equality check, so every assignment writes bar pattern instructions for the selected
        /// outputs, using the active slot's device id and port mapping table key;
        /// RemoveBarPatternCommand assigns null through here. Instructions are written before the
        /// field is stored, and a view value outside One and Two writes nothing but still stores
        /// the value.
        /// </summary>
        public BarPattern ActiveBarPattern
        {
            get { return _activeBarPattern; }
            set
            {
                switch (ActiveAccessoryView)
                {
                    case AccessoryView.One:
                        ProgrammingHelper.UpdateBarPatternInstructions(_configuration, ActiveInputViewModel, (byte)AccessoryOneViewModel.DeviceId, SelectedIOutputs, AccessoryOneViewModel.IOutputViewModels, value, AccessoryOneViewModel.PortMappingTableKey);
                        break;
                    case AccessoryView.Two:
                        ProgrammingHelper.UpdateBarPatternInstructions(_configuration, ActiveInputViewModel, (byte)AccessoryTwoViewModel.DeviceId, SelectedIOutputs, AccessoryTwoViewModel.IOutputViewModels, value, AccessoryTwoViewModel.PortMappingTableKey);
                        break;
                }
                _activeBarPattern = value;
                OnPropertyChanged("ActiveBarPattern");
            }
        }

        /// <summary>
        /// Read from PatternReader on every access; the list is shared by all instances because the
        /// property is static.
        /// </summary>
        public static Collection<BarPattern> AvailableBarPatterns
        {
            get { return PatternReader.UniqueBarPatterns; }
        }

        /// <summary>
        /// Returns the list for the active slot. Slot One offers four entries: None on
        /// DeviceId.Controller, Output_3 and two XLP accessories on First_AFL. Slot Two offers
        /// sixteen: None, Output_3 and fourteen RTX accessories on Second_AFL. Only the XLP and RTX
        /// entries carry embedded Bytes, which ChangeAccessoryOne and ChangeAccessoryTwo load into
        /// an InnerEdge.
        /// </summary>
        public Collection<AccessoryItemHelper> AvailableAccessories
        {
            get
            {
                if (ActiveAccessoryView == AccessoryView.One)
                {
                    if (_availableAccessoryOneCollection == null)
                        _availableAccessoryOneCollection = new Collection<AccessoryItemHelper>
                            {
                                new AccessoryItemHelper(AccessoryId.None, DeviceId.Controller),
                                new AccessoryItemHelper(AccessoryId.Output_3, DeviceId.First_AFL),
                                new AccessoryItemHelper(AccessoryId.XLP_DUO_12, DeviceId.First_AFL) { Bytes = Resources.XLP_DUO_12 },
                                new AccessoryItemHelper(AccessoryId.XLP_DUO_6P, DeviceId.First_AFL) { Bytes = Resources.XLP_DUO_6P }
                            };
                    // Returns before the slot Two list is touched, so that list is built only once
                    // slot Two has been shown.
                    return _availableAccessoryOneCollection;
                }

                if (_availableAccessoryTwoCollection == null)
                {
                    _availableAccessoryTwoCollection = new Collection<AccessoryItemHelper>
                        {
                            new AccessoryItemHelper(AccessoryId.None, DeviceId.Controller),
                            new AccessoryItemHelper(AccessoryId.Output_3, DeviceId.Second_AFL),
                            new AccessoryItemHelper(AccessoryId.RTX_SOLO_10_Sedan_Lower, DeviceId.Second_AFL)
                                {
                                    Bytes = Resources.RTX_SOLO_10_Sedan_Lower // Lower
                                },
                            new AccessoryItemHelper(AccessoryId.RTX_SOLO_8_8_SUV_Upper, DeviceId.Second_AFL)
                                {
                                    Bytes = Resources.RTX_SOLO_8_8_SUV_Upper // Upper
                                },
                            new AccessoryItemHelper(AccessoryId.RTX_SOLO_8_8_Sedan_Lower, DeviceId.Second_AFL)
                                {
                                    Bytes = Resources.RTX_SOLO_8_8_Sedan_Lower // Lower
                                },

                            new AccessoryItemHelper(AccessoryId.RTX_SOLO_8_6_SUV_Upper, DeviceId.Second_AFL)
                                {
                                    Bytes = Resources.RTX_SOLO_8_6_SUV_Upper // Upper
                                },
                            new AccessoryItemHelper(AccessoryId.RTX_SOLO_8_6_Sedan_Lower, DeviceId.Second_AFL)
                                {
                                    Bytes = Resources.RTX_SOLO_8_6_Sedan_Lower // Lower
                                },
                            new AccessoryItemHelper(AccessoryId.RTX_SOLO_6_6_SUV_Upper, DeviceId.Second_AFL)
                                {
                                    Bytes = Resources.RTX_SOLO_6_6_SUV_Upper // Upper
                                },

                            new AccessoryItemHelper(AccessoryId.RTX_SOLO_6_6_Sedan_Lower, DeviceId.Second_AFL)
                                {
                                    Bytes = Resources.RTX_SOLO_6_6_Sedan_Lower // Lower
                                },
                            new AccessoryItemHelper(AccessoryId.RTX_DUO_10_Sedan_Lower, DeviceId.Second_AFL)
                                {
                                    Bytes = Resources.RTX_DUO_10_Sedan_Lower //Lower
                                },
                            new AccessoryItemHelper(AccessoryId.RTX_DUO_8_8_SUV_Upper, DeviceId.Second_AFL)
                                {
                                    Bytes = Resources.RTX_DUO_8_8_SUV_Upper // Upper
                                },
                            new AccessoryItemHelper(AccessoryId.RTX_DUO_8_8_Sedan_Lower, DeviceId.Second_AFL)
                                {
                                    Bytes = Resources.RTX_DUO_8_8_Sedan_Lower // Lower
                                },
                            new AccessoryItemHelper(AccessoryId.RTX_DUO_8_6_SUV_Upper, DeviceId.Second_AFL)
                                {
                                    Bytes = Resources.RTX_DUO_8_6_SUV_Upper // Upper
                                },
                            new AccessoryItemHelper(AccessoryId.RTX_DUO_8_6_Sedan_Lower, DeviceId.Second_AFL)
                                {
                                    Bytes = Resources.RTX_DUO_8_6_Sedan_Lower // Lower
                                },
                            new AccessoryItemHelper(AccessoryId.RTX_DUO_6_6_SUV_Upper, DeviceId.Second_AFL)
                                {
                                    Bytes = Resources.RTX_DUO_6_6_SUV_Upper // Upper
                                },
                            new AccessoryItemHelper(AccessoryId.RTX_DUO_6_6_Sedan_Lower, DeviceId.Second_AFL)
                                {
                                    Bytes = Resources.RTX_DUO_6_6_Sedan_Lower // Lower
                                }
                        };
                }

                return _availableAccessoryTwoCollection;
            }
        }

        /// <summary>
        /// Built once by InitializeAvailableFlashPatterns; the same ICollectionView is returned on
        /// every later read.
        /// </summary>
        public ICollectionView AvailableFlashPatterns
        {
            get
            {
                if (_availableFlashPatterns == null)
                    _availableFlashPatterns = InitializeAvailableFlashPatterns();

                return _availableFlashPatterns;
            }
        }

        /// <summary>
        /// Gets whether or not controls are enabled based on selected <c>IOutputViewModel</c>s.
        /// </summary>
        /// <value><c>true</c> if the operation is enabled (at least one <c>IOutputViewModel</c> is selected); otherwise <c>false</c>.</value>
        public bool ControlsEnabled
        {
            // SelectedIOutputs never returns null because its getter creates the list, so this is
            // true exactly when at least one output is checked.
            get { return SelectedIOutputs != null && SelectedIOutputs.Count > 0; }
        }

        public ICommand DeselectAllCommand
        {
            // Clears the checked outputs of both slots, not only the active one.
            get { return _deselectAllCommand ?? (_deselectAllCommand = new RelayCommand(param => ClearAccessorySelectedIOutputs())); }
        }

        public ICommand EditCruiseRuleCommand
        {
            get
            {
                // Execution and CanExecute both come from ProgrammingHelper; the executed method
                // only chooses which slot's outputs to pass along.
                if (_editCruiseRuleCommand == null)
                    _editCruiseRuleCommand = new RelayCommand(EditCruiseRuleCommandExecuted,
                                                              ProgrammingHelper.EditCruiseRuleCommandCanExecute);

                return _editCruiseRuleCommand;
            }
        }

        public ICommand EditPatternRuleCommand
        {
            get
            {
                if (_editPatternRuleCommand == null)
                    _editPatternRuleCommand = new RelayCommand(EditPatternRuleCommandExecuted,
                                                               ProgrammingHelper.EditPatternRuleCommandCanExecute);

                return _editPatternRuleCommand;
            }
        }

        public ICommand EditPowerRuleCommand
        {
            get
            {
                if (_editPowerRuleCommand == null)
                    _editPowerRuleCommand = new RelayCommand(EditPowerRuleCommandExecuted,
                                                             ProgrammingHelper.EditPowerRuleCommandCanExecute);

                return _editPowerRuleCommand;
            }
        }

        /// <summary>
        /// False with an empty selection; otherwise true only when the active slot's accessory is
        /// an InnerEdge, which covers accessories loaded from XML bytes and the bare InnerEdge
        /// fallback.
        /// </summary>
        public bool EnableBarPatterns
        {
            get
            {
                if (SelectedIOutputs.Count == 0) return false;

                switch (ActiveAccessoryView)
                {
                    case AccessoryView.One:
                        return AccessoryOneViewModel != null && AccessoryOneViewModel.Accessory is InnerEdge;
                    case AccessoryView.Two:
                        return AccessoryTwoViewModel != null && AccessoryTwoViewModel.Accessory is InnerEdge;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// EnableCruise, EnablePatterns and EnablePower all reduce to a non-empty selection.
        /// </summary>
        public bool EnableCruise
        {
            get { return SelectedIOutputs.Count > 0; }
        }

        public bool EnablePatterns
        {
            get { return SelectedIOutputs.Count > 0; }
        }

        /// <summary>
        /// A boolean that resolves to <c>true</c> if the phase/delay controls are selectable; otherwise, <c>false</c>.
        /// </summary>
        public bool EnablePhaseDelayControls
        {
            get
            {
                // True when no selected LightheadViewModel carries a BarPattern, so an empty
                // selection also gives true. Example: two selected lightheads, one holding a
                // BarPattern, give false and disable the phase and delay commands through
                // PhaseDelayCommandCanExecute.
                return
                    !SelectedIOutputs.Where(lh => lh is LightheadViewModel).Where(
                        lightViewModel => (lightViewModel as LightheadViewModel).FlashPattern is BarPattern).Any();
            }
        }

        public bool EnablePower
        {
            get { return SelectedIOutputs.Count > 0; }
        }

        /// <summary>
        /// Same test as EnableBarPatterns: a non-empty selection on a slot whose accessory is an
        /// InnerEdge.
        /// </summary>
        public bool EnableSimplifiedPhaseDelayControls
        {
            get
            {
                if (SelectedIOutputs.Count == 0) return false;

                switch (ActiveAccessoryView)
                {
                    case AccessoryView.One:
                        return AccessoryOneViewModel != null && AccessoryOneViewModel.Accessory is InnerEdge;
                    case AccessoryView.Two:
                        return AccessoryTwoViewModel != null && AccessoryTwoViewModel.Accessory is InnerEdge;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// Gets or sets a value that determines if the flash pattern override choice is checked.
        /// </summary>
        /// <value>A nullable boolean; where <c>true</c> is checked, <c>false</c> is unchecked, and <c>null</c> is indeterminate.</value>
        public bool? FlashPatternOverrideIsChecked
        {
            // Assigning null turns the three-state flag on, and assigning true or false turns it
            // off, so the indeterminate state appears only when it is set explicitly.
            set
            {
                FlashPatternOverrideCheckBoxIsThreeState = !value.HasValue;
                _flashPatternOverrideIsChecked = value;
                OnPropertyChanged("FlashPatternOverrideIsChecked");
            }
            get { return _flashPatternOverrideIsChecked; }
        }

        /// <summary>
        /// Gets a value determining whether or not the flash pattern override check box is in an indeterminate state.
        /// </summary>
        /// <value>A boolean value where <c>true</c> is indeterminate; otherwise <c>false</c>.</value>
        public bool FlashPatternOverrideCheckBoxIsThreeState
        {
            get { return _flashPatternOverrideCheckBoxIsThreeState; }
            private set
            {
                _flashPatternOverrideCheckBoxIsThreeState = value;
                OnPropertyChanged("FlashPatternOverrideCheckBoxIsThreeState");
            }
        }

        public ICommand FindOutputReferencesCommand
        {
            get
            {
                // Reads SelectedIOutputs[0] without checking the count;
                // FindOutputReferencesEnabled is true only when exactly one output is selected.
                return _findOutputReferencesCommand ?? (_findOutputReferencesCommand = new RelayCommand(param =>
                    {
                        _owner.FindOutputReferencesCommandExecuted(SelectedIOutputs[0].DeviceId,
                            SelectedIOutputs[0].BitmapIndex);
                    }));
            }
        }

        public bool FindOutputReferencesEnabled
        {
            get
            {
                // Redundant null test, since the SelectedIOutputs getter always returns a list;
                // the result is true only for exactly one selected output.
                if (SelectedIOutputs == null) return false;
                return SelectedIOutputs.Count == 1;
            }
        }

        public PatternMode PatternMode
        {
            get { return _patternMode; }
            set
            {
                // The selection is cleared before the mode switches, so the combo values are
                // rebuilt under the new mode the next time an output is checked.
                if (value == _patternMode) return;

                ClearAccessorySelectedIOutputs();
                _patternMode = value;
                OnPropertyChanged("PatternMode");
            }
        }

        public ICommand RemoveBarPatternCommand
        {
            get
            {
                return _removeBarPatternCommand ?? (_removeBarPatternCommand = new RelayCommand(param => RemoveBarPatternCommandExecuted()));
            }
        }

        public ICommand RemoveCruiseInstructionsCommand
        {
            get
            {
                // Cruise and power removal are gated on a non-empty selection; bar pattern and
                // flash pattern removal have no CanExecute and can always run.
                return _removeCruiseInstructionsCommand ?? (_removeCruiseInstructionsCommand = new RelayCommand(param => RemoveCruiseInstructionsCommandExecuted(), param => RemoveCruiseInstructionsCommandCanExecute()));
            }
        }

        public ICommand RemoveFlashPatternCommand
        {
            get
            {
                return _removeFlashPatternCommand ?? (_removeFlashPatternCommand = new RelayCommand(param => RemoveFlashPatternCommandExecuted()));
            }
        }

        public ICommand RemovePowerInstructionsCommand
        {
            get
            {
                return _removePowerInstructionsCommand ?? (_removePowerInstructionsCommand = new RelayCommand(parm => RemovePowerInstructionsCommandExecuted(), param => RemovePowerInstructionsCommandCanExecute()));
            }
        }

        /// <summary>
        /// Set by UpdateOutputTypeVisibility, which shows the output type controls only for
        /// expansion module accessories.
        /// </summary>
        public Visibility OutputTypeVisibility
        {
            get { return _outputTypeVisibility; }
            set
            {
                if (value == _outputTypeVisibility) return;
                _outputTypeVisibility = value;
                OnPropertyChanged("OutputTypeVisibility");
            }
        }

        /// <summary>
        /// Gets or sets the selected <c>AccessoryItemHelper</c>.
        /// </summary>
        /// <value>The selected <c>AccessoryItemHelper</c>.</value>
        public AccessoryItemHelper SelectedAccessory
        {
            get
            {
                // The getter recomputes the item from the controller on each read and overwrites
                // the cached field, so the combo follows the controller's real accessory; it
                // yields null when the controller's accessory id is not in the list for the active
                // slot.
                _selectedAccessory = GetSelectedAccessory();
                return _selectedAccessory;
            }
            set
            {
                // A null value is ignored, and an unchanged value is detected by reference against
                // the item cached by the last get or set.
                if (value == null) return;
                if (value == _selectedAccessory) return;

                // Since an output is specific to an accessory, ensure that the selected outputs are clear when the selected accessory is updated.
                ClearAccessorySelectedIOutputs();

                // UpdateSelectedAccessory swaps the controller's accessory, rebuilds the slot's
                // view model and re-parses instructions, so the cached field and notifications
                // follow only after the new accessory is in place.
                UpdateSelectedAccessory(value);
                _selectedAccessory = value;
                OnPropertyChanged("SelectedAccessory");
                OnPropertyChanged("AccessoryOneImageVisibility");
                OnPropertyChanged("AccessoryTwoImageVisibility");
                OnPropertyChanged("ControlsEnabled");
            }
        }

        public ObservableCollection<IOutputViewModel> SelectedIOutputs
        {
            // The getter never returns null, and the same instance is kept, so bindings and the
            // ProgrammingHelper calls all see one list.
            get { return _selectedIOutputs ?? (_selectedIOutputs = new ObservableCollection<IOutputViewModel>()); }
        }

        public ICommand SimultaneousPhaseCommand
        {
            get
            {
                // The simultaneous phase, sync delay, unsync delay and alternate phase commands
                // all share PhaseDelayCommandCanExecute, so they are blocked while any selected
                // lighthead carries a bar pattern.
                return _simultaneousPhaseCommand ?? (_simultaneousPhaseCommand = new RelayCommand(param => SimultaneousPhaseCommandExecuted(),
                    param => PhaseDelayCommandCanExecute())
                    );
            }
        }

        public ICommand SynchDelayCommand
        {
            get
            {
                return _synchDelayCommand ?? (_synchDelayCommand = new RelayCommand(param => SynchDelayCommandExecuted(),
                    param => PhaseDelayCommandCanExecute()));
            }
        }

        public ICommand UpdateFlashPatternOverrideIsCheckedCommand
        {
            get
            {
                return _updateFlashPatternOverrideIsCheckedCommand ?? (_updateFlashPatternOverrideIsCheckedCommand = new RelayCommand(param => UpdateFlashPatternOverrideIsCheckedCommandExecuted()));
            }
        }

        public ICommand UnsynchDelayCommand
        {
            get
            {
                return _unsynchDelayCommand ?? (_unsynchDelayCommand = new RelayCommand(param => UpdateUnsynchDelayCommandExecuted(),
                    param => PhaseDelayCommandCanExecute()));
            }
        }

        /// <summary>
        /// Gets or sets the view mode for the programming window.
        /// </summary>
        /// <value>The <c>ProgrammingViewMode</c>.</value>
        public ProgrammingViewMode ViewMode
        {
            get { return _viewMode; }
            set
            {
                if (value == _viewMode) return;

                // The field is assigned before LockLightheadsWithTrafficAdvisorPatterns runs
                // because that method reads ViewMode to decide whether traffic advisor outputs get
                // locked.
                ClearAccessorySelectedIOutputs();
                _viewMode = value;
                LockLightheadsWithTrafficAdvisorPatterns();
                OnPropertyChanged("ViewMode");
            }
        }

        #endregion Public → Properties

        #region Public → Constructor & Methods

        /// <summary>
        /// Initializes a new instance of the <see cref="AccessoriesViewModel"/> class.
        /// </summary>
        /// <param name="owner">The owning <c>ProgramViewModel</c>.</param>
        public AccessoriesViewModel(ProgramViewModel owner)
        {
            // The owner is required: its configuration, input list and traffic advisor view model
            // are read throughout the class.
            if (owner == null)
                throw new ArgumentNullException(Strings.OwnerParameter);

            _owner = owner;
            // Subscribing here lets owner_PropertyChanged clear and re-parse when the owner's
            // active input changes; Dispose removes the handler.
            _owner.PropertyChanged += owner_PropertyChanged;

            _configuration = owner.Configuration;

            // Both slots are built from the controller's current accessories, either of which may
            // be null when that slot holds no accessory.
            AccessoryOneViewModel = new IAccessoryViewModel(this, _configuration.Controller.AccessoryOne);
            AccessoryTwoViewModel = new IAccessoryViewModel(this, _configuration.Controller.AccessoryTwo);

            // Initialize the display based on actual Core configuration.
            ParseInstructions(AccessoryOneViewModel);
            // Both slots are parsed here, not only the active one; each call returns early if the
            // owner has no active input yet.
            ParseInstructions(AccessoryTwoViewModel);

            OnPropertyChanged("FindOutputReferencesEnabled");
        }

        /// <summary>
        /// Replaces the first accessory of the controller with the accessory described by the provided <c>AccessoryItemHelper</c>.
        /// </summary>
        /// <param name="accessoryItemHelper">The selected <c>AccessoryItemHelper</c>.</param>
        public void ChangeAccessoryOne(AccessoryItemHelper accessoryItemHelper)
        {
            // The old accessory's device id is passed to RemoveDeviceRelatedInstructions before
            // the slot is cleared, because afterwards the id can no longer be read from the
            // controller.
            CoreController controller = _configuration.Controller;

            if (controller.AccessoryOne != null)
                controller.RemoveDeviceRelatedInstructions((byte)controller.AccessoryOne.DeviceId);

            controller.AccessoryOne = null;

            // None leaves the slot empty, Output_2 and Output_3 build an ExpansionModule on
            // First_AFL, InnerEdge builds a bare InnerEdge, and the XLP ids load from embedded XML
            // when bytes exist. Any other id throws, and by then the old accessory and its
            // instructions have already been removed.
            switch (accessoryItemHelper.Id)
            {
                case AccessoryId.None:
                    break;
                case AccessoryId.Output_2:
                case AccessoryId.Output_3:
                    controller.AccessoryOne = new ExpansionModule(accessoryItemHelper.Id, DeviceId.First_AFL);
                    break;
                case AccessoryId.InnerEdge:
                    controller.AccessoryOne = new InnerEdge(accessoryItemHelper.Id, DeviceId.First_AFL);
                    break;
                case AccessoryId.XLP_DUO_12:
                case AccessoryId.XLP_DUO_6P:
                case AccessoryId.XLP_DUO_6P_Low_Beam:
                    // Falls back to a bare InnerEdge when no bytes are attached; if the XML fails
                    // to load, LoadIAccessory returns null and the slot stays empty.
                    if (accessoryItemHelper.Bytes != null && accessoryItemHelper.Bytes.Count() > 0)
                        controller.AccessoryOne = LoadIAccessory(accessoryItemHelper);
                    else
                        controller.AccessoryOne = new InnerEdge(accessoryItemHelper.Id, DeviceId.First_AFL);

                    // LoadTrafficAdvisor accepts the null accessory case: its traffic advisor
                    // block is skipped, and it still refreshes notifications and pattern views.
                    LoadTrafficAdvisor(controller.AccessoryOne);
                    break;
                default:
                    throw new InvalidEnumArgumentException(Strings.InvalidAccessoryMessage);
            }
        }

        /// <summary>
        /// Replaces the second accessory of the controller with the accessory described by the provided <c>AccessoryItemHelper</c>.
        /// </summary>
        /// <param name="accessoryItemHelper">The selected <c>AccessoryItemHelper</c>.</param>
        public void ChangeAccessoryTwo(AccessoryItemHelper accessoryItemHelper)
        {
            // Same sequence as ChangeAccessoryOne on Second_AFL, except that the RTX ids always go
            // through LoadIAccessory with no bare InnerEdge fallback, and AccessoryId.InnerEdge is
            // not handled here, so it reaches the throwing default.
            CoreController controller = _configuration.Controller;

            if (controller.AccessoryTwo != null)
                controller.RemoveDeviceRelatedInstructions((byte)controller.AccessoryTwo.DeviceId);

            controller.AccessoryTwo = null;

            switch (accessoryItemHelper.Id)
            {
                case AccessoryId.None:
                    break;
                case AccessoryId.Output_2:
                case AccessoryId.Output_3:
                    controller.AccessoryTwo = new ExpansionModule(accessoryItemHelper.Id, DeviceId.Second_AFL);
                    break;
                case AccessoryId.RTX_SOLO_10_Sedan_Lower:
                case AccessoryId.RTX_SOLO_8_8_SUV_Upper:
                case AccessoryId.RTX_SOLO_8_8_Sedan_Lower:
                case AccessoryId.RTX_SOLO_8_6_SUV_Upper:
                case AccessoryId.RTX_SOLO_8_6_Sedan_Lower:
                case AccessoryId.RTX_SOLO_6_6_SUV_Upper:
                case AccessoryId.RTX_SOLO_6_6_Sedan_Lower:
                case AccessoryId.RTX_DUO_10_Sedan_Lower:
                case AccessoryId.RTX_DUO_8_8_SUV_Upper:
                case AccessoryId.RTX_DUO_8_8_Sedan_Lower:
                case AccessoryId.RTX_DUO_8_6_SUV_Upper:
                case AccessoryId.RTX_DUO_8_6_Sedan_Lower:
                case AccessoryId.RTX_DUO_6_6_SUV_Upper:
                case AccessoryId.RTX_DUO_6_6_Sedan_Lower:
                    controller.AccessoryTwo = LoadIAccessory(accessoryItemHelper);
                    LoadTrafficAdvisor(controller.AccessoryTwo);
                    break;
                default:
                    throw new InvalidEnumArgumentException(Strings.InvalidAccessoryMessage);
            }
        }

        /// <summary>
        /// Clears the selected outputs of both accessories.
        /// </summary>
        public void ClearAccessorySelectedIOutputs()
        {
            // One SelectedIOutputs list serves both slots, so both are cleared; a slot whose view
            // model reports DeviceId.Controller is skipped.
            if (AccessoryOneViewModel != null && AccessoryOneViewModel.DeviceId != DeviceId.Controller)
                ProgrammingHelper.ClearSelectedIOutputs(SelectedIOutputs, AccessoryOneViewModel.IOutputViewModels);

            if (AccessoryTwoViewModel != null && AccessoryTwoViewModel.DeviceId != DeviceId.Controller)
                ProgrammingHelper.ClearSelectedIOutputs(SelectedIOutputs, AccessoryTwoViewModel.IOutputViewModels);
        }

        /// <summary>
        /// Handles the <c>LightheadSelectedEvent</c> for an individual <c>LightheadViewModel</c>;
        /// </summary>
        /// <param name="sender">The sender <c>object</c>.</param>
        /// <param name="e">The <c>LightheadSelectedEventArgs</c>.</param>
        public void LightheadViewModel_LightheadSelectedEvent(object sender, LightheadSelectedEventArgs e)
        {
            HandleIOutputSelected(e.LightheadViewModel);
        }

        /// <summary>
        /// Handles the <c>OutputSelectedEvent</c> for an individual <c>OutputViewModel</c>;
        /// </summary>
        /// <param name="sender">The sender <c>object</c>.</param>
        /// <param name="e">The <c>OutputSelectedEventArgs</c></param>
        public void OutputViewModel_OutputSelectedEvent(object sender, OutputSelectedEventArgs e)
        {
            // Unlike lighthead selection, plain output selection also recomputes the active output
            // type from the selection by ref and notifies the view.
            HandleIOutputSelected(e.OutputViewModel);
            ProgrammingHelper.UpdateActiveOutputType(ref _activeOutputType, SelectedIOutputs);
            OnPropertyChanged("ActiveOutputType");
        }

        #endregion Public → Constructor & Methods

        #region IRuleViewModel Interface Implementation

        /// <summary>
        /// Gets the active <see cref="InputViewModel"/>.
        /// </summary>
        /// <value>The active <see cref="InputViewModel"/>.</value>
        public InputViewModel ActiveInputViewModel
        {
            // Forwarded from the owner; owner_PropertyChanged re-raises this name when the owner's
            // value changes.
            get { return _owner.ActiveInputViewModel; }
        }

        public CruiseMode ActiveCruiseMode
        {
            get { return _activeCruiseMode; }
            set
            {
                // An unchanged value returns early, so reselecting the current cruise mode writes
                // nothing; RemoveCruiseInstructionsCommandExecuted uses the field directly to get
                // around this.
                if (value == _activeCruiseMode) return;

                switch (ActiveAccessoryView)
                {
                    case AccessoryView.One:
                        ProgrammingHelper.UpdateCruiseInstructions(ActiveInputViewModel, value, SelectedIOutputs, AccessoryOneViewModel.IOutputViewModels);
                        break;
                    case AccessoryView.Two:
                        ProgrammingHelper.UpdateCruiseInstructions(ActiveInputViewModel, value, SelectedIOutputs, AccessoryTwoViewModel.IOutputViewModels);
                        break;
                }
                _activeCruiseMode = value;
                OnPropertyChanged("ActiveCruiseMode");
            }
        }

        /// <summary>
        /// Gets or sets the current pattern delay.
        /// </summary>
        /// <value>The current pattern delay.</value>
        public Delay ActiveDelay
        {
            get { return _activeDelay; }
            set
            {
                // The new value is passed by ref, so UpdatePatternInstructions may adjust it
                // before it is stored, and _activePhase and _activeOutputType may change in the
                // same call. The override flag counts only an explicit true, so null and false are
                // both passed as false.
                if (value == _activeDelay) return;

                switch (ActiveAccessoryView)
                {
                    case AccessoryView.One:
                        ProgrammingHelper.UpdatePatternInstructions(_configuration, ActiveInputViewModel, SelectedIOutputs, AccessoryOneViewModel.IOutputViewModels, ActiveFlashPattern, ref _activePhase, ref value, ref _activeOutputType, PatternChangeType.Delay, FlashPatternOverrideIsChecked.HasValue && FlashPatternOverrideIsChecked.Value);
                        break;
                    case AccessoryView.Two:
                        ProgrammingHelper.UpdatePatternInstructions(_configuration, ActiveInputViewModel, SelectedIOutputs, AccessoryTwoViewModel.IOutputViewModels, ActiveFlashPattern, ref _activePhase, ref value, ref _activeOutputType, PatternChangeType.Delay, FlashPatternOverrideIsChecked.HasValue && FlashPatternOverrideIsChecked.Value);
                        break;
                }
                _activeDelay = value;
                OnPropertyChanged("ActiveDelay");
            }
        }

        /// <summary>
        /// Gets or sets the current flash pattern.
        /// </summary>
        /// <value>The current flash pattern.</value>
        public CoreFlashPattern ActiveFlashPattern
        {
            get { return _activeFlashPattern; }
            set
            {
                // No equality check, so reassigning the same pattern rewrites the instructions;
                // null is how RemoveFlashPatternCommandExecuted clears the pattern.
                switch (ActiveAccessoryView)
                {
                    case AccessoryView.One:
                        ProgrammingHelper.UpdatePatternInstructions(_configuration, ActiveInputViewModel, SelectedIOutputs, AccessoryOneViewModel.IOutputViewModels, value, ref _activePhase, ref _activeDelay, ref _activeOutputType, PatternChangeType.Pattern, FlashPatternOverrideIsChecked.HasValue && FlashPatternOverrideIsChecked.Value);
                        break;
                    case AccessoryView.Two:
                        ProgrammingHelper.UpdatePatternInstructions(_configuration, ActiveInputViewModel, SelectedIOutputs, AccessoryTwoViewModel.IOutputViewModels, value, ref _activePhase, ref _activeDelay, ref _activeOutputType, PatternChangeType.Pattern, FlashPatternOverrideIsChecked.HasValue && FlashPatternOverrideIsChecked.Value);
                        break;
                }
                _activeFlashPattern = value;
                // After a pattern write the phase and delay may have been changed by ref, so the
                // override state is recomputed and all four dependent properties are notified, not
                // only ActiveFlashPattern.
                ProgrammingHelper.UpdatePatternOverrideCheckBoxState(ActiveInputViewModel, ref _flashPatternOverrideIsChecked, SelectedIOutputs);
                OnPropertyChanged("ActiveFlashPattern");
                OnPropertyChanged("ActiveDelay");
                OnPropertyChanged("ActivePhase");
                OnPropertyChanged("FlashPatternOverrideIsChecked");
            }
        }

        public OutputType ActiveOutputType
        {
            get { return _activeOutputType; }
            set
            {
                // Also called without an equality check; the new output type is passed by ref
                // alongside the current pattern, phase and delay, with
                // PatternChangeType.OutputType telling the helper which value changed.
                switch (ActiveAccessoryView)
                {
                    case AccessoryView.One:
                        ProgrammingHelper.UpdatePatternInstructions(_configuration, ActiveInputViewModel, SelectedIOutputs, AccessoryOneViewModel.IOutputViewModels, ActiveFlashPattern, ref _activePhase, ref _activeDelay, ref value, PatternChangeType.OutputType, FlashPatternOverrideIsChecked.HasValue && FlashPatternOverrideIsChecked.Value);
                        break;
                    case AccessoryView.Two:
                        ProgrammingHelper.UpdatePatternInstructions(_configuration, ActiveInputViewModel, SelectedIOutputs, AccessoryTwoViewModel.IOutputViewModels, ActiveFlashPattern, ref _activePhase, ref _activeDelay, ref value, PatternChangeType.OutputType, FlashPatternOverrideIsChecked.HasValue && FlashPatternOverrideIsChecked.Value);
                        break;
                }
                _activeOutputType = value;
                OnPropertyChanged("ActiveOutputType");
            }
        }

        /// <summary>
        /// Gets or sets the current pattern phase.
        /// </summary>
        /// <value>The current pattern phase.</value>
        public Phase ActivePhase
        {
            get { return _activePhase; }
            set
            {
                // Skips writes for an unchanged phase; the phase commands set this property, so
                // choosing the phase already shown does nothing.
                if (value == _activePhase) return;

                switch (ActiveAccessoryView)
                {
                    case AccessoryView.One:
                        ProgrammingHelper.UpdatePatternInstructions(_configuration, ActiveInputViewModel, SelectedIOutputs, AccessoryOneViewModel.IOutputViewModels, ActiveFlashPattern, ref value, ref _activeDelay, ref _activeOutputType, PatternChangeType.Phase, FlashPatternOverrideIsChecked.HasValue && FlashPatternOverrideIsChecked.Value);
                        break;
                    case AccessoryView.Two:
                        ProgrammingHelper.UpdatePatternInstructions(_configuration, ActiveInputViewModel, SelectedIOutputs, AccessoryTwoViewModel.IOutputViewModels, ActiveFlashPattern, ref value, ref _activeDelay, ref _activeOutputType, PatternChangeType.Phase, FlashPatternOverrideIsChecked.HasValue && FlashPatternOverrideIsChecked.Value);
                        break;
                }
                _activePhase = value;
                OnPropertyChanged("ActivePhase");
            }
        }

        /// <summary>
        /// Gets or sets the current power mode.
        /// </summary>
        /// <value>The current power mode.</value>
        public PowerMode ActivePowerMode
        {
            get { return _activePowerMode; }
            set
            {
                // Same pattern as ActiveCruiseMode: equality skip, power instructions written for
                // the selected outputs of the active slot, then the field is stored.
                if (value == _activePowerMode) return;

                switch (ActiveAccessoryView)
                {
                    case AccessoryView.One:
                        ProgrammingHelper.UpdatePowerInstructions(ActiveInputViewModel, value, SelectedIOutputs, AccessoryOneViewModel.IOutputViewModels);
                        break;
                    case AccessoryView.Two:
                        ProgrammingHelper.UpdatePowerInstructions(ActiveInputViewModel, value, SelectedIOutputs, AccessoryTwoViewModel.IOutputViewModels);
                        break;
                }
                _activePowerMode = value;
                OnPropertyChanged("ActivePowerMode");
            }
        }

        public ICommand AlternatePhaseCommand
        {
            get
            {
                // Gives each selected output the phase its location dictates rather than one
                // shared phase; see UpdateAlternatePhaseCommandExecuted.
                return _alternatePhaseCommand ?? (_alternatePhaseCommand = new RelayCommand(param => UpdateAlternatePhaseCommandExecuted(), param => PhaseDelayCommandCanExecute()));
            }
        }

        #endregion IRuleViewModel Interface Implementation

        #region Private → Methods

        /// <summary>
        /// Opens the dialog whereby the user can update cruise rule(s).
        /// </summary>
        /// <param name="param">The <c>object</c> on which the cruise rule(s) will be applied.</param>
        private void EditCruiseRuleCommandExecuted(object param)
        {
            // Chooses only which slot's outputs are passed; the dialog and rule handling run in
            // ProgrammingHelper, and a view value outside One and Two does nothing.
            switch (ActiveAccessoryView)
            {
                case AccessoryView.One:
                    ProgrammingHelper.EditCruiseRuleCommandExecuted(param, ActiveInputViewModel, AccessoryOneViewModel.IOutputViewModels, _configuration, this, SelectedIOutputs);
                    break;
                case AccessoryView.Two:
                    ProgrammingHelper.EditCruiseRuleCommandExecuted(param, ActiveInputViewModel, AccessoryTwoViewModel.IOutputViewModels, _configuration, this, SelectedIOutputs);
                    break;
            }
        }

        /// <summary>
        /// Opens the dialog whereby the user can update pattern rule(s).
        /// </summary>
        /// <param name="param">The <c>object</c> on which the pattern rule(s) will be applied.</param>
        private void EditPatternRuleCommandExecuted(object param)
        {
            switch (ActiveAccessoryView)
            {
                case AccessoryView.One:
                    ProgrammingHelper.EditPatternRuleCommandExecuted(param, ActiveInputViewModel, AccessoryOneViewModel.IOutputViewModels, _configuration, this, SelectedIOutputs);
                    break;
                case AccessoryView.Two:
                    ProgrammingHelper.EditPatternRuleCommandExecuted(param, ActiveInputViewModel, AccessoryTwoViewModel.IOutputViewModels, _configuration, this, SelectedIOutputs);
                    break;
            }
        }

        /// <summary>
        /// Opens the dialog where the user can update power rule(s).
        /// </summary>
        /// <param name="param">The <c>object</c> on which the power rule(s) will be applied.</param>
        private void EditPowerRuleCommandExecuted(object param)
        {
            switch (ActiveAccessoryView)
            {
                case AccessoryView.One:
                    ProgrammingHelper.EditPowerRuleCommandExecuted(param, ActiveInputViewModel, AccessoryOneViewModel.IOutputViewModels, _configuration, this, SelectedIOutputs);
                    break;
                case AccessoryView.Two:
                    ProgrammingHelper.EditPowerRuleCommandExecuted(param, ActiveInputViewModel, AccessoryTwoViewModel.IOutputViewModels, _configuration, this, SelectedIOutputs);
                    break;
            }
        }

        private AccessoryItemHelper GetSelectedAccessory()
        {
            // Matches by AccessoryId in the active slot's list. Example: AccessoryTwo holding
            // RTX_DUO_6_6_Sedan_Lower returns that list entry; an empty slot returns the None
            // entry; an id absent from the list, such as Output_2 or InnerEdge, returns null.
            switch (ActiveAccessoryView)
            {
                case AccessoryView.One:
                    return _configuration.Controller.AccessoryOne != null
                               ? AvailableAccessories.FirstOrDefault(
                                   accessory => accessory.Id == _configuration.Controller.AccessoryOne.AccessoryId)
                               : AvailableAccessories.FirstOrDefault(accessory => accessory.Id == AccessoryId.None);
                case AccessoryView.Two:
                    return _configuration.Controller.AccessoryTwo != null
                               ? AvailableAccessories.FirstOrDefault(
                                   accessory => accessory.Id == _configuration.Controller.AccessoryTwo.AccessoryId)
                               : AvailableAccessories.FirstOrDefault(accessory => accessory.Id == AccessoryId.None);
                default:
                    // Only reached for a view value other than One and Two; the SelectedAccessory
                    // getter lets this exception propagate.
                    throw new InvalidEnumArgumentException(Strings.InvalidActiveAccessoryViewMessage);
            }
        }

        /// <summary>
        /// Initializes the collection of available patterns for selection in the view.  The explicitly named bar patterns
        /// that are not already among the flash patterns are added to the collection.
        /// </summary>
        /// <returns>The collection view of available flash patterns.</returns>
        private static ICollectionView InitializeAvailableFlashPatterns()
        {
            // Copies PatternReader.FlashPatterns into a new collection, so appending bar patterns
            // never alters the reader's own list.
            Collection<CoreFlashPattern> patternCollection = new Collection<CoreFlashPattern>(PatternReader.FlashPatterns.ToList());

            // Bar patterns are kept only when no pattern in the collection has the same Id; the
            // match is by Id, not by reference.
            IEnumerable<CoreFlashPattern> explicitNameBarPatterns = PatternReader.GetExplicitNameBarPatternCollection().Where(barPattern =>
                                                                                                                              !patternCollection.Exists(
                                                                                                                                  pattern =>
                                                                                                                                  pattern.Id ==
                                                                                                                                  barPattern.Id));

            patternCollection.AddRange(explicitNameBarPatterns);
            // Returns the default view of the new collection, which LoadTrafficAdvisor later
            // refreshes through AvailableFlashPatterns.
            return CollectionViewSource.GetDefaultView(patternCollection);
        }

        private IAccessory LoadIAccessory(AccessoryItemHelper accessoryItemHelper)
        {
            // Returns null for a null helper, null bytes or an empty byte array, so callers get
            // null rather than an exception for those inputs.
            if (accessoryItemHelper == null) return null;

            if (accessoryItemHelper.Bytes == null) return null;

            if (accessoryItemHelper.Bytes.Count() == 0) return null;

            IAccessory iAccessory = null;

            // With XmlResolver null the document does not resolve external resources while
            // loading.
            var xmlDocument = new XmlDocument { XmlResolver = null };
            try
            {
                // The bytes are decoded as ASCII text and parsed as XML; the InnerEdge is built
                // from that document and tagged with the helper's id.
                xmlDocument.LoadXml(Encoding.ASCII.GetString(accessoryItemHelper.Bytes));
                iAccessory = new InnerEdge(xmlDocument) { AccessoryId = accessoryItemHelper.Id };
            }
            catch (Exception exception)
            {
                // Any load or construction failure is shown as a message box and the method
                // returns null instead of throwing.
                MessageBox.Show(exception.Message);
            }
            return iAccessory;
        }

        /// <summary>
        /// For front and rear traffic advisors; load the accessory list boxes.
        /// </summary>
        private void LoadTrafficAdvisor(IAccessory accessory)
        {
            // The active input's PhysicalId is saved first because the block below switches the
            // owner's active input to each traffic advisor macro input in turn; the final
            // assignment uses it to switch back.
            byte bytInputNumberActive = _owner.ActiveInputViewModel.PhysicalId;
            var innerEdge = accessory as InnerEdge;

            if (innerEdge != null)
            {
                #region Lock Interior Outputs with TA Patterns

                // Each macro location is looked up on the controller; a location equal to 0xFF is
                // skipped, as is every location when the InnerEdge reports neither a front nor a
                // rear traffic advisor.
                byte bytInputNumberFront = _configuration.Controller.GetMacroLocation(Macro.Front_TrafficAdvisor_Sequence);
                byte bytInputNumberRear = _configuration.Controller.GetMacroLocation(Macro.Rear_TrafficAdvisor_Sequence);
                byte bytInputNumberCtaSplit = _configuration.Controller.GetMacroLocationByName("TA Split");

                bool hasTrafficAdvisors = innerEdge.HasFrontTrafficAdvisor || innerEdge.HasRearTrafficAdvisor;

                if (!bytInputNumberFront.Equals((byte)0xFF) && hasTrafficAdvisors)
                {
                    // The owner's active input must point at the macro's input before
                    // UpdateExistingTaInstructions runs, so that helper works on the instructions
                    // of that input.
                    _owner.ActiveInputViewModel =
                        _owner.InputViewModels[bytInputNumberFront];

                    _owner.TrafficAdvisorViewModel.UpdateExistingTaInstructions(TADirection.Forward);
                }

                if (!bytInputNumberRear.Equals((byte)0xFF) && hasTrafficAdvisors)
                {
                    _owner.ActiveInputViewModel =
                        _owner.InputViewModels[bytInputNumberRear];

                    _owner.TrafficAdvisorViewModel.UpdateExistingTaInstructions(TADirection.Rearward);
                }

                if (!bytInputNumberCtaSplit.Equals((byte)0xFF) && hasTrafficAdvisors)
                {
                    _owner.ActiveInputViewModel =
                        _owner.InputViewModels[bytInputNumberCtaSplit];

                    _owner.TrafficAdvisorViewModel.UpdateExistingTaInstructions(TADirection.Split);
                }

                #endregion Lock Interior Outputs with TA Patterns
            }

            // Restores the active input that was current on entry, after any of the three macro
            // switches above.
            _owner.ActiveInputViewModel = _owner.InputViewModels[bytInputNumberActive];

            OnPropertyChanged("EnableBarPatterns");
            OnPropertyChanged("EnableCruise");
            OnPropertyChanged("EnablePatterns");
            OnPropertyChanged("EnablePower");

            // The flash pattern view is refreshed and the pattern lists re-announced so the views
            // pick up patterns tied to the newly loaded accessory.
            AvailableFlashPatterns.Refresh(); 
            OnPropertyChanged("AvailableFlashPatterns");

            _owner.RefreshCollectionViewsAfterLightbarImport();
        }

        /// <summary>
        /// Handles disabling/enabling the Phase and Delay Combo Boxes when traffic advisors are selected.
        /// </summary>
        private void LockLightheadsWithTrafficAdvisorPatterns()
        {
            // Set to true only in Pattern view mode; it decides whether outputs that carry traffic
            // advisor instructions get disabled.
            bool lan = false;
            IAccessoryViewModel accessoryViewModel = ActiveAccessoryView == AccessoryView.One ? AccessoryOneViewModel : AccessoryTwoViewModel;
            Collection<TrafficAdvisor> tas = new Collection<TrafficAdvisor>();
            List<IOutputViewModel> accessoryOutputs = new List<IOutputViewModel>();

            // For an InnerEdge, front and rear traffic advisors are gathered along with the slot's
            // lighthead view models.
            var innerEdge = accessoryViewModel?.Accessory as InnerEdge;
            if (innerEdge != null)
            {
                tas.AddRange(innerEdge.GetTrafficAdvisorCollection(TALocation.Front));
                tas.AddRange(innerEdge.GetTrafficAdvisorCollection(TALocation.Rear));
                IEnumerable<LightheadViewModel> lighthead = accessoryViewModel?.IOutputViewModels?.OfType<LightheadViewModel>();
                if (lighthead != null) accessoryOutputs.AddRange(lighthead);
            }

            var expansionModule = accessoryViewModel?.Accessory as ExpansionModule;
            TrafficAdvisorViewModel tavm = _owner?.TrafficAdvisorViewModel;
            if (expansionModule != null && tavm != null)
            {
                // For an ExpansionModule, the traffic advisors are taken for the largest supported
                // lamp count, or 8 when SupportedLampCounts is null, in the owner's current
                // traffic advisor direction, and paired with the slot's plain output view models.
                int lampCount = ExpansionModule.SupportedLampCounts?.Max() ?? 8;
                Collection<TrafficAdvisor> trafficAdvisorsCollection = expansionModule.GetTrafficAdvisorCollection(lampCount, tavm.ActiveDirection);

                if (trafficAdvisorsCollection != null)
                {
                    tas.AddRange(trafficAdvisorsCollection);
                    IEnumerable<OutputViewModel> outputs = accessoryViewModel?.IOutputViewModels?.OfType<OutputViewModel>();
                    if (outputs != null) accessoryOutputs.AddRange(outputs);
                }
            }

            // Any view mode not listed leaves the flag at its initial false.
            switch (ViewMode)
            {
                case ProgrammingViewMode.Pattern:
                    lan = true;
                    break;
                case ProgrammingViewMode.Cruise:
                case ProgrammingViewMode.OutputType:
                case ProgrammingViewMode.Power:
                    lan = false;
                    break;
            }

            // For each output that sits under a traffic advisor lighthead, matched by BitmapIndex:
            // in Pattern mode it is disabled if the current state holds TA instructions for it,
            // and otherwise it is enabled. Example: bitmap 3 with TA instructions is disabled in
            // Pattern mode and enabled in Cruise mode.
            foreach (TrafficAdvisor trafficAdvisor in tas)
            {
                foreach (CoreLighthead lighthead in trafficAdvisor.LightheadCollection)
                {
                    CoreLighthead lighthead1 = lighthead;
                    foreach (IOutputViewModel outputViewModel in accessoryOutputs.Where(lh => lighthead1.BitmapIndex == lh.BitmapIndex))
                    {
                        bool hasTaInstructions =
                                                    TaInstructionHelper.HasTaInstructions(ActiveInputViewModel.ActiveStateViewModel.State.Instructions, (byte)accessoryViewModel.DeviceId,
                                                                                          new Collection<byte> { outputViewModel.BitmapIndex });

                        outputViewModel.IsEnabled = !hasTaInstructions || !lan;

                        LightheadViewModel selectedLightViewModel = outputViewModel as LightheadViewModel;

                        // Other lightheads in the same LightingGroup, excluding itself and group
                        // -1, are disabled in Pattern mode and enabled otherwise, whether or not
                        // they carry TA instructions themselves.
                        if (selectedLightViewModel != null)
                        {
                            foreach (LightheadViewModel lightViewModel in accessoryOutputs.Select(input => input as LightheadViewModel).Where(light => light != null && light.LightingGroup == selectedLightViewModel.LightingGroup && light.BitmapIndex != selectedLightViewModel.BitmapIndex && light.LightingGroup != -1))
                            {
                                lightViewModel.IsEnabled = !lan;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Parse the active <see cref="AccessoryView"/> instructions.
        /// </summary>
        internal void ParseInstructions()
        {
            // Parses the slot chosen by ActiveAccessoryView and then sets output type visibility
            // from that slot's accessory id; a view value outside One and Two does nothing.
            switch (ActiveAccessoryView)
            {
                case AccessoryView.One:
                    ParseInstructions(AccessoryOneViewModel);
                    UpdateOutputTypeVisibility(AccessoryOneViewModel.AccessoryId);
                    break;
                case AccessoryView.Two:
                    ParseInstructions(AccessoryTwoViewModel);
                    UpdateOutputTypeVisibility(AccessoryTwoViewModel.AccessoryId);
                    break;
            }
        }

        /// <summary>
        /// Parses instructions for the current accessory view.
        /// </summary>
        internal void ParseInstructions(IAccessoryViewModel currentAccessoryViewModel)
        {
            // Returns quietly when the owner has no active input or the slot has no view model,
            // which lets the constructor call this before an input exists.
            if (ActiveInputViewModel == null) return;

            if (currentAccessoryViewModel == null) return;

            ProgrammingHelper.ParsePatternInstructions(ActiveInputViewModel, currentAccessoryViewModel.IOutputViewModels, (byte)currentAccessoryViewModel.DeviceId);

            // Runs after the pattern parse, so for outputs matched by traffic advisor instructions
            // the pattern set by ParseTAInstructions is the one left on the view model. It works
            // on the slot chosen by ActiveAccessoryView, not on the argument.
            ParseTAInstructions();

            ProgrammingHelper.ParseCruiseInstructions(ActiveInputViewModel, currentAccessoryViewModel.IOutputViewModels, (byte)currentAccessoryViewModel.DeviceId);
            ProgrammingHelper.ParsePowerInstructions(ActiveInputViewModel, currentAccessoryViewModel.IOutputViewModels, (byte)currentAccessoryViewModel.DeviceId);

            // Passes the backing field by ref, so FlashPatternOverrideCheckBoxIsThreeState is not
            // changed by this update.
            ProgrammingHelper.UpdatePatternOverrideCheckBoxState(ActiveInputViewModel, ref _flashPatternOverrideIsChecked, SelectedIOutputs);
        }

        private void ParseTAInstructions()
        {
            // The lock state is recomputed first, from the active input's current instructions,
            // before pattern values are copied onto the outputs.
            LockLightheadsWithTrafficAdvisorPatterns();
            IAccessoryViewModel accessoryViewModel = ActiveAccessoryView == AccessoryView.One ? AccessoryOneViewModel : AccessoryTwoViewModel;
            // The lamp count comes from the owner's traffic advisor view model; when it is null
            // the expansion module branch below is skipped and only InnerEdge traffic advisors are
            // considered.
            int? expansionLampCount = ActiveAccessoryView == AccessoryView.One ? _owner?.TrafficAdvisorViewModel?.ExpansionTwoLampCount : _owner?.TrafficAdvisorViewModel?.ExpansionOneLampCount;
            Collection<TrafficAdvisor> tas = new Collection<TrafficAdvisor>();
            List<IOutputViewModel> accessoryOutputs = new List<IOutputViewModel>();

            var innerEdge = accessoryViewModel?.Accessory as InnerEdge;
            if (innerEdge != null)
            {
                tas.AddRange(innerEdge.GetTrafficAdvisorCollection(TALocation.Front));
                tas.AddRange(innerEdge.GetTrafficAdvisorCollection(TALocation.Rear));
                IEnumerable<LightheadViewModel> lighthead = accessoryViewModel?.IOutputViewModels?.OfType<LightheadViewModel>();
                if (lighthead != null) accessoryOutputs.AddRange(lighthead);
            }

            var expansionModule = accessoryViewModel?.Accessory as ExpansionModule;
            TrafficAdvisorViewModel tavm = _owner?.TrafficAdvisorViewModel;
            if (expansionModule != null && expansionLampCount != null)
            {
                Collection<TrafficAdvisor> trafficAdvisors = expansionModule.GetTrafficAdvisorCollection((int)expansionLampCount, tavm.ActiveDirection);
                if (trafficAdvisors != null)
                {
                    tas.AddRange(trafficAdvisors);
                    IEnumerable<OutputViewModel> outputs = accessoryViewModel?.IOutputViewModels?.OfType<OutputViewModel>();
                    if (outputs != null) accessoryOutputs.AddRange(outputs);
                }
            }

            foreach (TrafficAdvisor trafficAdvisor in tas)
            {
                TrafficAdvisor localTrafficAdvisor = trafficAdvisor;
                // Selects the active state's single-byte pattern instructions whose device id
                // matches the traffic advisor and whose output number is among its bitmaps.
                IEnumerable<SingleBytePatternInstruction> instructions =
                    ActiveInputViewModel.ActiveStateViewModel.Instructions.OfType<SingleBytePatternInstruction>().
                        Where(instruction => (instruction.DeviceId == localTrafficAdvisor.DeviceId) && localTrafficAdvisor.BitmapCollection.Contains(instruction.OutputNumber));
                if (instructions.Any())
                {
                    foreach (SingleBytePatternInstruction instruction in instructions)
                    {
                        SingleBytePatternInstruction localInstruction = instruction;
                        IEnumerable<IOutputViewModel> lightheadViewModels = accessoryOutputs.Where(lightheadViewModel =>
                                                                                           lightheadViewModel.BitmapIndex ==
                                                                                           localInstruction.OutputNumber);

                        foreach (IOutputViewModel outputViewModel in lightheadViewModels)
                        {
                            // Each matching output gets the pattern returned by
                            // GetTAPatternCloneById for the instruction's pattern id, and its
                            // Phase and Delay are then set from that instruction before every
                            // property is re-announced.
                            outputViewModel.FlashPattern = PatternReader.GetTAPatternCloneById((FlashPatternId)instruction.Pattern);
                            outputViewModel.FlashPattern.Phase = instruction.Phase;
                            outputViewModel.FlashPattern.Delay = instruction.Delay;
                            outputViewModel.ThrowAllOnPropertyChanged();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles the selection and de-selection of light output(s).
        /// </summary>
        /// <param name="iOutputViewModel">The output that was selected or de-selected by user interaction.</param>
        private void HandleIOutputSelected(IOutputViewModel iOutputViewModel)
        {
            // The output's IsChecked has already changed when this runs, so that flag decides
            // whether it joins or leaves SelectedIOutputs; other outputs with the same bitmap
            // index are set to match.
            if (iOutputViewModel.IsChecked)
            {
                SelectedIOutputs.Add(iOutputViewModel);
                SetSelectedDuplicateBitmapLights(iOutputViewModel, true);

                // In Pattern mode, checking a grouped lighthead (LightingGroup not -1) unchecks
                // any other selected lighthead from the same group.
                if (iOutputViewModel is LightheadViewModel &&
                    (iOutputViewModel as LightheadViewModel).LightingGroup != -1 &&
                    ViewMode == ProgrammingViewMode.Pattern)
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
            OnPropertyChanged("FindOutputReferencesEnabled");

            // The combo values are refreshed through their backing fields by ref rather than
            // through the setters, because the setters write instructions and a mere selection
            // change must not rewrite them. PatternMode chooses whether the bar pattern or the
            // flash pattern combo is refreshed.
            switch (PatternMode)
            {
                case PatternMode.BarPattern:
                    ProgrammingHelper.UpdateActiveBarPatternComboBox(ref _activeBarPattern, SelectedIOutputs,
                                                                     AvailableBarPatterns);
                    OnPropertyChanged("ActiveBarPattern");
                    break;
                case PatternMode.Normal:
                    ProgrammingHelper.UpdateActiveFlashPattern(ref _activeFlashPattern, SelectedIOutputs,
                                                               AvailableFlashPatterns.OfType<CoreFlashPattern>());
                    OnPropertyChanged("ActiveFlashPattern");
                    break;
            }

            // Phase, delay, cruise mode, power mode and the override flag are all recomputed from
            // the new selection, and every Enable* property is re-announced because each depends
            // on the selection.
            ProgrammingHelper.UpdateActivePhase(ref _activePhase, SelectedIOutputs);
            base.OnPropertyChanged("ActivePhase");

            ProgrammingHelper.UpdateActiveDelay(ref _activeDelay, SelectedIOutputs);
            base.OnPropertyChanged("ActiveDelay");
            ProgrammingHelper.UpdateActiveCruiseMode(ref _activeCruiseMode, SelectedIOutputs);
            OnPropertyChanged("ActiveCruiseMode");
            ProgrammingHelper.UpdateActivePowerMode(ref _activePowerMode, SelectedIOutputs);
            ProgrammingHelper.UpdatePatternOverrideCheckBoxState(ActiveInputViewModel, ref _flashPatternOverrideIsChecked, SelectedIOutputs);
            OnPropertyChanged("ActivePowerMode");
            OnPropertyChanged("EnableBarPatterns");
            OnPropertyChanged("EnableCruise");
            OnPropertyChanged("EnablePatterns");
            OnPropertyChanged("EnablePower");
            OnPropertyChanged("EnablePhaseDelayControls");
            OnPropertyChanged("EnableSimplifiedPhaseDelayControls");
            OnPropertyChanged("FlashPatternOverrideIsChecked");
        }

        private void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a change of the owner's active input is handled: the name is re-raised, the
            // selection cleared, and the new input's instructions parsed into the active slot. Any
            // other property name is ignored.
            if (e.PropertyName == "ActiveInputViewModel")
            {
                OnPropertyChanged("ActiveInputViewModel");
                ClearAccessorySelectedIOutputs();
                ParseInstructions();
            }
        }

        /// <summary>
        /// Determines if a UpdatePhaseCommand can execute for the phase/delay combo boxes.  If one or more lightheads with a bar pattern are selected
        /// this will return <c>false</c>.
        /// </summary>
        /// <returns><c>true</c> if none of the selected lightheads has a bar pattern associated with them; otherwise, <c>false</c>.</returns>
        private bool PhaseDelayCommandCanExecute()
        {
            return EnablePhaseDelayControls;
        }

        /// <summary>
        /// Removes the currently selected bar pattern.
        /// </summary>
        private void RemoveBarPatternCommandExecuted()
        {
            // Goes through the ActiveBarPattern setter, so null is written as the bar pattern for
            // every selected output.
            ActiveBarPattern = null;
        }

        /// <summary>
        /// Determines if a RemoveCruiseInstructionsCommand can execute.
        /// </summary>
        /// <returns><c>true</c> if at least one output is selected; otherwise, <c>false</c>.</returns>
        private bool RemoveCruiseInstructionsCommandCanExecute()
        {
            return SelectedIOutputs != null && SelectedIOutputs.Count > 0;
        }

        /// <summary>
        /// Removes cruise instructions for the currently selected <c>object</c>(s).
        /// </summary>
        private void RemoveCruiseInstructionsCommandExecuted()
        {
            // The field is written directly, which skips the setter's equality check, so Disabled
            // is written even when the cruise mode shown is already Disabled.
            _activeCruiseMode = CruiseMode.Disabled;
            switch (ActiveAccessoryView)
            {
                case AccessoryView.One:
                    ProgrammingHelper.UpdateCruiseInstructions(ActiveInputViewModel, _activeCruiseMode, SelectedIOutputs, AccessoryOneViewModel.IOutputViewModels);
                    break;
                case AccessoryView.Two:
                    ProgrammingHelper.UpdateCruiseInstructions(ActiveInputViewModel, _activeCruiseMode, SelectedIOutputs, AccessoryTwoViewModel.IOutputViewModels);
                    break;
            }

            OnPropertyChanged("ActiveCruiseMode");
        }

        /// <summary>
        /// Removes the selected flash pattern.
        /// </summary>
        private void RemoveFlashPatternCommandExecuted()
        {
            // Each assignment goes through its setter and writes instructions, so the selected
            // outputs are reset to no pattern, no phase and Disabled delay.
            ActiveFlashPattern = null;
            // Phase.None is the setter's equality-checked value, so it writes only when the
            // current phase differs; the same holds for the Disabled delay below.
            ActivePhase = Phase.None;
            ActiveDelay = Delay.Disabled;
        }

        /// <summary>
        /// Determines if a RemovePowerInstructionsCommand can execute.
        /// </summary>
        /// <returns><c>true</c> if at least one output is selected; otherwise, <c>false</c>.</returns>
        private bool RemovePowerInstructionsCommandCanExecute()
        {
            return SelectedIOutputs != null && SelectedIOutputs.Count > 0;
        }

        /// <summary>
        /// Removes power instructions for the currently selected <c>object</c>(s).
        /// </summary>
        private void RemovePowerInstructionsCommandExecuted()
        {
            // Same approach as cruise removal: the field is set directly so that Disabled is
            // always written for the selected outputs of the active slot.
            _activePowerMode = PowerMode.Disabled;
            switch (ActiveAccessoryView)
            {
                case AccessoryView.One:
                    ProgrammingHelper.UpdatePowerInstructions(ActiveInputViewModel, _activePowerMode, SelectedIOutputs, AccessoryOneViewModel.IOutputViewModels);
                    break;
                case AccessoryView.Two:
                    ProgrammingHelper.UpdatePowerInstructions(ActiveInputViewModel, _activePowerMode, SelectedIOutputs, AccessoryTwoViewModel.IOutputViewModels);
                    break;
            }

            OnPropertyChanged("ActivePowerMode");
        }

        /// <summary>
        /// Remove the traffic advisor patterns based on the TrafficAdvisor instruction that was removed.
        /// </summary>
        /// <param name="trafficAdvisor">The traffic advisor instruction.</param>
        internal void RemoveTrafficAdvisorPatterns(TrafficAdvisor trafficAdvisor)
        {
            // The traffic advisor's device id is compared with each slot separately, so a slot is
            // cleared only when its device id matches; both are cleared if both match.
            if (trafficAdvisor.DeviceId == (byte)AccessoryOneViewModel.DeviceId)
                AccessoryOneViewModel.RemoveTrafficAdvisorPatterns(trafficAdvisor.BitmapCollection);

            if (trafficAdvisor.DeviceId == (byte)AccessoryTwoViewModel.DeviceId)
                AccessoryTwoViewModel.RemoveTrafficAdvisorPatterns(trafficAdvisor.BitmapCollection);
        }

        /// <summary>
        /// Update all output view model corresponding to the selected bitmap index to be checked.
        /// </summary>
        /// <param name="iOutputViewModel">The selected <c>IOutputViewModel</c>.</param>
        /// <param name="value">The selected value.</param>
        private void SetSelectedDuplicateBitmapLights(IOutputViewModel iOutputViewModel, bool value)
        {
            // Works on a ToList snapshot of the active slot's outputs, or on an empty collection
            // when there is no view model. Example: two views with bitmap index 5, where checking
            // one checks the other; the source view is skipped because its IsChecked already
            // matches itself.
            foreach (IOutputViewModel outputViewModel in (ActiveAccessoryView == AccessoryView.One ? AccessoryOneViewModel : AccessoryTwoViewModel)?.IOutputViewModels?.ToList() ?? new ObservableCollection<IOutputViewModel>())
            {
                if (outputViewModel.BitmapIndex == iOutputViewModel.BitmapIndex && outputViewModel.IsChecked != iOutputViewModel.IsChecked)
                {
                    outputViewModel.IsChecked = value;
                }
            }
        }

        /// <summary>
        /// Select the “Simultaneous” Phase for the selected lights.
        /// </summary>
        private void SimultaneousPhaseCommandExecuted()
        {
            // Goes through the ActivePhase setter, so the instructions are written only if the
            // phase differs from the one shown.
            ActivePhase = Phase.Simultaneous;
        }

        /// <summary>
        /// Select the “Sync” Delay for the selected lights.
        /// </summary>
        private void SynchDelayCommandExecuted()
        {
            ActiveDelay = Delay.Sync;
        }

        /// <summary>
        /// Updates the <c>IAccessoryViewModel</c>(s) based on user selections in the programming window.
        /// </summary>
        private void UpdateAccessoryViewModels()
        {
            // Only the active slot is rebuilt; its old view model is disposed before the new one
            // is built from the controller's current accessory for that slot.
            switch (ActiveAccessoryView)
            {
                case AccessoryView.One:
                    if (AccessoryOneViewModel != null) AccessoryOneViewModel.Dispose();
                    AccessoryOneViewModel = new IAccessoryViewModel(this, _configuration.Controller.AccessoryOne);
                    UpdateOutputTypeVisibility(AccessoryOneViewModel.AccessoryId);
                    break;
                case AccessoryView.Two:
                    if (AccessoryTwoViewModel != null) AccessoryTwoViewModel.Dispose();
                    AccessoryTwoViewModel = new IAccessoryViewModel(this, _configuration.Controller.AccessoryTwo);
                    UpdateOutputTypeVisibility(AccessoryTwoViewModel.AccessoryId);
                    break;
            }
        }

        private void UpdateAlternatePhaseCommandExecuted()
        {
            // Returns without effect when the active slot has no view model.
            IAccessoryViewModel accessory = ActiveAccessoryView == AccessoryView.One ? AccessoryOneViewModel : AccessoryTwoViewModel;
            if (accessory == null) return;
            foreach (IOutputViewModel selectedLight in SelectedIOutputs)
            {
                // Each output is written on its own with a one-item collection, because its phase
                // is looked up from its own bitmap index in the slot's port mapping table.
                var selectedLightLocation = new ObservableCollection<IOutputViewModel> { selectedLight };

                //switch between simultaneous and side-to-side
                Phase phase = BarMapping.GetPhaseByLocation(accessory.PortMappingTableKey, selectedLight.BitmapIndex);

                ProgrammingHelper.UpdateFlashPatternInstructions(ActiveInputViewModel, (byte)accessory.DeviceId, selectedLightLocation, phase);
            }
            // The combined phase is then read back from the selection into the field, bypassing
            // the ActivePhase setter so nothing is rewritten.
            ProgrammingHelper.UpdateActivePhase(ref _activePhase, SelectedIOutputs);
            base.OnPropertyChanged("ActivePhase");
        }

        /// <summary>
        /// Applies the flash pattern override choice to the selected outputs.
        /// </summary>
        private void UpdateFlashPatternOverrideIsCheckedCommandExecuted()
        {
            // An indeterminate override choice writes nothing; only true or false is applied.
            if (!FlashPatternOverrideIsChecked.HasValue) return;
            foreach (IOutputViewModel selectedLightViewModel in SelectedIOutputs)
            {
                // The "on" instruction is written for the active accessory's device id, and its
                // value is the inverse of the override flag.
                ActiveInputViewModel.ActiveStateViewModel.State.UpdateOnInstruction((byte)(ActiveAccessoryView == AccessoryView.One ? AccessoryOneViewModel : AccessoryTwoViewModel).DeviceId,
                                                                                    !FlashPatternOverrideIsChecked.Value,
                                                                                    new Collection<byte>
                                                                                        {
                                                                                            selectedLightViewModel.
                                                                                                BitmapIndex
                                                                                        });
                // The output's own override flag is set to match the choice, alongside the
                // instruction written for it.
                selectedLightViewModel.FlashPatternOverrideIsChecked = FlashPatternOverrideIsChecked.HasValue && FlashPatternOverrideIsChecked.Value;
            }
        }

        private void UpdateOutputTypeVisibility(AccessoryId id)
        {
            // Only Output_2 and Output_3 accessories show the output type controls.
            switch (id)
            {
                case AccessoryId.Output_2:
                case AccessoryId.Output_3:
                    OutputTypeVisibility = Visibility.Visible;
                    break;
                default:
                    OutputTypeVisibility = Visibility.Collapsed;

                    // When the controls are hidden while OutputType mode is active, the field is
                    // set straight to Pattern, so the ViewMode setter's selection clearing and
                    // traffic advisor locking do not run here.
                    if (ViewMode == ProgrammingViewMode.OutputType)
                    {
                        _viewMode = ProgrammingViewMode.Pattern;
                        OnPropertyChanged("ViewMode");
                    }
                    break;
            }
        }

        /// <summary>
        /// Updates the selected <c>AccessoryItemHelper</c>.
        /// </summary>
        /// <param name="value">The selected  <c>AccessoryItemHelper</c>.</param>
        private void UpdateSelectedAccessory(AccessoryItemHelper value)
        {
            // The controller's accessory is replaced before the view model is rebuilt from it, and
            // instructions are parsed last into the new outputs.
            switch (ActiveAccessoryView)
            {
                case AccessoryView.One:
                    ChangeAccessoryOne(value);
                    break;
                case AccessoryView.Two:
                    ChangeAccessoryTwo(value);
                    break;
            }

            UpdateAccessoryViewModels();
            ParseInstructions();
        }

        private void UpdateSelectedGroupedLights(LightheadViewModel selectedLightViewModel)
        {
            // Iterates a ToList snapshot of the selected lightheads, unchecking those in the same
            // LightingGroup (not -1) other than the one just selected.
            foreach (LightheadViewModel lightViewModel in SelectedIOutputs.OfType<LightheadViewModel>().ToList().Where(lightViewModel => lightViewModel.LightingGroup == selectedLightViewModel.LightingGroup && lightViewModel.BitmapIndex != selectedLightViewModel.BitmapIndex && lightViewModel.LightingGroup != -1))
            {
                lightViewModel.IsChecked = false;
            }
        }

        /// <summary>
        /// Applies the location based delay to each of the selected lights.
        /// </summary>
        private void UpdateUnsynchDelayCommandExecuted()
        {
            // Same per-output approach as the alternate phase command, using the delay that
            // BarMapping gives for each output's location in the slot's port mapping table.
            IAccessoryViewModel accessory = ActiveAccessoryView == AccessoryView.One ? AccessoryOneViewModel : AccessoryTwoViewModel;
            if (accessory == null) return;
            foreach (IOutputViewModel selectedLight in SelectedIOutputs)
            {
                var selectedLightLocation = new ObservableCollection<IOutputViewModel> { selectedLight };

                Delay delay = BarMapping.GetDelayByLocation(accessory.PortMappingTableKey, selectedLight.BitmapIndex);

                ProgrammingHelper.UpdateFlashPatternInstructions(ActiveInputViewModel, (byte)accessory.DeviceId, selectedLightLocation, delay);
            }
            // The combined delay is read back into the field without the ActiveDelay setter, so no
            // further instructions are written.
            ProgrammingHelper.UpdateActiveDelay(ref _activeDelay, SelectedIOutputs);
            base.OnPropertyChanged("ActiveDelay");
        }

        #endregion Private → Methods

        #region IDisposable Implementation

        /// <summary>
        /// Runs its cleanup at most once: the owner handler is removed so the owner's property
        /// changes no longer reach this instance, and both slot view models are disposed.
        /// base.Dispose is called on every invocation.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            //Only run the dispose process a single time
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_owner != null)
                        _owner.PropertyChanged -= owner_PropertyChanged;

                    if (AccessoryOneViewModel != null) AccessoryOneViewModel.Dispose();

                    if (AccessoryTwoViewModel != null) AccessoryTwoViewModel.Dispose();
                }

                _disposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion IDisposable Implementation
    }
}
