/*
 * Binds a controller configuration to the programming screens. It wraps each controller input and
 * output of the shared configuration in view models and filters which inputs appear, based on the
 * control head and the expansion option. It tracks the active input and switches among five sub
 * view models through the subpage menu. Assigning a macro flows from ApplyMacro through
 * LoadNewMacro into controller load calls. RefereshReferencesAfterClearingStateCollection then
 * rebuilds that input's state view models from the model. Reading InputViewModels the first time,
 * or the static SystemAssembledEvent, rebuilds inputs, all sub view models and the active input
 * together, so most members depend on that having run first.
 */
namespace Alrano.CenCom.Sapphire.ViewModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Windows;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Media;
    using Alrano.CenCom.Sapphire.Enums;
    using Alrano.CenCom.Sapphire.Model;
    using Alrano.CenCom.Sapphire.Properties;
    using Alrano.Controllers;
    using Alrano.Infrastructure;
    using Alrano.IO;
    using Alrano.IO.Enums;
    using Alrano.IO.FlashPattern;
    using Alrano.IO.Input;
    using Alrano.IO.Instructions;
    using Alrano.IO.Output;
    using Alrano.LightbarDesigner;
    using Alrano.Core.ViewModel;
    using Alrano.WPF;
    using Alrano.Utilities.ExtensionMethods;

    /// <summary>
    /// Contains the logic to handle application requests from the user.
    /// </summary>
    public class ProgramViewModel : ViewModelBase
    {
        /// <summary>
        /// Sentinel byte that GetMacroLocation and HasDuplicateMacro results are compared against;
        /// a result equal to it is treated as no input holding the macro, and every branch that
        /// acts on a found location first checks for it.
        /// </summary>
        private const byte InputNotFound = 0xFF;

        /// <summary>
        /// Set once Dispose has run, so a second Dispose call skips the unsubscribe and dispose
        /// steps and only forwards to the base class.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// The owning shell view model; its ChooseHardwareViewModel.ExpansionOption drives
        /// InputFilter and ExpansionCheckedVisibility, and its AsynchronousCommunication receives
        /// the product id whenever a system is assembled.
        /// </summary>
        private ShellWindowViewModel _owner;
        private AccessoriesViewModel _accessoriesViewModel;
        private InputViewModel _activeInputViewModel;
        private ButtonsColumnViewModel _buttonsColumnViewModel;
        /// <summary>
        /// Taken once from the owner in the constructor and never reassigned; every model change
        /// made here goes through its Controller, and ControlHeadIdentifier selects filters,
        /// default resources and control-head-specific inputs.
        /// </summary>
        private readonly CenComConfiguration _configuration;
        /// <summary>
        /// Backing field for CurrentSubpage; InitializeModelsAndViewModels resets it to null so
        /// that assigning the first subpage is never skipped by the setter's reference check.
        /// </summary>
        private Subpage _currentSubpage;
        private ViewModelBase _currentSubViewModel;
        private InputPropertiesViewModel _inputPropertiesViewModel;
        private ObservableCollection<InputViewModel> _inputViewModels;
        private ICommand _launchContextSensitiveHelpCommand;
        private LightbarViewModel _lightbarViewModel;
        private OutputsColumnViewModel _outputsColumnViewModel;
        private ObservableCollection<OutputViewModel> _outputViewModels;
        private PropertiesColumnViewModel _propertiesColumnViewModel;
        private ICommand _showInstructions;
        private readonly StatusBarViewModel _statusBarViewModel;
        private ICommand _subNavigateCommand;
        private ObservableCollection<Subpage> _subpages;
        /// <summary>
        /// Page to return to when the active input stops holding a TA macro; starts at Lightbar
        /// and, through the StoredSubNavigationPage setter, never holds TaFlash or TaDirection.
        /// </summary>
        private SubNavigationPage _storedSubNavigationPage = SubNavigationPage.Lightbar;
        /// <summary>
        /// Holds the five sub view models that ShowSubView can select through the default
        /// collection view; the column view models are kept in separate fields and never enter this
        /// collection.
        /// </summary>
        private ObservableCollection<ViewModelBase> _subViewModels;
        private ICommand _systemSettingsCommand;
        private TonesColumnViewModel _tonesColumnViewModel;
        private TaDirectionViewModel _taDirectionViewModel;
        private TaFlashViewModel _taFlashViewModel;
        private ICommand _updateActiveInputCommand;

        /// <summary>
        /// Physical ids that InputFilter keeps visible when the expansion option is on and the
        /// control head is KnobSlideSwitch; any id missing from the list is hidden. Editing it
        /// changes only what the input views show, not the controller model.
        /// </summary>
        private List<byte> knobSlideSwitchExpansionInputsToInclude = new List<byte>  {
            0x00,
            0x01,
            0x02,
            0x03,
            0x04,
            0x05,
            0x06,
            0x07,
            0x08,
            0x09,
            0x0A,
            0x0B,
            0x0C,
            0x0D,
            0x0E,
            0x0F,
            0x10,
            0x11,
            0x12,
            0x13,
            0x14,
            0x15,
            0x16,
            0x18,
            0x1F,
            0x20,
            0x21,
            0x22,
            0x23,
            0x2A,
            0x2B,
            0x2C,
            0x2D,
            0x2E,
            0x2F,
            0x30,
            0x33
        };

        /// <summary>
        /// Physical ids kept visible by InputFilter when the expansion option is on and the control
        /// head is HandheldSpeaker; membership is tested with Contains against each
        /// InputViewModel.PhysicalId.
        /// </summary>
        private List<byte> hhsExpansionInputsToInclude = new List<byte>  {
            0x00,
            0x01,
            0x02,
            0x03,
            0x04,
            0x05,
            0x06,
            0x07,
            0x08,
            0x09,
            0x0A,
            0x0B,
            0x1F,
            0x20,
            0x21,
            0x22,
            0x23,
            0x2A,
            0x2B,
            0x2C,
            0x2D,
            0x2E,
            0x2F,
            0x30,
            0x33
        };

        /// <summary>
        /// Physical ids kept visible by InputFilter when the expansion option is on and the control
        /// head is LargeSingleButton; ids not listed are hidden.
        /// </summary>
        private List<byte> largeSingleButtonExpansionInputsToInclude = new List<byte>  {
            0x00,
            0x01,
            0x02,
            0x03,
            0x04,
            0x05,
            0x06,
            0x07,
            0x08,
            0x09,
            0x0A,
            0x0B,
            0x0C,
            0x0D,
            0x0E,
            0x0F,
            0x10,
            0x11,
            0x12,
            0x1F,
            0x20,
            0x21,
            0x22,
            0x23,
            0x2A,
            0x2B,
            0x2C,
            0x2D,
            0x2E,
            0x2F,
            0x30,
            0x33
        };

        /// <summary>
        /// Physical ids kept visible by InputFilter when the expansion option is on and the control
        /// head is LargeSlideSwitch; ids not listed are hidden.
        /// </summary>
        private List<byte> largeSlideSwitchExpansionInputsToInclude = new List<byte>  {
            0x00,
            0x01,
            0x02,
            0x03,
            0x04,
            0x05,
            0x06,
            0x07,
            0x08,
            0x09,
            0x0A,
            0x0B,
            0x0C,
            0x0D,
            0x0E,
            0x0F,
            0x10,
            0x11,
            0x13,
            0x14,
            0x15,
            0x16,
            0x1F,
            0x20,
            0x21,
            0x22,
            0x23,
            0x2A,
            0x2B,
            0x2C,
            0x2D,
            0x2E,
            0x2F,
            0x30,
            0x33
        };

        /// <summary>
        /// Physical ids kept visible by InputFilter when the expansion option is on and the control
        /// head is LargeThreeButton; ids not listed are hidden.
        /// </summary>
        private List<byte> largeThreeButtonExpansionInputsToInclude = new List<byte>  {
            0x00,
            0x01,
            0x02,
            0x03,
            0x04,
            0x05,
            0x06,
            0x07,
            0x08,
            0x09,
            0x0A,
            0x0B,
            0x0C,
            0x0D,
            0x0E,
            0x0F,
            0x10,
            0x11,
            0x14,
            0x15,
            0x16,
            0x1F,
            0x20,
            0x21,
            0x22,
            0x23,
            0x2A,
            0x2B,
            0x2C,
            0x2D,
            0x2E,
            0x2F,
            0x30,
            0x33
        };

        /// <summary>
        /// Physical ids kept visible by InputFilter when the expansion option is on and the control
        /// head is SixAndSlide; ids not listed are hidden.
        /// </summary>
        private List<byte> sixAndSlideExpansionInputsToInclude = new List<byte>  {
            0x00,
            0x01,
            0x02,
            0x03,
            0x04,
            0x05,
            0x06,
            0x07,
            0x08,
            0x0D,
            0x1F,
            0x20,
            0x21,
            0x22,
            0x23,
            0x2A,
            0x2B,
            0x2C,
            0x2D,
            0x2E,
            0x2F,
            0x30,
            0x33
        };

        /// <summary>
        /// Initializes a new instance of the <see cref="ProgramViewModel"/> class.
        /// </summary>
        /// <param name="owner">The ShellWindowViewModel which instantiated this instance.</param>
        public ProgramViewModel(ShellWindowViewModel owner)
        {
            // A null owner is rejected before any field is set, because the configuration, status
            // bar and hardware choice are all read from it.
            if (owner == null)
            {
                throw new ArgumentNullException(Strings.OwnerParameter);
            }

            // Configuration and status bar are captured once; the configuration field is readonly,
            // so this instance keeps working on the same configuration object for its whole
            // lifetime.
            _owner = owner;
            _configuration = owner.Configuration;
            _statusBarViewModel = owner.StatusBarViewModel;

            // Subscribing to a static event keeps this instance reachable from the event until
            // Dispose removes the handler, so every instance must be disposed when its window goes
            // away.
            CenComConfiguration.SystemAssembledEvent += new EventHandler<EventArgs>(CenComConfiguration_SystemAssembledEvent);
            // Requests the Properties page; ShowSubView ignores a null view model, so nothing is
            // selected until InitializeModelsAndViewModels has created the sub view models.
            SubNavigateCommand.Execute(SubNavigationPage.Properties);
        }

        /// <summary>
        /// Gets the ViewModel used for accessories programming.
        /// </summary>
        public AccessoriesViewModel AccessoriesViewModel
        {
            get
            {
                return _accessoriesViewModel;
            }
        }

        /// <summary>
        /// Gets or sets the active InputViewModel used to configure the system.
        /// </summary>
        public InputViewModel ActiveInputViewModel
        {
            get
            {
                return _activeInputViewModel;
            }

            set
            {
                // A null value is ignored, so the active input can be changed through this setter
                // but never cleared.
                if (value == null)
                {
                    return;
                }

                // Reassigning the same instance returns early, so no checked state is touched and
                // no notifications are raised.
                if (object.ReferenceEquals(value, _activeInputViewModel))
                {
                    return;
                }

                // The previous input is unchecked by indexing InputViewModels with its PhysicalId.
                // This relies on each view model sitting at the position equal to its physical id,
                // an assumption the indexing in ActiveInputChanged and
                // RefereshReferencesAfterClearingStateCollection also makes. After a collection
                // rebuild it unchecks the new view model at that id.
                if (_activeInputViewModel != null)
                {
                    InputViewModels[_activeInputViewModel.PhysicalId].IsChecked = false;
                }

                _activeInputViewModel = value;

                // The check guards against a redundant assignment when the view already checked
                // the button that raised this change.
                if (!InputViewModels[_activeInputViewModel.PhysicalId].IsChecked)
                {
                    InputViewModels[_activeInputViewModel.PhysicalId].IsChecked = true;
                }

                // Tab visibility follows the macro of the new active input and may also switch the
                // current subpage, for example to TA Direction.
                UpdateSubNavigationMenuTabVisibilities();

                OnPropertyChanged("ActiveInputViewModel");

                // KnobAngle is derived from the active input's physical id and has no setter of
                // its own, so its change must be announced here.
                OnPropertyChanged("KnobAngle");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the build the photocell otions or not.
        /// </summary>
        /// <value>
        /// <c>True</c> if the photocell instructions should be built, <c>false</c> otherwise.
        /// </value>
        public bool BuildLightbarPhotocellInstructions
        {
            get
            {
                return _configuration.Controller.BuildLightbarPhotocellInstructions;
            }

            set
            {
                // The flag is written to the controller before ProgrammingHelper runs, then the
                // view model at index 55 and the value 11 are handed to
                // UpdatePhotocellInstructions together with the new setting.
                _configuration.Controller.BuildLightbarPhotocellInstructions = value;
                ProgrammingHelper.UpdatePhotocellInstructions(_configuration, InputViewModels[55], 11, value);
                this.OnPropertyChanged("BuildLightbarPhotocellInstructions");
            }
        }

        /// <summary>
        /// Gets the ViewModel used for the buttons column.
        /// </summary>
        public ButtonsColumnViewModel ButtonsColumnViewModel
        {
            get
            {
                return _buttonsColumnViewModel;
            }
        }

        /// <summary>
        /// Gets the configured control head type, given from "Choose Hardware".
        /// </summary>
        public ControlHeadIdentifier ControlHeadIdentifier
        {
            get
            {
                return _configuration.ControlHeadIdentifier;
            }
        }

        /// <summary>
        /// Gets the SapphireMaster CenComConfiguration saved for this window.
        /// </summary>
        public CenComConfiguration Configuration
        {
            get
            {
                return _configuration;
            }
        }

        /// <summary>
        /// Gets the current Subpage viewmodel being used in the Sub Pages for <see cref="ShellWindowViewModel.CurrentPage"/>.
        /// </summary>
        /// <remarks>
        /// By setting _this_Subpage, CurrentSubViewModel will be assinged to referenced in using FindViewModel there.
        /// </remarks>
        public Subpage CurrentSubpage
        {
            get
            {
                return _currentSubpage;
            }

            set
            {
                if (value == null)
                {
                    return;
                }

                if (object.ReferenceEquals(value, _currentSubpage))
                {
                    return;
                }

                // When the page being left is Lightbar, its lighthead selection is cleared so that
                // selections do not carry over between visits.
                if (_currentSubpage != null && LightbarViewModel != null && _currentSubpage.Page == SubNavigationPage.Lightbar)
                {
                    ProgrammingHelper.ClearSelectedLightheads(LightbarViewModel.SelectedLightheads, LightbarViewModel.LightheadViewModels);
                }

                // When the page being left is Accessories and an accessory view model exists, its
                // output selection is cleared in the same way.
                if (_currentSubpage != null && _currentSubpage.Page == SubNavigationPage.Accessories && AccessoriesViewModel != null && AccessoriesViewModel.AccessoryViewModel != null)
                {
                    ProgrammingHelper.ClearSelectedLightheads(AccessoriesViewModel.SelectedIOutputs, AccessoriesViewModel.AccessoryViewModel.IOutputViewModels);
                }

                // If the LightbarSimulator is Active, set it to false before moving off of the LightbarViewModel
                if (LightbarViewModel != null)
                {
                    // Both simulators are switched off and their simulate handlers invoked on
                    // every real page change, whichever page is being left, so no simulation keeps
                    // running off screen.
                    LightbarViewModel.SimulatorActive = false;
                    LightbarViewModel.SimulateCommandExecuted();
                }

                if (AccessoriesViewModel != null)
                {
                    AccessoriesViewModel.SimulatorActive = false;
                    AccessoriesViewModel.SimulateCommandExecuted();
                }

                // The field is updated before navigating; SubNavigateCommand uses only the page
                // value it is given, so the order matters only for the notification that follows.
                _currentSubpage = value;
                SubNavigateCommand.Execute(value.Page);
                OnPropertyChanged("CurrentSubpage");
            }
        }

        /// <summary>
        /// Gets <see cref="CurrentSubpage"/>'s ViewModel.
        /// </summary>
        public ViewModelBase CurrentSubViewModel
        {
            get
            {
                return _currentSubViewModel;
            }

            set
            {
                // Only ShowSubView assigns this in the shown code; the reference check avoids
                // raising a notification when the same view model is selected again.
                if (object.ReferenceEquals(value, _currentSubViewModel))
                {
                    return;
                }

                _currentSubViewModel = value;
                OnPropertyChanged("CurrentSubViewModel");
            }
        }

        /// <summary>
        /// Gets the <see cref="InputPropertiesViewModel"/> bound to the InputPropertiesTab.
        /// </summary>
        public InputPropertiesViewModel InputPropertiesViewModel
        {
            get
            {
                return _inputPropertiesViewModel;
            }
        }

        /// <summary>
        /// Gets the InputViewModels for the InputButtonsView.
        /// </summary>
        public ObservableCollection<InputViewModel> InputViewModels
        {
            get
            {
                // The first read has side effects. It builds every InputViewModel, creates all sub
                // and column view models, selects the first subpage and sets the active input to
                // the first entry.
                if (_inputViewModels == null)
                {
                    InitializeInputViewModels();
                }

                return _inputViewModels;
            }
        }

        /// <summary>
        /// Gets the collection view of the InputViewModels.
        /// </summary>
        public ICollectionView InputViewModelsCollectionView { get; private set; }

        /// <summary>
        /// Gets the active rotary knob angle.
        /// </summary>
        /// <remarks>
        /// Technically, this will only be used if the configured rotary knob is the complete system.
        /// </remarks>
        public string KnobAngle
        {
            // Returns a string for binding. PhysicalId 16 to 22 map to 0 through 180 in 30 degree
            // steps; for example id 19 gives "90". A null active input or any other id gives "0".
            get
            {
                if (ActiveInputViewModel == null)
                {
                    return "0";
                }

                switch (ActiveInputViewModel.PhysicalId)
                {
                    case 16:
                        return "0";
                    case 17:
                        return "30";
                    case 18:
                        return "60";
                    case 19:
                        return "90";
                    case 20:
                        return "120";
                    case 21:
                        return "150";
                    case 22:
                        return "180";
                    default:
                        return "0";
                }
            }
        }

        /// <summary>
        /// Gets a command that can be executed to open the context sensitive help.
        /// </summary>
        public ICommand LaunchContextSensitiveHelpCommand
        {
            get
            {
                // Created once and cached; the command parameter is ignored and the handler always
                // works from the current active input.
                if (_launchContextSensitiveHelpCommand == null)
                {
                    _launchContextSensitiveHelpCommand = new RelayCommand(param =>
                    {
                        this.LaunchContextSensitiveHelpCommandExecuted();
                    });
                }

                return _launchContextSensitiveHelpCommand;
            }
        }

        /// <summary>
        /// Gets the <see cref="LightbarViewModel"/> bound to the LightbarTab.
        /// </summary>
        public LightbarViewModel LightbarViewModel
        {
            get
            {
                return _lightbarViewModel;
            }
        }

        /// <summary>
        /// Gets the ViewModel used for the outputs column.
        /// </summary>
        public OutputsColumnViewModel OutputsColumnViewModel
        {
            get
            {
                return _outputsColumnViewModel;
            }
        }

        /// <summary>
        /// Gets the lightbar ouptut view models.
        /// </summary>
        public ObservableCollection<OutputViewModel> OutputViewModels
        {
            get
            {
                // Built lazily on first read and rebuilt from the controller's outputs whenever
                // the system is reassembled.
                if (_outputViewModels == null)
                {
                    InitializeOutputViewModels();
                }

                return _outputViewModels;
            }
        }

        /// <summary>
        /// Gets the visibility state for the photocell programming options
        /// </summary>
        public Visibility PhotocellInputVisibility
        {
            get
            {
                // The value is recomputed from the lightbar's AutoHighLow flag on each read;
                // bindings see a change only after UpdatePhotocellVisibility raises the
                // notification.
                if (_configuration.Controller.Lightbar.AutoHighLow == false)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Gets the push to talk visibility.
        /// </summary>
        public Visibility PushToTalkVisibility
        {
            get
            {
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets the <see cref="PropertiesColumnViewModel"/> bound to the PropertiesColumnView.
        /// </summary>
        public PropertiesColumnViewModel PropertiesColumnViewModel
        {
            get
            {
                return _propertiesColumnViewModel;
            }
        }

        /// <summary>
        /// Gets a command to open the instructions window.
        /// </summary>
        public ICommand ShowInstructionsCommand
        {
            get
            {
                if (_showInstructions == null)
                {
                    _showInstructions = new RelayCommand(param =>
                    {
                        ShowInstructionsCommandExecuted();
                    });
                }

                return _showInstructions;
            }
        }

        /// <summary>
        /// Gets the show instructions visibility state.
        /// </summary>
        public Visibility ShowInstructionsVisibility
        {
            get
            {
                return Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Gets the <see cref="StatusBarViewModel"/> used for this instance.
        /// </summary>
        public StatusBarViewModel StatusBarViewModel
        {
            get
            {
                return _statusBarViewModel;
            }
        }

        /// <summary>
        /// Gets or sets the page that was current prior to switching to the <see cref="SubNavigationPage.TaDirection"/> or <see cref="SubNavigationPage.TaFlash"/>.
        /// </summary>
        /// <remarks>This method should really only be called in <see cref="UpdateSubNavigationMenuTabVisibilities"/>.</remarks>
        internal SubNavigationPage StoredSubNavigationPage
        {
            get
            {
                return _storedSubNavigationPage;
            }

            set
            {
                // TA pages are silently dropped so the stored page always names a non-TA subpage.
                // The default branch of UpdateSubNavigationMenuTabVisibilities relies on that to
                // restore a page that stays visible.
                if (value == SubNavigationPage.TaFlash || value == SubNavigationPage.TaDirection)
                {
                    return;
                }

                _storedSubNavigationPage = value;
            }
        }

        /// <summary>
        /// Gets the command which occurs when the user selects a new sub navigation menu option for <see cref="ShellWindowViewModel.CurrentPage"/>.
        /// </summary>
        public ICommand SubNavigateCommand
        {
            get
            {
                if (_subNavigateCommand == null)
                {
                    // Throws an ArgumentException when executed with anything other than a
                    // SubNavigationPage value, because SubNavigateCommandExecuted validates the
                    // boxed type.
                    _subNavigateCommand = new RelayCommand(param =>
                    {
                        SubNavigateCommandExecuted(param);
                    });
                }

                return _subNavigateCommand;
            }
        }

        /// <summary>
        /// Gets the Subpages for the SubNavigationMenuLeft.
        /// </summary>
        public ObservableCollection<Subpage> Subpages
        {
            get
            {
                if (_subpages == null)
                {
                    // InitializeNavigationSubpages assigns the field itself and also returns it,
                    // so this assignment stores the same collection.
                    _subpages = InitializeNavigationSubpages();
                }

                return _subpages;
            }
        }

        /// <summary>
        /// Gets the SubViewModels for the ContentControl to show.
        /// </summary>
        public ObservableCollection<ViewModelBase> SubViewModels
        {
            get
            {
                if (_subViewModels == null)
                {
                    // Created empty on demand; InitializeModelsAndViewModels fills it with the
                    // five sub view models and clears it before each rebuild.
                    _subViewModels = new ObservableCollection<ViewModelBase>();
                }

                return _subViewModels;
            }
        }

        /// <summary>
        /// Gets a command to open the system settings window.
        /// </summary>
        public ICommand SystemSettingsCommand
        {
            get
            {
                if (_systemSettingsCommand == null)
                {
                    _systemSettingsCommand = new RelayCommand(param =>
                    {
                        SystemSettingsCommandExecuted();
                    });
                }

                return _systemSettingsCommand;
            }
        }

        /// <summary>
        /// Gets the <see cref="TonesColumnViewModel"/> bound to the ButtonColumnView for the TonesColumnViewModel.
        /// </summary>
        public TonesColumnViewModel TonesColumnViewModel
        {
            get
            {
                return _tonesColumnViewModel;
            }
        }

        /// <summary>
        /// Gets the <see cref="TaDirectionViewModel"/> bound for the TA Direction programming.
        /// </summary>
        public TaDirectionViewModel TaDirectionViewModel
        {
            get
            {
                return _taDirectionViewModel;
            }
        }

        /// <summary>
        /// Gets the <see cref="TaFlashViewModel"/> bound for the TA Flash programming.
        /// </summary>
        public TaFlashViewModel TaFlashViewModel
        {
            get
            {
                return _taFlashViewModel;
            }
        }

        /// <summary>
        /// Gets the command used to update <see cref="ActiveInputViewModel"/>.
        /// </summary>
        public ICommand UpdateActiveInputCommand
        {
            get
            {
                if (_updateActiveInputCommand == null)
                {
                    // The parameter must be a boxed byte physical id; a boxed int is not a byte,
                    // so ActiveInputChanged throws for it.
                    _updateActiveInputCommand = new RelayCommand(param =>
                    {
                        ActiveInputChanged(param);
                    });
                }

                return _updateActiveInputCommand;
            }
        }

        /// <summary>
        /// Gets a value indicating whether or not to show the accessories tab on the properties subnavigationmenu.
        /// </summary>
        public Visibility ExpansionCheckedVisibility
        {
            get
            {
                // Read live from the owner's hardware choice each time; no notification for it is
                // raised in this class.
                if (_owner.ChooseHardwareViewModel.ExpansionOption == false)
                {
                    return Visibility.Collapsed;
                }

                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Causes the active input view model to change the current macro.
        /// </summary>
        /// <param name="param">The new macro to apply.</param>
        public void ApplyMacro(object param)
        {
            // Null or non-Macro parameters return before the wait cursor is set, so the cursor is
            // left unchanged in those cases.
            if (param == null)
            {
                return;
            }

            if (!(param is Macro))
            {
                return;
            }

            // The wait cursor stays until the reset at the end of this method; all the model and
            // view model rebuilding happens in between.
            Mouse.OverrideCursor = Cursors.Wait;

            Macro activeMacro = (Macro)param;

            // if the macro is used in more than one place, we need to do some more special handling.
            byte duplicateLocation = _configuration.Controller.HasDuplicateMacro(activeMacro, ActiveInputViewModel.PhysicalId);
            Collection<byte> physicalIdsToUpdate = new Collection<byte>();

            // Conflicting gunlock macros elsewhere are reset to Default before the new macro is
            // loaded, so the two never coexist.
            this.HandleGunlockReplacement(activeMacro);

            // No other input holds the macro. References to the active input are removed, the
            // macro is loaded, complementary TA split-off instructions are dropped when no input
            // holds RotaryBarTASplitOnly, then references to the new macro are added.
            if (duplicateLocation.Equals(InputNotFound))
            {
                physicalIdsToUpdate = _configuration.Controller.RemoveReferencedInstructions(ActiveInputViewModel.PhysicalId, true);
                LoadNewMacro(activeMacro, ActiveInputViewModel.PhysicalId);
                byte tempLocation = _configuration.Controller.GetMacroLocation(Macro.RotaryBarTASplitOnly);
                if (tempLocation.Equals(InputNotFound) == true)
                {
                    _configuration.Controller.RemoveComplimentaryTaSplitOffInstructions();
                }

                physicalIdsToUpdate.AddRange(_configuration.Controller.AddNewMacroReferenceInstructions(activeMacro, ActiveInputViewModel.PhysicalId));
            }
            else 
            {
                // The input losing a TA macro to the active input gets EnableTurnOnOff set on its
                // view model before it is reset.
                if (activeMacro == Macro.TaFlash || activeMacro == Macro.TaDirection)
                {
                    _inputViewModels[duplicateLocation].EnableTurnOnOff = true;
                }

                // The previous holder is reset to Default in the model, and its state view models
                // are rebuilt immediately so the view does not keep the old states.
                _configuration.Controller.LoadDefault(duplicateLocation);
                RefereshReferencesAfterClearingStateCollection(duplicateLocation);

                // Here RemoveReferencedInstructions is called with false, and the references that
                // pointed at the previous holder are redirected to the active input. The macro is
                // loaded only after that redirection.
                physicalIdsToUpdate = _configuration.Controller.RemoveReferencedInstructions(ActiveInputViewModel.PhysicalId, false);
                physicalIdsToUpdate.AddRange(_configuration.Controller.UpdateReferencedInstructions(duplicateLocation, ActiveInputViewModel.PhysicalId));
                if (_configuration.Controller.GetMacroLocation(Macro.RotaryBarTASplitOnly).Equals(InputNotFound) == true)
                {
                    _configuration.Controller.RemoveComplimentaryTaSplitOffInstructions();
                }

                LoadNewMacro(activeMacro, ActiveInputViewModel.PhysicalId);
            }

            // Raised explicitly because the active input object has not changed, only its states,
            // so the setter would not have notified.
            OnPropertyChanged("ActiveInputViewModel");
            UpdateSubNavigationMenuTabVisibilities();

            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Called when the ActiveInputViewModel has changed so we can see the differences within the Controller ViewModel and the view model.
        /// </summary>
        /// <param name="param">
        /// The physical id of the new active input.
        /// </param>
        /// <exception cref="ArgumentException">
        /// If the given parameter is not of type byte.
        /// </exception>
        private void ActiveInputChanged(object param)
        {
            // Validate given parameter.
            if (!(param is Byte))
            {
                // Validation happens before any state is read, so a wrong parameter type leaves
                // the active input untouched.
                throw new ArgumentException(Strings.Parameter);
            }

            // Selecting the input that is already active is a no-op, which avoids clearing and
            // re-setting its checked state.
            byte eInput = (byte)param;

            // If we are changing the active input on to its self, return.
            if (this.ActiveInputViewModel != null && this.ActiveInputViewModel.PhysicalId == eInput)
            {
                return;
            }

            // Since it is a new input, we need to handle that by reselecting the InputViewModel to get its checked property updated.
            ActiveInputViewModel = InputViewModels[eInput];
        }

        /// <summary>
        /// Creates the instruction display text for each <see cref="InputViewModel"/> in the given collection.
        /// </summary>
        /// <param name="inputViewModels">The collection of <see cref="InputViewModel"/>s to have their instructions text updated.</param>
        private void CreateInstructionText(Collection<InputViewModel> inputViewModels)
        {
            // Each instruction is passed with the three instructions after it, padded with null.
            // For instructions A, B, C the windows are [A,B,C,null], [B,C,null,null] and
            // [C,null,null,null]. A null helper from GetInstructionDisplayHelper adds no line.
            foreach (InputViewModel inputViewModel in inputViewModels)
            {
                foreach (StateViewModel stateViewModel in inputViewModel.StateViewModels)
                {
                    // Helpers are replaced rather than appended, so calling this again, for
                    // example on each print, does not duplicate the text.
                    stateViewModel.InstructionDisplayHelpers = new Collection<InstructionDisplayHelper>();

                    foreach (InstructionBase instruction in stateViewModel.Instructions)
                    {
                        Collection<InstructionBase> instructions = new Collection<InstructionBase>
                        {
                            instruction
                        };

                        int index = stateViewModel.Instructions.IndexOf(instruction);
                        if (index + 1 < stateViewModel.Instructions.Count)
                        {
                            instructions.Add(stateViewModel.Instructions[index + 1]);
                        }
                        else
                        {
                            instructions.Add(null);
                        }

                        if (index + 2 < stateViewModel.Instructions.Count)
                        {
                            instructions.Add(stateViewModel.Instructions[index + 2]);
                        }
                        else
                        {
                            instructions.Add(null);
                        }

                        if (index + 3 < stateViewModel.Instructions.Count)
                        {
                            instructions.Add(stateViewModel.Instructions[index + 3]);
                        }
                        else
                        {
                            instructions.Add(null);
                        }

                        InstructionDisplayHelper helper = _configuration.Controller.GetInstructionDisplayHelper(instructions);
                        if (helper != null)
                        {
                            stateViewModel.InstructionDisplayHelpers.Add(helper);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets a printable version of the current configuration.
        /// </summary>
        /// <returns>The printable version of the current configuration.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Input validation handled within method.")]
        public FlowDocument GetPrintableFlowDocument()
        {
            // Fixed 800 unit page and column width with 50 unit padding and 10 point text;
            // hyphenation and optimal paragraphs are enabled for the dense instruction listing.
            FlowDocument flowDocument = new FlowDocument
                                            {
                                                ColumnWidth = 800,
                                                PageWidth = 800,
                                                FontSize = 10,
                                                FontFamily = new FontFamily("Tahoma"),
                                                IsOptimalParagraphEnabled = true,
                                                IsHyphenationEnabled = true,
                                                PagePadding = new Thickness(50.0)
                                            };

            // This call also regenerates each state's InstructionDisplayHelpers, which supply the
            // text printed below.
            Collection<InputViewModel> inputsWithInstructions = this.GetPrintableInputViewModels();

            List mainList = new List()
                                {
                                    MarkerStyle = TextMarkerStyle.None,
                                    Margin = new Thickness(0)
                                };

            // Builds three nesting levels: input name at 14 points, then state names, then one
            // line per display helper. WPF List.ListItems accepts only ListItem, so each nested
            // List is wrapped in a ListItem's Blocks.
            foreach (InputViewModel inputViewModel in inputsWithInstructions)
            {
                mainList.ListItems.Add(new ListItem(new Paragraph(new Run(inputViewModel.Name) { FontSize = 14.0 })));
                List inputList = new List()
                                    {
                                        MarkerStyle = TextMarkerStyle.None,
                                        Margin = new Thickness(0)
                                    };

                foreach (StateViewModel stateViewModel in inputViewModel.StateViewModels)
                {
                    inputList.ListItems.Add(new ListItem(new Paragraph(new Run(stateViewModel.Name))));
                    List stateList = new List()
                                        {
                                            MarkerStyle = TextMarkerStyle.None,
                                            Margin = new Thickness(0)
                                        };

                    foreach (InstructionDisplayHelper helper in stateViewModel.InstructionDisplayHelpers)
                    {
                        stateList.ListItems.Add(new ListItem(new Paragraph(new Run(helper.DisplayText))));
                    }

                    ListItem tempListItem = new ListItem();
                    tempListItem.Blocks.Add(stateList);
                    inputList.ListItems.Add(tempListItem);
                }

                ListItem inputListItem = new ListItem();
                inputListItem.Blocks.Add(inputList);
                mainList.ListItems.Add(inputListItem);
            }

            // The heading is stamped with the local time at print, formatted with the current
            // culture.
            string description = string.Format(CultureInfo.CurrentCulture, "Cantrol WC Configuration: {0}", DateTime.Now);

            // The heading paragraph is added before the list so it prints first.
            flowDocument.Blocks.Add(new Paragraph(new Run(description) { FontSize = 16.0, FontWeight = FontWeights.Bold }));
            flowDocument.Blocks.Add(mainList);
            return flowDocument;
        }

        /// <summary>
        /// Gets a collection of the <see cref="InputViewModel"/>s that have instructions which should be printed.
        /// </summary>
        /// <returns>The collection of <see cref="InputViewModel"/>s that have instructions which should be printed.</returns>
        public Collection<InputViewModel> GetPrintableInputViewModels()
        {
            // Reads InputViewModels, not the filtered view, so inputs hidden by InputFilter still
            // print. Ids 41, 49 and 50 and slide switch buffers are excluded. An input is kept
            // once if any state has an instruction; Distinct collapses several matching states
            // while keeping first-seen order.
            Collection<InputViewModel> inputsWithInstructions = new Collection<InputViewModel>(
                InputViewModels.Where(inputViewModel => inputViewModel.PhysicalId != 41 &&
                                             inputViewModel.PhysicalId != 49 &&
                                             inputViewModel.PhysicalId != 50 &&
                                             !_configuration.Controller.IsSlideSwitchBuffer(inputViewModel.PhysicalId))
                .SelectMany(inputViewModel => inputViewModel.StateViewModels, (inputViewModel, stateViewModel) => new { inputViewModel, stateViewModel })
                .Where(e => e.stateViewModel.Instructions.Count > 0)
                .Select(e => e.inputViewModel)
                .Distinct()
                .ToList());

            // Display text is built only for the inputs that will print, not for every input.
            CreateInstructionText(inputsWithInstructions);

            return inputsWithInstructions;
        }

        /// <summary>
        /// Resets a conflicting gunlock macro to the default when a different gunlock macro is assigned to the active input.
        /// </summary>
        private void HandleGunlockReplacement(Macro macro)
        {
            // Assigning GunlockArm or GunlockHold resets an input holding GunlockColt to Default.
            if (macro == Macro.GunlockArm || macro == Macro.GunlockHold)
            {
                byte location = _configuration.Controller.GetMacroLocation(Macro.GunlockColt);

                // only if the location is found should we bother
                if (location.Equals(InputNotFound) == false)
                {
                    this.LoadNewMacro(Macro.Default, location);
                }
            }
            else if (macro == Macro.GunlockColt)
            {
                // Assigning GunlockColt resets the GunlockArm input, or the GunlockHold input when
                // no GunlockArm is found; only one of the two is reset per call.
                byte location = _configuration.Controller.GetMacroLocation(Macro.GunlockArm);

                // only if the location is found should we bother
                if (location.Equals(InputNotFound))
                {
                    location = _configuration.Controller.GetMacroLocation(Macro.GunlockHold);
                }

                if (location.Equals(InputNotFound) == false)
                {
                    this.LoadNewMacro(Macro.Default, location);
                }
            }
        }

        /// <summary>
        /// Gathers all the <see cref="InputViewModel"/>s meant to be shown.
        /// </summary>
        private void InitializeInputViewModels()
        {
            // A new collection replaces the old one, so any binding to InputViewModels must be
            // told of the change by the caller.
            _inputViewModels = new ObservableCollection<InputViewModel>();

            foreach (CoreInput ecInput in _configuration.Controller.Inputs)
            {
                InputViewModel inputViewModel = new InputViewModel(this, ecInput);
                // Each input's ActiveStateViewModel change is forwarded as an ActiveInputViewModel
                // change through inputViewModel_PropertyChanged.
                inputViewModel.PropertyChanged += new PropertyChangedEventHandler(inputViewModel_PropertyChanged);
                _inputViewModels.Add(inputViewModel);
            }

            // The filter is attached to the default view of the new collection; a view of an older
            // collection keeps its own filter and is not reused.
            InputViewModelsCollectionView = CollectionViewSource.GetDefaultView(_inputViewModels);
            InputViewModelsCollectionView.Filter = InputFilter;

            // Sub view models are created before the active input is set, because the
            // ActiveInputViewModel setter calls UpdateSubNavigationMenuTabVisibilities. That
            // method needs the subpages and CurrentSubpage, which InitializeModelsAndViewModels
            // establishes.
            InitializeModelsAndViewModels();
            // The controller must have at least one input; an empty Inputs collection makes this
            // index throw.
            ActiveInputViewModel = _inputViewModels[0];
        }

        /// <summary>
        /// Initializes the models and view models used.
        /// </summary>
        private void InitializeModelsAndViewModels()
        {
            // The sub view models of an earlier system are disposed and removed, and the first
            // subpage below is shown again.
            foreach (ViewModelBase subViewModel in SubViewModels)
            {
                subViewModel.Dispose();
            }
            SubViewModels.Clear();
            // Clearing the field lets the later assignment of the first subpage pass the reference
            // check and skip the leave-page cleanup for a page that belonged to the old system.
            _currentSubpage = null;

            // Each column and sub view model receives this instance, replacing the ones built for
            // any earlier system.
            _propertiesColumnViewModel = new PropertiesColumnViewModel(this);

            _buttonsColumnViewModel = new ButtonsColumnViewModel(this);

            _outputsColumnViewModel = new OutputsColumnViewModel(this);

            _tonesColumnViewModel = new TonesColumnViewModel(this);

            _inputPropertiesViewModel = new InputPropertiesViewModel(this);

            _lightbarViewModel = new LightbarViewModel(this);
            _taDirectionViewModel = new TaDirectionViewModel(this);
            _taFlashViewModel = new TaFlashViewModel(this);

            _accessoriesViewModel = new AccessoriesViewModel(this);

            // Only these five enter SubViewModels, which is the set ShowSubView can select through
            // its collection view.
            SubViewModels.Add(_inputPropertiesViewModel);
            SubViewModels.Add(_lightbarViewModel);
            SubViewModels.Add(_taDirectionViewModel);
            SubViewModels.Add(_taFlashViewModel);            
            SubViewModels.Add(_accessoriesViewModel);

            // The first subpage is Properties, so after each rebuild the InputPropertiesViewModel
            // is shown and simulators on the new view models are switched off.
            CurrentSubpage = Subpages[0];
        }

        /// <summary>
        /// Gathers all the <see cref="OutputViewModel"/>s meant to be shown.
        /// </summary>
        private void InitializeOutputViewModels()
        {
            // One OutputViewModel per controller output, in controller order; unlike inputs, no
            // property change events are subscribed.
            _outputViewModels = new ObservableCollection<OutputViewModel>();

            foreach (CoreOutput eco in _configuration.Controller.Outputs)
            {
                OutputViewModel outputViewModel = new OutputViewModel(eco);
                _outputViewModels.Add(outputViewModel);                
            }
        }

        /// <summary>
        /// Filters the collection to include only those <see cref="InputViewModel"/>s which fall into the selected set of expansion and control head options.
        /// </summary>
        /// <param name="item">the <see cref="InputViewModel"/> to be analyzed.</param>
        /// <returns>True if the given <see cref="InputViewModel"/> should be included, false otherwise.</returns>
        private bool InputFilter(object item)
        {
            // Items that are not InputViewModel are hidden.
            InputViewModel inputViewModel = item as InputViewModel;
            if (inputViewModel == null)
            {
                return false;
            }

            // With the expansion option on, membership in the control head's list is the whole
            // rule; a control head without a list shows every input.
            if (_owner.ChooseHardwareViewModel.ExpansionOption)
            {
                switch (_configuration.ControlHeadIdentifier)
                {
                    case ControlHeadIdentifier.HandheldSpeaker:
                        if (this.hhsExpansionInputsToInclude.Contains(inputViewModel.PhysicalId) == true)
                        {
                            return true;
                        }

                        return false;
                    case ControlHeadIdentifier.LargeSingleButton:
                        if (this.largeSingleButtonExpansionInputsToInclude.Contains(inputViewModel.PhysicalId) == true)
                        {
                            return true;
                        }

                        return false;
                    case ControlHeadIdentifier.LargeSlideSwitch:
                        if (this.largeSlideSwitchExpansionInputsToInclude.Contains(inputViewModel.PhysicalId) == true)
                        {
                            return true;
                        }

                        return false;
                    case ControlHeadIdentifier.LargeThreeButton:
                        if (this.largeThreeButtonExpansionInputsToInclude.Contains(inputViewModel.PhysicalId) == true)
                        {
                            return true;
                        }

                        return false;
                    case ControlHeadIdentifier.SixAndSlide:
                        if (this.sixAndSlideExpansionInputsToInclude.Contains(inputViewModel.PhysicalId) == true)
                        {
                            return true;
                        }

                        return false;
                    case ControlHeadIdentifier.KnobSlideSwitch:
                        if (this.knobSlideSwitchExpansionInputsToInclude.Contains(inputViewModel.PhysicalId) == true)
                        {
                            return true;
                        }

                        return false;
                    default:
                        return true;
                }
            }
            else
            {
                // With the expansion option off, each control head first hides its own ranges,
                // then the shared rule below applies. HandheldSpeaker hides 12 to 22. SixAndSlide
                // hides 9 to 12 and 14 to 22, leaving 13 visible. KnobSlideSwitch shows 24, which
                // the shared rule would otherwise hide.
                switch (_configuration.ControlHeadIdentifier)
                {
                    case ControlHeadIdentifier.HandheldSpeaker:
                        if (inputViewModel.PhysicalId >= 12 && inputViewModel.PhysicalId <= 22)
                        {
                            return false;
                        }

                        break;
                    case ControlHeadIdentifier.LargeSingleButton:
                        if (inputViewModel.PhysicalId >= 18 && inputViewModel.PhysicalId <= 22)
                        {
                            return false;
                        }

                        break;
                    case ControlHeadIdentifier.LargeSlideSwitch:
                        if (inputViewModel.PhysicalId == 18)
                        {
                            return false;
                        }

                        break;
                    case ControlHeadIdentifier.LargeThreeButton:
                        if (inputViewModel.PhysicalId == 18 || inputViewModel.PhysicalId == 19)
                        {
                            return false;
                        }

                        break;
                    case ControlHeadIdentifier.SixAndSlide:
                        if (inputViewModel.PhysicalId >= 9 && inputViewModel.PhysicalId <= 12)
                        {
                            return false;
                        }

                        if (inputViewModel.PhysicalId >= 14 && inputViewModel.PhysicalId <= 22)
                        {
                            return false;
                        }

                        break;
                    case ControlHeadIdentifier.KnobSlideSwitch:
                        if (inputViewModel.PhysicalId == 24)
                        {
                            return true;
                        }

                        break;
                }
            }

            // Shared rule for the expansion-off case: ids 32 to 35 and 51 are always shown, other
            // ids above 22 are hidden, and the rest are shown. For LargeSlideSwitch, id 18 is
            // hidden by its case, id 19 reaches the end and is shown, and id 40 is hidden.
            if (inputViewModel.PhysicalId == 32)
            {
                return true;
            }

            if (inputViewModel.PhysicalId == 33)
            {
                return true;
            }

            if (inputViewModel.PhysicalId == 34)
            {
                return true;
            }

            if (inputViewModel.PhysicalId == 35)
            {
                return true;
            }

            if (inputViewModel.PhysicalId == 51)
            {
                return true;
            }

            if (inputViewModel.PhysicalId > 22)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Creates a collection of <see cref="Subpage"/>s to control the various <see cref="ShellWindowViewModel.CurrentPage"/> views.
        /// </summary>
        /// <returns>The collection of <see cref="Subpage"/>s controlling the <see cref="ShellWindowViewModel.CurrentPage"/> views.</returns>
        private ObservableCollection<Subpage> InitializeNavigationSubpages()
        {
            // Brushes come from a resource dictionary loaded from a pack URI; a missing key or a
            // non-brush value yields a null brush through the as cast.
            ResourceDictionary resourceDictionary = new ResourceDictionary { Source = new Uri("pack://application:,,,/View/SubNavigationMenuViewResourceDictionary.xaml", UriKind.Absolute) };

            // The order is fixed at Properties, Lightbar, TA Direction, TA Flash, Inner Edge.
            // UpdateSubNavigationMenuTabVisibilities addresses them by index 1 to 4 and requires
            // exactly five, so adding or reordering pages must update it too.
            _subpages = new ObservableCollection<Subpage>();
            _subpages.Add(new Subpage(SubNavigationPage.Properties, "Properties", "Properties", resourceDictionary["Properties"] as Brush));
            _subpages.Add(new Subpage(SubNavigationPage.Lightbar, "Lightbar", "Lightbar", resourceDictionary["Lightbar"] as Brush));
            _subpages.Add(new Subpage(SubNavigationPage.TaDirection, "TA Direction", "TA Direction", resourceDictionary["TrafficAdvisor"] as Brush));
            // Both TA pages share the TrafficAdvisor brush.
            _subpages.Add(new Subpage(SubNavigationPage.TaFlash, "TA Flash", "TA Flash", resourceDictionary["TrafficAdvisor"] as Brush));
            _subpages.Add(new Subpage(SubNavigationPage.Accessories, "Inner Edge", "Inner Edge", resourceDictionary["Accessories"] as Brush));

            return _subpages;
        }

        /// <summary>
        /// Executes the LaunchContextSensitiveHelpCommand.
        /// </summary>
        private void LaunchContextSensitiveHelpCommandExecuted()
        {
            string keyword = string.Empty;

            // Physical id 51 always uses the fixed keyword; every other input asks Help for a
            // keyword based on its current macro.
            if (ActiveInputViewModel.PhysicalId == 51)
            {
                keyword = "Load Management";
            }
            else
            {
                keyword = Help.GetContextSensitiveHelpKeyword(ActiveInputViewModel.Input.GetMacro());    
            }

            // When the macro yields no keyword, the abbreviation is parsed as an Abbreviation
            // name. Enum.Parse throws ArgumentException for an unknown name, and
            // ArgumentNullException, a subclass, for null, so both are caught here.
            if (string.IsNullOrEmpty(keyword))
            {
                try
                {
                    Abbreviation despAbb = (Abbreviation)Enum.Parse(typeof(Abbreviation), ActiveInputViewModel.Abbreviation);
                    keyword = Help.GetContextSensitiveHelpKeyword(despAbb);
                }
                catch (ArgumentException)
                {
                    keyword = string.Empty;
                }

                // The getting started keyword is the last fallback, so help is always launched
                // with some keyword.
                if (string.IsNullOrEmpty(keyword))
                {
                    keyword = Strings.GettingStartedContextSensitiveHelpKeyword;
                }
            }

            Help.LaunchContextSensitiveHelp(keyword);
        }

        /// <summary>
        /// Loads the default configuration from the given device properties.
        /// </summary>
        /// <param name="deviceInfo">The <see cref="DeviceInformation"/> specifying the hardware that was detected on the serial port.</param>
        public void LoadDefaultLegacyConfiguration(DeviceInformation deviceInfo)
        {
            // Nothing is assembled when there is no configuration or controller; otherwise an
            // active input must exist, because its id is read next.
            if (_configuration == null || _configuration.Controller == null)
            {
                return;
            }

            // The id is remembered because the input view models are replaced below and the old
            // active object would no longer be in the collection.
            byte activeInputId = ActiveInputViewModel.PhysicalId;
            // The resource is chosen from three settings: the expansion output option; whether the
            // device lacks dual port support, reports a dual port traffic advisor, or neither; and
            // the control head. That gives 36 resources in all. A control head without a case
            // assembles nothing, but the build and rebuild below still run.
            if (_configuration.ExpansionOutputOption)
            {
                if (deviceInfo.DualPortSupport == false)
                {
                    switch (_configuration.ControlHeadIdentifier)
                    {
                        case ControlHeadIdentifier.HandheldSpeaker:
                            {
                                _configuration.AssembleDefaultSystem(Resources.Hhs_YesLegacy_YesExpansion_YesTA);    
                            }

                            break;
                        case ControlHeadIdentifier.LargeSingleButton:
                            {
                                _configuration.AssembleDefaultSystem(Resources.LargeSingleButton_YesLegacy_YesExpansion_YesTA);    
                            }

                            break;
                        case ControlHeadIdentifier.LargeSlideSwitch:
                            {
                                _configuration.AssembleDefaultSystem(Resources.LargeSlideSwitch_YesLegacy_YesExpansion_YesTA);    
                            }

                            break;
                        case ControlHeadIdentifier.LargeThreeButton:
                            {
                                _configuration.AssembleDefaultSystem(Resources.LargeThreeButton_YesLegacy_YesExpansion_YesTA);    
                            }

                            break;
                        case ControlHeadIdentifier.SixAndSlide:
                            {
                                _configuration.AssembleDefaultSystem(Resources.SixAndSlide_YesLegacy_YesExpansion_YesTA);
                            }

                            break;
                        case ControlHeadIdentifier.KnobSlideSwitch:
                            {
                                _configuration.AssembleDefaultSystem(Resources.KnobSlideSwitch_YesLegacy_YesExpansion_YesTA);
                            }

                            break;
                    }
                } 
                else if (deviceInfo.DualPortTrafficAdvisor)
                {
                    switch (_configuration.ControlHeadIdentifier)
                    {
                        case ControlHeadIdentifier.HandheldSpeaker:
                            {
                                _configuration.AssembleDefaultSystem(Resources.Hhs_YesSolo_YesExpansion_FullTA);    
                            }

                            break;
                        case ControlHeadIdentifier.LargeSingleButton:
                            {
                                _configuration.AssembleDefaultSystem(Resources.LargeSingleButton_YesSolo_YesExpansion_FullTA);    
                            }

                            break;
                        case ControlHeadIdentifier.LargeSlideSwitch:
                            {
                                _configuration.AssembleDefaultSystem(Resources.LargeSlideSwitch_YesSolo_YesExpansion_FullTA);    
                            }

                            break;
                        case ControlHeadIdentifier.LargeThreeButton:
                            {
                                _configuration.AssembleDefaultSystem(Resources.LargeThreeButton_YesSolo_YesExpansion_FullTA);    
                            }

                            break;
                        case ControlHeadIdentifier.SixAndSlide:
                            {
                                _configuration.AssembleDefaultSystem(Resources.SixAndSlide_YesSolo_YesExpansion_FullTA);
                            }

                            break;
                        case ControlHeadIdentifier.KnobSlideSwitch:
                            {
                                _configuration.AssembleDefaultSystem(Resources.KnobSlideSwitch_YesSolo_YesExpansion_FullTA);
                            }

                            break;
                    }
                }
                else
                {
                    switch (_configuration.ControlHeadIdentifier)
                    {
                        case ControlHeadIdentifier.HandheldSpeaker:
                            {
                                _configuration.AssembleDefaultSystem(Resources.Hhs_YesSolo_YesExpansion_DuoTA);    
                            }

                            break;
                        case ControlHeadIdentifier.LargeSingleButton:
                            {
                                _configuration.AssembleDefaultSystem(Resources.LargeSingleButton_YesSolo_YesExpansion_DuoTA);    
                            }

                            break;
                        case ControlHeadIdentifier.LargeSlideSwitch:
                            {
                                _configuration.AssembleDefaultSystem(Resources.LargeSlideSwitch_YesSolo_YesExpansion_DuoTA);    
                            }

                            break;
                        case ControlHeadIdentifier.LargeThreeButton:
                            {
                                _configuration.AssembleDefaultSystem(Resources.LargeThreeButton_YesSolo_YesExpansion_DuoTA);    
                            }

                            break;
                        case ControlHeadIdentifier.SixAndSlide:
                            {
                                _configuration.AssembleDefaultSystem(Resources.SixAndSlide_YesSolo_YesExpansion_DuoTA);
                            }

                            break;
                        case ControlHeadIdentifier.KnobSlideSwitch:
                            {
                                _configuration.AssembleDefaultSystem(Resources.KnobSlideSwitch_YesSolo_YesExpansion_DuoTA);
                            }

                            break;
                    }
                }
            }
            else 
            {
                if (deviceInfo.DualPortSupport == false)
                {
                    switch (_configuration.ControlHeadIdentifier)
                    {
                        case ControlHeadIdentifier.HandheldSpeaker:
                            {
                                _configuration.AssembleDefaultSystem(Resources.Hhs_YesLegacy_NoExpansion_YesTA);    
                            }

                            break;
                        case ControlHeadIdentifier.LargeSingleButton:
                            {
                                _configuration.AssembleDefaultSystem(Resources.LargeSingleButton_YesLegacy_NoExpansion_YesTA);    
                            }

                            break;
                        case ControlHeadIdentifier.LargeSlideSwitch:
                            {
                                _configuration.AssembleDefaultSystem(Resources.LargeSlideSwitch_YesLegacy_NoExpansion_YesTA);    
                            }

                            break;
                        case ControlHeadIdentifier.LargeThreeButton:
                            {
                                _configuration.AssembleDefaultSystem(Resources.LargeThreeButton_YesLegacy_NoExpansion_YesTA);    
                            }

                            break;
                        case ControlHeadIdentifier.SixAndSlide:
                            {
                                _configuration.AssembleDefaultSystem(Resources.SixAndSlide_YesLegacy_NoExpansion_YesTA);
                            }

                            break;
                        case ControlHeadIdentifier.KnobSlideSwitch:
                            {
                                _configuration.AssembleDefaultSystem(Resources.KnobSlideSwitch_YesLegacy_NoExpansion_YesTA);
                            }

                            break;
                    }
                }
                else if (deviceInfo.DualPortTrafficAdvisor)
                {
                    switch (_configuration.ControlHeadIdentifier)
                    {
                        case ControlHeadIdentifier.HandheldSpeaker:
                            {
                                _configuration.AssembleDefaultSystem(Resources.Hhs_YesSolo_NoExpansion_FullTA);    
                            }

                            break;
                        case ControlHeadIdentifier.LargeSingleButton:
                            {
                                _configuration.AssembleDefaultSystem(Resources.LargeSingleButton_YesSolo_NoExpansion_FullTA);    
                            }

                            break;
                        case ControlHeadIdentifier.LargeSlideSwitch:
                            {
                                _configuration.AssembleDefaultSystem(Resources.LargeSlideSwitch_YesSolo_NoExpansion_FullTA);    
                            }

                            break;
                        case ControlHeadIdentifier.LargeThreeButton:
                            {
                                _configuration.AssembleDefaultSystem(Resources.LargeThreeButton_YesSolo_NoExpansion_FullTA);    
                            }

                            break;
                        case ControlHeadIdentifier.SixAndSlide:
                            {
                                _configuration.AssembleDefaultSystem(Resources.SixAndSlide_YesSolo_NoExpansion_FullTA);
                            }

                            break;
                        case ControlHeadIdentifier.KnobSlideSwitch:
                            {
                                _configuration.AssembleDefaultSystem(Resources.KnobSlideSwitch_YesSolo_NoExpansion_FullTA);
                            }

                            break;
                    }
                }
                else
                {
                    switch (_configuration.ControlHeadIdentifier)
                    {
                        case ControlHeadIdentifier.HandheldSpeaker:
                            {
                                _configuration.AssembleDefaultSystem(Resources.Hhs_YesSolo_NoExpansion_DuoTA);    
                            }

                            break;
                        case ControlHeadIdentifier.LargeSingleButton:
                            {
                                _configuration.AssembleDefaultSystem(Resources.LargeSingleButton_YesSolo_NoExpansion_DuoTA);    
                            }

                            break;
                        case ControlHeadIdentifier.LargeSlideSwitch:
                            {
                                _configuration.AssembleDefaultSystem(Resources.LargeSlideSwitch_YesSolo_NoExpansion_DuoTA);    
                            }

                            break;
                        case ControlHeadIdentifier.LargeThreeButton:
                            {
                                _configuration.AssembleDefaultSystem(Resources.LargeThreeButton_YesSolo_NoExpansion_DuoTA);    
                            }

                            break;
                        case ControlHeadIdentifier.SixAndSlide:
                            {
                                _configuration.AssembleDefaultSystem(Resources.SixAndSlide_YesSolo_NoExpansion_DuoTA);
                            }

                            break;
                        case ControlHeadIdentifier.KnobSlideSwitch:
                            {
                                _configuration.AssembleDefaultSystem(Resources.KnobSlideSwitch_YesSolo_NoExpansion_DuoTA);
                            }

                            break;
                    }
                }
            }

            // The controller is built in big endian order with the flags shown, after the chosen
            // default system has been assembled.
            _configuration.Controller.Build(ByteOrder.BigEndian, true, false);
            // Lighthead view models are rebuilt before the input collections so the lightbar view
            // matches the new system.
            this.LightbarViewModel.InitializeLightheadViewModels();
            UpdateViewModelCollections();
            // If no input carries the remembered id, FirstOrDefault gives null and the setter
            // ignores it, leaving the previous active object in place.
            this.ActiveInputViewModel = this.InputViewModels.FirstOrDefault(inputViewModel => inputViewModel.PhysicalId == activeInputId);
            // Raised again so bindings refresh even when the setter returned early.
            OnPropertyChanged("ActiveInputViewModel");
        }

        /// <summary>
        /// Configures the active input for the given location.
        /// </summary>
        /// <param name="macro">The macro to be loaded into the state.</param>
        /// <param name="location">The location of the macro within the sapphire project file (and the controller Inputs collection).</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Input validation handled within method.")]
        private void LoadNewMacro(Macro macro, byte location)
        {
            // Each case loads a macro into the input at location, sometimes also patching other
            // inputs. Every path ends by rebuilding that input's state view models, except the two
            // early returns in the TA cases. Macros without a case leave the model alone but still
            // rebuild the state view models.
            switch (macro)
            {
                case Macro.AirHorn:
                    _configuration.Controller.LoadAirHorn(location);
                    break;
                case Macro.Aux1:
                    _configuration.Controller.LoadAuxOne(location);
                    break;
                case Macro.Aux2:
                    _configuration.Controller.LoadAuxTwo(location);
                    break;
                case Macro.BackLightIntensitySwitch:
                    _configuration.Controller.LoadBackLightIntensitySwitch(location);
                    break;
                case Macro.Default:
                    // Resetting the input that holds DriverRearFlashOnly also drops the
                    // complementary TA split-off instructions before the input is reset.
                    if (location == _configuration.Controller.GetMacroLocation(Macro.DriverRearFlashOnly))
                    {
                        _configuration.Controller.RemoveComplimentaryTaSplitOffInstructions();
                    }

                    _configuration.Controller.LoadDefault(location);
                    break;
                case Macro.Gunlock:
                    _configuration.Controller.LoadGunlock(location);
                    break;
                case Macro.GunlockArm:
                    _configuration.Controller.LoadGunlockArm(location);
                    // GunlockArm also loads press-arm instructions into a fixed input that depends
                    // on the control head: 11, 17 or 4. KnobSlideSwitch has no case and gets no
                    // extra input.
                    switch (_configuration.ControlHeadIdentifier)
                    {
                        case ControlHeadIdentifier.HandheldSpeaker:
                            _configuration.Controller.LoadGunlockPressArm(11);
                            break;
                        case ControlHeadIdentifier.LargeSingleButton:
                        case ControlHeadIdentifier.LargeThreeButton:
                        case ControlHeadIdentifier.LargeSlideSwitch:
                            _configuration.Controller.LoadGunlockPressArm(17);
                            break;
                        case ControlHeadIdentifier.SixAndSlide:
                            _configuration.Controller.LoadGunlockPressArm(4);
                            break;
                    }

                    break;
                case Macro.GunlockHold:
                    _configuration.Controller.LoadGunlockHold(location);
                    // GunlockHold mirrors GunlockArm, with the press-hold instructions going into
                    // the same control-head-specific input.
                    switch (_configuration.ControlHeadIdentifier)
                    {
                        case ControlHeadIdentifier.HandheldSpeaker:
                            _configuration.Controller.LoadGunlockPressHold(11);
                            break;
                        case ControlHeadIdentifier.LargeSingleButton:
                        case ControlHeadIdentifier.LargeThreeButton:
                        case ControlHeadIdentifier.LargeSlideSwitch:
                            _configuration.Controller.LoadGunlockPressHold(17);
                            break;
                        case ControlHeadIdentifier.SixAndSlide:
                            _configuration.Controller.LoadGunlockPressHold(4);
                            break;
                    }

                    break;
                case Macro.HandsFree:
                    {
                        _configuration.Controller.LoadHandsFree(location);

                        // The PushToTalk input's state 1 gets a SetInstruction. When a Manual
                        // input exists, its state 1 also gets an IfInstruction on this location
                        // followed by an ActivateInstruction.
                        byte locationOfPushToTalk = _configuration.Controller.GetMacroLocation(Macro.PushToTalk);

                        _configuration.Controller.Inputs[locationOfPushToTalk].States[1].Instructions.Add(new SetInstruction(11, 0x17, 0));
                        byte locationOfManual = _configuration.Controller.GetMacroLocation(Macro.Manual);
                        if (locationOfManual.Equals(InputNotFound) == false)
                        {
                            _configuration.Controller.Inputs[locationOfManual].States[1].Instructions.Add(new IfInstruction(location, 1, 11));
                            _configuration.Controller.Inputs[locationOfManual].States[1].Instructions.Add(new ActivateInstruction(11, 0x17));
                        }
                    }
                    break;
                case Macro.HornRing:
                    _configuration.Controller.LoadHornRing(location);
                    break;
                case Macro.RemoteInput1:
                    _configuration.Controller.LoadRemoteInput1(location);
                    break;
                case Macro.RemoteInput2:
                    _configuration.Controller.LoadRemoteInput2(location);
                    break;
                case Macro.LowPower:
                    _configuration.Controller.LoadLowPower(location);
                    break;
                case Macro.Manual:
                    _configuration.Controller.LoadManual(location);
                    break;
                case Macro.Radio:
                    _configuration.Controller.LoadRadio(location);
                    break;
                case Macro.ParkKill:
                    // KnobSlideSwitch heads load a dedicated park kill off variant; all other
                    // heads use the standard park kill.
                    if (this.ControlHeadIdentifier == ControlHeadIdentifier.KnobSlideSwitch)
                    {
                        _configuration.Controller.LoadKnobSlideSwitchParkKillOffInstructions(location);
                    }
                    else
                    {
                        _configuration.Controller.LoadParkKill(location);
                    }

                    break;
                case Macro.Standby:
                    _configuration.Controller.LoadStandby(location);
                    break;
                case Macro.RotaryBarTASplitOnly:
                    // The split macro is loaded with the active arm's TA lamp count, then rear and
                    // front TA instructions are added using the first unique TA pattern.
                    _configuration.Controller.LoadKnobSlideSwitchTaSplitMacro(location, this.TaDirectionViewModel.ActiveArmTALampCount);
                    this.TaDirectionViewModel.AddRearTAInstructions(location, PatternReader.UniqueTAPatterns[0], false);
                    this.TaDirectionViewModel.AddFrontTAInstructions(location, PatternReader.UniqueTAPatterns[0], false);

                    // Update references to this location found in the over nine inputs.
                    byte tempLeftLocation = _configuration.Controller.GetMacroLocation(Macro.RotarySwitchTADriverRear);
                    // Inputs holding RotarySwitchTADriverRear or RotarySwitchTADriverFront get a
                    // reference to this location, when found.
                    if (tempLeftLocation.Equals(InputNotFound) == false)
                    {
                        _configuration.Controller.AddKnobSlideSwitchTaSplitMacroReference(tempLeftLocation, location);
                    }

                    byte tempRightLocation = _configuration.Controller.GetMacroLocation(Macro.RotarySwitchTADriverFront);
                    if (tempRightLocation.Equals(InputNotFound) == false)
                    {
                        _configuration.Controller.AddKnobSlideSwitchTaSplitMacroReference(tempRightLocation, location);
                    }

                    break;
                case Macro.T1:
                    // The state count check keeps the index 3 access in range; tone instruction 10
                    // is rewritten only when the input at index 23 has exactly four states.
                    _configuration.Controller.LoadT1(location);

                    // If the tone options window is open....
                    if (_configuration.Controller.Inputs[23].States.Count.Equals(4))
                    {
                        _configuration.Controller.Inputs[23].States[3].UpdateToneInstruction(10);
                    }

                    break;
                case Macro.T2:
                    _configuration.Controller.LoadT2(location);

                    // If the tone options window is open....
                    if (_configuration.Controller.Inputs[23].States.Count.Equals(4))
                    {
                        _configuration.Controller.Inputs[23].States[3].UpdateToneInstruction(10);
                    }

                    break;
                case Macro.T3:
                    _configuration.Controller.LoadT3(location);

                    // If the tone options window is open....
                    if (_configuration.Controller.Inputs[23].States.Count.Equals(4))
                    {
                        _configuration.Controller.Inputs[23].States[3].UpdateToneInstruction(10);
                    }

                    break;
                case Macro.TaDirection:
                    // The lamp count is read from the TA direction view model before loading, so
                    // the new macro matches the current arm configuration.
                    int calculatedLampTACount = this.TaDirectionViewModel.ActiveArmTALampCount;
                    _configuration.Controller.LoadTaDirection(location, calculatedLampTACount);

                    // Acts on the active input's view model rather than the one at location; with
                    // fewer than four state view models the collection is set to null.
                    if (this.ActiveInputViewModel.StateViewModels.Count < 4)
                    {
                        this.ActiveInputViewModel.StateViewModels = null;
                    }

                    // The off pattern flag is set before instructions are added, and only for
                    // legacy or duo bars.
                    if (this.LightbarViewModel.IsLegacyOrDuoBar())
                    {
                        this.TaDirectionViewModel.ApplyOffPattern = true;
                    }

                    if (TaDirectionViewModel == null)
                    {
                        return;
                    }

                    // The arm's rear TA pattern is reused when one exists; otherwise the first
                    // unique TA pattern is used for both rear and front.
                    TAFlashPattern taPattern = TaDirectionViewModel.RetrieveArmRearTAPattern();
                    if (taPattern == null)
                    {
                        taPattern = PatternReader.UniqueTAPatterns[0];
                    }

                    this.TaDirectionViewModel.AddRearTAInstructions(
                        location,
                        taPattern,
                        false);
                    TaDirectionViewModel.AddFrontTAInstructions(
                        location,
                        taPattern,
                        false);
                    // For legacy or duo bars the non-TA off pattern is refreshed after the TA
                    // instructions exist.
                    if (this.LightbarViewModel.IsLegacyOrDuoBar())
                    {
                        this.TaDirectionViewModel.UpdateNonTaOffPattern(true);
                    }

                    // Two-wire mode is turned off whenever TaDirection is loaded.
                    TaDirectionViewModel.TwoWireEnabled = false;

                    break;
                
                case Macro.RotarySwitchTADriverRear:
                    // Sequence for the rear driver side: load with the lamp count, flag the off
                    // pattern for legacy or duo bars, and add rear and front TA instructions.
                    // Split instructions are then removed before being re-added, so repeated loads
                    // do not duplicate them.
                    _configuration.Controller.LoadKnobSlideSwitchTaDirectionLeft(location, this.TaDirectionViewModel.ActiveArmTALampCount);
                    TAFlashPattern patternTwo = PatternReader.UniqueTAPatterns[0];

                    if (this.LightbarViewModel.IsLegacyOrDuoBar())
                    {
                        this.TaDirectionViewModel.ApplyOffPattern = true;
                    }
                    
                    this.TaDirectionViewModel.AddRearTAInstructions(
                        location,
                        patternTwo,
                        false);
                    this.TaDirectionViewModel.AddFrontTAInstructions(
                           location,
                           patternTwo,
                           false);
                   
                    this.TaDirectionViewModel.RemoveKnobSlideSwitchSplitTAInstructions("rear");
                    this.TaDirectionViewModel.RemoveKnobSlideSwitchSplitTAInstructions("front");

                    this.TaDirectionViewModel.AddKnobSlideSwitchSplitTAInstructions(
                        patternTwo,
                        false,
                        "rear");
                    this.TaDirectionViewModel.AddKnobSlideSwitchSplitTAInstructions(
                        patternTwo,
                        false,
                        "front");

                    // Update the active arm instructions.
                    if (this.TaDirectionViewModel.ActiveArmTALampCount > 0)
                    {
                        this.TaDirectionViewModel.RemoveArmIntegratedSplitTAInstructions();
                        this.TaDirectionViewModel.AddArmIntegratedSplitTAInstructions(
                            patternTwo,
                            this.TaDirectionViewModel.ActiveArmTALampCount);
                    }

                    // The non-TA off pattern update differs by control head: KnobSlideSwitch uses
                    // its own variant.
                    this.TaDirectionViewModel.SetAllowNonTaOffPattern();
                    if (this.LightbarViewModel.IsLegacyOrDuoBar())
                    {
                        if (this.ControlHeadIdentifier != ControlHeadIdentifier.KnobSlideSwitch)
                        {
                            this.TaDirectionViewModel.UpdateNonTaOffPattern(true);
                        }
                        else
                        {
                            this.TaDirectionViewModel.UpdateKnobSlideSwitchNonTaOffPattern(true);
                        }
                    }

                    // Update references to this location found in the first nine inputs.
                    byte locationPassTA = _configuration.Controller.GetMacroLocation(Macro.RotaryBarTASplitOnly);
                    // When an input holds RotaryBarTASplitOnly, it gets a reference to this
                    // location, mirroring what RotaryBarTASplitOnly does in the other direction.
                    if (locationPassTA.Equals(InputNotFound) == false)
                    {
                        _configuration.Controller.AddKnobSlideSwitchTaSplitMacroReference(locationPassTA, location);
                    }

                    break;
                
                case Macro.RotarySwitchTADriverFront:
                    // Mirrors the rear case step for step; only the controller load call differs.
                    _configuration.Controller.LoadKnobSlideSwitchTaDirectionRight(location, this.TaDirectionViewModel.ActiveArmTALampCount);
                    TAFlashPattern patternThree = PatternReader.UniqueTAPatterns[0];
                    if (this.LightbarViewModel.IsLegacyOrDuoBar())
                    {
                        this.TaDirectionViewModel.ApplyOffPattern = true;
                    }

                    this.TaDirectionViewModel.AddRearTAInstructions(
                        location,
                        patternThree,
                        false);
                    this.TaDirectionViewModel.AddFrontTAInstructions(
                           location,
                           patternThree,
                           false);
                    this.TaDirectionViewModel.RemoveKnobSlideSwitchSplitTAInstructions("rear");
                    this.TaDirectionViewModel.RemoveKnobSlideSwitchSplitTAInstructions("front");

                    this.TaDirectionViewModel.AddKnobSlideSwitchSplitTAInstructions(
                        patternThree,
                        false,
                        "rear");
                    this.TaDirectionViewModel.AddKnobSlideSwitchSplitTAInstructions(
                        patternThree,
                        false,
                        "front");

                    if (this.TaDirectionViewModel.ActiveArmTALampCount > 0)
                    {
                        this.TaDirectionViewModel.RemoveArmIntegratedSplitTAInstructions();
                        this.TaDirectionViewModel.AddArmIntegratedSplitTAInstructions(
                            patternThree,
                            this.TaDirectionViewModel.ActiveArmTALampCount);
                    }

                    this.TaDirectionViewModel.SetAllowNonTaOffPattern();
                    if (this.LightbarViewModel.IsLegacyOrDuoBar())
                    {
                        if (this.ControlHeadIdentifier != ControlHeadIdentifier.KnobSlideSwitch)
                        {
                            this.TaDirectionViewModel.UpdateNonTaOffPattern(true);
                        }
                        else
                        {
                            this.TaDirectionViewModel.UpdateKnobSlideSwitchNonTaOffPattern(true);
                        }
                    }
                    
                    // Update references to this location found in the over nine inputs.
                    byte locationPassTATwo = _configuration.Controller.GetMacroLocation(Macro.RotaryBarTASplitOnly);
                    if (locationPassTATwo.Equals(InputNotFound) == false)
                    {
                        _configuration.Controller.AddKnobSlideSwitchTaSplitMacroReference(locationPassTATwo, location);
                    }

                    break;
                case Macro.TaFlash:
                    // TaFlash is loaded with the arm lamp count, then rear flash instructions are
                    // rebuilt. Front is enabled only when the lightbar has a front traffic
                    // advisor, but front instructions are updated either way.
                    _configuration.Controller.LoadTaFlash(location, this.TaDirectionViewModel.ActiveArmTALampCount);

                    if (TaFlashViewModel == null)
                    {
                        return;
                    }

                    TaFlashViewModel.UpdateRearTAFlashInstructions(location);
                    if (_configuration.Controller.Lightbar.HasFrontTrafficAdvisor)
                    {
                        TaFlashViewModel.EnableFront = true;
                    }

                    TaFlashViewModel.UpdateFrontTAFlashInstructions(location);

                    break;                
                case Macro.VirtualSlideOne:
                    // Virtual slide macros reset the input to Default first, so the virtual slide
                    // load starts from clean states.
                    _configuration.Controller.LoadDefault(location);
                    _configuration.Controller.LoadVirtualSlideOne(location);
                    break;
                case Macro.VirtualSlideTwo:
                    _configuration.Controller.LoadDefault(location);
                    _configuration.Controller.LoadVirtualSlideTwo(location);
                    break;
                case Macro.VirtualSlideThree:
                    _configuration.Controller.LoadDefault(location);
                    _configuration.Controller.LoadVirtualSlideThree(location);
                    break;
                case Macro.Wail:
                    // Wail and Yelp also rewrite a tone instruction on the input at index 23,
                    // states 1 and 2 respectively; unlike T1 to T3 there is no state count check,
                    // so that input must have at least three states.
                    _configuration.Controller.LoadWail(location);
                    _configuration.Controller.Inputs[23].States[1].UpdateToneInstruction(11);
                    break;
                case Macro.Yelp:
                    _configuration.Controller.LoadYelp(location);
                    _configuration.Controller.Inputs[23].States[2].UpdateToneInstruction(12);
                    break;
            }

            // The model's states for location have been replaced, so its state view models are
            // rebuilt to match.
            RefereshReferencesAfterClearingStateCollection(location);
        }

        /// <summary>
        /// Updates the CollectionViews in the right hand three columns based on state changes within the controller buttons tab.
        /// </summary>
        public void RefreshCollectionViewsAfterLightbarImport()
        {
            // Refreshing re-runs InputFilter and the buttons column filter, then the active input
            // is re-announced so dependent bindings update.
            this.InputViewModelsCollectionView.Refresh();
            this.ButtonsColumnViewModel.InputsCollectionView.Refresh();
            this.OnPropertyChanged("ActiveInputViewModel");
        }

        /// <summary>
        /// Resynchronizes the given viewmodel's state collection with the new state collection from the model.
        /// </summary>
        /// <param name="physicalId">The physical id of the given input.</param>
        private void RefereshReferencesAfterClearingStateCollection(byte physicalId)
        {
            // State view models are discarded and recreated one per model state, in model order,
            // using the model's current count.
            InputViewModels[physicalId].StateViewModels.Clear();

            for (int i = 0, count = _configuration.Controller.Inputs[physicalId].States.Count; i < count; i++)
            {
                InputViewModels[physicalId].StateViewModels.Add(new StateViewModel(_configuration.Controller.Inputs[physicalId].States[i]));
            }

            // Since we clear and create new ViewModels we lose the previous active state view model.
            InputViewModels[physicalId].ActiveStateViewModel = InputViewModels[physicalId].PhysicalId == 51 ? InputViewModels[physicalId].StateViewModels[0] : InputViewModels[physicalId].StateViewModels[1];
        }

        /// <summary>
        /// Executes when the show instructions window is opened.
        /// </summary>
        private void ShowInstructionsCommandExecuted()
        {
            // Opens modally over the main window and blocks until the window closes.
            View.InstructionsWindow instructionsWindow = new View.InstructionsWindow();
            InstructionsViewModel viewModel = new InstructionsViewModel(this);

            instructionsWindow.Owner = Application.Current.MainWindow;
            instructionsWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            instructionsWindow.DataContext = viewModel;
            instructionsWindow.ShowDialog();
        }

        /// <summary>
        /// Displays the given viewModel as a subview in ThisCurrentSubViewModel.
        /// </summary>
        /// <param name="viewModel">The viewModel to be displayed to the user.</param>
        private void ShowSubView(ViewModelBase viewModel)
        {
            if (viewModel == null)
            {
                return;
            }

            // The default view of SubViewModels is shared with any control bound to it.
            // MoveCurrentTo a view model not in the collection leaves CurrentItem null, so
            // CurrentSubViewModel becomes null.
            ICollectionView defaultView = CollectionViewSource.GetDefaultView(SubViewModels);
            if (defaultView != null)
            {
                defaultView.MoveCurrentTo(viewModel);
                CurrentSubViewModel = defaultView.CurrentItem as ViewModelBase;
            }
        }

        /// <summary>
        /// The method called when the subNavigateCommand is called to change the subpage in the current page.
        /// </summary>
        /// <param name="param">
        /// The ViewModelEnumPage to updated  ThisCurrentSubViewModel with.
        /// </param>
        /// <exception cref="ArgumentException">
        /// If given parameter is null or not a valid ViewModelEnumPage.
        /// </exception>
        private void SubNavigateCommandExecuted(object param)
        {
            // Anything other than a SubNavigationPage value throws; unknown page values fall to
            // the default case and change nothing.
            if (!(param is SubNavigationPage))
            {
                throw new ArgumentException(Strings.NavigationPageParameter);
            }

            SubNavigationPage subPage = (SubNavigationPage)param;

            switch (subPage)
            {
                case SubNavigationPage.Properties:
                    ShowSubView(InputPropertiesViewModel);
                    break;
                case SubNavigationPage.Lightbar:
                    ShowSubView(LightbarViewModel);
                    break;
                case SubNavigationPage.TaDirection:
                    ShowSubView(TaDirectionViewModel);
                    break;
                case SubNavigationPage.TaFlash:
                    ShowSubView(TaFlashViewModel);
                    break;
                case SubNavigationPage.Accessories:
                    ShowSubView(AccessoriesViewModel);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Executes when the open the system settings window.
        /// </summary>
        private void SystemSettingsCommandExecuted()
        {
            // The dialog is modal; its view model is disposed only after the window closes.
            View.SystemSettingsWindow systemSettingsWindow = new View.SystemSettingsWindow();
            SystemSettingsViewModel viewModel = new SystemSettingsViewModel(this);

            systemSettingsWindow.Owner = Application.Current.MainWindow;
            systemSettingsWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            systemSettingsWindow.DataContext = viewModel;

            systemSettingsWindow.ShowDialog();
            viewModel.Dispose();
        }

        /// <summary>
        /// Updates the build lightbar photocell programming instructions property and the input referencing the change.
        /// </summary>
        /// <param name="physicalId">The ID of the pushButton that needs to be updated.</param>
        /// <param name="value">The value of the new setting.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Input validation handled within method.")]
        internal void UpdateBuildLightbarPhotocellInstructionsProperty(byte physicalId, bool value)
        {
            // Unlike the BuildLightbarPhotocellInstructions setter, no ProgrammingHelper call is
            // made; only the given input's state view models are rebuilt from the model.
            _configuration.Controller.BuildLightbarPhotocellInstructions = value;
            RefereshReferencesAfterClearingStateCollection(physicalId);
            this.OnPropertyChanged("BuildLightbarPhotocellInstructions");
        }

        /// <summary>
        /// Notifies the view when the photocell visibility has been changed.
        /// </summary>
        public void UpdatePhotocellVisibility()
        {
            // The only place PhotocellInputVisibility is re-announced, so callers must invoke it
            // after changing the lightbar's AutoHighLow setting.
            this.OnPropertyChanged("PhotocellInputVisibility");
        }

        /// <summary>
        /// Called when the <see cref="InputViewModel"/> has/is to change so we can update the Sub Navigation tab visibility.
        /// </summary>
        private void UpdateSubNavigationMenuTabVisibilities()
        {
            // Reads the field directly and addresses pages by index, so Subpages must already have
            // been created and hold exactly five entries in the order built by
            // InitializeNavigationSubpages.
            if (_subpages.Count != 5)
            {
                throw new ArgumentException(Strings.SubpageCountErrorMessage);
            }

            switch (ActiveInputViewModel.Input.GetMacro())
            {
                case Macro.TaDirection:
                case Macro.RotarySwitchTADriverRear:
                case Macro.RotarySwitchTADriverFront:
                case Macro.RotaryBarTASplitOnly: // these should all collapse the lightbar, ta flash and accessories windows, as well as show the TaDirection window.
                    // If the user is on Lightbar, TA Flash or Inner Edge, that page is remembered
                    // and TA Direction is shown instead; Properties stays put. Afterwards only
                    // Properties and TA Direction are visible.
                    if (CurrentSubpage.Page == SubNavigationPage.Lightbar ||
                            CurrentSubpage.Page == SubNavigationPage.TaFlash ||
                            CurrentSubpage.Page == SubNavigationPage.Accessories)
                    {
                        StoredSubNavigationPage = CurrentSubpage.Page;
                        CurrentSubpage = Subpages[2];
                        SubNavigateCommand.Execute(SubNavigationPage.TaDirection);
                    }

                    Subpages[1].Visibility = Visibility.Collapsed;
                    Subpages[2].Visibility = Visibility.Visible;
                    Subpages[3].Visibility = Visibility.Collapsed;
                    Subpages[4].Visibility = Visibility.Collapsed;                    
                    break;
                case Macro.TaFlash: // this should show the ta flash, but not the lightbar, ta direction or accessories.
                    // Same pattern for TaFlash: leave Lightbar, TA Direction or Inner Edge for TA
                    // Flash, then hide every other tab except Properties.
                    if (CurrentSubpage.Page == SubNavigationPage.Lightbar ||
                    CurrentSubpage.Page == SubNavigationPage.TaDirection ||
                    CurrentSubpage.Page == SubNavigationPage.Accessories)
                    {
                        StoredSubNavigationPage = CurrentSubpage.Page;
                        CurrentSubpage = Subpages[3];
                        SubNavigateCommand.Execute(SubNavigationPage.TaFlash);
                    }

                    Subpages[1].Visibility = Visibility.Collapsed;
                    Subpages[2].Visibility = Visibility.Collapsed;
                    Subpages[3].Visibility = Visibility.Visible;
                    Subpages[4].Visibility = Visibility.Collapsed;  
                    break;
                default:
                    // When the active input has no TA macro but a TA page is open, the stored page
                    // is restored. For example, on Lightbar, selecting a TaFlash input stores
                    // Lightbar, and selecting a default input later returns there. Lightbar and
                    // Inner Edge are then shown and both TA tabs hidden.
                    if (CurrentSubpage.Page == SubNavigationPage.TaFlash || CurrentSubpage.Page == SubNavigationPage.TaDirection)
                    {
                        CurrentSubpage = Subpages[Subpages.FindIndex(page => page.Page == StoredSubNavigationPage)];
                        SubNavigateCommand.Execute(StoredSubNavigationPage);
                    }

                    Subpages[1].Visibility = Visibility.Visible;
                    Subpages[2].Visibility = Visibility.Collapsed;
                    Subpages[3].Visibility = Visibility.Collapsed;
                    Subpages[4].Visibility = Visibility.Visible;
                    break;
            }
        }

        /// <summary>
        /// Resyncs the input view model list based on the current model.
        /// </summary>
        internal void UpdateViewModelCollections()
        {
            // Rebuilds the input view models from the controller like InitializeInputViewModels,
            // but keeps the sub view models and does not reset the active input, which callers
            // must reselect.
            this._inputViewModels = new ObservableCollection<InputViewModel>();

            foreach (CoreInput ecInput in _configuration.Controller.Inputs)
            {
                InputViewModel inputViewModel = new InputViewModel(this, ecInput);
                inputViewModel.PropertyChanged += new PropertyChangedEventHandler(inputViewModel_PropertyChanged);
                _inputViewModels.Add(inputViewModel);
            }

            // A new default view with the filter is created for the new collection, and the
            // notifications below point bindings at it.
            this.InputViewModelsCollectionView = CollectionViewSource.GetDefaultView(this._inputViewModels);
            this.InputViewModelsCollectionView.Filter = this.InputFilter;
            this.OnPropertyChanged("InputViewModels");
            this.OnPropertyChanged("ActiveInputViewModel");
            this.OnPropertyChanged("InputViewModelsCollectionView");
            // The final refresh re-applies InputFilter to the new view.
            this.InputViewModelsCollectionView.Refresh();
        }

        /// <summary>
        /// Executes when the configuration has been assembled.
        /// </summary>
        /// <param name="sender">the object raising the event.</param>
        /// <param name="e">the event arguments associated with the event.</param>
        private void CenComConfiguration_SystemAssembledEvent(object sender, EventArgs e)
        {
            // Runs after every system assembly. The owner's communication gets the new product id,
            // and inputs are rebuilt, which also recreates all sub view models and activates the
            // first input. Outputs, lighthead view models on the new lightbar view model, and the
            // TA off pattern allowance follow.
            _owner.AsynchronousCommunication.ProductId = _configuration.Controller.ProductId;
            InitializeInputViewModels();
            InitializeOutputViewModels();
            this.LightbarViewModel.InitializeLightheadViewModels();
            this.TaDirectionViewModel.UpdateAllowNonTaOffPattern();
            OnPropertyChanged("ControlHeadIdentifier");
            Mouse.OverrideCursor = null; // this is the case where this is being called on opening a new file!                        
        }

        /// <summary>
        /// Event handler for the active state view model changing.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The PropertyChangedEventArgs containing the event data for the given event.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification = "Method only configured to be called via event.")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Method only configured to be called via event.")]
        private void inputViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only ActiveStateViewModel changes are forwarded, so views bound through
            // ActiveInputViewModel see state selection changes.
            if (e.PropertyName == "ActiveStateViewModel")
            {
                OnPropertyChanged("ActiveInputViewModel");
            }
        }

        /// <summary>
        /// Disposes of all internally used ViewModels.
        /// </summary>
        /// <param name="disposing">
        /// True if managed resources should be disposed, false if only unmanaged are to be disposed.
        /// </param>
        protected override void Dispose(bool disposing)
        {
            // The guard makes disposal run once, while the base class Dispose is still called on
            // every invocation.
            if (!_disposed)
            {
                if (disposing)
                {
                    // Removing a newly created delegate works because delegates compare equal by
                    // target and method; this releases the static event's hold on this instance.
                    CenComConfiguration.SystemAssembledEvent -= new EventHandler<EventArgs>(CenComConfiguration_SystemAssembledEvent);

                    if (_inputViewModels != null)
                    {
                        // Input view models are unsubscribed before disposal and the collection is
                        // nulled, so a later read of InputViewModels would build a fresh set.
                        foreach (InputViewModel inputViewModel in _inputViewModels)
                        {
                            inputViewModel.PropertyChanged -= new PropertyChangedEventHandler(inputViewModel_PropertyChanged);
                            inputViewModel.Dispose();
                        }

                        _inputViewModels = null;
                    }

                    // Each sub and column view model is disposed only when it was created.
                    if (_inputPropertiesViewModel != null)
                    {
                        _inputPropertiesViewModel.Dispose();
                    }

                    if (_propertiesColumnViewModel != null)
                    {
                        _propertiesColumnViewModel.Dispose();
                    }

                    if (_buttonsColumnViewModel != null)
                    {
                        _buttonsColumnViewModel.Dispose();
                    }

                    if (_outputsColumnViewModel != null)
                    {
                        _outputsColumnViewModel.Dispose();
                    }

                    if (_tonesColumnViewModel != null)
                    {
                        _tonesColumnViewModel.Dispose();
                    }

                    if (_lightbarViewModel != null)
                    {
                        _lightbarViewModel.Dispose();
                    }

                    if (_taDirectionViewModel != null)
                    {
                        _taDirectionViewModel.Dispose();
                    }

                    if (_taFlashViewModel != null)
                    {
                        _taFlashViewModel.Dispose();
                    }

                    if (_accessoriesViewModel != null)
                    {
                        _accessoriesViewModel.Dispose();
                    }
                }

                _disposed = true;
            }

            base.Dispose(disposing);
        }
    }
}
