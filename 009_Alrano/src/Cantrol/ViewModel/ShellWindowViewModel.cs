using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Microsoft.Win32;
using Alrano.Cantrol.Model;
using Alrano.Cantrol.Properties;
using Alrano.Controllers;
using Alrano.Core.Model;
using Alrano.Core.ViewModel;
using Alrano.IO.Enums;
using Alrano.Utilities.Checksums;
using Alrano.WPF;
using Alrano.WPF.Controls;

namespace Alrano.Cantrol.ViewModel
{
    /// <summary>
    /// Owns the page view models, the active configuration and device communication, and switches
    /// pages through NavigateCommand.
    /// </summary>
    public class ShellWindowViewModel : ViewModelBase
    {
        #region Members
        private bool _disposed;
        /// <summary>
        /// Holds the matched entry of the valid product ID collection, whose second item is the
        /// board identifier and third the USB product ID; null when no known board is connected.
        /// </summary>
        private Tuple<string, ArmIdentifier, byte> _connectedAcm;
        private string _activeFileName;
        private string _activeFilePath;
        private AsynchronousCommunication _asynchronousCommunication;
        private CantrolConfiguration _configuration;
        private ChooseHardwareViewModel _chooseHardwareViewModel;
        private ViewModelBase _currentViewModel;
        private ICommand _navigateCommand;
        private ProgramViewModel _programViewModel;
        private StatusBarData _statusBarData;
        private StatusBarViewModel _statusBarViewModel;
        private ObservableCollection<ViewModelBase> _viewModels;
        private WelcomeViewModel _welcomeViewModel;
        /// <summary>
        /// Called with the connected board, an action name and a flag; it is invoked only on
        /// reconnection, and a null delegate is skipped.
        /// </summary>
        public Func<Tuple<string, ArmIdentifier, byte>, string, bool, bool?> ValidateConfiguration;
        #endregion

        #region Observable Properties
        private bool _chooseHardwareIsVisible;
        public bool ChooseHardwareIsVisible
        {
            get { return _chooseHardwareIsVisible; }
            set
            {
                _chooseHardwareIsVisible = value;
                OnPropertyChanged("ChooseHardwareIsVisible");
            }
        }
        /// <summary>
        /// The name of the file last saved or opened. This is used in the title bar.
        /// </summary>
        public string ActiveFileName
        {
            get { return _activeFileName; }
            set
            {
                if (value == _activeFileName) return;
                _activeFileName = value;
                OnPropertyChanged("ActiveFileName");
            }
        }
        /// <summary>
        /// Retrieves the application name for display in the shell window.
        /// </summary>
        public static string ApplicationName
        {
            get { return ApplicationData.ApplicationName; }    
        }
        /// <summary>
        /// The directory path of the file last saved or opened.
        /// </summary>
        public string ActiveFilePath
        {
            get { return _activeFilePath; }
            set
            {
                if (value == _activeFilePath) return;
                _activeFilePath = value;
                OnPropertyChanged("ActiveFilePath");
            }
        }
        /// <summary>
        /// Provides access to the model object that manages asynchronous communication tasks.
        /// </summary>
        public AsynchronousCommunication AsynchronousCommunication
        {
            get { return _asynchronousCommunication; }
        }
        /// <summary>
        /// Provides access to the model object that holds the active configuration of the Cantrol device.
        /// </summary>
        public CantrolConfiguration Configuration
        {
            get { return _configuration; }
        }
        /// <summary>
        /// Provides access to the controller of choose hardware page.
        /// </summary>
        public ChooseHardwareViewModel ChooseHardwareViewModel
        {
            get { return _chooseHardwareViewModel; }
        }
        /// <summary>
        /// The currently selected view.
        /// </summary>
        public ViewModelBase CurrentViewModel
        {
            get { return _currentViewModel; }
            set
            {
                if (value == _currentViewModel) return;
                _currentViewModel = value;
                OnPropertyChanged("CurrentViewModel");
            }
        }
        /// <summary>
        /// Navigates to the specified page when called.
        /// </summary>
        public ICommand NavigateCommand
        {
            get
            {
                // The command is created once on first use and reused afterwards.
                return _navigateCommand ?? (_navigateCommand = new RelayCommand(param => NavigateCommandExecuted(param)));
            }
        }
        /// <summary>
        /// Provides access to the controller of program page.
        /// </summary>
        public ProgramViewModel ProgramViewModel
        {
            get { return _programViewModel; }
        }
        /// <summary>
        /// Provides access to the model object that contains the status bar data.
        /// </summary>
        public StatusBarData StatusBarData
        {
            get { return _statusBarData; }
        }
        /// <summary>
        /// Provides access to the view model object that controls the status bar.
        /// </summary>
        public StatusBarViewModel StatusBarViewModel
        {
            get { return _statusBarViewModel; }
        }
        /// <summary>
        /// Provides access to the collection of view models.
        /// </summary>
        public ObservableCollection<ViewModelBase> ViewModels
        {
            // The collection is created on first access so the three page view models can be added
            // during initialization.
            get { return _viewModels ?? (_viewModels = new ObservableCollection<ViewModelBase>()); }
        }
        /// <summary>
        /// Provides access to the controller of welcome page.
        /// </summary>
        public WelcomeViewModel WelcomeViewModel
        {
            get { return _welcomeViewModel; }
        }
        /// <summary>
        /// The parameters identifying the connected ACM.
        /// </summary>
        public Tuple<string, ArmIdentifier, byte> ConnectedAcm
        {
            get { return _connectedAcm; }
            set
            {
                _connectedAcm = value;
                OnPropertyChanged("ConnectedAcm");
            }
        }
        #endregion

