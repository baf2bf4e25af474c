/*
 * Builds and drives the view model for the programming screen. It wraps the inputs and outputs of
 * the shared configuration's controller in view models, filters which inputs are shown for the
 * selected control head, and switches among five sub-pages: Properties, Lightbar, TaDirection,
 * TaFlash and Accessories. Selecting an input goes through ActiveInputViewModel, which checks that
 * input and then shows or hides the sub-page tabs according to the macro on it. ApplyMacro and
 * LoadNewMacro rewrite the controller's instructions when a macro is assigned, then rebuild the
 * affected state view models so the view matches the model. Input view models are built lazily on
 * first read and rebuilt whenever the static SystemAssembledEvent fires. Several members index
 * InputViewModels by PhysicalId, so each input's PhysicalId must equal its position in the
 * collection.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Xml.Serialization;
using Alrano.CenCom.Sapphire.Enums;
using Alrano.CenCom.Sapphire.Helper;
using Alrano.CenCom.Sapphire.Model;
using Alrano.CenCom.Sapphire.Properties;
using Alrano.CenCom.Sapphire.View;
using Alrano.Controllers;
using Alrano.ControlHeads;
using Alrano.Infrastructure;
using Alrano.IO;
using Alrano.IO.Enums;
using Alrano.IO.FlashPattern;
using Alrano.IO.Input;
using Alrano.IO.Instructions;
using Alrano.IO.Output;
using Alrano.LightbarDesigner.AssemblyDesigner.LightbarAssemblyViews;

namespace Alrano.CenCom.Sapphire.ViewModel
{
    /// <summary>
    /// Derives from ViewModelBase, which supplies the OnPropertyChanged calls used throughout and
    /// the Dispose(bool) method overridden at the end.
    /// </summary>
    public class ProgramViewModel : ViewModelBase
    {
        #region FIELDS
        /// <summary>
        /// Set by Dispose(bool) so the cleanup runs at most once even if Dispose is called again.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Shell view model that created this one. It supplies the configuration and status bar at
        /// construction, and it is read later for the hardware expansion option and for the
        /// asynchronous communication product id.
        /// </summary>
        private ShellWindowViewModel _owner;
        private AccessoriesViewModel _accessoriesViewModel;
        /// <summary>
        /// Backing field for ActiveInputViewModel. The system-assembled handler resets it to null
        /// so the next selection is not compared with a view model from the discarded collection.
        /// </summary>
        private InputViewModel _activeInputViewModel;
        private ButtonsColumnViewModel _buttonsColumnViewModel;
        /// <summary>
        /// The configuration instance the owner held when this view model was built. Every macro
        /// load, default assembly and photocell change writes into its Controller.
        /// </summary>
        private readonly CenComConfiguration _configuration;
        private Subpage _currentSubpage;
        private ViewModelBase _currentSubViewModel;
        private InputPropertiesViewModel _inputPropertiesViewModel;
        /// <summary>
        /// Built lazily by the InputViewModels getter and replaced as a whole by
        /// UpdateViewModelCollections and after a system assembly. Entry n is expected to be the
        /// input whose PhysicalId is n.
        /// </summary>
        private ObservableCollection<InputViewModel> _inputViewModels;
        private ICommand _launchContextSensitiveHelpCommand;
        private LightbarViewModel _lightbarViewModel;
        private OutputsColumnViewModel _outputsColumnViewModel;
        private ObservableCollection<OutputViewModel> _outputViewModels;
        private PropertiesColumnViewModel _propertiesColumnViewModel;
        private ICommand _showInstructions;
        private readonly StatusBarViewModel _statusBarViewModel;
        private ICommand _subNavigateCommand;
        /// <summary>
        /// Fixed order Properties, Lightbar, TaDirection, TaFlash, Accessories.
        /// UpdateSubNavigationMenuTabVisibilities addresses entries by position and requires
        /// exactly five.
        /// </summary>
        private ObservableCollection<Subpage> _subpages;
        /// <summary>
        /// Holds the five page view models once they exist. The current item of this collection's
        /// default view decides CurrentSubViewModel.
        /// </summary>
        private ObservableCollection<ViewModelBase> _subViewModels;
        private ICommand _systemSettingsCommand;
        private TonesColumnViewModel _tonesColumnViewModel;
        private TaDirectionViewModel _taDirectionViewModel;
        private TaFlashViewModel _taFlashViewModel;
        private ICommand _updateActiveInputCommand;
        #endregion

        #region PROPERTIES
        /// <summary>
        /// Null until the input view models are first built, because InitializeModelsAndViewModels
        /// creates it. The same holds for the other page and column view models exposed below.
        /// </summary>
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

            // Null and an unchanged value are ignored, so a lookup that finds nothing leaves the
            // current selection in place. The previous input is unchecked and the new one checked
            // by indexing InputViewModels with PhysicalId. The tab visibilities are then
            // recomputed from the new input's macro, and change notices go out for the input and
            // for KnobAngle, which depends on it.
            set
            {
                if (value == null)
                {
                    return;
                }

                if (value == _activeInputViewModel)
                {
                    return;
                }

                if (_activeInputViewModel != null)
                {
                    InputViewModels[_activeInputViewModel.PhysicalId].IsChecked = false;
                }

                _activeInputViewModel = value;

                // Skipped when the entry is already checked, so an input whose own toggle started
                // this selection is not written again.
                if (!InputViewModels[_activeInputViewModel.PhysicalId].IsChecked)
                {
                    InputViewModels[_activeInputViewModel.PhysicalId].IsChecked = true;
                }

                UpdateSubNavigationMenuTabVisibilities();

                OnPropertyChanged("ActiveInputViewModel");
                OnPropertyChanged("KnobAngle");
            }
        }
        public bool BuildLightbarPhotocellInstructions
        {
            get
            {
                return _configuration.Controller.BuildLightbarPhotocellInstructions;
            }
            
            // Stores the flag on the controller first, then has ProgrammingHelper rewrite the
            // photocell instructions using input 55. Reading InputViewModels here builds the input
            // collection if it does not exist yet.
            set
            {
                _configuration.Controller.BuildLightbarPhotocellInstructions = value;

                ProgrammingHelper.UpdatePhotocellInstructions(_configuration, InputViewModels[55], 11, value);

                this.OnPropertyChanged("BuildLightbarPhotocellInstructions");
            }
        }
        public ButtonsColumnViewModel ButtonsColumnViewModel
        {
            get { return _buttonsColumnViewModel; }
        }
        public ControlHeadIdentifier ControlHeadIdentifier
        {
            get { return _configuration.ControlHeadIdentifier; }
        }
        public CenComConfiguration Configuration
        {
            get { return _configuration; }
        }
        /// <summary>
        /// Only the Knob_Slide_Switch_Remote head maps to the KnobSlideSwitch remote inputs. Every
        /// other head, including plain Knob_Slide_Switch, gets Default.
        /// </summary>
        public RemoteInputsIdentifier RemoteInputsIdentifier
        {
            get
            {
                if (_configuration.ControlHeadIdentifier == ControlHeadIdentifier.Knob_Slide_Switch_Remote)
                {
                    return RemoteInputsIdentifier.KnobSlideSwitch;
                }
                else
                {
                    return RemoteInputsIdentifier.Default;
                }
            }
        }
        public Subpage CurrentSubpage
        {
            get { return _currentSubpage; }
            // Before the page changes, lightheads selected on the Lightbar page or outputs
            // selected on the Accessories page are cleared. Both simulators are then stopped
            // whatever the old page was, so leaving any page ends a running simulation. The field
            // is assigned before SubNavigateCommand runs, so the page shown and CurrentSubpage
            // agree. Null and unchanged values return early.
            set
            {
                if (value == null)
                {
                    return;
                }

                if (value == _currentSubpage)
                {
                    return;
                }

                if (_currentSubpage != null && LightbarViewModel != null && _currentSubpage.Page == SubNavigationPage.Lightbar)
                {
                    ProgrammingHelper.ClearSelectedLightheads(LightbarViewModel.SelectedLightheads, LightbarViewModel.LightheadViewModels);
                }

                // Both accessories clear their outputs from the one shared SelectedIOutputs
                // collection. Each accessory that exists is handled separately.
                if (_currentSubpage != null && _currentSubpage.Page == SubNavigationPage.Accessories && AccessoriesViewModel != null)
                {
                    if (AccessoriesViewModel.AccessoryOneViewModel != null)
                    {
                        ProgrammingHelper.ClearSelectedLightheads(AccessoriesViewModel.SelectedIOutputs, AccessoriesViewModel.AccessoryOneViewModel.IOutputViewModels);
                    }

                    if (AccessoriesViewModel.AccessoryTwoViewModel != null)
                    {
                        ProgrammingHelper.ClearSelectedLightheads(AccessoriesViewModel.SelectedIOutputs, AccessoriesViewModel.AccessoryTwoViewModel.IOutputViewModels);
                    }
                }

                // Runs on every page change, not only when leaving the Lightbar page.
                if (LightbarViewModel != null)
                {
                    LightbarViewModel.SimulatorActive = false;
                    LightbarViewModel.SimulateCommandExecuted();
                }

                if (AccessoriesViewModel != null)
                {
                    AccessoriesViewModel.SimulatorActive = false;
                    AccessoriesViewModel.SimulateCommandExecuted();
                }

                _currentSubpage = value;

                SubNavigateCommand.Execute(value.Page);

                OnPropertyChanged("CurrentSubpage");
            }
        }
        public ViewModelBase CurrentSubViewModel
        {
            get { return _currentSubViewModel; }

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
        public InputPropertiesViewModel InputPropertiesViewModel
        {
            get { return _inputPropertiesViewModel; }
        }
        public ObservableCollection<InputViewModel> InputViewModels
        {
            // The first read builds the input view models and the page view models, and selects
            // input 0. This getter therefore has side effects well beyond returning the field.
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
        /// Default view over the current input collection, filtered by InputFilter. It is replaced
        /// together with the collection, so bindings rely on the change notice that
        /// UpdateViewModelCollections raises.
        /// </summary>
        public ICollectionView InputViewModelsCollectionView { get; private set; }
        public string KnobAngle
        {
            // Maps the seven inputs 16 through 22 to angle strings 30 apart: 16 gives "0", 19
            // gives "90" and 22 gives "180". Any other input, or no selection, gives "0". The
            // property has no field, so the ActiveInputViewModel setter raises its change notice.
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
        public ICommand LaunchContextSensitiveHelpCommand
        {
            get
            {
                // Created on first read and cached, so every binding receives the same command
                // instance. The other command properties below follow the same pattern.
                if (_launchContextSensitiveHelpCommand == null)
                {
                    _launchContextSensitiveHelpCommand = new RelayCommand(param =>
                    {
                        LaunchContextSensitiveHelpCommandExecuted();
                    });
                }
                return _launchContextSensitiveHelpCommand;
            }
        }
        public LightbarViewModel LightbarViewModel
        {
            get { return _lightbarViewModel; }
        }
        public OutputsColumnViewModel OutputsColumnViewModel
        {
            get { return _outputsColumnViewModel; }
        }
        public ObservableCollection<OutputViewModel> OutputViewModels
        {
            get
            {
                if (_outputViewModels == null)
                {
                    InitializeOutputViewModels();
                }

                return _outputViewModels;
            }
        }
        /// <summary>
        /// Computed on each read from the lightbar's AutoHighLow flag. Nothing here observes that
        /// flag, so UpdatePhotocellVisibility must be called after it changes.
        /// </summary>
        public Visibility PhotocellInputVisibility
        {
            get
            {
                return _configuration.Controller.Lightbar.AutoHighLow == false ? Visibility.Collapsed : Visibility.Visible;
            }
        }
        public Visibility PushToTalkVisibility
        {
            get
            {
                return Visibility.Collapsed;
            }
        }
        public PropertiesColumnViewModel PropertiesColumnViewModel
        {
            get { return _propertiesColumnViewModel; }
        }
        public ICommand ShowInstructionsCommand
        {
            get
            {
                if (_showInstructions == null)
                {
                    _showInstructions =
                        new RelayCommand(param =>
                            {
                                ShowInstructionsCommandExecuted();
                            });
                }

                return _showInstructions;
            }
        }
        public Visibility ShowInstructionsVisibility
        {
            get
            {
                return Visibility.Collapsed;
            }
        }
        public StatusBarViewModel StatusBarViewModel
        {
            get { return _statusBarViewModel; }
        }
        public ICommand SubNavigateCommand
        {
            get
            {
                // The command runs SubNavigateCommandExecuted, which throws unless the parameter
                // is a SubNavigationPage value.
                if (_subNavigateCommand == null)
                {
                    _subNavigateCommand = new RelayCommand(param =>
                    {
                        SubNavigateCommandExecuted(param);
                    });
                }
                return _subNavigateCommand;
            }
        }
        public ObservableCollection<Subpage> Subpages
        {
            get
            {
                // Built on first read. UpdateSubNavigationMenuTabVisibilities reads the field
                // directly, so it relies on this getter having run first.
                if (_subpages == null)
                {
                    _subpages = InitializeNavigationSubpages();
                }
                return _subpages;
            }
        }
        public ObservableCollection<ViewModelBase> SubViewModels
        {
            get
            {
                // Created empty on first read. The page view models are added to it by
                // InitializeModelsAndViewModels.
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
                    _systemSettingsCommand =
                        new RelayCommand(param =>
                            {
                                SystemSettingsCommandExecuted();
                            });
                }

                return _systemSettingsCommand;
            }
        }
        public TonesColumnViewModel TonesColumnViewModel
        {
            get { return _tonesColumnViewModel; }
        }
        public TaDirectionViewModel TaDirectionViewModel
        {
            get { return _taDirectionViewModel; }
        }
        public TaFlashViewModel TaFlashViewModel
        {
            get { return _taFlashViewModel; }
        }
        public ICommand UpdateActiveInputCommand
        {
            get
            {
                // The command expects a boxed byte physical id. A boxed int or a string parameter
                // fails the type test in ActiveInputChanged and throws ArgumentException.
                if (_updateActiveInputCommand == null)
                {
                    _updateActiveInputCommand = new RelayCommand(param =>
                    {
                        ActiveInputChanged(param);
                    });
                }
                return _updateActiveInputCommand;
            }
        }
        public Visibility ExpansionCheckedVisibility
        {
            get
            {
                // Read fresh from the owner's hardware choice each time. This class raises no
                // change notice for it.
                return _owner.ChooseHardwareViewModel.ExpansionOption ? Visibility.Visible : Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Physical ids that InputFilter keeps when the expansion option is on, one list per
        /// control head. For example, the half-height list jumps from 11 to 31, so ids 12 to 22
        /// stay hidden. The knob list keeps 16 to 22 and also input 24.
        /// </summary>
        private List<byte> knobSlideSwitchExpansionInputsToInclude = new List<byte> { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 19, 20, 21, 22, 24, 31, 32, 33, 34, 35, 42, 43, 44, 45, 46, 47, 48, 51 };
        private List<byte> hhsExpansionInputsToInclude = new List<byte> { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 31, 32, 33, 34, 35, 42, 43, 44, 45, 46, 47, 48, 51 };
        private List<byte> largeSingleButtonExpansionInputsToInclude = new List<byte> { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 18, 31, 32, 33, 34, 35, 42, 43, 44, 45, 46, 47, 48, 51 };
        private List<byte> largeSlideSwitchExpansionInputsToInclude = new List<byte> { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 19, 20, 21, 22, 31, 32, 33, 34, 35, 42, 43, 44, 45, 46, 47, 48, 51 };
        private List<byte> largeThreeButtonExpansionInputsToInclude = new List<byte> { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13, 14, 15, 16, 17, 20, 21, 22, 31, 32, 33, 34, 35, 42, 43, 44, 45, 46, 47, 48, 51 };
        /// <summary>
        /// The six-and-slide list keeps 13 but not 9 to 12 or 14 to 22, the same ranges the
        /// non-expansion branch of InputFilter hides for that head.
        /// </summary>
        private List<byte> sixAndSlideExpansionInputsToInclude = new List<byte> { 0, 1, 2, 3, 4, 5, 6, 7, 8, 13, 31, 32, 33, 34, 35, 42, 43, 44, 45, 46, 47, 48, 51 };
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// Only copies references from the owner and subscribes to the static assembly event. Input
        /// and page view models are created later, on the first read of InputViewModels or when the
        /// event fires. The initial navigation to Properties therefore finds no page view model
        /// unless one already exists, and ShowSubView then returns without effect.
        /// </summary>
        public ProgramViewModel(ShellWindowViewModel owner)
        {
            if (owner == null)
            {
                throw new ArgumentNullException(Strings.OwnerParameter);
            }

            _owner = owner;

            _configuration = owner.Configuration;
            _statusBarViewModel = owner.StatusBarViewModel;

            // The event is static, so it keeps this instance reachable until Dispose removes the
            // handler.
            CenComConfiguration.SystemAssembledEvent += CenComConfiguration_SystemAssembledEvent;

            SubNavigateCommand.Execute(SubNavigationPage.Properties);
        }

        #endregion

        #region METHODS
        /// <summary>
        /// Assigns a macro to the active input and needs ActiveInputViewModel to be set. A
        /// parameter that is not a Macro is ignored. If HasDuplicateMacro returns 255, the active
        /// input's referenced instructions are removed and the macro is loaded with new reference
        /// instructions. Otherwise the location it returns is reset to default and rebuilt, the
        /// references are updated between that location and the active input, and only then is the
        /// macro loaded on the active input.
        /// </summary>
        public void ApplyMacro(object param)
        {
            if (param == null)
            {
                return;
            }

            if (!(param is Macro))
            {
                return;
            }

            // The wait cursor applies to the whole application until it is set back to null at the
            // end of the method.
            Mouse.OverrideCursor = Cursors.Wait;

            var macro = (Macro)param;

            var macroLocation = _configuration.Controller.HasDuplicateMacro(macro, ActiveInputViewModel.PhysicalId);

            var instructionReferences = new Collection<byte>();

            //Load in the Gunlock Replacment macro if the Gunlock Insert & Remove is changing to something else
            HandleGunlockReplacement();

            if (macroLocation.Equals((byte)255))
            {
                instructionReferences = _configuration.Controller.RemoveReferencedInstructions(ActiveInputViewModel.PhysicalId, true);

                LoadNewMacro(macro, ActiveInputViewModel.PhysicalId);

                instructionReferences.AddRange(_configuration.Controller.AddNewMacroReferenceInstructions(macro, ActiveInputViewModel.PhysicalId));
            }
            else
            {
                // When a traffic-advisor macro leaves its old input, that input's turn on/off
                // option is enabled again before the input is reset to default.
                if (macro == Macro.TAFlash || macro == Macro.TADirection)
                {
                    _inputViewModels[macroLocation].EnableTurnOnOff = true;
                }

                _configuration.Controller.LoadDefault(macroLocation);

                // For these physical ids the reset location also gets keep-alive references. The
                // two Insert(0) calls leave IfNot(location, 0) first and the terminator second at
                // the top of input 44's state 1, because each insert pushes earlier entries down.
                var buttons = new byte[] { 16, 17, 20, 21, 22 };

                if (buttons.Contains(macroLocation))
                {
                    _configuration.Controller.LoadKeepAliveAndKeepAliveShutdownReferences(macroLocation);

                    _configuration.Controller.Inputs[44].States[1].Instructions.Insert(0, new TerminatorInstruction());
                    _configuration.Controller.Inputs[44].States[1].Instructions.Insert(0, new IfNotInstruction(macroLocation, (byte)0));
                }

                // Rebuilds the reset input's state view models from the model, because its states
                // were just replaced.
                RefereshReferencesAfterClearingStateCollection(macroLocation);

                instructionReferences = _configuration.Controller.RemoveReferencedInstructions(ActiveInputViewModel.PhysicalId, false);

                instructionReferences.AddRange(_configuration.Controller.UpdateReferencedInstructions(macroLocation, ActiveInputViewModel.PhysicalId));

                LoadNewMacro(macro, ActiveInputViewModel.PhysicalId);
            }

            // The change notice and the tab update run after either branch, since the active
            // input's macro, and so the TA tab that should be visible, may have changed.
            OnPropertyChanged("ActiveInputViewModel");

            UpdateSubNavigationMenuTabVisibilities();

            Mouse.OverrideCursor = null;
        }
        /// <summary>
        /// Expects a boxed byte id and throws ArgumentException for anything else. Selecting the id
        /// that is already active returns early. Otherwise InputViewModels is indexed by the id, so
        /// an id past the end of the collection throws ArgumentOutOfRangeException.
        /// </summary>
        private void ActiveInputChanged(object param)
        {
            if (!(param is byte))
            {
                throw new ArgumentException(Strings.Parameter);
            }

            var id = (byte)param;

            if (ActiveInputViewModel != null && ActiveInputViewModel.PhysicalId == id)
            {
                return;
            }

            ActiveInputViewModel = InputViewModels[id];
        }
        /// <summary>
        /// Rebuilds each state's display helpers from scratch. Each instruction is passed to
        /// GetInstructionDisplayHelper together with the three instructions after it, padded with
        /// nulls at the end. With five instructions, the one at index 3 gets [i3, i4, null, null].
        /// Helpers that come back null are left out, so the display list can be shorter than the
        /// instruction list.
        /// </summary>
        private void CreateInstructionText(Collection<InputViewModel> inputViewModels)
        {
            foreach (InputViewModel inputViewModel in inputViewModels)
            {
                foreach (StateViewModel stateViewModel in inputViewModel.StateViewModels)
                {
                    // A new collection replaces any helpers from an earlier call, so repeated
                    // printing does not add duplicates.
                    stateViewModel.InstructionDisplayHelpers = new Collection<InstructionDisplayHelper>();

                    foreach (InstructionBase instruction in stateViewModel.Instructions)
                    {
                        var collection = new Collection<InstructionBase> { instruction };
                        int index = stateViewModel.Instructions.IndexOf(instruction);

                        if ((index + 1) < stateViewModel.Instructions.Count)
                        {
                            collection.Add(stateViewModel.Instructions[index + 1]);
                        }
                        else
                        {
                            collection.Add(null);
                        }

                        if ((index + 2) < stateViewModel.Instructions.Count)
                        {
                            collection.Add(stateViewModel.Instructions[index + 2]);
                        }
                        else
                        {
                            collection.Add(null);
                        }

                        if ((index + 3) < stateViewModel.Instructions.Count)
                        {
                            collection.Add(stateViewModel.Instructions[index + 3]);
                        }
                        else
                        {
                            collection.Add(null);
                        }

                        var instructionDisplayHelper = _configuration.Controller.GetInstructionDisplayHelper(collection);

                        if (instructionDisplayHelper != null)
                        {
                            stateViewModel.InstructionDisplayHelpers.Add(instructionDisplayHelper);
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Builds an 800-wide document: a bold title followed by one nested list per printable
        /// input. Each entry holds the input's name, then each state's name, then one line per
        /// instruction display text under that state. GetPrintableInputViewModels regenerates the
        /// display texts just before they are read here.
        /// </summary>
        public FlowDocument GetPrintableFlowDocument()
        {
            FlowDocument titleNameFlowDocument = new FlowDocument()
            {
                ColumnWidth = 800,
                PageWidth = 800,
                FontSize = 10,
                FontFamily = new FontFamily("Tahoma"),
                IsOptimalParagraphEnabled = true,
                IsHyphenationEnabled = true,
                PagePadding = new Thickness(50)
            };

            var viewModels = GetPrintableInputViewModels();

            // The lists have no markers and zero margin. Nesting comes only from placing each
            // inner List inside its own ListItem.
            var listContainer = new List() { MarkerStyle = TextMarkerStyle.None, Margin = new Thickness(0) };

            foreach (InputViewModel inputViewModel in viewModels)
            {
                listContainer.ListItems.Add(
                    new ListItem(
                        new Paragraph(
                            new Run(inputViewModel.Name)
                            {
                                FontSize = 14
                            }
                        )
                    ));

                var list1 = new List() { MarkerStyle = TextMarkerStyle.None, Margin = new Thickness(0) };

                foreach (StateViewModel stateViewModel in inputViewModel.StateViewModels)
                {
                    list1.ListItems.Add(new ListItem(
                        new Paragraph(
                            new Run(stateViewModel.Name))
                            ));

                    var list2 = new List() { MarkerStyle = TextMarkerStyle.None, Margin = new Thickness(0) };

                    foreach (InstructionDisplayHelper instructionDisplayHelper in stateViewModel.InstructionDisplayHelpers)
                    {
                        list2.ListItems.Add(
                            new ListItem(
                                new Paragraph(
                                    new Run(instructionDisplayHelper.DisplayText)
                                )
                            )
                        );
                    }

                    // The instruction list gets its own ListItem, so it appears after the state
                    // name item rather than inside that paragraph.
                    var listItem2 = new ListItem();

                    listItem2.Blocks.Add(list2);

                    list1.ListItems.Add(listItem2);
                }

                var listItem1 = new ListItem();

                listItem1.Blocks.Add(list1);

                listContainer.ListItems.Add(listItem1);
            }

            // The title carries DateTime.Now formatted with the current culture, so each printout
            // shows when it was produced.
            string title = string.Format(
                            CultureInfo.CurrentCulture, "Cantrol WC Configuration: {0}", DateTime.Now);

            titleNameFlowDocument.Blocks.Add(new Paragraph(new Run(title) { FontSize = 16, FontWeight = FontWeights.Bold }));

            titleNameFlowDocument.Blocks.Add(listContainer);

            return titleNameFlowDocument;
        }
        /// <summary>
        /// Chooses the inputs to print. Ids 41, 49 and 50 and any slide-switch buffer are excluded,
        /// and an input stays only if at least one of its states has instructions. SelectMany
        /// yields one pair per state, so an input with three non-empty states appears three times
        /// until Distinct reduces it to one. InputFilter is not applied, so inputs hidden on screen
        /// can still be printed.
        /// </summary>
        public Collection<InputViewModel> GetPrintableInputViewModels()
        {
            // ie. InputViewModel
            var printableInputViewModels = new Collection<InputViewModel>(
                InputViewModels
                .Where(inputViewModel => 
                        inputViewModel.PhysicalId != 41
                        && inputViewModel.PhysicalId != 49
                        && inputViewModel.PhysicalId != 50
                        && !_configuration.Controller.IsSlideSwitchBuffer(inputViewModel.PhysicalId)
                        // ie. States
                        ).SelectMany(inputViewModel => inputViewModel.StateViewModels, (inputViewModel, stateViewModel) => new { inputViewModel, stateViewModel })
                        .Where(e => e.stateViewModel.Instructions.Count > 0)
                        .Select(e => e.inputViewModel)
                        .Distinct().ToList());

            // Display text is generated only for the chosen inputs, and the input objects
            // themselves are changed, not copies of them.
            CreateInstructionText(printableInputViewModels);

            return printableInputViewModels;
        }
        /// <summary>
        /// Keeps the gunlock macros paired. If the active input currently holds Gunlock_Insert or
        /// Gunlock_Remove, the input holding Gunlock_Replacement is turned back into a flash
        /// pattern. If it holds Gunlock_Replacement, the input holding Gunlock_Insert, or failing
        /// that Gunlock_Remove, is turned back instead. A lookup result of 255 loads nothing. The
        /// reset goes through LoadNewMacro, so that input's state view models are rebuilt as well.
        /// </summary>
        private void HandleGunlockReplacement()
        {
            var selectedMacro = InputExtensions.GetMacro(ActiveInputViewModel.Input);

            if (selectedMacro == Macro.Gunlock_Insert || selectedMacro == Macro.Gunlock_Remove)
            {
                var gunlockReplacementLocation = _configuration.Controller.GetMacroLocation(Macro.Gunlock_Replacement);

                if (!gunlockReplacementLocation.Equals((byte)255))
                {
                    LoadNewMacro(Macro.Flash_Pattern, gunlockReplacementLocation);
                }
            }
            else if (selectedMacro == Macro.Gunlock_Replacement)
            {
                var gunlockReplacementLocation = _configuration.Controller.GetMacroLocation(Macro.Gunlock_Insert);

                if (gunlockReplacementLocation.Equals((byte)255))
                {
                    gunlockReplacementLocation = _configuration.Controller.GetMacroLocation(Macro.Gunlock_Remove);
                }

                if (!gunlockReplacementLocation.Equals((byte)255))
                {
                    LoadNewMacro(Macro.Flash_Pattern, gunlockReplacementLocation);
                }
            }
        }
        /// <summary>
        /// Creates one view model per controller input in model order and subscribes to each, so
        /// changes of its active state are forwarded. The filtered view is attached before the page
        /// view models are built; their constructors receive this instance and find
        /// _inputViewModels already set, so a read of InputViewModels does not start initialization
        /// again. Input 0 is selected last, which needs the Subpages and CurrentSubpage that
        /// InitializeModelsAndViewModels sets.
        /// </summary>
        private void InitializeInputViewModels()
        {
            _inputViewModels = new ObservableCollection<InputViewModel>();

            foreach (var skInput in _configuration.Controller.Inputs)
            {
                var skInputViewModel = new InputViewModel(this, skInput);
                skInputViewModel.PropertyChanged += inputViewModel_PropertyChanged;

                _inputViewModels.Add(skInputViewModel);
            }

            // GetDefaultView on a new collection returns a new view, so the filter has to be
            // attached every time the collection is replaced.
            InputViewModelsCollectionView = CollectionViewSource.GetDefaultView(_inputViewModels);
            InputViewModelsCollectionView.Filter = InputFilter;

            InitializeModelsAndViewModels();
            ActiveInputChanged((byte)0);
        }
        /// <summary>
        /// Creates the nine child view models, each given this instance, and registers the five
        /// that serve as sub-pages. Setting CurrentSubpage to the Properties entry also shows its
        /// page. CurrentSubpage must be set before any input is selected, because the tab
        /// visibility logic reads its Page.
        /// </summary>
        private void InitializeModelsAndViewModels()
        {
            _propertiesColumnViewModel = new PropertiesColumnViewModel(this);
            _buttonsColumnViewModel = new ButtonsColumnViewModel(this);
            _outputsColumnViewModel = new OutputsColumnViewModel(this);
            _tonesColumnViewModel = new TonesColumnViewModel(this);
            _inputPropertiesViewModel = new InputPropertiesViewModel(this);
            _lightbarViewModel = new LightbarViewModel(this);
            _taDirectionViewModel = new TaDirectionViewModel(this);
            _taFlashViewModel = new TaFlashViewModel(this);
            _accessoriesViewModel = new AccessoriesViewModel(this);

            SubViewModels.Add(_inputPropertiesViewModel);
            SubViewModels.Add(_lightbarViewModel);
            SubViewModels.Add(_taDirectionViewModel);
            SubViewModels.Add(_taFlashViewModel);
            SubViewModels.Add(_accessoriesViewModel);

            CurrentSubpage = Subpages[0];
            SubNavigateCommand.Execute(CurrentSubpage.Page);
        }
        /// <summary>
        /// Wraps each controller output in a view model. Unlike the inputs, no change handler is
        /// attached and the owner is not passed in.
        /// </summary>
        private void InitializeOutputViewModels()
        {
            _outputViewModels = new ObservableCollection<OutputViewModel>();

            foreach (var coreOutput in _configuration.Controller.Outputs)
            {
                var outputViewModel = new OutputViewModel(coreOutput);
                _outputViewModels.Add(outputViewModel);
            }
        }
        /// <summary>
        /// Decides which inputs the filtered view shows. With the expansion option on, an input is
        /// shown only if its id is in that head's list, and a head without a list shows everything.
        /// With the option off, each head first hides its own ranges; then ids 32 to 35 and 51 are
        /// shown, any other id above 22 is hidden, and the rest are shown. On a Large_Three_Button
        /// head, id 19 is hidden by its case, id 20 is shown because it is at most 22, and id 30 is
        /// hidden by the above-22 rule.
        /// </summary>
        private bool InputFilter(object item)
        {
            // A non-InputViewModel item in the collection is hidden rather than causing an error.
            InputViewModel inputViewModel = item as InputViewModel;

            if (inputViewModel == null)
            {
                return false;
            }

            if (_owner.ChooseHardwareViewModel.ExpansionOption)
            {
                switch (_configuration.ControlHeadIdentifier)
                {
                    case ControlHeadIdentifier.Half_Height_Control_Head:
                        return hhsExpansionInputsToInclude.Contains(inputViewModel.PhysicalId);
                    case ControlHeadIdentifier.Large_Single_Button:
                        return largeSingleButtonExpansionInputsToInclude.Contains(inputViewModel.PhysicalId);
                    case ControlHeadIdentifier.Large_Slide_Switch:
                        return largeSlideSwitchExpansionInputsToInclude.Contains(inputViewModel.PhysicalId);
                    case ControlHeadIdentifier.Large_Three_Button:
                        return largeThreeButtonExpansionInputsToInclude.Contains(inputViewModel.PhysicalId);
                    case ControlHeadIdentifier.Six_And_Slide_Switch:
                        return sixAndSlideExpansionInputsToInclude.Contains(inputViewModel.PhysicalId);
                    case ControlHeadIdentifier.Knob_Slide_Switch:
                        return knobSlideSwitchExpansionInputsToInclude.Contains(inputViewModel.PhysicalId);
                    default:
                        return true;
                }
            }
            else
            {
                switch (_configuration.ControlHeadIdentifier)
                {
                    case ControlHeadIdentifier.Half_Height_Control_Head:
                        if (inputViewModel.PhysicalId >= 12 && inputViewModel.PhysicalId <= 22)
                        {
                            return false;
                        }
                        break;
                    case ControlHeadIdentifier.Large_Single_Button:
                        if (inputViewModel.PhysicalId >= 18 && inputViewModel.PhysicalId <= 22)
                        {
                            return false;
                        }
                        break;
                    case ControlHeadIdentifier.Large_Slide_Switch:
                        if (inputViewModel.PhysicalId.Equals((byte)18))
                        {
                            return false;
                        }
                        break;
                    case ControlHeadIdentifier.Large_Three_Button:
                        if (inputViewModel.PhysicalId.Equals((byte)18) ||
                            inputViewModel.PhysicalId.Equals((byte)19))
                        {
                            return false;
                        }
                        break;
                    case ControlHeadIdentifier.Six_And_Slide_Switch:
                        if (inputViewModel.PhysicalId >= 9 && inputViewModel.PhysicalId <= 12)
                        {
                            return false;
                        }
                        if (inputViewModel.PhysicalId >= 14 && inputViewModel.PhysicalId <= 22)
                        {
                            return false;
                        }
                        break;
                    // Knob_Slide_Switch returns true for input 24 here; otherwise the above-22
                    // rule below would hide it.
                    case ControlHeadIdentifier.Knob_Slide_Switch:
                        if (inputViewModel.PhysicalId.Equals((byte)24))
                        {
                            return true;
                        }
                        break;
                }
            }

            // Reached in the non-expansion branch by every input not already decided above,
            // including inputs on heads that have no case.
            if (inputViewModel.PhysicalId.Equals((byte)32))
            {
                return true;
            }

            if (inputViewModel.PhysicalId.Equals((byte)33))
            {
                return true;
            }
            
            if (inputViewModel.PhysicalId.Equals((byte)34))
            {
                return true;
            }

            if (inputViewModel.PhysicalId.Equals((byte)35))
            {
                return true;
            }
            
            if (inputViewModel.PhysicalId.Equals((byte)51))
            {
                return true;
            }

            if(inputViewModel.PhysicalId > 22)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Loads the tab brushes from a resource dictionary given by an absolute pack URI, so the
        /// assembly named in that URI must be loadable. Both traffic-advisor tabs use the
        /// TrafficAdvisor brush. A missing key or a resource that is not a Brush leaves that
        /// subpage's brush null through the as cast. The method assigns _subpages itself as well as
        /// returning it.
        /// </summary>
        private ObservableCollection<Subpage> InitializeNavigationSubpages()
        {
            var dictionary = new ResourceDictionary
                {
                    Source = new Uri(
                        "pack://application:,,,/Alrano.CenCom.Sapphire.UK;component/View/SubNavigationMenuViewResourceDictionary.xaml", UriKind.Absolute)
                };

            _subpages = new ObservableCollection<Subpage>
                            {
                                new Subpage(SubNavigationPage.Properties, "Properties", "Properties", dictionary["Properties"] as Brush),
                                new Subpage(SubNavigationPage.Lightbar, "Lightbar", "Lightbar", dictionary["Lightbar"] as Brush),
                                new Subpage(SubNavigationPage.TaDirection, "TA Direction", "TA Direction", dictionary["TrafficAdvisor"] as Brush),
                                new Subpage(SubNavigationPage.TaFlash, "TA Flash", "TA Flash", dictionary["TrafficAdvisor"] as Brush),
                                new Subpage(SubNavigationPage.Accessories, "Inner Edge", "Inner Edge", dictionary["Accessories"] as Brush)
                            };
            return _subpages;
        }
        /// <summary>
        /// Picks a help keyword in three steps. Input 51 always uses a fixed keyword; otherwise the
        /// keyword comes from the active input's macro. If that is empty, the input's Abbreviation
        /// text is parsed as an Abbreviation enum name and looked up. A name that does not parse
        /// raises ArgumentException, which is caught; ArgumentNullException derives from it, so a
        /// null abbreviation is caught too. Any result that is still empty falls back to the
        /// getting-started keyword.
        /// </summary>
        private void LaunchContextSensitiveHelpCommandExecuted()
        {
            string keyword = string.Empty;

            if (ActiveInputViewModel.PhysicalId.Equals((byte)51))
            {
                keyword = "Load Management";
            }
            else
            {
                keyword = Help.GetContextSensitiveHelpKeyword(ActiveInputViewModel.Input.GetMacro());
            }

            if (string.IsNullOrEmpty(keyword))
            {
                try
                {
                    var macroAbbreviation = (Abbreviation)Enum.Parse(typeof(Abbreviation), ActiveInputViewModel.Abbreviation);
                    keyword = Help.GetContextSensitiveHelpKeyword(macroAbbreviation);
                }
                catch (ArgumentException)
                {
                    keyword = string.Empty;
                }

                if (string.IsNullOrEmpty(keyword))
                {
                    keyword = Strings.GettingStartedContextSensitiveHelpKeyword;
                }
            }

            Help.LaunchContextSensitiveHelp(keyword);
        }
        /// <summary>
        /// Replaces the whole configuration with a stored default, chosen by the control head and
        /// by three flags: the expansion output option, dual-port support, and, for dual-port
        /// devices, the dual-port traffic advisor. That gives six resources per head, one for each
        /// combination. A head not listed assembles nothing, but the build below still runs.
        /// Afterwards lighthead and input view models are recreated, and the previously active
        /// physical id is selected again in the new collection.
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

            // Taken before reassembly because the input view models are replaced. It also requires
            // an input to be active, since the property is read here without a null check.
            var activeInputId = ActiveInputViewModel.PhysicalId;

            if (_configuration.ExpansionOutputOption)
            {
                if (!deviceInfo.DualPortSupport)
                {
                    switch (_configuration.ControlHeadIdentifier)
                    {
                        case (ControlHeadIdentifier.Half_Height_Control_Head):
                            _configuration.AssembleDefaultSystem(Resources.Hhs_YesLegacy_YesExpansion_YesTA);
                            break;
                        case (ControlHeadIdentifier.Large_Single_Button):
                            _configuration.AssembleDefaultSystem(Resources.LargeSingleButton_YesLegacy_YesExpansion_YesTA);
                            break;
                        case (ControlHeadIdentifier.Large_Slide_Switch):
                            _configuration.AssembleDefaultSystem(Resources.LargeSlideSwitch_YesLegacy_YesExpansion_YesTA);
                            break;
                        case (ControlHeadIdentifier.Large_Three_Button):
                            _configuration.AssembleDefaultSystem(Resources.LargeThreeButton_YesLegacy_YesExpansion_YesTA);
                            break;
                        case (ControlHeadIdentifier.Six_And_Slide_Switch):
                            _configuration.AssembleDefaultSystem(Resources.SixAndSlide_YesLegacy_YesExpansion_YesTA);
                            break;
                        case (ControlHeadIdentifier.Knob_Slide_Switch):
                            _configuration.AssembleDefaultSystem(Resources.KnobSlideSwitch_YesLegacy_YesExpansion_YesTA);
                            break;
                    }
                }
                else
                {
                    if (deviceInfo.DualPortTrafficAdvisor)
                    {
                        switch (_configuration.ControlHeadIdentifier)
                        {
                            case (ControlHeadIdentifier.Half_Height_Control_Head):
                                _configuration.AssembleDefaultSystem(Resources.Hhs_YesSolo_YesExpansion_FullTA);
                                break;
                            case (ControlHeadIdentifier.Large_Single_Button):
                                _configuration.AssembleDefaultSystem(Resources.LargeSingleButton_YesSolo_YesExpansion_FullTA);
                                break;
                            case (ControlHeadIdentifier.Large_Slide_Switch):
                                _configuration.AssembleDefaultSystem(Resources.LargeSlideSwitch_YesSolo_YesExpansion_FullTA);
                                break;
                            case (ControlHeadIdentifier.Large_Three_Button):
                                _configuration.AssembleDefaultSystem(Resources.LargeThreeButton_YesSolo_YesExpansion_FullTA);
                                break;
                            case (ControlHeadIdentifier.Six_And_Slide_Switch):
                                _configuration.AssembleDefaultSystem(Resources.SixAndSlide_YesSolo_YesExpansion_FullTA);
                                break;
                            case (ControlHeadIdentifier.Knob_Slide_Switch):
                                _configuration.AssembleDefaultSystem(Resources.KnobSlideSwitch_YesSolo_YesExpansion_FullTA);
                                break;
                        }
                    }
                    else
                    {
                        switch (_configuration.ControlHeadIdentifier)
                        {
                            case (ControlHeadIdentifier.Half_Height_Control_Head):
                                _configuration.AssembleDefaultSystem(Resources.Hhs_YesSolo_YesExpansion_DuoTA);
                                break;
                            case (ControlHeadIdentifier.Large_Single_Button):
                                _configuration.AssembleDefaultSystem(Resources.LargeSingleButton_YesSolo_YesExpansion_DuoTA);
                                break;
                            case (ControlHeadIdentifier.Large_Slide_Switch):
                                _configuration.AssembleDefaultSystem(Resources.LargeSlideSwitch_YesSolo_YesExpansion_DuoTA);
                                break;
                            case (ControlHeadIdentifier.Large_Three_Button):
                                _configuration.AssembleDefaultSystem(Resources.LargeThreeButton_YesSolo_YesExpansion_DuoTA);
                                break;
                            case (ControlHeadIdentifier.Six_And_Slide_Switch):
                                _configuration.AssembleDefaultSystem(Resources.SixAndSlide_YesSolo_YesExpansion_DuoTA);
                                break;
                            case (ControlHeadIdentifier.Knob_Slide_Switch):
                                _configuration.AssembleDefaultSystem(Resources.KnobSlideSwitch_YesSolo_YesExpansion_DuoTA);
                                break;
                        }
                    }
                }
            }
            else
            {
                if (!deviceInfo.DualPortSupport)
                {
                    switch (_configuration.ControlHeadIdentifier)
                    {
                        case (ControlHeadIdentifier.Half_Height_Control_Head):
                            _configuration.AssembleDefaultSystem(Resources.Hhs_YesLegacy_NoExpansion_YesTA);
                            break;
                        case (ControlHeadIdentifier.Large_Single_Button):
                            _configuration.AssembleDefaultSystem(Resources.LargeSingleButton_YesLegacy_NoExpansion_YesTA);
                            break;
                        case (ControlHeadIdentifier.Large_Slide_Switch):
                            _configuration.AssembleDefaultSystem(Resources.LargeSlideSwitch_YesLegacy_NoExpansion_YesTA);
                            break;
                        case (ControlHeadIdentifier.Large_Three_Button):
                            _configuration.AssembleDefaultSystem(Resources.LargeThreeButton_YesLegacy_NoExpansion_YesTA);
                            break;
                        case (ControlHeadIdentifier.Six_And_Slide_Switch):
                            _configuration.AssembleDefaultSystem(Resources.SixAndSlide_YesLegacy_NoExpansion_YesTA);
                            break;
                        case (ControlHeadIdentifier.Knob_Slide_Switch):
                            _configuration.AssembleDefaultSystem(Resources.KnobSlideSwitch_YesLegacy_NoExpansion_YesTA);
                            break;
                    }
                }
                else
                {
                    if (deviceInfo.DualPortTrafficAdvisor)
                    {
                        switch (_configuration.ControlHeadIdentifier)
                        {
                            case (ControlHeadIdentifier.Half_Height_Control_Head):
                                _configuration.AssembleDefaultSystem(Resources.Hhs_YesSolo_NoExpansion_FullTA);
                                break;
                            case (ControlHeadIdentifier.Large_Single_Button):
                                _configuration.AssembleDefaultSystem(Resources.LargeSingleButton_YesSolo_NoExpansion_FullTA);
                                break;
                            case (ControlHeadIdentifier.Large_Slide_Switch):
                                _configuration.AssembleDefaultSystem(Resources.LargeSlideSwitch_YesSolo_NoExpansion_FullTA);
                                break;
                            case (ControlHeadIdentifier.Large_Three_Button):
                                _configuration.AssembleDefaultSystem(Resources.LargeThreeButton_YesSolo_NoExpansion_FullTA);
                                break;
                            case (ControlHeadIdentifier.Six_And_Slide_Switch):
                                _configuration.AssembleDefaultSystem(Resources.SixAndSlide_YesSolo_NoExpansion_FullTA);
                                break;
                            case (ControlHeadIdentifier.Knob_Slide_Switch):
                                _configuration.AssembleDefaultSystem(Resources.KnobSlideSwitch_YesSolo_NoExpansion_FullTA);
                                break;
                        }
                    }
                    else
                    {
                        switch (_configuration.ControlHeadIdentifier)
                        {
                            case (ControlHeadIdentifier.Half_Height_Control_Head):
                                _configuration.AssembleDefaultSystem(Resources.Hhs_YesSolo_NoExpansion_DuoTA);
                                break;
                            case (ControlHeadIdentifier.Large_Single_Button):
                                _configuration.AssembleDefaultSystem(Resources.LargeSingleButton_YesSolo_NoExpansion_DuoTA);
                                break;
                            case (ControlHeadIdentifier.Large_Slide_Switch):
                                _configuration.AssembleDefaultSystem(Resources.LargeSlideSwitch_YesSolo_NoExpansion_DuoTA);
                                break;
                            case (ControlHeadIdentifier.Large_Three_Button):
                                _configuration.AssembleDefaultSystem(Resources.LargeThreeButton_YesSolo_NoExpansion_DuoTA);
                                break;
                            case (ControlHeadIdentifier.Six_And_Slide_Switch):
                                _configuration.AssembleDefaultSystem(Resources.SixAndSlide_YesSolo_NoExpansion_DuoTA);
                                break;
                            case (ControlHeadIdentifier.Knob_Slide_Switch):
                                _configuration.AssembleDefaultSystem(Resources.KnobSlideSwitch_YesSolo_NoExpansion_DuoTA);
                                break;
                        }
                    }
                }
            }

            // Builds the controller with little-endian byte order before the view models are
            // recreated from it.
            _configuration.Controller.Build(ByteOrder.LittleEndian, true, false);

            // Lighthead view models are rebuilt first, then the input view models replace the
            // previous ones. The page and column view models stay as they are.
            LightbarViewModel.InitializeLightheadViewModels();
            UpdateViewModelCollections();

            // If no input has the remembered id, FirstOrDefault returns null, the setter ignores
            // it, and the field keeps the old object. If an input is found, it is a different
            // object from the old one, so the setter runs fully and checks it.
            ActiveInputViewModel = InputViewModels.FirstOrDefault(inputViewModel => inputViewModel.PhysicalId == activeInputId);
            OnPropertyChanged("ActiveInputViewModel");
        }
        /// <summary>
        /// Writes one macro into the controller input at location. Most cases also adjust related
        /// inputs: the tone entries of input 23, the keep-alive chain in input 44, or the run-lock,
        /// switched-output, manual and traffic-advisor instructions. Each case that reaches the end
        /// rebuilds the state view models of location; a macro with no case loads nothing but still
        /// gets that rebuild. The traffic-advisor cases return early and skip the rebuild when
        /// their view model is null or no rear pattern is found.
        /// </summary>
        private void LoadNewMacro(Macro macro, byte location)
        {
            // Locations that are not given keep-alive references when they are reset to
            // Flash_Pattern here.
            var KeepaliveAndKeepaliveShutdownExceptions = new byte[] { 32, 33, 34, 35, 51, 16, 17, 20, 21, 22 };

            switch (macro)
            {
                case (Macro.Air_Horn):
                    _configuration.Controller.LoadAirHorn(location);
                    break;
                case (Macro.Aux_One):
                    _configuration.Controller.LoadAuxOne(location);
                    break;
                case (Macro.Aux_Two):
                    _configuration.Controller.LoadAuxTwo(location);
                    break;
                case (Macro.Flash_Pattern):
                    _configuration.Controller.LoadDefault(location);

                    // Any other location gets keep-alive references plus an IfNot(location, 0) and
                    // terminator pair at the top of input 44's state 1. Because both are inserted
                    // at index 0, the IfNot ends up first.
                    if (!KeepaliveAndKeepaliveShutdownExceptions.Contains(location))
                    {
                        _configuration.Controller.LoadKeepAliveAndKeepAliveShutdownReferences(location);

                        _configuration.Controller.Inputs[44].States[1].Instructions.Insert(0, new TerminatorInstruction());
                        _configuration.Controller.Inputs[44].States[1].Instructions.Insert(0, new IfNotInstruction(location, (byte)0));
                    }

                    break;
                case (Macro.Footbrake):
                    _configuration.Controller.LoadFootbrake(location);
                    break;
                case (Macro.Gunlock):
                    _configuration.Controller.LoadGunlock(location);
                    break;
                case(Macro.Gunlock_Insert):
                    {
                        _configuration.Controller.LoadGunlockArm(location);

                        // After arming the location, the press-arm step goes to a fixed physical
                        // id for each head: 11 for the half-height head, 17 for the three large
                        // heads and 4 for the six-and-slide head. Other heads, such as the knob
                        // heads, get no press step.
                        switch(_configuration.ControlHeadIdentifier)
                        {
                            case (ControlHeadIdentifier.Half_Height_Control_Head):
                                _configuration.Controller.LoadGunlockPressArm((byte)11);
                                break;
                            case (ControlHeadIdentifier.Large_Single_Button):
                            case (ControlHeadIdentifier.Large_Three_Button):
                            case (ControlHeadIdentifier.Large_Slide_Switch):
                                _configuration.Controller.LoadGunlockPressArm((byte)17);
                                break;
                            case (ControlHeadIdentifier.Six_And_Slide_Switch):
                                _configuration.Controller.LoadGunlockPressArm((byte)4);
                                break;
                        }

                        break;
                    }
                case (Macro.Gunlock_Remove):
                    {
                        _configuration.Controller.LoadGunlockHold(location);

                        // Uses the same head-to-id mapping as Gunlock_Insert, with the hold
                        // variants of both loads.
                        switch (_configuration.ControlHeadIdentifier)
                        {
                            case (ControlHeadIdentifier.Half_Height_Control_Head):
                                _configuration.Controller.LoadGunlockPressHold((byte)11);
                                break;
                            case (ControlHeadIdentifier.Large_Single_Button):
                            case (ControlHeadIdentifier.Large_Three_Button):
                            case (ControlHeadIdentifier.Large_Slide_Switch):
                                _configuration.Controller.LoadGunlockPressHold((byte)17);
                                break;
                            case (ControlHeadIdentifier.Six_And_Slide_Switch):
                                _configuration.Controller.LoadGunlockPressHold((byte)4);
                                break;
                        }

                        break;
                    }
                case (Macro.Hand_Brake):
                    {
                        // The Run_Lock location is found before the handbrake is loaded. When one
                        // exists, its run-lock macro is loaded again after the handbrake. Only the
                        // state view models of location are rebuilt at the end, not those of the
                        // run-lock input.
                        var runlockLocation = _configuration.Controller.GetMacroLocation(Macro.Run_Lock);
                        _configuration.Controller.LoadHandbrake(location);

                        if (!runlockLocation.Equals((byte)255))
                        {
                            _configuration.Controller.LoadRunLock(runlockLocation);
                        }

                        break;
                    }
                case (Macro.Hands_Free):
                    {
                        _configuration.Controller.LoadHandsFree(location);


                        // handsFreeLocation holds the location of the Switched_Output macro. When
                        // that input exists, a Set instruction is appended to the end of its state
                        // 1.
                        var handsFreeLocation = _configuration.Controller.GetMacroLocation(Macro.Switched_Output);

                        if (!handsFreeLocation.Equals((byte)255))
                        {
                            _configuration.Controller.Inputs[handsFreeLocation].States[1].Instructions.Add(new SetInstruction(0x0B, 0x17, 0x00));
                        }

                        // When a Manual input exists, an If that tests this location is appended
                        // to its state 1 and followed by an Activate, so the Activate comes after
                        // the condition.
                        var flasherLocation = _configuration.Controller.GetMacroLocation(Macro.Manual);
                        if (!flasherLocation.Equals((byte)255))
                        {
                            _configuration.Controller.Inputs[flasherLocation].States[1].Instructions.Add(new IfInstruction(location, (byte)0x01, 0x0B));
                            _configuration.Controller.Inputs[flasherLocation].States[1].Instructions.Add(new ActivateInstruction(0x0B, 0x17));
                        }

                        break;
                    }
                case (Macro.Horn_Ring):
                    _configuration.Controller.LoadHornRing(location);
                    break;
                case (Macro.Remote_Input_1):
                    _configuration.Controller.LoadRemoteInput1(location);
                    break;
                case (Macro.Remote_Input_2):
                    _configuration.Controller.LoadRemoteInput2(location);
                    break;
                case (Macro.Remote_Input_5):
                    _configuration.Controller.LoadRemoteInput5(location);
                    break;
                case (Macro.Remote_Input_6):
                    _configuration.Controller.LoadRemoteInput6(location);
                    break;
                case (Macro.Remote_Input_7):
                    _configuration.Controller.LoadRemoteInput7(location);
                    break;
                case (Macro.Remote_Input_8):
                    _configuration.Controller.LoadRemoteInput8(location);
                    break;
                case (Macro.Remote_Input_9):
                    _configuration.Controller.LoadRemoteInput9(location);
                    break;
                case (Macro.Remote_Input_10):
                    _configuration.Controller.LoadRemoteInput10(location);
                    break;
                case (Macro.Low_Power):
                    _configuration.Controller.LoadLowPower(location);
                    break;
                case (Macro.Manual):
                    _configuration.Controller.LoadManual(location);
                    break;
                case (Macro.Radio):
                    _configuration.Controller.LoadRadio(location);
                    break;
                case (Macro.Run_Lock):
                    _configuration.Controller.LoadRunLock(location);
                    // Besides the usual rebuild of location at the end, input 42's state view
                    // models are rebuilt here as well.
                    RefereshReferencesAfterClearingStateCollection(42);
                    break;
                case (Macro.Park_Kill):
                    // The knob slide switch head uses its own park-kill off instructions instead
                    // of the general park-kill load.
                    if (_configuration.ControlHeadIdentifier.Equals(ControlHeadIdentifier.Knob_Slide_Switch))
                    {
                        _configuration.Controller.LoadKnobSlideSwitchParkKillOffInstructions(location);
                    }
                    else
                    {
                        _configuration.Controller.LoadParkKill(location);
                    }
                    break;
                case (Macro.Standby):
                    _configuration.Controller.LoadStandby(location);
                    break;
                case (Macro.T1):
                    _configuration.Controller.LoadT1(location);
                    // The tone of state 3 on input 23 is updated only when that input has exactly
                    // four states. With fewer states, index 3 would not exist.
                    if (_configuration.Controller.Inputs[23].States.Count == 4)
                    {
                        _configuration.Controller.Inputs[23].States[3].UpdateToneInstruction((byte)10);
                    }
                    break;
                case (Macro.T2):
                    _configuration.Controller.LoadT2(location);
                    if (_configuration.Controller.Inputs[23].States.Count == 4)
                    {
                        _configuration.Controller.Inputs[23].States[3].UpdateToneInstruction((byte)10);
                    }
                    break;
                case (Macro.T3):
                    _configuration.Controller.LoadT3(location);
                    if (_configuration.Controller.Inputs[23].States.Count == 4)
                    {
                        _configuration.Controller.Inputs[23].States[3].UpdateToneInstruction((byte)10);
                    }

                    // Unlike T1 and T2, T3 gives its location keep-alive references and the
                    // IfNot/terminator pair at the top of input 44's state 1, whatever the
                    // location.
                    _configuration.Controller.LoadKeepAliveAndKeepAliveShutdownReferences(location);

                    _configuration.Controller.Inputs[44].States[1].Instructions.Insert(0, new TerminatorInstruction());
                    _configuration.Controller.Inputs[44].States[1].Instructions.Insert(0, new IfNotInstruction(location, (byte)0));
                    break;
                case (Macro.TADirection):
                    _configuration.Controller.LoadTaDirection(location);
                    // On legacy or duo bars, the off pattern is enabled before the rear
                    // instructions are added, and the non-TA off pattern is updated after them.
                    // Two-wire mode is switched off at the end of the case.
                    if (this.LightbarViewModel.IsLegacyOrDuoBar())
                    {
                        this.TaDirectionViewModel.ApplyOffPattern = true;
                    }

                    if (this.TaDirectionViewModel == null)
                    { return; }

                    var msTaRearPattern = this.TaDirectionViewModel.RetrieveArmRearTAPattern();

                    // A null rear pattern returns from the whole method, so the state view models
                    // of location are not rebuilt for this call.
                    if (msTaRearPattern == null)
                    { return; }

                    this.TaDirectionViewModel.AddRearTAInstructions(location, msTaRearPattern, true, false);
                    
                    if (this.LightbarViewModel.IsLegacyOrDuoBar())
                    {
                        this.TaDirectionViewModel.UpdateNonTaOffPattern(true);
                    }
                    this.TaDirectionViewModel.TwoWireEnabled = false;

                    break;
                case (Macro.Motion_Switch_Left):

                    this._configuration.Controller.LoadKnobSlideSwitchTaDirectionLeft(location);

                    if (this.TaDirectionViewModel == null)
                    { return; }

                    // msTaRearPattern was declared in the TADirection section. All sections of a
                    // switch share one scope, so it is reused here without a new declaration.
                    msTaRearPattern = this.TaDirectionViewModel.RetrieveArmRearTAPattern();

                    if (msTaRearPattern == null)
                    { return; }

                    this.TaDirectionViewModel.AddTaDirectionLeft(location, msTaRearPattern, TALocation.Rear);
                    
                    break;
                case (Macro.Motion_Switch_Right):

                    this._configuration.Controller.LoadKnobSlideSwitchTaDirectionRight(location);

                    if (this.TaDirectionViewModel == null)
                    { return; }

                    msTaRearPattern = this.TaDirectionViewModel.RetrieveArmRearTAPattern();

                    if (msTaRearPattern == null)
                    { return; }

                    this.TaDirectionViewModel.AddTaDirectionRight(location, msTaRearPattern, TALocation.Rear);
                    
                    break;
                case (Macro.TAFlash):
                    _configuration.Controller.LoadTaFlash(location);
                    
                    // Rear TA instructions are updated first. The front is enabled only when the
                    // lightbar has a front traffic advisor, but AddFrontTAInstructions is called
                    // either way.
                    if (this.TaFlashViewModel == null)
                    { return; }
                    
                    this.TaFlashViewModel.UpdateRearTAInstructions(location, false);

                    if (_configuration.Controller.Lightbar.HasFrontTrafficAdvisor)
                    {
                        this.TaFlashViewModel.EnableFront = true;
                    }

                    this.TaFlashViewModel.AddFrontTAInstructions();

                    break;
                case (Macro.Wail):
                    _configuration.Controller.LoadWail(location);
                    // Wail sets the tone of input 23's state 1 to 11, and Yelp sets state 2 to 12.
                    // Neither checks the state count the way the T1 to T3 cases do.
                    _configuration.Controller.Inputs[23].States[1].UpdateToneInstruction((byte)11);
                    break;
                case (Macro.Yelp):
                    _configuration.Controller.LoadYelp(location);
                    _configuration.Controller.Inputs[23].States[2].UpdateToneInstruction((byte)12);
                    break;
            }

            RefereshReferencesAfterClearingStateCollection(location);
        }
        public void RefreshCollectionViewsAfterLightbarImport()
        {
            // Runs InputFilter and the buttons column's filter again over the existing view
            // models, then raises the notice for ActiveInputViewModel so bindings on it update.
            InputViewModelsCollectionView.Refresh();

            this.ButtonsColumnViewModel.InputsCollectionView.Refresh();

            this.OnPropertyChanged("ActiveInputViewModel");
        }
        /// <summary>
        /// Discards and rebuilds one input's state view models from its model states, in order. The
        /// active state becomes state 0 for input 51 and state 1 for any other input. An input
        /// therefore needs at least two states, or one for input 51, or the index throws
        /// ArgumentOutOfRangeException. An input with three states gets three new StateViewModels,
        /// and the second is made active.
        /// </summary>
        private void RefereshReferencesAfterClearingStateCollection(byte physicalId)
        {
            InputViewModels[physicalId].StateViewModels.Clear();

            for (int i = 0; i < _configuration.Controller.Inputs[physicalId].States.Count; i++)
            {
                InputViewModels[physicalId].StateViewModels.Add(new StateViewModel(_configuration.Controller.Inputs[physicalId].States[i]));
            }

            InputViewModels[physicalId].ActiveStateViewModel = (InputViewModels[physicalId].PhysicalId.Equals((byte)51)) ? InputViewModels[physicalId].StateViewModels[0] : InputViewModels[physicalId].StateViewModels[1];
        }

        private void ShowInstructionsCommandExecuted()
        {
            // Opens the instructions window modally over the main window. The call blocks until
            // the window closes, and the view model it creates is given this instance.
            var instructionsWindow = new InstructionsWindow();
            var instructionsViewModel = new InstructionsViewModel(this);
            instructionsWindow.Owner = Application.Current.MainWindow;
            instructionsWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            instructionsWindow.DataContext = instructionsViewModel;
            instructionsWindow.ShowDialog();
        }
        /// <summary>
        /// Moves the current item of the default view over SubViewModels to the page and reads it
        /// back, so CurrentSubViewModel and any control bound to that view agree. A null view
        /// model, as happens before the pages are built, returns with no change.
        /// </summary>
        private void ShowSubView(ViewModelBase viewModel)
        {
            if (viewModel == null)
            {
                return;
            }

            var collectionView = CollectionViewSource.GetDefaultView(SubViewModels);

            if (collectionView != null)
            {
                collectionView.MoveCurrentTo(viewModel);
                CurrentSubViewModel = collectionView.CurrentItem as ViewModelBase;
            }
        }
        /// <summary>
        /// Maps each page value to its view model; a value without a case does nothing. A parameter
        /// that is not a SubNavigationPage throws ArgumentException.
        /// </summary>
        private void SubNavigateCommandExecuted(object param)
        {
            if (!(param is SubNavigationPage))
            {
                throw new ArgumentException(Strings.NavigationPageParameter);
            }

            var navigationPage = (SubNavigationPage)param;

            switch (navigationPage)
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
            }
        }
        private void SystemSettingsCommandExecuted()
        {
            // Modal, like the instructions window. Its view model is disposed once ShowDialog
            // returns.
            var systemSettingsWindow = new SystemSettingsWindow();
            var systemSettingsViewModel = new SystemSettingsViewModel(this);
            systemSettingsWindow.Owner = Application.Current.MainWindow;
            systemSettingsWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            systemSettingsWindow.DataContext = systemSettingsViewModel;
            systemSettingsWindow.ShowDialog();
            systemSettingsViewModel.Dispose();
        }
        #region UpdateViewModels
        /// <summary>
        /// Sets the controller flag without calling ProgrammingHelper, unlike the
        /// BuildLightbarPhotocellInstructions setter. It then reloads the given input's state view
        /// models from that input's current model states.
        /// </summary>
        internal void UpdateBuildLightbarPhotocellInstructionsProperty(byte physicalId, bool value)
        {
            _configuration.Controller.BuildLightbarPhotocellInstructions = value;

            RefereshReferencesAfterClearingStateCollection(physicalId);

            this.OnPropertyChanged("BuildLightbarPhotocellInstructions");
        }
        public void UpdatePhotocellVisibility()
        {
            OnPropertyChanged("PhotocellInputVisibility");
        }
        /// <summary>
        /// Shows at most one of the Lightbar, TA Direction and TA Flash tabs, chosen by the active
        /// input's macro. TADirection and the two motion-switch macros show TA Direction, TAFlash
        /// shows TA Flash, and anything else shows Lightbar. If the current page is one of the
        /// hidden tabs, the page switches to the visible one first. The Properties and Accessories
        /// tabs are not changed. Subpages must already be built and CurrentSubpage must be set.
        /// </summary>
        private void UpdateSubNavigationMenuTabVisibilities()
        {
            // Guards the positional indexing below, where entries 1 to 3 must be Lightbar,
            // TaDirection and TaFlash in that order.
            if (_subpages.Count != 5)
            {
                throw new ArgumentException(Strings.SubpageCountErrorMessage);
            }

            var selectedMacro = InputExtensions.GetMacro(ActiveInputViewModel.Input);

            if (selectedMacro == Macro.TADirection || selectedMacro == Macro.Motion_Switch_Left || selectedMacro == Macro.Motion_Switch_Right)
            {
                if (CurrentSubpage.Page == SubNavigationPage.Lightbar || CurrentSubpage.Page == SubNavigationPage.TaFlash)
                {
                    // Assigning CurrentSubpage already navigates to the page, so the Execute that
                    // follows shows the same page again.
                    CurrentSubpage = Subpages[2];
                    SubNavigateCommand.Execute(SubNavigationPage.TaDirection);
                }

                _subpages[1].Visibility = Visibility.Collapsed;
                _subpages[2].Visibility = Visibility.Visible;
                _subpages[3].Visibility = Visibility.Collapsed;
            }
            else if (selectedMacro == Macro.TAFlash)
            {
                if (CurrentSubpage.Page == SubNavigationPage.Lightbar || CurrentSubpage.Page == SubNavigationPage.TaDirection)
                {
                    CurrentSubpage = Subpages[3];
                    SubNavigateCommand.Execute(SubNavigationPage.TaFlash);
                }

                _subpages[1].Visibility = Visibility.Collapsed;
                _subpages[2].Visibility = Visibility.Collapsed;
                _subpages[3].Visibility = Visibility.Visible;
            }
            else
            {
                if (CurrentSubpage.Page == SubNavigationPage.TaDirection || CurrentSubpage.Page == SubNavigationPage.TaFlash)
                {
                    CurrentSubpage = Subpages[1];
                    SubNavigateCommand.Execute(SubNavigationPage.Lightbar);
                }

                _subpages[1].Visibility = Visibility.Visible;
                _subpages[2].Visibility = Visibility.Collapsed;
                _subpages[3].Visibility = Visibility.Collapsed;
            }
        }
        /// <summary>
        /// Replaces the input view models with new ones over the current controller inputs and
        /// attaches a new filtered view. It raises notices for the collection, the view and
        /// ActiveInputViewModel before refreshing. The page view models are kept, and
        /// _activeInputViewModel still refers to an object from the previous collection until a
        /// caller selects again, as LoadDefaultLegacyConfiguration does.
        /// </summary>
        internal void UpdateViewModelCollections()
        {
            _inputViewModels = new ObservableCollection<InputViewModel>();

            foreach (var skInput in _configuration.Controller.Inputs)
            {
                var skInputViewModel = new InputViewModel(this, skInput);
                skInputViewModel.PropertyChanged += inputViewModel_PropertyChanged;

                _inputViewModels.Add(skInputViewModel);
            }

            InputViewModelsCollectionView = CollectionViewSource.GetDefaultView(_inputViewModels);
            InputViewModelsCollectionView.Filter = InputFilter;

            OnPropertyChanged("InputViewModels");
            OnPropertyChanged("ActiveInputViewModel");
            OnPropertyChanged("InputViewModelsCollectionView");

            InputViewModelsCollectionView.Refresh();
        }
        #endregion


        #endregion

        #region EVENTS
        /// <summary>
        /// Runs after the configuration assembles a system. It passes the new product id to the
        /// owner's communication object, rebuilds the input, page and output view models and the
        /// lightheads, and clears any wait cursor.
        /// </summary>
        private void CenComConfiguration_SystemAssembledEvent(object sender, EventArgs e)
        {
            _owner.AsynchronousCommunication.ProductId = Configuration.Controller.ProductId;

            // Cleared first, so that when InitializeInputViewModels selects input 0 the setter
            // does not uncheck, in the new collection, the entry at the old input's id.
            _activeInputViewModel = null;
            InitializeInputViewModels();
            InitializeOutputViewModels();
            LightbarViewModel.InitializeLightheadViewModels();
            // ControlHeadIdentifier is read from the configuration, and the new system may use a
            // different head, so bound controls are told to read it again.
            OnPropertyChanged("ControlHeadIdentifier");

            Mouse.OverrideCursor = null;
        }
        /// <summary>
        /// Forwards a change of ActiveStateViewModel on any input as a change of
        /// ActiveInputViewModel, so bindings through that property read the state again. Other
        /// property names are ignored.
        /// </summary>
        private void inputViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "ActiveStateViewModel")
            {
                OnPropertyChanged("ActiveInputViewModel");
            }
        }
        #endregion

        #region IDisposable
        /// <summary>
        /// Runs its cleanup once. It detaches from the static assembly event, detaches and disposes
        /// every input view model and drops the collection, then disposes each page and column view
        /// model that was created. With disposing false, only the flag is set. The base Dispose is
        /// called on every call, including repeated ones.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (!_disposed)
            {
                if (disposing)
                {
                    CenComConfiguration.SystemAssembledEvent -= CenComConfiguration_SystemAssembledEvent;

                    if (_inputViewModels != null)
                    {
                        foreach (InputViewModel inputViewModel in _inputViewModels)
                        {
                            // The handler is removed before disposing each input, so nothing from
                            // that input reaches this instance during or after its disposal.
                            inputViewModel.PropertyChanged -= inputViewModel_PropertyChanged;
                            inputViewModel.Dispose();
                        }

                        _inputViewModels = null;
                    }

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
        #endregion
    }
}
