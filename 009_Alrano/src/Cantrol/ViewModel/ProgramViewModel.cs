/*
 * Serves as the main view model of the programming screen. It mirrors the controller's inputs as a
 * collection indexed by physical id, tracks which input and state are being edited, and owns one
 * child view model per navigation subpage. When the configuration reports a newly assembled
 * system, it rebuilds things in a fixed order: the input view models first, then every child view
 * model and the subpage selection, and then any CAN accessory. Navigation commands switch the
 * displayed child view model through the default collection view of SubViewModels. Copy, paste,
 * clear and state commands change the controller model first and then replace the affected input
 * view model and refresh the dependent views.
 */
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
using Alrano.Cantrol.Enums;
using Alrano.Cantrol.Interfaces;
using Alrano.Cantrol.Model;
using Alrano.Cantrol.Properties;
using Alrano.Cantrol.View;
using Alrano.CanModule.Factories;
using Alrano.CanModule.Models;
using Alrano.CanModule.ViewModels;
using Alrano.Controllers;
using Alrano.Core.ViewModel;
using Alrano.IO;
using Alrano.IO.Enums;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Alrano.WPF;
using Alrano.WPF.Controls;
using InputMode = Alrano.IO.Enums.InputMode;
using AddRemove = Alrano.Utilities.Enums.AddOrRemove;


namespace Alrano.Cantrol.ViewModel
{
    /// <summary>
    /// Each instance subscribes to a static configuration event in its constructor. It must be
    /// disposed to drop that subscription, and disposal also disposes the input view models and
    /// every child view model it created.
    /// </summary>
    public class ProgramViewModel : ViewModelBase
    {
        /// <summary>
        /// Taken from the owner once in the constructor and never reassigned. Most properties and
        /// commands read the controller model through it.
        /// </summary>
        private readonly CantrolConfiguration _configuration;
        private readonly StatusBarViewModel _statusBarViewModel;
        private AccessoriesViewModel _accessoriesViewModel;
        private InputViewModel _activeInputViewModel;
        private ICommand _addRemoveStateCommand;
        private ButtonsViewModel _buttonsViewModel;
        /// <summary>
        /// Physical ids of the inputs supplied by the CAN module, filled by
        /// InitializeInputAccessory. While it is null, ActiveInputChanged treats every input as a
        /// regular one and selects state 1.
        /// </summary>
        private byte[] _canInputIds;
        private Subpage _canModuleSubpage;
        private ICommand _clearInputCommand;
        private ICommand _copyInputCommand;
        /// <summary>
        /// Backing field of CurrentSubpage. InitializeModelsAndViewModels writes null here directly
        /// so that its next assignment of the first subpage is not dropped by the equality check in
        /// the setter.
        /// </summary>
        private Subpage _currentSubpage;
        private ViewModelBase _currentSubViewModel;
        private ICommand _customerInformationCommand;
        private bool _disposed;
        private ICommand _findInputReferencesCommand;
        /// <summary>
        /// Filled in the same order as Controller.Inputs, and indexed by physical id throughout
        /// this class. The active input setter, SetActiveState and the copy, paste and clear
        /// commands all depend on the position of an item matching its PhysicalId.
        /// </summary>
        private ObservableCollection<InputViewModel> _inputViewModels;
        /// <summary>
        /// Physical id picked by CopyInputCommand. 0xff marks that nothing has been copied yet,
        /// which PasteInputCanExecute tests first. A paste does not reset it, so one copied input
        /// can be pasted onto several targets.
        /// </summary>
        private byte _inputToCopy = 0xff;
        private string _knobAngle;
        private LightbarViewModel _lightbarViewModel;
        private ICommand _myHardwareCommand;
        private OutputsViewModel _outputsViewModel;
        private ShellWindowViewModel _owner;
        private ICommand _pasteInputCommand;
        private PrioritiesViewModel _prioritiesViewModel;
        private PropertiesViewModel _propertiesViewModel;
        /// <summary>
        /// The rename dialog most recently opened by the clear or paste command. It is kept in a
        /// field so that CancelRenameInputWindow can close it from outside.
        /// </summary>
        private RenameInputWindow _renameInputWindow;
        private ICommand _showInstructions;
        private ICommand _simulatorCommand;
        private ICommand _subNavigateCommand;
        private ICommand _subNavigateNextCommand;
        private ICommand _subNavigatePreviousCommand;
        private ObservableCollection<Subpage> _subpages;
        private ObservableCollection<ViewModelBase> _subViewModels;
        private ICommand _systemSettingsCommand;
        private TonesViewModel _tonesViewModel;
        private TrafficAdvisorViewModel _trafficAdvisorViewModel;
        private ICommand _updateActiveInputCommand;

        /// <summary>
        /// Requires a non-null owner. The configuration and status bar view model are read from it
        /// once here, so later replacements on the owner are not seen through these fields.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "system", Justification = "configuration is checked in property")]
        public ProgramViewModel(ShellWindowViewModel owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException(Strings.OwnerParameter);
            }
            _owner = owner;
            _configuration = owner.Configuration;
            _statusBarViewModel = owner.StatusBarViewModel;
            // CantrolConfiguration raises this static event for every instance. The subscription
            // keeps this object reachable until Dispose removes it.
            CantrolConfiguration.SystemAssembledEvent += CantrolConfiguration_SystemAssembledEvent;
            // No child view model exists yet at this point. Every null-guarded step in the
            // navigation handler is skipped, and ShowSubView returns on the null properties view
            // model. The first visible page is chosen later by InitializeModelsAndViewModels.
            SubNavigateCommand.Execute(SubNavigationPage.Properties);
        }

        public AccessoriesViewModel AccessoriesViewModel
        {
            get { return _accessoriesViewModel; }
        }

        public InputViewModel ActiveInputViewModel
        {
            get
            {
                return _activeInputViewModel;
            }

            // The setter keeps exactly one input checked. It unchecks the old active input and
            // checks the new one, then recomputes the knob angle before raising the change.
            set
            {
                // Null is ignored rather than stored, so a failed lookup such as FirstOrDefault in
                // LoadDefaultLegacyConfiguration leaves the previous reference in place.
                if (value == null)
                {
                    return;
                }
                if (value == _activeInputViewModel)
                {
                    return;
                }
                // The flag is changed on the collection item at the input's physical id, not on
                // the stored reference. This keeps the checked marker on whatever item currently
                // occupies that slot.
                if (_activeInputViewModel != null)
                {
                    InputViewModels[_activeInputViewModel.PhysicalId].IsChecked = false;
                }
                _activeInputViewModel = value;
                if (!InputViewModels[_activeInputViewModel.PhysicalId].IsChecked)
                {
                    InputViewModels[_activeInputViewModel.PhysicalId].IsChecked = true;
                }
                // Buttons one to seven map to 0 through 180 degrees in 30-degree steps. For
                // example, ButtonFour gives "90", and any other input falls back to "0".
                KnobAngle = GetInputAngle(ActiveInputViewModel.PhysicalId);
                OnPropertyChanged("ActiveInputViewModel");
            }
        }

        /// <summary>
        /// Executes and evaluates with an AddRemove value as parameter. Any other parameter makes
        /// both the check and the action throw ArgumentException once the input-mode checks have
        /// passed.
        /// </summary>
        public ICommand AddRemoveStateCommand
        {
            get
            {
                if (_addRemoveStateCommand == null)
                {
                    _addRemoveStateCommand = new RelayCommand(
                        param => AddRemoveStateCommandExecuted(param),
                        param => AddRemoveStateCommandCanExecute(param));
                }
                return _addRemoveStateCommand;
            }
        }

        public ButtonsViewModel ButtonsViewModel
        {
            get { return _buttonsViewModel; }
        }

        public CanModuleViewModel CanModuleViewModel { get; private set; }

        /// <summary>
        /// Evaluated on every read from the controller's current input accessory. MyHardwareUpdate
        /// raises CanModuleEnabled after adding or removing the accessory so bindings pick up the
        /// new value.
        /// </summary>
        public Visibility CanModuleEnabled
        {
            get
            {
                return Configuration.Controller.InputAccessory == null ? Visibility.Collapsed : Visibility.Visible;
            }
        }

        /// <summary>
        /// The clear command is always enabled. The rename dialog it opens is the only way to back
        /// out.
        /// </summary>
        public ICommand ClearInputCommand
        {
            get
            {
                if (_clearInputCommand == null)
                {
                    _clearInputCommand = new RelayCommand(
                        param => ClearInputCommandExecuted(),
                        param => ClearInputCommandCanExecute());
                }
                return _clearInputCommand;
            }
        }

        /// <summary>
        /// Built lazily once and then reused. MyHardwareUpdate and InitializeInputAccessory add and
        /// remove this same instance, so removal from Subpages matches by reference.
        /// </summary>
        internal Subpage CanModuleSubpage
        {
            get
            {
                if (_canModuleSubpage == null)
                {
                    var uri = new Uri(
                               "pack://application:,,,/View/SubNavigationMenuViewResourceDictionary.xaml",
                               UriKind.Absolute);

                    // Loads the navigation resource dictionary from the application package. The
                    // 'as Brush' lookup yields null rather than throwing when the key is missing
                    // or holds another type.
                    var resourceDictionary = new ResourceDictionary { Source = uri };

                    _canModuleSubpage = new Subpage(Cantrol.Enums.SubNavigationPage.CanModule, "CANport", "CANport", resourceDictionary["OBD2Interface"] as Brush);
                }
                return _canModuleSubpage;
            }
        }

        public CantrolConfiguration Configuration
        {
            get
            {
                return _configuration;
            }
        }

        public ChooseHardwareViewModel ChooseHardwareViewModel
        {
            get
            {
                // The null-conditional access returns null when no owner is set. The constructor
                // never leaves the owner unset, though.
                return _owner?.ChooseHardwareViewModel;
            }
        }

        public ControlHeadIdentifier ControlHeadIdentifier
        {
            get
            {
                return _configuration.ControlHeadIdentifier;
            }
        }

        public ICommand CopyInputCommand
        {
            get
            {
                if (_copyInputCommand == null)
                {
                    _copyInputCommand = new RelayCommand(
                        param => CopyInputCommandExecuted(),
                        param => CopyInputCommandCanExecute());
                }
                return _copyInputCommand;
            }
        }

        /// <summary>
        /// Assigning a subpage both records it and drives navigation, so bindings and the next and
        /// previous commands share one path.
        /// </summary>
        public Subpage CurrentSubpage
        {
            get
            {
                return _currentSubpage;
            }

            set
            {
                // Null and the current page are ignored. This is why code that needs a forced
                // refresh clears the backing field first.
                if (value == null)
                {
                    return;
                }
                if (value == _currentSubpage)
                {
                    return;
                }
                // Leaving the lightbar page clears the lighthead selection before the new page is
                // shown.
                if (_currentSubpage != null && LightbarViewModel != null && _currentSubpage.Page == SubNavigationPage.Lightbar)
                {
                    ProgrammingHelper.ClearSelectedIOutputs(LightbarViewModel.SelectedLightheads, LightbarViewModel.LightheadViewModels);
                }

                _currentSubpage = value;
                // Runs the full navigation handler, which clears output selections and swaps the
                // displayed child view model for the new page.
                SubNavigateCommand.Execute(value.Page);
                OnPropertyChanged("CurrentSubpage");
            }
        }

