/*
 * Presents the lightbar's lightheads for programming the owner's active input, and keeps their
 * lighting instructions in step with the controller configuration. The lighthead view models are
 * built from the configured lightbar, and checking them builds a selection. The Active* setters
 * push a cruise, power, flash pattern, phase or delay value through ProgrammingHelper into the
 * active input for every selected lighthead. Selection changes read those values back from the
 * selection without writing anything, and a change of the owner's active input clears the
 * selection and reparses that input's instructions. Importing, removing and replacing a lightbar
 * rewrite the controller's lightbar and its instructions, and they also touch the traffic advisor
 * view models held by the owner.
 */
namespace Alrano.CenCom.Sapphire.ViewModel
{
    #region

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Input;
    using System.Xml;
    using System.Xml.XPath;

    using Alrano.Controllers;
    using Alrano.IO.Enums;
    using Alrano.IO.FlashPattern;
    using Alrano.IO.Input;
    using Alrano.IO.Instructions;
    using Alrano.IO.Output;
    using Alrano.Infrastructure;
    using Alrano.CenCom.Sapphire.CommonDialogs;
    using Alrano.CenCom.Sapphire.Enums;
    using Alrano.CenCom.Sapphire.Model;
    using Alrano.CenCom.Sapphire.Properties;

    #endregion

    /// <summary>
    /// Holds one subscription to the owner's PropertyChanged, made in the constructor, which only
    /// Dispose releases.
    /// </summary>
    public class LightbarViewModel : ViewModelBase
    {
        #region Fields

        /// <summary>
        /// Taken from the owner at construction; every controller read and write in this class
        /// (lightbar, inputs, macro locations) goes through it.
        /// </summary>
        private readonly CenComConfiguration _configuration;

        /// <summary>
        /// Makes Dispose unhook the event handlers only once.
        /// </summary>
        private bool _disposed;

        /// <summary>
        /// Supplies the active input and the traffic advisor view models, and its property changes
        /// drive owner_PropertyChanged.
        /// </summary>
        private ProgramViewModel _owner;

        /// <summary>
        /// Shows the import errors that end ImportLightbarCommandExecuted early.
        /// </summary>
        private readonly StatusBarViewModel _statusBarViewModel;

        /// <summary>
        /// The Active* fields mirror the current selection, and
        /// LightheadViewModel_LightheadSelectedEvent writes them by ref, bypassing the setters so
        /// that no instructions are rewritten.
        /// </summary>
        private CruiseMode _activeCruiseMode;

        /// <summary>
        /// Starts at Delay.Default, the same value RemoveFlashPatternCommandExecuted restores.
        /// </summary>
        private Delay _activeDelay = Delay.Default;

        /// <summary>
        /// Can be null, which is the value RemoveFlashPatternCommandExecuted assigns.
        /// </summary>
        private CoreFlashPattern _activeFlashPattern;

        /// <summary>
        /// ProgrammingHelper may rewrite this by ref from the ActiveFlashPattern setter, as it may
        /// _activeDelay.
        /// </summary>
        private Phase _activePhase;

        private PowerMode _activePowerMode;

        /// <summary>
        /// Like the other ICommand fields, created on first read of its property and reused
        /// afterwards.
        /// </summary>
        private ICommand _deselectAllCommand;

        private ICommand _importLightbarCommand;

        /// <summary>
        /// Replaced by a new collection in InitializeLightheadViewModels and set to null in
        /// Dispose, so the getter recreates it when needed.
        /// </summary>
        private ObservableCollection<LightheadViewModel> _lightheadViewModels;

        private ICommand _removeCruiseCommand;

        private ICommand _removeFlashPatternCommand;

        private ICommand _removeLightbarCommand;

        private ICommand _removeLowPowerCommand;

        private ICommand _replaceDefaultLightbarCommand;

        /// <summary>
        /// Holds the lightheads whose IsChecked is true, kept by the selection handler; every
        /// Active* setter writes its value to these lightheads only.
        /// </summary>
        private ObservableCollection<LightheadViewModel> _selectedLightheads;

