/*
 * Programs the lightheads of a single Inner Edge accessory for the input that the owning
 * ProgramViewModel marks active. Lighthead view models are built lazily from the controller's one
 * accessory. Their selection events keep SelectedLightheads up to date and recompute the displayed
 * flash pattern, phase, delay, cruise and power values. Setting one of those values writes
 * instructions for the selected lightheads through ProgrammingHelper, using DeviceId and the
 * active input. When AccessoriesViewModel reports a new active input, the selection is cleared and
 * the lightheads are reloaded from that input's lighting instructions.
 */
namespace Alrano.CenCom.Sapphire.ViewModel
{
    #region Using Statements

    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Windows.Input;
    using Alrano.CenCom.Sapphire.Enums;
    using Alrano.CenCom.Sapphire.Model;
    using Alrano.CenCom.Sapphire.Properties;
    using Alrano.Infrastructure;
    using Alrano.IO.Enums;
    using Alrano.IO.FlashPattern;
    using Alrano.IO.Output;

    #endregion Using Statements

    /// <summary>
    /// Handles programming actions and information related to an Inner Edge accessory.
    /// </summary>
    public class InnerEdgeViewModel : ViewModelBase
    {
        #region Private Fields

        private bool _disposed;
        /// <summary>
        /// Starts as Delay.Unavailable, the same value RemoveFlashPatternCommandExecuted restores.
        /// </summary>
        private Delay _activeDelay = Delay.Unavailable;
        private CruiseMode _activeCruiseMode;
        private CoreFlashPattern _activeFlashPattern;
        private Phase _activePhase;
        private PowerMode _activePowerMode;
        private ICommand _deselectAllCommand;
        private ProgramViewModel _owner;
        /// <summary>
        /// Built on first read of LightheadViewModels; DeviceId is only assigned at that moment.
        /// </summary>
        private ObservableCollection<LightheadViewModel> _lightheadViewModels;
        private LightheadViewMode _viewMode = LightheadViewMode.Pattern;
        private ICommand _removeCruiseCommand;
        private ICommand _removeFlashPatternCommand;
        private ICommand _removeLowPowerCommand;
        /// <summary>
        /// Lightheads currently checked; every Active* setter applies its value to these.
        /// </summary>
        private ObservableCollection<LightheadViewModel> _selectedLightheads;

        #endregion Private Fields

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the InnerEdgeViewModel class.
        /// </summary>
        /// <param name="owner">Data property used in bindings.</param>
        public InnerEdgeViewModel(ProgramViewModel owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException(Strings.OwnerParameter);
            }

            // The subscription below is on AccessoriesViewModel rather than on the owner, so that
            // view model must already exist.
            if (owner.AccessoriesViewModel == null)
            {
                throw new ArgumentNullException(Strings.AccessoriesViewModelParameter);
            }

            _owner = owner;
            _owner.AccessoriesViewModel.PropertyChanged += this.owner_PropertyChanged;
        }

        #endregion Public Constructors

        #region Public Properties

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

