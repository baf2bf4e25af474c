/*
 * Shows an about dialog that binds to the window itself. The constructor reads every version
 * string once: from the owner, from the network deployment or the executing assembly, and from the
 * assemblies that define WindowSizing and UsbManager. It then makes the window its own
 * DataContext. Two commands, built on first use, open a nested dialog listing connected USB
 * devices and ask the owner to show the license agreement. AboutWindow_Closed calls Dispose, which
 * disposes the template's title bar and detaches the load and source handlers, at most once per
 * instance.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows;
using System.Windows.Input;

using System.Deployment.Application;

using Alrano.Infrastructure;
using Alrano.Infrastructure.Controls;
using Alrano.Infrastructure.Controls.AlranoWindow;

using Alrano.CenCom.Sapphire.Model;
using Alrano.CenCom.Sapphire.Properties;
using Alrano.WPF;
using Alrano.WPF.Controls;
using Alrano.WPF.Controls.AlranoWindow;
using Alrano.Core.Model;

namespace Alrano.CenCom.Sapphire
{
    /// <summary>
    /// Interaction logic for AboutWindow
    /// </summary>
    public partial class AboutWindow : Window, IDisposable
    {
        #region Fields

        /// <summary>
        /// Set by Dispose(bool) after its first run, so any later call skips the cleanup.
        /// </summary>
        private bool disposed;
        /// <summary>
        /// Kept only for ShowEulaCommand, which calls back into the owner when it runs.
        /// </summary>
        private ShellWindow _owner;

        /// <summary>
        /// Backing fields for the command properties, filled on their first read.
        /// </summary>
        private ICommand _findDevicesCommand;
        private ICommand _showEulaCommand;

        #endregion // Fields

        #region Constructor

        /// <summary>
        /// Public constructor
        /// </summary>
        /// <param name="owner">An instance of a ShellWindow</param>
        public AboutWindow(ShellWindow owner)
        {
            InitializeComponent();

            // Dispose(bool) detaches these with new delegates for the same methods; that works
            // because delegate equality compares target and method, not the instance.
            Loaded += new RoutedEventHandler(AboutWindow_Loaded);
            SourceInitialized += new EventHandler(AboutWindow_SourceInitialized);

            // The owner must not be null: this read throws before any other setup happens.
            ConfigurationCreateVersion = owner.CreateVersion;

            // Determine the version to display
            Version = ApplicationDeployment.IsNetworkDeployed ?
                         ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString() :
                         Assembly.GetExecutingAssembly().GetName().Version.ToString();

            // Read from the assembly that defines WindowSizing rather than the executing one, so
            // the infrastructure library shows its own version number.
            InfrastructureVersion = Assembly.GetAssembly(typeof(WindowSizing)).GetName().Version.ToString();

            // Likewise taken from the assembly that defines UsbManager.
            TransferManagerVersion = Assembly.GetAssembly(typeof(TransferManagers.Usb.UsbManager)).GetName().Version.ToString();

            // Binding paths in the XAML resolve against this window's properties; all values are
            // set above and only there, so no change notification is needed.
            DataContext = this;
            this._owner = owner;
        }

        #endregion // Constructor

        #region Bindable Properties

        /// <summary>
        /// Gets the ApplicationName string to bind to
        /// </summary>
        public static string ApplicationName
        {
            // These static properties pass StatusBarData's values straight through and read them
            // on every get.
            get { return StatusBarData.ApplicationName; }
        }

        /// <summary>
        /// Gets the CompanyName string to bind to
        /// </summary>
        public static string CompanyName
        {
            get { return StatusBarData.CompanyName; }
        }

        /// <summary>
        /// Gets the version string to bind to
        /// </summary>
        public string ConfigurationCreateVersion
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the Copyright string to bind to
        /// </summary>
        public static string Copyright
        {
            get { return StatusBarData.Copyright; }
        }

        /// <summary>
        /// Gets the FindDevicesCommand to bind to
        /// </summary>
        public ICommand FindDevicesCommand
        {
            get
            {
                // Built on first access and reused afterwards; the command parameter is ignored.
                return _findDevicesCommand ??
                       (_findDevicesCommand = new RelayCommand(param => FindConnectedDevicesCommandExecuted()));
            }
        }

        /// <summary>
        /// Gets the version string to bind to
        /// </summary>
        public string InfrastructureVersion
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the ShowEulaCommand to bind to
        /// </summary>
        public ICommand ShowEulaCommand
        {
            get
            {
                // The command parameter is ignored; every execution passes Visibility.Collapsed to
                // the owner's ShowEula.
                return _showEulaCommand ??
                       (_showEulaCommand = new RelayCommand(param => _owner.ShowEula(Visibility.Collapsed)));
            }
        }

        /// <summary>
        /// Gets the version string to bind to
        /// </summary>
        public string TransferManagerVersion
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the version string to bind to
        /// </summary>
        public string Version
        {
            get;
            private set;
        }

        #endregion // Bindable Properties

        #region Private Methods

        /// <summary>
        /// Configures a one-button dialog whose OK button is the default, fills its text from a USB
        /// query, and shows it modally.
        /// </summary>
        private void FindConnectedDevicesCommandExecuted()
        {
            var dataContext = new AlranoDialogWindowViewModel();
            var window = new AlranoDialogWindowView(dataContext, this);

            dataContext.DefaultButton = 1;
            dataContext.ButtonOneResult = AlranoDialogWindowResult.OK;
            dataContext.WindowTitle = StatusBarData.ApplicationName;
            dataContext.WindowHeader = Strings.ConnectedDevices;
        
            // The device query runs synchronously before the dialog appears; a null or empty
            // result is replaced by Strings.None, so the text is never blank.
            var devices = TransferManagers.Usb.UsbManager.DetectAlranoHidInformation();
            dataContext.WindowText = string.IsNullOrEmpty(devices) ? Strings.None : devices;

            // Blocks until the nested dialog closes.
            window.ShowDialog();
        }

        #endregion // Private Methods

        #region Event Handlers

        private void AboutWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Forces the normal state each time the window loads.
            WindowState = WindowState.Normal;
        }

        private void AboutWindow_SourceInitialized(object sender, EventArgs e)
        {
            // Runs at SourceInitialized, once the window has its native handle, to apply the
            // shared dialog sizing.
            WindowSizing.DialogWindowInitialized(this);
        }

        private void AboutWindow_Closed(object sender, EventArgs e)
        {
            Dispose();
        }

        #endregion // Event Handlers

        #region IDisposable Members

        /// <summary>
        /// IDisposable implementation
        /// </summary>
        public void Dispose()
        {
            // Standard dispose pattern: Dispose(true) does the managed cleanup and
            // SuppressFinalize tells the GC this object needs no finalization.
            Dispose(true);
            GC.SuppressFinalize(this);
        }        

        #endregion // IDisposable Members

        #region Protected

        /// <summary>
        /// Managed cleanup runs only when disposing is true; in both cases the flag is set so that
        /// the next call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                if (disposing)
                {
                    // remove bindings, destroy resources, etc
                    var titleBar = Template.FindName("DialogTitleBar", this) as DialogTitleBar;
                    // The as-cast yields null when no template part has that name or the part is
                    // not a DialogTitleBar; in that case disposal of the title bar is skipped.
                    if (titleBar != null) { titleBar.Dispose(); }
                    Loaded -= new RoutedEventHandler(AboutWindow_Loaded);
                    SourceInitialized -= new EventHandler(AboutWindow_SourceInitialized);
                    string message = string.Format(CultureInfo.InvariantCulture, "{0} ({1}) ({2}) Disposed",
                                                   GetType().Name, ToString(), GetHashCode());
                }
                disposed = true;
            }
        }      

        #endregion // Protected
    }
}
