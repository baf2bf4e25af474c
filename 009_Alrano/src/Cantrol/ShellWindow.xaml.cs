/*
 * Runs the main window: it binds menu and key commands to handlers that act on a
 * ShellWindowViewModel, which holds the configuration, the asynchronous device link and the page
 * view models. File commands turn the configuration into bytes through Controller.Build and write
 * or read it as a file. Device commands query the product id, check its generation against the
 * configuration, write a flash pattern table and then the configuration. Handlers that discard the
 * loaded configuration first call PromptUserToSaveChanges, then ClearOldConfiguration, which
 * disposes and replaces the view model, so viewModel must be read again after it.
 */
namespace Alrano.Cantrol
{
    using log4net;
    using Microsoft.Win32;
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Reflection;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using System.Windows.Input;
    using System.Windows.Markup;
    using System.IO;
    using System.Windows.Threading;
    using Alrano.Cantrol.Enums;
    using Alrano.Cantrol.ViewModel;
    using Alrano.IO;
    using Alrano.IO.Enums;
    using Alrano.IO.Instructions;
    using Alrano.IO.Output;
    using Alrano.Controllers;
    using Alrano.Logging;
    using Alrano.Cantrol.Interfaces;
    using System.Globalization;
    using Alrano.IO.FlashPattern;
    using Alrano.WPF;
    using Alrano.WPF.Controls;
    using Alrano.WPF.Controls.AlranoWindow;
    using Alrano.Infrastructure.Controls.AlranoWindow;
    using Alrano.WPF.Views;
    using Alrano.CanTables.Headers;

    /// <summary>
    /// Interaction logic for ShellWindow.xaml
    /// </summary>
    public partial class ShellWindow : Window, IDisposable
    {
        #region Fields

        /// <summary>
        /// Logger for this class, resolved from the declaring type when the type is initialized.
        /// </summary>
        private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// No-op delegate passed to Dispatcher.Invoke in the transfer wait loops. Running it at
        /// Render priority lets the dispatcher process pending work at that priority or above, such
        /// as rendering, before the loop checks TransferCompleted again.
        /// </summary>
        private static Action EmptyDelegate = delegate() { };

        /// <summary>
        /// Set by EulaChoiceCommandExecuted from the EULA window's buttons and read by ShowEula
        /// after that modal window closes. It stays false if the window is closed without a choice.
        /// </summary>
        private bool agreeToEula;

        /// <summary>
        /// Set once by Dispose(bool), so the title bar, the event handlers and the view model are
        /// released on the first call only.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// Modal EULA window created by ShowEula. EulaChoiceCommandExecuted closes it, which ends
        /// the ShowDialog call in ShowEula.
        /// </summary>
        private EulaWindow eulaWindow;

        /// <summary>
        /// Name of the theme that ChangeTheme loaded last. It starts empty, so the first
        /// ChangeTheme call with a non-empty name always loads a dictionary.
        /// </summary>
        private string currentThemeName = string.Empty;

        /// <summary>
        /// Current view model and DataContext. ClearOldConfiguration disposes it and assigns a new
        /// instance, so a local copy taken before that call points to a disposed object.
        /// </summary>
        private ShellWindowViewModel viewModel;

        /// <summary>
        /// Supplied by the caller and invoked with a 30 second timeout before the new, open and
        /// extract operations. It may be null, and each call site uses the null-conditional
        /// operator.
        /// </summary>
        private Func<TimeSpan, bool> waitForConnectedHardware;

        /// <summary>
        /// Dialog currently shown by ValidateConfigurationAgainstProduct. While it is non-null,
        /// another call to that method returns null at once; its finally block clears the field on
        /// every exit path.
        /// </summary>
        private AlranoDialogWindowView acmDialogView = null;

        /// <summary>
        /// Created on the first read of EulaChoiceCommand and reused afterwards.
        /// </summary>
        private ICommand _eulaChoiceCommand;

        /// <summary>
        /// Created on the first read of HardwareSelectedCommand and reused afterwards.
        /// </summary>
        private ICommand _hardwareSelectedCommand;
        #endregion Fields

        #region Properties

        /// <summary>
        /// Software version of the loaded controller, or an empty string when the view model, its
        /// configuration or its controller is null.
        /// </summary>
        public string CreateVersion
        {
            get
            {
                if (viewModel == null)
                {
                    return string.Empty;
                }

                if (viewModel.Configuration == null)
                {
                    return string.Empty;
                }

                if (viewModel.Configuration.Controller == null)
                {
                    return string.Empty;
                }

                return viewModel.Configuration.Controller.SoftwareVersion;
            }
        }

        /// <summary>
        /// Command bound by the EULA window, whose DataContext is this window; its parameter must
        /// be a boxed bool.
        /// </summary>
        public ICommand EulaChoiceCommand
        {
            get
            {
                if (this._eulaChoiceCommand == null)
                {
                    this._eulaChoiceCommand = new RelayCommand(param => this.EulaChoiceCommandExecuted(param));
                }

                return this._eulaChoiceCommand;
            }
        }

        /// <summary>
        /// Confirms the hardware page. WPF asks HardwareSelectedCommandCanExecute, which enables
        /// the command only once both a control head and an ArmIdentifier are chosen.
        /// </summary>
        public ICommand HardwareSelectedCommand
        {
            get
            {
                if (this._hardwareSelectedCommand == null)
                {
                    this._hardwareSelectedCommand = new RelayCommand(param => this.HardwareSelectedCommandExecuted(), param => this.HardwareSelectedCommandCanExecute());
                }

                return this._hardwareSelectedCommand;
            }
        }

        /// <summary>
        /// Read by the EULA window's bindings. It raises no change notification, so ShowEula sets
        /// it before it creates that window.
        /// </summary>
        public Visibility EulaAcceptDeclineButtonVisibility { get; set; }

        /// <summary>
        /// Queries the device for its product id each time it is read. A null or empty reply writes
        /// the device-not-found message to the status bar and yields false, so reading this
        /// property has a side effect.
        /// </summary>
        private bool IsDeviceConnected
        {
            get
            {
                string productId = viewModel.AsynchronousCommunication.QueryProductId();
                if (string.IsNullOrEmpty(productId))
                {
                    viewModel?.StatusBarViewModel?.UpdateStatusBar(Alrano.Cantrol.Properties.Strings.DeviceNotFound);
                    return false;
                }

                return true;
            }
        }
        #endregion Properties

        #region Constructors

        /// <summary>
        /// When directOpenPath is non-empty it is opened at once; connectedHardwareWait becomes
        /// waitForConnectedHardware.
        /// </summary>
        public ShellWindow(string directOpenPath, Func<TimeSpan, bool> connectedHardwareWait)
        {
            // The view model is built before InitializeComponent and receives
            // ValidateConfigurationAgainstProduct as a callback, so it can run the same generation
            // check that the transfer command uses.
            viewModel = new ShellWindowViewModel(ValidateConfigurationAgainstProduct);

            this.InitializeComponent();

            this.Closed += new EventHandler(this.ShellWindow_Closed);
            this.Loaded += new RoutedEventHandler(this.ShellWindow_Loaded);
            this.SourceInitialized += new EventHandler(this.ShellWindow_SourceInitialized);

            // Command bindings are attached to Application.Current.MainWindow, so that window must
            // already be set when this constructor runs.
            this.InitializeCommandBindings();
            // Applies the saved theme; ChangeTheme throws if the setting is null or empty.
            this.ChangeTheme(Alrano.Cantrol.Properties.Settings.Default.CurrentThemeName);

            // ClearOldConfiguration sets DataContext again each time it replaces the view model.
            this.DataContext = this.viewModel;

            // The direct open runs before waitForConnectedHardware is assigned; OpenFile does not
            // use that field.
            if (!string.IsNullOrEmpty(directOpenPath))
            {
                this.OpenFile(directOpenPath);
            }

            this.waitForConnectedHardware = connectedHardwareWait;
        }
        #endregion Constructors

        #region Methods
        #region Public Methods

        /// <summary>
        /// Forwards a device connection notice to the view model; nothing happens when the view
        /// model is null.
        /// </summary>
        public void DeviceConnected(bool initializing = false)
        {
            viewModel?.DeviceConnected(initializing);
        }

