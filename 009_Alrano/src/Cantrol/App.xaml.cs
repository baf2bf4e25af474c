/*
 * Starts the WPF application and keeps the USB driver state and the main window up to date.
 * OnStartup merges the application-type resources, sets up log4net from resource-named config
 * files, registers a last-chance exception logger, registers the .cwc file association when
 * ClickOnce-deployed, and then calls ShowShellWindow. That method opens ShellWindow with any file
 * passed in through ClickOnce activation. On Windows 7 or later it registers a PnP driver manager;
 * on older systems it starts a DriverUpdater. Driver and hardware events arrive through callbacks
 * that use the Dispatcher to update the window, while _mutex guards the manager and updater fields
 * shared with OnExit and the completion handler.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows;
using System.Windows.Threading;
using Alrano.Controllers;
using Alrano.Core.Model;
using Alrano.Logging.Log4Net;
using Alrano.Utilities;
using Alrano.Cantrol.StaticHelper;
using Alrano.Updater;
using Alrano.Updater.Driver;
using log4net;
using Properties = Alrano.Cantrol.Properties;
using Alrano.WPF;
using Alrano.WPF.Controls;
using Alrano.WPF.Controls.AlranoWindow;

namespace Alrano.Cantrol 
{
  public partial class App
  {
    /// <summary>
    /// A relative URI for the resource dictionary that OnStartup merges into the application
    /// resources before it reads any resource keys.
    /// </summary>
    public const string APP_TYPE = "ApplicationTypes/CanTrol.xaml";

    /// <summary>
    /// Each step of the chain is checked in turn, and a missing link returns an empty string, so
    /// ShellWindow always gets a non-null path; empty means no file was passed at activation.
    /// </summary>
    private static string GetDirectOpenFilePath()
    {
      if (AppDomain.CurrentDomain == null)
      {
        return string.Empty;
      }

      if (AppDomain.CurrentDomain.SetupInformation == null)
      {
        return string.Empty;
      }

      if (AppDomain.CurrentDomain.SetupInformation.ActivationArguments == null)
      {
        return string.Empty;
      }

      if (AppDomain.CurrentDomain.SetupInformation.ActivationArguments.ActivationData == null)
      {
        return string.Empty;
      }

      if (AppDomain.CurrentDomain.SetupInformation.ActivationArguments.ActivationData.Length == 0)
      {
        return string.Empty;
      }

      string filePath = string.Empty;
      // Get activation data - if we're not network deployed, this will be the
      // full path of the clickonce manifest. As we used a unique extension
      // we simply get the file path directly from the first item
      filePath = AppDomain.CurrentDomain.SetupInformation.ActivationArguments.ActivationData[0];

      // We have a filename - convert to local path (remove URL prefix)
      // e.g. (LocalPath) file://Server/C$/test/40_review_it.co
      //      (WC) file://Server/C$/test/40_review_it.wc
      //      (WCC) file://Server/C$/test/40_review_it.wcc
      Uri uri = new Uri(filePath);
      filePath = uri.LocalPath;

      // The path is lowercased and must contain the configured extension text somewhere; otherwise
      // it is discarded and an empty string is returned, as for a manifest path.
      if (!filePath.ToLower().Contains(Alrano.Cantrol.Properties.Strings.CantrolFileExtension))
      {
        return string.Empty;
      }

      return filePath;
    }

    protected override void OnStartup(StartupEventArgs e)
    {
      // The application-type dictionary is merged straight after base startup because the logging
      // and icon lookups below read Current.Resources.
      base.OnStartup(e);

      // Load Resources
      Current.Resources.MergedDictionaries.Add(new ResourceDictionary
      {
        Source = new Uri(APP_TYPE, UriKind.RelativeOrAbsolute)
      });

      string loggingConfigLocation = null;

      // Get embedded Log4Net configuration filename.
      if (Current.Resources.Contains("LoggingConfigLocation"))
        {
        loggingConfigLocation = Current.Resources["LoggingConfigLocation"] as string;
        // The embedded config name is resolved under a relative Resources folder, so it depends on
        // the current working directory.
        if (loggingConfigLocation != null)
          loggingConfigLocation = Path.Combine("Resources", loggingConfigLocation);
        }

      string loggingConfigOverride = null;
      // Get Log4Net configuration override filename.
      if (Current.Resources.Contains("LoggingOverrideLocation"))
      {
        loggingConfigOverride = Current.Resources["LoggingOverrideLocation"] as string;
        // The override file is looked up in the user's roaming application data folder, so each
        // user can change logging without touching the install.
        if (loggingConfigOverride != null)
          loggingConfigOverride = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), loggingConfigOverride);
      }

      // A failure here is only written to Trace, because Log cannot be relied on if configuration
      // failed; startup then carries on.
      try
      {
        AlranoLogManager.Initialize(loggingConfigLocation, loggingConfigOverride, true);
        Log?.Info(string.Format("Application started! Version: {0}", ApplicationData.Version));
      }
      catch (Exception ex)
      {
        System.Diagnostics.Trace.WriteLine(string.Format("Failed to configure logging subsystem: {0}", ex.Message));
      }

      // Register unhandled exception handler.
      AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;

      #region ClickOnce File Association Checking

      // The association is registered only for ClickOnce deployments, on every such start, and it
      // needs the executable path, its directory and the icon resource name.
      if (System.Deployment.Application.ApplicationDeployment.IsNetworkDeployed)
      {
        var executablePath = Assembly.GetEntryAssembly()?.Location;
        var directoryName = Path.GetDirectoryName(Assembly.GetEntryAssembly()?.Location);
        string fileAssociationIcon = null;

        if (Current.Resources.Contains("fileAssociationIcon"))
          fileAssociationIcon = Current.Resources["fileAssociationIcon"] as string;
        
        // If any of the three values is missing, no association is attempted and the values are
        // logged so the failing one can be seen.
        if (executablePath != null && fileAssociationIcon != null && directoryName != null)
        {
          try
          {
            FileExtensionAssociator.AssociateClickOnce(".cwc", executablePath, "Alrano CANTROL WC", Path.Combine(directoryName, fileAssociationIcon));
          }
          catch (Exception ex)
          {
            Log?.Error("Failed to write file associations for '.cwc' extension.", ex);
          }
        }
        else
        {
          Log?.Error($"Error attempting to determine executable filename and icon filename.\r\n" +
                         $"Executable: {executablePath}\r\n" +
                         $"Icon: {fileAssociationIcon}");
        }
      }

      #endregion

      ShowShellWindow();
    }

    /// <summary>
    /// Performs all tasks required to show ShellWindow.
    /// </summary>
    public void ShowShellWindow()
    {
      // WaitForConnectedHardware is handed to the window as a callback, so the window decides when
      // to block for PnP initialization.
      _mainWindow = new ShellWindow(GetDirectOpenFilePath(), WaitForConnectedHardware);
      _mainWindow?.Show();

      // Two separate driver paths: Windows 7 or later registers a PnP manager that reports
      // hardware changes and supplies updaters per device, while older systems run a single
      // DriverUpdater check at once.
      if (OperatingSystemUtilities.IsWindows7OrGreater())
        {
        // Both fields are written under _mutex because OnDriverUpdateCompleted and OnExit dispose
        // them, possibly from other threads.
        lock(_mutex)
          {
          _driverManager = new PnpDriverManager(OnPnpHardwareChanged);

          try
            {
            _driverManager.AddInstallationRegistration(new DriverInstallData(UsbDriverStaticHelper.UsbDriverInfFile, UsbDriverStaticHelper.UsbDriverPackageExecutable));
            }
          catch (Exception ex)
            {
            Log?.Error("Failed to register for device driver detection.", ex);
            }
          }
        }
      else
        {
        lock(_mutex)
          {
          // The updater's three events feed the status bar; OnDriverUpdateCompleted later disposes
          // it and sets the field to null.
          _driverUpdater = new DriverUpdater(UsbDriverStaticHelper.UsbDriverInfFile, UsbDriverStaticHelper.UsbDriverPackageExecutable, "USB\\VID_107C&PID_001C&MI_01");
          _driverUpdater.InstallSilently = false;
          _driverUpdater.UpdateAvailableCheckCompleted += OnDriverUpdateAvailableCheckCompleted;
          _driverUpdater.UpdateAvailableCheckProgressChanged += OnDriverUpdateAvailableCheckProgressChanged;
          _driverUpdater.UpdateCompleted += OnDriverUpdateCompleted;
          _driverUpdater.PerformUpdate();
          }
        }

      // This runs after the driver setup, so the EULA is shown over a window that is already
      // visible.
      if (Alrano.Cantrol.Properties.Settings.Default.ShowEula)
      {
        _mainWindow?.ShowEula(Visibility.Visible);
      }
    }

    /// <summary>
    /// Returns false without waiting when _driverManager is null, as on the pre-Windows 7 branch;
    /// only after a successful wait are the devices already connected checked, with initializing
    /// left at its default of true.
    /// </summary>
    private bool WaitForConnectedHardware(TimeSpan timeout)
    {
      var result = _driverManager?.WaitForInitialization(timeout) ?? false;
      if (result)
        CheckConnectedDevices(_driverManager?.ConnectedDevices);
      return result;
    }

    // ReSharper disable once InconsistentNaming
    private void OnPnpHardwareChanged(object sender, HardwareChangedEventArgs e)
    {
      if (e == null)
        return;

      // initializing is false here, so the window can tell a device that arrives later from one
      // found at startup.
      CheckConnectedDevices(e.HardwareIds, false);

      if (e.Updater == null)
        return;

      // Handlers are added when a device connects and removed when it disconnects, so the same
      // updater does not collect duplicate subscriptions that would repeat status updates.
      if (e.Connected)
        {
        Dispatcher?.Invoke(new Action(() => { _mainWindow?.DeviceConnected(); }));

        e.Updater.UpdateAvailableCheckCompleted += OnDriverUpdateAvailableCheckCompleted;
        e.Updater.UpdateAvailableCheckProgressChanged += OnDriverUpdateAvailableCheckProgressChanged;
        e.Updater.UpdateCompleted += OnDriverUpdateCompleted;
        }
      else
        {
        Dispatcher?.Invoke(new Action(() => { _mainWindow?.DeviceConnected(); }));

        e.Updater.UpdateAvailableCheckCompleted -= OnDriverUpdateAvailableCheckCompleted;
        e.Updater.UpdateAvailableCheckProgressChanged -= OnDriverUpdateAvailableCheckProgressChanged;
        e.Updater.UpdateCompleted -= OnDriverUpdateCompleted;
        }
    }

    /// <summary>
    /// Hardware IDs are matched against the third item of each valid USB product entry; the scan
    /// stops at the first match, so at most one DeviceConnected call is posted per invocation.
    /// </summary>
    private void CheckConnectedDevices(IEnumerable<string> hardwareIds, bool initializing = true)
    {
      if (hardwareIds == null)
        return;

      // A null collection, or an item whose third value is null, gives a null entry or list; both
      // cases are skipped below.
      var deviceIds = CantrolController.ValidUsbProductIdCollection?.Select(v => v?.Item3).ToList();

      if (deviceIds == null)
        return;

      foreach (var hardwareId in hardwareIds)
        {
        if (hardwareId == null)
          continue;

        var found = false;
        foreach (var deviceId in deviceIds)
          {
          if (deviceId == null)
            continue;

          // The value is formatted as at least two uppercase hex digits, for example 28 becomes
          // 1C, and is matched as a substring, so any ID containing 1C counts.
          if (hardwareId.Contains(deviceId.Value.ToString("X2")))
            {
            found = true;
            // BeginInvoke queues the update without waiting, so this can run from a PnP callback
            // thread without blocking on the UI thread.
            Dispatcher?.BeginInvoke(new Action(() => { _mainWindow?.DeviceConnected(initializing); }));
            break;
            }
          }
        if (found)
          break;
        }
    }

    private void OnDriverUpdateAvailableCheckProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
    {
      // A null argument reports 0 percent rather than skipping the status update.
      int percentage = 0;
      if (e != null)
        percentage = e.ProgressPercentage;

      Dispatcher?.Invoke(new Action(() => 
        {
        _mainWindow?.UpdateStatusBar("Searching for installed drivers...", percentage);
        }));
    }

    private void OnDriverUpdateCompleted(object sender, UpdateCompletedEventArgs e)
    {
      // The status bar is cleared only when the preceding check launched an install; otherwise the
      // earlier success text is left in place.
      if (_driverInstalled)
        {
        Dispatcher?.Invoke(new Action(() =>
          {
          _mainWindow?.UpdateStatusBar(string.Empty);
          }));
        }

      // Disposing under _mutex keeps this from racing OnExit; on the PnP path _driverUpdater is
      // null and the call does nothing.
      lock(_mutex)
        {
        _driverUpdater?.Dispose();
        _driverUpdater = null;
        }
    }

    // ReSharper disable once InconsistentNaming
    private void OnDriverUpdateAvailableCheckCompleted(object sender, UpdateAvailableCheckCompletedEventArgs e)
    {
      // _driverInstalled is reset before the UI work so each check starts from false.
      if (e == null)
        return;

      _driverInstalled = false;
      
      // Invoke runs the block synchronously on the UI thread, so any warning dialog is closed
      // before this handler returns to the updater.
      Dispatcher?.Invoke(new Action(() =>
        {
        if (e.Cancelled)
          {
          _mainWindow?.UpdateStatusBar(string.Empty);
          return;
          }
      
        if (e.UpdateAvailable)
          {
          // Only pre-Windows 7 users without admin rights see this warning ahead of the RunAs
          // prompt; the install still goes ahead either way.
          if (!OperatingSystemUtilities.IsWindows7OrGreater() && !OperatingSystemUtilities.IsUserAdministrator())
            {
            var vm = new AlranoDialogWindowViewModel();
            var window = new AlranoDialogWindowView(vm);
            vm.DefaultButton = 1;
            vm.ImageSource = new Uri("pack://application:,,,/Images/warningIcon.png", UriKind.Absolute);
            vm.ButtonOneResult = AlranoDialogWindowResult.OK;
            vm.WindowTitle = "Administrative Privileges Required";
            vm.WindowHeader = "Insufficient Permissions";
            vm.WindowText = "We have detected that hardware drivers must be installed. In order to install these drivers a user with administrative privileges must run the installer. Please provide administrative credentials in the following \"RunAs\" dialog.";
            window.ShowDialog();
            }
          // Setting this makes OnDriverUpdateCompleted clear the launch message once the install
          // finishes.
          _driverInstalled = true;
          _mainWindow?.UpdateStatusBar("Launching driver installation...");
          return;
          }
      
        _mainWindow?.UpdateStatusBar("Driver found successfully!");
        }));
    }

    protected override void OnExit(ExitEventArgs e)
    {
      base.OnExit(e);
      Log?.Info("Application exited!");
      // The driver objects are disposed under the same lock used when they are created and
      // released elsewhere.
      lock(_mutex)
        {
        _driverManager?.Dispose();
        _driverUpdater?.Dispose();
        }

      // The log manager is disposed last, after the exit message and driver cleanup.
      AlranoLogManager.Dispose();
    }

    /// <summary>
    /// Builds one fatal log entry with the type, message and stack trace of the exception and of
    /// each inner exception; empty messages or traces show as [Unknown].
    /// </summary>
    private void OnUnhandledException(object sender, UnhandledExceptionEventArgs eventArgs)
    {
      var message = new StringBuilder();
      message.AppendLine("Application terminated due to the following unhandled exception: ");
      var ex = eventArgs?.ExceptionObject as Exception;
      if (ex != null)
      {
        message.AppendFormat("Exception: {0}{1}Message: {2}{1}Stack Trace: {1}{3}",
                             ex.GetType(),
                             Environment.NewLine,
                             !string.IsNullOrEmpty(ex.Message) ? ex.Message : "[Unknown]",
                             !string.IsNullOrEmpty(ex.StackTrace) ? ex.StackTrace : "[Unknown]");

        Exception innerEx;
        // Walks the InnerException chain until it ends, so nested causes all appear in order after
        // the outer exception.
        while ((innerEx = ex.InnerException) != null)
          {
          message.AppendFormat("{1}{1}Inner Exception: {0}{1}Message: {2}{1}Stack Trace: {1}{3}",
                               innerEx.GetType(),
                               Environment.NewLine,
                               !string.IsNullOrEmpty(innerEx.Message) ? innerEx.Message : "[Unknown]",
                               !string.IsNullOrEmpty(innerEx.StackTrace) ? innerEx.StackTrace : "[Unknown]");
          ex = innerEx;
          }
      }
      Log?.Fatal(message);
      // Shutdown closes the log4net appenders so the fatal entry is written before the process
      // ends.
      LogManager.Shutdown();
    }

    private ShellWindow _mainWindow;

    private PnpDriverManager _driverManager;
    private DriverUpdater _driverUpdater;
    private bool _driverInstalled;
    /// <summary>
    /// The lock object for the driver manager and updater fields.
    /// </summary>
    private object _mutex = new object();
    #region Logging

    private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

    #endregion

  }
}