                // Instructions are written before the field changes, so if the helper throws, the
                // displayed mode stays as it was.
                ProgrammingHelper.UpdateCruiseInstructions(
                    this.ActiveInputViewModel, this.DeviceId, this.SelectedLightheads, value);
                _activeCruiseMode = value;
                OnPropertyChanged("ActiveCruiseMode");
            }
        }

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

                ProgrammingHelper.UpdateFlashPatternInstructions(
                    this.ActiveInputViewModel, this.DeviceId, this.SelectedLightheads, value);
                _activeDelay = value;
                OnPropertyChanged("ActiveDelay");
            }
        }

        public CoreFlashPattern ActiveFlashPattern
        {
            get
            {
                return _activeFlashPattern;
            }

            set
            {
                // There is no equality check here, so assigning the same pattern, or null, always
                // rewrites instructions. The helper may change the delay and phase fields by ref,
                // which is why all three properties are raised.
                ProgrammingHelper.UpdateFlashPatternInstructions(
                    this.ActiveInputViewModel,
                    this.DeviceId,
                    this.SelectedLightheads,
                    this.LightheadViewModels,
                    value,
                    ref _activeDelay,
                    ref _activePhase);

                _activeFlashPattern = value;
                OnPropertyChanged("ActiveFlashPattern");
                OnPropertyChanged("ActivePhase");
                OnPropertyChanged("ActiveDelay");
            }
        }

        public InputViewModel ActiveInputViewModel
        {
            get
            {
                return _owner.ActiveInputViewModel;
            }
        }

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

                ProgrammingHelper.UpdateFlashPatternInstructions(
                    this.ActiveInputViewModel, this.DeviceId, this.SelectedLightheads, value);
                _activePhase = value;
                OnPropertyChanged("ActivePhase");
            }
        }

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

                ProgrammingHelper.UpdatePowerInstructions(
                    this.ActiveInputViewModel, this.DeviceId, this.SelectedLightheads, value);
                _activePowerMode = value;
                OnPropertyChanged("ActivePowerMode");
            }
        }

        public static Collection<CoreFlashPattern> AvailableFlashPatterns
        {
            get { return PatternReader.FlashPatterns; }
        }

        /// <summary>
        /// Set to Accessory1 when there is no accessory, or otherwise to the Inner Edge's own
        /// DeviceId. Until LightheadViewModels is first read it holds the enum default.
        /// </summary>
        public DeviceId DeviceId { get; private set; }

        public ICommand DeselectAllCommand
        {
            get
            {
                if (_deselectAllCommand == null)
                {
                    // Clears the selection through ProgrammingHelper, which is given both the
                    // selected list and the full lighthead list.
                    _deselectAllCommand =
                        new RelayCommand(param => ProgrammingHelper.ClearSelectedLightheads(
                            this.SelectedLightheads, this.LightheadViewModels));
                }

                return _deselectAllCommand;
            }
        }

        public ObservableCollection<LightheadViewModel> LightheadViewModels
        {
            get
            {
                if (_lightheadViewModels == null)
                {
                    // If initialization throws, the field stays null and the next read tries
                    // again.
                    _lightheadViewModels = this.InitializeLightheadViewModels();
                }

                return _lightheadViewModels;
            }
        }

        public ICommand RemoveCruiseCommand
        {
            get
            {
                if (_removeCruiseCommand == null)
                {
                    _removeCruiseCommand =
                        new RelayCommand(param => RemoveCruiseCommandExecuted());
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
                    _removeFlashPatternCommand =
                        new RelayCommand(param => RemoveFlashPatternCommandExecuted());
                }

                return _removeFlashPatternCommand;
            }
        }

        public ICommand RemoveLowPowerCommand
        {
            get
            {
                if (_removeLowPowerCommand == null)
                {
                    _removeLowPowerCommand =
                        new RelayCommand(param => RemoveLowPowerCommandExecuted());
                }

                return _removeLowPowerCommand;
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

                // Switching mode always starts from an empty selection.
                ProgrammingHelper.ClearSelectedLightheads(this.SelectedLightheads, this.LightheadViewModels);
                _viewMode = value;
                OnPropertyChanged("ViewMode");
            }
        }

        #endregion Public Properties

        #region Private Methods

        /// <summary>
        /// Zero accessories give an empty list, one gives a view model for each lighthead of that
        /// accessory taken as an InnerEdge, and two or more raise ArgumentException.
        /// </summary>
        private ObservableCollection<LightheadViewModel> InitializeLightheadViewModels()
        {
            DeviceId = DeviceId.Accessory1;

            ObservableCollection<LightheadViewModel> lightheadViewModels = new ObservableCollection<LightheadViewModel>();

            if (_owner.Configuration.Controller.Accessories.Count == 0)
            {
                return lightheadViewModels;
            }

            if (_owner.Configuration.Controller.Accessories.Count == 1)
            {
                DeviceId = (_owner.Configuration.Controller.Accessories[0] as InnerEdge).DeviceId;

                foreach (CoreLighthead lighthead in (_owner.Configuration.Controller.Accessories[0] as InnerEdge).Lightheads)
                {
                    LightheadViewModel lvm = new LightheadViewModel(lighthead);
                    // Each lighthead's selection event is routed to the handler that keeps
                    // SelectedLightheads and the Active* values up to date.
                    lvm.LightheadSelectedEvent += this.LightheadViewModel_LightheadSelectedEvent;
                    lightheadViewModels.Add(lvm);
                }
            }
            else
            {
                throw new ArgumentException(Strings.InvalidAccessoriesCount);
            }

            return lightheadViewModels;
        }

        private void RemoveCruiseCommandExecuted()
        {
            // The field is set and instructions are rewritten directly, skipping the setter's
            // equality check, so None is written even when it is already shown.
            _activeCruiseMode = CruiseMode.None;
            ProgrammingHelper.UpdateCruiseInstructions(
                this.ActiveInputViewModel, this.DeviceId, this.SelectedLightheads, _activeCruiseMode);
            OnPropertyChanged("ActiveCruiseMode");
        }

        private void RemoveFlashPatternCommandExecuted()
        {
            // Goes through the setters. The pattern setter always runs, while phase and delay only
            // write when they differ from the values the pattern update may have left by ref.
            this.ActiveFlashPattern = null;
            this.ActivePhase = Phase.None;
            this.ActiveDelay = Delay.Unavailable;
        }

        private void RemoveLowPowerCommandExecuted()
        {
            // As with cruise, the setter is bypassed so PowerMode.None is always written.
            _activePowerMode = PowerMode.None;
            ProgrammingHelper.UpdatePowerInstructions(
                this.ActiveInputViewModel, this.DeviceId, this.SelectedLightheads, _activePowerMode);
            OnPropertyChanged("ActivePowerMode");
        }

        #endregion Private Methods

        #region Event Handlers

        private void LightheadViewModel_LightheadSelectedEvent(object sender, LightheadSelectedEventArgs e)
        {
            // A lighthead whose LightingGroup is not -1 is passed to UpdateSelectedGroupedLights,
            // but only in Pattern view mode.
            if (e.LightheadViewModel.IsChecked)
            {
                this.SelectedLightheads.Add(e.LightheadViewModel);

                if (e.LightheadViewModel.LightingGroup != -1 && this.ViewMode == LightheadViewMode.Pattern)
                {
                    ProgrammingHelper.UpdateSelectedGroupedLights(this.SelectedLightheads, e.LightheadViewModel);
                }
            }
            else
            {
                SelectedLightheads.Remove(e.LightheadViewModel);
            }

            // Each displayed value is recomputed from the selection into its field by ref and then
            // raised, bypassing the setters and their instruction writes.
            ProgrammingHelper.UpdateActiveFlashPatternComboBox(
                ref _activeFlashPattern, this.SelectedLightheads, AvailableFlashPatterns);
            this.OnPropertyChanged("ActiveFlashPattern");

            ProgrammingHelper.UpdateActivePhase(ref _activePhase, this.SelectedLightheads);
            this.OnPropertyChanged("ActivePhase");

            ProgrammingHelper.UpdateActiveDelay(ref _activeDelay, this.SelectedLightheads);
            this.OnPropertyChanged("ActiveDelay");

            ProgrammingHelper.UpdateActiveCruiseMode(ref _activeCruiseMode, this.SelectedLightheads);
            this.OnPropertyChanged("ActiveCruiseMode");

            ProgrammingHelper.UpdateActivePowerMode(ref _activePowerMode, this.SelectedLightheads);
            this.OnPropertyChanged("ActivePowerMode");
        }

        private void owner_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // ClearSelectedLightheads reads LightheadViewModels first, so DeviceId is already
            // assigned when it is passed to ParseLightingInstructions on the next line.
            if (e.PropertyName == "ActiveInputViewModel")
            {
                this.OnPropertyChanged("ActiveInputViewModel");
                ProgrammingHelper.ClearSelectedLightheads(this.SelectedLightheads, this.LightheadViewModels);
                ProgrammingHelper.ParseLightingInstructions(
                    this.ActiveInputViewModel, this.DeviceId, this.LightheadViewModels);
            }
        }

        #endregion Event Handlers

        #region Protected Methods

        /// <summary>
        /// Detaches from AccessoriesViewModel and drops the lighthead list only once; repeated
        /// calls only reach the base Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    if (_owner != null && _owner.AccessoriesViewModel != null)
                    {
                        _owner.AccessoriesViewModel.PropertyChanged -= this.owner_PropertyChanged;
                    }

                    _lightheadViewModels = null;
                }

                _disposed = true;
            }

            base.Dispose(disposing);
        }

        #endregion Protected Methods
    }
}