        /// <summary>
        /// Asks for a path and writes the configuration there. Returns true only if the user
        /// confirms the dialog and the write completes. A cancelled dialog, a null byte collection
        /// from Build, or any exception while writing yields false. PromptUserToSaveChanges passes
        /// this value on, so a cancelled save also cancels the caller's new, open or close.
        /// </summary>
        public bool SaveFileAs()
        {
            List<CoreFlashPattern> programmedFlashPatternCollection;

            // Flash pattern ids come from the programmed pattern collection when the lightbar
            // DeviceId is in PatternUploadableBars, or when it is 0 or 16 and either accessory is
            // present; otherwise the parameterless SetFlashPatternId is used.
            // SaveFileCommandExecuted and TransferConfigurationCommandExecuted repeat this test,
            // so a change here belongs in all three.
            if (Lightbar.PatternUploadableBars.Contains(viewModel.Configuration.Controller.Lightbar.DeviceId) ||
                ((viewModel.Configuration.Controller.Lightbar.DeviceId == 0 || viewModel.Configuration.Controller.Lightbar.DeviceId == 16) && (viewModel.Configuration.Controller.AccessoryOne != null || viewModel.Configuration.Controller.AccessoryTwo != null)))
            {
                programmedFlashPatternCollection = viewModel.Configuration.Controller.GetProgrammedFlashPatternCollection();
                viewModel.Configuration.Controller.SetFlashPatternId(programmedFlashPatternCollection);
            }
            else
            {
                viewModel.Configuration.Controller.SetFlashPatternId();
            }

            // RestoreDirectory puts the process's current directory back after the dialog closes.
            // The file name starts as the default save name from resources.
            SaveFileDialog saveFileDialog = new SaveFileDialog()
                                                {
                                                    Filter = Alrano.Cantrol.Properties.Strings.FileDialogCantrolFilter,
                                                    RestoreDirectory = true,
                                                    FileName = Alrano.Cantrol.Properties.Strings.DefaultSaveFileName
                                                };
            bool? result = saveFileDialog.ShowDialog();

            if (result == true)
            {
                try
                {
                    // The Build arguments match SaveFileCommandExecuted; the transfer command
                    // passes false as the second argument instead.
                    Collection<byte> byteArray = viewModel.Configuration.Controller.Build(ByteOrder.LittleEndian, true, true);

                    if (byteArray == null)
                    {
                        viewModel.StatusBarViewModel.UpdateStatusBar(new Exception("Failed to generate save file."));

                        return false;
                    }

                    // The window's path and file name change only after the write returns, so a
                    // failed write keeps the previous active file.
                    GlobalMethods.WriteDataToFile(saveFileDialog.FileName, new List<byte>(byteArray).ToArray());
                    viewModel.ActiveFilePath = saveFileDialog.FileName;
                    viewModel.ActiveFileName = Path.GetFileName(saveFileDialog.FileName);
                    viewModel.StatusBarViewModel.UpdateStatusBar(Alrano.Cantrol.Properties.Strings.FileSaveSuccessful);
                }
                catch (Exception ex)
                {
                    // Forces the result to false so callers treat the save as not done.
                    result = false;
                    viewModel.StatusBarViewModel.UpdateStatusBar(ex);
                }
            }

            return result == true;
        }

        #region ICommand Members

        #region AboutCommand Members

        /// <summary>
        /// Shows the about window modally, centred over this window, which owns it.
        /// </summary>
        private void AboutCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            AboutWindow about = new AboutWindow(this)
                                    {
                                        Owner = this,
                                        WindowStartupLocation = WindowStartupLocation.CenterOwner
                                    };
            about.ShowDialog();
        }

        #endregion AboutCommand Members

        #region ChangeThemeCommand Members