        /// <summary>
        /// Set by ShowSubView to the current item of the SubViewModels collection view, and bound
        /// as the content of the subpage area.
        /// </summary>
        public ViewModelBase CurrentSubViewModel
        {
            get
            {
                return _currentSubViewModel;
            }
            set
            {
                if (value == _currentSubViewModel)
                {
                    return;
                }
                _currentSubViewModel = value;
                OnPropertyChanged("CurrentSubViewModel");
            }
        }

        /// <summary>
        /// Opens a modal dialog that edits customer information through a view model built on this
        /// instance.
        /// </summary>
        public ICommand CustomerInformationCommand
        {
            get
            {
                if (_customerInformationCommand == null)
                {
                    _customerInformationCommand = new RelayCommand(
                        param => CustomerInformationCommandExecuted());
                }
                return _customerInformationCommand;
            }
        }

        /// <summary>
        /// Visible only when the hardware choice includes the expansion option.
        /// NoExpansionVisibility returns the opposite value for the same flag.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "system", Justification = "configuration is checked in property")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "configuration is checked in property")]
        public Visibility ExpansionCheckedVisibility
        {
            get
            {
                if (!_owner.ChooseHardwareViewModel.ExpansionOption)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        /// <summary>
        /// Chooses the heading for the extra inputs group from the configuration's extra inputs
        /// identifier. The CAN port identifier gets its own label, and any other value uses the
        /// expansion label.
        /// </summary>
        public string ExpansionInputDescription
        {
            get
            {
                if (_configuration.ExtraInputsIdentifier == ExtraInputsIdentifier.CanPort)
                {
                    return "CANport Interface Inputs";
                }
                return "Expansion Inputs";
            }
        }

        public ExtraInputsIdentifier ExtraInputsIdentifier
        {
            get
            {
                return _configuration.ExtraInputsIdentifier;
            }
        }

        /// <summary>
        /// The parameter must be a byte physical id; anything else throws ArgumentException when
        /// executed.
        /// </summary>
        public ICommand FindInputReferencesCommand
        {
            get
            {
                if (_findInputReferencesCommand == null)
                {
                    _findInputReferencesCommand = new RelayCommand(
                        param => FindInputReferencesCommandExecuted(param));
                }
                return _findInputReferencesCommand;
            }
        }

        /// <summary>
        /// The first read builds the input view models lazily. This has wide side effects, because
        /// InitializeInputViewModels also recreates every child view model and selects the first
        /// subpage.
        /// </summary>
        public ObservableCollection<InputViewModel> InputViewModels
        {
            get
            {
                if (_inputViewModels == null)
                {
                    InitializeInputViewModels();
                }
                return _inputViewModels;
            }
        }

        /// <summary>
        /// Replaced whenever the input collection is rebuilt. Its filter is InputFilter, which
        /// hides inputs that the current control head or lightbar settings do not offer.
        /// </summary>
        public ICollectionView InputViewModelsCollectionView
        {
            get;
            private set;
        }

        /// <summary>
        /// Stored as a string because it is bound as a rotation value. It raises a change only when
        /// the text actually differs.
        /// </summary>
        public string KnobAngle
        {
            get
            {
                return _knobAngle;
            }
            set
            {
                if (value == _knobAngle)
                {
                    return;
                }
                _knobAngle = value;
                OnPropertyChanged("KnobAngle");
            }
        }

        public LightbarViewModel LightbarViewModel
        {
            get { return _lightbarViewModel; }
        }

        /// <summary>
        /// Uses the same create-once pattern as the other commands, written with the
        /// null-coalescing operator.
        /// </summary>
        public ICommand MyHardwareCommand
        {
            get
            {
                return _myHardwareCommand ?? (_myHardwareCommand = new RelayCommand(
                        param => MyHardwareCommandExecuted()));
            }
        }

        /// <summary>
        /// The complement of ExpansionCheckedVisibility: it is visible when the expansion option is
        /// not selected.
        /// </summary>
        public Visibility NoExpansionVisibility
        {
            get
            {
                if (!_owner.ChooseHardwareViewModel.ExpansionOption)
                {
                    return Visibility.Visible;
                }
                return Visibility.Collapsed;
            }
        }

        public OutputsViewModel OutputsViewModel
        {
            get { return _outputsViewModel; }
        }

        /// <summary>
        /// Enabled only when PasteInputCanExecute finds a copied input that is compatible with the
        /// active one.
        /// </summary>
        public ICommand PasteInputCommand
        {
            get
            {
                if (_pasteInputCommand == null)
                {
                    _pasteInputCommand = new RelayCommand(
                        param => PasteInputCommandExecuted(),
                        param => PasteInputCanExecute());
                }
                return _pasteInputCommand;
            }
        }

        /// <summary>
        /// Follows the lightbar's automatic high/low setting, the same flag InputFilter uses to
        /// show or hide the photocell input. UpdatePhotocellVisibility re-raises this property when
        /// the flag changes.
        /// </summary>
        public Visibility PhotocellInputVisibility
        {
            get
            {
                if (!_configuration.Controller.Lightbar.AutoHighLow)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public PrioritiesViewModel PrioritiesViewModel
        {
            get { return _prioritiesViewModel; }
        }

        public PropertiesViewModel PropertiesViewModel
        {
            get { return _propertiesViewModel; }
        }

        /// <summary>
        /// Push-to-talk controls are hidden for the Hhs and Eight control heads and shown for every
        /// other head.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "system", Justification = "configuration is checked in property")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "configuration is checked in property")]
        public Visibility PushToTalkVisibility
        {
            get
            {
                if (_configuration.ControlHeadIdentifier == ControlHeadIdentifier.Hhs ||
                    _configuration.ControlHeadIdentifier == ControlHeadIdentifier.Eight)
                {
                    return Visibility.Collapsed;
                }
                return Visibility.Visible;
            }
        }

        public ICommand ShowInstructionsCommand
        {
            get
            {
                if (_showInstructions == null)
                {
                    _showInstructions = new RelayCommand(
                        param => ShowInstructionsCommandExecuted());
                }
                return _showInstructions;
            }
        }

        public ICommand SimulatorCommand
        {
            get
            {
                if (_simulatorCommand == null)
                {
                    _simulatorCommand = new RelayCommand(
                        param => SimulatorCommandExecuted());
                }
                return _simulatorCommand;
            }
        }

        public StatusBarViewModel StatusBarViewModel
        {
            get
            {
                return _statusBarViewModel;
            }
        }

        /// <summary>
        /// The parameter must be a SubNavigationPage; anything else throws ArgumentException from
        /// the handler.
        /// </summary>
        public ICommand SubNavigateCommand
        {
            get
            {
                if (_subNavigateCommand == null)
                {
                    _subNavigateCommand = new RelayCommand(
                        param => SubNavigateCommandExecuted(param));
                }
                return _subNavigateCommand;
            }
        }

        /// <summary>
        /// Steps to the following entry in Subpages without wrapping at the end.
        /// </summary>
        public ICommand SubNavigateNextCommand
        {
            get
            {
                if (_subNavigateNextCommand == null)
                {
                    _subNavigateNextCommand = new RelayCommand(
                        param => SubNavigateNextCommandExecuted());
                }
                return _subNavigateNextCommand;
            }
        }

        public ICommand SubNavigatePreviousCommand
        {
            get
            {
                if (_subNavigatePreviousCommand == null)
                {
                    _subNavigatePreviousCommand = new RelayCommand(
                        param => SubNavigatePreviousCommandExecuted());
                }
                return _subNavigatePreviousCommand;
            }
        }

        /// <summary>
        /// Created lazily from the resource dictionary the first time it is read.
        /// InitializeNavigationSubpages also assigns the field itself, so both paths leave the same
        /// collection in place.
        /// </summary>
        public ObservableCollection<Subpage> Subpages
        {
            get
            {
                if (_subpages == null)
                {
                    _subpages = InitializeNavigationSubpages();
                }
                return _subpages;
            }
        }

        /// <summary>
        /// Starts empty. It is filled by InitializeModelsAndViewModels in a fixed order that
        /// ShowSubView locates items in.
        /// </summary>
        public ObservableCollection<ViewModelBase> SubViewModels
        {
            get
            {
                if (_subViewModels == null)
                {
                    _subViewModels = new ObservableCollection<ViewModelBase>();
                }
                return _subViewModels;
            }
        }

        public ICommand SystemSettingsCommand
        {
            get
            {
                if (_systemSettingsCommand == null)
                {
                    _systemSettingsCommand = new RelayCommand(
                        param => SystemSettingsCommandExecuted());
                }
                return _systemSettingsCommand;
            }
        }

        public TonesViewModel TonesViewModel
        {
            get { return _tonesViewModel; }
        }

        public TrafficAdvisorViewModel TrafficAdvisorViewModel
        {
            get { return _trafficAdvisorViewModel; }
        }

        /// <summary>
        /// Bound to input selection. The parameter must be a byte physical id.
        /// </summary>
        public ICommand UpdateActiveInputCommand
        {
            get
            {
                if (_updateActiveInputCommand == null)
                {
                    _updateActiveInputCommand = new RelayCommand(
                        param => ActiveInputChanged(param));
                }
                return _updateActiveInputCommand;
            }
        }

        /// <summary>
        /// Closes the rename dialog if one was ever opened. The field is not cleared, so later
        /// calls close the same window again.
        /// </summary>
        public void CancelRenameInputWindow()
        {
            if (_renameInputWindow != null)
                _renameInputWindow.Close();
        }

        /// <summary>
        /// Looks up a display name and the references for one output, identified by device id and
        /// bitmap index, and shows them in a modal dialog centred on the main window.
        /// </summary>
        public void FindOutputReferencesCommandExecuted(byte deviceId, byte bitmapIndex)
        {
            string name = _configuration.Controller.GetFindReferencesElementName(deviceId, bitmapIndex);
            var findReferences = Configuration.Controller.FindOutputReferences(deviceId, bitmapIndex);
            var findReferencesWindow = new FindReferencesWindow();
            var findReferencesViewModel = new FindReferencesViewModel(name, findReferences);
            findReferencesWindow.Owner = Application.Current.MainWindow;
            findReferencesWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            findReferencesWindow.DataContext = findReferencesViewModel;
            findReferencesWindow.ShowDialog();
        }

        /// <summary>
        /// Builds a printable document of three nested lists: each input name in 14-point text, its
        /// state names below it, and the instruction texts of each state below those. The input
        /// list comes from GetPrintableInputViewModels, which also fills in the instruction texts
        /// read here.
        /// </summary>
        public FlowDocument GetPrintableFlowDocument()
        {
            // Fixed page and column width of 800 device-independent units with 50-unit padding.
            // Content is laid out as a single column.
            var printableInputs = new FlowDocument
            {
                ColumnWidth = 800.0,
                PageWidth = 800.0,
                FontSize = 10,
                FontFamily = new FontFamily("Tahoma"),
                IsOptimalParagraphEnabled = true,
                IsHyphenationEnabled = true,
                PagePadding = new Thickness(50.0),
            };

            Collection<InputViewModel> printableInputViewModels = GetPrintableInputViewModels();

            // Markers are switched off and margins zeroed at every level, so the nesting shows
            // only through the list structure.
            List inputList = new List { MarkerStyle = TextMarkerStyle.None, Margin = new Thickness(0.0) };
            foreach (InputViewModel inputViewModel in printableInputViewModels)
            {
                inputList.ListItems.Add(new ListItem(new Paragraph(new Run(inputViewModel.Name) { FontSize = 14.0 })));

                List stateList = new List
                                     {
                                         MarkerStyle = TextMarkerStyle.None,
                                         Margin = new Thickness(0.0)
                                     };
                // Each state adds two list items: one with the state name and one holding the
                // nested list of its instruction texts.
                foreach (StateViewModel stateViewModel in inputViewModel.StateViewModels)
                {
                    stateList.ListItems.Add(new ListItem(new Paragraph(new Run(stateViewModel.Name))));

                    List instructionList = new List
                                               {
                                                   MarkerStyle = TextMarkerStyle.None,
                                                   Margin = new Thickness(0.0)
                                               };
                    foreach (InstructionDisplayHelper instruction in stateViewModel.InstructionDisplayHelpers)
                    {
                        instructionList.ListItems.Add(new ListItem(new Paragraph(new Run(instruction.DisplayText))));
                    }

                    // The instruction list is wrapped in its own list item so that it nests under
                    // the state name instead of becoming a sibling entry.
                    var listItem = new ListItem();
                    listItem.Blocks.Add(instructionList);
                    stateList.ListItems.Add(listItem);
                }

                var inputListItem = new ListItem();
                inputListItem.Blocks.Add(stateList);
                inputList.ListItems.Add(inputListItem);
            }

            // The header shows the current local date and time, formatted with the current culture
            // at the moment the document is built.
            string header = String.Format(CultureInfo.CurrentCulture, "Cantrol WC Configuration: {0}", DateTime.Now);

            printableInputs.Blocks.Add(new Paragraph(new Run(header) { FontSize = 16.0, FontWeight = FontWeights.Bold }));
            printableInputs.Blocks.Add(inputList);

            return printableInputs;
        }

        /// <summary>
        /// Returns the inputs worth printing: push-to-talk inputs and slide switch buffers are left
        /// out, and an input is kept only if at least one of its states holds instructions.
        /// </summary>
        public Collection<InputViewModel> GetPrintableInputViewModels()
        {
            // SelectMany produces one pair per state, so an input with three programmed states
            // appears three times before Distinct. The resulting order follows the input
            // collection.
            var printableInputViewModels =
                new Collection<InputViewModel>(
                    InputViewModels.Where(
                        inputViewModel =>
                        !inputViewModel.PhysicalId.Equals(GeneralInput.PushToTalk) &&
                        !inputViewModel.PhysicalId.Equals(GeneralInput.PushToTalk1) &&
                        !inputViewModel.PhysicalId.Equals(GeneralInput.PushToTalk2) &&
                        !_configuration.Controller.IsSlideSwitchBuffer(inputViewModel.PhysicalId))
                        .SelectMany(inputViewModel => inputViewModel.StateViewModels, (inputViewModel, stateViewModel) => new { inputViewModel, stateViewModel })
                        .Where(e => e.stateViewModel.Instructions.Count > 0)
                        .Select(e => e.inputViewModel).Distinct().ToList());

            // Fills each state's InstructionDisplayHelpers before returning, which
            // GetPrintableFlowDocument reads.
            CreateInstructionText(printableInputViewModels);
            return printableInputViewModels;
        }

        /// <summary>
        /// Loads a default configuration chosen by siren option, expansion output option, device
        /// dual-port flags and control head. It then rebuilds the controller and the view model
        /// collections, and returns early without change if there is no configuration or
        /// controller.
        /// </summary>
        public void LoadDefaultLegacyConfiguration(DeviceInformation deviceInfo)
        {
            if (_configuration == null)
            {
                return;
            }
            if (_configuration.Controller == null)
            {
                return;
            }
            // Only the physical id is kept, because the input view models are replaced by
            // UpdateViewModelCollections and the old objects no longer belong to the collection.
            var activeInputId = ActiveInputViewModel.PhysicalId;

            // Siren options other than TopRow and BottomRow assemble nothing here, but the
            // controller is still rebuilt and the collections refreshed below.
            switch (_owner.ChooseHardwareViewModel.SirenOption)
            {
                case SirenOption.TopRow:
                    // Resource choice within a siren option: the expansion flag picks the Yes or
                    // No expansion group. A device with dual-port support set to false takes the
                    // legacy resources, a dual-port traffic advisor takes the full TA resources,
                    // and the remaining devices take the duo TA resources.
                    if (_configuration.ExpansionOutputOption == true)
                    {
                        // The legacy case covering all eight control heads with expansion outputs.
                        // A head value outside these cases assembles nothing.
                        if (deviceInfo.DualPortSupport == false)
                        {
                            switch (_configuration.ControlHeadIdentifier)
                            {
                                case ControlHeadIdentifier.Hhs:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.Hhs_Siren_YesLegacy_YesExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.Two:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeSingleButton_SirenTopRow_YesLegacy_YesExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.Four:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeSlideSwitch_SirenTopRow_YesLegacy_YesExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.Three:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeThreeButton_SirenTopRow_YesLegacy_YesExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.Five:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.SixAndSlide_Siren_YesLegacy_YesExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.Six:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.KnobSlideSwitch_SirenTopRow_YesLegacy_YesExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.Seven:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.TwentyOneAndSlide_SirenTopRow_YesLegacy_YesExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.Eight:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.FifteenButton_YesLegacy_YesExpansion_YesTA);
                                    break;
                            }
                        }
                        else if (deviceInfo.DualPortTrafficAdvisor == true)
                        {
                            // Reached when dual-port support is not false and the device has a
                            // dual-port traffic advisor. It selects the full TA resources for the
                            // head.
                            switch (_configuration.ControlHeadIdentifier)
                            {
                                case ControlHeadIdentifier.Hhs:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.Hhs_Siren_YesSolo_YesExpansion_FullTA);
                                    break;
                                case ControlHeadIdentifier.Two:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeSingleButton_SirenTopRow_YesSolo_YesExpansion_FullTA);
                                    break;
                                case ControlHeadIdentifier.Four:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeSlideSwitch_SirenTopRow_YesSolo_YesExpansion_FullTA);
                                    break;
                                case ControlHeadIdentifier.Three:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeThreeButton_SirenTopRow_YesSolo_YesExpansion_FullTA);
                                    break;
                                case ControlHeadIdentifier.Five:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.SixAndSlide_Siren_YesSolo_YesExpansion_FullTA);
                                    break;
                                case ControlHeadIdentifier.Six:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.KnobSlideSwitch_SirenTopRow_YesSolo_YesExpansion_FullTA);
                                    break;
                                case ControlHeadIdentifier.Seven:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.TwentyOneAndSlide_SirenTopRow_YesSolo_YesExpansion_FullTA);
                                    break;
                                case ControlHeadIdentifier.Eight:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.FifteenButton_YesSolo_YesExpansion_FullTA);
                                    break;
                            }
                        }
                        else
                        {
                            // Remaining dual-port devices get the duo TA resources.
                            switch (_configuration.ControlHeadIdentifier)
                            {
                                case ControlHeadIdentifier.Hhs:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.Hhs_Siren_YesSolo_YesExpansion_DuoTA);
                                    break;
                                case ControlHeadIdentifier.Two:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeSingleButton_SirenTopRow_YesSolo_YesExpansion_DuoTA);
                                    break;
                                case ControlHeadIdentifier.Four:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeSlideSwitch_SirenTopRow_YesSolo_YesExpansion_DuoTA);
                                    break;
                                case ControlHeadIdentifier.Three:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeThreeButton_SirenTopRow_YesSolo_YesExpansion_DuoTA);
                                    break;
                                case ControlHeadIdentifier.Five:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.SixAndSlide_Siren_YesSolo_YesExpansion_DuoTA);
                                    break;
                                case ControlHeadIdentifier.Six:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.KnobSlideSwitch_SirenTopRow_YesSolo_YesExpansion_DuoTA);
                                    break;
                                case ControlHeadIdentifier.Seven:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.TwentyOneAndSlide_SirenTopRow_YesSolo_YesExpansion_DuoTA);
                                    break;
                                case ControlHeadIdentifier.Eight:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.FifteenButton_YesSolo_YesExpansion_DuoTA);
                                    break;
                            }
                        }
                    }
                    else
                    {
                        // The same three-way choice as above, using the resources without
                        // expansion outputs.
                        if (deviceInfo.DualPortSupport == false)
                        {
                            switch (_configuration.ControlHeadIdentifier)
                            {
                                case ControlHeadIdentifier.Hhs:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.Hhs_Siren_YesLegacy_NoExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.Two:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeSingleButton_SirenTopRow_YesLegacy_NoExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.Four:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeSlideSwitch_SirenTopRow_YesLegacy_NoExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.Three:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeThreeButton_SirenTopRow_YesLegacy_NoExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.Five:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.SixAndSlide_Siren_YesLegacy_NoExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.Six:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.KnobSlideSwitch_SirenTopRow_YesLegacy_NoExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.Seven:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.TwentyOneAndSlide_SirenTopRow_YesLegacy_NoExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.Eight:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.FifteenButton_YesLegacy_NoExpansion_YesTA);
                                    break;
                            }
                        }
                        else if (deviceInfo.DualPortTrafficAdvisor == true)
                        {
                            switch (_configuration.ControlHeadIdentifier)
                            {
                                case ControlHeadIdentifier.Hhs:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.Hhs_Siren_YesSolo_NoExpansion_FullTA);
                                    break;
                                case ControlHeadIdentifier.Two:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeSingleButton_SirenTopRow_YesSolo_NoExpansion_FullTA);
                                    break;
                                case ControlHeadIdentifier.Four:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeSlideSwitch_SirenTopRow_YesSolo_NoExpansion_FullTA);
                                    break;
                                case ControlHeadIdentifier.Three:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeThreeButton_SirenTopRow_YesSolo_NoExpansion_FullTA);
                                    break;
                                case ControlHeadIdentifier.Five:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.SixAndSlide_Siren_YesSolo_NoExpansion_FullTA);
                                    break;
                                case ControlHeadIdentifier.Six:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.KnobSlideSwitch_SirenTopRow_YesSolo_NoExpansion_FullTA);
                                    break;
                                case ControlHeadIdentifier.Seven:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.TwentyOneAndSlide_SirenTopRow_YesSolo_NoExpansion_FullTA);
                                    break;
                                case ControlHeadIdentifier.Eight:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.FifteenButton_YesSolo_NoExpansion_FullTA);
                                    break;
                            }
                        }
                        else
                        {
                            switch (_configuration.ControlHeadIdentifier)
                            {
                                case ControlHeadIdentifier.Hhs:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.Hhs_Siren_YesSolo_NoExpansion_DuoTA);
                                    break;
                                case ControlHeadIdentifier.Two:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeSingleButton_SirenTopRow_YesSolo_NoExpansion_DuoTA);
                                    break;
                                case ControlHeadIdentifier.Four:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeSlideSwitch_SirenTopRow_YesSolo_NoExpansion_DuoTA);
                                    break;
                                case ControlHeadIdentifier.Three:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeThreeButton_SirenTopRow_YesSolo_NoExpansion_DuoTA);
                                    break;
                                case ControlHeadIdentifier.Five:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.SixAndSlide_Siren_YesSolo_NoExpansion_DuoTA);
                                    break;
                                case ControlHeadIdentifier.Six:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.KnobSlideSwitch_SirenTopRow_YesSolo_NoExpansion_DuoTA);
                                    break;
                                case ControlHeadIdentifier.Seven:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.TwentyOneAndSlide_SirenTopRow_YesSolo_NoExpansion_DuoTA);
                                    break;
                                case ControlHeadIdentifier.Eight:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.FifteenButton_YesSolo_NoExpansion_DuoTA);
                                    break;
                            }
                        }
                    }
                    break;
                // The bottom-row siren layout has resources only for the Two, Four, Three and
                // Seven heads. Any other head falls through every switch below and nothing new is
                // assembled.
                case SirenOption.BottomRow:
                    if (_configuration.ExpansionOutputOption == true)
                    {
                        if (deviceInfo.DualPortSupport == false)
                        {
                            // Cases for the Hhs, Five, Six and Eight heads are absent, so those
                            // heads keep whatever system was assembled before.
                            switch (_configuration.ControlHeadIdentifier)
                            {

                                case ControlHeadIdentifier.Two:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeSingleButton_SirenBottomRow_YesLegacy_YesExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.Four:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeSlideSwitch_SirenBottomRow_YesLegacy_YesExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.Three:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeThreeButton_SirenBottomRow_YesLegacy_YesExpansion_YesTA);
                                    break;

                                case ControlHeadIdentifier.Seven:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.TwentyOneAndSlide_SirenBottomRow_YesLegacy_YesExpansion_YesTA);
                                    break;

                            }
                        }
                        else if (deviceInfo.DualPortTrafficAdvisor == true)
                        {
                            switch (_configuration.ControlHeadIdentifier)
                            {
                                case ControlHeadIdentifier.Two:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeSingleButton_SirenBottomRow_YesSolo_YesExpansion_FullTA);
                                    break;
                                case ControlHeadIdentifier.Four:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeSlideSwitch_SirenBottomRow_YesSolo_YesExpansion_FullTA);
                                    break;
                                case ControlHeadIdentifier.Three:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeThreeButton_SirenBottomRow_YesSolo_YesExpansion_FullTA);
                                    break;

                                case ControlHeadIdentifier.Seven:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.TwentyOneAndSlide_SirenBottomRow_YesSolo_YesExpansion_FullTA);
                                    break;

                            }
                        }
                        else
                        {
                            switch (_configuration.ControlHeadIdentifier)
                            {
                                case ControlHeadIdentifier.Two:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeSingleButton_SirenBottomRow_YesSolo_YesExpansion_DuoTA);
                                    break;
                                case ControlHeadIdentifier.Four:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeSlideSwitch_SirenBottomRow_YesSolo_YesExpansion_DuoTA);
                                    break;
                                case ControlHeadIdentifier.Three:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeThreeButton_SirenBottomRow_YesSolo_YesExpansion_DuoTA);
                                    break;

                                case ControlHeadIdentifier.Seven:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.TwentyOneAndSlide_SirenBottomRow_YesSolo_YesExpansion_DuoTA);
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
                                case ControlHeadIdentifier.Two:
                                    _configuration.AssembleDefaultSystem(
                                        Cantrol.Properties.Resources.LargeSingleButton_SirenBottomRow_YesLegacy_NoExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.Four:
                                    _configuration.AssembleDefaultSystem(
                                        Cantrol.Properties.Resources.LargeSlideSwitch_SirenBottomRow_YesLegacy_NoExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.Three:
                                    _configuration.AssembleDefaultSystem(
                                        Cantrol.Properties.Resources.LargeThreeButton_SirenBottomRow_YesLegacy_NoExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.Seven:
                                    _configuration.AssembleDefaultSystem(
                                        Cantrol.Properties.Resources.TwentyOneAndSlide_SirenBottomRow_YesLegacy_NoExpansion_YesTA);
                                    break;
                            }
                        }
                        else if (deviceInfo.DualPortTrafficAdvisor == true)
                        {
                            switch (_configuration.ControlHeadIdentifier)
                            {
                                case ControlHeadIdentifier.Two:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeSingleButton_SirenBottomRow_YesSolo_NoExpansion_FullTA);
                                    break;
                                case ControlHeadIdentifier.Four:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeSlideSwitch_SirenBottomRow_YesSolo_NoExpansion_FullTA);
                                    break;
                                case ControlHeadIdentifier.Three:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.LargeThreeButton_SirenBottomRow_YesSolo_NoExpansion_FullTA);
                                    break;
                                case ControlHeadIdentifier.Seven:
                                    _configuration.AssembleDefaultSystem(Cantrol.Properties.Resources.TwentyOneAndSlide_SirenBottomRow_YesSolo_NoExpansion_FullTA);
                                    break;
                            }
                        }
                        else
                        {
                            switch (_configuration.ControlHeadIdentifier)
                            {
                                case ControlHeadIdentifier.Two:
                                    _configuration.AssembleDefaultSystem(
                                        Cantrol.Properties.Resources.LargeSingleButton_SirenBottomRow_YesSolo_NoExpansion_DuoTA);
                                    break;
                                case ControlHeadIdentifier.Four:
                                    _configuration.AssembleDefaultSystem(
                                        Cantrol.Properties.Resources.LargeSlideSwitch_SirenBottomRow_YesSolo_NoExpansion_DuoTA);
                                    break;
                                case ControlHeadIdentifier.Three:
                                    _configuration.AssembleDefaultSystem(
                                        Cantrol.Properties.Resources.LargeThreeButton_SirenBottomRow_YesSolo_NoExpansion_DuoTA);
                                    break;
                                case ControlHeadIdentifier.Seven:
                                    _configuration.AssembleDefaultSystem(
                                        Cantrol.Properties.Resources.TwentyOneAndSlide_SirenBottomRow_YesSolo_NoExpansion_DuoTA);
                                    break;
                            }
                        }
                    }
                    break;
            }

            // Builds the controller with big-endian byte order from whatever is now assembled. The
            // two flags are passed as they stand.
            _configuration.Controller.Build(ByteOrder.BigEndian, true, false);

            // Lightheads are reinitialized before the input collection is refreshed, matching the
            // order in which the rebuilt controller is read.
            LightbarViewModel.InitializeLightheadViewModels();
            UpdateViewModelCollections();
            // Reselects the input that was active before the reload by matching its physical id.
            // The explicit property change afterwards is raised even when the setter returned
            // early.
            ActiveInputViewModel = InputViewModels.FirstOrDefault(inputViewModel => inputViewModel.PhysicalId == activeInputId);
            OnPropertyChanged("ActiveInputViewModel");
        }

        /// <summary>
        /// Re-evaluates the input filter and the button view after a lightbar import, and re-raises
        /// the active input so its bindings reread changed data.
        /// </summary>
        public void RefreshCollectionViewsAfterLightbarImport()
        {
            InputViewModelsCollectionView.Refresh();
            ButtonsViewModel.ButtonsCollectionView.Refresh();
            OnPropertyChanged("ActiveInputViewModel");
        }

        /// <summary>
        /// Lets bindings re-evaluate PhotocellInputVisibility after the lightbar's automatic
        /// high/low flag changes.
        /// </summary>
        public void UpdatePhotocellVisibility()
        {
            OnPropertyChanged("PhotocellInputVisibility");
        }

        /// <summary>
        /// Selects a state by index and clamps indexes at or past the end to the last state. For
        /// example, currentState 5 on an input with three states selects index 2.
        /// </summary>
        internal void SetActiveState(byte physicalId, int currentState)
        {
            int statesLength = InputViewModels[physicalId].StateViewModels.Count;
            InputViewModels[physicalId].ActiveStateViewModel = currentState < statesLength
                                                                   ? InputViewModels[physicalId].StateViewModels[currentState]
                                                                   : InputViewModels[physicalId].StateViewModels[statesLength - 1];
        }

        /// <summary>
        /// Rebuilds the input view models from the controller without recreating child view models
        /// or choosing an active state. It assumes the collection already exists, which
        /// LoadDefaultLegacyConfiguration ensures by reading ActiveInputViewModel and thereby the
        /// lazy getter.
        /// </summary>
        internal void UpdateViewModelCollections()
        {
            // Earlier items are detached and removed before the collection is filled again.
            foreach (InputViewModel oldInputViewModel in _inputViewModels)
            {
                oldInputViewModel.PropertyChanged -= inputViewModel_PropertyChanged;
            }
            _inputViewModels.Clear();
            foreach (CoreInput input in Configuration.Controller.Inputs)
            {
                var newInputViewModel = new InputViewModel(this, input);
                newInputViewModel.PropertyChanged += inputViewModel_PropertyChanged;

                _inputViewModels.Add(newInputViewModel);
            }

            // A new default view is taken and filtered because the collection contents have
            // changed. Bindings learn of it through the InputViewModelsCollectionView change
            // raised below.
            InputViewModelsCollectionView = CollectionViewSource.GetDefaultView(_inputViewModels);
            InputViewModelsCollectionView.Filter = InputFilter;
            OnPropertyChanged("InputViewModels");
            OnPropertyChanged("ActiveInputViewModel");
            OnPropertyChanged("InputViewModelsCollectionView");
            InputViewModelsCollectionView.Refresh();
        }

        /// <summary>
        /// Runs its cleanup once, guarded by _disposed. Managed cleanup happens only when called
        /// from Dispose rather than a finalizer.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    // Removing the static handler is what releases this instance from
                    // CantrolConfiguration's event list.
                    CantrolConfiguration.SystemAssembledEvent -= CantrolConfiguration_SystemAssembledEvent;
                    // Each input view model is unhooked before it is disposed. The field is
                    // nulled, so a later read of InputViewModels would build a new collection.
                    if (_inputViewModels != null)
                    {
                        foreach (InputViewModel inputViewModel in _inputViewModels)
                        {
                            inputViewModel.PropertyChanged -= inputViewModel_PropertyChanged;
                            inputViewModel.Dispose();
                        }
                        _inputViewModels = null;
                    }

                    if (CanModuleViewModel != null)
                    {
                        CanModuleViewModel.UpdatedCanModuleConfig -= UpdatedCanModuleConfigHandler;
                    }

                    // Child view models may still be null if no system was ever assembled, hence
                    // the null-conditional calls.
                    _propertiesViewModel?.Dispose();
                    _buttonsViewModel?.Dispose();
                    _outputsViewModel?.Dispose();
                    _tonesViewModel?.Dispose();
                    _lightbarViewModel?.Dispose();
                    _trafficAdvisorViewModel?.Dispose();
                    _prioritiesViewModel?.Dispose();
                    _accessoriesViewModel?.Dispose();
                    CanModuleViewModel?.Dispose();
                }
                _disposed = true;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Makes the input with the given physical id active and picks its initial state.
        /// Re-selecting the input that is already active returns without resetting the chosen
        /// state.
        /// </summary>
        private void ActiveInputChanged(Object param)
        {
            if (!(param is byte))
            {
                throw new ArgumentException(Strings.Parameter);
            }
            var id = (byte)param;

            if (ActiveInputViewModel != null)
            {
                if (ActiveInputViewModel.PhysicalId == id)
                {
                    return;
                }
            }
            ActiveInputViewModel = InputViewModels[id];
            // CAN module inputs with more than two states start on state 0; every other input
            // starts on state 1. For example, a CAN input with three states selects index 0, and
            // one with two states selects index 1.
            ActiveInputViewModel.ActiveStateViewModel = ActiveInputViewModel.StateViewModels[_canInputIds?.Contains(ActiveInputViewModel.PhysicalId) == true
                ? (ActiveInputViewModel.StateViewModels.Count > 2 ? 0 : 1)
                : 1];
        }

        /// <summary>
        /// Adding and removing states is blocked for signal-level and normal inputs and for slide
        /// switch inputs. These checks happen before the parameter type is validated.
        /// </summary>
        private bool AddRemoveStateCommandCanExecute(Object param)
        {
            if (ActiveInputViewModel.InputMode == InputMode.SignalLevel)
            {
                return false;
            }
            if (ActiveInputViewModel.InputMode == InputMode.Normal)
            {
                return false;
            }
            if (_configuration.Controller.IsSlideSwitchInput(ActiveInputViewModel.PhysicalId))
            {
                return false;
            }

            if (!(param is AddRemove))
            {
                throw new ArgumentException(Strings.Parameter);
            }
            var enumParam = (AddRemove)param;

            // The index of the active state decides whether removal is allowed.
            int lastStateIndex = ActiveInputViewModel.StateViewModels.IndexOf(ActiveInputViewModel.ActiveStateViewModel);
            switch (enumParam)
            {
                case AddRemove.Add:
                    // Adding is allowed while the input has fewer than 256 states, so the new
                    // state's index still fits in a byte.
                    return (ActiveInputViewModel.StateViewModels.Count < 0x100);
                case AddRemove.Remove:
                    // Only the last state may be removed, and only when its index is above 1, so
                    // states 0 and 1 always remain. For example, with four states active index 3
                    // allows removal and index 2 does not.
                    return (lastStateIndex == ActiveInputViewModel.StateViewModels.Count - 1 && lastStateIndex > 1);
                default:
                    return false;
            }
        }

        /// <summary>
        /// Performs the add or remove chosen by the AddRemove parameter on the active input.
        /// </summary>
        private void AddRemoveStateCommandExecuted(Object param)
        {
            if (!(param is AddRemove))
            {
                throw new ArgumentException(Strings.Parameter);
            }
            var enumParam = (AddRemove)param;

            switch (enumParam)
            {
                case AddRemove.Add:
                    // The new model state is numbered with the current count, which is its index
                    // once appended, and it becomes the active state.
                    ActiveInputViewModel.StateViewModels.Add(new StateViewModel(new CoreState(ActiveInputViewModel.StateViewModels.Count)));
                    ActiveInputViewModel.ActiveStateViewModel = ActiveInputViewModel.StateViewModels[ActiveInputViewModel.StateViewModels.Count - 1];
                    break;

                case AddRemove.Remove:

                    // Removal needs confirmation: only an OK result proceeds, and Cancel or
                    // closing the dialog leaves everything unchanged.
                    AlranoDialogWindowResult? value = ShowRemoveStateWarningWindow();
                    if (value == AlranoDialogWindowResult.OK)
                    {
                        int index = ActiveInputViewModel.StateViewModels.IndexOf(ActiveInputViewModel.ActiveStateViewModel);
                        ActiveInputViewModel.StateViewModels.Remove(ActiveInputViewModel.ActiveStateViewModel);
                        // Instructions elsewhere that referred to the removed state index are
                        // stripped from the controller, so no rule points at a state that no
                        // longer exists.
                        Configuration.Controller.RemoveInstructionsToReferencedState(ActiveInputViewModel.PhysicalId, (byte)index);
                        // The preceding state becomes active. Because the can-execute check
                        // requires an index above 1, this index is at least 1.
                        ActiveInputViewModel.ActiveStateViewModel = ActiveInputViewModel.StateViewModels[index - 1];
                    }
                    break;
            }
        }

        /// <summary>
        /// Runs after a system is assembled. It publishes the product id to the communication
        /// layer, then rebuilds inputs and child view models, then applies any pending input
        /// accessory bytes. That last step needs the CanModuleViewModel recreated by the rebuild.
        /// </summary>
        private void CantrolConfiguration_SystemAssembledEvent(object sender, EventArgs e)
        {
            _owner.AsynchronousCommunication.ProductId = Configuration.Controller.ProductId;
            InitializeInputViewModels();
            InitializeInputAccessory(Configuration.InputAccessoryByteCollection);
            OnPropertyChanged(nameof(ControlHeadIdentifier));
        }

        private bool ClearInputCommandCanExecute()
        {
            return true;
        }

        /// <summary>
        /// Asks for a new name and abbreviation in the rename dialog, clears the active input in
        /// the controller, and swaps in a fresh view model at the same slot.
        /// </summary>
        private void ClearInputCommandExecuted()
        {
            byte id = ActiveInputViewModel.PhysicalId;

            _renameInputWindow = new RenameInputWindow();
            // The dialog starts with the current abbreviation and name of the input being cleared.
            var renameInputViewModel = new RenameInputViewModel(this, InputViewModels[id].Abbreviation, InputViewModels[id].Name, Visibility.Visible);
            _renameInputWindow.Owner = Application.Current.MainWindow;
            _renameInputWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _renameInputWindow.DataContext = renameInputViewModel;
            _renameInputWindow.ShowDialog();

            if (renameInputViewModel.CancelOperation)
            {
                return;
            }

            // The controller is changed before the view model is rebuilt, so the new view model
            // reflects the cleared input.
            _configuration.Controller.ClearInput(id, renameInputViewModel.Name, renameInputViewModel.Abbreviation);

            // The handler is detached from the old view model before it is replaced, so the
            // discarded object no longer notifies this class.
            InputViewModels[id].PropertyChanged -= inputViewModel_PropertyChanged;
            InputViewModels[id] = new InputViewModel(this, _configuration.Controller.Inputs[id]);
            // A freshly built input starts on state 1, matching InitializeInputViewModels.
            InputViewModels[id].ActiveStateViewModel = InputViewModels[id].StateViewModels[1];
            InputViewModels[id].PropertyChanged += inputViewModel_PropertyChanged;
            InputViewModelsCollectionView.Refresh();

            // The matching button is pointed at the new view model, and priorities are rebuilt
            // because the cleared input's rules are gone.
            ButtonsViewModel.ButtonViewModels[id].InputViewModel = InputViewModels[id];
            ButtonsViewModel.ButtonsCollectionView.Refresh();
            PrioritiesViewModel.InitializePriorityItems();

            ActiveInputViewModel = InputViewModels[id];
            OnPropertyChanged("ActiveInputViewModel");
            StatusBarViewModel.StatusBarText = Strings.PasteCompleted;
        }

        /// <summary>
        /// Push-to-talk inputs cannot be copied.
        /// </summary>
        private bool CopyInputCommandCanExecute()
        {
            return !_configuration.Controller.IsPushToTalk(ActiveInputViewModel.PhysicalId);
        }

        /// <summary>
        /// Records the active input as the copy source. The copy is refused with a warning while
        /// the lightbar still shows its default placeholder.
        /// </summary>
        private void CopyInputCommandExecuted()
        {
            if (LightbarViewModel.DefaultPlaceholderVisibility == Visibility.Visible)
            {
                ShowCopyPasteWarningWindow();
                return;
            }

            _inputToCopy = ActiveInputViewModel.PhysicalId;
        }

        /// <summary>
        /// Builds display text for every instruction of every state in the given inputs, replacing
        /// any earlier display helpers.
        /// </summary>
        private void CreateInstructionText(Collection<InputViewModel> inputViewModels)
        {
            foreach (InputViewModel inputViewModel in inputViewModels)
            {
                foreach (StateViewModel stateViewModel in inputViewModel.StateViewModels)
                {
                    stateViewModel.InstructionDisplayHelpers = new Collection<InstructionDisplayHelper>();
                    foreach (InstructionBase instruction in stateViewModel.Instructions)
                    {
                        // Passes each instruction together with the next three, padded with null,
                        // so the controller can interpret an instruction that spans several
                        // entries. For example, at index 3 of five instructions the window is
                        // items 3 and 4 followed by two nulls.
                        var instructions = new Collection<InstructionBase> { instruction };

                        int index = stateViewModel.Instructions.IndexOf(instruction);

                        instructions.Add(index + 1 < stateViewModel.Instructions.Count ? stateViewModel.Instructions[index + 1] : null);
                        instructions.Add(index + 2 < stateViewModel.Instructions.Count ? stateViewModel.Instructions[index + 2] : null);
                        instructions.Add(index + 3 < stateViewModel.Instructions.Count ? stateViewModel.Instructions[index + 3] : null);

                        InstructionDisplayHelper instructionDisplayHelper =
                            _configuration.Controller.GetInstructionDisplayHelper(instructions);

                        // When the controller returns no helper for a window, that instruction
                        // gets no line, which is how trailing parts of multi-entry instructions
                        // stay out of the text.
                        if (instructionDisplayHelper != null)
                        {
                            stateViewModel.InstructionDisplayHelpers.Add(instructionDisplayHelper);
                        }

                    }
                }
            }
        }

        private void CustomerInformationCommandExecuted()
        {
            var customerInformationWindow = new CustomerInformationWindow();
            var customerInformationViewModel = new CustomerInformationViewModel(this);
            customerInformationWindow.Owner = Application.Current.MainWindow;
            customerInformationWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            customerInformationWindow.DataContext = customerInformationViewModel;
            customerInformationWindow.ShowDialog();
        }

        /// <summary>
        /// Shows every place that refers to the input with the given physical id, titled with that
        /// input's name from the controller.
        /// </summary>
        private void FindInputReferencesCommandExecuted(Object param)
        {
            if (!(param is byte))
            {
                throw new ArgumentException(Strings.Parameter);
            }
            var inputId = (byte)param;

            var findReferences = Configuration.Controller.FindInputReferences(inputId);
            var findReferencesWindow = new FindReferencesWindow();
            var findReferencesViewModel = new FindReferencesViewModel(_configuration.Controller.Inputs[inputId].Name, findReferences);
            findReferencesWindow.Owner = Application.Current.MainWindow;
            findReferencesWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            findReferencesWindow.DataContext = findReferencesViewModel;
            findReferencesWindow.ShowDialog();
        }

        /// <summary>
        /// Maps the first seven buttons to knob angles in 30-degree steps, returned as text for
        /// binding. Any other id maps to "0".
        /// </summary>
        private string GetInputAngle(byte physicalId)
        {
            switch (physicalId)
            {
                case GeneralInput.ButtonOne:
                    return "0";
                case GeneralInput.ButtonTwo:
                    return "30";
                case GeneralInput.ButtonThree:
                    return "60";
                case GeneralInput.ButtonFour:
                    return "90";
                case GeneralInput.ButtonFive:
                    return "120";
                case GeneralInput.ButtonSix:
                    return "150";
                case GeneralInput.ButtonSeven:
                    return "180";
                default:
                    return "0";
            }
        }

        /// <summary>
        /// Applies saved CAN module bytes to the current configuration. It returns without change
        /// on null or empty input, or when the factory cannot build a configuration from the bytes.
        /// </summary>
        private void InitializeInputAccessory(Collection<byte> bytes)
        {
            if (bytes == null)
            {
                return;
            }
            if (!bytes.Any())
            {
                return;
            }

            CanModuleConfig canModuleConfig = CanModuleConfigFactory.Build(bytes);
            if (canModuleConfig == null)
            {
                return;
            }

            CanModuleViewModel.UpdateCanModule(canModuleConfig);

            // The byte collection is cleared once applied, so a later system assembly does not
            // apply the same accessory again.
            Configuration?.InputAccessoryByteCollection?.Clear();
            // The hardware choice is switched to the CAN module so that the dialog and
            // InitializeNavigationSubpages see the accessory as selected.
            ChooseHardwareViewModel.InputAccessoryOption = InputAccessory.CanModule;

            Configuration?.Controller?.ChangeInputAccessory(CanModuleViewModel.CanModuleController);
            // These ids feed ActiveInputChanged, where CAN module inputs with more than two states
            // open on state 0.
            _canInputIds = CanModuleViewModel.CanModuleController.GetInputIndexes();

            // The CAN subpage is added only once. A later removal in MyHardwareUpdate takes out
            // the same cached instance.
            if (!Subpages.Exists(page => page.Page == SubNavigationPage.CanModule))
            {
                Subpages.Add(CanModuleSubpage);
            }
        }

        /// <summary>
        /// Builds the full input collection from the controller and selects input 0. It then
        /// recreates every child view model, since those are constructed against the new inputs.
        /// </summary>
        private void InitializeInputViewModels()
        {
            _inputViewModels = new ObservableCollection<InputViewModel>();
            // The active input of an earlier system is dropped, so input 0 below is made active.
            _activeInputViewModel = null;

            foreach (CoreInput input in _configuration.Controller.Inputs)
            {
                var newInputViewModel = new InputViewModel(this, input);
                // Each input opens on state 1 rather than state 0.
                newInputViewModel.ActiveStateViewModel = newInputViewModel.StateViewModels[1];
                newInputViewModel.PropertyChanged += inputViewModel_PropertyChanged;
                // Only the Six, Seven and Eight control heads update the image labels of their
                // inputs.
                if (_configuration.ControlHeadIdentifier == ControlHeadIdentifier.Six ||
                    _configuration.ControlHeadIdentifier == ControlHeadIdentifier.Seven ||
                    _configuration.ControlHeadIdentifier == ControlHeadIdentifier.Eight)
                {
                    newInputViewModel.UpdateImageLabels();
                }

                _inputViewModels.Add(newInputViewModel);
            }

            // A fresh filtered default view replaces the previous one for the new collection.
            InputViewModelsCollectionView = CollectionViewSource.GetDefaultView(_inputViewModels);
            InputViewModelsCollectionView.Filter = InputFilter;

            ActiveInputChanged((byte)0);
            // Child view models are rebuilt only after the inputs and the active input exist, and
            // this step also selects the first subpage.
            InitializeModelsAndViewModels();
            OnPropertyChanged("ActiveInputViewModel");
        }

        /// <summary>
        /// Disposes and replaces every child view model and refills SubViewModels in navigation
        /// order, ending with the CAN module view model. The old CAN module handler is detached
        /// first so the discarded view model no longer calls back into this class.
        /// </summary>
        private void InitializeModelsAndViewModels()
        {
            if (CanModuleViewModel != null)
            {
                CanModuleViewModel.UpdatedCanModuleConfig -= UpdatedCanModuleConfigHandler;
            }
            // The old child view models are disposed before the collection is cleared, while they
            // can still be reached.
            foreach (ViewModelBase subViewModel in SubViewModels)
            {
                subViewModel.Dispose();
            }
            SubViewModels.Clear();
            // Clearing the backing field makes the assignment of Subpages[0] below a real change,
            // so navigation runs and the properties page is shown.
            _currentSubpage = null;

            _propertiesViewModel = new PropertiesViewModel(this);
            _buttonsViewModel = new ButtonsViewModel(this);
            _outputsViewModel = new OutputsViewModel(this);
            _tonesViewModel = new TonesViewModel(this);
            _lightbarViewModel = new LightbarViewModel(this);
            _trafficAdvisorViewModel = new TrafficAdvisorViewModel(this);
            _prioritiesViewModel = new PrioritiesViewModel(this);
            _accessoriesViewModel = new AccessoriesViewModel(this);
            // Unlike the other children, the CAN module view model is built from the status bar
            // view model only. Its configuration events are handled by
            // UpdatedCanModuleConfigHandler.
            CanModuleViewModel = new CanModuleViewModel(StatusBarViewModel);
            CanModuleViewModel.UpdatedCanModuleConfig += UpdatedCanModuleConfigHandler;

            SubViewModels.Add(_propertiesViewModel);
            SubViewModels.Add(_buttonsViewModel);
            SubViewModels.Add(_outputsViewModel);
            SubViewModels.Add(_tonesViewModel);
            SubViewModels.Add(_lightbarViewModel);
            SubViewModels.Add(_trafficAdvisorViewModel);
            SubViewModels.Add(_prioritiesViewModel);
            SubViewModels.Add(_accessoriesViewModel);
            SubViewModels.Add(CanModuleViewModel);

            CurrentSubpage = Subpages[0];
        }

        /// <summary>
        /// Builds the navigation list: seven pages, a divider with a black brush, then priorities.
        /// The CAN module page is appended when the hardware choice selects that accessory.
        /// </summary>
        private ObservableCollection<Subpage> InitializeNavigationSubpages()
        {
            var uri = new Uri(
                "pack://application:,,,/View/SubNavigationMenuViewResourceDictionary.xaml",
                UriKind.Absolute);

            var resourceDictionary = new ResourceDictionary { Source = uri };

            _subpages = new ObservableCollection<Subpage>
                            {
                                new Subpage(SubNavigationPage.Properties, "Properties", "Properties", resourceDictionary["Properties"] as Brush),
                                new Subpage(SubNavigationPage.Buttons, "Buttons", "Buttons", resourceDictionary["Buttons"] as Brush),
                                new Subpage(SubNavigationPage.Outputs, "Outputs", "Outputs", resourceDictionary["Outputs"] as Brush),
                                new Subpage(SubNavigationPage.Tones, "Tones", "Tones", resourceDictionary["Tones"] as Brush),
                                new Subpage(SubNavigationPage.Lightbar, "Lightbar", "Lightbar", resourceDictionary["Lightbar"] as Brush),
                                new Subpage(SubNavigationPage.TrafficAdvisor, "TrafficAdvisor", "TrafficAdvisor", resourceDictionary["TrafficAdvisor"] as Brush),
                                new Subpage(SubNavigationPage.Accessories, "Accessories", "Accessories", resourceDictionary["Accessories"] as Brush),
                                new Subpage(SubNavigationPage.Divider, String.Empty, String.Empty, Brushes.Black),
                                new Subpage(SubNavigationPage.Priorities, "Priorities", "Priorities", resourceDictionary["Priorities"] as Brush)
                            };

            // Reads the accessory choice through null-conditional access, so with no owner or
            // hardware view model the CAN page is left out.
            if (_owner?.ChooseHardwareViewModel?.InputAccessoryOption == InputAccessory.CanModule)
            {
                _subpages.Add(CanModuleSubpage);
            }

            return _subpages;
        }

        /// <summary>
        /// Decides which inputs the collection view shows. Non-input items and push-to-talk inputs
        /// are hidden, and the photocell shows only with automatic high/low enabled. Each control
        /// head then hides its own constant list of inputs.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "system", Justification = "Configuration is checked in property")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "Configuration is checked in property")]
        private bool InputFilter(Object item)
        {
            var model = item as InputViewModel;
            if (model == null)
            {
                return false;
            }

            if (model.PhysicalId.Equals(GeneralInput.PushToTalk))
            {
                return false;
            }

            if (model.PhysicalId.Equals(GeneralInput.PushToTalk1) || model.PhysicalId.Equals(GeneralInput.PushToTalk2))
            {
                return false;
            }

            // The photocell decision is final and skips the control-head lists.
            if (model.PhysicalId.Equals(GeneralInput.Photocell))
            {
                if (!_configuration.Controller.Lightbar.AutoHighLow)
                {
                    return false;
                }
                return true;
            }

            // Head values not listed here hide nothing beyond the checks above.
            switch (_configuration.ControlHeadIdentifier)
            {
                case ControlHeadIdentifier.Hhs:
                    if (Constants.HIDDEN_HHS_INPUTS.Contains(model.PhysicalId))
                    {
                        return false;
                    }
                    // The Hhs head additionally hides ButtonEleven on top of its constant list.
                    if (model.PhysicalId.Equals(GeneralInput.ButtonEleven))
                    {
                        return false;
                    }
                    break;
                case ControlHeadIdentifier.Two:
                    if (Constants.HIDDEN_LARGE_SINGLE_BUTTON_INPUTS.Contains(model.PhysicalId))
                    {
                        return false;
                    }
                    break;
                case ControlHeadIdentifier.Four:
                    if (Constants.HIDDEN_LARGE_SLIDE_SWITCH_INPUTS.Contains(model.PhysicalId))
                    {
                        return false;
                    }
                    break;
                case ControlHeadIdentifier.Three:
                    if (Constants.HIDDEN_LARGE_TRIPLE_BUTTON_INPUTS.Contains(model.PhysicalId))
                    {
                        return false;
                    }
                    break;
                case ControlHeadIdentifier.Five:
                    if (Constants.HIDDEN_SIX_AND_SLIDE_INPUTS.Contains(model.PhysicalId))
                    {
                        return false;
                    }
                    break;
                case ControlHeadIdentifier.Six:
                    if (Constants.HIDDEN_KNOB_SLIDE_SWITCH_INPUTS.Contains(model.PhysicalId))
                    {
                        return false;
                    }
                    break;
                case ControlHeadIdentifier.Seven:
                    if (Constants.HIDDEN_TWENTY_ONE_SLIDE_INPUTS.Contains(model.PhysicalId))
                    {
                        return false;
                    }
                    break;
                case ControlHeadIdentifier.Eight:
                    if (Constants.HIDDEN_FIFTEEN_BUTTON_HANDHELD_INPUTS.Contains(model.PhysicalId))
                    {
                        return false;
                    }
                    break;
            }

            return true;
        }

        /// <summary>
        /// Reacts to changes on any input view model: a new active state re-raises
        /// ActiveInputViewModel, and an input mode change may trim states.
        /// </summary>
        private void inputViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ActiveStateViewModel")
            {
                OnPropertyChanged("ActiveInputViewModel");
                return;
            }

            // The trim acts on ActiveInputViewModel rather than on the sender. Switching to normal
            // or signal-level mode drops any states past the first two.
            if (e.PropertyName == "InputMode")
            {
                InputMode inputMode = ActiveInputViewModel.InputMode;
                if (inputMode == InputMode.Normal || inputMode == InputMode.SignalLevel)
                {
                    if (ActiveInputViewModel.StateViewModels.Count > 2)
                    {
                        RemoveStatesWhenChangingInputMode();
                    }
                }
            }
        }

        /// <summary>
        /// Opens the hardware dialog on the owner's ChooseHardwareViewModel and applies the changes
        /// if the dialog marks the hardware as updated.
        /// </summary>
        private void MyHardwareCommandExecuted()
        {
            // The dialog is seeded with the current external siren, arm generation and CAN module
            // settings so it opens on the present state.
            _owner.ChooseHardwareViewModel.CurrentExternalSirenOption = _owner.Configuration.Controller.HasExternalSiren;
            _owner.ChooseHardwareViewModel.CurrentAcmGenerationOption = _owner.Configuration.ArmIdentifier;
            _owner.ChooseHardwareViewModel.CurrentCanModuleOption = _owner.Configuration.Controller.InputAccessory == null ? CanModuleOption.No : CanModuleOption.Yes;

            // The expansion flag, arm lamp count and lamp type are captured before the dialog so
            // MyHardwareUpdate can tell what changed.
            bool prevHadExpansion = Configuration.Controller.HasExpansionOption;
            int prevArmLampCount = _owner.ChooseHardwareViewModel.ActiveArmTaLampCount;
            OutputType prevLampType = _owner.ChooseHardwareViewModel.LightType;

            var myHardwareWindow = new MyHardwareWindow();
            // Marks this as a change to existing hardware and resets the updated flag, which the
            // dialog must set for changes to be applied.
            _owner.ChooseHardwareViewModel.IsInitialHardwareSetup = false;
            _owner.ChooseHardwareViewModel.HardwareUpdated = false;
            myHardwareWindow.DataContext = _owner.ChooseHardwareViewModel;
            // The owner's visibility flag is raised only while the modal dialog is open.
            _owner.ChooseHardwareIsVisible = true;
            myHardwareWindow.ShowDialog();
            _owner.ChooseHardwareIsVisible = false;

            // A wait cursor is shown while the update runs and cleared afterwards.
            if (_owner.ChooseHardwareViewModel.HardwareUpdated)
            {
                // set the cursor while we're busy updating all of our displays that are based on the hardware configuration.
                Mouse.OverrideCursor = Cursors.Wait;


                MyHardwareUpdate(prevHadExpansion, prevArmLampCount, prevLampType);

                // restore the cursor now that we're done.
                Mouse.OverrideCursor = null;

            }
            OnPropertyChanged("ExtraInputsIdentifier");
        }

        /// <summary>
        /// Applies edited hardware settings: the arm identifier, traffic advisor lamps, external
        /// siren and the CAN accessory or expansion inputs. It finishes by resetting the active
        /// input's name and state.
        /// </summary>
        public void MyHardwareUpdate(bool prevHadExpansion, int prevArmLampCount, OutputType prevLampType)
        {

            if (_owner.Configuration != null)
            {
                _owner.Configuration.ArmIdentifier = _owner.ChooseHardwareViewModel.CurrentAcmGenerationOption;
            }

            // A change in arm lamp count or lamp type retypes the matching outputs and regenerates
            // every arm traffic advisor instruction.
            if (prevArmLampCount != _owner.ChooseHardwareViewModel.ActiveArmTaLampCount || prevLampType != _owner.ChooseHardwareViewModel.LightType)
            {
                // Gets the output bitmap indexes used by the active lamp count, counted from the
                // right.
                var trafficAdvisors = TaInstructionHelper.GetBitmap(
                    _owner.ChooseHardwareViewModel.ActiveArmTaLampCount, TADirection.StartAtRight);

                if (trafficAdvisors != null)
                {
                    // Only non-null output view models whose bitmap index is in that set take the
                    // new lamp type.
                    var outputViewModel = OutputsViewModel?.OutputViewModels?.Where(o => o != null && trafficAdvisors.Contains(o.BitmapIndex));
                    if (outputViewModel != null)
                    {
                        foreach (var outputModel in outputViewModel)
                        {
                            outputModel.OutputType = _owner.ChooseHardwareViewModel.LightType;
                        }
                    }
                }

                _owner?.ProgramViewModel?.TrafficAdvisorViewModel?.UpdateAllArmTaInstructions(
                _owner.ChooseHardwareViewModel.ActiveArmTaLampCount,
                _owner.ChooseHardwareViewModel.LightType
                );
            }

            // Enabling the external siren only sets the flag. Disabling it also removes every
            // external siren tone instruction from all states, then the tones view updates its
            // siren properties.
            if (_owner.ChooseHardwareViewModel.ExternalSirenOption != Configuration.Controller.HasExternalSiren)
            {
                if (_owner.ChooseHardwareViewModel.ExternalSirenOption == true)
                {
                    Configuration.Controller.HasExternalSiren = true;
                }
                else
                {
                    Configuration.Controller.HasExternalSiren = false;
                    RemoveAllExternalSirenTonesAndRules();
                }

                _owner?.ProgramViewModel?.TonesViewModel?.UpdateExternalSirenProperties();
            }

            // Compares the chosen accessory with the controller's current one, so the accessory is
            // changed only when the choice actually differs.
            var newValue = _owner.ChooseHardwareViewModel.InputAccessoryOption == InputAccessory.CanModule;
            bool configurationInputAccessory = Configuration.Controller.InputAccessory != null;
            if (newValue != configurationInputAccessory)
            {
                if (newValue == true)
                {
                    Configuration.Controller.ChangeInputAccessory(CanModuleViewModel?.CanModuleController);
                    if (!(Subpages?.Exists(page => page?.Page == SubNavigationPage.CanModule) == true))
                    {
                        Subpages.Add(CanModuleSubpage);
                    }
                }
                else
                {
                    Configuration.Controller.RemoveInputAccessory();
                    // If the CAN page is on screen when its accessory is removed, navigation first
                    // moves to the first subpage so the removed page is not left displayed.
                    if (CurrentSubpage.Page == SubNavigationPage.CanModule)
                    {
                        CurrentSubpage = Subpages.FirstOrDefault();
                    }
                    if (Subpages?.Exists(page => page?.Page == SubNavigationPage.CanModule) == true)
                    {
                        Subpages.Remove(CanModuleSubpage);
                    }
                }

                OnPropertyChanged(nameof(CanModuleEnabled));
            }
            else if (prevHadExpansion != _owner.ChooseHardwareViewModel.ExpansionOption)
            {
                // Expansion inputs are reset only when the accessory choice is unchanged, because
                // this branch is an else of the accessory comparison.
                Configuration.Controller.ResetExpansionInputs(_owner.ChooseHardwareViewModel.ExpansionOption);
            }

            // The active input is refreshed last so that its name and state reflect all of the
            // changes above.
            UpdateActiveViewModel();
            OnPropertyChanged("ExtraInputsIdentifier");
        }

        /// <summary>
        /// Removes the external siren tone instruction from every state of every controller input,
        /// used when the external siren is turned off.
        /// </summary>
        private void RemoveAllExternalSirenTonesAndRules()
        {
            var states = Configuration.Controller.Inputs.SelectMany(i => i.States);

            foreach (CoreState state in states)
            {
                state.RemoveToneInstruction(OutputBitmap.ExternalSiren);
            }
        }

        /// <summary>
        /// Paste needs a recorded copy, a target different from the source, and the same analog
        /// kind and slide switch kind on both inputs. For example, copying a digital button and
        /// activating an analog input disables paste.
        /// </summary>
        private bool PasteInputCanExecute()
        {
            if (_inputToCopy.Equals(0xff))
            {
                return false;
            }

            // The copied source is held in receivingInput and the active target in sendingInput.
            // The names are used as they stand and are passed in this order to CopyPasteInput.
            byte receivingInput = _inputToCopy;
            byte sendingInput = ActiveInputViewModel.PhysicalId;

            bool receivingIsAnalog = _configuration.Controller.Inputs[receivingInput] is AnalogInput;
            bool sendingIsAnalog = _configuration.Controller.Inputs[sendingInput] is AnalogInput;
            bool receivingIsSlideSwitch = _configuration.Controller.IsSlideSwitchInput(receivingInput);
            bool sendingIsSlideSwitch = _configuration.Controller.IsSlideSwitchInput(sendingInput);

            if (receivingInput.Equals(sendingInput))
            {
                return false;
            }

            if (!receivingIsAnalog.Equals(sendingIsAnalog))
            {
                return false;
            }

            if (!receivingIsSlideSwitch.Equals(sendingIsSlideSwitch))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Copies the recorded input onto the active one under a name chosen in the rename dialog,
        /// then swaps in a rebuilt view model at the target slot.
        /// </summary>
        private void PasteInputCommandExecuted()
        {
            byte receivingInput = _inputToCopy;
            byte sendingInput = ActiveInputViewModel.PhysicalId;

            _renameInputWindow = new RenameInputWindow();
            // The dialog starts with the target input's current abbreviation and name.
            var renameInputViewModel = new RenameInputViewModel(this,
                                                              InputViewModels[sendingInput].Abbreviation,
                                                              InputViewModels[sendingInput].Name);
            _renameInputWindow.Owner = Application.Current.MainWindow;
            _renameInputWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _renameInputWindow.DataContext = renameInputViewModel;
            _renameInputWindow.ShowDialog();

            if (renameInputViewModel.CancelOperation)
            {
                return; // No need to refresh the collection view because the checked element does not change; just the input
            }

            // The controller model is changed before the view model at the target slot is rebuilt
            // from it.
            _configuration.Controller.CopyPasteInput(receivingInput, sendingInput, renameInputViewModel.Name, renameInputViewModel.Abbreviation);
            InputViewModels[sendingInput].PropertyChanged -= inputViewModel_PropertyChanged;
            // The replacement is detached from nothing old, opens on state 1, and gets the shared
            // handler. The button bound to this slot is then re-pointed to it.
            InputViewModels[sendingInput] = new InputViewModel(this, _configuration.Controller.Inputs[sendingInput]);
            InputViewModels[sendingInput].ActiveStateViewModel = InputViewModels[sendingInput].StateViewModels[1];
            InputViewModels[sendingInput].PropertyChanged += inputViewModel_PropertyChanged;
            InputViewModelsCollectionView.Refresh();
            ButtonsViewModel.ButtonViewModels[sendingInput].InputViewModel = InputViewModels[sendingInput];
            ButtonsViewModel.ButtonsCollectionView.Refresh();
            ActiveInputViewModel = InputViewModels[sendingInput];
            OnPropertyChanged("ActiveInputViewModel");
            StatusBarViewModel.StatusBarText = Strings.PasteCompleted;
        }

        /// <summary>
        /// Removes states from the end of the active input until two remain, stripping references
        /// to each removed index. For example, with five states it removes indexes 4, 3 and 2.
        /// </summary>
        private void RemoveStatesWhenChangingInputMode()
        {
            while (ActiveInputViewModel.StateViewModels.Count > 2)
            {
                int index = ActiveInputViewModel.StateViewModels.Count - 1;
                ActiveInputViewModel.StateViewModels.Remove(ActiveInputViewModel.StateViewModels[index]);
                Configuration.Controller.RemoveInstructionsToReferencedState(ActiveInputViewModel.PhysicalId, (byte)index);
            }
            // The last remaining state, index 1, becomes active.
            ActiveInputViewModel.ActiveStateViewModel = ActiveInputViewModel.StateViewModels[ActiveInputViewModel.StateViewModels.Count - 1];
        }

        /// <summary>
        /// Shows a one-button warning telling the user to synchronize the lightbar before copying.
        /// CopyInputCommandExecuted ignores the returned result.
        /// </summary>
        private AlranoDialogWindowResult? ShowCopyPasteWarningWindow()
        {
            var vm = new AlranoDialogWindowViewModel();
            var view = new AlranoDialogWindowView(vm);
            vm.DefaultButton = 1;
            vm.ImageSource = new Uri("pack://application:,,,/Images/warningIcon.png", UriKind.Absolute);
            vm.ButtonOneResult = AlranoDialogWindowResult.OK;
            vm.WindowTitle = Strings.CopyPasteWarning;
            vm.WindowHeader = Strings.ImportLightbarAndApplyDefaultSettings;
            vm.WindowText = Strings.SynchronizeBarBeforeCopyPasteWarning;
            view.ShowDialog();
            return vm.WindowResult;
        }

        private void ShowInstructionsCommandExecuted()
        {
            var instructionsView = new InstructionsWindow();
            var instructionsViewModel = new InstructionsViewModel(this);
            instructionsView.Owner = Application.Current.MainWindow;
            instructionsView.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            instructionsView.DataContext = instructionsViewModel;
            instructionsView.ShowDialog();
        }

        /// <summary>
        /// Asks for confirmation before a state is removed, naming that state in the header. It
        /// returns OK or Cancel, or null if the dialog closes without either.
        /// </summary>
        private AlranoDialogWindowResult? ShowRemoveStateWarningWindow()
        {
            var vm = new AlranoDialogWindowViewModel();
            var view = new AlranoDialogWindowView(vm);
            vm.ImageSource = new Uri("pack://application:,,,/Images/warningIcon.png", UriKind.Absolute);
            vm.DefaultButton = 1;
            vm.ButtonOneResult = AlranoDialogWindowResult.OK;
            vm.ButtonTwoResult = AlranoDialogWindowResult.Cancel;
            vm.WindowTitle = Strings.RemoveStateWarning;
            vm.WindowHeader = "Attempting to remove state: " + ActiveInputViewModel.ActiveStateViewModel.Name;
            vm.WindowText = Strings.RemoveStateWarningMessage;
            view.ShowDialog();
            return vm.WindowResult;
        }

        /// <summary>
        /// Makes the given child view model the displayed one by moving the current item of the
        /// SubViewModels default view. A null argument is ignored.
        /// </summary>
        private void ShowSubView(ViewModelBase viewModel)
        {
            if (viewModel == null)
            {
                return;
            }
            ICollectionView collectionView = CollectionViewSource.GetDefaultView(SubViewModels);
            if (collectionView != null)
            {
                // The default collection view is shared with anything bound to SubViewModels, so
                // moving its current item also keeps bound selectors in step.
                collectionView.MoveCurrentTo(viewModel);
                CurrentSubViewModel = collectionView.CurrentItem as ViewModelBase;
            }
        }

        /// <summary>
        /// Opens the simulator modally and disposes its view model once the window closes.
        /// </summary>
        private void SimulatorCommandExecuted()
        {
            var simulatorWindow = new SimulatorWindow();
            var simulatorViewModel = new SimulatorViewModel(this);
            simulatorWindow.Owner = Application.Current.MainWindow;
            simulatorWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            simulatorWindow.DataContext = simulatorViewModel;
            simulatorWindow.ShowDialog();
            simulatorViewModel.Dispose();
        }

        /// <summary>
        /// Clears lighthead, output and accessory selections, then shows the child view model for
        /// the page. The divider and any unlisted page leave the view unchanged.
        /// </summary>
        private void SubNavigateCommandExecuted(Object param)
        {
            if (!(param is SubNavigationPage))
            {
                throw new ArgumentException(Strings.NavigationPageParameter);
            }

            // Each clearing step is skipped while its child view model does not exist yet, as
            // during construction.
            if (LightbarViewModel != null)
            {
                ProgrammingHelper.ClearSelectedIOutputs(LightbarViewModel.SelectedLightheads, LightbarViewModel.LightheadViewModels);
            }
            if (OutputsViewModel != null)
            {
                ProgrammingHelper.ClearSelectedIOutputs(OutputsViewModel.SelectedOutputs, OutputsViewModel.OutputViewModels);
            }
            if (AccessoriesViewModel != null)
            {
                AccessoriesViewModel.ClearAccessorySelectedIOutputs();
            }

            var page = (SubNavigationPage)param;
            switch (page)
            {

                case SubNavigationPage.Properties:
                    ShowSubView(PropertiesViewModel);
                    break;
                case SubNavigationPage.Buttons:
                    ShowSubView(ButtonsViewModel);
                    break;
                case SubNavigationPage.Outputs:
                    ShowSubView(OutputsViewModel);
                    break;
                case SubNavigationPage.Tones:
                    ShowSubView(TonesViewModel);
                    break;
                case SubNavigationPage.Lightbar:
                    ShowSubView(LightbarViewModel);
                    break;
                case SubNavigationPage.TrafficAdvisor:
                    ShowSubView(TrafficAdvisorViewModel);
                    break;
                // Priority items are rebuilt every time the page is opened so they reflect edits
                // made on the other pages.
                case SubNavigationPage.Priorities:
                    PrioritiesViewModel.InitializePriorityItems();
                    ShowSubView(PrioritiesViewModel);
                    break;
                case SubNavigationPage.Accessories:
                    ShowSubView(AccessoriesViewModel);
                    break;
                case SubNavigationPage.CanModule:
                    ShowSubView(CanModuleViewModel);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Advances to the next subpage and stops at the last one. If CurrentSubpage is not in the
        /// list, IndexOf gives -1 and the first page is chosen.
        /// </summary>
        private void SubNavigateNextCommandExecuted()
        {
            int index = Subpages.IndexOf(CurrentSubpage) + 1;
            if (index >= Subpages.Count)
            {
                return;
            }

            CurrentSubpage = Subpages[index];
        }

        /// <summary>
        /// Moves back one subpage and stays put on the first one; for example, from index 0 the
        /// computed -1 returns without change.
        /// </summary>
        private void SubNavigatePreviousCommandExecuted()
        {
            int index = Subpages.IndexOf(CurrentSubpage) - 1;
            if (index < 0)
            {
                return;
            }
            CurrentSubpage = Subpages[index];
        }

        /// <summary>
        /// Opens system settings modally and disposes its view model when the window closes.
        /// </summary>
        private void SystemSettingsCommandExecuted()
        {
            var systemSettingsWindow = new SystemSettingsWindow();
            var systemSettingsViewModel = new SystemSettingsViewModel(this);
            systemSettingsWindow.Owner = Application.Current.MainWindow;
            systemSettingsWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            systemSettingsWindow.DataContext = systemSettingsViewModel;
            systemSettingsWindow.ShowDialog();
            systemSettingsViewModel.Dispose();
        }

        /// <summary>
        /// Refreshes the active input's name, then selects state 0 when it has more than two states
        /// and state 1 otherwise. For example, two states select index 1.
        /// </summary>
        private void UpdateActiveViewModel()
        {
            ActiveInputViewModel.UpdateName();
            OnPropertyChanged("ActiveInputViewModel");
            ActiveInputViewModel.ActiveStateViewModel = ActiveInputViewModel.StateViewModels[2 < ActiveInputViewModel.StateViewModels.Count ? 0 : 1];
        }

        /// <summary>
        /// Runs when the CAN module configuration changes: every input whose physical id is a CAN
        /// module input rebuilds its state list, then the active input is refreshed.
        /// </summary>
        private void UpdatedCanModuleConfigHandler(object s, EventArgs e)
        {
            var inputs = InputViewModels.Where(i => CanModule.Statics.CanModuleSettings.InputIds.Contains(i.PhysicalId));
            foreach (var input in inputs)
            {
                input.UpdateStateList();
            }

            UpdateActiveViewModel();
        }

        /// <summary>
        /// Selects the state at activeState, or the last state when the index is past the end. An
        /// empty list yields null through LastOrDefault.
        /// </summary>
        private void UpdateStateViewModel(int activeState)
        {
            ActiveInputViewModel.ActiveStateViewModel = ActiveInputViewModel.StateViewModels.Count > activeState
                ? ActiveInputViewModel.StateViewModels[activeState]
                : ActiveInputViewModel.StateViewModels.LastOrDefault();
        }
    }
}
