/*
 * Backs the lightbar editing screen by mirroring the configured lightbar as a collection of
 * lighthead view models and tracking which of them are selected. Edits to pattern, phase, delay,
 * cruise, power and cruise intensity become instruction updates through ProgrammingHelper. Each
 * write goes to the active input, or to the owner's park-kill helper input when the active input
 * carries the park-kill macro, so that choice repeats in every writer. Selection flows from each
 * lighthead's LightheadSelectedEvent into SelectedLightheads, and the displayed combo values are
 * then recomputed from it. Importing, designing, replacing or removing a lightbar rebuilds the
 * lighthead view models and re-derives traffic-advisor instructions through the owner's TA view
 * models.
 */
#region Namespace Imports

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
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
using Alrano.IO.Output;
using Alrano.IO.Instructions;
using Alrano.LightbarDesigner.Interfaces;
using Alrano.LightbarDesigner.ViewModels;
using Alrano.LightbarDesigner.Views;
using System.IO;
using Alrano.Core.ViewModel;
using Alrano.WPF;
using Alrano.WPF.Controls;
using Alrano.Core.Model;
using Alrano.Utilities.ExtensionMethods;

#endregion Namespace Imports

namespace Alrano.CenCom.Sapphire.ViewModel
{
    #region Class LightbarViewModel

    /// <summary>
    /// LightbarViewModel is a class that is used to support all the needed interaction between the View and the Model.
    /// <para>
    /// <b>Creation Date:</b> 7/24/2012
    /// </para>
    /// </summary>
    public class LightbarViewModel : ViewModelBase, IControlManager
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="LightbarViewModel"/> class.
        /// </summary>
        /// <param name="owner">The owner.</param>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Methods are coupled to provide needed functionality.")]

        public LightbarViewModel(ProgramViewModel owner)
        {
            // The owner supplies the configuration, the status bar, the active input and the input
            // list, so a missing owner fails here instead of at a later property read.
            if (owner.IsNull())
            {
                throw new ArgumentNullException(Strings.OwnerParameter);
            }

            _owner = owner;
            // This subscription lets owner_PropertyChanged react when the owner switches its
            // active input; Dispose removes the same handler, so the two must stay paired.
            _owner.PropertyChanged += owner_PropertyChanged;
            // Configuration and status bar are read once and kept, while ActiveInputViewModel,
            // ParkKillHelperViewModel and the TA view models are always read live through _owner.
            _configuration = owner.Configuration;
            _statusBarViewModel = owner.StatusBarViewModel;
        }

        #endregion Constructors

        #region Fields

        #region Initialized Fields

        /// <summary>
        /// Default intensity, also restored whenever the cruise intensity instruction is missing
        /// (GetCruiseIntensityStatus) or removed (SetCruiseIntensityInstructions).
        /// </summary>
        private int _activeCruiseIntensity = 21;

        private Delay _activeDelay = Delay.None;

        /// <summary>
        /// PatternMode decides in the selection handler whether the flash-pattern or the
        /// bar-pattern combo value is recomputed.
        /// </summary>
        private PatternMode _patternMode = PatternMode.Normal;

        /// <summary>
        /// Pattern view is the default; SimulateCommandCanExecute refuses the None and Power views.
        /// </summary>
        private LightheadViewMode _viewMode = LightheadViewMode.Pattern;

        #endregion Initialized Fields

        #region Private Fields

        private readonly CenComConfiguration _configuration;
        private bool _disposed;
        private ProgramViewModel _owner;
        private readonly StatusBarViewModel _statusBarViewModel;

        /// <summary>
        /// The Active* fields hold what the combo boxes show for the current selection. The
        /// selection handler and the phase and delay commands overwrite them by ref through
        /// ProgrammingHelper, which bypasses the setters, so no instructions are written during
        /// those updates.
        /// </summary>
        private CruiseMode _activeCruiseMode;
        private CoreFlashPattern _activeFlashPattern;
        private BarPattern _activeBarPattern;
        private Phase _activePhase;
        private PowerMode _activePowerMode;
        /// <summary>
        /// Each command field stays null until its property getter first runs, then caches one
        /// RelayCommand for the life of the instance.
        /// </summary>
        private ICommand _alternatePhaseCommand;
        private ICollectionView _availableFlashPatterns;
        private ICommand _deselectAllCommand;
        private ICommand _designLightbarCommand;
        /// <summary>
        /// Only the HasCustomCruiseIntensity setter compares against this field; the getter asks
        /// the active state instead and never updates it.
        /// </summary>
        private bool _hasCustomCruiseIntensity;
        private ICommand _importLightbarCommand;
        private ObservableCollection<IOutputViewModel> _lightheadViewModels;
        private ICommand _removeBarPatternCommand;
        private ICommand _removeCruiseCommand;
        private ICommand _removeFlashPatternCommand;
        private ICommand _removeLightbarCommand;
        private ICommand _removeLowPowerCommand;
        private ICommand _replaceDefaultLightbarCommand;
        private ObservableCollection<IOutputViewModel> _selectedLightheads;
        private ICommand _simulateCommand;
        /// <summary>
        /// Read by SimulateCommandExecuted to decide whether lamps simulate or turn off, so the
        /// flag has to be set before that method runs.
        /// </summary>
        private bool _simulatorActive;
        private ICommand _simultaneousPhaseCommand;
        private ICommand _synchDelayCommand;
        private ICommand _unsynchDelayCommand;

        #endregion Private Fields

        #endregion Fields

        #region Properties

        /// <summary>
        /// Gets or sets the active cruise intensity.
        /// </summary>
        /// <value>
        /// The active cruise intensity.
        /// </value>
        public int ActiveCruiseIntensity
        {
            get { return _activeCruiseIntensity; }

            set
            {
                // An equal value returns early, so rebinding the same slider value writes no
                // instruction and raises no notification.
                if (value == _activeCruiseIntensity)
                {
                    return;
                }

                // When the active input carries the park-kill macro the write goes to the
                // park-kill helper input's active state, otherwise to the active input's active
                // state; every instruction-writing member repeats this split.
                if (ParkKillActive)
                {
                    // Convert.ToByte throws OverflowException for values outside 0 to 255 before
                    // the field is assigned, so an out-of-range value leaves both the state and
                    // _activeCruiseIntensity unchanged.
                    ParkKillHelperViewModel.ActiveStateViewModel.State.UpdateCruiseIntensityInstruction(11, Convert.ToByte(value));
                }
                else
                {
                    ActiveInputViewModel.ActiveStateViewModel.State.UpdateCruiseIntensityInstruction(11, Convert.ToByte(value));
                }

                _activeCruiseIntensity = value;
                OnPropertyChanged("ActiveCruiseIntensity");
                // CruiseOrbOpacity is derived from the intensity, so it is raised with it.
                OnPropertyChanged("CruiseOrbOpacity");
            }
        }

        /// <summary>
        /// Gets or sets the active cruise mode.
        /// </summary>
        /// <value>
        /// The active cruise mode.
        /// </value>
        public CruiseMode ActiveCruiseMode
        {
            get { return _activeCruiseMode; }

            set
            {
                // Equal values return early; the helper applies the new mode to each selected
                // lighthead on the lightbar's device id.
                if (value == _activeCruiseMode)
                {
                    return;
                }
                if (ParkKillActive)
                {
                    ProgrammingHelper.UpdateCruiseInstructions(ParkKillHelperViewModel, _configuration.Controller.Lightbar.DeviceId, SelectedLightheads, value);
                }
                else
                {
                    ProgrammingHelper.UpdateCruiseInstructions(ActiveInputViewModel, _configuration.Controller.Lightbar.DeviceId, SelectedLightheads, value);
                }

                // The field is assigned only after the helper returns, so if the helper throws,
                // the old mode stays displayed.
                _activeCruiseMode = value;
                OnPropertyChanged("ActiveCruiseMode");
            }
        }

        /// <summary>
        /// Gets or sets the delay.
        /// </summary>
        /// <value>
        /// The delay.
        /// </value>
        public Delay ActiveDelay
        {
            get { return _activeDelay; }

            set
            {

                // Same early return and park-kill split as the other setters; the delay is written
                // to every selected lighthead through the delay overload of
                // UpdateFlashPatternInstructions.
                if (value == _activeDelay)
                {
                    return;
                }

                if (ParkKillActive)
                {
                    ProgrammingHelper.UpdateFlashPatternInstructions(ParkKillHelperViewModel, _configuration.Controller.Lightbar.DeviceId, SelectedLightheads, value);
                }
                else
                {
                    ProgrammingHelper.UpdateFlashPatternInstructions(ActiveInputViewModel, _configuration.Controller.Lightbar.DeviceId, SelectedLightheads, value);
                }

                _activeDelay = value;
                OnPropertyChanged("ActiveDelay");
            }
        }

        /// <summary>
        /// Gets or sets the active flash pattern.
        /// </summary>
        /// <value>
        /// The active flash pattern.
        /// </value>
        public CoreFlashPattern ActiveFlashPattern
        {
            get { return _activeFlashPattern; }

            set
            {
                // This setter has no equality check, so choosing the same pattern again still
                // rewrites the instructions. The helper receives _activeDelay and _activePhase by
                // ref and can overwrite them, yet this setter raises no notification for
                // ActiveDelay or ActivePhase.
                if (ParkKillActive)
                {
                    ProgrammingHelper.UpdateFlashPatternInstructions(ParkKillHelperViewModel, _configuration.Controller.Lightbar.DeviceId, SelectedLightheads, LightheadViewModels, value, ref _activeDelay, ref _activePhase);
                }
                else
                {
                    ProgrammingHelper.UpdateFlashPatternInstructions(ActiveInputViewModel, _configuration.Controller.Lightbar.DeviceId, SelectedLightheads, LightheadViewModels, value, ref _activeDelay, ref _activePhase);
                }

                _activeFlashPattern = value;
                OnPropertyChanged("ActiveFlashPattern");
                // Whether phase and delay controls are enabled depends on the active flash pattern
                // when no selected lighthead decides it, so that flag is re-raised.
                OnPropertyChanged("EnablePhaseDelayControls");
            }
        }

        /// <summary>
        /// Gets or sets the active bar pattern.
        /// </summary>
        /// <value>
        /// The active bar pattern.
        /// </value>
        public BarPattern ActiveBarPattern
        {
            get { return _activeBarPattern; }

            set
            {
                // No equality check here either; the bar-pattern helper also needs the whole
                // configuration and the lightbar's port mapping table key besides the selection
                // and all lighthead view models.
                if (ParkKillActive)
                {
                    ProgrammingHelper.UpdateBarPatternInstructions(_configuration, ParkKillHelperViewModel, _configuration.Controller.Lightbar.DeviceId, SelectedLightheads, LightheadViewModels, value, _configuration.Controller.Lightbar.PortMappingTableKey);
                }
                else
                {
                    ProgrammingHelper.UpdateBarPatternInstructions(_configuration, ActiveInputViewModel, _configuration.Controller.Lightbar.DeviceId, SelectedLightheads, LightheadViewModels, value, _configuration.Controller.Lightbar.PortMappingTableKey);
                }

                _activeBarPattern = value;
                OnPropertyChanged("ActiveBarPattern");
            }
        }