        /// <summary>
        /// Expects the theme name as the command parameter. A null argument set throws, and a
        /// parameter that is not a string throws InvalidCastException on the cast.
        /// </summary>
        private void ChangeThemeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException(Alrano.Cantrol.Properties.Strings.EParameter, Alrano.Cantrol.Properties.Strings.ThemeNameNotSpecifiedMessage);
            }

            this.ChangeTheme((string)e.Parameter);
        }
        
        #endregion ChangeThemeCommand Members

        #region ChangeThemeCheckboxCommand Members

        /// <summary>
        /// Refreshes the theme menu check marks. The parameter must be the MenuItem itself, and its
        /// CommandParameter string is compared with the saved theme name, ignoring case. For
        /// example, a CommandParameter of "dark" with the setting "Dark" checks the item, and any
        /// other name unchecks it.
        /// </summary>
        private void ChangeThemeCheckboxCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e != null && e.Parameter != null && e.Parameter is MenuItem)
            {
                MenuItem mi = e.Parameter as MenuItem;
                string dataString = (string)mi.CommandParameter;

                if (dataString != null)
                {
                    mi.IsChecked = string.Compare(dataString, Alrano.Cantrol.Properties.Settings.Default.CurrentThemeName, true, CultureInfo.CurrentCulture) == 0;
                }
            }
        }

        #endregion ChangeThemeCheckboxCommand Members

        #region CloseApplication Members

        /// <summary>
        /// Leaves Close enabled by default and disables it only when the device link exists and
        /// reports IsBusy. A missing view model, configuration or link keeps it enabled. The
        /// extract, new and open handlers follow the same rule.
        /// </summary>
        private void CloseApplicationCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            e.CanExecute = true;

            if (viewModel == null)
            {
                return;
            }

            if (viewModel.Configuration == null)
            {
                return;
            }

            if (viewModel.AsynchronousCommunication == null)
            {
                return;
            }

            if (!viewModel.AsynchronousCommunication.IsBusy)
            {
                return;
            }

            e.CanExecute = false;
        }

        /// <summary>
        /// Closes this.mainWindow only after PromptUserToSaveChanges allows it; Cancel or a failed
        /// save leaves the window open.
        /// </summary>
        private void CloseApplicationCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (!this.PromptUserToSaveChanges())
            {
                return;
            }

            this.mainWindow.Close();
        }

        #endregion CloseApplication Members

        #region EulaChoiceCommand Members

        /// <summary>
        /// Records the EULA choice and closes the EULA window, which returns control to ShowEula. A
        /// parameter that is not a bool throws ArgumentException before anything changes.
        /// </summary>
        private void EulaChoiceCommandExecuted(object param)
        {
            if (!(param is bool))
            {
                throw new ArgumentException(Alrano.Cantrol.Properties.Strings.Parameter);
            }

            this.agreeToEula = (bool)param;
            this.eulaWindow.Close();
        }

        #endregion EulaChoiceCommand Members

        #region ExtractConfigurationCommand Members

        /// <summary>
        /// Same rule as the Close handler: enabled unless the device link is busy.
        /// </summary>
        public void ExtractConfigurationCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            e.CanExecute = true;

            if (viewModel == null)
            {
                return;
            }

            if (viewModel.Configuration == null)
            {
                return;
            }

            if (viewModel.AsynchronousCommunication == null)
            {
                return;
            }

            if (!viewModel.AsynchronousCommunication.IsBusy)
            {
                return;
            }

            e.CanExecute = false;
        }

        /// <summary>
        /// Reads the configuration from the connected device into a fresh view model. In order, it
        /// checks the device, asks about unsaved changes, clears the old configuration, waits up to
        /// 30 seconds for hardware and then looks up the product.
        /// </summary>
        public void ExtractConfigurationCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (viewModel.AsynchronousCommunication == null)
            {
                throw new ArgumentNullException(Alrano.Cantrol.Properties.Strings.AsynchronousCommunicationParameter);
            }
            // Both early returns happen before the wait cursor is set, so neither needs to reset
            // it.
            if (!IsDeviceConnected) { return; }

            if (!PromptUserToSaveChanges()) { return; }
            
            Mouse.OverrideCursor = Cursors.Wait;

            // After this call viewModel may be a new instance; the lines below read the field
            // again and so act on that instance.
            ClearOldConfiguration();

            waitForConnectedHardware?.Invoke(new TimeSpan(0, 0, 30));

            // A reply that does not parse as a byte leaves productId at 0. For example, a reply of
            // "12" gives 12, and the lookup then needs an entry whose third item is 12.
            byte.TryParse(viewModel?.AsynchronousCommunication?.QueryProductId(), out byte productId);
            var product = CantrolController.ValidUsbProductIdCollection.FirstOrDefault(tuple => tuple?.Item3 == productId);

            // An unknown product restores the cursor and leaves the cleared configuration in
            // place.
            if (product == null)
            {
                viewModel?.StatusBarViewModel?.UpdateStatusBar(Alrano.Cantrol.Properties.Strings.DeviceNotFound);
                Mouse.OverrideCursor = null;

                return;
            }

            // Starts the read through the device link with the matched product id.
            viewModel.AsynchronousCommunication.ReadConfiguration(productId);
            // Moves logical focus to the main window element so keyboard shortcuts reach it after
            // the command.
            FocusManager.SetFocusedElement(this.mainWindow, this.mainWindow);
        }
        
        #endregion ExtractConfigurationCommand Members

        #region HardwareSelectedCommand Members

        /// <summary>
        /// Enables hardware confirmation only when a configuration exists and neither its
        /// ControlHeadIdentifier nor its ArmIdentifier is NoneSelected.
        /// </summary>
        private bool HardwareSelectedCommandCanExecute()
        {
            if (viewModel == null)
            {
                return false;
            }

            if (viewModel.Configuration == null)
            {
                return false;
            }
            else if (viewModel.Configuration.ControlHeadIdentifier != ControlHeadIdentifier.NoneSelected && viewModel.Configuration.ArmIdentifier != ArmIdentifier.NoneSelected)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Builds the configuration from the hardware page. The siren option, the lightbar option,
        /// ExpansionOutputOption and the control head together select a built-in resource for
        /// AssembleSystem. Then the chosen arm generation, external siren, port mapping key, CAN
        /// input accessory and TA output types are applied, the controller is rebuilt and the
        /// Program page is shown.
        /// </summary>
        public void HardwareSelectedCommandExecuted()
        {
            if (viewModel.Configuration == null)
            {
                throw new ArgumentNullException(Alrano.Cantrol.Properties.Strings.CantrolConfigurationParameter);
            }

            // A NotSupportedException leaves this method with nothing assembled. A control head
            // not listed in an inner switch assembles nothing and falls through to the steps after
            // the switch, as does any SirenOption value without a case.
            SirenOption sirenOption = viewModel.ChooseHardwareViewModel.SirenOption;
            switch (sirenOption)
            {
                #region SirenOption Members

                // With no siren, only LargeSlide gets a resource, one with expansion outputs and
                // one without. Every other head calls AssembleSystem with no argument, and
                // choosing a lightbar throws.
                case SirenOption.None:

                    switch (viewModel.ChooseHardwareViewModel.LightbarOption)
                    {
                        case LightbarOption.None:
                            if (viewModel.Configuration.ExpansionOutputOption)
                            {
                                if (viewModel.Configuration.ControlHeadIdentifier == ControlHeadIdentifier.LargeSlide)
                                {
                                    viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.KnobEmptyConfiguration_YesExpansion);
                                }
                                else
                                {
                                    viewModel.Configuration.AssembleSystem();
                                }
                            }
                            else
                            {
                                if (viewModel.Configuration.ControlHeadIdentifier == ControlHeadIdentifier.LargeSlide)
                                {
                                    viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.KnobEmptyConfiguration);
                                }
                                else
                                {
                                    viewModel.Configuration.AssembleSystem();
                                }
                            }

                            break;

                        case LightbarOption.Yes:
                            throw new NotSupportedException();
                    }

                    break;

                #endregion SirenOption Members

                #region TopRow Members

                // Top-row siren: each listed head has four resources, chosen by lightbar and
                // expansion. For example, a FifteenButton head with a lightbar and no expansion
                // uses FifteenButton_YesLightbar_NoExpansion_YesTA.
                case SirenOption.TopRow:

                    switch (viewModel.ChooseHardwareViewModel.LightbarOption)
                    {
                        case LightbarOption.None:
                            if (viewModel.Configuration.ExpansionOutputOption)
                            {
                                switch (viewModel.Configuration.ControlHeadIdentifier)
                                {
                                    case ControlHeadIdentifier.Hhs:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.Hhs_Siren_NoLightbar_YesExpansion);
                                        break;
                                    case ControlHeadIdentifier.LargeSingleButton:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.LargeSingleButton_SirenTopRow_NoLightbar_YesExpansion);
                                        break;
                                    case ControlHeadIdentifier.LargeSlideSwitch:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.LargeSlideSwitch_SirenTopRow_NoLightbar_YesExpansion);
                                        break;
                                    case ControlHeadIdentifier.LargeThreeButton:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.LargeThreeButton_SirenTopRow_NoLightbar_YesExpansion);
                                        break;
                                    case ControlHeadIdentifier.SixButtonAndSlide:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.SixAndSlide_Siren_NoLightbar_YesExpansion);
                                        break;
                                    case ControlHeadIdentifier.LargeSlide:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.KnobSlideSwitch_SirenTopRow_NoLightbar_YesExpansion);
                                        break;
                                    case ControlHeadIdentifier.TwentyOneButtonAndSlide:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.TwentyOneAndSlide_SirenTopRow_NoLightbar_YesExpansion);
                                        break;
                                    case ControlHeadIdentifier.FifteenButton:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.FifteenButton_NoLightbar_YesExpansion);
                                        break;
                                    default:
                                        break;
                                }
                            }
                            else
                            {
                                switch (viewModel.Configuration.ControlHeadIdentifier)
                                {
                                    case ControlHeadIdentifier.Hhs:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.Hhs_Siren_NoLightbar);
                                        break;
                                    case ControlHeadIdentifier.LargeSingleButton:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.LargeSingleButton_SirenTopRow_NoLightbar);
                                        break;
                                    case ControlHeadIdentifier.LargeSlideSwitch:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.LargeSlideSwitch_SirenTopRow_NoLightbar);
                                        break;
                                    case ControlHeadIdentifier.LargeThreeButton:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.LargeThreeButton_SirenTopRow_NoLightbar);
                                        break;
                                    case ControlHeadIdentifier.SixButtonAndSlide:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.SixAndSlide_Siren_NoLightbar);
                                        break;
                                    case ControlHeadIdentifier.LargeSlide:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.KnobSlideSwitch_SirenTopRow_NoLightbar);
                                        break;
                                    case ControlHeadIdentifier.TwentyOneButtonAndSlide:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.TwentyOneAndSlide_SirenTopRow_NoLightbar);
                                        break;
                                    case ControlHeadIdentifier.FifteenButton:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.FifteenButton_NoLightbar);
                                        break;
                                }
                            }

                            break;

                        case LightbarOption.Yes:
                            if (viewModel.Configuration.ExpansionOutputOption)
                            {
                                switch (viewModel.Configuration.ControlHeadIdentifier)
                                {
                                    case ControlHeadIdentifier.Hhs:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.Hhs_Siren_YesLightbar_YesExpansion_YesTA);
                                        break;
                                    case ControlHeadIdentifier.LargeSingleButton:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.LargeSingleButton_SirenTopRow_YesLightbar_YesExpansion_YesTA);
                                        break;
                                    case ControlHeadIdentifier.LargeSlideSwitch:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.LargeSlideSwitch_SirenTopRow_YesLightbar_YesExpansion_YesTA);
                                        break;
                                    case ControlHeadIdentifier.LargeThreeButton:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.LargeThreeButton_SirenTopRow_YesLightbar_YesExpansion_YesTA);
                                        break;
                                    case ControlHeadIdentifier.SixButtonAndSlide:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.SixAndSlide_Siren_YesLightbar_YesExpansion_YesTA);
                                        break;
                                    case ControlHeadIdentifier.LargeSlide:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.KnobSlideSwitch_SirenTopRow_YesLightbar_YesExpansion_YesTA);
                                        break;
                                    case ControlHeadIdentifier.TwentyOneButtonAndSlide:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.TwentyOneAndSlide_SirenTopRow_YesLightbar_YesExpansion_YesTA);
                                        break;
                                    case ControlHeadIdentifier.FifteenButton:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.FifteenButton_YesLightbar_YesExpansion_YesTA);
                                        break;
                                    default:
                                        break;
                                }
                            }
                            else
                            {
                                switch (viewModel.Configuration.ControlHeadIdentifier)
                                {
                                    case ControlHeadIdentifier.Hhs:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.Hhs_Siren_YesLightbar_NoExpansion_YesTA);
                                        break;
                                    case ControlHeadIdentifier.LargeSingleButton:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.LargeSingleButton_SirenTopRow_YesLightbar_NoExpansion_YesTA);
                                        break;
                                    case ControlHeadIdentifier.LargeSlideSwitch:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.LargeSlideSwitch_SirenTopRow_YesLightbar_NoExpansion_YesTA);
                                        break;
                                    case ControlHeadIdentifier.LargeThreeButton:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.LargeThreeButton_SirenTopRow_YesLightbar_NoExpansion_YesTA);
                                        break;
                                    case ControlHeadIdentifier.SixButtonAndSlide:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.SixAndSlide_Siren_YesLightbar_NoExpansion_YesTA);
                                        break;
                                    case ControlHeadIdentifier.LargeSlide:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.KnobSlideSwitch_SirenTopRow_YesLightbar_NoExpansion_YesTA);
                                        break;
                                    case ControlHeadIdentifier.TwentyOneButtonAndSlide:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.TwentyOneAndSlide_SirenTopRow_YesLightbar_NoExpansion_YesTA);
                                        break;
                                    case ControlHeadIdentifier.FifteenButton:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.FifteenButton_YesLightbar_NoExpansion_YesTA);
                                        break;
                                }
                            }

                            break;
                    }

                    break;

                #endregion TopRow Members

                #region BottomRow Members

                // The bottom-row siren works only with LargeSingleButton, LargeSlideSwitch,
                // LargeThreeButton and TwentyOneButtonAndSlide. Hhs, SixButtonAndSlide, LargeSlide
                // and FifteenButton throw NotSupportedException in every lightbar and expansion
                // case.
                case SirenOption.BottomRow:

                    switch (viewModel.ChooseHardwareViewModel.LightbarOption)
                    {
                        case LightbarOption.None:
                            if (viewModel.Configuration.ExpansionOutputOption)
                            {
                                switch (viewModel.Configuration.ControlHeadIdentifier)
                                {
                                    case ControlHeadIdentifier.Hhs:
                                        throw new NotSupportedException();
                                    case ControlHeadIdentifier.LargeSingleButton:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.LargeSingleButton_SirenBottomRow_NoLightbar_YesExpansion);
                                        break;
                                    case ControlHeadIdentifier.LargeSlideSwitch:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.LargeSlideSwitch_SirenBottomRow_NoLightbar_YesExpansion);
                                        break;
                                    case ControlHeadIdentifier.LargeThreeButton:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.LargeThreeButton_SirenBottomRow_NoLightbar_YesExpansion);
                                        break;
                                    case ControlHeadIdentifier.SixButtonAndSlide:
                                        throw new NotSupportedException();
                                    case ControlHeadIdentifier.LargeSlide:
                                        throw new NotSupportedException();
                                    case ControlHeadIdentifier.TwentyOneButtonAndSlide:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.TwentyOneAndSlide_SirenBottomRow_NoLightbar_YesExpansion);
                                        break;
                                    case ControlHeadIdentifier.FifteenButton:
                                        throw new NotSupportedException();
                                    default:
                                        break;
                                }
                            }
                            else
                            {
                                switch (viewModel.Configuration.ControlHeadIdentifier)
                                {
                                    case ControlHeadIdentifier.Hhs:
                                        throw new NotSupportedException();
                                    case ControlHeadIdentifier.LargeSingleButton:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.LargeSingleButton_SirenBottomRow_NoLightbar);
                                        break;
                                    case ControlHeadIdentifier.LargeSlideSwitch:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.LargeSlideSwitch_SirenBottomRow_NoLightbar);
                                        break;
                                    case ControlHeadIdentifier.LargeThreeButton:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.LargeThreeButton_SirenBottomRow_NoLightbar);
                                        break;
                                    case ControlHeadIdentifier.SixButtonAndSlide:
                                        throw new NotSupportedException();
                                    case ControlHeadIdentifier.LargeSlide:
                                        throw new NotSupportedException();
                                    case ControlHeadIdentifier.TwentyOneButtonAndSlide:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.TwentyOneAndSlide_SirenBottomRow_NoLightbar);
                                        break;
                                    case ControlHeadIdentifier.FifteenButton:
                                        throw new NotSupportedException();
                                }
                            }

                            break;

                        case LightbarOption.Yes:
                            if (viewModel.Configuration.ExpansionOutputOption)
                            {
                                switch (viewModel.Configuration.ControlHeadIdentifier)
                                {
                                    case ControlHeadIdentifier.Hhs:
                                        throw new NotSupportedException();
                                    case ControlHeadIdentifier.LargeSingleButton:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.LargeSingleButton_SirenBottomRow_YesLightbar_YesExpansion_YesTA);
                                        break;
                                    case ControlHeadIdentifier.LargeSlideSwitch:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.LargeSlideSwitch_SirenBottomRow_YesLightbar_YesExpansion_YesTA);
                                        break;
                                    case ControlHeadIdentifier.LargeThreeButton:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.LargeThreeButton_SirenBottomRow_YesLightbar_YesExpansion_YesTA);
                                        break;
                                    case ControlHeadIdentifier.SixButtonAndSlide:
                                        throw new NotSupportedException();
                                    case ControlHeadIdentifier.LargeSlide:
                                        throw new NotSupportedException();
                                    case ControlHeadIdentifier.TwentyOneButtonAndSlide:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.TwentyOneAndSlide_SirenBottomRow_YesLightbar_YesExpansion_YesTA);
                                        break;
                                    case ControlHeadIdentifier.FifteenButton:
                                        throw new NotSupportedException();
                                    default:
                                        break;
                                }
                            }
                            else
                            {
                                switch (viewModel.Configuration.ControlHeadIdentifier)
                                {
                                    case ControlHeadIdentifier.Hhs:
                                        throw new NotSupportedException();
                                    case ControlHeadIdentifier.LargeSingleButton:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.LargeSingleButton_SirenBottomRow_YesLightbar_NoExpansion_YesTA);
                                        break;
                                    case ControlHeadIdentifier.LargeSlideSwitch:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.LargeSlideSwitch_SirenBottomRow_YesLightbar_NoExpansion_YesTA);
                                        break;
                                    case ControlHeadIdentifier.LargeThreeButton:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.LargeThreeButton_SirenBottomRow_YesLightbar_NoExpansion_YesTA);
                                        break;
                                    case ControlHeadIdentifier.SixButtonAndSlide:
                                        throw new NotSupportedException();
                                    case ControlHeadIdentifier.LargeSlide:
                                        throw new NotSupportedException();
                                    case ControlHeadIdentifier.TwentyOneButtonAndSlide:
                                        viewModel.Configuration.AssembleSystem(Alrano.Cantrol.Properties.Resources.TwentyOneAndSlide_SirenBottomRow_YesLightbar_NoExpansion_YesTA);
                                        break;
                                    case ControlHeadIdentifier.FifteenButton:
                                        throw new NotSupportedException();
                                }
                            }

                            break;
                    }

                    break;

                #endregion BottomRow Members
            }

            // Refreshes the extra inputs identifier from the control head that the assembled
            // configuration now holds.
            viewModel.ChooseHardwareViewModel.UpdateExtraInputsIdentifier(viewModel.Configuration.ControlHeadIdentifier);

            // The arm identifier is applied after assembly, so any value set during assembly is
            // replaced by the page's choice.
            viewModel.Configuration.ArmIdentifier = viewModel.ChooseHardwareViewModel.CurrentAcmGenerationOption;
            // Only ever sets HasExternalSiren to true; an unchecked option keeps whatever value
            // the assembled configuration has.
            if (viewModel.ChooseHardwareViewModel.ExternalSirenOption)
            {
                viewModel.Configuration.Controller.HasExternalSiren = true;
            }

            // Choosing a lightbar when no port mapping key is set marks the key Unknown; an
            // existing key is kept.
            if (viewModel.ChooseHardwareViewModel.LightbarOption == LightbarOption.Yes && viewModel.Configuration.Controller.Lightbar.PortMappingTableKey == PortMappingTableKey.None)
            {
                viewModel.Configuration.Controller.Lightbar.PortMappingTableKey = PortMappingTableKey.Unknown;
            }

            // Installs the CAN module controller from the program page as the input accessory. The
            // null-conditional chain passes null when any view model along the way is missing.
            if (viewModel.ChooseHardwareViewModel.InputAccessoryOption == InputAccessory.CanModule)
            {
                viewModel.Configuration.Controller.ChangeInputAccessory(viewModel?.ProgramViewModel?.CanModuleViewModel?.CanModuleController);
            }

            // Converts the active TA lamp count to bitmap indices. Each output whose BitmapIndex
            // is among them gets the light type chosen on the hardware page. A null bitmap skips
            // this step.
            var taBitmap = TaInstructionHelper.GetBitmap(viewModel.ChooseHardwareViewModel.ActiveArmTaLampCount)?.ToArray();
            if (taBitmap != null)
            {
                var matches = viewModel?.ProgramViewModel?.OutputsViewModel?.OutputViewModels?
                    .Where(o => o != null && taBitmap.Contains(o.BitmapIndex));
                if (matches != null)
                {
                    foreach (var value in matches)
                    {
                        value.OutputType = viewModel.ChooseHardwareViewModel.LightType;
                    }
                }
            }
            
            // Rewrites the TA instructions for the same lamp count and light type, so they agree
            // with the output types just set.
            viewModel?.ProgramViewModel?.TrafficAdvisorViewModel?.UpdateAllArmTaInstructions(viewModel.ChooseHardwareViewModel.ActiveArmTaLampCount, viewModel.ChooseHardwareViewModel.LightType);

            // update the data structures from the user input
            viewModel.Configuration.Controller.Build(ByteOrder.LittleEndian, true);

            // A missing view model or command skips navigation without error.
            viewModel?.NavigateCommand?.Execute(MainNavigationPage.Program);
            FocusManager.SetFocusedElement(this.mainWindow, this.mainWindow);
        }

        #endregion HardwareSelectedCommand Members

        #region NewFileCommand Members

        /// <summary>
        /// Same rule as the Close handler: enabled unless the device link is busy.
        /// </summary>
        public void NewFileCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            e.CanExecute = true;

            if (viewModel == null)
            {
                return;
            }

            if (viewModel.Configuration == null)
            {
                return;
            }

            if (viewModel.AsynchronousCommunication == null)
            {
                return;
            }

            if (!viewModel.AsynchronousCommunication.IsBusy)
            {
                return;
            }

            e.CanExecute = false;
        }

        /// <summary>
        /// Starts a new configuration. After the save prompt it clears the old configuration, waits
        /// up to 30 seconds for hardware and opens the hardware page with the welcome message.
        /// Throws when the configuration is null, before any prompt.
        /// </summary>
        public void NewFileCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (viewModel.Configuration == null)
            {
                throw new ArgumentNullException(Alrano.Cantrol.Properties.Strings.CantrolConfigurationParameter);
            }

            if (!this.PromptUserToSaveChanges())
            {
                return;
            }

            // The wait cursor covers the clearing and the hardware wait, and is reset before the
            // method returns.
            Mouse.OverrideCursor = Cursors.Wait;
            this.ClearOldConfiguration();
            waitForConnectedHardware?.Invoke(new TimeSpan(0, 0, 30));
            // Navigation runs on the view model that ClearOldConfiguration may have just created.
            viewModel.NavigateCommand.Execute(MainNavigationPage.ChooseHardware);
            viewModel.StatusBarViewModel.UpdateStatusBar(Alrano.Cantrol.Properties.Strings.WelcomeMessage);
            Mouse.OverrideCursor = null;
            FocusManager.SetFocusedElement(this.mainWindow, this.mainWindow);
        }

        #endregion NewFileCommand Members

        #region OpenFileCommand Members

        /// <summary>
        /// Same rule as the Close handler: enabled unless the device link is busy.
        /// </summary>
        public void OpenFileCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            e.CanExecute = true;

            if (viewModel == null)
            {
                return;
            }

            if (viewModel.Configuration == null)
            {
                return;
            }

            if (viewModel.AsynchronousCommunication == null)
            {
                return;
            }

            if (!viewModel.AsynchronousCommunication.IsBusy)
            {
                return;
            }

            e.CanExecute = false;
        }

        /// <summary>
        /// Shows the open dialog after the save prompt, waits up to 30 seconds for hardware under
        /// the wait cursor, then opens the chosen file. OpenFile returns without change when
        /// FileName is empty.
        /// </summary>
        public void OpenFileCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (!this.PromptUserToSaveChanges())
            {
                return;
            }

            var fileDialog = GlobalMethods.GetOpenFileDialog(true, true, true, Alrano.Cantrol.Properties.Strings.FileDialogCantrolFilter);
            fileDialog.ShowDialog();
            Mouse.OverrideCursor = Cursors.Wait;
            waitForConnectedHardware?.Invoke(new TimeSpan(0, 0, 30));
            Mouse.OverrideCursor = null;

            // OpenFile clears the current configuration itself, which is why the save prompt has
            // to come first.
            this.OpenFile(fileDialog.FileName);
            FocusManager.SetFocusedElement(this.mainWindow, this.mainWindow);
        }

        #endregion OpenFileCommand Members

        #region PrintCommand Members

        /// <summary>
        /// Print is disabled by default and enabled only when the view model, configuration,
        /// controller and device link all exist and the link is not busy. The print preview, save,
        /// save as and transfer handlers use the same rule.
        /// </summary>
        private void PrintCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            e.CanExecute = false;

            if (viewModel == null)
            {
                return;
            }

            if (viewModel.Configuration == null)
            {
                return;
            }

            if (viewModel.Configuration.Controller == null)
            {
                return;
            }

            if (viewModel.AsynchronousCommunication == null)
            {
                return;
            }

            if (viewModel.AsynchronousCommunication.IsBusy)
            {
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// Builds the summary document first, then prints it through its paginator if the user
        /// confirms the print dialog. Success or the exception goes to the status bar; cancelling
        /// prints nothing.
        /// </summary>
        private void PrintCommand_Exectued(object sender, ExecutedRoutedEventArgs e)
        {
            var document = viewModel.ProgramViewModel.GetPrintableFlowDocument();

            PrintDialog printDialog = new PrintDialog();
            if (printDialog.ShowDialog() == true)
            {
                try
                {
                    // Print the FlowDocument.
                    // It implements IDocumentPaginatorSource.

                    IDocumentPaginatorSource idpSource = document;
                    // The second argument is the job description shown in the print queue.
                    printDialog.PrintDocument(idpSource.DocumentPaginator, "Cantrol WC Configuration Summary");
                    viewModel.StatusBarViewModel.UpdateStatusBar(Alrano.Cantrol.Properties.Strings.PrintSuccessful);
                }
                catch (Exception ex)
                {
                    viewModel.StatusBarViewModel.UpdateStatusBar(ex);
                }
            }
        }

        #endregion PrintCommand Members

        #region PrintPreviewCommand Members

        /// <summary>
        /// Same rule as Print.
        /// </summary>
        private void PrintPreviewCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            e.CanExecute = false;

            if (viewModel == null)
            {
                return;
            }

            if (viewModel.Configuration == null)
            {
                return;
            }

            if (viewModel.Configuration.Controller == null)
            {
                return;
            }

            if (viewModel.AsynchronousCommunication == null)
            {
                return;
            }

            if (viewModel.AsynchronousCommunication.IsBusy)
            {
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// Hands off to the program page's ShowInstructionsCommand with no parameter.
        /// </summary>
        private void PrintPreviewCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            viewModel.ProgramViewModel.ShowInstructionsCommand.Execute(null);
        }

        #endregion PrintPreviewCommand Members

        #region SaveFileCommand Members

        /// <summary>
        /// Same rule as Print.
        /// </summary>
        public void SaveFileCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            e.CanExecute = false;

            if (viewModel == null)
            {
                return;
            }

            if (viewModel.Configuration == null)
            {
                return;
            }

            if (viewModel.Configuration.Controller == null)
            {
                return;
            }

            if (viewModel.AsynchronousCommunication == null)
            {
                return;
            }

            if (viewModel.AsynchronousCommunication.IsBusy)
            {
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// Writes to ActiveFilePath without a dialog, or acts as Save As when no path is set yet.
        /// Flash pattern ids are prepared with the same test as in SaveFileAs before Build. Any
        /// exception goes to the status bar rather than being thrown.
        /// </summary>
        public void SaveFileCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(viewModel.ActiveFilePath))
            {
                this.SaveFileAs();
                return;
            }

            try
            {
                if (Lightbar.PatternUploadableBars.Contains(viewModel.Configuration.Controller.Lightbar.DeviceId) || ((viewModel.Configuration.Controller.Lightbar.DeviceId == 0 || viewModel.Configuration.Controller.Lightbar.DeviceId == 16) && (viewModel.Configuration.Controller.AccessoryOne != null || viewModel.Configuration.Controller.AccessoryTwo != null)))
                {
                    List<CoreFlashPattern> programmedFlashPatternCollection = viewModel.Configuration.Controller.GetProgrammedFlashPatternCollection();
                    viewModel.Configuration.Controller.SetFlashPatternId(programmedFlashPatternCollection);
                }
                else
                {
                    viewModel.Configuration.Controller.SetFlashPatternId();
                }

                // Serialised with the same Build arguments as SaveFileAs.
                Collection<byte> byteArray = viewModel.Configuration.Controller.Build(ByteOrder.LittleEndian, true, true);
                GlobalMethods.WriteDataToFile(viewModel.ActiveFilePath, new List<byte>(byteArray).ToArray());
                viewModel.StatusBarViewModel.UpdateStatusBar(Alrano.Cantrol.Properties.Strings.FileSaveSuccessful);
            }
            catch (Exception ex)
            {
                viewModel.StatusBarViewModel.UpdateStatusBar(ex);
            }
        }
        
        #endregion SaveFileCommand Members

        #region SaveFileAsCommand Members

        /// <summary>
        /// Same rule as Print.
        /// </summary>
        public void SaveFileAsCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            e.CanExecute = false;

            if (viewModel == null)
            {
                return;
            }

            if (viewModel.Configuration == null)
            {
                return;
            }

            if (viewModel.Configuration.Controller == null)
            {
                return;
            }

            if (viewModel.AsynchronousCommunication == null)
            {
                return;
            }

            if (viewModel.AsynchronousCommunication.IsBusy)
            {
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// Ignores the result of SaveFileAs. The status bar already shows success or the exception,
        /// and a cancelled dialog shows nothing.
        /// </summary>
        public void SaveFileAsCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            this.SaveFileAs();
        }

        #endregion SaveFileAsCommand Members

        #region TransferConfigurationCommand Members

        /// <summary>
        /// Same rule as Print.
        /// </summary>
        public void TransferConfigurationCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e == null)
            {
                return;
            }

            e.CanExecute = false;

            if (viewModel == null)
            {
                return;
            }

            if (viewModel.Configuration == null)
            {
                return;
            }

            if (viewModel.Configuration.Controller == null)
            {
                return;
            }

            if (viewModel.AsynchronousCommunication == null)
            {
                return;
            }

            if (viewModel.AsynchronousCommunication.IsBusy)
            {
                return;
            }

            e.CanExecute = true;
        }

        /// <summary>
        /// Sends the configuration to the device. It checks the connection, finds the product, lets
        /// ValidateConfigurationAgainstProduct reconcile the generations, writes a flash pattern
        /// table when needed and finally writes the configuration bytes.
        /// </summary>
        public void TransferConfigurationCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (viewModel.AsynchronousCommunication == null)
            {
                throw new ArgumentNullException(Alrano.Cantrol.Properties.Strings.AsynchronousCommunicationParameter);
            }

            // Returns before the wait cursor is set; the later early returns reset the cursor
            // themselves.
            if (!IsDeviceConnected) { return; }
            
            Mouse.OverrideCursor = Cursors.Wait;

            // A reply that does not parse as a byte gives 0, which matches only a product entry
            // whose third item is 0.
            byte.TryParse(viewModel.AsynchronousCommunication.QueryProductId(), out byte productId);
            var productInfo = CantrolController.ValidUsbProductIdCollection.FirstOrDefault(tuple => tuple?.Item3 == productId);

            // A null configuration also ends here, with the same device-not-found message.
            if (productInfo == null || viewModel?.Configuration == null)
            {
                viewModel?.StatusBarViewModel?.UpdateStatusBar(Alrano.Cantrol.Properties.Strings.DeviceNotFound);
                Mouse.OverrideCursor = null;

                return;
            }

            // The result is nullable: false stops the transfer, while true and null both continue.
            // Null comes back when the check does not apply, for example while the hardware page
            // is visible or another dialog from the check is open.
            var updateConOrTransferCancelled = ValidateConfigurationAgainstProduct(productInfo, "transfer");
            if(updateConOrTransferCancelled == false)
            {
                Mouse.OverrideCursor = null;
                return;
            }

            // Setups that can upload patterns build a table from the programmed patterns, write it
            // and wait. Other setups read the device's table header and write the built-in default
            // table only when it differs.
            if (Lightbar.PatternUploadableBars.Contains(viewModel.Configuration.Controller.Lightbar.DeviceId) || ((viewModel.Configuration.Controller.Lightbar.DeviceId == 0 || viewModel.Configuration.Controller.Lightbar.DeviceId == 16) && (viewModel.Configuration.Controller.AccessoryOne != null || viewModel.Configuration.Controller.AccessoryTwo != null)))
            {
                List<CoreFlashPattern> programmedFlashPatternCollection = viewModel.Configuration.Controller.GetProgrammedFlashPatternCollection();
                List<byte> patternByteList = viewModel.Configuration.Controller.BuildFlashPatternTable(programmedFlashPatternCollection);
                // Ids are set from the same collection that the table was built from, before the
                // configuration is built below.
                viewModel.Configuration.Controller.SetFlashPatternId(programmedFlashPatternCollection);

                // The table goes to the productId found above; a null list from
                // BuildFlashPatternTable is passed on as null.
                this.viewModel.AsynchronousCommunication.WriteFlashPatternTable(patternByteList?.ToArray(), false, productId);
                // Blocks until the device link reports TransferCompleted, pumping the dispatcher
                // on each pass so the window keeps redrawing. There is no timeout.
                while (!this.viewModel.AsynchronousCommunication.TransferCompleted)
                {
                    this.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
                }
            }
            else
            {
                FlashHeader header = viewModel.AsynchronousCommunication.QueryPatternTableInformation();
                // A null header makes both comparisons true, so the default table is written.
                // Otherwise it is written when the checksum or the size differs from these
                // constants. Only a header that matches both is left in place.
                if (header?.Checksum != 0x6D5B || header?.Size != 0x2ECE)
                {
                    // The default table comes from the built-in resources.
                    viewModel.AsynchronousCommunication.WriteFlashPatternTable(Alrano.Cantrol.Properties.Resources.DefaultPatternTable, false, productId);
                    while (!viewModel.AsynchronousCommunication.TransferCompleted)
                    {
                        Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
                    }
                }

                // Pattern ids are set only after any default table write has completed.
                viewModel.Configuration.Controller.SetFlashPatternId();
            }

            // Builds with false as the second argument, unlike the file save paths. A null result
            // skips the write.
            var byteArray = viewModel.Configuration.Controller.Build(ByteOrder.LittleEndian, false, true);
            if (byteArray != null)
            {
                // Any flash pattern table write above has already been waited for, so the
                // configuration write starts after it.
                this.viewModel.AsynchronousCommunication.WriteConfiguration(new List<byte>(byteArray).ToArray(), true, productId);
            }
        }

        #endregion TransferConfigurationCommand Members

        /// <summary>
        /// Compares the product's generation (Item2) with the configuration's ArmIdentifier and
        /// asks the user how to handle a mismatch. Returns null when the check cannot run, and
        /// false when the user declines or the mismatch cannot be resolved. Returns true otherwise,
        /// including when the generations already agree. action is inserted into the dialog text.
        /// When changeCursor is true, the normal cursor replaces the wait cursor while each dialog
        /// is open and the wait cursor is restored afterwards.
        /// </summary>
        public bool? ValidateConfigurationAgainstProduct(Tuple<string, ArmIdentifier, byte> productInfo, string action, bool changeCursor = true)
        {
            // Returns null when there is no product or controller, when a dialog from this method
            // is already showing, or when the hardware page is visible.
            if(productInfo == null ||
                viewModel?.Configuration?.Controller == null ||
                acmDialogView != null ||
                viewModel.ChooseHardwareIsVisible)
            {
                return null;
            }

            // Shared Yes/No dialog for a plain generation mismatch. It stores the view in
            // acmDialogView, so the guard above applies while the dialog is open. Callers treat
            // any result other than Yes as a refusal.
            Func<string, string, AlranoDialogWindowResult?> showDialog = (connected, configuration) =>
            {
                AlranoDialogWindowViewModel dialogModel = new AlranoDialogWindowViewModel();
                acmDialogView = new AlranoDialogWindowView(dialogModel);

                // Button one, Yes, is the default.
                dialogModel.DefaultButton = 1;
                dialogModel.ImageSource = new Uri("pack://application:,,,/Images/warningIcon.png", UriKind.Absolute);
                dialogModel.ButtonOneText = "Yes";
                dialogModel.ButtonTwoText = "No";
                dialogModel.ButtonOneResult = AlranoDialogWindowResult.Yes;
                dialogModel.ButtonTwoResult = AlranoDialogWindowResult.No;
                dialogModel.WindowTitle = "Differences Found";
                dialogModel.WindowHeader = "Differences between Device and Configuration";
                dialogModel.WindowText =
                    $"The connected device is a CanTrol {connected} but you are trying to {action} a CanTrol " +
                    $"{configuration} configuration. Would you like to update the current configuration to that of a " +
                    $"{connected}?";

                acmDialogView.ShowDialog();

                return dialogModel.WindowResult;
            };

            try
            {
                // Generation 3 device with a Generation 2 configuration. On Yes, the hardware page
                // switches to Gen3 and reloads its values from the configuration, and the program
                // page is updated with the expansion option, lamp count and light type.
                if (productInfo.Item2 == ArmIdentifier.Gen3 && viewModel.Configuration.ArmIdentifier == ArmIdentifier.Gen2)
                {
                    if (changeCursor)
                    {
                        // Shows the normal cursor while the dialog is open, then puts the wait
                        // cursor back once it returns.
                        Mouse.OverrideCursor = null;
                    }
                    AlranoDialogWindowResult? dialogResult = showDialog("Generation 3", "Generation 2");
                    if (changeCursor)
                    {
                        Mouse.OverrideCursor = Cursors.Wait;
                    }
                    if (dialogResult == AlranoDialogWindowResult.Yes)
                    {
                        if (viewModel?.ChooseHardwareViewModel != null)
                        {
                            viewModel.ChooseHardwareViewModel.CurrentAcmGenerationOption = ArmIdentifier.Gen3;
                            viewModel.ChooseHardwareViewModel.SetHardwareValuesFromCurrentConfiguration();

                            viewModel?.ProgramViewModel?.MyHardwareUpdate(
                                viewModel.ChooseHardwareViewModel.ExpansionOption,
                                viewModel.ChooseHardwareViewModel.ActiveArmTaLampCount,
                                viewModel.ChooseHardwareViewModel.LightType);
                        }
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (productInfo.Item2 == ArmIdentifier.Gen2 && viewModel.Configuration.ArmIdentifier == ArmIdentifier.Gen3)
                {
                    // Generation 2 device with a Generation 3 configuration. A control head listed
                    // in CANTROL_GENERATION_THREE_CONTROL_HEADS cannot be kept, so an error dialog
                    // with only an OK button is shown and false is returned.
                    if (Constants.CANTROL_GENERATION_THREE_CONTROL_HEADS.Contains(viewModel.Configuration.ControlHeadIdentifier))
                    {
                        AlranoDialogWindowViewModel gen3ControlHeadWarning = new AlranoDialogWindowViewModel();
                        acmDialogView = new AlranoDialogWindowView(gen3ControlHeadWarning);

                        gen3ControlHeadWarning.DefaultButton = 1;
                        gen3ControlHeadWarning.ImageSource = new Uri("pack://application:,,,/Images/errorIcon.png", UriKind.Absolute);
                        gen3ControlHeadWarning.ButtonOneText = "OK";
                        gen3ControlHeadWarning.ButtonOneResult = AlranoDialogWindowResult.Ok;
                        gen3ControlHeadWarning.WindowTitle = "Incompatibility Found";
                        gen3ControlHeadWarning.WindowHeader = "Incompatibility between Device and Configuration";
                        gen3ControlHeadWarning.WindowText = 
                            $"The connected device is a CanTrol Generation 2 but you are trying to {action} a CanTrol " +
                            "Generation 3 configuration with a control head that is not supported by this device. Please create a CanTrol Generation 2 configuration with a compatible control head.";

                        if (changeCursor)
                        {
                            Mouse.OverrideCursor = null;
                        }
                        // Only OK is offered, and false follows whatever closes the dialog.
                        acmDialogView.ShowDialog();
                        if (changeCursor)
                        {
                            Mouse.OverrideCursor = Cursors.Wait;
                        }

                        return false;
                    }

                    // An external siren, or any of the three CAN module input identifiers, makes
                    // the configuration incompatible with a Gen2 device. Those features are listed
                    // in a Yes/No dialog.
                    var externalSiren = viewModel.Configuration.Controller.HasExternalSiren;
                    var canModule = viewModel.Configuration.ExtraInputsIdentifier == ExtraInputsIdentifier.CanModule ||
                        viewModel.Configuration.ExtraInputsIdentifier == ExtraInputsIdentifier.SixButtonAndSlideCanModule ||
                        viewModel.Configuration.ExtraInputsIdentifier == ExtraInputsIdentifier.FifteenButtonCanModule;
                    if (externalSiren || canModule)
                    {
                        AlranoDialogWindowViewModel dialogModel = new AlranoDialogWindowViewModel();
                        acmDialogView = new AlranoDialogWindowView(dialogModel);

                        // Button two, No, is the default here, unlike in the other dialogs of this
                        // method.
                        dialogModel.DefaultButton = 2;
                        dialogModel.ImageSource = new Uri("pack://application:,,,/Images/warningIcon.png", UriKind.Absolute);
                        dialogModel.ButtonOneText = "Yes";
                        dialogModel.ButtonTwoText = "No";
                        dialogModel.ButtonOneResult = AlranoDialogWindowResult.Yes;
                        dialogModel.ButtonTwoResult = AlranoDialogWindowResult.No;
                        dialogModel.WindowTitle = "Incompatibility Found";
                        dialogModel.WindowHeader = "Incompatibility between Device and Configuration";
                        dialogModel.WindowText =
                            $"The connected device is a CanTrol Generation 2 but you are trying to {action} a CanTrol " +
                            $"Generation 3 configuration.{Environment.NewLine}{Environment.NewLine}" +
                            "You have selected the following devices that are not compatible " +
                            $"with a CanTrol Generation 2 device:{Environment.NewLine}";
                        // Lines are added only for the features present, so the list has one or
                        // two entries.
                        if (externalSiren)
                        {
                            dialogModel.WindowText += "TellaRel® External Amplifier Siren" + Environment.NewLine;
                        }
                        if (canModule)
                        {
                            dialogModel.WindowText += "CANport™ Interface" + Environment.NewLine;
                        }
                        dialogModel.WindowText +=
                            Environment.NewLine +
                            Environment.NewLine +
                            "All configuration settings related to incompatible devices will be automatically removed from the file. Would you like to proceed?";

                        if (changeCursor)
                        {
                            Mouse.OverrideCursor = null;
                        }
                        acmDialogView.ShowDialog();
                        if (changeCursor)
                        {
                            Mouse.OverrideCursor = Cursors.Wait;
                        }

                        if (dialogModel.WindowResult == AlranoDialogWindowResult.Yes)
                        {
                            // On Yes, the hardware page moves to Gen2 with the external siren and
                            // CAN module options cleared, and a CAN module input accessory is set
                            // to None. The page then reloads its values and the program page is
                            // updated.
                            if(viewModel?.ChooseHardwareViewModel != null)
                            {
                                viewModel.ChooseHardwareViewModel.ExternalSirenOption = viewModel.Configuration.Controller.HasExternalSiren;
                                viewModel.ChooseHardwareViewModel.CanModuleOption = viewModel.Configuration.Controller.InputAccessory == null ? CanModuleOption.None : CanModuleOption.Installed;
                                viewModel.ChooseHardwareViewModel.CurrentAcmGenerationOption = ArmIdentifier.Gen2;
                                viewModel.ChooseHardwareViewModel.CurrentExternalSirenOption = false;
                                viewModel.ChooseHardwareViewModel.CurrentCanModuleOption = CanModuleOption.None;
                                if (InputAccessory.CanModule == viewModel.ChooseHardwareViewModel.InputAccessoryOption)
                                {
                                    viewModel.ChooseHardwareViewModel.InputAccessoryOption = InputAccessory.None;
                                }
                                viewModel.ChooseHardwareViewModel.SetHardwareValuesFromCurrentConfiguration();

                                viewModel?.ProgramViewModel?.MyHardwareUpdate(
                                    viewModel.ChooseHardwareViewModel.ExpansionOption,
                                    viewModel.ChooseHardwareViewModel.ActiveArmTaLampCount,
                                    viewModel.ChooseHardwareViewModel.LightType);
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                    else
                    {
                        // Gen2 device with a Gen3 configuration that has no incompatible features:
                        // the plain Yes/No dialog offers to switch the configuration to Gen2.
                        if (changeCursor)
                        {
                            Mouse.OverrideCursor = null;
                        }
                        AlranoDialogWindowResult? dialogResult = showDialog("Generation 2", "Generation 3");
                        if (changeCursor)
                        {
                            Mouse.OverrideCursor = Cursors.Wait;
                        }
                        if (dialogResult == AlranoDialogWindowResult.Yes)
                        {
                            if (viewModel?.ChooseHardwareViewModel != null)
                            {
                                viewModel.ChooseHardwareViewModel.CurrentAcmGenerationOption = ArmIdentifier.Gen2;
                                viewModel.ChooseHardwareViewModel.SetHardwareValuesFromCurrentConfiguration();

                                viewModel?.ProgramViewModel?.MyHardwareUpdate(
                                    viewModel.ChooseHardwareViewModel.ExpansionOption,
                                    viewModel.ChooseHardwareViewModel.ActiveArmTaLampCount,
                                    viewModel.ChooseHardwareViewModel.LightType);
                            }
                        }
                        else
                        {
                            return false;
                        }
                    }
                }
            }
            finally
            {
                // Runs on every exit, including returns of false and exceptions, so the guard does
                // not block a later call.
                acmDialogView = null;
            }
            // Reached when the user agreed or no generation mismatch applied.
            return true;
        }

        /// <summary>
        /// Closing the window disposes it.
        /// </summary>
        private void ShellWindow_Closed(object sender, EventArgs e)
        {
            this.Dispose();
        }

        /// <summary>
        /// Maximizes the window once it has loaded.
        /// </summary>
        private void ShellWindow_Loaded(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Maximized;
        }

        /// <summary>
        /// SourceInitialized is raised once the native window handle exists, and at that point
        /// WindowSizing.WindowInitialized receives this window.
        /// </summary>
        private void ShellWindow_SourceInitialized(object sender, EventArgs e)
        {
            WindowSizing.WindowInitialized(this);
        }
        #endregion ICommand Members
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Registers each command's handlers on the application's main window. Adds the Alt+F4,
        /// Ctrl+N, Ctrl+O and Ctrl+S gestures to this window's input bindings. The other commands
        /// get no key gesture here.
        /// </summary>
        private void InitializeCommandBindings()
        {
            CommandBinding aboutBinding = new CommandBinding(GlobalCommands.AboutCommand, this.AboutCommand_Executed);
            Application.Current.MainWindow.CommandBindings.Add(aboutBinding);

            CommandBinding changeThemeCheckBoxBinding = new CommandBinding(GlobalCommands.ChangeThemeCheckBoxCommand, this.ChangeThemeCheckboxCommandExecuted);
            Application.Current.MainWindow.CommandBindings.Add(changeThemeCheckBoxBinding);

            CommandBinding changeThemeBinding = new CommandBinding(GlobalCommands.ChangeThemeCommand, this.ChangeThemeCommand_Executed);
            Application.Current.MainWindow.CommandBindings.Add(changeThemeBinding);

            CommandBinding closeBinding = new CommandBinding(ApplicationCommands.Close, this.CloseApplicationCommandExecuted, this.CloseApplicationCommandCanExecute);
            Application.Current.MainWindow.CommandBindings.Add(closeBinding);
            this.InputBindings.Add(new KeyBinding(ApplicationCommands.Close, new KeyGesture(Key.F4, ModifierKeys.Alt)));

            CommandBinding extractConfigurationBinding = new CommandBinding(GlobalCommands.ExtractConfigurationCommand, this.ExtractConfigurationCommandExecuted, this.ExtractConfigurationCommandCanExecute);
            Application.Current.MainWindow.CommandBindings.Add(extractConfigurationBinding);

            CommandBinding newBinding = new CommandBinding(ApplicationCommands.New, this.NewFileCommandExecuted, this.NewFileCommandCanExecute);
            Application.Current.MainWindow.CommandBindings.Add(newBinding);
            this.InputBindings.Add(new KeyBinding(ApplicationCommands.New, new KeyGesture(Key.N, ModifierKeys.Control)));

            CommandBinding openBinding = new CommandBinding(ApplicationCommands.Open, this.OpenFileCommandExecuted, this.OpenFileCommandCanExecute);
            Application.Current.MainWindow.CommandBindings.Add(openBinding);
            this.InputBindings.Add(new KeyBinding(ApplicationCommands.Open, new KeyGesture(Key.O, ModifierKeys.Control)));

            CommandBinding printBinding = new CommandBinding(ApplicationCommands.Print, this.PrintCommand_Exectued, this.PrintCommand_CanExecute);
            Application.Current.MainWindow.CommandBindings.Add(printBinding);

            CommandBinding printPreviewBinding = new CommandBinding(ApplicationCommands.PrintPreview, this.PrintPreviewCommand_Executed, this.PrintPreviewCommand_CanExecute);
            Application.Current.MainWindow.CommandBindings.Add(printPreviewBinding);

            CommandBinding saveBinding = new CommandBinding(ApplicationCommands.Save, this.SaveFileCommandExecuted, this.SaveFileCommandCanExecute);
            Application.Current.MainWindow.CommandBindings.Add(saveBinding);
            this.InputBindings.Add(new KeyBinding(ApplicationCommands.Save, new KeyGesture(Key.S, ModifierKeys.Control)));

            CommandBinding saveAsBinding = new CommandBinding(ApplicationCommands.SaveAs, this.SaveFileAsCommandExecuted, this.SaveFileAsCommandCanExecute);
            Application.Current.MainWindow.CommandBindings.Add(saveAsBinding);

            CommandBinding transferConfigurationBinding = new CommandBinding(GlobalCommands.TransferConfigurationCommand, this.TransferConfigurationCommandExecuted, this.TransferConfigurationCommandCanExecute);
            Application.Current.MainWindow.CommandBindings.Add(transferConfigurationBinding);
        }

        /// <summary>
        /// Loads a theme by replacing the first merged resource dictionary, so index 0 of the
        /// application's merged dictionaries must hold the theme. A null or empty name throws, and
        /// a name equal to the current one, ignoring case, does nothing. Otherwise the name is
        /// saved to settings. For example, "Dark" followed by "dark" loads only once.
        /// </summary>
        private void ChangeTheme(string themeName)
        {
            if (string.IsNullOrEmpty(themeName))
            {
                throw new ArgumentException(Alrano.Cantrol.Properties.Strings.ThemeNameNotSpecifiedMessage, Alrano.Cantrol.Properties.Strings.ThemeNameParameter);
            }

            if (string.Compare(themeName, this.currentThemeName, true, CultureInfo.CurrentCulture) != 0)
            {
                Application.Current.Resources.MergedDictionaries[0] = WPF.Themes.ThemeFactory.GetResourceDictionary(themeName);
                this.currentThemeName = themeName;
                Alrano.Cantrol.Properties.Settings.Default.CurrentThemeName = themeName;
                Alrano.Cantrol.Properties.Settings.Default.Save();
            }
        }

        /// <summary>
        /// Replaces the view model only when a controller is loaded; with no controller the current
        /// view model is kept. The old view model is disposed before the new one is created and set
        /// as DataContext.
        /// </summary>
        private void ClearOldConfiguration()
        {
            if (viewModel.Configuration.Controller == null)
            {
                return;
            }

            viewModel.Dispose();

            viewModel = new ShellWindowViewModel(ValidateConfigurationAgainstProduct);
            this.DataContext = viewModel;
        }

        /// <summary>
        /// Loads a configuration file: it clears the old configuration, reads the bytes, assembles,
        /// builds and upgrades, then shows the Program page. An empty path does nothing. Any
        /// exception, including one for a null configuration, goes to the status bar, and the
        /// cursor is reset in every case.
        /// </summary>
        private void OpenFile(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            try
            {
                if (viewModel.Configuration == null)
                {
                    throw new ArgumentNullException(Alrano.Cantrol.Properties.Strings.CantrolConfigurationParameter);
                }

                Mouse.OverrideCursor = Cursors.Wait;
                // Clearing may replace viewModel, so the lines below act on the new instance.
                this.ClearOldConfiguration();

                byte[] byteData = GlobalMethods.ReadDataFromFile(path);

                viewModel.Configuration.AssembleSystem(byteData);
                viewModel.Configuration.Controller.Build(ByteOrder.LittleEndian, true);
                viewModel.Configuration.Controller.Upgrade();

                // Navigation and the success message come after the build and upgrade, so a
                // failure in those steps shows the error instead.
                viewModel.NavigateCommand.Execute(MainNavigationPage.Program);
                viewModel.StatusBarViewModel.UpdateStatusBar(Alrano.Cantrol.Properties.Strings.FileOpenSuccessful);

                // set the active file path
                viewModel.ActiveFilePath = path;
                // The path and name are assigned only when every earlier step has succeeded.
                viewModel.ActiveFileName = Path.GetFileName(path);
            }
            catch (Exception ex)
            {
                viewModel.StatusBarViewModel.UpdateStatusBar(ex);
            }
            finally
            {
                Mouse.OverrideCursor = null;
            }
        }

        /// <summary>
        /// Returns true when nothing needs saving or the user picks Don't Save, and false for
        /// Cancel. Unsaved changes are found by comparing the controller's little-endian checksum
        /// with CurrentCrc; equal values mean no prompt. With no controller it also returns true.
        /// </summary>
        private bool PromptUserToSaveChanges()
        {
            if (viewModel.Configuration.Controller == null)
            {
                return true;
            }

            int currentChecksum = viewModel.Configuration.Controller.GetChecksum(ByteOrder.LittleEndian);
            int crc = viewModel.Configuration.Controller.CurrentCrc;
            if (currentChecksum.Equals(crc))
            {
                return true;
            }

            Alrano.WPF.Controls.AlranoDialogWindowViewModel model = new WPF.Controls.AlranoDialogWindowViewModel();
            // The dialog is owned by this window.
            Alrano.WPF.Controls.AlranoDialogWindowView view = new WPF.Controls.AlranoDialogWindowView(model, this);

            // Save is the default button.
            model.DefaultButton = 1;
            model.ImageSource = new Uri("pack://application:,,,/Images/warningIcon.png", UriKind.Absolute);
            model.ButtonOneResult = WPF.Controls.AlranoDialogWindowResult.Save;
            model.ButtonTwoResult = WPF.Controls.AlranoDialogWindowResult.DontSave;
            model.ButtonThreeResult = WPF.Controls.AlranoDialogWindowResult.Cancel;

            model.WindowTitle = Alrano.Core.Model.ApplicationData.ApplicationName;
            model.WindowHeader = Alrano.Cantrol.Properties.Strings.UnsavedChanges;
            model.WindowText = Alrano.Cantrol.Properties.Strings.WouldYouLikeToSaveMessage;

            view.ShowDialog();

            // Save always opens the Save As dialog, even when a file path is active, and returns
            // its result. Any result other than the three buttons returns false.
            switch (model.WindowResult)
            {
                case WPF.Controls.AlranoDialogWindowResult.Save:
                    return this.SaveFileAs();
                case WPF.Controls.AlranoDialogWindowResult.DontSave:
                    return true;
                case WPF.Controls.AlranoDialogWindowResult.Cancel:
                    return false;
            }

            return false;
        }

        /// <summary>
        /// Shows the EULA modally over the main window and binds it to this object. If the user
        /// accepts, or the buttons are collapsed so the EULA is only for reading, the ShowEula
        /// setting is turned off and saved. Otherwise the main window is closed.
        /// </summary>
        public void ShowEula(Visibility showAcceptDeclineButtons)
        {
            this.EulaAcceptDeclineButtonVisibility = showAcceptDeclineButtons;

            // The logo URI comes from the first merged dictionary that contains the key
            // "eulaLogo"; First throws if none does.
            this.eulaWindow = new EulaWindow(new Uri(Application.Current.Resources.MergedDictionaries.First(i => i.Contains("eulaLogo"))["eulaLogo"].ToString(), UriKind.RelativeOrAbsolute))
                             {
                                 Owner = Application.Current.MainWindow,
                                 WindowStartupLocation = WindowStartupLocation.CenterOwner,
                                 DataContext = this
                             };
            this.eulaWindow.ShowDialog();

            // A EULA window closed without a choice leaves agreeToEula false, which closes the
            // main window when the buttons were visible.
            if (this.agreeToEula || this.EulaAcceptDeclineButtonVisibility == Visibility.Collapsed)
            {
                Alrano.Cantrol.Properties.Settings.Default.ShowEula = false;
                Alrano.Cantrol.Properties.Settings.Default.Save();
            }
            else
            {
                this.mainWindow.Close();
            }
        }

        /// <summary>
        /// Sets the status message and the progress bar value; the default of 0 resets the bar.
        /// Does nothing when there is no status bar view model.
        /// </summary>
        public void UpdateStatusBar(string message, double progressValue = 0)
        {
            if (viewModel?.StatusBarViewModel == null)
            {
                return;
            }

            viewModel.StatusBarViewModel.UpdateStatusBar(message);
            viewModel.StatusBarViewModel.ProgressBarValue = progressValue;
        }

        #region IDisposable Members

        /// <summary>
        /// Entry point of the dispose pattern, also reached through the Closed event.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Saves settings on every call, even after disposal. The rest runs once: it disposes the
        /// template's TitleBar if one is found, detaches the three window event handlers and
        /// disposes the current view model.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            Alrano.Cantrol.Properties.Settings.Default.Save();

            if (!this.disposed)
            {
                if (disposing)
                {
                    // The as cast yields null when the template has no element named TitleBar or
                    // it is another type, and the title bar step is then skipped.
                    TitleBar titleBar = this.Template.FindName("TitleBar", this) as TitleBar;

                    if (titleBar != null)
                    {
                        titleBar.Dispose();
                    }

                    // Each removal uses a new delegate instance; removal matches delegates by
                    // target and method.
                    this.Closed -= new EventHandler(this.ShellWindow_Closed);
                    this.Loaded -= new RoutedEventHandler(this.ShellWindow_Loaded);
                    this.SourceInitialized -= new EventHandler(this.ShellWindow_SourceInitialized);

                    // This is whichever view model instance ClearOldConfiguration created last.
                    viewModel.Dispose();
                }

                this.disposed = true;
            }
        }

        #endregion IDisposable Members
        #endregion Private Methods
        #endregion Methods
    }
}
