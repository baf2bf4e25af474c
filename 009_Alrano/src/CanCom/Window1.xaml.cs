/*
 * Drives the main window of a vehicle-equipment configuration editor. The constructor checks
 * registration and EULA acceptance, applies the saved theme, sizes the window, wires command
 * bindings, and subscribes to static events on CoreController, CoreControlHead and several pages.
 * Those static events assign CurrentController and CurrentControlHead whenever a configuration is
 * created, opened, restored or extracted from a device. Handlers then move through the selection
 * and configuration pages via PageNavigator, enlarging and shrinking the hardware thumbnails, and
 * track the edited input in ActiveInput, where PhysicalId 255 marks that nothing is chosen yet.
 * File save and open, device transfer and extract, printing and deployment updates all work on the
 * same current controller and control head. Dispose must detach the static subscriptions that the
 * constructor attached.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Deployment.Application;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Printing;
using System.Reflection;
using System.Security;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;
using Microsoft.Win32;
using Alrano.CanCom.AmplifierIOModule;
using Alrano.CanCom.Constraint;
using Alrano.CanCom.ControlHead;
using Alrano.CanCom.Input;
using Alrano.CanCom.License;
using Alrano.CanCom.Lightbar;
using Alrano.CanCom.Output;
using Alrano.CanCom.Siren;
using Alrano.CanCom.Splash;
using Alrano.CanCom.State;
using Alrano.CanCom.TrafficAdvisor;
using Alrano.Infrastructure;
using Alrano.CanCom.Properties;
using Alrano.Software.Activation;
using Alrano.Utilities;
using Alrano.Utilities.Enums;
using Alrano.Utilities.USB;
using Alrano.WPF.Themes;

namespace Alrano.CanCom
{
    /// <summary>
    /// Interaction logic for Window1.xaml
    /// </summary>
    public partial class Window1 : Window, INotifyPropertyChanged, IDisposable
    {
        #region Registration

        /// <summary>
        /// View model for software activation. The constructor creates it, and the constructor,
        /// Window_Loaded and the register radio button read IsRegistered to show the registration
        /// dialog or shut the application down.
        /// </summary>
        internal SoftwareActivationViewModel ActivationItem
        {
            get { return (SoftwareActivationViewModel)GetValue(ActivationItemProperty); }
            set { SetValue(ActivationItemProperty, value); }
        }

        /// <summary>
        /// Registered with Window1 as owner and no metadata, so its default is null until the
        /// constructor assigns it.
        /// </summary>
        public static readonly DependencyProperty ActivationItemProperty =
            DependencyProperty.Register("ActivationItem", typeof(SoftwareActivationViewModel), typeof(Window1));
        
        #endregion
        
        #region Constraint

        /// <summary>
        /// The item whose constraints are being edited. The simulator window binds to it two-way
        /// and the constraints window binds one-way. Selecting an input or changing state resets it
        /// to null. Find-references falls back to it when no output or lightbar item is selected.
        /// </summary>
        public IConstrained ActiveConstrainedItem
        {
            get { return (IConstrained)GetValue(ActiveConstrainedItemProperty); }
            set { SetValue(ActiveConstrainedItemProperty, value); }
        }

        public static readonly DependencyProperty ActiveConstrainedItemProperty =
            DependencyProperty.Register("ActiveConstrainedItem", typeof(IConstrained), typeof(Window1));

        #endregion

        #region Input

        /// <summary>
        /// The input being edited. Its PhysicalId is the signal several handlers test: 255 means no
        /// hardware input has been picked yet, and 55 is the input index the lightbar handlers
        /// treat specially.
        /// </summary>
        public CoreInput ActiveInput
        {
            get { return (CoreInput)GetValue(ActiveInputProperty); }
            set { SetValue(ActiveInputProperty, value); }
        }

        /// <summary>
        /// Registered as an inheriting attached property with a CoreInput default. WPF builds that
        /// default once, when the field initializes, and every object that has not set its own
        /// value shares it. The output simulator binds to this property on the window.
        /// </summary>
        public static readonly DependencyProperty ActiveInputProperty =
            DependencyProperty.RegisterAttached("ActiveInput", typeof(CoreInput), typeof(DependencyObject),
                new FrameworkPropertyMetadata(new CoreInput(), FrameworkPropertyMetadataOptions.Inherits));

        #endregion
        
        #region File

        /// <summary>
        /// Short name of the open file. Null means the configuration has never been saved or opened
        /// from disk. HandleFileNewOpenCloseOperations and PromptUserToSave choose their save path
        /// from that null check.
        /// </summary>
        public string ActiveFileName
        {
            get { return (string)GetValue(ActiveFileNameProperty); }
            set { SetValue(ActiveFileNameProperty, value); }
        }

        public static readonly DependencyProperty ActiveFileNameProperty =
            DependencyProperty.Register("ActiveFileName", typeof(string), typeof(DependencyObject));

        /// <summary>
        /// Full path of the open file. When it is set, Save writes straight to it without a dialog.
        /// ClearOldPropertiesForNewHardware resets it to null together with ActiveFileName.
        /// </summary>
        public string ActiveFileNameTooltip
        {
            get { return (string)GetValue(ActiveFileNameTooltipProperty); }
            set { SetValue(ActiveFileNameTooltipProperty, value); }
        }

        public static readonly DependencyProperty ActiveFileNameTooltipProperty =
            DependencyProperty.Register("ActiveFileNameTooltip", typeof(string), typeof(DependencyObject));

        #endregion
        
        #region Controller

        /// <summary>
        /// Identifier of the controller module for the current configuration. It is reset to None
        /// for a new configuration and copied from CurrentController.ArmIdentifier after a file,
        /// device extract or restore is loaded.
        /// </summary>
        public ArmIdentifier ArmIdentifier
        {
            get { return (ArmIdentifier)GetValue(ArmIdentifierProperty); }
            set { SetValue(ArmIdentifierProperty, value); }
        }

        public static readonly DependencyProperty ArmIdentifierProperty =
            DependencyProperty.Register("ArmIdentifier", typeof(ArmIdentifier), typeof(Window1), new UIPropertyMetadata(ArmIdentifier.None));

        #endregion

        #region ControlHead

        /// <summary>
        /// Identifier of the control head. HandleCanComPageChanged passes it to
        /// CoreControlHead.CreateNewControlHead for a new configuration, and SpecialHHSMargins
        /// picks its layout from it.
        /// </summary>
        public ControlHeadIdentifier ControlHeadIdentifier
        {
            get { return (ControlHeadIdentifier)GetValue(ControlHeadIdentifierProperty); }
            set { SetValue(ControlHeadIdentifierProperty, value); }
        }

        public static readonly DependencyProperty ControlHeadIdentifierProperty =
            DependencyProperty.Register("ControlHeadIdentifier", typeof(ControlHeadIdentifier), typeof(Window1), new UIPropertyMetadata(ControlHeadIdentifier.None));

        /// <summary>
        /// Current control head object. CoreControlHead_NewControllerEvent assigns it, and the orb
        /// New command disposes it and sets it to null. Many handlers read it after a load without
        /// a null check.
        /// </summary>
        public CoreControlHead CurrentControlHead
        {
            get { return (CoreControlHead)GetValue(CurrentControlHeadProperty); }
            set { SetValue(CurrentControlHeadProperty, value); }
        }

        public static readonly DependencyProperty CurrentControlHeadProperty =
            DependencyProperty.Register("CurrentControlHead", typeof(CoreControlHead), typeof(Window1));

        #endregion

        #region CoreController

        /// <summary>
        /// Current controller module. CoreController_NewArmEvent and the new-configuration path in
        /// HandleCanComPageChanged assign it. Save, transfer, find-references and printing all
        /// build from or read this object.
        /// </summary>
        public CoreController CurrentController
        {
            get { return (CoreController)GetValue(CurrentControllerProperty); }
            set { SetValue(CurrentControllerProperty, value); }
        }

        public static readonly DependencyProperty CurrentControllerProperty =
            DependencyProperty.Register("CurrentController", typeof(CoreController), typeof(Window1));

        #endregion

        #region Lightbar

        /// <summary>
        /// Whether the imported lightbar uses automatic high/low. The lightbar import event sets
        /// it, and lightbar removal and ClearOldPropertiesForNewHardware clear it. The import
        /// handler mirrors it into the visibility flag of input 55.
        /// </summary>
        public bool LightbarAutoHighLow
        {
            get
            {
                return (bool)GetValue(LightbarAutoHighLowProperty);
            }
            set
            {
                SetValue(LightbarAutoHighLowProperty, value);
            }
        }

        public static readonly DependencyProperty LightbarAutoHighLowProperty =
            DependencyProperty.Register("LightbarAutoHighLow", typeof(bool), typeof(Window1));

        /// <summary>
        /// Layout margin for the lightbar, held as a dependency property so it can serve as a
        /// binding target.
        /// </summary>
        public Thickness LightbarMargin
        {
            get
            {
                return (Thickness)GetValue(LightbarMarginProperty);
            }
            set
            {
                SetValue(LightbarMarginProperty, value);
            }
        }

        public static readonly DependencyProperty LightbarMarginProperty =
            DependencyProperty.Register("LightbarMargin", typeof(Thickness), typeof(Window1));

        #endregion

        #region Navigation

        /// <summary>
        /// PageNavigator
        /// </summary>
        public Navigator PageNavigator
        {
            // Plain CLR property rather than a dependency property. It raises PropertyChanged
            // itself so bindings see a replaced navigator.
            get { return _pageNavigator; }
            set
            {
                _pageNavigator = value;
                OnPropertyChanged("PageNavigator");
            }
        }
        /// <summary>
        /// Holds the current, previous and next pages, the last button-actions page and the
        /// new-configuration flag. It is created in the constructor before any page change can run.
        /// </summary>
        private Navigator _pageNavigator;

        #endregion

        #region PrintDialog

        /// <summary>
        /// Print dialog shared with the find-references window through a binding set in the
        /// constructor. PrintCenter does not use it and creates its own dialog.
        /// </summary>
        public PrintDialog PrintDialog
        {
            get { return (PrintDialog)GetValue(PrintDialogProperty); }
            set { SetValue(PrintDialogProperty, value); }
        }

        /// <summary>
        /// The default PrintDialog is created once, when this static field initializes, and is the
        /// value every window sees until one is set.
        /// </summary>
        public static readonly DependencyProperty PrintDialogProperty =
            DependencyProperty.RegisterAttached("PrintDialog", typeof(PrintDialog), typeof(Window1), new UIPropertyMetadata(new PrintDialog()));

        #endregion

        #region Restore

        /// <summary>
        /// Arm identifier paired with RestoreControlHeadIdentifier for the restore-defaults
        /// chooser. It defaults to None.
        /// </summary>
        public ArmIdentifier RestoreArmIdentifier
        {
            get { return (ArmIdentifier)GetValue(RestoreArmIdentifierProperty); }
            set { SetValue(RestoreArmIdentifierProperty, value); }
        }

        public static readonly DependencyProperty RestoreArmIdentifierProperty =
            DependencyProperty.Register("RestoreArmIdentifier", typeof(ArmIdentifier), typeof(Window1), new UIPropertyMetadata(ArmIdentifier.None));

        /// <summary>
        /// Control head chosen in the restore-defaults popup. btnHardwareSelectionOK_Click switches
        /// on it to pick the built-in configuration bytes and resets it to None afterward.
        /// </summary>
        public ControlHeadIdentifier RestoreControlHeadIdentifier
        {
            get { return (ControlHeadIdentifier)GetValue(RestoreControlHeadIdentifierProperty); }
            set { SetValue(RestoreControlHeadIdentifierProperty, value); }
        }

        public static readonly DependencyProperty RestoreControlHeadIdentifierProperty =
            DependencyProperty.Register("RestoreControlHeadIdentifier", typeof(ControlHeadIdentifier), typeof(Window1), new UIPropertyMetadata(ControlHeadIdentifier.None));

        #endregion

        #region Six Slide Controller Change


        /// <summary>
        /// True while EnlargeControlHead has the controller thumbnail enlarged. controllerShrink
        /// sets it back to false.
        /// </summary>
        public bool SixSlideIsEnlarged
        {
            get
            {
                return (bool)GetValue(SixSlideIsEnlargedProperty);
            }
            set
            {
                SetValue(SixSlideIsEnlargedProperty, value);
            }
        }

        /// <summary>
        /// Registered with no metadata, so it starts false.
        /// </summary>
        public static readonly DependencyProperty SixSlideIsEnlargedProperty =
            DependencyProperty.Register("SixSlideIsEnlarged", typeof(bool), typeof(Window1));
        #endregion

        #region Simulator

        /// <summary>
        /// Whether the output simulator is active. It is bound two-way to the simulator window with
        /// PropertyChanged as the update trigger, so a change on either side shows up on the other
        /// at once.
        /// </summary>
        public bool SimulatorActive
        {
            get { return (bool)GetValue(SimulatorActiveProperty); }
            set { SetValue(SimulatorActiveProperty, value); }
        }

        public static readonly DependencyProperty SimulatorActiveProperty =
            DependencyProperty.Register("SimulatorActive", typeof(bool), typeof(Window1));

        #endregion

        #region Sixslideconversion

        /// <summary>
        /// Set when the navigation-options tutorial popup is dismissed. btnMainMenuOk_Click checks
        /// it so that popup's storyboard starts at most once per session.
        /// </summary>
        private bool HasPlayed
        {
            get { return _hasPlayed; }
            set { _hasPlayed = value; }
        }
        /// <summary>
        /// Gates the one-time pull-off and PTT-selected storyboards. Within this window it only
        /// goes from false to true, so each of those animations can start only on the first
        /// qualifying selection.
        /// </summary>
        private bool SbHasPlayed
        {
            get { return _sbHasPlayed; }
            set { _sbHasPlayed = value; }
        }

        /// <summary>
        /// Set by the preview mouse-down on the virtual inputs outer border. The next
        /// rectangleClickVirtualInputs_MouseDown then shrinks the virtual inputs instead of
        /// enlarging them and clears the flag.
        /// </summary>
        public bool VirtualInputsOuterClick
        {
            get { return _virtualInputsOuterClick; }
            set { _virtualInputsOuterClick = value; }
        }

        /// <summary>
        /// A string containing the selection Type of ControlHead/RemoteInput/ VirtualInput.
        /// </summary>
        public string SelectionType
        {
            get { return _selectionType; }
            set { _selectionType = value; }
        }

        /// <summary>
        /// Tag text of the push-to-talk button, captured when it is checked.
        /// inputSelectedCommandBinding_Executed consults it after the remote and virtual input
        /// selections and sets it back to null after each selection.
        /// </summary>
        public string SelectionTypePtt
        {
            get { return _selectionTypePtt; }
            set { _selectionTypePtt = value; }
        }

        /// <summary>
        /// Tag text of the photo sensor button, set when checked and set to null when unchecked.
        /// Unlike the other selection strings, input selection does not clear it.
        /// </summary>
        public string SelectionTypePhotoSensor
        {
            get { return _selectionTypePhotoSensor; }
            set { _selectionTypePhotoSensor = value; }
        }

        /// <summary>
        /// Opacities saved by CreateTempOpacities before a thumbnail is enlarged and dimmed, and
        /// put back by RevertOpacities when the pointer leaves. The save must happen before the
        /// enlarge code overwrites the opacities.
        /// </summary>
        private double TempVirtualInputsOpacity { get; set; }
        private double TempRemoteInputsOpacity { get; set; }
        private double TempBtnPTTOpacity { get; set; }
        private double TempControllersOpacity { get; set; }


        public string ActivateKey
        {
            get { return _activateKey; }
            set { _activateKey = value; }
        }

        /// <summary>
        /// Tells the app if screen is widescreen
        /// </summary>

        public bool Widescreen
        {
            // Set by WidescreenCheck from the screen's aspect ratio. Maximize and
            // UpdateCanComWindowSize read it to choose their width formulas.
            get { return _widescreen; }
            set { _widescreen = value; }
        }

        #endregion

        #region Update
        /// <summary>
        /// Raises PropertyChanged so bound views refresh when the key is replaced.
        /// </summary>
        public string UpdateKey
        {
            get { return _key; }
            set
            {
                _key = value;
                OnPropertyChanged("UpdateKey");
            }
        }

        #endregion

        #region UserInfo
        /// <summary>
        /// EmailAddress
        /// </summary>
        public string EmailAddress
        {
            // Loaded from Settings.Default in the constructor and raises PropertyChanged for
            // bindings.
            get { return _email; }
            set
            {
                _email = value;
                OnPropertyChanged("EmailAddress");
            }
        }
        #endregion

        #region VersionInfo
        /// <summary>
        /// Holds "Version: " followed by either the network-deployed version or the executing
        /// assembly's version, as chosen in the constructor.
        /// </summary>
        public string Version
        {
            get { return _version; }
            set
            {
                _version = value;
                OnPropertyChanged("Version");
            }
        }
        #endregion

        #region ViewBox

        /// <summary>
        /// Height of the content view box. Every size calculation derives it from ViewBoxWidth with
        /// the fixed 733:1010 height-to-width ratio.
        /// </summary>
        public double ViewBoxHeight
        {
            get { return _viewBoxHeight; }
            set
            {
                _viewBoxHeight = value;
                OnPropertyChanged("ViewBoxHeight");
            }
        }
        private double _viewBoxHeight;

        /// <summary>
        /// Width of the content view box. Normal size sets it to FullWidth minus 3, and Maximize
        /// sets it to the screen width less a side margin.
        /// </summary>
        public double ViewBoxWidth
        {
            get { return _viewBoxWidth; }
            set
            {
                _viewBoxWidth = value;
                OnPropertyChanged("ViewBoxWidth");
            }
        }
        private double _viewBoxWidth;

        /// <summary>
        /// Height of the window content: the 733:1010 scaled height of FullWidth plus 28 units.
        /// </summary>
        public double NewHeight
        {
            get { return _newHeight; }
            set
            {
                _newHeight = value;
                OnPropertyChanged("NewHeight");
            }
        }
        private double _newHeight;

        /// <summary>
        /// Window width: 65% of the maximized screen width on widescreen displays and 80%
        /// otherwise.
        /// </summary>
        public double FullWidth
        {
            get { return _fullWidth; }
            set
            {
                _fullWidth = value;
                OnPropertyChanged("FullWidth");
            }
        }
        private double _fullWidth;

        #endregion
        #region Fields

        private string _activateKey;
        private bool _hasPlayed;
        private bool _sbHasPlayed; //selectedButtonAnimation
        private string _selectionType;
        private string _selectionTypePtt;
        private string _selectionTypePhotoSensor;
        bool _virtualInputsOuterClick;
        bool _widescreen; //true if the screen is wider than 3:2
        /// <summary>
        /// Starts empty. ChangeTheme rejects empty names, so the first theme applied never matches
        /// this value and always loads its dictionary.
        /// </summary>
        private string _currentThemeName = string.Empty;
        private string _email;
        private string _key;
        private string _version;
        /// <summary>
        /// Guards UpdateApplication against starting a second UpdateAsync. ad_UpdateCompleted
        /// clears it whether or not the update succeeded.
        /// </summary>
        private bool _updateInProgress;
        #endregion

        #region CanComWindowConstants
        /// <summary>
        /// Base window size. UpdateCanComWindowSize computes NewHeight from their height-to-width
        /// ratio applied to FullWidth.
        /// </summary>
        private const int CANCOM_WINDOW_HEIGHT = 766;
        private const int CANCOM_WINDOW_WIDTH = 1024;
        #endregion
        #region ContraintsWindow

        /// <summary>
        /// Created once in the constructor with its ActiveConstrainedItem bound to this window.
        /// btnConstraints_Click shows it and Dispose closes it.
        /// </summary>
        private ConstraintsWindow _constraintsWindow;

        #endregion

        #region DataMember

        /// <summary>
        /// Static, so it survives across windows. It starts as the Personal folder and is updated
        /// from the open and save dialogs. The dialogs themselves open at
        /// Settings.Default.LastUsedFolder.
        /// </summary>
        private static string _fileOpenDirectory;

        #endregion
        #region Saving

        /// <summary>
        /// A single references window built in the constructor around tonesPage and reused for
        /// every search. Its References collection is replaced per search and emptied after each
        /// input selection.
        /// </summary>
        private FindAllReferences _findAllReferences;
        /// <summary>
        /// Input that was active when the lightbar input (55) was selected.
        /// LightbarPage_LightbarRemovedEvent restores it if input 55 is still active when the
        /// lightbar is removed.
        /// </summary>
        private CoreInput _previousActiveInput;
        /// <summary>
        /// Every storyboard field is fetched once in the constructor by resource key. FindResource
        /// throws if a key is missing, so renaming a storyboard resource means updating the
        /// matching lookup.
        /// </summary>
        private Storyboard _storyboardButtonActionsNav1stTimeClick;
        private Storyboard _storyboardBegModeOutputsPage;
        private Storyboard _storyboardButtonActionNavBarOff;
        private Storyboard _storyboardButtonActionNavBarOn;
        private Storyboard _storybaordCanComPageUp;
        private Storyboard _storyboardEndBeginnerMode;
        private Storyboard _storyboardInitialSelectInputScreen;
        private Storyboard _storyboardMainMenu;
        private Storyboard _storyboardNewOrbMenu;
        private Storyboard _storyboardNewOrbMenuOff;
        private Storyboard _storyboardNavOptionsGridOn;
        private Storyboard _storyboardPttSelected;
        private Storyboard _storyboardRemoteInputsButtonPullingOff;
        private Storyboard _storyboardSaving;
        private Storyboard _storyboardSelectedButtonPullingOff;
        private Storyboard _storyboardSelectInputGridOn;
        private Storyboard _storyboardSettingsPageOff;
        private Storyboard _storyboardStartPageOff;
        private Storyboard _storyboardStatusGridExtractAnimation;
        private Storyboard _storyboardStatusGridTransferAnimation;
        private Storyboard _storyboardToolsCollapse;
        private Storyboard _storyboardToolsExpand;
        /// <summary>
        /// Output simulator window, created hidden in the constructor. buttonSimulator_Click shows,
        /// restores or activates it, and Window_Closing disposes it.
        /// </summary>
        private OutputSimulatorWindow simulator;

        #endregion
        /// <summary>
        /// Default constructor for Window1
        /// </summary>
        public Window1()
        {
            // If activation model construction throws a LicenseException, the message is shown and
            // ActivationItem stays unset. The IsRegistered check below reads it right after.
            try
            {
                ActivationItem = new SoftwareActivationViewModel(new SoftwareActivationModel());
            }
            catch (LicenseException e)
            {
                MessageBox.Show(e.Message, Alrano.CanCom.Properties.Resources.licenseException, MessageBoxButton.OK, MessageBoxImage.Error);
            }

            // An unregistered install sees the registration dialog modally before any other setup.
            // Window_Loaded shuts the application down if it is still unregistered.
            if (!ActivationItem.IsRegistered)
                ShowRegistration();

            // The navigator must exist before any page change. DirectlyOpenAFile at the end of
            // this constructor already calls HandleCanComPageChanged.
            PageNavigator = new Navigator();

            // When the UpgradeSettings flag is set, Upgrade migrates the stored user settings into
            // the current store. The flag is then cleared so this runs once, and the Save call
            // further down persists that.
            if (Settings.Default.UpgradeSettings)
            {
                Settings.Default.Upgrade();
                Settings.Default.UpgradeSettings = false;
            }
            // Gives CenterOnCorrectScreen the main window. Window_MouseLeftButtonUp repeats the
            // assignment after every drag.
            CenterOnCorrectScreen.CurrentWindow = Application.Current.MainWindow;
            // The splash screen stays up through component and window creation and is closed once
            // the helper windows are bound.
            Splasher.Splash = new Splash.SplashScreen();
            Splasher.ShowSplash();

            // A network-deployed install reports its deployment version, and any other install
            // reports its assembly version. The result is also passed to MessageListener.
            Version = ApplicationDeployment.IsNetworkDeployed
                          ? "Version: " + ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString()
                          : "Version: " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
            MessageListener.Instance.ReceiveMessage(Version);

            // The theme is applied before InitializeComponent so the theme dictionary is already
            // in the application resources when the markup resolves resources. An empty saved
            // theme name makes ChangeTheme throw here.
            ChangeTheme(Settings.Default.Theme);


            //Initializes all the CanCom components and window
            InitializeComponent();

            EmailAddress = (Settings.Default.EmailAddress.Length > 0) ? Settings.Default.EmailAddress : string.Empty;

            // Needs tonesPage, a named element, so it must come after InitializeComponent.
            _findAllReferences = new FindAllReferences(tonesPage);

            // Persists any upgrade and theme changes made above.
            Settings.Default.Save();

            // Computes window and view box sizes for the current primary screen before the window
            // is shown.
            UpdateCanComWindowSize();
            //Handles required commands not provided by WPF
            SetupCommandBindings();

            //Event is fired when a new control head is instantiated
            CoreControlHead.NewControllerEvent += CoreControlHead_NewControllerEvent;

            //Event is fired when a new CoreController is instantiated
            CoreController.NewArmEvent += CoreController_NewArmEvent;

            //Event is fired when a lightbar is added
            CoreController.LightbarAddedFromFileOpenEvent += CoreController_LightbarImportEvent;
            // The same handler serves lightbars added from an opened file and lightbars added on
            // the lightbar page. Both paths update the lightbar state and the simulator.
            LightbarPage.LightbarAddedEvent += CoreController_LightbarImportEvent;
            LightbarPage.LightbarRemovedEvent += LightbarPage_LightbarRemovedEvent;

            //Event is fired when the build and send is completed
            CoreController.BuildAndSendCompleted += CoreController_BuildAndSendCompleted;

            //Event is fired when the send is progressed
            CoreController.SendProgressChanged += CoreController_BuildAndSendProgressChanged;

            //Event is fired when the build is progressed
            CoreController.BuildProgressChanged += CoreController_BuildProgressChanged;

            //Event is fired when the extract process is completed
            CoreController.ExtractAndCreateCompleted += CoreController_ExtractAndCreateCompleted;

            //Event is fired when the extract process is progressed
            CoreController.ExtractAndCreateProgressChanged += CoreController_ExtractAndCreateProgressChanged;

            //Event is fired when the activation key is requested
            CoreController.ActivationKeyEvent += CoreController_ActivationKeyEvent;

            //Event is fired when the state changes
            StateNavigator.StateChangedEvent += StateNavigator_StateChangedEvent;

            //Make sure when TA patterns are used to override inputs, lightbar stuff goes away
            TrafficAdvisorPage.TAPatternsChosenEvent += TrafficAdvisorPage_TAPatternsChosenEvent;

            // The storyboards live in the window's resources, so they can only be looked up after
            // InitializeComponent.
            _storyboardBegModeOutputsPage = (Storyboard)FindResource("BegModeOutputsPage");
            _storyboardButtonActionsNav1stTimeClick = (Storyboard)FindResource("ButtonActionsNav1stTimeClick");
            _storyboardButtonActionNavBarOn = (Storyboard)FindResource("ButtonActionNavBarOn");
            _storyboardButtonActionNavBarOff = (Storyboard)FindResource("ButtonActionNavBarOff");
            _storybaordCanComPageUp = (Storyboard)FindResource("CanComPageUp");
            _storyboardEndBeginnerMode = (Storyboard)FindResource("EndBeginnerMode");
            _storyboardInitialSelectInputScreen = (Storyboard)FindResource("InitialSelectInputScreen");
            // When the select-input storyboard finishes, the start page is hidden and, if no input
            // has been chosen yet, the thumbnails are laid out for the first visit.
            _storyboardInitialSelectInputScreen.Completed += InitialSelectInputScreen_Completed;
            _storyboardMainMenu = (Storyboard)FindResource("MainMenu");
            _storyboardNavOptionsGridOn = (Storyboard)FindResource("NavOptionsGridOn");
            _storyboardNewOrbMenu = (Storyboard)FindResource("NewOrbMenu");
            _storyboardNewOrbMenuOff = (Storyboard)FindResource("NewOrbMenuOff");
            _storyboardPttSelected = (Storyboard)FindResource("PTTSelected");
            _storyboardSaving = (Storyboard)FindResource("Saving");
            _storyboardRemoteInputsButtonPullingOff = (Storyboard)FindResource("RemoteInputsButtonPullingOff");
            _storyboardSelectedButtonPullingOff = (Storyboard)FindResource("SelectedButtonPullingOff");
            _storyboardSelectInputGridOn = (Storyboard)FindResource("SelectInputGridOn");
            _storyboardSettingsPageOff = (Storyboard)FindResource("SettingsPageOff");
            _storyboardStartPageOff = (Storyboard)FindResource("StartPageOff");
            _storyboardStatusGridExtractAnimation = (Storyboard)FindResource("StatusGridExtractAnimation");
            _storyboardStatusGridTransferAnimation = (Storyboard)FindResource("StatusGridTransferAnimation");
            _storyboardToolsCollapse = (Storyboard)FindResource("ToolsCollapse");
            _storyboardToolsExpand = (Storyboard)FindResource("ToolsExpand");

            simulator = new OutputSimulatorWindow();
            // Active input flows one-way to the simulator. The constrained item and the active
            // flag are two-way, so changes made in the simulator come back to this window.
            simulator.SetBinding(OutputSimulatorWindow.ActiveInputProperty, new Binding { Source = this, Path = new PropertyPath(ActiveInputProperty) });
            simulator.SetBinding(OutputSimulatorWindow.ActiveConstrainedItemProperty, new Binding { Source = this, Path = new PropertyPath(ActiveConstrainedItemProperty), Mode = BindingMode.TwoWay });
            simulator.SetBinding(OutputSimulatorWindow.SimulatorActiveProperty, new Binding { Source = this, Path = new PropertyPath(SimulatorActiveProperty), Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });

            _constraintsWindow = new ConstraintsWindow();
            // The constraints window only follows ActiveConstrainedItem. It never writes it back.
            _constraintsWindow.SetBinding(ConstraintsWindow.ActiveConstrainedItemProperty, new Binding { Source = this, Path = new PropertyPath(ActiveConstrainedItemProperty) });
            // Binds by property name, with this window as source, so the references window prints
            // through the window's PrintDialog.
            _findAllReferences.SetBinding(FindAllReferences.PrintDialogProperty, new Binding("PrintDialog") { Source = this });
            Splasher.CloseSplash();
            gridDefault.DataContext = this;

            // RunIfLicensed may call Application.Current.Shutdown. The rest of this constructor
            // still runs after that call returns.
            RunIfLicensed();

            gridStartPage.Visibility = Visibility.Visible;
            btnCreate.Focus();

            // The beginner-mode hint grid stays visible only when the beginner checkbox starts
            // checked.
            if (chkbxBeginnerMode.IsChecked == false)
                gridBeginCheckbox.Visibility = Visibility.Hidden;

            _fileOpenDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // A file path handed to the application at startup is loaded straight away. The start
            // page is then hidden, because DirectlyOpenAFile has already navigated to input
            // selection.
            if (App.DirectOpenPath != null && App.DirectOpenPath != string.Empty)
            {
                var directOpenFilename = Path.GetFileName(App.DirectOpenPath);
                DirectlyOpenAFile(App.DirectOpenPath, directOpenFilename);
                gridStartPage.Visibility = Visibility.Hidden;
            }
            // Writes the embedded training videos to the user's application-data folder so the
            // video tutorials button can open them.
            PlaceVideosOnHDD();
        }
       
        /// <summary>
        /// Shows the activation dialog modally with ActivationItem as its DataContext. Callers read
        /// ActivationItem.IsRegistered afterward to decide whether to shut down.
        /// </summary>
        private void ShowRegistration()
        {
            SoftwareActivationView window = new SoftwareActivationView();
            window.DataContext = this.ActivationItem;
            window.ShowDialog();
            window.Close();
        }

        private void btnDoubleClickHandle_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Lets the user drag the borderless window by this handle.
            Window.DragMove();
        }

        /// <summary>
        /// Toggles between maximized and normal size. Both paths also update the maximize button's
        /// checked state.
        /// </summary>
        private void btnMaximize_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (WindowState != WindowState.Maximized)
            {
                Maximize();
            }
            else
            {
                Minimize();
            }
        }

        private void btnMinimize_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        /// <summary>
        /// Opens a fixed web address with the shell, which hands it to the default browser.
        /// </summary>
        private void btnAlrano_PreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            Process.Start("http://www.vendor.example");
        }

        /// <summary>
        /// Maximized sizing keeps the 733:1010 view box ratio. On a widescreen maximized width of
        /// 1920, ViewBoxWidth is 1670 and ViewBoxHeight is 733*1670/1010, about 1212. On a
        /// non-widescreen width of 1280, the width is 1260 and the height about 914.
        /// </summary>
        private void Maximize()
        {
            WindowState = WindowState.Maximized;
            if (Widescreen)
            {
                ViewBoxWidth = (System.Windows.SystemParameters.MaximizedPrimaryScreenWidth) - 250.00;
                ViewBoxHeight = (733.00 * ViewBoxWidth) / 1010.00;
            }
            else
            {
                ViewBoxWidth = (System.Windows.SystemParameters.MaximizedPrimaryScreenWidth) - 20.00;
                ViewBoxHeight = 733.00 * ViewBoxWidth / 1010.00;
            }
            btnMaximize.IsChecked = true;
        }

        /// <summary>
        /// The button is unchecked before the state change, and UpdateCanComWindowSize recomputes
        /// the sizes for normal mode.
        /// </summary>
        private void Minimize()
        {
            btnMaximize.IsChecked = false;
            WindowState = WindowState.Normal;
            UpdateCanComWindowSize();
        }

        /// <summary>
        /// On a maximized screen of 1920 by 1080, which counts as widescreen, FullWidth is 1248,
        /// NewHeight is 733*1248/1010+28, about 933.7, ViewBoxWidth is 1245 and ViewBoxHeight about
        /// 903.6. WidescreenCheck must run first because the 65% or 80% choice depends on it.
        /// </summary>
        private void UpdateCanComWindowSize()
        {
            WidescreenCheck();
            if (Widescreen)
            {
                FullWidth = (System.Windows.SystemParameters.MaximizedPrimaryScreenWidth) * .65;
            }
            else { FullWidth = (System.Windows.SystemParameters.MaximizedPrimaryScreenWidth) * .8; }

            NewHeight = CANCOM_WINDOW_HEIGHT * (FullWidth / CANCOM_WINDOW_WIDTH);
            // This height is the view box height for FullWidth plus 28 units above it.
            NewHeight = 733.00 * FullWidth / 1010.00 + 28;
            ViewBoxWidth = FullWidth - 3;
            ViewBoxHeight = 733.00 * ViewBoxWidth / 1010.00;
            btnMaximize.IsChecked = false;
        }

        /// <summary>
        /// Widescreen means wider than 3:2. 1920 by 1080 gives 1.78 and counts. 1280 by 1024 gives
        /// 1.25 and does not. Exactly 1.5, as with 1440 by 960, does not count, because the test is
        /// strictly greater.
        /// </summary>
        private void WidescreenCheck()
        {
            if ((System.Windows.SystemParameters.MaximizedPrimaryScreenWidth) / (System.Windows.SystemParameters.MaximizedPrimaryScreenHeight) > 1.5)
            {
                Widescreen = true; 
            }
            else 
            { 
                Widescreen = false;
            }
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Any left press on the window body drags the window.
            DragMove();
        }

        private void Window_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Re-points the screen-centering helper at the main window after a drag, since the
            // window may now be on another screen.
            CenterOnCorrectScreen.CurrentWindow = Application.Current.MainWindow;
        }
        #region SixSlideConversion
        /// <summary>
        /// When the screen is shown the first time with a hardware piece selected, this makes our thumbnails look like they do when the mouse leaves.
        /// </summary>
        private void VirtualInputsShrink()
        {
            // 72 is the thumbnail width that ControllerIsMaximized treats as not enlarged, so this
            // shrink takes the virtual inputs out of the enlarged state.
            vbVirtualInputs.Height = 65;
            vbVirtualInputs.Width = 72;
        }
        /// <summary>
        /// Make hardware thumbnails look as if the already had been clicked on when this screen first appears
        /// </summary>
        private void InitialSelectInputScreen()
        {
            // The first-visit controller size depends on which controller layout is visible. HHS
            // gets 200 by 350, the six-button slide switch gets 260 by 491, and every other head
            // gets 239 by 452.
            if (gridHHSController.Visibility == Visibility.Visible)
            {
                vbControllers.Height = 200;
                vbControllers.Width = 350;
            }
            else if (gridSixButtonSlideSwicthController.Visibility == System.Windows.Visibility.Visible)
            {
                vbControllers.Height = 260;
                vbControllers.Width = 491;
            }
            else
            {
                vbControllers.Height = 239;
                vbControllers.Width = 452;
            }
            vbControllers.Opacity = 1;
            // On first arrival, click regions and outer borders are hidden, so the enlarged
            // thumbnails are not treated as shrunken ones waiting to be clicked.
            CorrectVisibilitiesOfClickAndMouseEventRegionsPreSelect();
        }

        private void InitialSelectInputScreen_Completed(object sender, EventArgs e)
        {
            // Runs after the select-input storyboard has finished, so the start page is hidden
            // only once the animation no longer needs it.
            gridStartPage.Visibility = Visibility.Hidden;
            if (ActiveInput.PhysicalId == 255) //that is, the hardware piece hasn't been chosen yet, hence, this is the first time the Select Your Input Screen appears
            {
                InitialSelectInputScreen();
                // Left alignment and fixed margins lay the enlarged controller, remote inputs and
                // PTT button side by side for the first visit. Later selections restore right
                // alignment through the shrink helpers.
                vbControllers.HorizontalAlignment = HorizontalAlignment.Left;

                if (gridHHSController.Visibility == System.Windows.Visibility.Visible)
                {
                    vbControllers.Margin = new Thickness(150, 200, 2.85, 0);
                    gridHHSController.Margin = new Thickness(0, 0, 0, 0);
                }
                else if (gridSixButtonSlideSwicthController.Visibility == System.Windows.Visibility.Visible)
                    vbControllers.Margin = new Thickness(35, 170, 2.85, 0); 
                else vbControllers.Margin = new Thickness(50, 200, 2.85, 0); 

                EnlargeRemoteInputs();
                vbRemoteInputs.HorizontalAlignment = HorizontalAlignment.Left;
                vbRemoteInputs.Margin = new Thickness(530, 210, -20, 0);
                btnPTT.HorizontalAlignment = HorizontalAlignment.Left;
                btnPTT.Margin = new Thickness(525, 420, 21.5, 0);
            }
        }
        private void ControllerRectangle_MouseLeave(object sender, RoutedEventArgs e)
        {
            // Nothing is done while the pointer is still over the HHS controller. That stops leave
            // events from its inner parts from collapsing it.
            if (!UserControlHHSController.IsMouseOver)
            {
                if (ActiveInput.PhysicalId != 255)
                {
                    // Opacities are reverted only if an outer border is showing. Only then did
                    // EnlargeControlHead run and save temporary opacities worth restoring.
                    if (outerBorderController.Visibility == Visibility.Visible || outerBorderController2.Visibility == Visibility.Visible || outerBorderController4.Visibility == Visibility.Visible || outerBorderController6.Visibility == Visibility.Visible)
                    {
                        RevertOpacities();
                    }
                    controllerShrink();
                    HideControllerOuterBorder();
                    TurnOnControllerThumbnailClickRegion();
                }
            }

        }
        
        private void btnPTT_Unchecked(object sender, RoutedEventArgs e)
        {
            // An unchecked PTT button is dimmed and clickable again.
            btnPTT.Opacity = .2;
            btnPTT.IsHitTestVisible = true;
        }

        private void btnPTT_Checked(object sender, RoutedEventArgs e)
        {
            // A checked PTT button ignores further hits, so it cannot be unchecked by clicking it
            // again. Its Tag becomes the PTT selection string.
            btnPTT.IsHitTestVisible = false;
            SelectionTypePtt = btnPTT.Tag.ToString();
            btnPTT.Opacity = 1;
        }

        private void btnPhotoSensor_Checked(object sender, RoutedEventArgs e)
        {
            // Checking the photo sensor unchecks PTT, so at most one of the two is selected at a
            // time.
            SelectionTypePhotoSensor = btnPhotoSensor.Tag.ToString();
            btnPhotoSensor.Opacity = 1;
            btnPTT.IsChecked = false;
            btnPhotoSensor.IsHitTestVisible = false;
        }

        private void btnPhotoSensor_Unchecked(object sender, RoutedEventArgs e)
        {
            SelectionTypePhotoSensor = null;
            btnPhotoSensor.Opacity = .2;
            btnPhotoSensor.IsHitTestVisible = true;
        }

        private void SpecialHHSMargins()
        {
            // HHS heads use their own controller and PTT offsets. Every other head uses the
            // standard offsets for all four thumbnails.
            if (ControlHeadIdentifier == ControlHeadIdentifier.Hhs)
            {
                vbControllers.Margin = new Thickness(0, 162, 3.85, 0);
                btnPTT.Margin = new Thickness(0, 90, 21.5, 0);
            }
            else
            {
                vbRemoteInputs.Margin = new Thickness(0, 244.041, 4.509, 0);
                vbVirtualInputs.Margin = new Thickness(0, 274.087, -0.5, 0);
                vbControllers.Margin = new Thickness(0, 190.044, 3.85, 0);
                btnPTT.Margin = new Thickness(0, 120.794, 21.5, 0);
            }

        }

        private void rectClickArea_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // Clicking the collapsed tools strip hides the click area, checks the expander and
            // plays the expand animation. btnExpander_Unchecked reverses these steps.
            rectClickArea.Visibility = Visibility.Hidden;
            btnExpander.IsChecked = true;
            _storyboardToolsExpand.Begin();
        }

        /// <summary>
        /// Default mouse_Leave procedures.
        /// </summary>
        private void controllerShrink()
        {
            // Back to the thumbnail size of 42.706 by 80.767. That width is the threshold
            // ControllerIsMaximized compares against, so after this the controller no longer
            // counts as enlarged.
            vbControllers.HorizontalAlignment = HorizontalAlignment.Right;
            vbControllers.Height = 42.706;
            vbControllers.Width = 80.767;
            SixSlideIsEnlarged = false;
            // The HHS layout sits higher than the other controller layouts.
            if (!(gridHHSController.Visibility == System.Windows.Visibility.Visible))
                vbControllers.Margin = new Thickness(0, 190.044, 3.85, 0);
            else vbControllers.Margin = new Thickness(0, 162, 3.85, 0);
        }

        private void CorrectVisibilitiesOfClickAndMouseEventRegionsPostSelect()
        {
            TurnOnControllerThumbnailClickRegion();
            HideControllerOuterBorder();
            TurnOnRemoteInputsThumbnailClickRegion();
        }
        private void CorrectVisibilitiesOfClickAndMouseEventRegionsPreSelect()
        {
            // Used before any input is chosen. Every click region and outer border for the
            // controller and remote inputs is hidden.
            TurnOffControllerThumbnailClickRegion();
            TurnOffRemoteInputsThumbnailClickRegion();
            HideControllerOuterBorder();
            HideRemoteInputsOuterBorder();
        }
        private void ControllersAreHitTestVisible()
        {
            // Re-enables pointer input on every controller variant, the virtual inputs and the
            // remote inputs. This is the counterpart of ControllersAreNotHitTestVisible.
            UserControlSingleButtonController.IsHitTestVisible = true;
            UserControlSixButtonSlideSwitchController.IsHitTestVisible = true;
            UserControlTripleButtonController.IsHitTestVisible = true;
            userControlVirtualInputs.IsHitTestVisible = true;
            UserControlHHSController.IsHitTestVisible = true;
            UserControlCenComSlideSwitchController.IsHitTestVisible = true;
            remoteInputs.IsHitTestVisible = true;
        }

        private void ControllersAreNotHitTestVisible()
        {
            // Used while choosing hardware. Thumbnails become inert and click regions are hidden,
            // but full opacity is kept so the hardware stays visible.
            UserControlSingleButtonController.IsHitTestVisible = false;
            UserControlSixButtonSlideSwitchController.IsHitTestVisible = false;
            UserControlTripleButtonController.IsHitTestVisible = false;
            userControlVirtualInputs.IsHitTestVisible = false;
            UserControlHHSController.IsHitTestVisible = false;
            UserControlCenComSlideSwitchController.IsHitTestVisible = false;
            remoteInputs.IsHitTestVisible = false;
            TurnOffControllerThumbnailClickRegion();
            TurnOffRemoteInputsThumbnailClickRegion();
            TurnOffVirtualInputsThumbnailClickRegion();
            vbControllers.Opacity = 1;
            vbRemoteInputs.Opacity = 1;
            vbVirtualInputs.Opacity = 1;
        }


        /// <summary>
        ///   Make controllers large, yet collapsed, making room for yellow background and scoot over.
        ///   Turn off controller thumbnail click region. (Done in InitialSelectInputScreen, if this is opened for the first time)
        /// </summary>
        private void EnlargeControlHead()
        {
            //This has to be done this way, because the sixslideis a special case
            if (vbControllers.Width != 452)
            {
                // Width 452 is the enlarged width set here, and by InitialSelectInputScreen for
                // the default head. A second call therefore does nothing and cannot overwrite the
                // saved opacities with the zeros set below.
                CreateTempOpacities();
                vbControllers.Opacity = 1;
                vbControllers.Height = 245;
                vbControllers.Width = 452;
                vbControllers.Margin = new Thickness(0, 160, 2.85, 0);
                vbRemoteInputs.Opacity = 0;
                vbVirtualInputs.Opacity = 0;
                btnPTT.Opacity = 0;
                btnPTT.IsChecked = false;
                btnPhotoSensor.IsChecked = false;
                TurnOffControllerThumbnailClickRegion();
                ShowControllerOuterBorder();
                // Recorded so bindings can tell that the controller is in its enlarged state.
                SixSlideIsEnlarged = true;
            }
        }

        /// <summary>
        ///   Make remote inputs large.
        /// </summary>
        private void EnlargeRemoteInputs()
        {
            // Opacities are saved before they are changed so a later leave can restore them.
            CreateTempOpacities();
            vbRemoteInputs.Opacity = 1;
            vbRemoteInputs.Height = 75;
            vbRemoteInputs.Width = 350;
            // Other thumbnails are hidden only after an input has been chosen. On the first visit,
            // where PhysicalId is 255, they stay visible beside the remote inputs.
            if (ActiveInput.PhysicalId != 255)
            {
                vbControllers.Opacity = 0;
                vbVirtualInputs.Opacity = 0;
                btnPTT.Opacity = 0;
            }
            btnPTT.IsChecked = false;
            btnPhotoSensor.IsChecked = false;
            ShowRemoteInputsOuterBorder();

        }
        private void remoteInputsShrink()
        {
            // Back to the right-aligned 72 by 15 thumbnail. The 72 width is the not-enlarged
            // threshold in ControllerIsMaximized.
            vbRemoteInputs.HorizontalAlignment = HorizontalAlignment.Right;
            vbRemoteInputs.Height = 15;
            vbRemoteInputs.Width = 72;
        }
        private void rectangleClickCenComSingleBtnController_MouseDown(object sender, RoutedEventArgs e)
        {
            // On the select-input page the controller is already laid out by
            // InitialSelectInputScreen, so enlarging happens only on other pages.
            if (!PageNavigator.CurrentPage.Equals(CanComPage.SelectInput))
            {
                EnlargeControlHead();
                vbControllers.Margin = new Thickness(0, 160, 2.85, 0);
            }
        }

        /// <summary>
        /// Creates "temporary" opacities for controllers, because of random page loading times.
        /// </summary>
        private void CreateTempOpacities()
        {
            // Captures the current opacity of each of the four thumbnails. RevertOpacities writes
            // exactly these back, so the two methods must stay in step.
            TempVirtualInputsOpacity = vbVirtualInputs.Opacity;
            TempRemoteInputsOpacity = vbRemoteInputs.Opacity;
            TempBtnPTTOpacity = btnPTT.Opacity;
            TempControllersOpacity = vbControllers.Opacity;
        }

        private void rectangleClickVirtualInputs_MouseDown(object sender, RoutedEventArgs e)
        {
            // An earlier preview click on the outer border turns this click into a shrink. The
            // flag is cleared in both cases so only one click is affected.
            if (!VirtualInputsOuterClick)
            {
                CreateTempOpacities();
                vbVirtualInputs.Opacity = 1;
                vbVirtualInputs.Height = 350;
                vbVirtualInputs.Width = 350;
                vbVirtualInputs.Margin = new Thickness(0, 225, -100, 0);
                TurnOffVirtualInputsThumbnailClickRegion();
                rectOuterBorderVirtualInputs.Visibility = Visibility.Visible;
                vbControllers.Opacity = 0;
                vbRemoteInputs.Opacity = 0;
                btnPTT.Opacity = 0;
                btnPTT.IsChecked = false;
                btnPhotoSensor.IsChecked = false;
            }
            else VirtualInputsMouseLeave();
            VirtualInputsOuterClick = false;
        }

        private void rectRemoteInputsClick_MouseDown(object sender, RoutedEventArgs e)
        {
            // The remote inputs are enlarged, their click region is hidden so the enlarged view
            // takes the clicks, and they are shifted right.
            EnlargeRemoteInputs();
            TurnOffRemoteInputsThumbnailClickRegion();
            vbRemoteInputs.Margin = new Thickness(0, 244.041, -20, 0);
        }

        private void RevertOpacities()
        {
            // Restores the values saved by CreateTempOpacities. If nothing was saved since
            // startup, the auto-properties still hold 0 and every thumbnail would become
            // invisible.
            vbRemoteInputs.Opacity = TempRemoteInputsOpacity;
            btnPTT.Opacity = TempBtnPTTOpacity;
            vbControllers.Opacity = TempControllersOpacity;
            vbVirtualInputs.Opacity = TempVirtualInputsOpacity;
        }

        private void vbRemoteInputs_MouseLeave(object sender, RoutedEventArgs e)
        {
            // Before an input is chosen the remote inputs stay enlarged when the pointer leaves.
            if (ActiveInput.PhysicalId != 255)
            {
                remoteInputsShrink();
                vbRemoteInputs.Margin = new Thickness(0, 244.041, 4.509, 0);
                // Only revert when the border shows that EnlargeRemoteInputs saved opacities.
                if (outerBorderRemoteInputs.Visibility == Visibility.Visible) RevertOpacities();
                HideRemoteInputsOuterBorder();
                TurnOnRemoteInputsThumbnailClickRegion();
            }
        }

        private void rectOuterBorderVirtualInputs_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The preview event tunnels before the bubbling mouse-down, so the flag is set before
            // rectangleClickVirtualInputs_MouseDown reads it.
            VirtualInputsOuterClick = true;
        }

        private void VirtualInputsMouseLeave()
        {
            // The inverse of the enlarge in rectangleClickVirtualInputs_MouseDown. Opacities are
            // restored only when the outer border shows that an enlarge happened.
            VirtualInputsShrink();
            vbVirtualInputs.Margin = new Thickness(0, 275, -4.5, 0);
            if (rectOuterBorderVirtualInputs.Visibility == Visibility.Visible) RevertOpacities();
            TurnOnVirtualInputsThumbnailClickRegion();
            HideVirtualInputsOuterBorder();
        }

        private void vbVirtualInputs_MouseLeave(object sender, RoutedEventArgs e)
        {
            VirtualInputsMouseLeave();
        }


        private void btnPTT_Click(object sender, RoutedEventArgs e)
        {
            // Selecting PTT dims the three hardware thumbnails to 0.2.
            vbControllers.Opacity = .2;
            vbRemoteInputs.Opacity = .2;
            vbVirtualInputs.Opacity = .2;

            // The PTT-selected storyboard plays only the first time through this shared flag.
            // After that, only the reference visibilities are switched.
            if (!SbHasPlayed)
            {
                vbTopRemoteInputRef.Visibility = Visibility.Hidden;
                vbTopControllerRef.Visibility = Visibility.Visible;
                _storyboardPttSelected.Begin();
                SbHasPlayed = true;
            }
            else
            {
                vbTopRemoteInputRef.Visibility = Visibility.Hidden;
                vbTopControllerRef.Visibility = Visibility.Visible;
            }

            // Keeps PTT and the photo sensor mutually exclusive from this side as well.
            btnPhotoSensor.IsChecked = false;
        }

        private void HideControllerOuterBorder()
        {
            // The controller border has five variants, and all are toggled together.
            // ShowControllerOuterBorder sets the same five.
            outerBorderController.Visibility = Visibility.Hidden;
            outerBorderController1.Visibility = Visibility.Hidden;
            outerBorderController2.Visibility = Visibility.Hidden;
            outerBorderController4.Visibility = Visibility.Hidden;
            outerBorderController6.Visibility = Visibility.Hidden;
        }

        private void HideRemoteInputsOuterBorder()
        {
            outerBorderRemoteInputs.Visibility = Visibility.Hidden;
        }

        private void HideVirtualInputsOuterBorder()
        {
            rectOuterBorderVirtualInputs.Visibility = Visibility.Hidden;
        }

        private void ShowControllerOuterBorder()
        {
            outerBorderController.Visibility = Visibility.Visible;
            outerBorderController1.Visibility = Visibility.Visible;
            outerBorderController2.Visibility = Visibility.Visible;
            outerBorderController4.Visibility = Visibility.Visible;
            outerBorderController6.Visibility = Visibility.Visible;
        }

        private void ShowRemoteInputsOuterBorder()
        {
            outerBorderRemoteInputs.Visibility = Visibility.Visible;
        }

        private void TurnOffControllerThumbnailClickRegion()
        {
            // The five controller click rectangles match the five outer borders. Hiding them lets
            // clicks reach the enlarged controller.
            rectClickController.Visibility = Visibility.Hidden;
            rectClickController1.Visibility = Visibility.Hidden;
            rectClickController2.Visibility = Visibility.Hidden;
            rectClickController4.Visibility = Visibility.Hidden;
            rectClickController6.Visibility = Visibility.Hidden;
        }

        private void TurnOnControllerThumbnailClickRegion()
        {
            rectClickController.Visibility = Visibility.Visible;
            rectClickController1.Visibility = Visibility.Visible;
            rectClickController2.Visibility = Visibility.Visible;
            rectClickController4.Visibility = Visibility.Visible;
            rectClickController6.Visibility = Visibility.Visible;
        }

        private void TurnOffRemoteInputsThumbnailClickRegion()
        {
            rectRemoteInputsClick.Visibility = Visibility.Hidden;
        }

        private void TurnOnRemoteInputsThumbnailClickRegion()
        {
            rectRemoteInputsClick.Visibility = Visibility.Visible;
        }

        private void TurnOffVirtualInputsThumbnailClickRegion()
        {
            rectVirtualInputsClick.Visibility = Visibility.Hidden;
        }

        private void TurnOnVirtualInputsThumbnailClickRegion()
        {
            rectVirtualInputsClick.Visibility = Visibility.Visible;
        }
        #endregion

        private void btnSaveChanges_Click(object sender, RoutedEventArgs e)
        {
            // Writes the current user settings to disk.
            Settings.Default.Save();
        }



        private void ThemeCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // Themes can always be applied, so the command is always enabled. Marking it handled
            // stops the query from routing further.
            e.CanExecute = true;
            e.Handled = true;
        }

        private void ThemeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e == null)
                throw new ArgumentNullException("e", "Theme Name is not specified.");
            // The command parameter must be the theme name string.
            ChangeTheme((string)e.Parameter);
        }

        private void ChangeTheme(string themeName)
        {
            // A null or empty name throws before any resource change.
            if (string.IsNullOrEmpty(themeName))
                throw new ArgumentException("Theme Name is empty.", "themeName");

            // The compare ignores case, so "lighttheme" while "LightTheme" is active changes
            // nothing.
            if (string.Compare(themeName, _currentThemeName, true) != 0)
            {
                // Replaces merged dictionary 0 of the application resources. The theme must live
                // at that index, and the list must already have an entry there or the indexer
                // throws.
                Application.Current.Resources.MergedDictionaries[0] = ThemeFactory.GetResourceDictionary(themeName);

                _currentThemeName = themeName;

                Settings.Default.Theme = themeName;

                #region SetColorMode from ChangeTheme Helper Method
                // This switch is case-sensitive, unlike the check above. A name that differs only
                // in case, or any unlisted theme, still loads its dictionary but leaves ColorMode
                // unchanged.
                switch (themeName)
                {
                    case "DefaultTheme":
                        Settings.Default.ColorMode = ColorMode.Dark;
                        break;
                    case "LightTheme":
                        Settings.Default.ColorMode = ColorMode.Default;
                        break;
                    case "BlueTheme":
                        Settings.Default.ColorMode = ColorMode.Blue;
                        break;
                    case "GreenTheme":
                        Settings.Default.ColorMode = ColorMode.Green;
                        break;
                    default:
                        break;
                }
                #endregion
                Settings.Default.Save();
            }
        }
        private void btnRestoreDefault_Click(object sender, RoutedEventArgs e)
        {
            // Nothing changes unless the confirmation dialog returns true.
            ConfirmRestore confirmRestore = new ConfirmRestore();
            confirmRestore.ShowDialog();
            if (confirmRestore.DialogResult == true)
            {
                Settings.Default.BeginnerMode = true;
                Settings.Default.FullMode = false;
                Settings.Default.ColorMode = ColorMode.Dark;
                Settings.Default.Theme = "DefaultTheme";
                // ChangeTheme skips everything when DefaultTheme is already active, so the
                // explicit Save below is what persists the reset mode flags in that case.
                ChangeTheme(Alrano.CanCom.Properties.Settings.Default.Theme);
                Settings.Default.Save();
            }
        }

        #region GridEventHandlers

        private void btnOutputsOk_Click(object sender, RoutedEventArgs e)
        {
            // Removing the storyboard releases its hold on animated properties, so the Hidden
            // visibility set next takes effect.
            _storyboardBegModeOutputsPage.Remove();
            gridOutputs.Visibility = System.Windows.Visibility.Hidden;
        }
        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            _storyboardSelectInputGridOn.Remove();
        }

        private void btnNavOptionsOk_Click(object sender, RoutedEventArgs e)
        {
            gridNavOptions.Visibility = System.Windows.Visibility.Hidden;
            rectBlockOutClicking.Visibility = System.Windows.Visibility.Hidden;
            // Marks the navigation tutorial as seen so the main-menu OK button does not start it
            // again.
            HasPlayed = true;
            _storyboardNavOptionsGridOn.Remove();
        }

        private void btnMainMenuOk_Click(object sender, RoutedEventArgs e)
        {
            //if Beginner Mode is activated, start the tutorial
            gridMainMenu.Visibility = System.Windows.Visibility.Hidden;
            if (chkbxBeginnerMode.IsChecked == true)
            {
                // In beginner mode the main-menu tutorial ends and the navigation-options tutorial
                // follows once.
                _storyboardMainMenu.Remove();
                if (!HasPlayed)
                    _storyboardNavOptionsGridOn.Begin();
            }
            rectBlockOutClicking.Visibility = System.Windows.Visibility.Hidden;

        }

        private void btnEndBeginnerModeOk_Click(object sender, RoutedEventArgs e)
        {
            gridEndBeginnerMode.Visibility = Visibility.Hidden;
            rectBlockOutClicking.Visibility = Visibility.Hidden;
            gridBeginnerMode.Visibility = Visibility.Hidden;
            // Ending beginner mode unchecks the checkbox, which also runs
            // chkbxBeginnerMode_Unchecked.
            chkbxBeginnerMode.IsChecked = false;
            _storyboardEndBeginnerMode.Remove();
        }

        private void btnActionsNavOk_Click(object sender, RoutedEventArgs e)
        {
            _storyboardButtonActionsNav1stTimeClick.Remove();
            gridActionsNav.Visibility = System.Windows.Visibility.Hidden;
            rectBlockOutClicking.Visibility = System.Windows.Visibility.Hidden;
        }

        private void btnBeginMode_Click(object sender, RoutedEventArgs e)
        {
            if (chkbxBeginnerMode.IsChecked == true)
                gridBeginCheckbox.Visibility = Visibility.Hidden;
        }

        private void btnNoBoxOk_Click(object sender, RoutedEventArgs e)
        {
            gridNoInterfaceBoxConnected.Visibility = System.Windows.Visibility.Hidden;
        }

        private void btnViewEula_Click(object sender, RoutedEventArgs e)
        {
            Eula window = new Eula();
            window.HideAgreementButtons();
            window.ShowDialog();
        }

        private void chkbxBeginnerMode_Checked(object sender, RoutedEventArgs e)
        {
            // The grids are checked for null because the checkbox can raise Checked before all
            // four named grids are assigned.
            if (gridStartPage != null && gridSettingsPage != null && gridBeginCheckbox != null && gridEndBeginnerMode != null)
            {
                // The beginner hint shows only on the start page when the settings page is not
                // covering it.
                if (gridStartPage.Visibility == Visibility.Visible && gridSettingsPage.Visibility != Visibility.Visible)
                    gridBeginCheckbox.Visibility = Visibility.Visible;
                if (gridEndBeginnerMode.Visibility == Visibility.Visible)
                    gridEndBeginnerMode.Visibility = Visibility.Hidden;
            }
        }

        private void chkbxBeginnerMode_Unchecked(object sender, RoutedEventArgs e)
        {
            gridBeginCheckbox.Visibility = Visibility.Hidden;
        }

        private void chkbxBeginnerModeSettingsPage_Click(object sender, RoutedEventArgs e)
        {
            gridEndBeginnerMode.Visibility = System.Windows.Visibility.Hidden;
            gridOutputs.Visibility = System.Windows.Visibility.Hidden;
            rectBlockOutClicking.Visibility = System.Windows.Visibility.Hidden;
        }

        private void chkbxFullModeSettingsPage_CheckedChanged(object sender, RoutedEventArgs e)
        {
            // Full mode shows the virtual inputs thumbnail, and turning it off hides it.
            if (chkbxFullModeSettingsPage.IsChecked == true)
            {
                vbVirtualInputs.Visibility = System.Windows.Visibility.Visible;
            }
            else
            {
                vbVirtualInputs.Visibility = System.Windows.Visibility.Hidden;
            }
        }

        private void btnOrb_Click(object sender, RoutedEventArgs e)
        {
            // Opens the orb flyout. HideOrbFlyoutMenu closes it with the matching off storyboard.
            _storyboardNewOrbMenu.Begin();
        }
        private void btnSettings_Click(object sender, RoutedEventArgs e)
        {
            HideOrbFlyoutMenu();
            gridHelp_Page.Visibility = Visibility.Hidden;
        }

        private void btnHelpOrb_Click(object sender, RoutedEventArgs e)
        {
            HideOrbFlyoutMenu();
            // Opening help while the settings page is visible plays the settings page exit
            // animation.
            if (gridSettingsPage.Visibility == Visibility.Visible)
                _storyboardSettingsPageOff.Begin();
        }

        private void HideOrbFlyoutMenu()
        {
            // The off animation starts only when the menu is fully shown. A half-faded or hidden
            // menu is left to its running animation.
            if (gridOrbMenu.Visibility == Visibility.Visible && gridOrbMenu.Opacity == 1)
                _storyboardNewOrbMenuOff.Begin();
        }
        private void Window_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Any click outside the menu area closes the orb flyout. Preview handling sees the
            // click before child controls handle it.
            if (!gridMenu.IsMouseOver) HideOrbFlyoutMenu();
        }

        private void ad_CheckForUpdateProgressChanged(object sender, System.Deployment.Application.DeploymentProgressChangedEventArgs e)
        {
            // All sizes are shown in kilobytes by integer division. 1,536,000 of 3,072,000 bytes
            // becomes "1500 K of 3000 K", and the progress bar uses the same units.
            StringBuilder sb = new StringBuilder();
            sb.Append(Properties.Resources.downloadingColonSpace);
            sb.AppendFormat(CultureInfo.CurrentUICulture, "{0}", GetProgressString(e.State));
            sb.Append(Properties.Resources.periodSpace);
            sb.AppendFormat(CultureInfo.CurrentUICulture, "{0}", e.BytesCompleted / 1024);
            sb.Append(Properties.Resources.KSpaceOfSpace);
            sb.AppendFormat(CultureInfo.CurrentUICulture, "{0}", e.BytesTotal / 1024);
            sb.Append(Properties.Resources.KSpaceDownloaded);
            lblUpdateStatus.Content = sb.ToString();
            progressBarUpdateProgress.Maximum = e.BytesTotal / 1024;
            progressBarUpdateProgress.Value = e.BytesCompleted / 1024;
        }

        private void ad_UpdateCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // The flag is cleared first so a failed update can be retried.
            _updateInProgress = false;
            if (e.Error != null)
            {
                MessageBox.Show("ERROR: Could not retrieve new version of the application.\n" +
                    "Please report this error to the system administrator.");
            }
            else
            {
                lblUpdateStatus.Content = "Click the 'Download and Install Update' button to begin updating...";

                gridObtainUpdate.Visibility = Visibility.Hidden;
                // After a successful download the update popup is swapped for a relaunch notice,
                // because the new version only runs after a restart.
                gridPleaseRelaunch.Visibility = Visibility.Visible;
                progressBarUpdateProgress.Value = 0;

                ApplicationDeployment ad = ApplicationDeployment.CurrentDeployment;
                Alrano.CanCom.LicenseService.WeLicense l = new Alrano.CanCom.LicenseService.WeLicense();
                // Reports the new version to the license service, identified by the first four
                // elements of the activation key concatenated.
                l.UpdateVersion(ActivationItem.ActivationKey[0]
                              + ActivationItem.ActivationKey[1]
                              + ActivationItem.ActivationKey[2]
                              + ActivationItem.ActivationKey[3],
                                 ad.UpdatedVersion.ToString());
                
            }
        }

        private void btnCloseObtainUpdatePopUp_Click(object sender, RoutedEventArgs e)
        {
            gridObtainUpdate.Visibility = Visibility.Hidden;
            lblRequestSuccessful.Visibility = Visibility.Hidden;
        }

        private void btnDownloadAndInstallUpdate_Click(object sender, RoutedEventArgs e)
        {
            UpdateApplication();
        }

        private void btnPleaseRelaunchOk_Click(object sender, RoutedEventArgs e)
        {
            gridPleaseRelaunch.Visibility = Visibility.Hidden;
        }

        private void btnUpdate_Click(object sender, RoutedEventArgs e)
        {
            gridObtainUpdate.Visibility = Visibility.Visible;
        }

        private string GetProgressString(System.Deployment.Application.DeploymentProgressState state)
        {
            // Any state other than the two listed, including the deployment-manifest download, is
            // reported as the deployment manifest.
            switch (state)
            {
                case System.Deployment.Application.DeploymentProgressState.DownloadingApplicationFiles:
                    return "application files";
                case System.Deployment.Application.DeploymentProgressState.DownloadingApplicationInformation:
                    return "application manifest";
                default:
                    return "deployment manifest";
            }
        }

        private void UpdateApplication()
        {
            // Nothing happens for a non-network-deployed install or while an update is already
            // running.
            if (ApplicationDeployment.IsNetworkDeployed && !_updateInProgress)
            {
                ApplicationDeployment ad = ApplicationDeployment.CurrentDeployment;
                // The handlers are detached before being attached, so repeated clicks do not add
                // further subscriptions to the same deployment object.
                ad.UpdateProgressChanged -= ad_CheckForUpdateProgressChanged;
                ad.UpdateCompleted -= ad_UpdateCompleted;
                ad.UpdateProgressChanged += ad_CheckForUpdateProgressChanged;
                ad.UpdateCompleted += ad_UpdateCompleted;
                ad.UpdateAsync();
                _updateInProgress = true;
            }
        }
#endregion
        private void buttonSimulator_Click(object sender, RoutedEventArgs e)
        {
            // A minimized simulator is restored, a visible one is brought to the front, and a
            // hidden one is shown.
            if (simulator.WindowState == WindowState.Minimized) 
                simulator.WindowState = WindowState.Normal;
            else if (simulator.Visibility == Visibility.Visible) simulator.Activate();
            else simulator.Show();
        }

        #region RadioButtonEventHandlers
        private void radioButtonRegisterSoftware_Click(object sender, RoutedEventArgs e)
        {
            // Registering again from the menu still ends the application if registration did not
            // succeed.
            ShowRegistration();
            if (!ActivationItem.IsRegistered)
                Application.Current.Shutdown();
        }
        #endregion

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs after the constructor. An install that is still unregistered after the startup
            // dialog is shut down here.
            if (!ActivationItem.IsRegistered)
                Application.Current.Shutdown();
        }
        public void CheckButtonActionsAndPlayButtonActionNavBarOn()
        {
            // The button-actions nav bar animation plays only when switching into button actions,
            // not when moving between its sub-pages.
            if (radioButtonButtonActions.IsChecked == false)
            {
                radioButtonButtonActions.IsChecked = true;
                _storyboardButtonActionNavBarOn.Begin();
            }
        }

        public void HandleCanComPageChanged(CanComPage newPage, bool isNewConfiguration)
        {
            // Sets the flag that the SelectInput case reads to decide whether to create fresh
            // control head and controller objects.
            PageNavigator.IsNewConfiguration = isNewConfiguration;
            HandleCanComPageChanged(newPage);
        }

        public void HandleCanComPageChanged(CanComPage newPage)
        {
            // Each case prepares controls for the target page. The shared steps after the switch
            // then record the page. Some cases redirect newPage or set CurrentPage themselves,
            // which changes whether the page-up animation below plays.
            switch (newPage)
            {
                case CanComPage.SelectHardware:
                    SetUpMainNavForChooseHardwareOrSelectInput(newPage, true);
                    break;

                case CanComPage.SelectInput:
                    {
                        // Hardware selection stays disabled on input selection, so the chosen
                        // hardware cannot be changed from here.
                        SetUpMainNavForChooseHardwareOrSelectInput(newPage, false);
                        ControllersAreHitTestVisible();
                        _storyboardInitialSelectInputScreen.Begin();

                        //this updates the thumbnails after checking new file has been worked on
                        if (PageNavigator.IsNewConfiguration)
                        {

                            // A new configuration gets a fresh control head and controller built
                            // from the identifiers picked on the hardware page. The flag is then
                            // cleared so later visits keep those objects.
                            CurrentControlHead = CoreControlHead.CreateNewControlHead(ControlHeadIdentifier);
                            CurrentController = CoreController.CreateAmplifierIOModule(ArmIdentifier, 0);
                            CurrentController.ConfigurationVersion = ApplicationDeployment.IsNetworkDeployed
                                                                         ?
                                                                             ApplicationDeployment.CurrentDeployment.
                                                                             CurrentVersion.ToString()
                                                                         :
                                                                             Assembly.GetCallingAssembly().GetName().
                                                                             Version.ToString();

                            PageNavigator.IsNewConfiguration = false;
                        }

                        //If the controllers change, the Visibility of the Push-to-Talk Button on Select Your Inputs page might have changed
                        btnPTT.Visibility = CurrentControlHead.PushToTalkVisibility;
                        if (btnPTT.Visibility == Visibility.Visible)
                            btnPTT.Opacity = 1;
                    }
                    break;

                case CanComPage.ButtonProperties:
                    if (radioButtonButtonProperties.IsChecked == false)
                        radioButtonButtonProperties.IsChecked = true;

                    // Virtual inputs appear only in full mode.
                    // SetUpMainNavForChooseHardwareOrSelectInput hides them again on the hardware
                    // pages.
                    if (Settings.Default.FullMode)
                        vbVirtualInputs.Visibility = System.Windows.Visibility.Visible;

                    vbPhotoSensor.Opacity = 1;

                    // Reaching button properties unlocks the main navigation buttons that the
                    // hardware pages disable.
                    radioButtonButtonProperties.IsEnabled = true;
                    radioButtonButtonActions.IsEnabled = true;
                    radioButtonPriorities.IsEnabled = true;
                    radioButtonCompleted.IsEnabled = true;
                    buttonSimulator.IsEnabled = true;
                    radioButtonButtonProperties.IsHitTestVisible = true;

                    if (gridButtonActionNavBar.IsVisible)
                        _storyboardButtonActionNavBarOff.Begin();
                    break;

                case CanComPage.ButtonActions:
                    // The page-up and nav-bar animations play only when entering from outside the
                    // button-actions group.
                    if (!PageNavigator.CurrentPageIsButtonActionPage())
                    {
                        _storybaordCanComPageUp.Begin();
                        _storyboardButtonActionNavBarOn.Begin();
                    }
                    if (chkbxBeginnerMode.IsChecked == true)
                        _storyboardButtonActionsNav1stTimeClick.Begin();

                    // EndOfPages means no button-actions sub-page has been visited since hardware
                    // selection, so the first visit lands on Inputs. Otherwise the last visited
                    // sub-page is reopened.
                    if (PageNavigator.PreviousButtonActionsPage == CanComPage.EndOfPages)
                    {
                        navControlButtonsPage.NavigationItemSelected = true;
                        newPage = CanComPage.Inputs;
                        PageNavigator.CurrentPage = CanComPage.Inputs;
                    }
                    else
                    {
                        PageNavigator.CurrentPage = PageNavigator.PreviousButtonActionsPage;
                        newPage = PageNavigator.CurrentPage;
                    }
                    break;
                // Each button-actions sub-page makes sure the section radio button and nav bar are
                // on, then marks its own navigation item selected.
                case CanComPage.Inputs:
                    CheckButtonActionsAndPlayButtonActionNavBarOn();
                    navControlButtonsPage.NavigationItemSelected = true;
                    break;
                case CanComPage.Outputs:
                    CheckButtonActionsAndPlayButtonActionNavBarOn();
                    navControlOutputsPage.NavigationItemSelected = true;
                    // In beginner mode the outputs page plays its tutorial. The tones page plays
                    // the end-of-tutorial storyboard.
                    if (chkbxBeginnerMode.IsChecked == true)
                        _storyboardBegModeOutputsPage.Begin();
                    break;
                case CanComPage.Tones:
                    CheckButtonActionsAndPlayButtonActionNavBarOn();
                    navControlTonesPage.NavigationItemSelected = true;
                    if (chkbxBeginnerMode.IsChecked == true)
                        _storyboardEndBeginnerMode.Begin();
                    break;
                case CanComPage.Lightbar:
                    CheckButtonActionsAndPlayButtonActionNavBarOn();
                    navControlLightbarPage.NavigationItemSelected = true;
                    break;
                case CanComPage.TrafficAdvisor:
                    CheckButtonActionsAndPlayButtonActionNavBarOn();
                    navControlTrafficAdvisorPage.NavigationItemSelected = true;
                    break;
                case CanComPage.CadenceAndParallelMode:
                    CheckButtonActionsAndPlayButtonActionNavBarOn();
                    navControlIntensityPage.NavigationItemSelected = true;
                    break;
                case CanComPage.ActivityTone:
                    CheckButtonActionsAndPlayButtonActionNavBarOn();
                    navControlActivityTonePage.NavigationItemSelected = true;
                    break;
                case CanComPage.Priorities:
                    if (radioButtonPriorities.IsChecked == false)
                        radioButtonPriorities.IsChecked = true;

                    if (gridButtonActionNavBar.IsVisible)
                        _storyboardButtonActionNavBarOff.Begin();
                    break;
                case CanComPage.Settings:
                    if (radioButtonCompleted.IsChecked == false)
                        radioButtonCompleted.IsChecked = true;

                    if (gridButtonActionNavBar.IsVisible)
                        _storyboardButtonActionNavBarOff.Begin();
                    break;
            }
            // Compared before CurrentPage is overwritten. The page-up animation plays only for a
            // real page change. Cases that already set CurrentPage to newPage skip it.
            if (PageNavigator.CurrentPage != newPage)
                _storybaordCanComPageUp.Begin();

            // Must run before the assignment below, because it receives the page being left.
            PageNavigator.UpdatePreviousButtonActionsPage(PageNavigator.CurrentPage);

            PageNavigator.CurrentPage = newPage;
        }

        private void NavigateNextOrBackCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void NavigateNextOrBackCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e == null)
                throw new ArgumentNullException("e", "Next or Back not specified.");

            // The parameter must be a string. It is compared case-insensitively with the localized
            // Next and Back resource strings.
            string next = (string)e.Parameter;

            if (string.Compare(next, Alrano.CanCom.Properties.Resources.Next, true) == 0)
            {
                //If next is EndOfPages, aka invalid page
                if (PageNavigator.NextPage != CanComPage.EndOfPages) HandleCanComPageChanged(PageNavigator.NextPage);
            }
            else if (string.Compare(next, Alrano.CanCom.Properties.Resources.Back, true) == 0)
            {
                //If back is EndOfPages, aka invalid page
                if (PageNavigator.PreviousPage != CanComPage.EndOfPages) HandleCanComPageChanged(PageNavigator.PreviousPage);
            }
        }

        private void PageChangedCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            e.CanExecute = true;
            e.Handled = true;
        }

        private void PageChangedCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e == null)
                throw new ArgumentNullException("e", "CanComPage not specified.");

            // The parameter must be a boxed CanComPage. Null or any other type makes this unboxing
            // cast throw.
            HandleCanComPageChanged((CanComPage)e.Parameter);
        }

        public void SetUpMainNavForChooseHardwareOrSelectInput(CanComPage newPage, bool radioButtonHardwareEnabled)
        {
            // The page-up animation plays only when arriving from outside the hardware section.
            if (radioButtonHardware.IsChecked == false)
                _storybaordCanComPageUp.Begin();
            radioButtonHardware.IsChecked = true;
            // On SelectHardware the hardware button is enabled and the hardware page shown. On
            // SelectInput both are disabled and hidden.
            radioButtonHardware.IsEnabled = radioButtonHardwareEnabled;
            radioButtonButtonProperties.IsEnabled = false;
            radioButtonButtonActions.IsEnabled = false;
            radioButtonPriorities.IsEnabled = false;
            radioButtonCompleted.IsEnabled = false;
            buttonSimulator.IsEnabled = false;
            if (gridStartPage.Visibility == Visibility.Visible)
            {
                _storyboardStartPageOff.Begin();
            }
            if (gridButtonActionNavBar.IsVisible)
                _storyboardButtonActionNavBarOff.Begin();
            gridHardware_Page.Visibility = radioButtonHardwareEnabled ? Visibility.Visible : Visibility.Hidden;
            PageNavigator.CurrentPage = newPage;
            // Resetting to EndOfPages makes the next button-actions visit start at Inputs.
            PageNavigator.PreviousButtonActionsPage = CanComPage.EndOfPages;
            vbVirtualInputs.Visibility = System.Windows.Visibility.Hidden;
            vbPhotoSensor.Opacity = 0;

        }

        private void SetupCommandBindings()
        {
            CommandBinding commandBinding;

            // Each command binding handles a routed command that reaches this window. Commands
            // without a CanExecute handler here are always enabled, and paste input is the only
            // one given its own CanExecute.
            commandBinding = new CommandBinding(ApplicationCommands.Close);
            commandBinding.Executed += closeCommandBinding_Executed;
			this.CommandBindings.Add(commandBinding);

            commandBinding = new CommandBinding(AmplifierIOModuleCommands.CopyInputCommand);
            commandBinding.Executed += copyInputCommandBinding_Executed;
            this.CommandBindings.Add(commandBinding);

            commandBinding = new CommandBinding(AmplifierIOModuleCommands.ExtractCommand);
            commandBinding.Executed += extractCommandBinding_Executed;
            this.CommandBindings.Add(commandBinding);

            commandBinding = new CommandBinding(AmplifierIOModuleCommands.FindElementReferencesCommand);
            commandBinding.Executed += findElementReferencesCommandBinding_Executed;
            this.CommandBindings.Add(commandBinding);

            commandBinding = new CommandBinding(AmplifierIOModuleCommands.FindInputReferencesCommand);
            commandBinding.Executed += findInputReferencesCommandBinding_Executed;
            this.CommandBindings.Add(commandBinding);

            commandBinding = new CommandBinding(ApplicationCommands.Help);
            commandBinding.Executed += helpCommandBinding_Executed;
            this.CommandBindings.Add(commandBinding);

            commandBinding = new CommandBinding(InputCommands.InputSelectedCommand);
            commandBinding.Executed += inputSelectedCommandBinding_Executed;
            this.CommandBindings.Add(commandBinding);

            commandBinding = new CommandBinding(ApplicationCommands.New);
            commandBinding.Executed += newCommandBinding_Executed;
            this.CommandBindings.Add(commandBinding);

            commandBinding = new CommandBinding(ApplicationCommands.Open);
            commandBinding.Executed += openCommandBinding_Executed;
            this.CommandBindings.Add(commandBinding);

            commandBinding = new CommandBinding(AmplifierIOModuleCommands.PasteInputCommand);
            commandBinding.CanExecute += pasteInputCommandBinding_CanExecute;
            commandBinding.Executed += pasteInputCommandBinding_Executed;
            this.CommandBindings.Add(commandBinding);

            commandBinding = new CommandBinding(AmplifierIOModuleCommands.RestoreDefaultCommand);
            commandBinding.Executed += restoreDefaultCommandBinding_Executed;
            this.CommandBindings.Add(commandBinding);

            commandBinding = new CommandBinding(ApplicationCommands.Save);
            commandBinding.Executed += saveCommandBinding_Executed;
            this.CommandBindings.Add(commandBinding);

            commandBinding = new CommandBinding(ApplicationCommands.SaveAs);
            commandBinding.Executed += saveAsCommandBinding_Executed;
            this.CommandBindings.Add(commandBinding);

            commandBinding = new CommandBinding(AmplifierIOModuleCommands.TransferCommand);
            commandBinding.Executed += TransferCommandBinding_Executed;
            this.CommandBindings.Add(commandBinding);


            //Set up the CanCom PageChanged Command
            this.CommandBindings.Add(new CommandBinding(GlobalCommands.PageChangedCommand, PageChangedCommand_Executed, PageChangedCommand_CanExecute));
            //Set up the CanCom ThemeCommand
            this.CommandBindings.Add(new CommandBinding(GlobalCommands.ThemeCommand, ThemeCommand_Executed, ThemeCommand_CanExecute));
            //Set up the CanCom NavigateNextOrBack Command
            this.CommandBindings.Add(new CommandBinding(GlobalCommands.NavigateNextOrBackCommand, NavigateNextOrBackCommand_Executed, NavigateNextOrBackCommand_CanExecute));
        }

        private void closeCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Closing proceeds unless the save prompt was cancelled. PromptUserToSave may already
            // have closed the window, and then this call closes it again.
            if (HandleFileNewOpenCloseOperations(true) != WindowResult.Cancel)
                CloseAndDispose();
        }

        private void copyInputCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CoreInput input = e.Parameter as CoreInput;

            if (input != null)
            {
                if (input == null)
                    throw new ArgumentException("Object must be type of CoreInput", "e.Parameter");

                // Stores a clone in the static CoreController.CopyInput, so later edits to the
                // source input do not reach the copy. Paste reads and compares against it.
                CoreController.CopyInput = input.Clone() as CoreInput;
            }
        }

        private void findElementReferencesCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The target is picked in order: the last selected output when the outputs page is
            // visible, then the last selected lightbar item, then the active constrained item.
            if (outputsPage.IsVisible && outputsPage.SelectedOutputsCount > 0)
            {
				CoreOutput output = outputsPage.SelectedOutputsStack[outputsPage.SelectedOutputsCount - 1];
                _findAllReferences.ReferenceObject = output;
                _findAllReferences.References = CurrentController.FindAllReferences(output);
            }
            else if(lightbarPage.IsVisible && lightbarPage.Lightbar.SelectedItems.Count > 0)
            {
                ImportLightbarOutput selectedLightbarItem = lightbarPage.Lightbar.SelectedItems[lightbarPage.Lightbar.SelectedItems.Count - 1];
                _findAllReferences.ReferenceObject = selectedLightbarItem;
                _findAllReferences.References = CurrentController.FindAllReferences(selectedLightbarItem);
            }
            else
            {
                _findAllReferences.ReferenceObject = ActiveConstrainedItem;
                _findAllReferences.References = CurrentController.FindAllReferences(ActiveConstrainedItem);
            }

            // The single references window is shown and activated after its object and results are
            // replaced.
            _findAllReferences.Visibility = Visibility.Visible;
            _findAllReferences.Activate();
        }


        private void findInputReferencesCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CoreInput input = e.Parameter as CoreInput;

            // Non-CoreInput parameters are ignored, and the references window is left as it was.
            if (input != null)
            {
                _findAllReferences.ReferenceObject = input;
                _findAllReferences.References = CurrentController.FindAllReferences(input);
                _findAllReferences.Visibility = Visibility.Visible;
                _findAllReferences.Activate();
            }
        }

        private void helpCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            HideOrbFlyoutMenu();
        }

        private void inputSelectedCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Selection source precedence: remote input, then virtual input, then PTT, then photo
            // sensor, with the control head as the fallback when all are null.
            if (remoteInputs.SelectionTypeRemoteInput != null)
                SelectionType = remoteInputs.SelectionTypeRemoteInput;
            else if(userControlVirtualInputs.SelectionTypeVirtualInput != null)
                SelectionType = userControlVirtualInputs.SelectionTypeVirtualInput;
            else if (SelectionTypePtt != null)
                SelectionType = SelectionTypePtt;
            else if (SelectionTypePhotoSensor != null)
                SelectionType = SelectionTypePhotoSensor;
            else SelectionType = "ControlHead";

            // A click while every thumbnail is shrunk, other than PTT or photo sensor, only clears
            // the reference results. The active input stays unchanged until the relevant thumbnail
            // is enlarged.
            if (!ControllerIsMaximized() && !SelectionType.Equals("PTT") && !SelectionType.Equals("PhotoSensor"))
            {
                if (_findAllReferences != null)
                    _findAllReferences.References = new System.Collections.ObjectModel.ObservableCollection<CoreFindReference>();
                return;
            }
            
            // Lighthead selections belong to the previous input and are cleared first.
            lightbarPage.ClearSelectedLightheads();

            if (SelectionType != null)
            {
                switch (SelectionType)
                {
                    case "ControlHead":
                        if (!SbHasPlayed)
                        {
                            _storyboardSelectedButtonPullingOff.Begin();
                            SbHasPlayed = true;
                        }
                        vbTopRemoteInputRef.Visibility = Visibility.Hidden;
                        vbTopControllerRef.Visibility = Visibility.Visible;
                        // The argument order is controllers, PTT, remote inputs, virtual inputs,
                        // photo sensor. The chosen source goes to full opacity and the rest to
                        // 0.2.
                        UpdateHardwareOpacities(1, .2, .2, .2, .2);
                        HideControllerOuterBorder();
                        // Reuses the leave handler to shrink the controller and restore its click
                        // regions after the pick.
                        ControllerRectangle_MouseLeave(sender, (RoutedEventArgs)e);
                        break;
                    case "RemoteInput":
                        if (!SbHasPlayed)
                        {
                            _storyboardRemoteInputsButtonPullingOff.Begin();
                            SbHasPlayed = true;
                        }
                        vbTopControllerRef.Visibility = Visibility.Hidden;
                        vbTopRemoteInputRef.Visibility = Visibility.Visible;
                        UpdateHardwareOpacities(.2, .2, 1, .2, .2);                    HideRemoteInputsOuterBorder();
                        vbRemoteInputs_MouseLeave(sender, (RoutedEventArgs)e);
                        break;
                    case "VirtualInput":
                        if (!SbHasPlayed)
                        {
                            _storyboardSelectedButtonPullingOff.Begin();
                            SbHasPlayed = true;
                        }
                        vbTopControllerRef.Visibility = Visibility.Hidden;
                        vbTopRemoteInputRef.Visibility = Visibility.Visible;
                        UpdateHardwareOpacities(.2, .2, .2, 1, .2);                    HideVirtualInputsOuterBorder();
                        vbVirtualInputs_MouseLeave(sender, (RoutedEventArgs)e);
                        break;
                    case "PTT":
                        UpdateHardwareOpacities(.2, 1, .2, .2, .2);
                        break;
                    case "PhotoSensor":
                        UpdateHardwareOpacities(.2, .2, .2, .2, 1);
                        break;
                }
            }

            // Resets the one-shot selection strings so the next selection is decided afresh. The
            // photo sensor string is not reset here.
            remoteInputs.SelectionTypeRemoteInput = null;
            userControlVirtualInputs.SelectionTypeVirtualInput = null;
            SelectionTypePtt = null;
            // The wait cursor covers the layout reset and input switch. The finally block restores
            // the arrow even if a step throws.
            this.Cursor = Cursors.Wait;
            try
            {
                // Every thumbnail returns to shrunken, clickable, borderless form, whichever one
                // was enlarged.
                controllerShrink();
                remoteInputsShrink();
                VirtualInputsShrink();
                SpecialHHSMargins();
                TurnOnRemoteInputsThumbnailClickRegion();
                TurnOnControllerThumbnailClickRegion();
                TurnOnVirtualInputsThumbnailClickRegion();
                HideControllerOuterBorder();
                HideRemoteInputsOuterBorder();
                HideVirtualInputsOuterBorder();

                btnPTT.HorizontalAlignment = HorizontalAlignment.Right;
                vbRemoteInputs.Margin = new Thickness(0, 244.041, 4.509, 0); 

                // The command's original source must be a button whose DataContext is a CoreInput.
                var selectedButton = e.OriginalSource as ButtonBase;
                // Before switching to the lightbar input (55), the current input is remembered so
                // lightbar removal can go back to it.
                if ((selectedButton.DataContext as CoreInput).PhysicalId == 55)
                    _previousActiveInput = ActiveInput;
                ActiveInput = selectedButton.DataContext as CoreInput;

                stateNav.HideAdvancedOptions();
                // Advanced options are hidden and the constrained item cleared, so nothing from
                // the previous input stays selected.
                ActiveConstrainedItem = null;
            }
            finally
            {
                this.Cursor = Cursors.Arrow;
            }

            // The first pick from input selection moves straight on to button properties.
            if(PageNavigator.CurrentPage == CanComPage.SelectInput)
            HandleCanComPageChanged(CanComPage.ButtonProperties);

            if(_findAllReferences != null)
                _findAllReferences.References = new System.Collections.ObjectModel.ObservableCollection<CoreFindReference>();
        }

        private void newCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // Only button-raised New commands are handled. The two buttons are told apart by
            // element name.
            if (!(e.OriginalSource is ButtonBase)) return;
            if (((ButtonBase)e.OriginalSource).Name == btnCreate.Name)
            {
                // The start-page create button needs no save prompt, because no configuration is
                // loaded yet.
                ClearOldPropertiesForNewHardware();
                if (chkbxBeginnerMode.IsChecked == true && gridBeginnerMode.IsVisible) _storyboardMainMenu.Begin();
                ArmIdentifier = ArmIdentifier.None;
                ControlHeadIdentifier = ControlHeadIdentifier.None;
                HandleCanComPageChanged(CanComPage.SelectHardware, true);
                ControllersAreNotHitTestVisible();
            }
            if (((ButtonBase) e.OriginalSource).Name == btnNewOrb.Name)
            {
                // Orb New asks to save first. Cancelling leaves everything as it was.
                if (HandleFileNewOpenCloseOperations(false) == WindowResult.Cancel) return;
                HideOrbFlyoutMenu();
                controllerShrink();
                remoteInputsShrink();
                VirtualInputsShrink();
                SpecialHHSMargins();
                ClearOldPropertiesForNewHardware();
                // The layout is re-pointed before the current objects are disposed. The control
                // head and controller are then set to null so the next SelectInput visit builds
                // new ones.
                LayoutRoot.DataContext = CurrentControlHead;
                gridDefault.DataContext = this; //this needed the context to have at least something, or it wouldn't be an object to bind to.
                if (CurrentControlHead != null)
                {
                    CurrentControlHead.Dispose();
                    CurrentControlHead = null;
                }
                if (CurrentController != null)
                {
                    CurrentController.Dispose();
                    CurrentController = null;
                }
                ArmIdentifier = ArmIdentifier.None;
                ControlHeadIdentifier = ControlHeadIdentifier.None;
                HandleCanComPageChanged(CanComPage.SelectHardware, true);//to select a controller CanCom is asking us to give it something(no object available)
                ControllersAreNotHitTestVisible();
            }
        }

        private void openCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            HideOrbFlyoutMenu();
            // Cancelling the save prompt stops the open. Otherwise the file is loaded by
            // OpenFileDialog_FileOk.
            if (HandleFileNewOpenCloseOperations(false) == WindowResult.Cancel) return;
            ControllersAreHitTestVisible();

            // Configure open file dialog 
            OpenFileDialog dlg = new OpenFileDialog();
            dlg.Filter = Alrano.CanCom.Properties.Resources.cancomFileDialogString + Alrano.CanCom.Properties.Resources.allFilesDialogString;
            // Resets a missing directory to the Personal folder. The dialog itself opens at
            // Settings.Default.LastUsedFolder.
            if (!Directory.Exists(_fileOpenDirectory))
                _fileOpenDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            dlg.InitialDirectory = Settings.Default.LastUsedFolder;
            dlg.FileOk += OpenFileDialog_FileOk;
            dlg.ShowDialog();
        }

        private void pasteInputCommandBinding_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            //If Input isn't null
            e.CanExecute = CoreController.CopyInput != null;
        }

        private void pasteInputCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            CoreInput input = e.Parameter as CoreInput;

            if (input != null)
            {
                if (input == null)
                    throw new ArgumentException("Object must be type of CoreInput", "e.Parameter");

                // Pasting an input onto itself is skipped by comparing physical ids.
                if (input.PhysicalId != CoreController.CopyInput.PhysicalId)//if not the same input being copied into itself
                {
                    ActiveInput = CurrentController.PasteInput(input, CurrentControlHead);

                    // The active state keeps its ordinal if that ordinal still exists and
                    // otherwise falls back to the last state. For example, ordinal 3 with 2 states
                    // selects States[1].
                    if (ActiveInput.ActiveState.OrdinalIndex >= 0 && ActiveInput.ActiveState.OrdinalIndex < (ActiveInput.States.Count))
                        ActiveInput.ActiveState = ActiveInput.States[ActiveInput.ActiveState.OrdinalIndex];
                    else
                        ActiveInput.ActiveState = ActiveInput.States[ActiveInput.States.Count - 1];
                }
            }
        }

        private void restoreDefaultCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            HideOrbFlyoutMenu();
            // After the save prompt, the restore popup lets the user choose a head and lightbar
            // option, and btnHardwareSelectionOK_Click loads it.
            if (HandleFileNewOpenCloseOperations(false) == WindowResult.Cancel) return;
            gridRestoreChooseHardware.Visibility = Visibility.Visible;
        }

        private void saveAsCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            SaveAs();
        }

        private void saveCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Save();
        }

        #region CoreController Stuffs
        #region ExtractAndCreateProgress
        private void CoreController_ExtractAndCreateProgressChanged(object sender,
            PacketProgressChangedEventArgs e)
        {
            // Read and write progress from extraction shares the same status display as transfer.
            TransferProgressChanged(e);
        }
        private void CoreController_ExtractAndCreateCompleted(object sender,
            AsyncCompletedEventArgs e)
        {
            // The status area and progress are reset before the result is checked, so they clear
            // on success and on failure.
            gridBottomStatusArea.Visibility = Visibility.Collapsed;
            progressBarStatusArea.Value = 0;

            _storyboardStatusGridExtractAnimation.Remove();

            // A AlranoDeviceException is shown as the "no interface box connected" popup instead
            // of loading data.
            if (e.Error is AlranoDeviceException)
                gridNoInterfaceBoxConnected.Visibility = System.Windows.Visibility.Visible;
            else
            {
                lblStatusInfo.Content = String.Empty;

                // The extract operation passes the bytes read from the device as the event sender;
                // after any other error there are none.
                var bytes = sender is IEnumerable<byte> read ? new List<byte>(read) : null;

                // Loading happens only when bytes arrived. Old selections and file names are
                // cleared first, so the extracted configuration counts as new and unsaved.
                if (bytes != null)
                {
                    ClearOldPropertiesForNewHardware();

                    CoreController.InstantiateCanComObjectsFromFile(bytes.ToArray());

                    // The identifiers are copied from the objects the load just created, then
                    // input selection opens.
                    ControlHeadIdentifier = CurrentControlHead.ControlHeadIdentifier;
                    ArmIdentifier = CurrentController.ArmIdentifier;
                    HandleCanComPageChanged(CanComPage.SelectInput);
                }
            }
        }
        private void extractCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The save prompt comes first, because extraction replaces the configuration.
            if (HandleFileNewOpenCloseOperations(false) == WindowResult.Cancel) return;
            HideOrbFlyoutMenu();
            gridBottomStatusArea.Visibility = Visibility.Visible;

            gridBottomStatusArea.Visibility = Visibility.Visible;
            DetermineAnimationImageTransferExtract();
            _storyboardStatusGridExtractAnimation.Begin();
            // A temporary controller starts the asynchronous extract. Completion arrives through
            // the static ExtractAndCreateCompleted event that this window subscribed to.
            var coreController = new CoreController();
            coreController.ExtractAndCreateAsync();
            coreController.Dispose();
        }
        #endregion
        #region BuildAndSendProgress

        private void CoreController_BuildAndSendProgressChanged(object sender,
            PacketProgressChangedEventArgs e)
        {
            // Send progress uses the same packet-based display as extraction.
            TransferProgressChanged(e);
        }

        private void CoreController_BuildAndSendCompleted(object sender,
            AsyncCompletedEventArgs e)
        {
            TransferCompleted(e);
        }
        #endregion

        #region BuildProgressChanged
        private void CoreController_BuildProgressChanged(object sender,
            MessagedProgressChangedEventArgs e)
        {
            // Build progress shows the builder's own message text and percentage.
            lblStatusInfo.Content = e.Message;
            progressBarStatusArea.Value = e.ProgressPercentage;
        }
        #endregion
#endregion
        #region Transfer 
        private void DetermineAnimationImageTransferExtract()
        {
            // AIOM2 shows the first box image, and AIOM1 and VAIC show the second. Any other
            // identifier, or no controller, leaves both images as they were.
            if (CurrentController != null)
            {
                if (CurrentController.ArmIdentifier == ArmIdentifier.AIOM2)
                {
                    imgBox1.Visibility = Visibility.Visible;
                    imgBox2.Visibility = Visibility.Hidden;
                }
                else if (CurrentController.ArmIdentifier == ArmIdentifier.AIOM1 || CurrentController.ArmIdentifier == ArmIdentifier.VAIC)
                {
                    imgBox2.Visibility = Visibility.Visible;
                    imgBox1.Visibility = Visibility.Hidden;
                }
            }
        }
        private void PerformTransfer()
        {
            HideOrbFlyoutMenu();
            // Transfer needs a loaded controller. Completion and progress come back through the
            // static CoreController events.
            if (CurrentController != null)
            {
                gridBottomStatusArea.Visibility = Visibility.Visible;
                DetermineAnimationImageTransferExtract();
                _storyboardStatusGridTransferAnimation.Begin();
                CurrentController.BuildAndSendAsync();
            }
        }
        private void TransferCommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            PerformTransfer();
        }


        private void TransferCompleted(AsyncCompletedEventArgs e)
        {
            gridBottomStatusArea.Visibility = Visibility.Collapsed;
            progressBarStatusArea.Value = 0;

            // Removing the storyboard stops the transfer animation whatever the result.
            _storyboardStatusGridTransferAnimation.Remove();

            // A device exception shows the no-interface-box popup. Other results only clear the
            // status text.
            if (e.Error is AlranoDeviceException)
                gridNoInterfaceBoxConnected.Visibility = System.Windows.Visibility.Visible;
            else
                lblStatusInfo.Content = String.Empty;

            // The simulator outputs on the traffic advisor page are refreshed after every
            // transfer.
            trafficAdvisorPage.UpdateSimulatorOutputs();
        }
        private void TransferProgressChanged(PacketProgressChangedEventArgs e)
        {
            progressBarStatusArea.Value = e.ProgressPercentage;

            // Only Read and Write change the label. Other modes update just the progress bar.
            switch (e.Mode)
            {
                case PacketMode.Read:
                    lblStatusInfo.Content = "Reading...";
                    break;
                case PacketMode.Write:
                    lblStatusInfo.Content = "Writing...";
                    break;
            }
        }
        #endregion
        private void btnHardwareSelectionOK_Click(object sender, RoutedEventArgs e)
        {

            // The radio buttons are tested in order: with lightbar, then slicktop, then siren
            // only. If none is checked, or the head has no entry below, the array stays empty.
            bool takeLightbar = radioButtonRestoreIncludeLightbar.IsChecked == true;
            bool noLightbar = radioButtonRestoreNoLightbar.IsChecked == true;
            bool onlySiren = radioButtonRestoreSirenOnly.IsChecked == true;
            byte[] restoreBytes = new byte[0];

            switch (RestoreControlHeadIdentifier)
            {
                #region One Button Control Head
                case ControlHeadIdentifier.OneButton:
                    if (takeLightbar)
                        restoreBytes = Alrano.CanCom.Properties.Resources._1Button;
                    else if (noLightbar)
                        restoreBytes = Alrano.CanCom.Properties.Resources._1Button_Slicktop;
                    else if (onlySiren)
                        restoreBytes = Alrano.CanCom.Properties.Resources._1Button_Siren_Only;
                    break;
                #endregion
                #region Three Button Control Head
                case ControlHeadIdentifier.ThreeButton:
                    if (takeLightbar)
                        restoreBytes = Alrano.CanCom.Properties.Resources._3Button;
                    else if (noLightbar)
                        restoreBytes = Alrano.CanCom.Properties.Resources._3Button_Slicktop;
                    else if (onlySiren)
                        restoreBytes = Alrano.CanCom.Properties.Resources._3Button_Siren_Only;
                    break;
                #endregion
                #region Three Inline
                case ControlHeadIdentifier.ThreeInline:
                    if (takeLightbar)
                        restoreBytes = Alrano.CanCom.Properties.Resources._3Slide;
                    else if (noLightbar)
                        restoreBytes = Alrano.CanCom.Properties.Resources._3Slide_Slicktop;
                    else if (onlySiren)
                        restoreBytes = Alrano.CanCom.Properties.Resources._3Slide_Siren_Only;
                    break;
                #endregion
                #region Six Toggle
                case ControlHeadIdentifier.SixToggle:
                    if (takeLightbar)
                        restoreBytes = Alrano.CanCom.Properties.Resources._6Slide;
                    else if (noLightbar)
                        restoreBytes = Alrano.CanCom.Properties.Resources._6Slide_Slicktop;
                    else if (onlySiren)
                        restoreBytes = Alrano.CanCom.Properties.Resources._6Slide_Siren_Only;
                    break;
                #endregion
                #region HHS Button Controller
                case ControlHeadIdentifier.Hhs:
                    if (takeLightbar)
                        restoreBytes = Alrano.CanCom.Properties.Resources._HHS;
                    else if (noLightbar)
                        restoreBytes = Alrano.CanCom.Properties.Resources._HHS_Slicktop;
                    else if (onlySiren)
                        restoreBytes = Alrano.CanCom.Properties.Resources._HHS_Siren_Only;
                    break;
                #endregion
                default:
                    break;
            }

            // An empty array skips loading, and the popup just closes and resets.
            // IsNewConfiguration is cleared so the SelectInput case keeps the restored objects
            // instead of creating blank ones.
            if (restoreBytes.Length > 0)
            {
                PageNavigator.IsNewConfiguration = false;
                        ClearOldPropertiesForNewHardware();

                        CoreController.InstantiateCanComObjectsFromFile(restoreBytes);

                        ControlHeadIdentifier = CurrentControlHead.ControlHeadIdentifier;
                        ArmIdentifier = CurrentController.ArmIdentifier;
                        ControllersAreHitTestVisible();
                        HandleCanComPageChanged(CanComPage.SelectInput);
            }
            // The popup is always reset: hidden, no head chosen, and all three options unchecked.
            gridRestoreChooseHardware.Visibility = Visibility.Hidden;
            RestoreControlHeadIdentifier = ControlHeadIdentifier.None;
            radioButtonRestoreIncludeLightbar.IsChecked = false;
            radioButtonRestoreNoLightbar.IsChecked = false;
            radioButtonRestoreSirenOnly.IsChecked = false;
        }

        private void DirectlyOpenAFile(string path, string fileName)
        {
            // The whole file is read into memory. The length is cast to int, so sizes above
            // int.MaxValue cannot be represented.
            Stream file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.Read);
            BinaryReader binaryReader = new BinaryReader(file);
            long numBytes = new FileInfo(path).Length;
            byte[] bytes = binaryReader.ReadBytes((int)numBytes);
            file.Close();
            file.Dispose();
            binaryReader.Close();

            // The next lines read CurrentController and CurrentControlHead right after this call.
            // The NewArmEvent and NewControllerEvent handlers are what assign them in this window.
            CoreController.InstantiateCanComObjectsFromFile(bytes);
            ArmIdentifier = CurrentController.ArmIdentifier;
            ControlHeadIdentifier = CurrentControlHead.ControlHeadIdentifier;
            HandleCanComPageChanged(CanComPage.SelectInput);

            btnPTT.Visibility = CurrentControlHead.PushToTalkVisibility;
            // The PTT button is fully opaque when the head uses it and dimmed to 0.2 otherwise.
            btnPTT.Opacity = (btnPTT.Visibility == Visibility.Visible) ? 1 : .2;
            // With the file name and path set, a later Save writes back to this file instead of
            // prompting.
            ActiveFileName = fileName;
            ActiveFileNameTooltip = path;
        }

        /// <summary>
        /// Creates a new file save dialog and sets the filter property based on the filter to which the user's properties specify.
        /// </summary>
        /// <returns></returns>
        private static SaveFileDialog GetSaveDialog()
        {
            // An ArgumentException while setting up the dialog goes to debug output, and the
            // dialog is returned as far as it was configured.
            SaveFileDialog dlg = new SaveFileDialog();
                try
                {
                    dlg.Filter = Properties.Resources.canComFilter + Properties.Resources.allFilesDialogString;
                    // A missing directory becomes a named folder under Personal. InitialDirectory
                    // comes from LastUsedFolder whatever happens here.
                    if (!Directory.Exists(_fileOpenDirectory))
                        _fileOpenDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal) +
                                             Path.DirectorySeparatorChar + Properties.Resources.CanComFolderName;
                    dlg.InitialDirectory = Settings.Default.LastUsedFolder;

                }
                catch (ArgumentException ex)
                {
                    Debug.WriteLine(ex.Message);
                }
            return dlg;
        }

        private WindowResult HandleFileNewOpenCloseOperations(bool closingFile)
        {
            // None means there was nothing to save. Callers only treat Cancel as a reason to stop.
            WindowResult choice = WindowResult.None;

            //if the file is new
            if (ActiveFileName == null)
            {
                // A configuration never saved to disk always prompts when both objects exist.
                if (CurrentControlHead != null && CurrentController != null)//Does not deal with active file name changes
                    choice = PromptUserToSave(closingFile);
            }
            else
            {
                if (CurrentControlHead != null && CurrentController != null)
                {
                    // Building without sending refreshes TemporaryChecksum. If it differs from
                    // CurrentChecksum, recorded at the last save, there are unsaved changes to
                    // prompt for.
                    CurrentController.Build(false);
                    if (CurrentController.CurrentChecksum != CurrentController.TemporaryChecksum)
                        choice = PromptUserToSave(closingFile);
                }
            }
            return choice;
        }

        private void OpenFileDialog_FileOk(object sender, CancelEventArgs e)
        {
            OpenFileDialog dlg = sender as OpenFileDialog;

            if (dlg != null)
            {
                #region Saving fileOpenDirectory
                // The chosen folder is remembered both here and in settings, so the next open
                // dialog starts there.
                _fileOpenDirectory = Path.GetDirectoryName(dlg.FileName);
                Settings.Default.LastUsedFolder = _fileOpenDirectory;
                #endregion
                // Hardware selection is disabled because an opened file fixes the hardware.
                radioButtonHardware.IsEnabled = false;
                Stream file = new FileStream(dlg.FileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                try
                {
                    BinaryReader binaryReader = new BinaryReader(file);
                    long numBytes = new FileInfo(dlg.FileName).Length;
                    byte[] bytes = binaryReader.ReadBytes((int)numBytes);
                    file.Close();
                    file.Dispose();
                    binaryReader.Close();

                    // Old selections and the file name are cleared before loading, and the name
                    // and path are set only after the load returns.
                    ClearOldPropertiesForNewHardware();

                    CoreController.InstantiateCanComObjectsFromFile(bytes);
                    ActiveFileName = Path.GetFileName(dlg.FileName);
                    ActiveFileNameTooltip = dlg.FileName;
                    ControlHeadIdentifier = CurrentControlHead.ControlHeadIdentifier;
                    ArmIdentifier = CurrentController.ArmIdentifier;
                    // Passing false clears IsNewConfiguration, so SelectInput keeps the loaded
                    // objects.
                    HandleCanComPageChanged(CanComPage.SelectInput, false);
                }
                catch (TargetInvocationException ex)
                {
                    // Load failures wrapped in a TargetInvocationException show the inner message
                    // when there is one. Only the three caught types are turned into message
                    // boxes.
                    if (ex.InnerException != null)
                        System.Windows.MessageBox.Show(ex.InnerException.Message, Properties.Resources.fileOpenErrorCaption);
                    else
                        System.Windows.MessageBox.Show(ex.Message, Properties.Resources.fileOpenErrorCaption);
                }
                catch (FileNotFoundException ex)
                {
                    System.Windows.MessageBox.Show(ex.Message, Properties.Resources.fileOpenErrorCaption);
                }
                catch (FileLoadException ex)
                {
                    System.Windows.MessageBox.Show(ex.Message, Properties.Resources.fileOpenErrorCaption);
                }
            }
        }
        /// <summary>
        /// Creates a popup to prompt the user to save or close without saving the current AllCanCom object which is currently
        /// being displayed in Cantrol. Or, the user can cancel, through the popup, that the CanCom object is displayed in the window.
        /// </summary>
        /// <param name="closingFile"></param>
        /// <returns></returns>
        private WindowResult PromptUserToSave(bool closingFile)
        {
            SaveDoNotSaveCancel saveDialog = new SaveDoNotSaveCancel();
            saveDialog.ShowDialog();

            // Yes saves through Save or SaveAs and turns a failed save into Cancel. No continues
            // without saving. Either of those closes the window when closingFile is true.
            switch (saveDialog.Result)
            {
                #region if Save Yes was clicked
                case WindowResult.Yes:
                    bool saved = false;
                    if (ActiveFileName == null)
                    {
                        saved = SaveAs();
                    }
                    else
                    {
                        saved = Save();
                    }

                    if (saved && closingFile)
                    {
                        CloseAndDispose();
                    }
                    else if (!saved)
                    {
                        return WindowResult.Cancel;
                    }
                    break;
                #endregion
                #region if Save No was clicked
                case WindowResult.No:
                    if (closingFile)
                    {
                        CloseAndDispose();
                    }
                    break;
                #endregion
                #region if Cancel was clicked
                case WindowResult.Cancel:
                    break;
                #endregion
            }
            // Otherwise the dialog's own result is returned, so the caller sees Yes, No or Cancel.
            return saveDialog.Result;
        }

        /// <summary>
        /// Saves the CanCom .cancom file, and tells whether it was written.
        /// </summary>
        public bool Save()
        {
            HideOrbFlyoutMenu();
            // A known path is written directly. Without one, the user is sent through SaveAs.
            if (ActiveFileNameTooltip != null)
            {
                _storyboardSaving.Begin();
                // Build(false) returns the bytes to write and also updates TemporaryChecksum.
                // Copying it to CurrentChecksum only after a successful write marks the
                // configuration clean.
                var bytes = new List<byte>(CurrentController.Build(false));
                bool written = WriteDataToFile(ActiveFileNameTooltip, bytes);
                if (written)
                    CurrentController.CurrentChecksum = CurrentController.TemporaryChecksum;
                // The saving animation is removed whether or not the write succeeded.
                _storyboardSaving.Remove();
                return written;
            }
            else
                return SaveAs();
        }

        /// <summary>
        /// Creates a new .cancom file to be saved.
        /// </summary>
        /// <returns></returns>
        public bool SaveAs()
        {
            HideOrbFlyoutMenu();
            // With no controller there is nothing to save, so the result is false without a
            // dialog.
            if (CurrentController != null)
            {
                SaveFileDialog dlg = GetSaveDialog();
                // The dialog is seeded with the current short name, or empty for a never-saved
                // configuration.
                dlg.FileName = ActiveFileName != null ? ActiveFileName : string.Empty;
                if (dlg.ShowDialog() == true)
                {
                    #region Saving fileOpenDirectory
                    _fileOpenDirectory = Path.GetDirectoryName(dlg.FileName);
                    #endregion
                    _storyboardSaving.Begin();
                    var bytes = new List<byte>(CurrentController.Build(false));
                    bool written = WriteDataToFile(dlg.FileName, bytes);
                    _storyboardSaving.Remove();
                    // A failed write leaves the file name and checksum unchanged, so the
                    // configuration still counts as unsaved.
                    if (!written)
                        return false;
                    // The new name and path become the active file, so later Save calls write here
                    // without a dialog.
                    ActiveFileName = Path.GetFileName(dlg.FileName);
                    ActiveFileNameTooltip = dlg.FileName;
                    CurrentController.CurrentChecksum = CurrentController.TemporaryChecksum;
                    return true;
                }
                else
                    return false;
            }
            else return false;
        }

        /// <summary>
        /// FileMode.Create overwrites any existing file. Errors are shown to the user and not
        /// rethrown; the result tells whether the file was written.
        /// </summary>
        private static bool WriteDataToFile(string path, List<byte> bytes)
        {
            FileStream file = null;
            try
            {
                // Catch order matters: ArgumentNullException and ArgumentOutOfRangeException come
                // before ArgumentException, and the FileNotFound, DirectoryNotFound and
                // PathTooLong exceptions before IOException, because C# rejects a catch for a type
                // after a catch for its base.
                file = new FileStream(path, FileMode.Create);
                file.Write(bytes.ToArray(), 0, bytes.Count);
                file.Flush();
                return true;
            }
            catch (ArgumentNullException ex)
            {
                Utilities.GlobalFunctions.DisplayError(ex.Message, Properties.Resources.fileSaveErrorCaption);
            }
            catch (ArgumentOutOfRangeException ex)
            {
                Utilities.GlobalFunctions.DisplayError(ex.Message, Properties.Resources.fileSaveErrorCaption);
            }
            catch (ArgumentException ex)
            {
                Utilities.GlobalFunctions.DisplayError(ex.Message, Properties.Resources.fileSaveErrorCaption);
            }
            catch (NotSupportedException ex)
            {
                Utilities.GlobalFunctions.DisplayError(ex.Message, Properties.Resources.fileSaveErrorCaption);
            }
            catch (FileNotFoundException ex)
            {
                Utilities.GlobalFunctions.DisplayError(ex.Message, Properties.Resources.fileSaveErrorCaption);
            }
            catch (DirectoryNotFoundException ex)
            {
                Utilities.GlobalFunctions.DisplayError(ex.Message, Properties.Resources.fileSaveErrorCaption);
            }
            catch (PathTooLongException ex)
            {
                Utilities.GlobalFunctions.DisplayError(ex.Message, Properties.Resources.fileSaveErrorCaption);
            }
            catch (IOException ex)
            {
                Utilities.GlobalFunctions.DisplayError(ex.Message, Properties.Resources.fileSaveErrorCaption);
            }
            catch (SecurityException ex)
            {
                Utilities.GlobalFunctions.DisplayError(ex.Message, Properties.Resources.fileSaveErrorCaption);
            }
            catch (UnauthorizedAccessException ex)
            {
                Utilities.GlobalFunctions.DisplayError(ex.Message, Properties.Resources.fileSaveErrorCaption);
            }
            finally
            {
                // The stream is closed on both the success and the error paths.
                if (file != null)
                    file.Close();
            }
            return false;
        }

        private void btnPrintCustomerInfo_Click(object sender, RoutedEventArgs e)
        {
            DateTime dt = DateTime.Now;
            PrintDetails window = new PrintDetails();
            #region Set Customer bindings
            // A second address line is printed under the first only when it has non-whitespace
            // text.
            if (CurrentController.CustomerInfo.Address2 != null && CurrentController.CustomerInfo.Address2.Trim() != string.Empty)
                window.boundAddress1.Content = CurrentController.CustomerInfo.Address1 + "\n" + CurrentController.CustomerInfo.Address2;
            else
                window.boundAddress1.Content = CurrentController.CustomerInfo.Address1;

            window.boundCity.Content = CurrentController.CustomerInfo.City + ",";
            window.boundContactPerson.Content = CurrentController.CustomerInfo.ContactPerson;
            window.boundCustomerName.Content = CurrentController.CustomerInfo.CustomerName;
            window.boundExt.Content = "ext. " + CurrentController.CustomerInfo.PhoneNumberExtension;
            window.boundOrderDate.Content = CurrentController.CustomerInfo.OrderDate;
            window.boundPhone.Content = CurrentController.CustomerInfo.PhoneNumber;
            window.boundPO.Content = CurrentController.CustomerInfo.PurchaseOrder;
            window.boundProjectName.Content = CurrentController.CustomerInfo.ProjectName;
            window.boundState.Content = CurrentController.CustomerInfo.State;
            window.boundZip.Content = CurrentController.CustomerInfo.ZipCode;
            #endregion
            // The footer shows the file name from the text box and the local time of printing.
            window.boundFileName.Content = "CanCom file name: " + txtFileName.Text + "    |    " + dt.ToString();
            window.boundController.Content = CurrentController.ArmIdentifier.ToString();
            window.boundControlHead.Content = CurrentControlHead.ControlHeadIdentifier.ToString();
            // The window must be shown so layout runs and ActualWidth and ActualHeight are
            // non-zero. PrintCenter divides by them.
            window.Show(); //This show must come or else things won't end up in the right places
            PrintCenter(window, "Customer Info");
            window.Close();
        }

        /// <summary>
        /// Centers Prints a given element in the center of the Page.
        /// </summary>
        /// <param name="element">Actual element to send to the printer for printing.</param>
        /// <param name="title">Title of the document.</param>
        private static void PrintCenter(FrameworkElement element, string title)
        {
            // Nothing prints unless the user confirms the print dialog.
            PrintDialog printDialog = new PrintDialog();

            if (printDialog.ShowDialog() == true)
            {
                // Get the scale to fit
                PrintCapabilities printCapabilities = printDialog.PrintQueue.GetPrintCapabilities(printDialog.PrintTicket);
                // The smaller of the two ratios keeps the aspect ratio and still fits the page. A
                // 1000 by 800 element on a 720 by 960 imageable area gives min(0.72, 1.2) = 0.72.
                double scale = Math.Min(printCapabilities.PageImageableArea.ExtentWidth / element.ActualWidth,
                                        printCapabilities.PageImageableArea.ExtentHeight / element.ActualHeight);

                // Create a scale transform and apply it
                element.LayoutTransform = new ScaleTransform(scale, scale);

                // Get the size of the printer page
                Size sz = new Size(printCapabilities.PageImageableArea.ExtentWidth, printCapabilities.PageImageableArea.ExtentHeight);

                // Update the layout of the visual to the printer page size.
                element.Measure(sz);
                // The element is measured and arranged at the imageable size and origin, so the
                // printed visual starts inside the printer's margins.
                element.Arrange(new Rect(new Point(printCapabilities.PageImageableArea.OriginWidth,
                                            printCapabilities.PageImageableArea.OriginHeight), sz));

                // Save
                printDialog.PrintVisual(element, title);
            }
        }

        private void ClearOldPropertiesForNewHardware()
        {
            // PhysicalId 255 is the no-input-chosen marker that the select-input handlers check.
            ActiveInput = new CoreInput() { PhysicalId = (byte)255 };
            ActiveFileName = null;
            ActiveFileNameTooltip = null;
            // Every input control is unchecked so no selection highlight from the previous
            // configuration remains.
            UserControlCenComSlideSwitchController.UncheckAllInputs();
            UserControlHHSController.UncheckAllInputs();
            UserControlSingleButtonController.UncheckAllInputs();
            UserControlSixButtonSlideSwitchController.UncheckAllInputs();
            UserControlTripleButtonController.UncheckAllInputs();
            userControlVirtualInputs.UncheckAllInputs();
            remoteInputs.UncheckAllInputs();
            LightbarAutoHighLow = false;
        }

        /// <summary>
        /// Closes and disposes program gracefully.
        /// </summary>
        private void CloseAndDispose()
        {
            // The window is closed before Dispose, which closes the helper windows and detaches
            // the static event handlers. The final Close repeats the one inside Dispose.
            Window.Close();
            Dispose();
            _findAllReferences.Close();
        }

        /// <summary>
        /// Method to determine the Boolean response as to whether the main controller has been "maximized," or enlarged; e.g., mouse-over state for the controller.
        /// </summary>
        /// <returns></returns>
        private bool ControllerIsMaximized()
        {
            // The thresholds equal the shrunken widths set by controllerShrink, remoteInputsShrink
            // and VirtualInputsShrink. Any thumbnail wider than its thumbnail size counts as
            // enlarged.
            if (vbControllers.Width > 80.767 || vbRemoteInputs.Width > 72.00 || vbVirtualInputs.Width > 72.00)
                return true;
            else
                return false;
        }

        private static bool GetUserLicenseAcceptance()
        {
            // The EULA dialog's result is stored as the acceptance setting and returned. A
            // declined EULA is recorded as false.
            Eula window = new Eula();
            var result = window.ShowDialog();
            Settings.Default.LicenseAccepted = result.Value;
            return result.Value;
        }

        private static void PlaceVideosOnHDD()
        {
            // Target folder under the roaming application-data directory. btnVideoTutorials_Click
            // builds the same path to open it.
            var fileDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + Properties.Resources.alrano + Path.DirectorySeparatorChar + Properties.Resources.CanComFolderName + Path.DirectorySeparatorChar + Properties.Resources.trainingVideosPath;
            if (!Directory.Exists(fileDirectory))
            {
                Directory.CreateDirectory(fileDirectory);
            }

            #region Store files to appData folder on startup for Starting Video Tutorials
            var assembly = Assembly.GetExecutingAssembly();

            //Returns IEnumerable object of all Training Video names with a path.
            var resourceNames = assembly.GetManifestResourceNames()
                                                .Where(resourceName => resourceName.Contains(Properties.Resources.trainingVideosPath));

            foreach (var resourceName in resourceNames)
            {
                // The resource name without its namespace prefix becomes the file name.
                string fileName = resourceName.Replace("Alrano.CanCom.Resources.TrainingVideo.", "");
                var filePath = fileDirectory + Path.DirectorySeparatorChar + fileName;
                // A file is rewritten when it is missing, and on the first run of a network
                // deployment, so the videos match that deployment.
                if (!File.Exists(filePath) || (ApplicationDeployment.IsNetworkDeployed && ApplicationDeployment.CurrentDeployment.IsFirstRun))
                {
                    var file =
                  Assembly.GetExecutingAssembly().GetManifestResourceStream(resourceName);
                    var bytes = new byte[file.Length];
                    file.Read(bytes, 0, (int)file.Length);
                    File.WriteAllBytes(fileDirectory + Path.DirectorySeparatorChar + fileName, bytes);
                }

            }
            #endregion
        }

        private static void RunIfLicensed()
        {
            // In developer mode the command-line switches decide beginner mode and full mode, and
            // a bypass switch skips the EULA check entirely.
            var args = new List<string>(Environment.GetCommandLineArgs());

            if (args.Contains(Alrano.CanCom.Properties.Resources.DeveloperMode))
            {
                Settings.Default.BeginnerMode = !args.Contains(Alrano.CanCom.Properties.Resources.ClearBeginnerMode);
                Settings.Default.FullMode = args.Contains(Alrano.CanCom.Properties.Resources.SetFullMode);

                if (args.Contains(Alrano.CanCom.Properties.Resources.BypassEula))
                    return;
            }

            // A network deployment asks for the EULA on its first run and whenever it is not yet
            // accepted. Other installs ask only when not yet accepted. Declining shuts the
            // application down.
            if (ApplicationDeployment.IsNetworkDeployed)
            {
                if (ApplicationDeployment.CurrentDeployment.IsFirstRun || !Alrano.CanCom.Properties.Settings.Default.LicenseAccepted)
                    if (!GetUserLicenseAcceptance())
                        Application.Current.Shutdown();
            }
            else
            {
                if (!Alrano.CanCom.Properties.Settings.Default.LicenseAccepted)
                    if (!GetUserLicenseAcceptance())
                        Application.Current.Shutdown();
            }
        }

        private void stateNav_StateRemoved(object sender, RoutedEventArgs e)
        {
            // The event's OriginalSource carries the index of the removed state as a boxed int.
            var removeAtIndex = (int)e.OriginalSource;

            // Input actions and constraints that point at the removed state are both adjusted for
            // the active input.
            CurrentController.HandleAffectedInputActionsOnStateRemoved(ActiveInput, removeAtIndex);
            CurrentController.HandleAffectedConstraintsOnStateRemoved(ActiveInput, removeAtIndex);
        }

        private void UpdateHardwareOpacities(double controllers, double ptt, double remoteInputs, double virtualInputs, double photoSensor)
        {
            // Argument order is controllers, PTT, remote inputs, virtual inputs, photo sensor.
            vbControllers.Opacity = controllers;
            btnPTT.Opacity = ptt;
            vbRemoteInputs.Opacity = remoteInputs;
            vbVirtualInputs.Opacity = virtualInputs;
            btnPhotoSensor.Opacity = photoSensor;
        }

        private void btnRestoreWarningMessages_Click(object sender, RoutedEventArgs e)
        {
            // Warning messages are turned back on in the state navigator and, when a configuration
            // is loaded, in the controller.
            stateNav.DisplayWarningMessages = true;
            if (CurrentController != null)
                CurrentController.DisplayWarningMessages = true;
        }

        #region EventHandlers
        private void CoreController_ActivationKeyEvent(object sender, ActivationKeyEventArgs e)
        {
            // Answers the controller's request by filling the event args with the activation key
            // from settings.
            e.ActivationKey = Settings.Default.ActivationKey;
        }
        private void CoreController_LightbarImportEvent(object sender, LightbarEventArgs e)
        {
            LightbarAutoHighLow = e.AutoHighLow;
            // Input 55 is the lightbar input. It is shown on the UI only while auto high/low is
            // active.
            CurrentController.Inputs[55].DisplayProperty.ShowOnUI = LightbarAutoHighLow;
            // The lightbar is added to the simulator canvas for the active state, and the
            // simulator's default lightbar message is set to CoreState.LightbarLocked.
            OutputSimulatorPage.AddLightbarIfNotOnCanvas(ActiveInput.ActiveState);
            simulator.DefaultLightbarMessage = CoreState.LightbarLocked;
        }
        private void LightbarPage_LightbarRemovedEvent(object sender, EventArgs e)
        {
            // If the lightbar input is active when the lightbar goes away, the input that was
            // active before it is restored, when one was remembered.
            if (ActiveInput.PhysicalId == 55)
                if (_previousActiveInput != null)
                    ActiveInput = _previousActiveInput;
            LightbarAutoHighLow = false;
            CurrentController.Inputs[55].DisplayProperty.ShowOnUI = false;
            OutputSimulatorPage.RemoveLightbar();
            simulator.DefaultLightbarMessage = false;
        }
        private void CoreControlHead_NewControllerEvent(object sender, EventArgs e)
        {
            // Raised whenever a control head is created, including during file loads. The sender
            // becomes the current head and the layout's DataContext.
            CurrentControlHead = sender as CoreControlHead;
            LayoutRoot.DataContext = CurrentControlHead;
            vbControllers.Visibility = System.Windows.Visibility.Visible;
            SpecialHHSMargins();
        }
        private void CoreController_NewArmEvent(object sender, EventArgs e)
        {
            // Raised whenever a controller is created. The tones page is given the new
            // controller's inputs.
            var coreController = sender as CoreController;
            CurrentController = coreController;
            tonesPage.MasterInputs = CurrentController.Inputs;
        }
        private void StateNavigator_StateChangedEvent(object sender, EventArgs e)
        {
            // A state change clears lighthead selections, points the simulator at the new active
            // state and clears the constrained item.
            lightbarPage.ClearSelectedLightheads();
            if (simulator != null)
                simulator.ActiveState = ActiveInput.ActiveState;
            ActiveConstrainedItem = null;
        }
        private void TrafficAdvisorPage_TAPatternsChosenEvent(object sender, EventArgs e)
        {
            // Choosing traffic advisor patterns clears any lighthead selection on the lightbar
            // page.
            lightbarPage.ClearSelectedLightheads();
        }
        #endregion

        private void btnCustomerInfo_Click(object sender, RoutedEventArgs e)
        {
            // The customer info popup is a grid inside this window that is only shown or hidden,
            // never recreated.
            gridCustomerInfo.Visibility = System.Windows.Visibility.Visible;
        }

        private void btnCloseCustomerInfoPopUp_Click(object sender, RoutedEventArgs e)
        {
            gridCustomerInfo.Visibility = System.Windows.Visibility.Hidden;
        }

        private void btnCloseRestore_Click(object sender, RoutedEventArgs e)
        {
            gridRestoreChooseHardware.Visibility = System.Windows.Visibility.Hidden;
        }

        private void btnConstraints_Click(object sender, RoutedEventArgs e)
        {
            // The constraints window is reused, so Show followed by Activate brings it forward
            // whether it was hidden or behind.
            _constraintsWindow.Show();
            _constraintsWindow.Activate();
        }

        private void btnCustomerInfoOK_Click(object sender, RoutedEventArgs e)
        {
            gridCustomerInfo.Visibility = Visibility.Hidden;
        }

        #region btnExpanderEventHandlers
        private void btnExpander_Unchecked(object sender, RoutedEventArgs e)
        {
            // The click strip comes back so a click can expand the tools again through
            // rectClickArea_MouseLeftButtonDown.
            this.rectClickArea.Visibility = Visibility.Visible;

            this._storyboardToolsCollapse.Begin();

        }
        #endregion 
        private void btnVideoTutorials_Click(object sender, RoutedEventArgs e)
        {
            // The same folder PlaceVideosOnHDD fills. Starting a folder path with the shell opens
            // it in the file browser.
            var fileDirectory = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + Path.DirectorySeparatorChar + Properties.Resources.alrano + Path.DirectorySeparatorChar + Properties.Resources.CanComFolderName + Path.DirectorySeparatorChar + Properties.Resources.trainingVideosPath;
            Process.Start(fileDirectory);
        }

        private void Window_Closing(object sender, CancelEventArgs e)
        {
            // Settings are saved on every close, before the pages and the simulator are disposed.
            Settings.Default.Save();

            intensityPage.Dispose();
            trafficAdvisorPage.Dispose();
            stateNav.Dispose();
            if (simulator != null)
                simulator.Dispose();
        }
       
        #region IDisposable
        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propName)
        {
            // The handler reference is read twice. This is the property-change notification used
            // by the CLR properties of this window.
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propName));
        }

        public void Dispose()
        {
            // Finalization is suppressed because Dispose(true) has already released everything
            // this window cleans up.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The static events keep a reference to this window until the handlers are removed.
            // Each subscription made in the constructor is detached here so the window is not held
            // or called after disposal.
            if (disposing)
            {
                _findAllReferences.Close();
                _constraintsWindow.Close();
                lightbarPage.Dispose();
                prioritiesPage.Dispose();

                //Event is fired when a new control head is instantiated
                CoreControlHead.NewControllerEvent -= CoreControlHead_NewControllerEvent;

                //Event is fired when a new CoreController is instantiated
                CoreController.NewArmEvent -= CoreController_NewArmEvent;

                //Event is fired when a lightbar is added
                CoreController.LightbarAddedFromFileOpenEvent -= CoreController_LightbarImportEvent;
                LightbarPage.LightbarAddedEvent -= CoreController_LightbarImportEvent;
                LightbarPage.LightbarRemovedEvent -= LightbarPage_LightbarRemovedEvent;

                //Event is fired when the build and send is completed
                CoreController.BuildAndSendCompleted -= CoreController_BuildAndSendCompleted;

                //Event is fired when the send is progressed
                CoreController.SendProgressChanged -= CoreController_BuildAndSendProgressChanged;

                //Event is fired when the build is progressed
                CoreController.BuildProgressChanged -= CoreController_BuildProgressChanged;

                //Event is fired when the extract process is completed
                CoreController.ExtractAndCreateCompleted -= CoreController_ExtractAndCreateCompleted;

                //Event is fired when the extract process is progressed
                CoreController.ExtractAndCreateProgressChanged -= CoreController_ExtractAndCreateProgressChanged;

                //Event is fired when the activation key is requested
                CoreController.ActivationKeyEvent -= CoreController_ActivationKeyEvent;

                //Event is fired when the state changes
                StateNavigator.StateChangedEvent -= StateNavigator_StateChangedEvent;

                //Make sure when TA patterns are used to override inputs, lightbar stuff goes away
                TrafficAdvisorPage.TAPatternsChosenEvent -= TrafficAdvisorPage_TAPatternsChosenEvent;
            }
        }
        #endregion
    }
}
