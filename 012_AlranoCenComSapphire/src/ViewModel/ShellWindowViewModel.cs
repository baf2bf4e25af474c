/*
 * Builds the application's shared models and the welcome, choose-hardware and program view models,
 * and switches the shell between them through NavigateCommand. InitializeModelsAndViewModels
 * creates the objects, passes this shell to two of the child view models, and adds the three
 * navigable ones to ViewModels. ShowView then picks one from the default collection view of that
 * list and publishes it as CurrentViewModel. When AsynchronousCommunication finishes a read, the
 * handler checks a CRC16 over the received bytes, builds the configuration and moves to the
 * program page, or reports the failure with a dialog. Dispose detaches that handler and disposes
 * the owned objects.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Data;
using System.Windows.Input;
using Alrano.CenCom.Sapphire.Enums;
using Alrano.CenCom.Sapphire.Model;
using Alrano.CenCom.Sapphire.Properties;
using Alrano.CenCom.Sapphire.View;
using Alrano.Infrastructure;
using Alrano.Infrastructure.Controls;
using Alrano.Core.Model;
using Alrano.Core.ViewModel;
using Alrano.Utilities.Checksums;
using Alrano.WPF;
using Alrano.WPF.Controls;

namespace Alrano.CenCom.Sapphire.ViewModel
{
    /// <summary>
    /// ShellWindowViewModel provides access to the ViewModels
    /// for all of the Views contained in a ShellWindow.
    /// </summary>
    public class ShellWindowViewModel : ViewModelBase
    {
        private bool _disposed;

        private string _activeFileName;

        private string _activeFilePath;

        /// <summary>
        /// Created with the status bar view model, so it reports through it; its ReadCompleted
        /// event is what loads hardware data into _configuration.
        /// </summary>
        private AsynchronousCommunication _asynchronousCommunication;
        /// <summary>
        /// Replaced by InitializeModelsAndViewModels and filled from hardware bytes by
        /// AssembleSystem in the read handler; disposed with the shell.
        /// </summary>
        private CenComConfiguration _configuration;

        private ChooseHardwareViewModel _chooseHardwareViewModel;

        /// <summary>
        /// The page being shown; ShowView sets it from the collection view's current item, so it
        /// follows the selected entry of ViewModels.
        /// </summary>
        private ViewModelBase _currentViewModel;

        private ICommand _navigateCommand;

        private ProgramViewModel _programViewModel;

        private StatusBarData _statusBarData;

        private StatusBarViewModel _statusBarViewModel;

        /// <summary>
        /// Created lazily by the ViewModels getter; holds the pages ShowView can select.
        /// </summary>
        private ObservableCollection<ViewModelBase> _viewModels;

        private WelcomeViewModel _welcomeViewModel;

        /// <summary>
        /// Gets or sets the name of the file that is currently loaded
        /// into the Model.
        /// </summary>
        public string ActiveFileName
        {
            get
            {
                return _activeFileName;
            }

            set
            {
                // These setters raise PropertyChanged only when the value differs, so assigning
                // the same string again sends no notification.
                if (value == _activeFileName)
                {
                    return;
                }

                _activeFileName = value;
                OnPropertyChanged("ActiveFileName");
            }
        }

        /// <summary>
        /// Gets or sets the full path to currently loaded file.
        /// </summary>
        public string ActiveFilePath
        {
            get
            {
                return _activeFilePath;
            }

            set
            {
                if (value == _activeFilePath)
                {
                    return;
                }

                _activeFilePath = value;
                OnPropertyChanged("ActiveFilePath");
            }
        }

        /// <summary>
        /// Gets the name of the application.
        /// </summary>
        public static string ApplicationName
        {
            get { return StatusBarData.ApplicationName; }
        }

        /// <summary>
        /// Gets the <see cref="AsynchronousCommunication"/>.
        /// </summary>
        public AsynchronousCommunication AsynchronousCommunication
        {
            get { return _asynchronousCommunication; }
        }

        /// <summary>
        /// Gets the <see cref="CenComConfiguration"/>.
        /// </summary>
        public CenComConfiguration Configuration
        {
            get { return _configuration; }
        }

        /// <summary>
        /// Gets the "ChooseHardwareViewModel".
        /// </summary>
        public ChooseHardwareViewModel ChooseHardwareViewModel
        {
            get { return _chooseHardwareViewModel; }
        }

        /// <summary>
        /// Gets or sets the current view model.
        /// </summary>
        public ViewModelBase CurrentViewModel
        {
            get
            {
                return _currentViewModel;
            }

            set
            {
                // Skips when the value equals the current page, so navigating to the page already
                // shown raises no change.
                if (value == _currentViewModel)
                {
                    return;
                }

                _currentViewModel = value;
                OnPropertyChanged("CurrentViewModel");
            }
        }

        /// <summary>
        /// Gets the NavigateCommand.
        /// </summary>
        public ICommand NavigateCommand
        {
            get
            {
                // Built on first read and cached, so the constructor's Execute call and later
                // bindings share one RelayCommand.
                if (_navigateCommand == null)
                {
                    _navigateCommand = new RelayCommand(param => NavigateCommandExecuted(param));
                }

                return _navigateCommand;
            }
        }

        /// <summary>
        /// Gets the ProgramViewModel.
        /// </summary>
        public ProgramViewModel ProgramViewModel
        {
            get { return _programViewModel; }
        }

        /// <summary>
        /// Gets the StatusBarDataViewModel.
        /// </summary>
        public StatusBarData StatusBarData
        {
            get
            {
                return _statusBarData;
            }
        }

        /// <summary>
        /// Gets the StatusBarViewModel.
        /// </summary>
        public StatusBarViewModel StatusBarViewModel
        {
            get { return _statusBarViewModel; }
        }

        /// <summary>
        /// Gets the ObservableCollection that hold each
        /// ViewModel.
        /// </summary>
        public ObservableCollection<ViewModelBase> ViewModels
        {
            get
            {
                if (_viewModels == null)
                {
                    _viewModels = new ObservableCollection<ViewModelBase>();
                }

                return _viewModels;
            }
        }

        /// <summary>
        /// Gets the WelcomeViewModel.
        /// </summary>
        public WelcomeViewModel WelcomeViewModel
        {
            get { return _welcomeViewModel; }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ShellWindowViewModel"/> class.
        /// </summary>
        public ShellWindowViewModel()
        {
            // Order matters: the objects must exist before the handler is attached to
            // AsynchronousCommunication and before navigation looks up WelcomeViewModel in
            // ViewModels.
            InitializeModelsAndViewModels();
            AsynchronousCommunication.ReadCompleted += AsynchronousCommunication_ReadCompleted;
            // Starts on the welcome page.
            NavigateCommand.Execute(MainNavigationPage.Welcome);
        }

        private void AsynchronousCommunication_ReadCompleted(object sender, AsyncCompletedEventArgs e)
        {
            // Bytes 2 (low) and 3 (high) hold the stored CRC16, and readFromIndex 6 is passed to
            // CalculateCrc with the data.
            const int indexLsb = 2;
            const int indexMsb = 3;
            const int readFromIndex = 6;
            const int shiftCount = 8;

            // A read that reports an error skips all parsing; only the cursor reset at the end
            // runs.
            if (e.Error == null)
            {
                // The sender carries the received bytes as a ReadOnlyCollection; they are copied
                // into a list used for the CRC, the build and a possible save.
                List<byte> readData = new List<byte>((sender as System.Collections.ObjectModel.ReadOnlyCollection<byte>));
                // Example: readData[2] = 0x34 and readData[3] = 0x12 give (0x12 << 8) + 0x34 =
                // 0x1234.
                int storedCrc16 = (readData[indexMsb] << shiftCount) + readData[indexLsb];
                int calculatedCrc16 = CumulativeCrc16.CalculateCrc(readData, readFromIndex);
                // Only a matching checksum is parsed; a mismatch is reported as an empty or
                // corrupted hardware configuration and nothing is built.
                if (storedCrc16 == calculatedCrc16)
                {
                    try
                    {
                        // AssembleSystem receives the whole array, header included; Build then
                        // runs on the resulting controller with big-endian order before the
                        // program page is shown.
                        Configuration.AssembleSystem(readData.ToArray());
                        Configuration.Controller.Build(
                            Alrano.IO.Enums.ByteOrder.BigEndian,
                            false,
                            false);
                        NavigateCommand.Execute(MainNavigationPage.Program);
                    }
                    catch (Exception exception)
                    {
                        // An exception from assembling or building is shown in red on the status
                        // bar, then the raw bytes are offered for saving so the unusable data can
                        // be kept.
                        StatusBarViewModel.UpdateStatusBar(exception);
                        SaveCorruptedConfigurationFile(readData);
                    }
                }
                else
                {
                    // Cleared before the modal dialog because ShowDialog blocks, and the reset at
                    // the end of the method would only run after the dialog closes.
                    Mouse.OverrideCursor = null;
                    ShowCorruptedFileInBoxMessage();
                }
            }

            // Runs on every path, including a failed read, so no override cursor is left in place.
            Mouse.OverrideCursor = null;
        }

        /// <summary>
        /// Call to re-initialize all of the Model and ViewModel objects.
        /// </summary>
        public void InitializeModelsAndViewModels()
        {
            // All models and child view models are created anew; status bar data comes first
            // because the status bar view model wraps it and AsynchronousCommunication reports
            // through that view model.
            _statusBarData = new StatusBarData(string.Empty, string.Empty);
            _configuration = new CenComConfiguration(Alrano.IO.Enums.ControlHeadIdentifier.IdentifierNull, false);
            _statusBarViewModel = new StatusBarViewModel(StatusBarData);
            _welcomeViewModel = new WelcomeViewModel();
            _chooseHardwareViewModel = new ChooseHardwareViewModel(this);
            _programViewModel = new ProgramViewModel(this);
            _asynchronousCommunication = new AsynchronousCommunication(StatusBarViewModel);

            // These are the instances NavigateCommandExecuted passes to ShowView, which selects
            // them within ViewModels.
            ViewModels.Add(_welcomeViewModel);
            ViewModels.Add(_chooseHardwareViewModel);
            ViewModels.Add(_programViewModel);
        }

        private void NavigateCommandExecuted(object param)
        {
            // Anything that is not a MainNavigationPage value, null included, raises an
            // ArgumentException.
            if (!(param is MainNavigationPage))
            {
                throw new ArgumentException(Strings.NavigationPageParameter);
            }

            MainNavigationPage page = (MainNavigationPage)param;

            // Values other than the three handled pages are ignored and the current page stays.
            switch (page)
            {
                case MainNavigationPage.ChooseHardware:
                    ShowView(ChooseHardwareViewModel);
                    break;
                case MainNavigationPage.Program:
                    ShowView(ProgramViewModel);
                    break;
                case MainNavigationPage.Welcome:
                    ShowView(WelcomeViewModel);
                    break;
                default:
                    break;
            }
        }

        private void SaveCorruptedConfigurationFile(List<byte> bytes)
        {
            // Null or empty data returns before any dialog is shown.
            if (bytes == null)
            {
                return;
            }

            if (bytes.Count == 0)
            {
                return;
            }

            // First tells the user the configuration could not be built; the save dialog opens
            // only after this modal dialog closes.
            AlranoDialogWindowViewModel viewModel = new AlranoDialogWindowViewModel();
            AlranoDialogWindowView dialog = new AlranoDialogWindowView(viewModel, Application.Current.MainWindow);
            viewModel.DefaultButton = ButtonPosition.ButtonOne;
            viewModel.ImageSource = new Uri("pack://application:,,,/Images/warningIcon.png", UriKind.Absolute);
            viewModel.ButtonOneResult = AlranoDialogWindowResult.Ok;
            viewModel.WindowTitle = StatusBarData.ApplicationName;
            viewModel.WindowHeader = Strings.ConfigurationBuildErrorHeader;
            viewModel.WindowText = Strings.ConfigurationBuildErrorMessage;
            dialog.ShowDialog();

#pragma warning disable CA1303  // Do not pass literals to the caller
            // Suggests the default save name prefixed with Extracted, filtered to CenCom files.
            Microsoft.Win32.SaveFileDialog saveFileDialog = new Microsoft.Win32.SaveFileDialog()
            {
                Filter = Strings.FileDialogCenComFilter,
                RestoreDirectory = true,
                FileName = "Extracted" + Strings.DefaultSaveFileName // Default file name
            };
#pragma warning restore CA1303  // Do not pass literals to the caller

            bool? result = saveFileDialog.ShowDialog();
            // Cancelling or closing the dialog gives false or null, and nothing is written.
            if (result != null && (bool)result)
            {
                if (string.IsNullOrEmpty(saveFileDialog.FileName))
                {
                    return;
                }
#pragma warning disable CA1062  // Validate arguments of public methods
                // Writes the bytes exactly as read, checksum header included, then reports success
                // on the status bar.
                GlobalMethods.WriteDataToFile(saveFileDialog.FileName, bytes.ToArray());
#pragma warning restore CA1062  // Validate arguments of public methods
                StatusBarViewModel.UpdateStatusBar(Strings.FileSaveSuccessful);
            }
        }

        private void ShowCorruptedFileInBoxMessage()
        {
            AlranoDialogWindowViewModel viewModel = new AlranoDialogWindowViewModel();
            AlranoDialogWindowView dialog = new AlranoDialogWindowView(viewModel, Application.Current.MainWindow);
            viewModel.DefaultButton = ButtonPosition.ButtonOne;
            // A single-button notice: its result is None and the return value of ShowDialog is not
            // read.
            viewModel.ButtonOneResult = AlranoDialogWindowResult.None;
            viewModel.WindowTitle = StatusBarData.ApplicationName;
            viewModel.WindowHeader = "Extract Failed";
            viewModel.WindowText = "The CenCom Sapphire hardware has not been " +
                "loaded with a valid configuration file. It is either empty (just from the factory) or corrupted. Please transfer a valid configuration " +
                "to your hardware before attempting to extract again.";
            viewModel.ImageSource = new Uri("pack://application:,,,/Images/warningIcon.png", UriKind.Absolute);
            dialog.ShowDialog();
        }

        /// <summary>
        /// Call to show the view passed in the viewModel parameter.
        /// </summary>
        /// <param name="viewModel"><see cref="ViewModelBase"/>are the only valid objects for the viewModel parameter.</param>
        public void ShowView(ViewModelBase viewModel)
        {
            // A null view model leaves the current page unchanged.
            if (viewModel == null)
            {
                return;
            }

            // Selection goes through the default collection view of ViewModels, so controls bound
            // to that list share the same current item.
            ICollectionView currentView = CollectionViewSource.GetDefaultView(ViewModels);

            if (currentView != null)
            {
                currentView.MoveCurrentTo(viewModel);
                // CurrentViewModel takes the item the view made current rather than the argument
                // itself.
                CurrentViewModel = currentView.CurrentItem as ViewModelBase;
            }
            else
            {
                return;
            }
        }

        /// <summary>
        /// Store disposed method.
        /// </summary>
        /// <param name="disposing">A bool communicating the dispose method.</param>
        protected override void Dispose(bool disposing)
        {
            // The guard makes repeated calls skip the cleanup, while base.Dispose still runs each
            // time.
            if (!_disposed)
            {
                if (disposing)
                {
                    // Detached before AsynchronousCommunication is disposed, so the shell's
                    // handler is no longer attached to it.
                    AsynchronousCommunication.ReadCompleted -= AsynchronousCommunication_ReadCompleted;
                    // Each owned object is null-checked and disposed; the configuration goes last,
                    // after the view models and communication.
                    if (_welcomeViewModel != null)
                    {
                        _welcomeViewModel.Dispose();
                    }

                    if (_chooseHardwareViewModel != null)
                    {
                        _chooseHardwareViewModel.Dispose();
                    }

                    if (_programViewModel != null)
                    {
                        _programViewModel.Dispose();
                    }

                    if (_statusBarViewModel != null)
                    {
                        _statusBarViewModel.Dispose();
                    }

                    if (_asynchronousCommunication != null)
                    {
                        _asynchronousCommunication.Dispose();
                    }

                    if (_configuration != null)
                    {
                        _configuration.Dispose();
                    }
                }

                // Set even when disposing is false, so a later call with disposing true will not
                // release these objects.
                _disposed = true;
            }

            base.Dispose(disposing);
        }
    }
}