        /// <summary>
        /// Grouped selection in LightheadViewModel_LightheadSelectedEvent only happens while this
        /// is Pattern.
        /// </summary>
        private LightheadViewMode _viewMode = LightheadViewMode.Pattern;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Copies the configuration and status bar references from the owner once, so later
        /// replacements on the owner are not seen here.
        /// </summary>
        public LightbarViewModel(ProgramViewModel owner)
        {
            // Checked before subscribing, so a null owner leaves no handler attached.
            if (owner == null)
            {
                throw new ArgumentNullException(Strings.OwnerParameter);
            }

            _owner = owner;
            _owner.PropertyChanged += owner_PropertyChanged;
            _configuration = owner.Configuration;
            _statusBarViewModel = owner.StatusBarViewModel;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// The setter returns early on an equal value, so instructions are only rewritten when the
        /// mode really changes.
        /// </summary>
        public CruiseMode ActiveCruiseMode
        {
            get
            {
                return _activeCruiseMode;
            }

            set
            {
                if (value == _activeCruiseMode)
                {
                    return;
                }

                // Writes the instructions for the new value before the field and notification
                // change; with no selection, the helper receives an empty collection.
                ProgrammingHelper.UpdateCruiseInstructions(ActiveInputViewModel, DeviceId.Lightbar, SelectedLightheads, value);

                _activeCruiseMode = value;
                OnPropertyChanged("ActiveCruiseMode");
            }
        }

        /// <summary>
        /// Same pattern as ActiveCruiseMode, but the delay goes through the flash pattern update.
        /// </summary>
        public Delay ActiveDelay
        {
            get
            {
                return _activeDelay;
            }

            set
            {
                if (value == _activeDelay)
                {
                    return;
                }

                ProgrammingHelper.UpdateFlashPatternInstructions(ActiveInputViewModel, DeviceId.Lightbar, SelectedLightheads, value);

                _activeDelay = value;
                OnPropertyChanged("ActiveDelay");
            }
        }

        /// <summary>
        /// Unlike the other setters this one has no equality check. The helper may overwrite
        /// _activeDelay and _activePhase by ref, which is why three notifications follow.
        /// </summary>
        public CoreFlashPattern ActiveFlashPattern
        {
            get
            {
                return _activeFlashPattern;
            }

            set
            {
                ProgrammingHelper.UpdateFlashPatternInstructions(ActiveInputViewModel, DeviceId.Lightbar, SelectedLightheads, LightheadViewModels, value, ref _activeDelay, ref _activePhase);

                _activeFlashPattern = value;
                OnPropertyChanged("ActiveFlashPattern");
                OnPropertyChanged("ActivePhase");
                OnPropertyChanged("ActiveDelay");
            }
        }

        /// <summary>
        /// A pass-through to the owner; its change notice is raised from owner_PropertyChanged.
        /// </summary>
        public InputViewModel ActiveInputViewModel
        {
            get
            {
                return _owner.ActiveInputViewModel;
            }
        }

        /// <summary>
        /// Returns early on an equal value, then writes the phase to the selected lightheads before
        /// storing it.
        /// </summary>
        public Phase ActivePhase
        {
            get
            {
                return _activePhase;
            }

            set
            {
                if (value == _activePhase)
                {
                    return;
                }

                ProgrammingHelper.UpdateFlashPatternInstructions(ActiveInputViewModel, DeviceId.Lightbar, SelectedLightheads, value);

                _activePhase = value;
                OnPropertyChanged("ActivePhase");
            }
        }

        /// <summary>
        /// Returns early on an equal value, then writes power instructions for the selected
        /// lightheads before storing the value.
        /// </summary>
        public PowerMode ActivePowerMode
        {
            get
            {
                return _activePowerMode;
            }

            set
            {
                if (value == _activePowerMode)
                {
                    return;
                }

                ProgrammingHelper.UpdatePowerInstructions(ActiveInputViewModel, DeviceId.Lightbar, SelectedLightheads, value);

                _activePowerMode = value;
                OnPropertyChanged("ActivePowerMode");
            }
        }

        /// <summary>
        /// Static, so every instance shares the list PatternReader exposes.
        /// </summary>
        public static Collection<CoreFlashPattern> AvailableFlashPatterns
        {
            get
            {
                return PatternReader.FlashPatterns;
            }
        }

        /// <summary>
        /// Computed again on every read; owner_PropertyChanged notifies it when the active input
        /// changes.
        /// </summary>
        public string DefaultImagePath
        {
            get
            {
                return GetDefaultLightbarImage();
            }
        }

        /// <summary>
        /// Visible only when exactly 49 lighthead view models are loaded; LightbarVisibility is its
        /// inverse.
        /// </summary>
        public Visibility DefaultPlaceholderVisibility
        {
            get
            {
                return LightheadViewModels.Count == 49 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        public ICommand DeselectAllCommand
        {
            get
            {
                if (_deselectAllCommand == null)
                {
                    // Clears the selection through the helper, which receives both the selection
                    // and all lightheads.
                    _deselectAllCommand = new RelayCommand(param => ProgrammingHelper.ClearSelectedLightheads(SelectedLightheads, LightheadViewModels));
                }

                return _deselectAllCommand;
            }
        }

        public ICommand ImportLightbarCommand
        {
            get
            {
                if (_importLightbarCommand == null)
                {
                    // Can run only while no lightheads are loaded; see
                    // ImportLightbarCommandCanExecute.
                    _importLightbarCommand = new RelayCommand(param => ImportLightbarCommandExecuted(), param => ImportLightbarCommandCanExecute());
                }

                return _importLightbarCommand;
            }
        }

        public Visibility ImportPlaceholderVisibility
        {
            get
            {
                // A count cannot be negative, so this is Visible exactly when the collection is
                // empty.
                return LightheadViewModels.Count <= 0 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// InitializeLightheadViewModels replaces the collection instead of filling it, so it
        /// raises a change notice for this property itself.
        /// </summary>
        public ObservableCollection<LightheadViewModel> LightheadViewModels
        {
            get
            {
                if (_lightheadViewModels == null)
                {
                    _lightheadViewModels = new ObservableCollection<LightheadViewModel>();
                }

                return _lightheadViewModels;
            }
        }

        public Visibility LightbarVisibility
        {
            get
            {
                return DefaultPlaceholderVisibility == Visibility.Visible ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        public ICommand RemoveCruiseCommand
        {
            get
            {
                if (_removeCruiseCommand == null)
                {
                    _removeCruiseCommand = new RelayCommand(param => RemoveCruiseCommandExecuted());
                }

                return _removeCruiseCommand;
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
                    // Passes true so that every lightbar instruction is removed; an import over an
                    // existing lightbar passes false instead.
                    _removeLightbarCommand = new RelayCommand(param => RemoveLightbarCommandExecuted(true), param => RemoveLightbarCommandCanExecute());
                }

                return _removeLightbarCommand;
            }
        }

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

        public ObservableCollection<LightheadViewModel> SelectedLightheads
        {
            get
            {
                if (_selectedLightheads == null)
                {
                    _selectedLightheads = new ObservableCollection<LightheadViewModel>();
                }

                return _selectedLightheads;
            }
        }

        /// <summary>
        /// Changing the mode clears the selection first, so lightheads chosen in one mode are not
        /// still selected in the other.
        /// </summary>
        public LightheadViewMode ViewMode
        {
            get
            {
                return _viewMode;
            }

            set
            {
                if (value == _viewMode)
                {
                    return;
                }

                ProgrammingHelper.ClearSelectedLightheads(SelectedLightheads, LightheadViewModels);

                _viewMode = value;
                OnPropertyChanged("ViewMode");
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Chooses an image by the active input's PhysicalId. IDs 20, 21 and 22 always map to a
        /// slide image. IDs 13, 14 and 15 map to a switch image only when States[1] holds the
        /// matching alley or takedown instruction, so those inputs need at least two states. Any
        /// other case gets the locked image. For example, ID 14 without a right alley instruction
        /// breaks out of the switch and returns the locked path.
        /// </summary>
        private string GetDefaultLightbarImage()
        {
            switch (ActiveInputViewModel.Input.PhysicalId)
            {
                case 20:
                    return "../Images/defaultLightbarSlide1.png";
                case 21:
                    return "../Images/defaultLightbarSlide2.png";
                case 22:
                    return "../Images/defaultLightbarSlide3.png";
                case 13:
                    if (ActiveInputViewModel.Input.States[1].HasLeftAlleyInstruction())
                    {
                        return "../Images/defaultSwitch14.png";
                    }

                    break;

                case 14:
                    if (ActiveInputViewModel.Input.States[1].HasRightAlleyInstruction())
                    {
                        return "../Images/defaultSwitch15.png";
                    }

                    break;

                case 15:
                    if (ActiveInputViewModel.Input.States[1].HasTakedownsInstruction())
                    {
                        return "../Images/defaultSwitch16.png";
                    }

                    break;
            }

            return "../Images/defaultLightbarLocked.png";
        }

        /// <summary>
        /// True only for an empty lightbar, so an import never runs over loaded lightheads through
        /// this command.
        /// </summary>
        private bool ImportLightbarCommandCanExecute()
        {
            if (LightheadViewModels.Count == 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Runs the steps in order: dialog, file name checks, removal of any existing lightbar, XML
        /// load, root check, controller load, view model rebuild, light sensor, then traffic
        /// advisor instructions. Each failing check reports to the status bar and returns.
        /// </summary>
        private void ImportLightbarCommandExecuted()
        {
            var openFileDialog = GlobalMethods.GetOpenFileDialog(true, true, true, Strings.FileDialogLightbarFilter);
            openFileDialog.ShowDialog();

            // An empty FileName is taken as a cancelled dialog and ends the import silently.
            if (string.IsNullOrEmpty(openFileDialog.FileName))
            {
                return;
            }

            // Only checks that the file name contains the extension text somewhere.
            if (!System.IO.Path.GetFileName(openFileDialog.FileName).Contains(Strings.LightbarExtension))
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError, Strings.LightbarFileExtensionMismatchError);
                return;
            }

            // Passing false clears only the lightbar instructions on the traffic advisor inputs
            // and leaves other inputs' instructions in place. This happens before the file is
            // parsed, so a load failure below leaves the lightbar empty.
            if (_configuration.Controller.Lightbar.Lightheads.Count > 0)
            {
                RemoveLightbarCommandExecuted(false);
            }

            // Each catch reports the exception to the status bar and returns before the controller
            // is changed.
            var lightbarDocument = new XmlDocument();
            try
            {
                lightbarDocument.Load(openFileDialog.FileName);
            }
            catch (XmlException ex)
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError, ex);
                return;
            }
            catch (ArgumentNullException ex)
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError, ex);
                return;
            }
            catch (ArgumentException ex)
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError, ex);
                return;
            }
            catch (PathTooLongException ex)
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError, ex);
                return;
            }
            catch (DirectoryNotFoundException ex)
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError, ex);
                return;
            }
            catch (FileNotFoundException ex)
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError, ex);
                return;
            }
            catch (IOException ex)
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError, ex);
                return;
            }
            catch (UnauthorizedAccessException ex)
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError, ex);
                return;
            }
            catch (NotSupportedException ex)
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError, ex);
                return;
            }
            catch (System.Security.SecurityException ex)
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError, ex);
                return;
            }

            // Compares the root element name ordinally, so case must match exactly.
            if (string.Compare(lightbarDocument.DocumentElement.Name, Strings.LightbarFileRootXmlName, StringComparison.Ordinal) != 0)
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError, Strings.LightbarFileInvalidRootElemenError);
                return;
            }

            // Must come before InitializeLightheadViewModels, because that method builds from
            // Lightbar.Lightheads.
            _configuration.Controller.Lightbar.LoadLightbar(lightbarDocument);

            InitializeLightheadViewModels();

            if (_configuration.Controller.Lightbar.AutoHighLow)
            {
                // Uses input 55, the same input whose states RemoveLightbarCommandExecuted clears
                // when AutoHighLow is set.
                _configuration.Controller.LoadLightbarLightSensor(55);
            }

            // The traffic advisor steps stop at the first missing piece; the flash update below is
            // only reached when the direction view model and its rear pattern both exist.
            if (_owner.TaDirectionViewModel == null)
            {
                return;
            }

            var taPattern = _owner.TaDirectionViewModel.RetrieveArmRearTAPattern();

            if (taPattern == null)
            {
                return;
            }

            var tALocation = _configuration.Controller.GetMacroLocation(Macro.TrafficAdvisorDirection);

            // byte.MaxValue is treated as no location, so the rear instructions are skipped.
            if (!tALocation.Equals(byte.MaxValue))
            {
                _owner.TaDirectionViewModel.AddRearTAInstructions(tALocation, taPattern);
            }

            if (_owner.TaFlashViewModel == null)
            {
                return;
            }

            var tAFlashLocation = _configuration.Controller.GetMacroLocation(Macro.TrafficAdvisorFlash);

            if (!tAFlashLocation.Equals(byte.MaxValue))
            {
                _owner.TaFlashViewModel.UpdateRearTAInstructions(tAFlashLocation);
            }
        }

        /// <summary>
        /// Each call subscribes to every new lighthead and raises the notices for the collection
        /// and all three visibility properties, then refreshes the owner's photocell visibility.
        /// </summary>
        public void InitializeLightheadViewModels()
        {
            _lightheadViewModels = new ObservableCollection<LightheadViewModel>();

            foreach (CoreLighthead coreLighthead in _configuration.Controller.Lightbar.Lightheads)
            {
                var vm = new LightheadViewModel(coreLighthead);
                vm.LightheadSelectedEvent += LightheadViewModel_LightheadSelectedEvent;
                _lightheadViewModels.Add(vm);
            }

            OnPropertyChanged("LightheadViewModels");
            OnPropertyChanged("DefaultPlaceholderVisibility");
            OnPropertyChanged("ImportPlaceholderVisibility");
            OnPropertyChanged("LightbarVisibility");

            _owner.UpdatePhotocellVisibility();

            // Runs after the collection is built, so the new lighthead view models receive the
            // active input's lightbar state.
            ProgrammingHelper.ParseLightingInstructions(ActiveInputViewModel, DeviceId.Lightbar, LightheadViewModels);
        }

        /// <summary>
        /// Writes the field directly rather than through the setter, so the instructions are
        /// rewritten even when the mode is already None.
        /// </summary>
        private void RemoveCruiseCommandExecuted()
        {
            _activeCruiseMode = CruiseMode.None;
            ProgrammingHelper.UpdateCruiseInstructions(ActiveInputViewModel, DeviceId.Lightbar, SelectedLightheads, _activeCruiseMode);
            OnPropertyChanged("ActiveCruiseMode");
        }

        /// <summary>
        /// ActiveFlashPattern is set first because its setter may change _activePhase and
        /// _activeDelay by ref; the next two setters then write only if the value still differs.
        /// </summary>
        private void RemoveFlashPatternCommandExecuted()
        {
            ActiveFlashPattern = null;
            ActivePhase = Phase.Zero;
            ActiveDelay = Delay.Default;
        }

        /// <summary>
        /// The reverse of ImportLightbarCommandCanExecute: enabled only while lightheads are
        /// loaded.
        /// </summary>
        private bool RemoveLightbarCommandCanExecute()
        {
            if (LightheadViewModels.Count != 0)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The flag picks between removing every lightbar instruction (true) and clearing only
        /// those on the traffic advisor inputs (false). Both paths then drop the traffic advisor
        /// display instructions, clear input 55 under AutoHighLow, and empty the lightbar,
        /// selection and view models.
        /// </summary>
        private void RemoveLightbarCommandExecuted(bool removeAllLightbarInstructions)
        {
            if (removeAllLightbarInstructions)
            {
                _configuration.Controller.RemoveDeviceRelatedInstructions(DeviceId.Lightbar);
            }
            else
            {
                _configuration.Controller.ClearLightbarInstructionsOnTaDirectionAndTaFlashInputs();
            }

            if (_owner.TaDirectionViewModel != null)
            {
                var tALocation = _configuration.Controller.GetMacroLocation(Macro.TrafficAdvisorDirection);

                if (!tALocation.Equals(byte.MaxValue))
                {
                    _owner.TaDirectionViewModel.RemoveUpdateTADisplayInstructions(tALocation);
                }
            }

            // AutoHighLow is read before ClearLightbar runs below.
            if (_configuration.Controller.Lightbar.AutoHighLow)
            {
                foreach (var state in _configuration.Controller.Inputs[55].States)
                {
                    state.Instructions.Clear();
                }
            }

            _configuration.Controller.Lightbar.ClearLightbar();
            SelectedLightheads.Clear();
            // Uses the field and clears the collection in place, so bound views see the removals.
            _lightheadViewModels.Clear();

            _owner.UpdatePhotocellVisibility();
            OnPropertyChanged("DefaultPlaceholderVisibility");
            OnPropertyChanged("ImportPlaceholderVisibility");
            OnPropertyChanged("LightbarVisibility");
        }

        /// <summary>
        /// Like RemoveCruiseCommandExecuted: the field is set directly so PowerMode.None is always
        /// written.
        /// </summary>
        private void RemoveLowPowerCommandExecuted()
        {
            _activePowerMode = PowerMode.None;
            ProgrammingHelper.UpdatePowerInstructions(ActiveInputViewModel, DeviceId.Lightbar, SelectedLightheads, _activePowerMode);
            OnPropertyChanged("ActivePowerMode");
        }

        /// <summary>
        /// Records the old bitmap indexes, imports, and then subtracts the new ones. Lightbar
        /// instructions on the indexes that remain are updated with false. For example, old {1, 2,
        /// 3} and new {2, 3, 4} leave {1}. List.Remove drops one occurrence per match. If the
        /// import is cancelled the two lists match and nothing remains. If it fails after removing
        /// the old lightbar, every old index remains.
        /// </summary>
        private void ReplaceDefaultLightbarCommandExecuted()
        {
            var bitmapIndexList = LightheadViewModels.Select(lighthead => lighthead.BitmapIndex).ToList();

            ImportLightbarCommandExecuted();

            var importedBitmapIndexLists = LightheadViewModels.Select(lighthead => lighthead.BitmapIndex).ToList();

            foreach (var index in importedBitmapIndexLists)
            {
                bitmapIndexList.Remove(index);
            }

            {
                var collection = new Collection<byte>(bitmapIndexList);

                // Finds the distinct states outside the traffic advisor direction and flash inputs
                // that hold at least one lightbar OnInstruction; Distinct keeps a state with
                // several matches to a single pass.
                var onInstructions =
                    _configuration.Controller.Inputs.Where(input => input.GetMacro() != Macro.TrafficAdvisorDirection
                        && input.GetMacro() != Macro.TrafficAdvisorFlash)
                        .SelectMany(input => input.States, (input, state) => new { input, state })
                        .SelectMany(e => e.state.Instructions.OfType<OnInstruction>(), (e, instruction) => new { e, instruction })
                        .Where(e => e.instruction.DeviceId == DeviceId.Lightbar)
                        .Select(e => e.e.state)
                        .Distinct()
                        .ToList();

                foreach (var state in onInstructions)
                {
                    // Updates the On instruction with both flags false for the leftover indexes.
                    state.UpdateOnInstruction(DeviceId.Lightbar, false, false, collection);

                    // Materialized first so that the loop does not enumerate state.Instructions
                    // while the updates below change it.
                    var patternInstructions = state.Instructions.OfType<PatternMaskInstruction>().Where(instruction => instruction.DeviceId == DeviceId.Lightbar).ToList();

                    foreach (var instruction in patternInstructions)
                    {
                        foreach (var bitmapIndex in collection)
                        {
                            // Keeps each instruction's pattern, phase, delay and duty cycle, and
                            // only passes false for each leftover index; Pattern is converted to
                            // FlashPatternId through int.
                            state.UpdatePatternMaskInstruction(
                                DeviceId.Lightbar,
                                bitmapIndex,
                                false,
                                (FlashPatternId)(int)instruction.Pattern,
                                instruction.Phase,
                                instruction.Delay,
                                instruction.MaxOnTimeLowPowerDutyCycle);
                        }
                    }
                }

                // The same state query as above, for lightbar LowPowerInstruction.
                var lowPowerInstructions =
                    _configuration.Controller.Inputs.Where(input => input.GetMacro() != Macro.TrafficAdvisorDirection
                        && input.GetMacro() != Macro.TrafficAdvisorFlash)
                        .SelectMany(input => input.States, (input, state) => new { input, state })
                        .SelectMany(e => e.state.Instructions.OfType<LowPowerInstruction>(), (e, instruction) => new { e, instruction })
                        .Where(e => e.instruction.DeviceId == DeviceId.Lightbar)
                        .Select(e => e.e.state)
                        .Distinct()
                        .ToList();

                foreach (var state in lowPowerInstructions)
                {
                    state.UpdateLowPowerInstruction(DeviceId.Lightbar, false, collection);
                }

                // The same state query again, for lightbar CruiseOnInstruction.
                var cruiseInstructions =
                    _configuration.Controller.Inputs.Where(input => input.GetMacro() != Macro.TrafficAdvisorDirection
                        && input.GetMacro() != Macro.TrafficAdvisorFlash)
                        .SelectMany(input => input.States, (input, state) => new { input, state })
                        .SelectMany(e => e.state.Instructions.OfType<CruiseOnInstruction>(), (e, instruction) => new { e, instruction })
                        .Where(e => e.instruction.DeviceId == DeviceId.Lightbar)
                        .Select(e => e.e.state)
                        .Distinct()
                        .ToList();

                foreach (var state in cruiseInstructions)
                {
                    state.UpdateCruiseOnInstruction(DeviceId.Lightbar, false, collection);
                }
            }

            // Forces every lighthead to re-raise its properties so the view shows the changed
            // instructions.
            foreach (var lighthead in LightheadViewModels)
            {
                lighthead.ThrowAllOnPropertyChanged();
            }
        }

        /// <summary>
        /// Adds or removes the sender's lighthead to match IsChecked, then recomputes each Active*
        /// field from the new selection.
        /// </summary>
        private void LightheadViewModel_LightheadSelectedEvent(object sender, LightheadSelectedEventArgs e)
        {
            if (e.LightheadViewModel.IsChecked)
            {
                SelectedLightheads.Add(e.LightheadViewModel);

                // A LightingGroup of -1 means the helper does not extend the selection; grouping
                // is also skipped outside Pattern mode.
                if (e.LightheadViewModel.LightingGroup != -1  && ViewMode == LightheadViewMode.Pattern)
                {
                    ProgrammingHelper.UpdateSelectedGroupedLights(SelectedLightheads, e.LightheadViewModel);
                }
            }
            else
            {
                SelectedLightheads.Remove(e.LightheadViewModel);
            }

            // Passes the field by ref instead of using the property, so the setter's instruction
            // write does not run; the notification is raised manually.
            ProgrammingHelper.UpdateActiveFlashPatternComboBox(ref _activeFlashPattern, SelectedLightheads, AvailableFlashPatterns);

            OnPropertyChanged("ActiveFlashPattern");

            ProgrammingHelper.UpdateActivePhase(ref _activePhase, SelectedLightheads);

            OnPropertyChanged("ActivePhase");

            ProgrammingHelper.UpdateActiveDelay(ref _activeDelay, SelectedLightheads);

            OnPropertyChanged("ActiveDelay");

            ProgrammingHelper.UpdateActiveCruiseMode(ref _activeCruiseMode, SelectedLightheads);

            OnPropertyChanged("ActiveCruiseMode");

            ProgrammingHelper.UpdateActivePowerMode(ref _activePowerMode, SelectedLightheads);

            OnPropertyChanged("ActivePowerMode");
        }

        /// <summary>
        /// Ignores every owner property except ActiveInputViewModel.
        /// </summary>
        private void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ActiveInputViewModel")
            {
                OnPropertyChanged("ActiveInputViewModel");

                // Clears the selection before parsing, so no selection from the old input carries
                // over when its instructions are read into the lightheads.
                ProgrammingHelper.ClearSelectedLightheads(SelectedLightheads, LightheadViewModels);
                ProgrammingHelper.ParseLightingInstructions(ActiveInputViewModel, DeviceId.Lightbar, LightheadViewModels);

                OnPropertyChanged("DefaultImagePath");
            }
        }

        /// <summary>
        /// Unhooks the owner handler and each lighthead handler, then nulls the collection.
        /// _disposed makes repeat calls skip that work, and the base Dispose is always called.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_owner != null)
                    {
                        _owner.PropertyChanged -= owner_PropertyChanged;
                    }

                    if (_lightheadViewModels != null)
                    {
                        foreach (var viewModel in _lightheadViewModels)
                        {
                            viewModel.LightheadSelectedEvent -= LightheadViewModel_LightheadSelectedEvent;
                        }
                    }

                    // A later read of LightheadViewModels creates a fresh empty collection.
                    _lightheadViewModels = null;
                }

                _disposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion
    }
}
