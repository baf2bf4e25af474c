/*
 * Runs the main window of a WPF configuration editor: it binds routed commands and keyboard
 * shortcuts to handlers that create, open, save, print, read and write a controller configuration
 * held in a ShellWindowViewModel. Most CanExecute handlers depend on whether the configuration and
 * controller exist and whether AsynchronousCommunication.IsBusy. Handlers that replace the
 * configuration first call PromptUserToSaveChanges, then ClearOldConfiguration, which disposes the
 * view model, swaps in a new one and rebinds DataContext; they then call AssembleSystem and
 * Controller.Build and navigate to a page. Save As reports its outcome through _saveSucceeded,
 * which the save prompt reads, and the EULA dialog reports the user's choice through _agreeToEula.
 * A transfer writes a flash pattern table and waits for it to finish before it writes the
 * configuration bytes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Win32;
using Alrano.CanTables.Headers;
using Alrano.CenCom.Sapphire.Enums;
using Alrano.CenCom.Sapphire.Model;
using Alrano.CenCom.Sapphire.Properties;
using Alrano.CenCom.Sapphire.ViewModel;
using Alrano.Controllers;
using Alrano.Infrastructure;
using Alrano.Infrastructure.Controls;
using Alrano.Infrastructure.Controls.AlranoWindow;
using Alrano.IO;
using Alrano.IO.Enums;
using Alrano.IO.Input;
using Alrano.IO.Output;
using Alrano.TransferManagers.Usb;
using Alrano.WPF.Views;
using Alrano.WPF;
using Alrano.WPF.Controls;
using Alrano.WPF.Controls.AlranoWindow;
using Alrano.WPF.Themes;
using Alrano.Core.ViewModel;
using Alrano.Core.Model;
using TitleBar = Alrano.Infrastructure.Controls.AlranoWindow.TitleBar;

namespace Alrano.CenCom.Sapphire
{
    /// <summary>
    /// This is the dragon of concern for this project.
    /// </summary>
    public partial class ShellWindow : IDisposable
    {
        #region Constructors

        /// <summary>
        /// The backbone of the configuration entity for all of MVVM
        /// </summary>
        public ShellWindow(string directOpenPath)
        {
            // The order matters here: XAML elements must exist before the handlers and bindings
            // refer to them, and the theme is applied before DataContext is set.
            InitializeComponent();
            // Closed leads to Dispose, which unhooks these three handlers again. Closing the
            // window therefore also disposes the view model and saves the settings.
            Closed += ShellWindow_Closed;
            Loaded += ShellWindow_Loaded;
            SourceInitialized += ShellWindow_SourceInitialized;

            // Command bindings go onto Application.Current.MainWindow, not this instance, so
            // MainWindow must already be non-null when the constructor runs. Key gestures go onto
            // this window's own InputBindings.
            InitializeCommandBindings();
            // ChangeTheme throws ArgumentException for a null or empty saved name. Because
            // _currentThemeName starts empty, any non-empty saved name counts as a change and is
            // applied and saved again.
            ChangeTheme(Settings.Default.CurrentThemeName);
            
            // This binds the instance created by the field initializer. ClearOldConfiguration
            // later replaces both the field and DataContext together.
            DataContext = _viewModel;

            // A null or empty path skips the open. Errors while opening are caught inside
            // OpenFile(string) and shown on the status bar, so they do not escape the constructor.
            if (!string.IsNullOrEmpty(directOpenPath))
            {
                OpenFile(directOpenPath);
            }
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// The result is an empty string, never null, when the view model, its Configuration or the
        /// Controller is missing.
        /// </summary>
        public string CreateVersion
        {
            get
            {
                // Return the software version if the control head is connected and a configuration exists
                if (_viewModel == null ||
                    _viewModel.Configuration == null ||
                    _viewModel.Configuration.Controller == null)
                {
                    return string.Empty;
                }
                return _viewModel.Configuration.Controller.SoftwareVersion;
            }
        }

        /// <summary>
        /// ShowEula sets this before it creates the EULA window with this window as DataContext. A
        /// value of Collapsed makes ShowEula treat the EULA as accepted whatever _agreeToEula
        /// holds.
        /// </summary>
        public Visibility EulaAcceptDeclineButtonVisibility { get; set; }

        /// <summary>
        /// The command is created once on first read and reused after that. It has no CanExecute
        /// predicate, so it is always enabled, and it passes the command parameter straight to
        /// EulaChoiceCommandExecuted.
        /// </summary>
        public ICommand EulaChoiceCommand
        {
            get
            {
                if (_eulaChoiceCommand == null)
                {
                    _eulaChoiceCommand = new RelayCommand(param => EulaChoiceCommandExecuted(param));
                }
                return _eulaChoiceCommand;
            }
        }

        /// <summary>
        /// The command is created once on first read. It is enabled only while
        /// HardwareSelectedCommandCanExecute returns true, which requires a configuration with a
        /// control head other than None.
        /// </summary>
        public ICommand HardwareSelectedCommand
        {
            get
            {
                if (_hardwareSelectedCommand == null)
                {
                    _hardwareSelectedCommand = new RelayCommand(
                        param => HardwareSelectedCommandExecuted(),
                        param => HardwareSelectedCommandCanExecute());
                }
                return _hardwareSelectedCommand;
            }
        }

        /// <summary>
        /// The device is queried again on every read; nothing is cached. When no product id comes
        /// back, the property also posts DeviceNotFound to the status bar as a side effect. Both
        /// callers check AsynchronousCommunication for null before they read it.
        /// </summary>
        private bool IsDeviceConnected
        {
            get
            {
                var hidProductId = _viewModel.AsynchronousCommunication.QueryProductId();
                if (string.IsNullOrEmpty(hidProductId))
                {
                    _viewModel.StatusBarViewModel.UpdateStatusBar(Strings.DeviceNotFound);
                    return false;
                }
                return true;
            }
        }

        #endregion Properties

        #region Member Variables

        /// <summary>
        /// Only EulaChoiceCommandExecuted sets this, and ShowEula reads it after the dialog
        /// returns. It keeps its previous value if the EULA window is closed without a choice.
        /// </summary>
        private bool _agreeToEula;
        /// <summary>
        /// It starts empty so that the first ChangeTheme call with any non-empty name always
        /// applies a dictionary.
        /// </summary>
        private string _currentThemeName = string.Empty;
        /// <summary>
        /// ClearOldConfiguration replaces this field wholesale. Code that needs the view model
        /// after that call must read the field again rather than use an earlier local copy.
        /// </summary>
        private ShellWindowViewModel _viewModel = new ShellWindowViewModel();
        /// <summary>
        /// Dispose(bool) sets this, and it stops handlers and the view model from being released
        /// twice.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// ShowEula creates this window, and EulaChoiceCommandExecuted closes it. ShowEula must
        /// therefore have run before the choice command executes.
        /// </summary>
        private EulaWindow _eulaWindow;
        private ICommand _eulaChoiceCommand;
        private ICommand _hardwareSelectedCommand;
        /// <summary>
        /// SaveFileAsCommandExecuted resets this to false at its start and sets it to true only
        /// after the file write returns. PromptUserToSaveChanges returns it when the user chose
        /// Yes.
        /// </summary>
        private bool _saveSucceeded;
        /// <summary>
        /// This is a no-op action. The transfer wait loops pass it to Dispatcher.Invoke so that
        /// queued dispatcher work runs while TransferCompleted is polled.
        /// </summary>
        private static Action EmptyDelegate = delegate { };

        #endregion Member Variables

        #region Command Bindings

        /// <summary>
        /// Each handler pair is registered as a CommandBinding on the main window. Only Close, New,
        /// Open and Save get explicit key gestures here, so Print, PrintPreview, SaveAs, Extract,
        /// Transfer and the theme commands rely on menus or on other bindings.
        /// </summary>
        private void InitializeCommandBindings()
        {
            // Global application commands
            Application.Current.MainWindow.CommandBindings.Add(
                new CommandBinding(GlobalCommands.AboutCommand, AboutCommand_Executed));
            Application.Current.MainWindow.CommandBindings.Add(
                new CommandBinding(GlobalCommands.ChangeThemeCheckBoxCommand, ChangeThemeCheckboxCommandExecuted));
            Application.Current.MainWindow.CommandBindings.Add(
                new CommandBinding(GlobalCommands.ChangeThemeCommand, ChangeThemeCommand_Executed));

            // Close (Alt+F4)
            Application.Current.MainWindow.CommandBindings.Add(
                new CommandBinding(ApplicationCommands.Close, CloseApplicationCommandExecuted,
                    CloseApplicationCommandCanExecute));
            // Alt+F4 goes through ApplicationCommands.Close. It is therefore disabled while
            // communication is busy, and it passes through the save prompt like the menu command.
            InputBindings.Add(new KeyBinding(ApplicationCommands.Close, new KeyGesture(Key.F4, ModifierKeys.Alt)));

            // Extract configuration from the device
            Application.Current.MainWindow.CommandBindings.Add(
                new CommandBinding(GlobalCommands.ExtractConfigurationCommand, ExtractConfigurationCommandExecuted,
                    ExtractConfigurationCommandCanExecute));

            // New file (Ctrl+N)
            Application.Current.MainWindow.CommandBindings.Add(
                new CommandBinding(ApplicationCommands.New, NewFileCommandExecuted, NewFileCommandCanExecute));
            InputBindings.Add(new KeyBinding(ApplicationCommands.New, new KeyGesture(Key.N, ModifierKeys.Control)));

            // Open file (Ctrl+O)
            Application.Current.MainWindow.CommandBindings.Add(
                new CommandBinding(ApplicationCommands.Open, OpenFileCommandExecuted, OpenFileCommandCanExecute));
            InputBindings.Add(new KeyBinding(ApplicationCommands.Open, new KeyGesture(Key.O, ModifierKeys.Control)));

            // Print and print preview
            Application.Current.MainWindow.CommandBindings.Add(
                new CommandBinding(ApplicationCommands.Print, PrintCommand_Exectued, PrintCommand_CanExecute));
            Application.Current.MainWindow.CommandBindings.Add(
                new CommandBinding(ApplicationCommands.PrintPreview, PrintPreviewCommand_Executed,
                    PrintPreviewCommand_CanExecute));

            // Save (Ctrl+S) and save as
            Application.Current.MainWindow.CommandBindings.Add(
                new CommandBinding(ApplicationCommands.Save, SaveFileCommandExecuted, SaveFileCommandCanExecute));
            InputBindings.Add(new KeyBinding(ApplicationCommands.Save, new KeyGesture(Key.S, ModifierKeys.Control)));
            Application.Current.MainWindow.CommandBindings.Add(
                new CommandBinding(ApplicationCommands.SaveAs, SaveFileAsCommandExecuted, SaveFileAsCommandCanExecute));

            // Transfer configuration to the device
            Application.Current.MainWindow.CommandBindings.Add(
                new CommandBinding(GlobalCommands.TransferConfigurationCommand, TransferConfigurationCommandExecuted,
                    TransferConfigurationCommandCanExecute));
        }

        #endregion Command Bindings

        #region Command Handlers

        /// <summary>
        /// The About window is modal, owned by this window and centred on it. It receives this
        /// window as a constructor argument.
        /// </summary>
        private void AboutCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            var aboutWindow = new AboutWindow(this)
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner
                };
            aboutWindow.ShowDialog();
        }

        /// <summary>
        /// A null event argument throws ArgumentNullException. A non-string Parameter fails the
        /// cast with InvalidCastException, and a null Parameter reaches ChangeTheme, which throws
        /// ArgumentException.
        /// </summary>
        private void ChangeThemeCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            if (e == null)
            {
                throw new ArgumentNullException(Strings.EParameter, Strings.ThemeNameNotSpecifiedMessage);
            }
            ChangeTheme((string)e.Parameter);
        }

        /// <summary>
        /// This syncs a theme menu item's check mark with the saved theme, ignoring case. For
        /// example, CommandParameter "Blue" with saved "blue" gives IsChecked true, and "Green"
        /// gives false. Parameters that are not MenuItems, and items whose CommandParameter is
        /// null, are left untouched.
        /// </summary>
        private void ChangeThemeCheckboxCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (e != null && e.Parameter != null && e.Parameter is MenuItem)
            {
                var mi = e.Parameter as MenuItem;
                var theme = (string)mi.CommandParameter;
                if (theme != null)
                    mi.IsChecked = String.Compare(theme, Settings.Default.CurrentThemeName, true, CultureInfo.CurrentCulture) == 0;
            }
        }

        /// <summary>
        /// Close starts enabled and is disabled only when the view model, configuration and
        /// communication object all exist and communication reports busy. With Configuration null,
        /// Close stays enabled even during a busy transfer.
        /// </summary>
        private void CloseApplicationCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            e.CanExecute = true;
            if (_viewModel == null || _viewModel.Configuration == null || _viewModel.AsynchronousCommunication == null)
            {
                return;
            }
            if (!_viewModel.AsynchronousCommunication.IsBusy)
            {
                return;
            }
            e.CanExecute = false;
        }

        /// <summary>
        /// PromptUserToSaveChanges returns false on Cancel, on a closed prompt, or on Yes when Save
        /// As did not write a file. In each of those cases the window stays open.
        /// </summary>
        private void CloseApplicationCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (!PromptUserToSaveChanges())
                return;
            mainWindow.Close();
        }

        /// <summary>
        /// The parameter must be a boxed bool. A string such as "True" fails the test and throws
        /// ArgumentException. Closing _eulaWindow ends the ShowDialog call in ShowEula, which then
        /// reads _agreeToEula.
        /// </summary>
        private void EulaChoiceCommandExecuted(object param)
        {
            if (!(param is bool))
            {
                throw new ArgumentException(Strings.Parameter);
            }
            _agreeToEula = (bool)param;
            _eulaWindow.Close();
        }

        /// <summary>
        /// This follows the same rule as Close: it is enabled unless the view model, configuration
        /// and communication object all exist and communication is busy.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        public void ExtractConfigurationCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            e.CanExecute = true;
            if (_viewModel == null || _viewModel.Configuration == null || _viewModel.AsynchronousCommunication == null)
            {
                return;
            }
            if (!_viewModel.AsynchronousCommunication.IsBusy)
            {
                return;
            }
            e.CanExecute = false;
        }

        /// <summary>
        /// Extracts the configuration from the CenCom device.
        /// </summary>
        public void ExtractConfigurationCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Check that hardware was detected
            if (_viewModel.AsynchronousCommunication == null)
            {
                throw new ArgumentNullException(Strings.AsynchronousCommunicationParameter);
            }
            // The method returns quietly when no device answers. The IsDeviceConnected getter has
            // already posted the not-found message.
            if (!IsDeviceConnected)
                return;
            // Prompt user to save any changes if required
            if (PromptUserToSaveChanges() == false)
            {
                return;
            }

            // The wait cursor is not reset in this method. After ClearOldConfiguration, _viewModel
            // may point to a new instance, so the product id and the read below go to that
            // instance's AsynchronousCommunication.
            Mouse.OverrideCursor = Cursors.Wait;
            ClearOldConfiguration();
            _viewModel.AsynchronousCommunication.ProductId = 20;

            // Read the configuration from the device
            _viewModel.AsynchronousCommunication.ReadConfiguration();

            // This sets logical focus within mainWindow's focus scope to mainWindow itself. The
            // same call ends most command handlers here.
            FocusManager.SetFocusedElement(mainWindow, mainWindow);
        }

        /// <summary>
        /// The command is enabled only with a configuration present and a chosen head. For example,
        /// ControlHeadIdentifier.None gives false even when a configuration exists.
        /// </summary>
        private bool HardwareSelectedCommandCanExecute()
        {
            // Verify that the viewmodel, configuration, and control head identifier are valid
            if (_viewModel == null || _viewModel.Configuration == null)
            {
                return false;
            }
            if (_viewModel.Configuration.ControlHeadIdentifier == ControlHeadIdentifier.None)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The lightbar, expansion and traffic advisor options and the control head together choose
        /// one embedded resource for AssembleSystem. The method then adjusts the lightbar port
        /// mapping, builds the byte message and navigates to the Program page. A null Configuration
        /// throws before the cursor changes.
        /// </summary>
        public void HardwareSelectedCommandExecuted()
        {
            // Verify that the configuration is ready to be populated
            if (_viewModel.Configuration == null)
            {
                throw new ArgumentNullException(Strings.ConfigurationParameter);
            }

            // Set the mouse cursor
            Mouse.OverrideCursor = Cursors.Wait;

            // Check options selected
            if (_viewModel.ChooseHardwareViewModel.LightbarOption == LightbarOption.Yes)
            {
                // Add lightbar commands based on selections
                if (_viewModel.ChooseHardwareViewModel.ExpansionOption)
                {
                    // This branch covers lightbar plus expansion. The traffic advisor option
                    // selects the inner switch, and the control head selects the resource. A head
                    // outside the six listed cases, or a traffic advisor value other than Yes or
                    // None, leads to no AssembleSystem call.
                    switch (_viewModel.ChooseHardwareViewModel.TrafficAdvisorOption)
                    {
                        case TrafficAdvisorOption.Yes:
                            // For example, a CenComSapphireLargeSlideSwitchCc head with traffic
                            // advisor Yes loads LargeSlideSwitch_YesLightbar_YesExpansion_YesTA.
                            switch (_viewModel.Configuration.ControlHeadIdentifier)
                            {
                                case ControlHeadIdentifier.CenComSapphireHhsCc:
                                    _viewModel.Configuration.AssembleSystem(Properties.Resources.Hhs_YesLightbar_YesExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireKnobSlideSwitchCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.KnobSlideSwitch_YesLightbar_YesExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireLargeSingleButtonCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.LargeSingleButton_YesLightbar_YesExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireLargeSlideSwitchCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.LargeSlideSwitch_YesLightbar_YesExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireLargeThreeButtonCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.LargeThreeButton_YesLightbar_YesExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireSixButtonAndSlideCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.SixAndSlide_YesLightbar_YesExpansion_YesTA);
                                    break;
                            }
                            break;
                        case TrafficAdvisorOption.None:
                            switch (_viewModel.Configuration.ControlHeadIdentifier)
                            {
                                case ControlHeadIdentifier.CenComSapphireHhsCc:
                                    _viewModel.Configuration.AssembleSystem(Properties.Resources.Hhs_YesLightbar_YesExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireKnobSlideSwitchCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.KnobSlideSwitch_YesLightbar_YesExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireLargeSingleButtonCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.LargeSingleButton_YesLightbar_YesExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireLargeSlideSwitchCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.LargeSlideSwitch_YesLightbar_YesExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireLargeThreeButtonCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.LargeThreeButton_YesLightbar_YesExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireSixButtonAndSlideCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.SixAndSlide_YesLightbar_YesExpansion_YesTA);
                                    break;
                            }
                            break;
                    }
                }
                else
                {
                    // This branch covers lightbar without expansion. For example, LargeThreeButton
                    // with traffic advisor Yes loads
                    // LargeThreeButton_YesLightbar_NoExpansion_YesTA.
                    switch (_viewModel.ChooseHardwareViewModel.TrafficAdvisorOption)
                    {
                        case TrafficAdvisorOption.Yes:
                            switch (_viewModel.Configuration.ControlHeadIdentifier)
                            {
                                case ControlHeadIdentifier.CenComSapphireHhsCc:
                                    _viewModel.Configuration.AssembleSystem(Properties.Resources.Hhs_YesLightbar_NoExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireKnobSlideSwitchCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.KnobSlideSwitch_YesLightbar_NoExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireLargeSingleButtonCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.LargeSingleButton_YesLightbar_NoExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireLargeSlideSwitchCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.LargeSlideSwitch_YesLightbar_NoExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireLargeThreeButtonCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.LargeThreeButton_YesLightbar_NoExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireSixButtonAndSlideCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.SixAndSlide_YesLightbar_NoExpansion_YesTA);
                                    break;
                            }
                            break;
                        case TrafficAdvisorOption.None:
                            switch (_viewModel.Configuration.ControlHeadIdentifier)
                            {
                                case ControlHeadIdentifier.CenComSapphireHhsCc:
                                    _viewModel.Configuration.AssembleSystem(Properties.Resources.Hhs_YesLightbar_NoExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireKnobSlideSwitchCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.KnobSlideSwitch_YesLightbar_NoExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireLargeSingleButtonCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.LargeSingleButton_YesLightbar_NoExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireLargeSlideSwitchCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.LargeSlideSwitch_YesLightbar_NoExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireLargeThreeButtonCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.LargeThreeButton_YesLightbar_NoExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireSixButtonAndSlideCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.SixAndSlide_YesLightbar_NoExpansion_YesTA);
                                    break;
                            }
                            break;
                    }
                }
                
            }
            else
            {
                // Add expansion commands based on selections
                if (_viewModel.ChooseHardwareViewModel.ExpansionOption)
                {
                    // This branch covers any LightbarOption other than Yes, with expansion. For
                    // example, an Hhs head with traffic advisor None loads
                    // Hhs_NoLightbar_YesExpansion_NoTA.
                    switch (_viewModel.ChooseHardwareViewModel.TrafficAdvisorOption)
                    {
                        case TrafficAdvisorOption.Yes:
                            switch (_viewModel.Configuration.ControlHeadIdentifier)
                            {
                                case ControlHeadIdentifier.CenComSapphireHhsCc:
                                    _viewModel.Configuration.AssembleSystem(Properties.Resources.Hhs_NoLightbar_YesExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireKnobSlideSwitchCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.KnobSlideSwitch_NoLightbar_YesExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireLargeSingleButtonCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.LargeSingleButton_NoLightbar_YesExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireLargeSlideSwitchCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.LargeSlideSwitch_NoLightbar_YesExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireLargeThreeButtonCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.LargeThreeButton_NoLightbar_YesExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireSixButtonAndSlideCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.SixAndSlide_NoLightbar_YesExpansion_YesTA);
                                    break;
                            }
                            break;
                        case TrafficAdvisorOption.None:
                            switch (_viewModel.Configuration.ControlHeadIdentifier)
                            {
                                case ControlHeadIdentifier.CenComSapphireHhsCc:
                                    _viewModel.Configuration.AssembleSystem(Properties.Resources.Hhs_NoLightbar_YesExpansion_NoTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireKnobSlideSwitchCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.KnobSlideSwitch_NoLightbar_YesExpansion_NoTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireLargeSingleButtonCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.LargeSingleButton_NoLightbar_YesExpansion_NoTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireLargeSlideSwitchCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.LargeSlideSwitch_NoLightbar_YesExpansion_NoTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireLargeThreeButtonCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.LargeThreeButton_NoLightbar_YesExpansion_NoTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireSixButtonAndSlideCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.SixAndSlide_NoLightbar_YesExpansion_NoTA);
                                    break;
                            }
                            break;
                    }
                }
                else
                {
                    // This branch has neither lightbar nor expansion. For example, a
                    // SixButtonAndSlide head with traffic advisor Yes loads
                    // SixAndSlide_NoLightbar_NoExpansion_YesTA, and with None it loads
                    // SixAndSlide_NoLightbar_NoExpansion_NoTA.
                    switch (_viewModel.ChooseHardwareViewModel.TrafficAdvisorOption)
                    {
                        case TrafficAdvisorOption.Yes:
                            switch (_viewModel.Configuration.ControlHeadIdentifier)
                            {
                                case ControlHeadIdentifier.CenComSapphireHhsCc:
                                    _viewModel.Configuration.AssembleSystem(Properties.Resources.Hhs_NoLightbar_NoExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireKnobSlideSwitchCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.KnobSlideSwitch_NoLightbar_NoExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireLargeSingleButtonCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.LargeSingleButton_NoLightbar_NoExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireLargeSlideSwitchCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.LargeSlideSwitch_NoLightbar_NoExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireLargeThreeButtonCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.LargeThreeButton_NoLightbar_NoExpansion_YesTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireSixButtonAndSlideCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.SixAndSlide_NoLightbar_NoExpansion_YesTA);
                                    break;
                            }
                            break;
                        case TrafficAdvisorOption.None:
                            switch (_viewModel.Configuration.ControlHeadIdentifier)
                            {
                                case ControlHeadIdentifier.CenComSapphireHhsCc:
                                    _viewModel.Configuration.AssembleSystem(Properties.Resources.Hhs_NoLightbar_NoExpansion_NoTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireKnobSlideSwitchCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.KnobSlideSwitch_NoLightbar_NoExpansion_NoTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireLargeSingleButtonCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.LargeSingleButton_NoLightbar_NoExpansion_NoTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireLargeSlideSwitchCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.LargeSlideSwitch_NoLightbar_NoExpansion_NoTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireLargeThreeButtonCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.LargeThreeButton_NoLightbar_NoExpansion_NoTA);
                                    break;
                                case ControlHeadIdentifier.CenComSapphireSixButtonAndSlideCc:
                                    _viewModel.Configuration.AssembleSystem(
                                        Properties.Resources.SixAndSlide_NoLightbar_NoExpansion_NoTA);
                                    break;
                            }
                            break;
                    }
                }
            }

            // If the user is using the Lightbar and the bar is an LB16, switch it to a user defined port mapping
            if (_viewModel.ChooseHardwareViewModel.LightbarOption == LightbarOption.Yes &&
                _viewModel.Configuration.Controller.Lightbar.PortMappingTableKey == PortMappingTableKey.Lb16)
            {
                // The key is changed after AssembleSystem and before Build, so the generated bytes
                // carry UserDefined rather than Lb16. The check reads Controller.Lightbar, so it
                // relies on AssembleSystem having produced a controller.
                _viewModel.Configuration.Controller.Lightbar.PortMappingTableKey = PortMappingTableKey.UserDefined;
            }

            // Generate byte message
            _viewModel.Configuration.Controller.Build(ByteOrder.LittleEndian, true, false);

            // Navigate to the hardware configuration page
            _viewModel.NavigateCommand.Execute(MainNavigationPage.Program);
            // Focus is returned after navigation, so the newly shown Program page does not keep
            // focus away from mainWindow.
            FocusManager.SetFocusedElement(mainWindow, mainWindow);
        }

        /// <summary>
        /// This follows the same rule as Close: New is disabled only while an existing
        /// communication object is busy with a configuration present.
        /// </summary>
        public void NewFileCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            e.CanExecute = true;
            if (_viewModel == null || _viewModel.Configuration == null || _viewModel.AsynchronousCommunication == null)
            {
                return;
            }
            if (!_viewModel.AsynchronousCommunication.IsBusy)
            {
                return;
            }
            e.CanExecute = false;
        }

        /// <summary>
        /// A null Configuration throws before any prompt. Unlike OpenFile(string), this method has
        /// no catch.
        /// </summary>
        public void NewFileCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Verify that the configuration is valid
            if (_viewModel.Configuration == null)
            {
                throw new ArgumentNullException(Strings.ConfigurationParameter);
            }

            // Prompt user to save any changes if required
            if (PromptUserToSaveChanges() == false)
            {
                return;
            }

            // Set the mouse cursor  
            Mouse.OverrideCursor = Cursors.Wait;
            // The view model is swapped only when a controller exists. When the user starts from
            // an empty state, the current view model is kept as it is.
            ClearOldConfiguration();

            // Navigate to the hardware entry
            _viewModel.NavigateCommand.Execute(MainNavigationPage.ChooseHardware);
            _viewModel.StatusBarViewModel.UpdateStatusBar(Strings.WelcomeMessage);
            // The cursor is reset here because nothing asynchronous follows, unlike the extract
            // path.
            Mouse.OverrideCursor = null;

            FocusManager.SetFocusedElement(mainWindow, mainWindow);
        }

        /// <summary>
        /// This follows the same rule as Close: Open is disabled only while an existing
        /// communication object is busy with a configuration present.
        /// </summary>
        public void OpenFileCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            e.CanExecute = true;
            if (_viewModel == null || _viewModel.Configuration == null || _viewModel.AsynchronousCommunication == null)
            {
                return;
            }
            if (!_viewModel.AsynchronousCommunication.IsBusy)
            {
                return;
            }
            e.CanExecute = false;
        }

        /// <summary>
        /// When open is clicked, read a configuration file and parse the bytes
        /// </summary>
        public void OpenFileCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // The page shown before this handler runs is captured here. If no file is picked, that
            // page decides where to return, because the next line switches to ChooseHardware.
            ViewModelBase currentViewModel = this._viewModel.CurrentViewModel;
            
            // Navigate to the hardware entry
            _viewModel.NavigateCommand.Execute(MainNavigationPage.ChooseHardware);
            // Navigation and the welcome message happen before the save prompt. If the prompt is
            // cancelled, the method returns with the ChooseHardware page showing.
            _viewModel.StatusBarViewModel.UpdateStatusBar(Strings.WelcomeMessage);

            FocusManager.SetFocusedElement(mainWindow, mainWindow);


            // Prompt user to save any changes if required
            if (PromptUserToSaveChanges() == false)
            {
                return;
            }

            // The dialog's return value is ignored. An empty FileName is what marks a cancelled
            // dialog below.
            var dialog = GlobalMethods.GetOpenFileDialog(true, true, true, Strings.FileDialogCenComFilter);
            dialog.ShowDialog();
            if(string.IsNullOrEmpty(dialog.FileName))
            {
                // The check compares runtime type names as strings. If the user came from the
                // Welcome or ChooseHardware page, a cancel goes to Welcome; from any other page,
                // such as Program, it goes back to Program. Renaming those view model classes
                // changes which branch runs.
                if(currentViewModel.GetType().Name == "WelcomeViewModel" || currentViewModel.GetType().Name == "ChooseHardwareViewModel")
                {
                    _viewModel.NavigateCommand.Execute(MainNavigationPage.Welcome);
                }
                else
                {
                    _viewModel.NavigateCommand.Execute(MainNavigationPage.Program);
                }
            }
            else
            {
                // OpenFile catches its own exceptions and shows them on the status bar. It also
                // returns silently for an empty path.
                OpenFile(dialog.FileName);
            }
            
            FocusManager.SetFocusedElement(mainWindow, mainWindow);
        }

        /// <summary>
        /// Print uses the opposite default to Close. It starts disabled and is enabled only when a
        /// controller and communication object exist and communication is idle. For example, with
        /// no controller assembled Print stays disabled.
        /// </summary>
        private void PrintCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            e.CanExecute = false;
            if (_viewModel == null || _viewModel.Configuration == null || _viewModel.Configuration.Controller == null ||
                _viewModel.AsynchronousCommunication == null)
            {
                return;
            }
            if (_viewModel.AsynchronousCommunication.IsBusy)
            {
                return;
            }
            e.CanExecute = true;
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private void PrintCommand_Exectued(object sender, ExecutedRoutedEventArgs e)
        {
            // Anything other than a true result, including a null one from a closed dialog, ends
            // the method without printing.
            var printDialog = new PrintDialog();
            if (printDialog.ShowDialog() != true)
                return;

            try
            {
                // The document width comes from the chosen printer's printable area, so the tables
                // fill the page width that printer reports.
                var document = CreateFlowDocument(printDialog.PrintableAreaWidth);
                IDocumentPaginatorSource paginatorSource = document;
                // The second argument is the job description shown in the print queue. Failures
                // while building or sending the document end up on the status bar instead of
                // propagating.
                printDialog.PrintDocument(paginatorSource.DocumentPaginator, "CenCom Sapphire Configuration Summary");
                _viewModel.StatusBarViewModel.UpdateStatusBar(Strings.PrintSuccessful);
            }
            catch (Exception ex)
            {
                _viewModel.StatusBarViewModel.UpdateStatusBar(ex);
            }
        }

        /// <summary>
        /// This uses the same rule as Print: it is enabled only with a controller, a communication
        /// object and idle communication.
        /// </summary>
        private void PrintPreviewCommand_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            e.CanExecute = false;
            if (_viewModel == null || _viewModel.Configuration == null || _viewModel.Configuration.Controller == null ||
                _viewModel.AsynchronousCommunication == null)
            {
                return;
            }
            if (_viewModel.AsynchronousCommunication.IsBusy)
            {
                return;
            }
            e.CanExecute = true;
        }

        private void PrintPreviewCommand_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            // The preview uses a fixed width of 800 units, not a printer's printable area. The
            // preview layout can therefore differ from the printed one.
            FlowDocument rawdoc = CreateFlowDocument(800);
            // The PrintSummary window is modal, owned by this window, and shows the document in
            // its flowDocumentPageViewer.
            new PrintSummary
                {
                    Owner = this,
                    WindowStartupLocation = WindowStartupLocation.CenterOwner,
                    flowDocumentPageViewer = {Document = rawdoc}
                    
                }.ShowDialog();
            
        }

        /// <summary>
        /// Save is enabled only with a controller, a communication object and idle communication,
        /// the same rule as Print.
        /// </summary>
        public void SaveFileCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            e.CanExecute = false;
            if (_viewModel == null || _viewModel.Configuration == null || _viewModel.Configuration.Controller == null ||
                _viewModel.AsynchronousCommunication == null)
            {
                return;
            }
            if (_viewModel.AsynchronousCommunication.IsBusy)
            {
                return;
            }
            e.CanExecute = true;
        }

        /// <summary>
        /// With no active file path, the work goes to Save As with null arguments, which that
        /// handler never reads. Otherwise the method rebuilds the bytes and overwrites
        /// ActiveFilePath.
        /// </summary>
        public void SaveFileCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            if (string.IsNullOrEmpty(_viewModel.ActiveFilePath))
            {
                SaveFileAsCommandExecuted(null, null);
                return;
            }

            // Get the bytes
            try
            {
                // && binds tighter than ||, so this reads as "uploadable bar OR (DeviceId 0 AND at
                // least one accessory)". For example, DeviceId 0 with two accessories takes the
                // programmed-pattern branch, while DeviceId 0 with none takes the default-id
                // branch.
                if (Alrano.IO.Output.Lightbar.PatternUploadableBars.Contains(_viewModel.Configuration.Controller.Lightbar.DeviceId) ||
                    _viewModel.Configuration.Controller.Lightbar.DeviceId == 0 && _viewModel.Configuration.Controller.Accessories.Count != 0)
                {
                    var programmedFlashPatterns = _viewModel.Configuration.Controller.GetProgrammedFlashPatternCollection();
                    _viewModel.Configuration.Controller.SetFlashPatternId(programmedFlashPatterns);
                }
                else
                {
                    _viewModel.Configuration.Controller.SetFlashPatternId();
                }
                // Build runs after the flash pattern ids are set, so the ids end up in the bytes.
                // The List copy followed by ToArray turns whatever Build returns into a byte array
                // for WriteDataToFile.
                var bytes = _viewModel.Configuration.Controller.Build(ByteOrder.LittleEndian, true, true);
                GlobalMethods.WriteDataToFile(_viewModel.ActiveFilePath, new List<byte>(bytes).ToArray());
                _viewModel.StatusBarViewModel.UpdateStatusBar(Strings.FileSaveSuccessful);
            }
            catch (Exception ex)
            {
                // A failed build or write is shown on the status bar. ActiveFilePath is left
                // unchanged.
                _viewModel.StatusBarViewModel.UpdateStatusBar(ex);
            }
        }

        /// <summary>
        /// Save As uses the same enable rule as Save and Print.
        /// </summary>
        public void SaveFileAsCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            e.CanExecute = false;
            if (_viewModel == null || _viewModel.Configuration == null || _viewModel.Configuration.Controller == null ||
                _viewModel.AsynchronousCommunication == null)
            {
                return;
            }
            if (_viewModel.AsynchronousCommunication.IsBusy)
            {
                return;
            }
            e.CanExecute = true;
        }

        /// <summary>
        /// _saveSucceeded is cleared first, so a cancelled dialog or a failed write reports false
        /// to PromptUserToSaveChanges. The flash pattern ids and Build run outside any try, so an
        /// exception there reaches the caller.
        /// </summary>
        public void SaveFileAsCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            _saveSucceeded = false;
            // Get the bytes
            if (Alrano.IO.Output.Lightbar.PatternUploadableBars.Contains(_viewModel.Configuration.Controller.Lightbar.DeviceId) ||
                    _viewModel.Configuration.Controller.Lightbar.DeviceId == 0 && _viewModel.Configuration.Controller.Accessories.Count != 0)
            {
                var programmedFlashPatterns = _viewModel.Configuration.Controller.GetProgrammedFlashPatternCollection();
                _viewModel.Configuration.Controller.SetFlashPatternId(programmedFlashPatterns);
            }
            else
            {
                _viewModel.Configuration.Controller.SetFlashPatternId();
            }
            // The bytes are built before the dialog opens. Cancelling the dialog still leaves the
            // controller with the flash pattern ids set above.
            var bytes = _viewModel.Configuration.Controller.Build(ByteOrder.LittleEndian, true, true);

            // Create a save file dialog
            var dialog = new SaveFileDialog
                {
                    Filter = Strings.FileDialogCenComFilter,
                    RestoreDirectory = true,
                    FileName = Strings.DefaultSaveFileName
                };

            // If the cancel button was not pressed, write the file
            if (dialog.ShowDialog() == true)
            {
                try
                {
                    GlobalMethods.WriteDataToFile(dialog.FileName, new List<byte>(bytes).ToArray());
                    // This is set only after WriteDataToFile returns. The path and name that
                    // follow become the target for later plain Save commands.
                    _saveSucceeded = true;

                    _viewModel.ActiveFilePath = dialog.FileName;
                    _viewModel.ActiveFileName = Path.GetFileName(dialog.FileName);
                    _viewModel.StatusBarViewModel.UpdateStatusBar(Strings.FileSaveSuccessful);
                }
                catch (Exception ex)
                {
                    _viewModel.StatusBarViewModel.UpdateStatusBar(ex);
                }
            }
        }

        /// <summary>
        /// Transfer uses the same enable rule as Print: a controller, a communication object and
        /// idle communication.
        /// </summary>
        public void TransferConfigurationCommandCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (e == null)
            {
                return;
            }
            e.CanExecute = false;
            if (_viewModel == null || _viewModel.Configuration == null || _viewModel.Configuration.Controller == null ||
                _viewModel.AsynchronousCommunication == null)
            {
                return;
            }
            if (_viewModel.AsynchronousCommunication.IsBusy)
            {
                return;
            }
            e.CanExecute = true;
        }

        /// <summary>
        /// Transfer bytes to the configuration
        /// </summary>
        public void TransferConfigurationCommandExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Check that hardware was detected
            if (_viewModel.AsynchronousCommunication == null)
            {
                // A missing communication object throws here. A missing device only returns after
                // a status message, through IsDeviceConnected.
                throw new ArgumentNullException(Strings.AsynchronousCommunicationParameter);
            }
            // The delayed shutdown warning below may open a modal dialog; the transfer continues
            // whatever the user clicks there.
            if (!IsDeviceConnected)
                return;

            //  Give warning to user about turning delayed shutdown on older hardware, unless they are disabling it on purpose
            ShowDelayedShutdownDisabledWarning();

            // Start the transfer
            Mouse.OverrideCursor = Cursors.Wait;

            // Lightbars compatible with the LED Board use Flash Patterns in the .flg file format
            // Write the Pattern Table to the device prior to writing the configuration
            if (Alrano.IO.Output.Lightbar.PatternUploadableBars.Contains(_viewModel.Configuration.Controller.Lightbar.DeviceId))
            {
                // The pattern table and the flash pattern ids are both derived from the same
                // programmed collection, so they match each other. Unlike the save paths, a
                // DeviceId of 0 with accessories does not enter this branch.
                var programmedFlashPatterns = _viewModel.Configuration.Controller.GetProgrammedFlashPatternCollection();
                var patternTable = _viewModel.Configuration.Controller.BuildFlashPatternTable(programmedFlashPatterns);
                // Set the flash pattern id to the programmed patterns.
                _viewModel.Configuration.Controller.SetFlashPatternId(programmedFlashPatterns);

                // The configuration write must not start until this table write ends. The loop
                // below polls TransferCompleted, and each pass runs a no-op at Render priority
                // through the dispatcher so pending dispatcher work can run; it exits only once
                // TransferCompleted becomes true.
                _viewModel.AsynchronousCommunication.WriteFlashPatternTable(patternTable.ToArray(), false);

                // Wait for the transfer to complete to avoid a race condition between the two messages
                while (!_viewModel.AsynchronousCommunication.TransferCompleted)
                {
                    // Wait until we can get a lock 
                    this.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
                }
            }
            else // Write the default pattern table when committing a new configuration
            {
                // The device is asked for its current table's checksum and size before anything is
                // written. When both match the values tested below, the write and the wait are
                // skipped.
                var pti = _viewModel.AsynchronousCommunication.QueryPatternTableInformation();
                // The default table is rewritten unless both its checksum is 27995 and its size is
                // 11982.
                if (pti.Checksum != 27995 || pti.Size != 11982)
                {
                    // The embedded default table is written, and the same TransferCompleted wait
                    // as the programmed branch follows.
                    _viewModel.AsynchronousCommunication.WriteFlashPatternTable(Properties.Resources.DefaultPatternTable, false);

                    // Wait for the transfer to complete to avoid a race condition between the two messages
                    while (!_viewModel.AsynchronousCommunication.TransferCompleted)
                    {
                        // Wait until we can get a lock 
                        this.Dispatcher.Invoke(DispatcherPriority.Render, EmptyDelegate);
                    }
                }
                // Default flash pattern ids are set whether or not the table was rewritten.
                _viewModel.Configuration.Controller.SetFlashPatternId();
            }

            // Build gets false as its second argument here, whereas every save path passes true.
            // The configuration bytes for the device are therefore built differently from those
            // written to a file.
            var bytes = _viewModel.Configuration.Controller.Build(ByteOrder.LittleEndian, false, true);

            // This write is issued only after any pattern table transfer has completed. The bytes
            // are copied into a new array first.
            _viewModel.AsynchronousCommunication.WriteConfiguration(
                new List<byte>(bytes).ToArray(), true);
        }

        #endregion Command Handlers

        #region Event Handlers

        /// <summary>
        /// Closing disposes the window. Dispose unhooks this handler, saves the settings and
        /// disposes the current view model.
        /// </summary>
        private void ShellWindow_Closed(object sender, EventArgs e)
        {
            Dispose();
        }

        /// <summary>
        /// Maximize the Window on Startup.
        /// </summary>
        private void ShellWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // The window is maximised once layout has loaded, whatever size the XAML declares.
            WindowState = WindowState.Maximized;
        }

        private void ShellWindow_SourceInitialized(object sender, EventArgs e)
        {
            // SourceInitialized is the first point at which the window's native handle exists, so
            // handle-based sizing setup must wait for it.
            WindowSizing.WindowInitialized(this);
        }

        #endregion Event Handlers

        #region Private Methods

        /// <summary>
        /// The name must be non-empty, or ArgumentException is thrown. A name equal to the current
        /// one, ignoring case, does nothing and saves nothing.
        /// </summary>
        private void ChangeTheme(string themeName)
        {
            if (string.IsNullOrEmpty(themeName))
            {
                throw new ArgumentException(Strings.ThemeNameNotSpecifiedMessage, Strings.ThemeNameParameter);
            }

            if (string.Compare(themeName, _currentThemeName, true, CultureInfo.CurrentCulture) != 0)
            {
                // Only slot 0 of the application's merged dictionaries is replaced, so at least
                // one merged dictionary must already exist. Any other merged dictionaries stay in
                // place.
                Application.Current.Resources.MergedDictionaries[0] = ThemeFactory.GetResourceDictionary(themeName);
                _currentThemeName = themeName;

                // Save the flavor just selected
                Settings.Default.CurrentThemeName = themeName;
                // The chosen name is persisted at once, so the next start applies it through the
                // constructor's ChangeTheme call.
                Settings.Default.Save();
            }
        }

        /// <summary>
        /// When no controller has been assembled, nothing happens. Otherwise the old view model is
        /// disposed and a fresh one is bound. Any later code in the caller sees the new instance
        /// through _viewModel.
        /// </summary>
        private void ClearOldConfiguration()
        {
            // Clear any old configurations if a device is assembled
            if (_viewModel.Configuration.Controller == null)
            {
                return;
            }
            _viewModel.Dispose();
            _viewModel = new ShellWindowViewModel();
            // DataContext must be set again, or bindings would keep pointing at the disposed view
            // model.
            DataContext = _viewModel;
        }

        /// <summary>
        /// Each visible input becomes one table of seven rows, placed in a Floater inside a
        /// Paragraph inside a single Section, and that Section is the document's only block.
        /// Setting printWidth as both ColumnWidth and PageWidth keeps the content in one column
        /// across the page. If no inputs qualify, the document holds just an empty section.
        /// </summary>
        private FlowDocument CreateFlowDocument(double printWidth)
        {
            // Create a brush converter for easy color setting
            var converter = new BrushConverter();
            // Create the document
            var doc = new FlowDocument
                {
                    ColumnWidth = printWidth,
                    PageWidth = printWidth,
                    FontSize = 12,
                    FontFamily = new FontFamily("Tahoma"),
                    IsOptimalParagraphEnabled = true,
                    IsHyphenationEnabled = true
                };

            // This section collects one paragraph per shown input, in the order of
            // Controller.Inputs.
            var myList = new Section
                {
                    FontSize = 12,
                    Padding = new Thickness(0)
                };

            // Add a paragraph for each input in the controller
            foreach (CoreInput input in _viewModel.Configuration.Controller.Inputs)
            {
                // Only display inputs that affect the system
                if (!input.IsVisibleInput(_viewModel.Configuration.ControlHeadIdentifier)
                    // We always want to show key pad lock access  
                    && !input.PhysicalId.Equals(51))
                {
                    continue;
                }

                // Margins and padding are zeroed on the paragraph, floater and section, so
                // consecutive input tables sit directly below one another.
                var paragraph = new Paragraph {Margin = new Thickness(0), Padding = new Thickness(0)};
                var floater = new Floater
                    {
                        Background = Brushes.White,
                        Width = printWidth,
                        HorizontalAlignment = HorizontalAlignment.Left,
                        BorderThickness = new Thickness(2),
                        BorderBrush = Brushes.Gray,
                        Padding = new Thickness(0),
                        Margin = new Thickness(0)
                    };

                // The column widths are in device-independent units. The label column is 100 and
                // the value column is 600, and the 5-unit cell spacing adds to the total.
                var table = new Table {CellSpacing = 5};
                table.Columns.Add(new TableColumn {Width = new GridLength(100)});
                table.Columns.Add(new TableColumn {Width = new GridLength(600)});

                var trgSection = new TableRowGroup();

                // Create the name/in-mode header section
                var nameHeader = new TableRow();
                var nameHeaderCell = new TableCell {ColumnSpan = 3};
                var nameParagraph = new Paragraph
                    {
                        FontWeight = FontWeights.Bold,
                        FontStyle = FontStyles.Italic,
                        FontSize = 18
                    };
                // The header reads name, comma, abbreviation; for example, Name "Park" with
                // Abbreviation "PK" gives "Park, PK".
                nameParagraph.Inlines.Add(input.Name + ", " + input.Abbreviation);
                nameHeaderCell.Blocks.Add(nameParagraph);
                nameHeader.Cells.Add(nameHeaderCell);

                // Create the "turn on" row
                var onRow = new TableRow
                    {
                        Background = (Brush) converter.ConvertFrom("#FFE5F0FB"), // light blue
                        FontSize = 12
                    };
                var onLabelCell = new TableCell();
                nameParagraph = new Paragraph {FontWeight = FontWeights.Bold};
                nameParagraph.Inlines.Add("Turn On Input");
                onLabelCell.Blocks.Add(nameParagraph);
                var onInputCell = new TableCell();
                nameParagraph = new Paragraph();
                // The text is computed against the whole input list and the current control head,
                // so it describes which other inputs turn this one on.
                nameParagraph.Inlines.Add(input.GetInputOnAbbreviations(
                    _viewModel.Configuration.Controller.Inputs,
                    _viewModel.Configuration.ControlHeadIdentifier));
                onInputCell.Blocks.Add(nameParagraph);
                onRow.Cells.Add(onLabelCell);
                onRow.Cells.Add(onInputCell);

                // Create the "turn off" row
                var offRow = new TableRow
                    {
                        Background = (Brush) converter.ConvertFrom("#FFE5F0FB"), // light blue
                        FontSize = 12
                    };
                var offLabelCell = new TableCell();
                nameParagraph = new Paragraph {FontWeight = FontWeights.Bold};
                nameParagraph.Inlines.Add("Turn Off Input");
                offLabelCell.Blocks.Add(nameParagraph);
                var offInputCell = new TableCell();
                nameParagraph = new Paragraph();
                // This matches the "Turn On Input" row but uses the off abbreviations.
                nameParagraph.Inlines.Add(input.GetInputOffAbbreviations(
                    _viewModel.Configuration.Controller.Inputs,
                    _viewModel.Configuration.ControlHeadIdentifier));
                offInputCell.Blocks.Add(nameParagraph);
                offRow.Cells.Add(offLabelCell);
                offRow.Cells.Add(offInputCell);

                // Create the trigger on row
                var turnOnOutput = input.GetOutputOnDescriptions(_viewModel.Configuration.Controller.Outputs);

                var turnOn = new TableRow
                    {
                        Background = (Brush) converter.ConvertFrom("#FFFBEAE5"), //light orange
                        FontSize = 12
                    };
                var outputOnLabelCell = new TableCell();
                nameParagraph = new Paragraph {FontWeight = FontWeights.Bold};
                nameParagraph.Inlines.Add("Turn On Output");
                outputOnLabelCell.Blocks.Add(nameParagraph);
                var outputOnCell = new TableCell();
                nameParagraph = new Paragraph();
                nameParagraph.Inlines.Add(turnOnOutput);
                outputOnCell.Blocks.Add(nameParagraph);
                turnOn.Cells.Add(outputOnLabelCell);
                turnOn.Cells.Add(outputOnCell);

                // Create the inverse on row
                var turnOffOutput = input.GetOutputOffDescriptions(_viewModel.Configuration.Controller.Outputs);

                var turnOff = new TableRow
                    {
                        Background = (Brush) converter.ConvertFrom("#FFFBEAE5"), //light orange
                        FontSize = 12
                    };
                var outputOffLabelCell = new TableCell();
                nameParagraph = new Paragraph {FontWeight = FontWeights.Bold};
                nameParagraph.Inlines.Add("Turn Off Output");
                outputOffLabelCell.Blocks.Add(nameParagraph);
                var outputOffCell = new TableCell();
                nameParagraph = new Paragraph();
                nameParagraph.Inlines.Add(turnOffOutput);
                outputOffCell.Blocks.Add(nameParagraph);
                turnOff.Cells.Add(outputOffLabelCell);
                turnOff.Cells.Add(outputOffCell);

                // Create the impact on rows
                var impactsLightbar = new TableRow
                    {
                        Background = (Brush) converter.ConvertFrom("#FFF7F9D7"), // yellow
                        FontSize = 12
                    };
                var lightbarLabelCell = new TableCell();
                nameParagraph = new Paragraph {FontWeight = FontWeights.Bold};
                nameParagraph.Inlines.Add("Affects Lightbar");
                lightbarLabelCell.Blocks.Add(nameParagraph);
                var lightbarCell = new TableCell();
                nameParagraph = new Paragraph();
                // The Yes or No answer depends on the lightbar's DeviceId, so the same input can
                // print differently under another lightbar.
                nameParagraph.Inlines.Add(input.AffectsLightbar(_viewModel.Configuration.Controller.Lightbar.DeviceId) ? "Yes" : "No");
                lightbarCell.Blocks.Add(nameParagraph);
                impactsLightbar.Cells.Add(lightbarLabelCell);
                impactsLightbar.Cells.Add(lightbarCell);

                var impactsTA = new TableRow
                    {
                        Background = (Brush) converter.ConvertFrom("#FFF7F9D7"), // yellow
                        FontSize = 12
                    };
                var taLabelCell = new TableCell();
                nameParagraph = new Paragraph {FontWeight = FontWeights.Bold};
                nameParagraph.Inlines.Add("Affects TA");
                taLabelCell.Blocks.Add(nameParagraph);
                var taCell = new TableCell();
                nameParagraph = new Paragraph();
                // Unlike the lightbar row, this answer takes no arguments from the configuration.
                nameParagraph.Inlines.Add(input.AffectsTrafficAdvisor() ? "Yes" : "No");
                taCell.Blocks.Add(nameParagraph);
                impactsTA.Cells.Add(taLabelCell);
                impactsTA.Cells.Add(taCell);

                // Add the rows to the row group
                trgSection.Rows.Add(nameHeader);
                // The rows are added in a fixed order: header, input on, input off, output on,
                // output off, lightbar, traffic advisor.
                trgSection.Rows.Add(onRow);
                trgSection.Rows.Add(offRow);
                trgSection.Rows.Add(turnOn);
                trgSection.Rows.Add(turnOff);
                trgSection.Rows.Add(impactsLightbar);
                trgSection.Rows.Add(impactsTA);

                // Add the row group to the table, which is placed in a floater, then into the document as a whole
                table.RowGroups.Add(trgSection);
                floater.Blocks.Add(table);
                paragraph.Inlines.Add(floater);
                myList.Blocks.Add(paragraph);
            }

            // The section is added only after every input has been processed.
            doc.Blocks.Add(myList);
            return doc;
        }

        /// <summary>
        /// The warning is shown only when the hold time check fails and every USB line reporting a
        /// product contains the expected serial text. The dialog is modal and offers a single OK,
        /// so the transfer continues after it closes.
        /// </summary>
        private void ShowDelayedShutdownDisabledWarning()
        {
            // If delayed shutdown is set to it's default, or user is using a control head other than the CenCom
            // Sapphire Default / SplitPac do not warn them
            if (_viewModel.Configuration.Controller.Inputs[29].HoldTime == 1)
            {
                return;
            }
            // The flag starts true, so input with no "Product:" lines still leads to the warning.
            bool startedSapphireServer = true;
            var usbInput = UsbManager.DetectAlranoHidInformation();
            if (string.IsNullOrEmpty(usbInput))
            {
                // An empty or null HID description means no warning is shown.
                return;
            }
            // Splitting on '\n' only may leave '\r' at line ends, but Contains is not affected by
            // that.
            var deviceList = usbInput.Split('\n');
            foreach(var device in deviceList)
            {
                // A device not starting with the serial number 01228B is a second control head, which is unsupportable
                if (device.Contains("Product:") && !device.Contains("01228B"))
                {
                    startedSapphireServer = false;
                    break;
                }
            }
            if (startedSapphireServer)
            {
                var warningViewModel = new AlranoDialogWindowViewModel();
                // The dialog is owned by the application's main window and has only an OK button.
                // ShowDialog blocks the transfer until it is dismissed.
                var dialogDisabledShutdownWarning = new AlranoDialogWindowView(warningViewModel, Application.Current.MainWindow);
                warningViewModel.DefaultButton = AlranoWindowButtonBarDefaultFocusButtonTypes.ButtonOne;
                warningViewModel.ButtonOneResult = AlranoDialogWindowResult.Ok;
                warningViewModel.WindowTitle = StatusBarData.ApplicationName;
                warningViewModel.WindowHeader = "Delayed Shutdown Disabled";
                warningViewModel.WindowText =
                    "This version of the CenCom Sapphire hardware does not support the delayed shutdown feature. The transfer will continue but delayed shutdown functionality will not operate at the specified location.";
                warningViewModel.ImageSource =
                    new Uri("pack://application:,,,/Images/warningIcon.png", UriKind.Absolute);

                dialogDisabledShutdownWarning.ShowDialog();
            }
        }

        /// <summary>
        /// Open a file based on a byte array
        /// </summary>
        private void OpenFile(byte[] bytes)
        {
            if (bytes == null)
            {
                throw new ArgumentNullException(Strings.BytesParameter);
            }

            try
            {
                // Verify that the configuration is valid
                if (_viewModel.Configuration == null)
                {
                    throw new ArgumentNullException(Strings.ConfigurationParameter);
                }

                // Set the mouse cursor  
                Mouse.OverrideCursor = Cursors.Wait;


                // Clear the old configuration
                ClearOldConfiguration();

                // Open the file and parse the bytes
                _viewModel.Configuration.AssembleSystem(bytes);
                _viewModel.Configuration.Controller.Build(ByteOrder.LittleEndian, true, false);

                // Navigate to the hardware entry
                _viewModel.NavigateCommand.Execute(MainNavigationPage.Program);
                _viewModel.StatusBarViewModel.UpdateStatusBar(Strings.DefaultFileLoadedSuccessfully);

                // Return the mouse cursor
                Mouse.OverrideCursor = null;
            }
            catch (Exception ex)
            {
                _viewModel.StatusBarViewModel.UpdateStatusBar(ex);
            }
        }

        /// <summary>
        /// Open a file based on a path
        /// </summary>
        private void OpenFile(string path)
        {
            // An empty path returns with no status message and no cursor change.
            if (string.IsNullOrEmpty(path))
            {
                return;
            }

            try
            {
                // Verify that the configuration is valid
                if (_viewModel.Configuration == null)
                {
                    // This exception is thrown inside the try, so it ends up on the status bar
                    // rather than reaching the caller.
                    throw new ArgumentNullException(Strings.ConfigurationParameter);
                }

                // Set the mouse cursor  
                Mouse.OverrideCursor = Cursors.Wait;
                
                // Clear the old configuration
                ClearOldConfiguration();

                // Open the file and parse the bytes
                var bytes = GlobalMethods.ReadDataFromFile(path);
                // Parsed bytes are built with the same arguments used after hardware selection, so
                // both paths leave the controller in the same built state before the Program page
                // is shown.
                _viewModel.Configuration.AssembleSystem(bytes);
                _viewModel.Configuration.Controller.Build(ByteOrder.LittleEndian, true, false);

                // Navigate to the hardware entry
                _viewModel.NavigateCommand.Execute(MainNavigationPage.Program);
                _viewModel.StatusBarViewModel.UpdateStatusBar(Strings.FileOpenSuccessful);

                // Populate the save file path and file name
                _viewModel.ActiveFilePath = path;
                _viewModel.ActiveFileName = Path.GetFileName(path);

                // Return the mouse cursor
                Mouse.OverrideCursor = null;
            }
            catch (Exception ex)
            {
                _viewModel.StatusBarViewModel.UpdateStatusBar(ex);
            }
        }

        /// <summary>
        /// If the current configuration has a checksum that is different than the original configuration,
        /// prompt the user to save changes.
        /// </summary>
        private bool PromptUserToSaveChanges()
        {
            // If the configuration is uninitialized, don't bother saving
            if (_viewModel.Configuration.Controller == null)
            {
                return true;
            }

            // The checksum computed from the controller's current contents is compared with the
            // stored CurrentCrc. Equal values mean no prompt and a true result.
            var originalChecksum = _viewModel.Configuration.Controller.GetChecksum(ByteOrder.LittleEndian);
            var currentChecksum = _viewModel.Configuration.Controller.CurrentCrc;

            // If the original and current checksums are equal, do not prompt the user
            if (originalChecksum.Equals(currentChecksum))
            {
                return true;
            }
            // Prompt the user to save changes
            
            var warningViewModel = new AlranoDialogWindowViewModel();
            // The dialog is owned by this window. Its three buttons map to Yes, No and Cancel, and
            // the first button has default focus.
            var unsavedDialog = new AlranoDialogWindowView(warningViewModel, this);
            warningViewModel.DefaultButton = AlranoWindowButtonBarDefaultFocusButtonTypes.ButtonOne;
            warningViewModel.ImageSource = new Uri("pack://application:,,,/Images/warningIcon.png", UriKind.Absolute);
            warningViewModel.ButtonOneResult = AlranoDialogWindowResult.Yes;
            warningViewModel.ButtonTwoResult = AlranoDialogWindowResult.No;
            warningViewModel.ButtonThreeResult = AlranoDialogWindowResult.Cancel;
            warningViewModel.WindowTitle = StatusBarData.ApplicationName;
            warningViewModel.WindowHeader = Strings.UnsavedChanges;
            warningViewModel.WindowText = Strings.WouldYouLikeToSaveMessage;
            
            unsavedDialog.ShowDialog();
            // Choosing Yes runs Save As and returns true only if the file was written.
            // Closing the dialog any other way counts as Cancel.
            switch(warningViewModel.WindowResult)
            {
                case AlranoDialogWindowResult.Yes:
                    SaveFileAsCommandExecuted(null, null);
                    // For example, if the user picks Yes and then cancels the Save As dialog,
                    // _saveSucceeded stays false, so the caller stops.
                    return _saveSucceeded;
                case AlranoDialogWindowResult.No:
                    return true;
                case AlranoDialogWindowResult.Cancel:
                    return false;
                default:
                    return false;
            }
        }

        /// <summary>
        /// The visibility is set and the window's DataContext is set to this window, so the EULA
        /// view can bind EulaChoiceCommand and EulaAcceptDeclineButtonVisibility. ShowDialog blocks
        /// until EulaChoiceCommandExecuted or the user closes the window.
        /// </summary>
        public void ShowEula(Visibility showAcceptDeclineButtons)
        {
            EulaAcceptDeclineButtonVisibility = showAcceptDeclineButtons;
            _eulaWindow = new EulaWindow();
            _eulaWindow.Owner = Application.Current.MainWindow;
            _eulaWindow.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            _eulaWindow.DataContext = this;
            _eulaWindow.ShowDialog();

            // The setting is cleared when the user accepted or when the buttons were hidden.
            // Otherwise, which includes declining and closing the window without choosing,
            // mainWindow is closed.
            if (_agreeToEula || EulaAcceptDeclineButtonVisibility == Visibility.Collapsed)
            {
                Settings.Default.ShowEula = false; // show eula only once
                Settings.Default.Save();
            }
            else
            {
                mainWindow.Close();
            }
        }

        /// <summary>
        /// This will be moved to a unit test eventually.
        /// </summary>
        /// <param name="logName">name of the log file</param>
        /// <remarks>services no purpose other than dev debug</remarks>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        private void WriteLogFile(string logName)
        {
            var sb = new StringBuilder();
            int i;

            for (i = 0; i < _viewModel.Configuration.Controller.Inputs.Count; i++)
            {
                sb.Append("[" + i + "]" + _viewModel.Configuration.Controller.Inputs[i].Name + "\r\n");
                for (int x = 0; x < _viewModel.Configuration.Controller.Inputs[i].States.Count; x++)
                {
                    sb.Append("-states[" + x + "]" + "\r\n");
                    for (int y = 0; y < _viewModel.Configuration.Controller.Inputs[i].States[x].Instructions.Count; y++)
                    {
                        sb.Append("----[" + y + "]:" + _viewModel.Configuration.Controller.Inputs[i].States[x].Instructions[y] + "\r\n");
                    }
                }
            }

            using (var sw = new StreamWriter(@"d:\CencomLog.txt", false))
            {
                sw.WriteLine(sb.ToString());
            }
        }

        #endregion Private Methods

        #region Disposal

        /// <summary>
        /// Public dispose method
        /// </summary>
        public void Dispose()
        {
            // The true argument makes Dispose(bool) release the handlers, the title bar and the
            // view model as well as save the settings.
            Dispose(true);
            // The runtime is told not to finalize this object, since the cleanup has already run.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Protected dispose method
        /// </summary>
        /// <param name="disposing">true if user called dispose (yes), false if destructor called (no)</param>
        protected virtual void Dispose(bool disposing)
        {
            //save all settings
            Settings.Default.Save();
            // The settings save above sits outside this guard, so every call saves them, repeat
            // calls included. The guard only prevents releasing the handlers and the view model
            // twice.
            if (!_disposed)
            {
                if (disposing)
                {
                    // Remove event handlers
                    
                    var titleBar = (TitleBar) Template.FindName("TitleBar", this);
                    // FindName returns null when the template has no element with that name, so
                    // the check skips the dispose in that case. An element with that name that is
                    // not a TitleBar would fail the cast instead.
                    if (titleBar != null)
                    {
                        titleBar.Dispose();
                    }

                    // The three handlers hooked in the constructor are removed here, including the
                    // Closed handler that led to this call.
                    Closed -= ShellWindow_Closed;
                    Loaded -= ShellWindow_Loaded;
                    SourceInitialized -= ShellWindow_SourceInitialized;

                    // Only the current view model is disposed here; earlier ones were disposed by
                    // ClearOldConfiguration when they were replaced.
                    _viewModel.Dispose();
                    // Debug.WriteLine is compiled only into builds that define DEBUG.
                    Debug.WriteLine(string.Format(CultureInfo.InvariantCulture,
                        "{0} ({1}) Disposed", GetType().Name, GetHashCode()));
                }

                // The flag is set whether disposing is true or false, so a later call does nothing
                // beyond saving the settings.
                _disposed = true;
            }
        }

        #endregion Disposal
    }
}
