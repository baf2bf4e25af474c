/*
 * Shows an About dialog bound to itself: the constructor gathers version strings from the
 * deployment, several assemblies and the USB driver INF file into read-only properties, then sets
 * DataContext so the XAML can bind to them and to three commands. Each command is created on first
 * access and cached. Find Devices shows a dialog with detected HID information, Install Driver
 * runs a forced, interactive driver install, and Show EULA goes back to the owning ShellWindow.
 * Dispose releases the template's title bar and unhooks the Loaded and SourceInitialized handlers.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using Alrano.Cantrol.Properties;
using Alrano.Cantrol.StaticHelper;
using Alrano.Controllers;
using Alrano.Core.Model;
using Alrano.TransferManagers.Usb;
using Alrano.Updater.Driver;
using Alrano.Utilities;
using Alrano.WPF;
using Alrano.WPF.Controls;
using Alrano.WPF.Controls.AlranoWindow;
using Alrano.Infrastructure.Controls.AlranoWindow;
using log4net;

namespace Alrano.Cantrol
{
  public partial class AboutWindow : IDisposable
  {
    private ICommand _findDevicesCommand;
    private ICommand _installDriverCommand;
    private readonly ShellWindow _owner;
    private ICommand _showEulaCommand;

    /// <summary>
    /// All values are read once here; the properties have private setters and raise no change
    /// notification, so bindings see only these constructor-time values.
    /// </summary>
    public AboutWindow(ShellWindow owner)
    {
      InitializeComponent();

      Loaded += AboutWindow_Loaded;
      SourceInitialized += AboutWindow_SourceInitialized;

      ConfigurationCreateVersion = owner.CreateVersion;
      // A ClickOnce-deployed copy reports its deployment version, which can differ from the
      // assembly version; a locally run build falls back to the executing assembly's version.
      Version = System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed
                  ? System.Deployment.Application.ApplicationDeployment.CurrentDeployment.CurrentVersion.ToString()
                  : System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
      InfrastructureVersion = System.Reflection.Assembly.GetAssembly(typeof (WindowSizing)).GetName().Version.ToString();
      TransferManagerVersion =
        System.Reflection.Assembly.GetAssembly(typeof (UsbManager)).GetName().Version.ToString();
      WinUsbVersion = System.Reflection.Assembly.GetAssembly(typeof(Alrano.Comm.WinUSB.WinUsbManager)).GetName().Version.ToString();
      // Reading the INF file may throw, for example if the file is missing or cannot be parsed;
      // the error is logged and Driver stays null instead of stopping the dialog from opening.
      try
      {
        var driverPackageFile = new Alrano.Updater.Driver.InfDriverPackageFile(UsbDriverStaticHelper.UsbDriverInfFile);
        Driver = driverPackageFile.Version;
      }
      catch (Exception ex)
      {
        Log?.Error("Failed to retrieve Alrano Driver version number from .inf file.", ex);
      }
      // Setting DataContext to this window is what lets the XAML bind directly to the version
      // properties and commands declared below.
      this.DataContext = this;
      _owner = owner;
    }

    #region Properties

    public static string ApplicationName
    {
      get { return ApplicationData.ApplicationName; }
    }

    public static string CompanyName
    {
      get { return ApplicationData.CompanyName; }
    }

    public static string Copyright
    {
      get { return ApplicationData.Copyright; }
    }

    public string ConfigurationCreateVersion { get; private set; }
    public string Driver { get; private set; }

    public ICommand FindDevicesCommand
    {
      get
      {
#pragma warning disable 168
        // The RelayCommand is built on first access and stored in the backing field, so every
        // binding gets the same instance; the parameter is ignored.
        return _findDevicesCommand ??
               (_findDevicesCommand = new RelayCommand(param => FindConnectedDevicesCommandExecuted()));
#pragma warning restore 168
      }
    }

    public string InfrastructureVersion { get; private set; }

    public ICommand InstallDriverCommand
    {
      get
      {
#pragma warning disable 168
        return _installDriverCommand ??
               (_installDriverCommand = new RelayCommand(param => InstallDriverCommandExecuted()));
#pragma warning restore 168
      }
    }

    public ICommand ShowEulaCommand
    {
      get
      {
#pragma warning disable 168
        // Collapsed is passed here, while App passes Visible when the EULA setting is on at
        // startup, so the owner shows the EULA in two modes.
        return _showEulaCommand ??
               (_showEulaCommand = new RelayCommand(param => _owner.ShowEula(Visibility.Collapsed)));
#pragma warning restore 168
      }
    }

    public string TransferManagerVersion { get; private set; }
    public string Version { get; private set; }
    public string WinUsbVersion { get; private set; }

    #region Auto-Updates

    /// <summary>
    /// Checked on every get rather than cached; on older systems this returns false, so bindings to
    /// it can disable driver installation.
    /// </summary>
    public bool IsDriverInstallationAvailable
    {
      get { return OperatingSystemUtilities.IsWindows7OrGreater(); }
    }

    #endregion

    #endregion

    #region IDisposable Members

    private bool disposed;

    public void Dispose()
    {
      // Dispose of unmanaged resources.
      Dispose(true);

      // Suppress finalization.
      GC.SuppressFinalize(this);
    }

    protected virtual void Dispose(bool disposing)
    {
      // The disposed flag turns a second Dispose call into a no-op, so the title bar is not
      // disposed twice.
      if (!disposed)
        {
        if (disposing)
          {
          // Dispose of any managed objects
          var titleBar = (DialogTitleBar) Template.FindName("DialogTitleBar", this);
          if (titleBar != null)
            titleBar.Dispose();

          // Removing these handlers stops the window from holding references to its own handler
          // methods after disposal.
          Loaded -= AboutWindow_Loaded;
          SourceInitialized -= AboutWindow_SourceInitialized;

          string.Format(CultureInfo.InvariantCulture, "{0} ({1}) Disposed", GetType().Name, GetHashCode());
          }

        // Indicate we've completed disposal.
        disposed = true;
        }
    }

    #endregion

    #region Event Handlers

    private void AboutWindow_Closed(object sender, EventArgs e)
    {
      Close();
      Dispose();
    }

    private void AboutWindow_Loaded(object sender, RoutedEventArgs e)
    {
      WindowState = WindowState.Normal;
    }

    /// <summary>
    /// SourceInitialized fires once the native window handle exists, which WindowSizing needs
    /// before it can adjust the dialog.
    /// </summary>
    private void AboutWindow_SourceInitialized(object sender, EventArgs e)
    {
      WindowSizing.DialogWindowInitialized(this);
    }

    #endregion Event Handlers

    private void FindConnectedDevicesCommandExecuted()
    {
      var vm = new AlranoDialogWindowViewModel();
      var window = new AlranoDialogWindowView(vm, this);
      vm.DefaultButton = 1;
      vm.ButtonOneResult = AlranoDialogWindowResult.OK;
      vm.WindowTitle = ApplicationData.ApplicationName;
      vm.WindowHeader = Strings.ConnectedDevices;
      // An empty or null result shows the localized None text, so the dialog never opens with a
      // blank body.
      var result = UsbManager.DetectAlranoHidInformation();
      vm.WindowText = string.IsNullOrEmpty(result)
                        ? Strings.None
                        : result;
      window.ShowDialog();
    }

    private void InstallDriverCommandExecuted()
    {
      // ForceInstall with InstallSilently false runs the installer interactively even if the
      // driver looks current; PerformUpdate is called on the UI thread, and no event handlers are
      // attached.
      var installer = new DriverUpdater(UsbDriverStaticHelper.UsbDriverInfFile, UsbDriverStaticHelper.UsbDriverPackageExecutable, "USB\\VID_107C&PID_001C&MI_01")
                        {
                          InstallSilently = false,
                          ForceInstall = true
                        };

      installer.PerformUpdate();
    }

    private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
  }
}