        #region Events
        /// <summary>
        ///  The delegate and event that raises an event when an acm gets connected (product id is set).
        /// </summary>
        public event AcmConnectedEventHandler OnAcmConnected;
        #endregion

        #region Constructor
        /// <summary>
        /// Instantiates a new instance of the <see cref="ShellWindowViewModel"/> class.
        /// </summary>
        public ShellWindowViewModel(Func<Tuple<string, ArmIdentifier, byte>, string, bool, bool?> validateConfiguration)
        {
            ValidateConfiguration = validateConfiguration;
            InitializeModelsAndViewModels();
            // The handler is attached right after the communication object is created, and Dispose
            // detaches it again.
            AsynchronousCommunication.ReadCompleted += AsynchronousCommunication_ReadCompleted;
            // Navigation runs last because it needs the view models and collection that the
            // initialization step creates.
            NavigateCommand.Execute(Alrano.Cantrol.Enums.MainNavigationPage.Welcome);
        }
        #endregion

        #region Event Handler
        /// <summary>
        /// Handles the ReadCompleted event of the AsynchronousCommunication control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">An <see cref="System.ComponentModel.AsyncCompletedEventArgs" /> instance containing the event data.</param>
        private void AsynchronousCommunication_ReadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            if (e.Error == null)
            {
                // The event sender carries the raw bytes read from the device; they are copied
                // into a list so they can be checked and passed on for saving.
                var bytes = new List<byte>(sender as ReadOnlyCollection<byte>);
                // The stored CRC is read little-endian from bytes 2 and 3, e.g. bytes[2]=0x34,
                // bytes[3]=0x12 gives 0x1234. A reply shorter than four bytes throws here, outside
                // the try block.
                var translatedCrc = (bytes[3] << 8) + bytes[2];
                // The checksum covers the data from offset 6 onward, so the header bytes that hold
                // the stored CRC are never part of their own check.
                var calculatedCrc = CumulativeCrc16.CalculateCrc(bytes, 6);
                if (translatedCrc == calculatedCrc)
                {
                    try
                    {
                        // Assembly, build and upgrade must run in this order, and navigation to
                        // the program page happens only when all three succeed, so a half-built
                        // configuration is never shown for editing.
                        Configuration.AssembleSystem(bytes.ToArray());
                        Configuration.Controller.Build(ByteOrder.BigEndian);
                        Configuration.Controller.Upgrade();
                        NavigateCommand.Execute(Alrano.Cantrol.Enums.MainNavigationPage.Program);
                    }
                    catch (Exception error)
                    {

                        // A failure after the checksum passed means the data is intact but cannot
                        // be turned into a configuration, so the raw bytes are offered for saving
                        // instead of being discarded.
                        StatusBarViewModel.UpdateStatusBar(error);
                        SaveCorruptedConfigurationFile(bytes);
                    }
                }
                else
                {
                    // The busy cursor is cleared before the modal dialog so the user is not left
                    // with a wait cursor while reading the message.
                    Mouse.OverrideCursor = null;
                    ShowCorruptedFileInBoxMessage();
                }
            }
            // This runs on every completion, including errored reads, so the cursor set for the
            // extract is always released.
            Mouse.OverrideCursor = null;
        }
        #endregion