        /// <summary>
        /// Always read through the owner, so it reflects the owner's current choice;
        /// owner_PropertyChanged relays the owner's notification for it.
        /// </summary>
        public InputViewModel ActiveInputViewModel
        {
            get { return _owner.ActiveInputViewModel; }
        }

        /// <summary>
        /// Gets or sets the active phase.
        /// </summary>
        /// <value>
        /// The active phase.
        /// </value>
        public Phase ActivePhase
        {
            get { return _activePhase; }

            set
            {
                // Equal values return early; the phase overload of UpdateFlashPatternInstructions
                // writes the new phase to each selected lighthead.
                if (value == _activePhase)
                {
                    return;
                }

                if (ParkKillActive)
                {
                    ProgrammingHelper.UpdateFlashPatternInstructions(ParkKillHelperViewModel, _configuration.Controller.Lightbar.DeviceId, SelectedLightheads, value);
                }
                else
                {
                    ProgrammingHelper.UpdateFlashPatternInstructions(ActiveInputViewModel, _configuration.Controller.Lightbar.DeviceId, SelectedLightheads, value);
                }

                _activePhase = value;
                OnPropertyChanged("ActivePhase");
            }
        }

        /// <summary>
        /// Gets or sets the active power mode.
        /// </summary>
        /// <value>
        /// The active power mode.
        /// </value>
        public PowerMode ActivePowerMode
        {
            get { return _activePowerMode; }

            set
            {
                // Equal values return early; the power mode is written to each selected lighthead
                // on the lightbar's device id before the field changes.
                if (value == _activePowerMode)
                {
                    return;
                }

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

        /// <summary>
        /// Gets the alternate phase command.
        /// </summary>
        /// <value>
        /// The alternate phase command.
        /// </value>
        public ICommand AlternatePhaseCommand
        {
            get
            {
                // Built once on first read. Its CanExecute is PhaseDelayCommandCanExecute, which
                // the simultaneous, synch and unsynch commands share.
                return _alternatePhaseCommand ?? (_alternatePhaseCommand = new RelayCommand(
                 param => UpdateAlternatePhaseCommandExecuted(),
                 param => PhaseDelayCommandCanExecute()));
            }
        }

        /// <summary>
        /// Gets the available bar patterns.
        /// </summary>
        /// <value>
        /// The available bar patterns.
        /// </value>
        public static Collection<BarPattern> AvailableBarPatterns
        {
            // Static and taken straight from PatternReader, with no filtering by input or device
            // id, unlike AvailableFlashPatterns.
            get {return PatternReader.UniqueBarPatterns; }
        }

        /// <summary>
        /// Gets the available flash patterns.
        /// </summary>
        /// <value>
        /// The available flash patterns.
        /// </value>
        public ICollectionView AvailableFlashPatterns
        {
            get
            {
                // Built lazily on first read with the owner captured in its filter; later reads
                // reuse the same view, so callers must call Refresh after an input or lightbar
                // change for the filter to run again.
                if (_availableFlashPatterns.IsNull())
                {
                    _availableFlashPatterns = InitializeAvailableFlashPatterns(_owner);
                }

                return _availableFlashPatterns;
            }
        }

        /// <summary>
        /// This field returns the opacity of the cruise orb.
        /// </summary>
        /// <value>
        /// The cruise orb opacity.
        /// </value>
        public double CruiseOrbOpacity
        {
            get
            {
                // Maps intensity linearly onto opacity: the default 21 gives 21 / 200 + 0.5 =
                // 0.605, 0 gives 0.5 and 100 gives 1.0. The 200d literal makes the division
                // floating point; with integer division 21 / 200 would be 0.
                return ((ActiveCruiseIntensity / 200d) + 0.5);
            }
        }

        /// <summary>
        /// Gets the default image path.
        /// </summary>
        /// <value>
        /// The default image path.
        /// </value>
        public string DefaultImagePath
        {
            // Recomputed on every read from the active input and its state; owner_PropertyChanged
            // raises it after an input switch.
            get { return GetDefaultLightbarImage(); }
        }

        /// <summary>
        /// Gets the default image visibility.
        /// </summary>
        /// <value>
        /// The default image visibility.
        /// </value>
        public Visibility DefaultPlaceholderVisibility
        {
            get
            {
                // The default placeholder is visible only when exactly 49 lightheads are loaded;
                // any other count, including zero, collapses it, and LightbarVisibility is its
                // inverse.
                return LightheadViewModels.Count == 49 ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets the deselect all command.
        /// </summary>
        /// <value>
        /// The deselect all command.
        /// </value>
        public ICommand DeselectAllCommand
        {
            get
            {
                // No CanExecute, so the command is always enabled; ClearSelectedLightheads
                // receives both the selection and the full lighthead list.
                return _deselectAllCommand ?? (_deselectAllCommand = new RelayCommand(
                 param => ProgrammingHelper.ClearSelectedLightheads(SelectedLightheads, LightheadViewModels)));
            }
        }

        /// <summary>
        /// Gets the design lightbar command.
        /// </summary>
        /// <value>
        /// The design lightbar command.
        /// </value>
        public ICommand DesignLightbarCommand
        {
            get
            {
                // Enabled only while no lightheads are loaded; the handler receives the
                // configuration captured in the constructor.
                return _designLightbarCommand ?? (_designLightbarCommand = new RelayCommand(
                 param => OpenLightbarDesignerExecuted(_configuration),
                 param => OpenLightbarDesignerCanExecute()));
            }
        }

        /// <summary>
        /// Gets a value indicating whether [enable bar patterns].
        /// </summary>
        /// <value>
        /// <c>true</c> if [enable bar patterns]; otherwise, <c>false</c>.
        /// </value>
        public bool EnableBarPatterns
        {
            get
            {
                // Checked in order. An active input with physical id 34, while configured input 34
                // carries the park-kill macro, disables bar patterns. An empty selection disables
                // them. Otherwise they are enabled only when the lightbar's port mapping table key
                // differs from its default value.
                if (ActiveInputViewModel.PhysicalId.Equals((byte)34) && _configuration.Controller.Inputs[34].GetMacro().Equals(Macro.ParkKill))
                {
                    return false;
                }

                if (SelectedLightheads.Count == 0)
                {
                    return false;
                }

                if (_configuration.Controller.Lightbar.PortMappingTableKey != default(PortMappingTableKey))
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [enable cruise].
        /// </summary>
        /// <value>
        /// <c>true</c> if [enable cruise]; otherwise, <c>false</c>.
        /// </value>
        public bool EnableCruise
        {
            get
            {
                // True for any non-empty selection; EnablePatterns and EnablePower use the same
                // rule.
                if (SelectedLightheads.Count != 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [enable lightbar].
        /// </summary>
        /// <value>
        /// <c>true</c> if [enable lightbar]; otherwise, <c>false</c>.
        /// </value>
        public bool EnableLightbar
        {
            get
            {
                // The lightbar can be edited only while the simulator is off; the SimulatorActive
                // setter raises this property as well.
                return !SimulatorActive;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [enable patterns].
        /// </summary>
        /// <value>
        /// <c>true</c> if [enable patterns]; otherwise, <c>false</c>.
        /// </value>
        public bool EnablePatterns
        {
            get
            {
                if (SelectedLightheads.Count != 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Gets a value indicating whether [enable phase delay controls].
        /// </summary>
        /// <value>
        /// <c>true</c> if [enable phase delay controls]; otherwise, <c>false</c>.
        /// </value>
        public bool EnablePhaseDelayControls
        {
            get
            {
                // The first selected lighthead whose pattern is a BarPattern or a CoreFlashPattern
                // decides, and lightheads with neither type are skipped. BarPattern is tested
                // first, so a pattern of both types disables the controls. With no deciding
                // lighthead, including an empty selection, the controls are enabled only if an
                // active flash pattern is set. Example: a selection of [no pattern, bar pattern,
                // core pattern] gives false.
                foreach (var lighthead in SelectedLightheads)
                {
                    if (lighthead.FlashPattern is BarPattern)
                    {
                        return false;
                    }
                    if (lighthead.FlashPattern is CoreFlashPattern)
                    {
                        return true;
                    }
                }
                return !ActiveFlashPattern.IsNull();
            }
        }

        /// <summary>
        /// Gets a value indicating whether [enable power].
        /// </summary>
        /// <value>
        /// <c>true</c> if [enable power]; otherwise, <c>false</c>.
        /// </value>
        public bool EnablePower
        {
            get
            {
                if (SelectedLightheads.Count != 0)
                {
                    return true;
                }

                return false;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance has custom cruise intensity.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance has custom cruise intensity; otherwise, <c>false</c>.
        /// </value>
        public bool HasCustomCruiseIntensity
        {
            get
            {
                // Reading this has side effects: GetCruiseIntensityStatus reloads
                // _activeCruiseIntensity from the chosen state and raises ActiveCruiseIntensity.
                return GetCruiseIntensityStatus();
            }

            set
            {
                // The guard compares against the last value passed to this setter, which the
                // getter never updates.
                if (value.Equals(_hasCustomCruiseIntensity))
                {
                    return;
                }

                // The instruction is written or removed before the field changes; turning the flag
                // off also resets the intensity to 21.
                SetCruiseIntensityInstructions(value);
                _hasCustomCruiseIntensity = value;
                OnPropertyChanged("HasCustomCruiseIntensity");
            }
        }

        /// <summary>
        /// Gets the import lightbar command.
        /// </summary>
        /// <value>
        /// The import lightbar command.
        /// </value>
        public ICommand ImportLightbarCommand
        {
            get
            {
                // Enabled only while no lightheads are loaded; loading a file goes through the
                // file-pick and load pair below.
                return _importLightbarCommand ?? (_importLightbarCommand = new RelayCommand(
                 param => ImportLightbarCommandExecuted(),
                 param => ImportLightbarCommandCanExecute()));
            }
        }

        /// <summary>
        /// Gets the import default image visibility.
        /// </summary>
        /// <value>
        /// The import default image visibility.
        /// </value>
        public Visibility ImportPlaceholderVisibility
        {
            get
            {
                // Visible only while the lightbar has no lightheads.
                return LightheadViewModels.Count > 0 ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets the width of the lightbar.
        /// </summary>
        /// <value>
        /// The width of the lightbar.
        /// </value>
        public int LightbarWidth
        {
            get
            {
                // The configured lightbar's raw Length; Scale uses the same value.
                return _configuration.Controller.Lightbar.Length;
            }
        }

        /// <summary>
        /// Gets a collection of light head view models.
        /// </summary>
        /// <value>
        /// The light head view models.
        /// </value>
        public ObservableCollection<IOutputViewModel> LightheadViewModels
        {
            get
            {
                // Lazily created, but InitializeLightheadViewModels swaps in a new collection, so
                // bindings learn of the swap only through the LightheadViewModels notification it
                // raises. After Dispose sets the field to null, this getter would return a new
                // empty collection.
                return _lightheadViewModels ?? (_lightheadViewModels = new ObservableCollection<IOutputViewModel>());
            }
        }

        /// <summary>
        /// Gets the lightbar visibility.
        /// </summary>
        /// <value>
        /// The lightbar visibility.
        /// </value>
        public Visibility LightbarVisibility
        {
            get
            {
                // The exact inverse of DefaultPlaceholderVisibility: the lightbar shows whenever
                // the lighthead count is not 49.
                return DefaultPlaceholderVisibility == Visibility.Collapsed ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [park kill active].
        /// </summary>
        /// <value>
        /// <c>true</c> if [park kill active]; otherwise, <c>false</c>.
        /// </value>
        public bool ParkKillActive
        {
            get
            {
                // Decided only by the macro on the active input; every park-kill branch then
                // routes its writes to ParkKillHelperViewModel.
                if (ActiveInputViewModel.Input.GetMacro() != Macro.ParkKill)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Gets the park kill input view model.
        /// </summary>
        /// <value>
        /// The park kill helper view model.
        /// </value>
        public InputViewModel ParkKillHelperViewModel
        {
            get
            {
                // The helper is the owner's input view model at index 30, so the owner's list must
                // reach that index whenever park-kill mode is active.
                return _owner.InputViewModels[30];
            }
        }

        /// <summary>
        /// Gets or sets the pattern mode.
        /// </summary>
        /// <value>
        /// The pattern mode.
        /// </value>
        public PatternMode PatternMode
        {
            get { return _patternMode; }

            set
            {
                // Changing mode clears the selection first, so the next selection rebuilds the
                // combo value under the new mode's rules.
                if (value == _patternMode)
                {
                    return;
                }

                ProgrammingHelper.ClearSelectedLightheads(SelectedLightheads, LightheadViewModels);
                _patternMode = value;
                OnPropertyChanged("PatternMode");
            }
        }

        /// <summary>
        /// Gets the remove bar pattern command.
        /// </summary>
        /// <value>
        /// The remove bar pattern command.
        /// </value>
        public ICommand RemoveBarPatternCommand
        {
            get
            {
                // No CanExecute, so always enabled; the handler goes through the ActiveBarPattern
                // setter with null.
                return _removeBarPatternCommand ?? (_removeBarPatternCommand = new RelayCommand(
                 param => RemoveBarPatternCommandExecuted()));
            }
        }

        /// <summary>
        /// Gets the remove cruise command.
        /// </summary>
        /// <value>
        /// The remove cruise command.
        /// </value>
        public ICommand RemoveCruiseCommand
        {
            get
            {
                // Always enabled; the handler forces cruise mode to None even if it already is
                // None.
                return _removeCruiseCommand ?? (_removeCruiseCommand = new RelayCommand(
                 param => RemoveCruiseCommandExecuted()));
            }
        }

        /// <summary>
        /// Gets the remove flash pattern command.
        /// </summary>
        /// <value>
        /// The remove flash pattern command.
        /// </value>
        public ICommand RemoveFlashPatternCommand
        {
            get
            {
                // Always enabled; the handler clears pattern, phase and delay in a fixed order.
                return _removeFlashPatternCommand ?? (_removeFlashPatternCommand = new RelayCommand(
                 param => RemoveFlashPatternCommandExecuted()));
            }
        }

        /// <summary>
        /// Gets the remove light bar command.
        /// </summary>
        /// <value>
        /// The remove light bar command.
        /// </value>
        public ICommand RemoveLightbarCommand
        {
            get
            {
                // Passes true, so a confirmed removal strips every instruction tied to the
                // lightbar's device id; disabled while simulating or while no lightheads are
                // loaded.
                return _removeLightbarCommand ?? (_removeLightbarCommand = new RelayCommand(
                 param => RemoveLightbarCommandExecuted(true),
                 param => RemoveLightbarCommandCanExecute()));
            }
        }

        /// <summary>
        /// Gets the remove low power command.
        /// </summary>
        /// <value>
        /// The remove low power command.
        /// </value>
        public ICommand RemoveLowPowerCommand
        {
            get
            {
                // Always enabled; the handler resets the power mode to Normal and rewrites it for
                // the selection.
                return _removeLowPowerCommand ?? (_removeLowPowerCommand = new RelayCommand(
                 param => RemoveLowPowerCommandExecuted()));
            }
        }

        /// <summary>
        /// Gets the replace default lightbar command.
        /// </summary>
        /// <value>
        /// The replace default lightbar command.
        /// </value>
        public ICommand ReplaceDefaultLightbarCommand
        {
            get
            {
                // Always enabled; loads another lightbar file and carries existing instructions
                // over to it.
                return _replaceDefaultLightbarCommand ?? (_replaceDefaultLightbarCommand = new RelayCommand(
                 param => ReplaceDefaultLightbarCommandExecuted()));
            }
        }

        /// <summary>
        /// Gets the scale for the lightbar.
        /// </summary>
        /// <value>
        /// The scale.
        /// </value>
        public double Scale
        {
            get
            {
                // Lengths above 1000 are drawn at 1:1 and shorter bars are enlarged by 1.25; for
                // example, 1000 gives 1.25 and 1001 gives 1.
                if (_configuration.Controller.Lightbar.Length > 1000)
                {
                    return 1;
                }
                else
                {
                    return 1.25;
                }
            }
        }

        /// <summary>
        /// Gets a collection of light head view models that are selected.
        /// </summary>
        /// <value>
        /// The selected lightheads.
        /// </value>
        public ObservableCollection<IOutputViewModel> SelectedLightheads
        {
            get
            {
                // Created once and then only cleared or edited, never replaced, so bindings to it
                // remain valid.
                return _selectedLightheads ?? (_selectedLightheads = new ObservableCollection<IOutputViewModel>());
            }
        }

        /// <summary>
        /// Gets the simulator command.
        /// </summary>
        /// <value>
        /// The simulator command.
        /// </value>
        public ICommand SimulateCommand
        {
            get
            {
                // The command itself does not toggle SimulatorActive; it applies whatever the flag
                // currently holds.
                return _simulateCommand ?? (_simulateCommand = new RelayCommand(
                   param => SimulateCommandExecuted(),
                   param => SimulateCommandCanExecute()));
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether [simulator active].
        /// </summary>
        /// <value>
        /// <c>true</c> if [simulator active]; otherwise, <c>false</c>.
        /// </value>
        public bool SimulatorActive
        {
            get
            {
                return _simulatorActive;
            }

            set
            {
                // Only stores the flag and notifies; the lamps and pattern timers change when
                // SimulateCommandExecuted runs afterwards.
                if (value == _simulatorActive)
                {
                    return;
                }

                _simulatorActive = value;
                OnPropertyChanged("SimulatorActive");
                OnPropertyChanged("EnableLightbar");
            }
        }

        /// <summary>
        /// Gets the simultaneous phase command.
        /// </summary>
        /// <value>
        /// The simultaneous phase command.
        /// </value>
        public ICommand SimultaneousPhaseCommand
        {
            get
            {
                // Sets the phase through the ActivePhase setter, so the write is skipped when the
                // phase is already Simultaneous.
                return _simultaneousPhaseCommand ?? (_simultaneousPhaseCommand = new RelayCommand(
                 param => SimultaneousPhaseCommandExecuted(),
                 param => PhaseDelayCommandCanExecute()));
            }
        }

        /// <summary>
        /// Gets the synchonous delay command.
        /// </summary>
        /// <value>
        /// The synchonous delay command.
        /// </value>
        public ICommand SynchDelayCommand
        {
            get
            {
                // Sets the delay through the ActiveDelay setter, so the write is skipped when the
                // delay is already Synchronous.
                return _synchDelayCommand ?? (_synchDelayCommand = new RelayCommand(
                 param => SynchDelayCommandExecuted(),
                 param => PhaseDelayCommandCanExecute()));
            }
        }

        /// <summary>
        /// Gets the unsynchonous delay command.
        /// </summary>
        /// <value>
        /// The unsynchonous delay command.
        /// </value>
        public ICommand UnsynchDelayCommand
        {
            get
            {
                // Unlike the synch command, this writes a per-lighthead delay that depends on each
                // lighthead's location.
                return _unsynchDelayCommand ?? (_unsynchDelayCommand = new RelayCommand(
                 param => UpdateUnsynchDelayCommandExecuted(),
                 param => PhaseDelayCommandCanExecute()));
            }
        }

        /// <summary>
        /// Gets or sets the view mode.
        /// </summary>
        /// <value>
        /// The view mode.
        /// </value>
        public LightheadViewMode ViewMode
        {
            get { return _viewMode; }

            set
            {
                // Switching view clears the selection before the new mode is stored.
                if (value == _viewMode)
                {
                    return;
                }

                ProgrammingHelper.ClearSelectedLightheads(SelectedLightheads, LightheadViewModels);
                _viewMode = value;
                OnPropertyChanged("ViewMode");
            }
        }

        #endregion Properties

        #region Methods

        /// <summary>
        /// Reads the intensity instruction from whichever input ParkKillActive picks. It copies the
        /// stored value into _activeCruiseIntensity when the instruction is present, or restores 21
        /// when it is absent, and raises ActiveCruiseIntensity in both cases. The return value
        /// feeds the HasCustomCruiseIntensity getter.
        /// </summary>
        private bool GetCruiseIntensityStatus()
        {
            bool hasInstruction;
            if (ParkKillActive)
            {
                hasInstruction = ParkKillHelperViewModel.ActiveStateViewModel.State.HasCruiseIntensityInstruction(11);
            }
            else
            {
                hasInstruction = ActiveInputViewModel.ActiveStateViewModel.State.HasCruiseIntensityInstruction(11);
            }
            if (hasInstruction)
            {
                // ParkKillActive is evaluated again here, so both reads come from the same input
                // only if the active input's macro has not changed in between.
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
            return hasInstruction;
        }

        /// <summary>
        /// Picks a placeholder image from the control-head type and the active input's physical id.
        /// Some ids map straight to a slide image; others show an alley or takedowns image only
        /// when the active state holds that instruction for the lightbar's device id. Every
        /// unmatched id and every park-kill input ends on the locked image.
        /// </summary>
        private string GetDefaultLightbarImage()
        {
            // A park-kill input always shows the locked image, whatever the control head is.
            if (ParkKillActive)
            {
                return "../Images/defaultLightbarLocked.png";
            }
            switch (_configuration.ControlHeadIdentifier)
            {
                case ControlHeadIdentifier.Edgeonyx9:
                    switch (ActiveInputViewModel.Input.PhysicalId)
                    {
                        case 0:
                            return "../Images/defaultLightbarSlide1.png";
                        case 1:
                            return "../Images/defaultLightbarSlide2.png";
                        case 2:
                            return "../Images/defaultLightbarSlide3.png";
                        case 9:
                            // The break below leaves only the inner switch; the outer break then
                            // falls through to the locked image at the end.
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasLeftAlleyInstruction(_configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultLeftAlley.png";
                            }
                            break;
                        case 10:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasRightAlleyInstruction(_configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultRightAlley.png";
                            }
                            break;
                        case 11:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasTakedownsInstruction(_configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultTakedowns.png";
                            }
                            break;
                    }
                    break;

                case ControlHeadIdentifier.Duality14:

                    switch (ActiveInputViewModel.Input.PhysicalId)
                    {
                        case 13:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasLeftAlleyInstruction(_configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultLeftAlley.png";
                            }
                            break;
                        case 14:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasRightAlleyInstruction(_configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultRightAlley.png";
                            }
                            break;
                        case 21:
                            return "../Images/defaultLightbarSlide3.png";
                        case 15:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasTakedownsInstruction(_configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultTakedowns.png";
                            }
                            break;
                    }
                    break;


                // Both control-head cases share one id mapping.
                case ControlHeadIdentifier.Pulsar24:
                case ControlHeadIdentifier.Pulsar22:
                    switch (ActiveInputViewModel.Input.PhysicalId)
                    {
                        //J1
                        case 20:
                            return "../Images/defaultLightbarSlide1.png";
                        //J2
                        case 21:
                            return "../Images/defaultLightbarSlide2.png";
                        //J3
                        case 22:
                            return "../Images/defaultLightbarSlide3.png";
                        //J4
                        case 13:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasLeftAlleyInstruction(_configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultLeftAlley.png";
                            }
                            break;
                        //J5
                        case 14:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasRightAlleyInstruction(_configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultRightAlley.png";
                            }
                            break;
                        //J6
                        case 15:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasTakedownsInstruction(_configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultTakedowns.png";
                            }
                            break;
                    }
                    break;


                case ControlHeadIdentifier.Solo16:

                    switch (ActiveInputViewModel.Input.PhysicalId)
                    {
                        //J96
                        case 6:
                            return "../Images/defaultLightbarSlide1.png";
                        //J97
                        case 7:
                            return "../Images/defaultLightbarSlide2.png";
                        //J98
                        case 8:
                            return "../Images/defaultLightbarSlide3.png";
                        //J92
                        case 2:
                            // The combined alleys image needs both the right-alley and the
                            // left-alley check to hold; if either is missing, the case falls
                            // through to the locked image.
                            var hasLeftAlleyInstruction = ActiveInputViewModel.ActiveStateViewModel.State.HasRightAlleyInstruction(_configuration.Controller.Lightbar.DeviceId);
                            var hasRightAlleyInstruction = ActiveInputViewModel.ActiveStateViewModel.State.HasLeftAlleyInstruction(_configuration.Controller.Lightbar.DeviceId);
                            if (hasLeftAlleyInstruction && hasRightAlleyInstruction)
                            {
                                return "../Images/defaultAlleys.png";
                            }
                            break;
                        //J94
                        case 4:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasTakedownsInstruction(_configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultTakedowns.png";
                            }
                            break;
                    }
                    break;

              case ControlHeadIdentifier.SoloPro:

                    switch (ActiveInputViewModel.Input.PhysicalId)
                    {
                        //J13
                        case 13:
                            return "../Images/defaultLightbarSlide1.png";
                        //J14
                        case 14:
                            return "../Images/defaultLightbarSlide2.png";
                        //J15
                        case 15:
                            return "../Images/defaultLightbarSlide3.png";
                        //J11
                        case 0:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasLeftAlleyInstruction(_configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultLeftAlley.png";
                            }
                            break;
                        //J12
                        case 1:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasRightAlleyInstruction(_configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultRightAlley.png";
                            }
                            break;
                        //J9
                        case 2:
                            if (ActiveInputViewModel.ActiveStateViewModel.State.HasTakedownsInstruction(_configuration.Controller.Lightbar.DeviceId))
                            {
                                return "../Images/defaultTakedowns.png";
                            }
                            break;
                    }
                    break;
            }
            // Fallback for unknown control heads, unmatched ids and missing alley or takedowns
            // instructions.
            return "../Images/defaultLightbarLocked.png";
        }

        /// <summary>
        /// Reads the device information of the specified lightbar XML.
        /// </summary>
        /// <param name="xmlPath">The XML path.</param>
        /// <returns></returns>
        public DeviceInformation GetLightbarDeviceInformation(IXPathNavigable xmlPath)
        {
            // Only an XmlDocument is handled: the as cast yields null for any other
            // IXPathNavigable, and reading DocumentElement then throws.
            var lightbarXmlDoc = xmlPath as XmlDocument;
            XmlAttributeCollection outputAttributes = lightbarXmlDoc.DocumentElement.Attributes;
            var deviceInfo = new DeviceInformation();

            var outputs = new List<CoreLighthead>();

            // A missing DeviceId attribute defaults to 16. A present one is parsed as an
            // invariant-culture int, so non-numeric text throws FormatException, and the result is
            // then cast to byte.
            deviceInfo.DeviceId = (outputAttributes.GetNamedItem("DeviceId") == null) ? (byte)16 : (byte)int.Parse(outputAttributes["DeviceId"].Value, CultureInfo.InvariantCulture);
            // AutoHighLow is true for any nonzero integer, and a missing attribute counts as 0.
            deviceInfo.AutoHighLow = ((outputAttributes.GetNamedItem("AutoHighLow") == null) ? 0 : int.Parse(outputAttributes["AutoHighLow"].Value, CultureInfo.InvariantCulture)) != 0;

            // GetElementsByTagName returns every Output element at any depth, in document order.
            foreach (XmlNode outputNode in lightbarXmlDoc.GetElementsByTagName("Output"))
            {
                // Missing LampMapping and DualPortMapping attributes default to byte.MaxValue, and
                // a missing LightType to the enum's default.
                var lampMapping = (outputNode.Attributes.GetNamedItem("LampMapping") == null) ? byte.MaxValue : (byte)int.Parse(outputNode.Attributes["LampMapping"].Value, CultureInfo.InvariantCulture);
                var output = new CoreLighthead(lampMapping, OutputType.Lightbar)
                {
                    DualPortIndex = (outputNode.Attributes.GetNamedItem("DualPortMapping") == null) ? byte.MaxValue : (byte)int.Parse(outputNode.Attributes["DualPortMapping"].Value, CultureInfo.InvariantCulture),
                    LightType = (outputNode.Attributes.GetNamedItem("LightType") == null) ? default(LightType) : (LightType)int.Parse(outputNode.Attributes["LightType"].Value, CultureInfo.InvariantCulture),
                };

                outputs.Add(output);
            }

            // One traffic-advisor lighthead is enough to set DualPortTrafficAdvisor. Any lighthead
            // whose dual-port index is not byte.MaxValue sets DualPortSupport. With no Output
            // elements, both stay false.
            deviceInfo.DualPortTrafficAdvisor = outputs.Any(light => (light.LightType.Equals(LightType.TrafficAdvisor)));

            deviceInfo.DualPortSupport = outputs.Any(light => (!light.DualPortIndex.Equals(byte.MaxValue)));

            return deviceInfo;
        }

        /// <summary>
        /// This method returns a true or false, determining if it can execute or not.
        /// </summary>
        /// <returns>If import lightbar command can execute or not.</returns>
        private bool ImportLightbarCommandCanExecute()
        {
            // Import is offered only for an empty lightbar; replacing a loaded one goes through
            // ReplaceDefaultLightbarCommand.
            return LightheadViewModels.Count == 0;
        }

        /// <summary>
        /// Imports the lightbar executed.
        /// </summary>
        private void ImportLightbarCommandExecuted()
        {
            // ImportLightBarXmlDocument returns null on a cancel or an error, and
            // LoadImportedLightbar returns at once on null, so a failed pick leaves the
            // configuration unchanged.
            LoadImportedLightbar(ImportLightBarXmlDocument());
        }

        /// <summary>
        /// Imports the light bar XML document.
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Methods are coupled to provide needed functionality.")]
        private XmlDocument ImportLightBarXmlDocument()
        {
            var fileDialog = GlobalMethods.GetOpenFileDialog(true, true, true, Strings.FileDialogLightbarFilter);
            // The dialog result is ignored; a cancel is detected by the empty FileName checked
            // next.
            fileDialog.ShowDialog();
            if (String.IsNullOrEmpty(fileDialog.FileName))
            {
                return null;
            }
            // The extension check is a substring test on the file name, so the extension text
            // anywhere in the name passes.
            if (!Path.GetFileName(fileDialog.FileName).Contains(Strings.LightbarExtension))
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError, Strings.LightbarFileExtensionMismatchError);
                return null;
            }
            // With XmlResolver set to null, external entities and DTDs are not fetched while
            // loading.
            var xmlDoc = new XmlDocument { XmlResolver = null };
            // Each listed load failure is reported on the status bar and turned into null;
            // exceptions of other types still propagate. The derived types must stay above their
            // bases (FileNotFoundException, DirectoryNotFoundException and PathTooLongException
            // above IOException, ArgumentNullException above ArgumentException), because C#
            // rejects a catch already covered by an earlier one.
            try
            {
                xmlDoc.Load(fileDialog.FileName);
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
            // The root element name must match exactly: the comparison is ordinal and so
            // case-sensitive.
            if (String.Compare(xmlDoc.DocumentElement.Name, Strings.LightbarFileRootXmlName, StringComparison.Ordinal) != 0)
            {
                _statusBarViewModel.UpdateStatusBar(Strings.LightbarFileLoadError, Strings.LightbarFileInvalidRootElemenError);
                return null;
            }
            return xmlDoc;
        }

        /// <summary>
        /// Initializes the available flash pattern.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <returns></returns>
        private static ICollectionView InitializeAvailableFlashPatterns(ProgramViewModel owner)
        {
            // Copies PatternReader's flash patterns into a new collection, so the view built on it
            // does not alter the reader's list.
            var patternCollection = new Collection<CoreFlashPattern>(PatternReader.FlashPatterns.ToList());

            // Bar patterns whose Id already appears among the flash patterns are left out, so for
            // a shared Id the flash-pattern entry is kept.
            var patternsWithExplicitName = PatternReader.GetExplicitNameBarPatternCollection().Where(barPattern => !patternCollection.Exists(pattern => pattern.Id == barPattern.Id));

            patternCollection.AddRange(patternsWithExplicitName);
            // The collection is new, so this default view and the filter set on it belong only to
            // this instance.
            var availableFlashPatterns = CollectionViewSource.GetDefaultView(patternCollection);

            // The filter runs per item on each Refresh and reads the owner's live active input and
            // configuration, so its result changes with input switches and lightbar loads only
            // after a Refresh.
            availableFlashPatterns.Filter = item =>
                {
                    // Items that are not CoreFlashPattern are excluded.
                    var pattern = item as CoreFlashPattern;

                    if (pattern.IsNull())
                    {
                        return false;
                    }

                    if (owner.IsNull())
                    {
                        return false;
                    }

                    // While the active input has physical id 34 and configured input 34 carries
                    // the park-kill macro, only the Rapid pattern passes.
                    if (((owner.ActiveInputViewModel.PhysicalId.Equals((byte)34)) &&
                        (owner.Configuration.Controller.Inputs[34].GetMacro().Equals(Macro.ParkKill))) &&
                        (pattern.Id != FlashPatternId.Rapid))
                    {
                        return false;
                    }
                    // For lightbar device id 16, patterns whose Version is "2" are hidden.
                    if ((owner.Configuration.Controller.Lightbar.DeviceId.Equals((byte)16)) &&
                        (pattern.Version.Equals("2")))
                    {
                        return false;
                    }

                    return true;
                };

            return availableFlashPatterns;
        }

        /// <summary>
        /// Initializes the light head view models.
        /// </summary>
        public void InitializeLightheadViewModels()
        {
            // Each call builds a fresh collection from the configured lightheads instead of
            // clearing the old one; only the LightheadViewModels notification below tells bindings
            // about it.
            _lightheadViewModels = new ObservableCollection<IOutputViewModel>();

            foreach (CoreLighthead lighthead in _configuration.Controller.Lightbar.Lightheads)
            {
                var lighthadViewModel = new LightheadViewModel(lighthead, _owner.Configuration.Controller.Lightbar.DriversSideCable);
                // Each view model's selection event goes to
                // LightheadViewModel_LightheadSelectedEvent, which maintains SelectedLightheads;
                // Dispose detaches these handlers.
                lighthadViewModel.LightheadSelectedEvent += LightheadViewModel_LightheadSelectedEvent;
                _lightheadViewModels.Add(lighthadViewModel);
            }

            // All three visibilities depend on the lighthead count, which has just changed.
            OnPropertyChanged("LightheadViewModels");
            OnPropertyChanged("DefaultPlaceholderVisibility");
            OnPropertyChanged("ImportPlaceholderVisibility");
            OnPropertyChanged("LightbarVisibility");
            _owner.UpdatePhotocellVisibility();
            // Parsing runs after the collection is filled, so each lighthead's shown state comes
            // from the instructions of the active input, or of the park-kill helper input.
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
        /// Determines whether [is legacy or duo bar].
        /// </summary>
        /// <returns></returns>
        public bool IsLegacyOrDuoBar()
        {
            // True when the lightbar is a duo-plus bar, when any lighthead's lighting group is not
            // -1, or when the bar is a solo bar with at least one Standard or Speaker lighthead
            // whose dual-port index is byte.MaxValue. Example: a non-duo-plus bar without lighting
            // groups whose lightheads all have dual-port indexes gives false.
            bool result = false;

            var DuoPlusBar = _configuration.Controller.Lightbar.IsDuoPlusBar();

            var legacyBar = false;

            var lightheadsWithLightingGroups = _configuration.Controller.Lightbar.Lightheads.Where(lighthead => lighthead.LightingGroup != -1);
            var lightheadsSoloBarOrDualPortLegacyBar = _configuration.Controller.Lightbar.Lightheads.Where(lighthead => (((_configuration.Controller.Lightbar.IsSoloBar()) &&
                                                                                                                          (lighthead.DualPortIndex == byte.MaxValue) &&
                                                                                                                          (lighthead.LightType != LightType.Unknown) &&
                                                                                                                          ((lighthead.LightType == LightType.Standard) || (lighthead.LightType == LightType.Speaker)))));

            if (lightheadsSoloBarOrDualPortLegacyBar.Count() > 0)
            {
                legacyBar = true;
            }
            if (lightheadsWithLightingGroups.Count() > 0)
            {
                legacyBar = true;
            }
            if ((legacyBar) || (DuoPlusBar))
            {
                result = true;
            }


            return result;
        }

        /// <summary>
        /// Loads the imported lightbar.
        /// </summary>
        /// <param name="xmlDoc">The XML doc.</param>
        private void LoadImportedLightbar(XmlDocument xmlDoc)
        {
            // Null means the file pick was cancelled or failed, and the failure has already been
            // reported.
            if (xmlDoc == null)
            {
                return;
            }

            // An existing bar is removed with false, which clears only its lightbar instructions
            // on the TA direction and TA flash inputs instead of every instruction for its device.
            if (_configuration.Controller.Lightbar.Lightheads.Count > 0)
            {
                RemoveLightbar(false);
            }
            // The file is loaded into the configuration before the view models are rebuilt,
            // because InitializeLightheadViewModels reads the configured lightheads.
            _configuration.Controller.Lightbar.LoadLightbar(xmlDoc);
            InitializeLightheadViewModels();

            // For auto high/low bars the photocell light sensor is loaded and the owner is told to
            // build its photocell instructions.
            if (_configuration.Controller.Lightbar.AutoHighLow)
            {

                _configuration.Controller.LoadLightbarLightSensor(GeneralInput.Photocell);
                _owner.UpdateBuildLightbarPhotocellInstructionsProperty(GeneralInput.Photocell, true);
            }

            // Without a TA direction view model, the rest of the method is skipped, including the
            // Enable*, Scale and LightbarWidth notifications at the end.
            if (_owner.TaDirectionViewModel.IsNull())
            {
                return;
            }

            //TA Pattern To Use
            TAFlashPattern taFlashPattern = _owner.TaDirectionViewModel.RetrieveArmRearTAPattern();
            // Falls back to the first unique TA pattern when no arm-rear pattern is returned;
            // UniqueTAPatterns must then hold at least one entry.
            if (taFlashPattern.IsNull())
            {
                taFlashPattern = PatternReader.UniqueTAPatterns[0];
            }
            // byte.MaxValue is treated as "no input carries this macro", and each block below is
            // skipped for that value.
            byte taArmRearMacroLocation = _configuration.Controller.GetMacroLocation(Macro.TrafficAdvisorArmRear);
            //load TA Display Instructions.
            if (!taArmRearMacroLocation.Equals(byte.MaxValue))
            {
                // The rear and the front TA display instructions are both added on the arm-rear
                // input with the same pattern.
                _owner.TaDirectionViewModel.AddRearTAInstructions(taArmRearMacroLocation, taFlashPattern, false);
                _owner.TaDirectionViewModel.AddFrontTAInstructions(taArmRearMacroLocation, taFlashPattern, false);
            }
            //Load TA DIR Left Instructions
            byte taDirectionLeftMacroLocation = _configuration.Controller.GetMacroLocation(Macro.TaDirectionLeft);
            if (!taDirectionLeftMacroLocation.Equals(byte.MaxValue))
            {
                _owner.TaDirectionViewModel.AddTaDirectionLeft(taDirectionLeftMacroLocation, taFlashPattern);
            }

            //Load TA DIR Right Instructions
            byte taDirectionRightMacroLocation = _configuration.Controller.GetMacroLocation(Macro.TaDirectionRight);
            if (!taDirectionRightMacroLocation.Equals(byte.MaxValue))
            {
                _owner.TaDirectionViewModel.AddTaDirectionRight(taDirectionRightMacroLocation, taFlashPattern);
            }

            //Load TA SPLIT Instructions
            byte taSplitMacroLocation = _configuration.Controller.GetMacroLocation(Macro.TaSplit);
            if (!taSplitMacroLocation.Equals(byte.MaxValue))
            {
                _owner.TaDirectionViewModel.AddTaSplit(taSplitMacroLocation, taFlashPattern);
            }

            // When a TA split switch exists, each TA direction input found is linked to it; the
            // direction locations are looked up again here.
            byte tasplitSlidesSwitchMacro = _configuration.Controller.GetMacroLocation(Macro.TaSplitSwitch);

            if (!tasplitSlidesSwitchMacro.Equals(byte.MaxValue))
            {
                _owner.TaDirectionViewModel.AddTaSplitSwitch(tasplitSlidesSwitchMacro, taFlashPattern);

                var taDirectionSlidesLeftMacroLocation = _configuration.Controller.GetMacroLocation(Macro.TaDirectionLeft);
                if (!taDirectionSlidesLeftMacroLocation.Equals(byte.MaxValue))
                {
                    _configuration.Controller.AddKnobSlideSwitchTaSplitMacroReference(taDirectionSlidesLeftMacroLocation, tasplitSlidesSwitchMacro);
                }

                var taDirectionSlidesRightMacroLocation = _configuration.Controller.GetMacroLocation(Macro.TaDirectionRight);
                if (!taDirectionSlidesRightMacroLocation.Equals(byte.MaxValue))
                {
                    _configuration.Controller.AddKnobSlideSwitchTaSplitMacroReference(taDirectionSlidesRightMacroLocation, tasplitSlidesSwitchMacro);
                }
            }

            // Without a TA flash view model the method ends here, before the off-pattern handling
            // and the notifications.
            if (_owner.TaFlashViewModel.IsNull())
            {
                return;
            }

            // The TA flash instructions are rebuilt on the input that carries the visible-front
            // flash macro.
            byte taFlashFrontVisibleMacroLocation = _configuration.Controller.GetMacroLocation(Macro.TrafficAdvisorFlashVisableFront);

            if (!taFlashFrontVisibleMacroLocation.Equals(byte.MaxValue))
            {
                _owner.TaFlashViewModel.UpdateRearTAFlashInstructions(taFlashFrontVisibleMacroLocation);
                _owner.TaFlashViewModel.UpdateFrontTAFlashInstructions(taFlashFrontVisibleMacroLocation);
            }

            // This path calls SetAllowNonTaOffPattern for every imported bar, whereas the designer
            // path calls it only for legacy or duo bars.
            _owner.TaDirectionViewModel.SetAllowNonTaOffPattern();

            // Legacy and duo bars get the off pattern applied to their non-TA lightheads.
            if (IsLegacyOrDuoBar())
            {
                _owner.TaDirectionViewModel.ApplyOffPattern = true;
                _owner.TaDirectionViewModel.UpdateNonTaOffPattern(true);
            }
            // Enablement and sizing depend on the freshly loaded bar, so they are re-raised.
            OnPropertyChanged("EnableBarPatterns");
            OnPropertyChanged("EnableCruise");
            OnPropertyChanged("EnablePatterns");
            OnPropertyChanged("EnablePower");
            OnPropertyChanged("Scale");
            OnPropertyChanged("LightbarWidth");
        }

        /// <summary>
        /// Determines whether this instance can design a new lightbar.
        /// </summary>
        /// <returns></returns>
        private bool OpenLightbarDesignerCanExecute()
        {
            // The designer is offered only when no lightbar is loaded.
            return LightheadViewModels.Count == 0;
        }

        /// <summary>
        /// Loads the lightbar designer.
        /// </summary>
        /// <param name="_configuration"></param>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Methods are coupled to provide needed functionality.")]
        private void OpenLightbarDesignerExecuted(CenComConfiguration _configuration)
        {
            // Shows the designer modally, centred over the main window and bound to a view model
            // built on the configured lightbar; everything below runs after it closes.
            var designLightbarWindow = new DesignLightbarWindow();
            var designLightbarViewModel = new DesignLightbarViewModel(_configuration.Controller.Lightbar);
            designLightbarWindow.Owner = Application.Current.MainWindow;
            designLightbarWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            designLightbarWindow.DataContext = designLightbarViewModel;
            designLightbarWindow.ShowDialog();

            // When the designer closes without a lightbar being chosen, RemoveLightbar(true)
            // strips every instruction for the lightbar's device id and clears the bar.
            if (!designLightbarViewModel.lightbarChosen)
            {
                RemoveLightbar(true);
            }
            // The designer view model is disposed only after lightbarChosen has been read.
            designLightbarViewModel.Dispose();
            // The remaining setup runs only when the configured lightbar now holds lightheads.
            if (_configuration.Controller.Lightbar.Lightheads.Count > 0)
            {
                _owner.TaDirectionViewModel.CheckForGuiTaHelperInstructions();

                InitializeLightheadViewModels();

                // As on the import path, auto high/low loads the light sensor and asks the owner
                // to build the photocell instructions.
                if (_configuration.Controller.Lightbar.AutoHighLow)
                {
                    _configuration.Controller.LoadLightbarLightSensor(55);
                    _owner.UpdateBuildLightbarPhotocellInstructionsProperty(55, true);
                }

                if (_owner.TaDirectionViewModel.IsNull())
                {
                    return;
                }

                //TA Pattern To Use
                TAFlashPattern taFlashPattern = _owner.TaDirectionViewModel.RetrieveArmRearTAPattern();
                // Same TA rebuild sequence as LoadImportedLightbar: take the arm-rear pattern or
                // the first unique TA pattern, then add display, direction, split and split-switch
                // instructions wherever their macros are found.
                if (taFlashPattern.IsNull())
                {
                    taFlashPattern = PatternReader.UniqueTAPatterns[0];
                }
                byte taArmRearMacroLocation = _configuration.Controller.GetMacroLocation(Macro.TrafficAdvisorArmRear);
                //load TA Display Instructions.
                if (!taArmRearMacroLocation.Equals(byte.MaxValue))
                {
                    _owner.TaDirectionViewModel.AddRearTAInstructions(taArmRearMacroLocation, taFlashPattern, false);
                    _owner.TaDirectionViewModel.AddFrontTAInstructions(taArmRearMacroLocation, taFlashPattern, false);
                }
                //Load TA DIR Left Instructions
                byte taDirectionLeftMacroLocation = _configuration.Controller.GetMacroLocation(Macro.TaDirectionLeft);
                if (!taDirectionLeftMacroLocation.Equals(byte.MaxValue))
                {
                    _owner.TaDirectionViewModel.AddTaDirectionLeft(taDirectionLeftMacroLocation, taFlashPattern);
                }

                //Load TA DIR Right Instructions
                byte taDirectionRightMacroLocation = _configuration.Controller.GetMacroLocation(Macro.TaDirectionRight);
                if (!taDirectionRightMacroLocation.Equals(byte.MaxValue))
                {
                    _owner.TaDirectionViewModel.AddTaDirectionRight(taDirectionRightMacroLocation, taFlashPattern);
                }

                //Load TA SPLIT Instructions
                byte taSplitMacroLocation = _configuration.Controller.GetMacroLocation(Macro.TaSplit);
                if (!taSplitMacroLocation.Equals(byte.MaxValue))
                {
                    _owner.TaDirectionViewModel.AddTaSplit(taSplitMacroLocation, taFlashPattern);
                }

                byte taSplitSlideSwitchMacro = _configuration.Controller.GetMacroLocation(Macro.TaSplitSwitch);
                if (!taSplitSlideSwitchMacro.Equals(byte.MaxValue))
                {
                    _owner.TaDirectionViewModel.AddTaSplitSwitch(taSplitSlideSwitchMacro, taFlashPattern);

                    var taDirectionSlidesLeftMacroLocation = _configuration.Controller.GetMacroLocation(Macro.TaDirectionLeft);
                    if (!taDirectionSlidesLeftMacroLocation.Equals(byte.MaxValue))
                    {
                        _configuration.Controller.AddKnobSlideSwitchTaSplitMacroReference(taDirectionSlidesLeftMacroLocation, taSplitSlideSwitchMacro);
                    }

                    var taDirectionSlidesRightMacroLocation = _configuration.Controller.GetMacroLocation(Macro.TaDirectionRight);
                    if (!taDirectionSlidesRightMacroLocation.Equals(byte.MaxValue))
                    {
                        _configuration.Controller.AddKnobSlideSwitchTaSplitMacroReference(taDirectionSlidesRightMacroLocation, taSplitSlideSwitchMacro);
                    }
                }

                if (_owner.TaFlashViewModel.IsNull())
                {
                    return;
                }

                //Update to same macros as the TA Directions just loaded.
                byte taFlashFrontVisibleMacroLocation = _configuration.Controller.GetMacroLocation(Macro.TrafficAdvisorFlashVisableFront);

                if (!taFlashFrontVisibleMacroLocation.Equals(byte.MaxValue))
                {
                    _owner.TaFlashViewModel.UpdateRearTAFlashInstructions(taFlashFrontVisibleMacroLocation);
                    _owner.TaFlashViewModel.UpdateFrontTAFlashInstructions(taFlashFrontVisibleMacroLocation);
                }

                // Here the non-TA off pattern is allowed and applied only for legacy or duo bars.
                if (IsLegacyOrDuoBar())
                {
                    _owner.TaDirectionViewModel.SetAllowNonTaOffPattern();
                    _owner.TaDirectionViewModel.ApplyOffPattern = true;
                    _owner.TaDirectionViewModel.UpdateNonTaOffPattern(true);
                }
                OnPropertyChanged("EnableBarPatterns");
                OnPropertyChanged("EnableCruise");
                OnPropertyChanged("EnablePatterns");
                OnPropertyChanged("EnablePower");
                // Refresh reruns the flash-pattern filter, which depends on the lightbar's device
                // id.
                AvailableFlashPatterns.Refresh();
                OnPropertyChanged("AvailableFlashPatterns");
                OnPropertyChanged("Scale");
                OnPropertyChanged("LightbarWidth");
                _owner.RefreshCollectionViewsAfterLightbarImport();
            }
        }

        /// <summary>
        /// All four phase and delay commands share this check, so they enable and disable together.
        /// </summary>
        private bool PhaseDelayCommandCanExecute()
        {
            return EnablePhaseDelayControls;
        }

        private void RemoveBarPatternCommandExecuted()
        {
            // Goes through the setter, so bar-pattern instructions are rewritten for the selection
            // with a null pattern.
            ActiveBarPattern = null;
        }

        private void RemoveCruiseCommandExecuted()
        {
            // The field is written directly and the helper called without any equality check, so
            // cruise instructions are rewritten even when the mode is already None.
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
            // The order matters: the flash-pattern setter can overwrite _activePhase and
            // _activeDelay by ref, and the two setters after it write only when their value
            // differs from Unknown or None.
            ActiveFlashPattern = null;
            ActivePhase = Phase.Unknown;
            ActiveDelay = Delay.None;
        }

        /// <summary>
        /// With true, every instruction tied to the lightbar's device id is removed; with false,
        /// only the lightbar instructions on the TA direction and TA flash inputs are cleared. Both
        /// branches first turn off the front TA flash.
        /// </summary>
        private void RemoveLightbar(bool removeAllLightbarInstructions)
        {
            if (removeAllLightbarInstructions)
            {
                _owner.TaFlashViewModel.EnableFront = false;
                _configuration.Controller.RemoveDeviceRelatedInstructions(_configuration.Controller.Lightbar.DeviceId);
            }
            else
            {
                _owner.TaFlashViewModel.EnableFront = false;
                _configuration.Controller.ClearLightbarInstructionsOnTaDirectionAndTaFlashInputs();
            }

            // The TA display instructions on the arm-rear input are removed only when a TA
            // direction view model exists and the macro is found.
            if (_owner.TaDirectionViewModel.IsNotNull())
            {
                byte taArmRearMacroLocation = _configuration.Controller.GetMacroLocation(Macro.TrafficAdvisorArmRear);

                if (!taArmRearMacroLocation.Equals(byte.MaxValue))
                {
                    _owner.TaDirectionViewModel.RemoveUpdateTADisplayInstructions(taArmRearMacroLocation);
                }
            }

            // For auto high/low bars, every instruction in every state of input 55 is cleared,
            // whatever device it targets.
            if (_configuration.Controller.Lightbar.AutoHighLow)
            {
                foreach (var state in _configuration.Controller.Inputs[55].States)
                {
                    state.Instructions.Clear();
                }
            }
            // The configuration is cleared first, then the selection and the view models, so
            // UpdatePhotocellVisibility and the notifications below see an empty bar.
            _configuration.Controller.Lightbar.ClearLightbar();
            SelectedLightheads.Clear();
            _lightheadViewModels.Clear();
            _owner.UpdatePhotocellVisibility();
            if (_owner.TaDirectionViewModel.IsNotNull())
            {
                _owner.TaDirectionViewModel.UpdateAllowNonTaOffPattern();
            }
            OnPropertyChanged("DefaultPlaceholderVisibility");
            OnPropertyChanged("ImportPlaceholderVisibility");
            OnPropertyChanged("LightbarVisibility");
        }

        /// <summary>
        /// This method returns a true or false, determining if it can execute or not.
        /// </summary>
        /// <returns>If remove lightbar command can execute or not.</returns>
        private bool RemoveLightbarCommandCanExecute()
        {
            // Removal is blocked while the simulator runs, and needs at least one lighthead.
            if (SimulatorActive)
            {
                return false;
            }
            return LightheadViewModels.Count != 0;
        }

        /// <summary>
        /// Shows the trash can dialog to Remove the current Lightbar.
        /// </summary>
        private void RemoveLightbarCommandExecuted(bool removeAllLightbarInstructions)
        {
            // Builds a modal confirmation dialog owned by the main window, with a warning icon and
            // button one as the default.
            var vm = new AlranoDialogWindowViewModel();
            var dialog = new AlranoDialogWindowView(vm, Application.Current.MainWindow);

            vm.DefaultButton = 1;
            var reSource = "pack://application:,,,/Images/warningIcon.png";
            vm.ImageSource = new Uri(reSource, UriKind.Absolute);
            vm.ButtonOneResult = AlranoDialogWindowResult.ButtonOneCommand;
            vm.ButtonTwoResult = AlranoDialogWindowResult.ButtonTwoCommand;

            vm.WindowTitle = StatusBarData.ApplicationName;
            vm.WindowHeader = "Lightbar removal warning";
            vm.WindowText = "Are you sure you want to remove this lightbar?";

            dialog.ShowDialog();

            var executionResult = vm.WindowResult;

            // Only ButtonOneCommand goes ahead; ButtonTwoCommand or a dialog closed without a
            // result (null) cancels.
            if (executionResult == AlranoDialogWindowResult.ButtonTwoCommand || executionResult == null)
            {
                return;
            }

            RemoveLightbar(removeAllLightbarInstructions);
        }

        private void RemoveLowPowerCommandExecuted()
        {
            // Like the cruise removal, this writes the field directly and rewrites power
            // instructions even when the mode is already Normal.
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
        /// Removes the existing traffic advisor patterns.
        /// </summary>
        /// <param name="bitmap">The bitmap.</param>
        public void RemoveTrafficAdvisorPatterns(Collection<byte> bitmap)
        {
            // For each bitmap index, a lighthead is cleared only when exactly one view model has
            // that index; absent or shared indexes are skipped. Example: for bitmap {3, 7}, where
            // 3 matches one lighthead and 7 matches two, only the lighthead at 3 loses its pattern
            // and gets its grouped off pattern updated.
            foreach (byte bitmapIndex in bitmap)
            {
                IEnumerable<IOutputViewModel> result = LightheadViewModels.Where(lightheadViewModel => lightheadViewModel.BitmapIndex == bitmapIndex);
                if (result.Count() == 1)
                {
                    result.ElementAt(0).FlashPattern = null;
                    // The grouped off-pattern update always targets the active input and passes a
                    // null pattern.
                    ProgrammingHelper.UpdateGroupedLightheadOffPattern(ActiveInputViewModel, _configuration.Controller.Lightbar.DeviceId, result.ElementAt(0), LightheadViewModels, null);
                }
            }
        }

        /// <summary>
        /// Replaces the default lightbar executed.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Methods are coupled to provide needed functionality.")]
        private void ReplaceDefaultLightbarCommandExecuted()
        {
            //store the original lightbar's bitmaps of the lighbars with traffic advisors, then reloans the lightbar, then stores the new lightbar's bitmaps for traffic advisors.
            //save all the lightbar instructions that are for traffic advisors.
            //find all the bitmaps that were removed, remove all the instructions targeting them.
            //the new lightbar's instructions are in fact already saved, so preserving what they used is enough then.
            //possible flaw: what if they import the same lightbar? Then it'll remove all the traffic advisor instructions.

            XmlDocument xmlDoc = ImportLightBarXmlDocument();

            // Null means the pick was cancelled or failed; nothing has been changed yet.
            if (xmlDoc == null)
            {
                return;
            }

            // The device information is read from the file before anything is loaded; for device
            // id 18, the owner loads its default legacy configuration first.
            DeviceInformation deviceInformation = GetLightbarDeviceInformation(xmlDoc);

            if(deviceInformation.DeviceId == 18)
            {
                _owner.LoadDefaultLegacyConfiguration(deviceInformation);
            }

            // Bitmap indexes are taken before and after the load, and each new index is removed
            // once from the old list, leaving the indexes the new bar lacks. Example: old [1, 2,
            // 3, 4] and new [2, 3] leave [1, 4]. List.Remove removes one occurrence per call, so
            // old [1, 1, 2] and new [1] leave [1, 2].
            var bitmapIndexes = LightheadViewModels.Select(lighthead => lighthead.BitmapIndex).ToList();
            // The original device id is kept because the load can change the configured id, and
            // the instructions to clean up still carry the old one.
            var originalLightbarDeviceId = _configuration.Controller.Lightbar.DeviceId;
            LoadImportedLightbar(xmlDoc);
            var replacedBitmapIndexes = LightheadViewModels.Select(lighthead => lighthead.BitmapIndex).ToList();

            foreach (var bitmapIndex in replacedBitmapIndexes)
            {
                bitmapIndexes.Remove(bitmapIndex);
            }

            var trafficAdvisorBitmapsIndexCollection = new Collection<byte>(bitmapIndexes);

            // Gathers the states, on inputs other than the TA arm-rear and TA flash-visible-front
            // ones, that hold an OnInstruction for the original device. A state appears once per
            // matching instruction, hence the Distinct below.
            var taLightInstructions = _configuration.Controller.Inputs.Where(input => ((input.GetMacro() != Macro.TrafficAdvisorArmRear) && (input.GetMacro() !=  Macro.TrafficAdvisorFlashVisableFront)))
                .SelectMany(input => input.States, (input, state) => new { input, state })
                .SelectMany(e => e.state.Instructions.OfType<OnInstruction>(), (e, instruction) => new { e, instruction })
        .Where(e => e.instruction.DeviceId.Equals(originalLightbarDeviceId)).Select(e => e.e.state).ToList();

            var distinctLightStateCollection = taLightInstructions.Distinct().ToList();

            foreach (var state in distinctLightStateCollection)
            {
                // Each state's on instruction for the old device is updated with the leftover
                // indexes; then each pattern mask instruction of that device is updated once per
                // leftover index, passing along its own pattern, phase, delay and duty cycle.
                state.UpdateOnInstruction(originalLightbarDeviceId, false, false, trafficAdvisorBitmapsIndexCollection);
                var patternMaskInstruction = state.Instructions.OfType<PatternMaskInstruction>();

                // ToList takes a snapshot, so the loop does not enumerate Instructions while
                // UpdatePatternMaskInstruction works on the same state.
                var onInstructionList = patternMaskInstruction.Where(instruction => instruction.DeviceId.Equals(originalLightbarDeviceId)).ToList();
                foreach (var instruction in onInstructionList)
                {
                    foreach (var item in trafficAdvisorBitmapsIndexCollection)
                    {
                        state.UpdatePatternMaskInstruction(originalLightbarDeviceId, item, false, (FlashPatternId)instruction.Pattern, instruction.Phase, instruction.Delay, instruction.MaxOnTimeLowPowerDutyCycle);
                    }
                }
            }

            // Same gathering for low power instructions, with the same two TA inputs excluded.
            var lowPowerLightStateCollection = _configuration.Controller.Inputs
                .Where(input => ((input.GetMacro() != Macro.TrafficAdvisorArmRear) && (input.GetMacro() != Macro.TrafficAdvisorFlashVisableFront)))
                .SelectMany(input => input.States, (input, state) => new { input, state })
                .SelectMany(e => e.state.Instructions.OfType<LowPowerInstruction>(), (e, instruction) => new { e, instruction })
                .Where(e => e.instruction.DeviceId.Equals(originalLightbarDeviceId)).Select(e => e.e.state).ToList();
            var distinctLowPowerLightStateCollection = lowPowerLightStateCollection.Distinct().ToList();

            foreach (var state in distinctLowPowerLightStateCollection)
            {
                state.UpdateLowPowerInstruction(originalLightbarDeviceId, false, trafficAdvisorBitmapsIndexCollection);
            }

            // Same gathering for cruise-on instructions, with the same two TA inputs excluded.
            var cruiseLightStateCollection = _configuration.Controller.Inputs.Where(input => ((input.GetMacro() != Macro.TrafficAdvisorArmRear) && (input.GetMacro() != Macro.TrafficAdvisorFlashVisableFront)))
                .SelectMany(input => input.States, (input, state) => new { input, state })
                .SelectMany(e => e.state.Instructions.OfType<CruiseOnInstruction>(), (e, instruction) => new { e, instruction })
                .Where(e => e.instruction.DeviceId.Equals(originalLightbarDeviceId))
                .Select(e => e.e.state).ToList();
            var distinctCruiseLightStateCollection = cruiseLightStateCollection.Distinct().ToList();

            foreach (var state in distinctCruiseLightStateCollection)
            {
                state.UpdateCruiseOnInstruction(originalLightbarDeviceId, false, trafficAdvisorBitmapsIndexCollection);
            }

                // When the new bar has another device id, every instruction still addressed to the
                // old id, on any input including the TA inputs, is retargeted, and the view models
                // are rebuilt so they parse the retargeted instructions.
                if (!originalLightbarDeviceId.Equals(_configuration.Controller.Lightbar.DeviceId))
                {
                    var lightStateCollection = _configuration.Controller.Inputs.SelectMany(input => input.States, (input, state) => new { input, state })
                        .SelectMany(e => e.state.Instructions, (e, instruction) => new { e, instruction })
                        .Where(e => e.instruction.DeviceId.Equals(originalLightbarDeviceId))
                        .Select(e => e.e.state).ToList();

                    var distinctStateCollection = lightStateCollection.Distinct().ToList();

                    foreach (var state in distinctStateCollection)
                    {
                        state.UpdateInstructionsDeviceId(originalLightbarDeviceId, _configuration.Controller.Lightbar.DeviceId);
                    }
                    InitializeLightheadViewModels();
                }
            // Each lighthead re-raises all of its properties so bindings pick up the carried-over
            // state.
            foreach (LightheadViewModel lightheadViewModel in LightheadViewModels)
            {
                lightheadViewModel.ThrowAllOnPropertyChanged();
            }
            OnPropertyChanged("EnableBarPatterns");
            OnPropertyChanged("EnableCruise");
            OnPropertyChanged("EnablePatterns");
            OnPropertyChanged("EnablePower");
        }

        /// <summary>
        /// Sets the state of the cruise intensity.
        /// </summary>
        /// <param name="value">if set to <c>true</c> [value].</param>
        private void SetCruiseIntensityInstructions(bool value)
        {
            // True writes the current ActiveCruiseIntensity into the intensity instruction; false
            // removes that instruction and resets the intensity to 21. Both go to the input that
            // ParkKillActive picks.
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

        /// <summary>
        /// Sets the selected duplicate bitmap lights.
        /// </summary>
        /// <param name="iOutputViewModel">The lighthead view model.</param>
        /// <param name="value">if set to <c>true</c> [value].</param>
        private void SetSelectedDuplicateBitmapLights(IOutputViewModel iOutputViewModel, bool value)
        {
            // Mirrors a checked change onto every other lighthead view model that shares the
            // bitmap index but still has a different IsChecked value. Example: two view models at
            // index 5, one just checked, so the other is set to checked too. Because the filter
            // compares IsChecked, lightheads already in the requested state are left alone.
            var list = new List<IOutputViewModel>();
            list = LightheadViewModels.AsEnumerable().ToList();
            IEnumerable<IOutputViewModel> result = list.Where(outputViewModel => ((outputViewModel.BitmapIndex == iOutputViewModel.BitmapIndex) && (outputViewModel.IsChecked != iOutputViewModel.IsChecked)));
            foreach (var lighthead in result)
            {
                lighthead.IsChecked = value;
            }
        }

        private void SimultaneousPhaseCommandExecuted()
        {
            ActivePhase = Phase.Simultaneous;
         }

        /// <summary>
        /// Determines whether the simulate command can execute.
        /// </summary>
        /// <returns></returns>
        private bool SimulateCommandCanExecute()
        {
            // Simulation is unavailable while the 49-lighthead placeholder shows, when no
            // lightheads are loaded, and in the None or Power view.
            if (DefaultPlaceholderVisibility.Equals(Visibility.Visible))
            {
                return false;
            }

            if (LightheadViewModels.Count == 0)
            {
                return false;
            }

            if (ViewMode == LightheadViewMode.None || ViewMode == LightheadViewMode.Power)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Applies the current SimulatorActive flag. Every lamp is first set to Off or Simulating.
        /// Lightheads whose pattern has root patterns get the pattern timer set to Active or
        /// Inactive, while a pattern without root patterns sets its lamp to Simulating directly.
        /// Lightheads without a pattern keep the state from the first loop.
        /// </summary>
        public void SimulateCommandExecuted()
        {
            var setStateList = new List<CoreFlashPattern>();

            var flashPatternTimerState = SimulatorActive ? PatternTimerState.Active : PatternTimerState.Inactive;
            foreach (var lightheadViewModel in LightheadViewModels)
            {
                lightheadViewModel.LampState = !Convert.ToBoolean(SimulatorActive) ? PatternLampState.Off : PatternLampState.Simulating;
            }
            IEnumerable<IOutputViewModel> lvmsWithFlashPatterns = LightheadViewModels.Where(lvm => (lvm.FlashPattern.IsNotNull()));
            foreach (var lvm in lvmsWithFlashPatterns)
            {
                if (lvm.FlashPattern.RootPatterns.Count > 0)
                {
                    lvm.FlashPattern.State = flashPatternTimerState;
                    if (flashPatternTimerState.Equals(PatternTimerState.Active))
                    {
                        setStateList.Add(lvm.FlashPattern);
                    }
                }
                else
                {
                    lvm.LampState = PatternLampState.Simulating;
                }
            }
            // Once all lightheads are processed, each pattern that was set Active is moved to
            // Pending; a pattern shared by several lightheads is listed, and set, once per
            // lighthead.
            setStateList.ForEach(pattern => { pattern.State = PatternTimerState.Pending; });
        }

        private void SynchDelayCommandExecuted()
        {
            ActiveDelay = Delay.Synchronous;
        }

        /// <summary>
        /// Each selected lighthead is written separately with the phase the lightbar assigns to its
        /// bitmap location, using a one-item collection because the helper applies a single phase
        /// to a whole collection. _activePhase is then recomputed from the selection by ref,
        /// without going through the ActivePhase setter.
        /// </summary>
        private void UpdateAlternatePhaseCommandExecuted()
        {
            foreach (var lighthead in SelectedLightheads)
            {
                var tempOutputCollection = new ObservableCollection<IOutputViewModel>() { lighthead };
                var phase = _configuration.Controller.Lightbar.GetPhaseByLocation(lighthead.BitmapIndex);
                ProgrammingHelper.UpdateFlashPatternInstructions(ActiveInputViewModel, _configuration.Controller.Lightbar.DeviceId, tempOutputCollection, phase);
            }
            ProgrammingHelper.UpdateActivePhase(ref _activePhase, SelectedLightheads);
            OnPropertyChanged("ActivePhase");
        }

        /// <summary>
        /// Same per-lighthead pattern as the alternate phase command, using each location's delay;
        /// _activeDelay is then recomputed from the selection by ref.
        /// </summary>
        private void UpdateUnsynchDelayCommandExecuted()
        {
            foreach (var lighthead in SelectedLightheads)
            {
                var tempOutputCollection = new ObservableCollection<IOutputViewModel>() { lighthead };
                var delay = _configuration.Controller.Lightbar.GetDelayByLocation(lighthead.BitmapIndex);
                ProgrammingHelper.UpdateFlashPatternInstructions(ActiveInputViewModel, _configuration.Controller.Lightbar.DeviceId, tempOutputCollection, delay);
            }
            ProgrammingHelper.UpdateActiveDelay(ref _activeDelay, SelectedLightheads);
            OnPropertyChanged("ActiveDelay");
        }

        /// <summary>
        /// Handles the LightheadSelectedEvent event of the LightheadViewModel control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Alrano.CenCom.Sapphire.Model.LightheadSelectedEventArgs"/> instance containing the event data.</param>
        private void LightheadViewModel_LightheadSelectedEvent(object sender, LightheadSelectedEventArgs e)
        {
            // A checked lighthead is added to the selection and its bitmap twins are checked; its
            // lighting group is pulled in only in Pattern view and only when the group is not -1.
            // An unchecked lighthead is removed along with its twins.
            if (e.LightheadViewModel.IsChecked)
            {
                SelectedLightheads.Add(e.LightheadViewModel);
                SetSelectedDuplicateBitmapLights(e.LightheadViewModel, true);

                if (e.LightheadViewModel.LightingGroup != -1 && this.ViewMode == LightheadViewMode.Pattern)
                {
                    ProgrammingHelper.UpdateSelectedGroupedLights(SelectedLightheads, e.LightheadViewModel);
                }
            }
            else
            {
                SelectedLightheads.Remove(e.LightheadViewModel);
                SetSelectedDuplicateBitmapLights(e.LightheadViewModel, false);
            }

            // Only the combo for the current pattern mode is recomputed, from the filtered
            // AvailableFlashPatterns view or from AvailableBarPatterns; any other mode updates
            // neither.
            switch (PatternMode)
            {
                case PatternMode.Normal:
                   ProgrammingHelper.UpdateActiveFlashPatternComboBox(ref _activeFlashPattern, SelectedLightheads, AvailableFlashPatterns.OfType<CoreFlashPattern>());
                   this.OnPropertyChanged("ActiveFlashPattern");
                    break;
                case PatternMode.Bar:
                   ProgrammingHelper.UpdateActiveBarPatternComboBox(ref _activeBarPattern, SelectedLightheads, AvailableBarPatterns);
                   this.OnPropertyChanged("ActiveBarPattern");
                    break;
            }
            // The other displayed values are recomputed by ref from the whole selection, so no
            // setter runs and no instructions are written.
            ProgrammingHelper.UpdateActivePhase(ref _activePhase, SelectedLightheads);
            OnPropertyChanged("ActivePhase");
            ProgrammingHelper.UpdateActiveDelay(ref _activeDelay, SelectedLightheads);
            OnPropertyChanged("ActiveDelay");
            ProgrammingHelper.UpdateActiveCruiseMode(ref _activeCruiseMode, SelectedLightheads);
            OnPropertyChanged("ActiveCruiseMode");
            ProgrammingHelper.UpdateActivePowerMode(ref _activePowerMode, SelectedLightheads);
            OnPropertyChanged("ActivePowerMode");
            OnPropertyChanged("EnableBarPatterns");
            OnPropertyChanged("EnableCruise");
            OnPropertyChanged("EnablePatterns");
            OnPropertyChanged("EnablePower");
            this.OnPropertyChanged("EnablePhaseDelayControls");
        }

        /// <summary>
        /// Handles the PropertyChanged event of the owner control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.PropertyChangedEventArgs"/> instance containing the event data.</param>
        private void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only a switch of the active input is handled. The simulator is stopped (the flag
            // first, then SimulateCommandExecuted, so lamps go Off), dependent properties are
            // re-raised, the pattern filter is rerun, the selection is cleared, and lighthead
            // state is reparsed from the new input or the park-kill helper input.
            if (e.PropertyName.Equals("ActiveInputViewModel"))
            {
                SimulatorActive = false;
                SimulateCommandExecuted();
                OnPropertyChanged("ActiveInputViewModel");
                OnPropertyChanged("AvailableFlashPatterns");
                // Bindings that re-read HasCustomCruiseIntensity make its getter reload the
                // intensity from the new input's state.
                OnPropertyChanged("HasCustomCruiseIntensity");
                OnPropertyChanged("ParkKillActive");
                AvailableFlashPatterns.Refresh();
                ProgrammingHelper.ClearSelectedLightheads(SelectedLightheads, LightheadViewModels);

                if (ParkKillActive)
                {
                    ProgrammingHelper.ParseLightingInstructions(ParkKillHelperViewModel, _configuration.Controller.Lightbar.DeviceId, LightheadViewModels);
                }
                else
                {
                    ProgrammingHelper.ParseLightingInstructions(ActiveInputViewModel, _configuration.Controller.Lightbar.DeviceId,
                LightheadViewModels);
                }

                // The placeholder image depends on the active input, so it is raised last, after
                // reparsing.
                OnPropertyChanged("DefaultImagePath");
            }
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">
        /// <c>true</c> to release both managed and unmanaged resources; <c>false</c> to release only unmanaged resources.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The cleanup runs once; later calls skip it but still reach base.Dispose.
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_owner.IsNotNull())
                    {
                        _owner.PropertyChanged -= owner_PropertyChanged;
                    }
                    // The owner subscription and each lighthead's selection handler are removed,
                    // so these view models no longer call back into this instance.
                    if (_lightheadViewModels.IsNotNull())
                    {
                        foreach (LightheadViewModel vm in _lightheadViewModels)
                            vm.LightheadSelectedEvent -= LightheadViewModel_LightheadSelectedEvent;
                    }
                    _lightheadViewModels = null;
                }
                // Shared cleanup logic.
                _disposed = true;
            }
            // Call base class implementation.

            base.Dispose(disposing);
        }

        #endregion Methods

        #region Implementation of the IControlManager

        /// <summary>
        /// Handles the left mouse button being pressed on a lighthead.
        /// </summary>
        /// <param name="sender">The object calling to PreviewMouseLeftButtonDown (if null - specifies *All*)</param>
        public void PreviewMouseLeftButtonDown(object sender)
        {
        }

        /// <summary>
        /// Handles the left mouse button being released; when no lighthead is given, all lightheads are unchecked.
        /// </summary>
        /// <param name="sender">The object calling to PreviewMouseLeftButtonUp (if null - specifies *All*)</param>
        public void PreviewMouseLeftButtonUp(object sender)
        {
            // Only a null sender unchecks lightheads; unlike SetSelected, it also changes
            // lightheads with bitmap index byte.MaxValue and disabled ones.
            if (sender == null)
            {
                foreach (LightheadViewModel item in LightheadViewModels)
                {
                    item.IsChecked = false;
                }
            }
        }

        /// <summary>
        /// Sets the value for LightheadViewModels IsChecked on all the LightheadViewModels.
        /// If the sender is a LightheadViewModel it will only update that LightheadViewModel's IsChecked.
        /// </summary>
        /// <param name="sender">The LightheadViewModel invoking the method or null - specifies *All*.</param>
        /// <param name="value">The new IsChecked value.</param>
        public void SetSelected(object sender, bool value)
        {
            //If CTRL is held we want to ignore the false set
            //of selected.... as we hold ctrl and drag our
            //selection we will ignore deselcting all together
            //so edge cases don't cause a break in the UI's logical state.
            if (!value)
            {
                if ((((Keyboard.IsKeyDown(Key.LeftCtrl)) || (Keyboard.IsKeyDown(Key.RightCtrl)))))
                {
                    return;
                }
            }

            // A sender that is neither null nor a LightheadViewModel changes nothing.
            var lhvm = sender as LightheadViewModel;


            if (lhvm != null)
            {
                // A lighthead with bitmap index byte.MaxValue, or a disabled one, keeps its
                // checked state.
                if (lhvm.BitmapIndex == byte.MaxValue)
                {
                    return;
                }
                if (lhvm.IsEnabled.Equals(false))
                {
                    return;
                }
                lhvm.IsChecked = value;
            }
            else if (sender == null)
            {
                // With no sender, unmapped or disabled lightheads are skipped and keep their
                // checked state.
                foreach (LightheadViewModel item in LightheadViewModels)
                {
                    if (item.BitmapIndex == byte.MaxValue)
                    {
                        continue;
                    }
                    if (item.IsEnabled.Equals(false))
                    {
                        continue;
                    }
                    item.IsChecked = value;
                }
            }
        }

        #endregion
    }

    #endregion Class LightbarViewModel
}