        #region Helper Methods
        private void InitializeModelsAndViewModels()
        {
            _statusBarData = new StatusBarData(string.Empty, string.Empty);
            
            // The configuration starts with unknown hardware until a board is chosen or data is
            // read from the device.
            _configuration = new CantrolConfiguration(ArmIdentifier.Unknown, ControlHeadIdentifier.Unknown, false, ExtraInputsIdentifier.None);
            _statusBarViewModel = new StatusBarViewModel(StatusBarData);

            _welcomeViewModel = new WelcomeViewModel();
            _chooseHardwareViewModel = new ChooseHardwareViewModel(this);
            // The siren option visibility can be overridden from an application resource; without
            // that resource the view model keeps its own default.
            if (Application.Current.Resources.Contains("ChooseHardwareView_SirenOption_Visibility"))
                _chooseHardwareViewModel.SirenOptionVisibility = (Visibility) Application.Current.Resources["ChooseHardwareView_SirenOption_Visibility"];
            _programViewModel = new ProgramViewModel(this);

            // Communication is created after the status bar view model, since it reports through
            // it.
            _asynchronousCommunication = new AsynchronousCommunication(StatusBarViewModel);

            // Add each view model to an observable collection to support multiple instances and XAML bindings.
            ViewModels.Add(_welcomeViewModel);
            ViewModels.Add(_chooseHardwareViewModel);
            ViewModels.Add(_programViewModel);
        }
        /// <summary>
        /// Determines which page to navigate to based on the specified parameter.
        /// </summary>
        /// <param name="param">A navigation page value.</param>
        /// <exception cref="System.ArgumentException">Thrown if the specified parameter is the invalid type.</exception>
        private void NavigateCommandExecuted(object param)
        {
            // Only MainNavigationPage values are accepted; any other parameter, including null,
            // throws rather than leaving the page unchanged.
            if (!(param is Alrano.Cantrol.Enums.MainNavigationPage)) throw new ArgumentException(Strings.NavigationPageParameter);

            var page = (Alrano.Cantrol.Enums.MainNavigationPage)param;
            // The flag is true only for the hardware choice page and is set before switching
            // views, so bindings on it update for every navigation.
            ChooseHardwareIsVisible = page == Alrano.Cantrol.Enums.MainNavigationPage.ChooseHardware;

            switch (page)
            {
                case Alrano.Cantrol.Enums.MainNavigationPage.ChooseHardware:
                    ShowView(ChooseHardwareViewModel);
                    break;
                case Alrano.Cantrol.Enums.MainNavigationPage.Program:
                    ShowView(ProgramViewModel);
                    break;
                case Alrano.Cantrol.Enums.MainNavigationPage.Welcome:
                    ShowView(WelcomeViewModel);
                    break;
            }
        }
        /// <summary>
        /// Opens a dialog allowing the user to save a configuration file containing numeric values.
        /// </summary>
        /// <param name="bytes">The data to save.</param>
        private void SaveCorruptedConfigurationFile(List<byte> bytes)
        {
            // Null or empty data gives nothing worth saving, so neither dialog is shown.
            if (bytes == null)
                return;
            if (bytes.Count == 0)
                return;

            var dialogWindowViewModel = new AlranoDialogWindowViewModel();
            // Show error.
            var dialogWindow = new AlranoDialogWindowView(dialogWindowViewModel, Application.Current.MainWindow);
            // The single button closes the dialog with Cancel; the save dialog that follows is
            // shown whatever the user chose here.
            dialogWindowViewModel.DefaultButton = 1; // Cancel by Default.
            dialogWindowViewModel.ImageSource = new Uri("pack://application:,,,/Images/warningIcon.png", UriKind.Absolute);
            dialogWindowViewModel.ButtonOneResult = AlranoDialogWindowResult.Cancel; // Results of Cancel button.
            dialogWindowViewModel.WindowTitle = Alrano.Core.Model.ApplicationData.ApplicationName;
            dialogWindowViewModel.WindowHeader = Strings.ConfigurationBuildErrorHeader;
            dialogWindowViewModel.WindowText = Strings.ConfigurationBuildErrorMessage;
            dialogWindow.ShowDialog();

            // Ask to save last good values. create a file save dialog
            var saveFileDialog = new SaveFileDialog
            {
                Filter = Strings.FileDialogCantrolFilter,
                RestoreDirectory = true,
                FileName = "Extracted" + Strings.DefaultSaveFileName
            };
            // If dialog result of true, then save.
            var result = saveFileDialog.ShowDialog();
            // ShowDialog returns a nullable bool, so a closed or cancelled dialog (false or null)
            // saves nothing.
            if (result == true)
            {
                // Get the filename of the file that the user wants to export to.
                string fileName = saveFileDialog.FileName;
                // If the filename is null or empty, then return.
                if (string.IsNullOrEmpty(fileName))
                    return;
                // Write the data to the file.
                GlobalMethods.WriteDataToFile(fileName, bytes.ToArray());
                // Show file has been saved message.
                StatusBarViewModel.UpdateStatusBar(Strings.FileSaveSuccessful);
            }
        }
        /// <summary>
        /// Displays a warning dialog box if an incorrect file is opened. This will happen
        /// when a corrupted CantrolFile is opened. 
        /// </summary>
        private void ShowCorruptedFileInBoxMessage()
        {
            var dialogWindowViewModel = new AlranoDialogWindowViewModel();
            // Show error.
            var dialogWindow = new AlranoDialogWindowView(dialogWindowViewModel, Application.Current.MainWindow);
            dialogWindowViewModel.DefaultButton = 1; // Cancel by Default.
            dialogWindowViewModel.ButtonOneResult = AlranoDialogWindowResult.Ok; // Results of OK button.
            dialogWindowViewModel.WindowTitle = Alrano.Core.Model.ApplicationData.ApplicationName;
            dialogWindowViewModel.WindowHeader = "Extract Failed";
            dialogWindowViewModel.WindowText = "The Cantrol WC hardware has not been loaded with a valid configuration file. It is either empty (just from the factory) or corrupted. Please transfer a valid configuration to your hardware before attempting to extract again.";
            dialogWindowViewModel.ImageSource = new Uri("pack://application:,,,/Images/warningIcon.png", UriKind.Absolute);
            dialogWindow.ShowDialog();
        }
        /// <summary>
        /// Shows the specified view.
        /// </summary>
        /// <param name="viewModel">The view model to show.</param>
        public void ShowView(ViewModelBase viewModel)
        {
            if (viewModel == null) return;
            // Selection goes through the collection's default view so any view bound to the same
            // collection follows the current item.
            var defaultView = CollectionViewSource.GetDefaultView(ViewModels);
            if (defaultView != null)
            {
                defaultView.MoveCurrentTo(viewModel);
                // CurrentViewModel is taken from the view's current item, so a view model not in
                // ViewModels does not become current.
                CurrentViewModel = defaultView.CurrentItem as ViewModelBase;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        ///   Gets invoked when a new device (ACM) gets connected to the USB port, so the background data for this device can be queried.
        /// </summary>
        public void DeviceConnected(bool initializing)
        {
            if (AsynchronousCommunication == null)
                return;
            // Get the product ID of the connected device, it should be stable now.
            byte productId;
            // If the query result does not parse, TryParse leaves productId as zero, and zero is
            // then looked up like any other ID.
            byte.TryParse(AsynchronousCommunication.QueryProductId(), out productId);
            // Each entry's third item is the USB product ID; the first match wins, and a null
            // collection or null entries give no match.
            var map = CantrolController.ValidUsbProductIdCollection?.FirstOrDefault(tuple => tuple?.Item3 == productId);
            // If the product ID belongs to the CantrolController range, then use the matching acm type.
            if (map != null)
            {
                // Set the connected ACM.
                ConnectedAcm = map;
                // Update the product ID in the async communication for retry purposes.
                AsynchronousCommunication.ProductId = productId;
                // raise the Acm connected event.
                OnAcmConnected?.Invoke(map.Item2, initializing);
                // If not the initial time querying the ACM board type, validate the parameters with the current connected ACM.
                if (initializing == false)
                    ValidateConfiguration?.Invoke(ConnectedAcm, "create", false);
            }
            else
                ConnectedAcm = null;
        }
        #endregion
        protected override void Dispose(bool disposing)
        {
            if(!_disposed)
            {
                if (disposing)
                {
                    // The handler is removed before the communication object is disposed so no
                    // late read completion reaches a torn-down view model.
                    AsynchronousCommunication.ReadCompleted -= AsynchronousCommunication_ReadCompleted;
                    _welcomeViewModel?.Dispose();
                    _chooseHardwareViewModel?.Dispose();
                    _programViewModel?.Dispose();
                    _statusBarViewModel?.Dispose();
                    _asynchronousCommunication?.Dispose();
                    _configuration?.Dispose();
                }
                // The flag makes repeated Dispose calls release the children only once, while the
                // base class is still called every time.
                _disposed = true;
            }
            base.Dispose(disposing);
        }
    }
}
