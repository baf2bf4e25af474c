using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Threading;
using Alrano.Utilities;

namespace Alrano.Updater.Driver
{
  /// <summary>
  /// Runs a driver package's installer when the installed driver of its hardware is missing or older than the
  /// package's .INF.  The check and the installer run on a worker thread, which raises all of the events, so
  /// nothing is raised inside <see cref="AUpdaterAsyncBase.PerformUpdate"/> (PnpDriverManager calls it holding its
  /// lock and waits for the completion).
  /// </summary>
  public class DriverUpdater : AUpdaterAsyncBase
  {
    /// <summary>
    /// The default logger for the class.
    /// </summary>
    private static readonly log4net.ILog Log =
      log4net.LogManager.GetLogger(
        System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

    /// <summary>
    /// The hardware whose driver is compared; null compares every hardware ID of the .INF.
    /// </summary>
    private readonly string _hardwareId;

    public DriverUpdater( string infFilename, string executableFilename, string hardwareId = null )
    {
      InfFilename        = infFilename;
      ExecutableFilename = executableFilename;
      _hardwareId        = hardwareId;
    }

    public string ExecutableFilename { get; }
    public string InfFilename        { get; }

    /// <summary>
    /// Install even when the installed driver is as new as the package's.
    /// </summary>
    public bool   ForceInstall       { get; set; }

    /// <summary>
    /// Whether the installer runs without its wizard.
    /// </summary>
    public bool   InstallSilently    { get; set; } = true;

    protected override bool BeginAsyncUpdate()
    {
      return StartWorker( true );
    }

    protected override bool BeginAsyncUpdateAvailableCheck()
    {
      return StartWorker( false );
    }


    private bool StartWorker( bool install )
    {
      new Thread( () => CheckAndInstall( install ) )
      {
        Name         = $"{nameof( DriverUpdater )} Thread",
        IsBackground = true,
      }.Start();
      return true;
    }


    private void CheckAndInstall( bool install )
    {
      Exception error           = null;
      bool      updateAvailable = false;
      try
      {
        updateAvailable       = ForceInstall || IsInstalledDriverOutdated();
        UpdateAvailableCached = updateAvailable;
      }
      catch ( Exception ex )
      {
        Log?.Error( "Failed to compare the installed driver with the driver package.", ex );
        error = ex;
      }
      OnUpdateAvailableCheckCompleted( this, new UpdateAvailableCheckCompletedEventArgs( updateAvailable, error != null, false ) );

      if ( !install )
      {
        return;
      }
      if ( updateAvailable )
      {
        try
        {
          RunInstaller();
        }
        catch ( Exception ex )
        {
          Log?.Error( "Failed to run the driver installer.", ex );
          error = ex;
        }
      }
      OnUpdateCompleted( this, new UpdateCompletedEventArgs( error, false, null, false ) );
    }


    /// <summary>
    /// True when no installed driver serves the hardware or the newest installed one is older than the .INF's.
    /// </summary>
    private bool IsInstalledDriverOutdated()
    {
      var package = new InfDriverPackageFile( InfFilename );
      IList<string> hardwareIds = ( _hardwareId != null ) ? new[] { _hardwareId } : package.HardwareIds;
      if ( hardwareIds == null )
      {
        return false;
      }
      Version.TryParse( package.Version ?? string.Empty, out Version packageVersion );

      // Win32_PnPSignedDriver holds the driver of each device present: its most specific hardware ID and its
      // device instance ID (hardware ID\instance).
      Version installedVersion = null;
      using ( var searcher = new ManagementObjectSearcher( new SelectQuery( "Win32_PnPSignedDriver" ) ) )
      using ( ManagementObjectCollection drivers = searcher.Get() )
      {
        int count = drivers.Count;
        int index = 0;
        foreach ( ManagementBaseObject driver in drivers )
        {
          OnUpdateAvailableCheckProgressChanged( this, new ProgressChangedEventArgs( ++index * 100 / count, null ) );
          string driverHardwareId = driver.GetPropertyValue( "HardwareID" ) as string;
          string deviceId         = driver.GetPropertyValue( "DeviceID" ) as string ?? string.Empty;
          if ( hardwareIds.Any( id => string.Equals( id, driverHardwareId, StringComparison.OrdinalIgnoreCase ) ||
                                      deviceId.StartsWith( id + "\\", StringComparison.OrdinalIgnoreCase ) ) &&
               Version.TryParse( driver.GetPropertyValue( "DriverVersion" ) as string ?? string.Empty, out Version version ) &&
               ( installedVersion == null || version > installedVersion ) )
          {
            installedVersion = version;
          }
        }
      }
      return installedVersion == null || ( packageVersion != null && installedVersion < packageVersion );
    }


    /// <summary>
    /// Runs the package installer and waits for it: /q without its wizard, /f over an equal or newer driver.  A
    /// user who is not an administrator is asked for one through RunAs.
    /// </summary>
    private void RunInstaller()
    {
      var arguments = new List<string>();
      if ( InstallSilently )
      {
        arguments.Add( "/q" );
      }
      if ( ForceInstall )
      {
        arguments.Add( "/f" );
      }
      var startInfo = new ProcessStartInfo( ExecutableFilename, string.Join( " ", arguments ) )
      {
        UseShellExecute  = true,
        Verb             = OperatingSystemUtilities.IsUserAdministrator() ? string.Empty : "runas",
        WorkingDirectory = Path.GetDirectoryName( ExecutableFilename ) ?? string.Empty,
      };
      Log?.Info( $"Running the driver installer: {ExecutableFilename} {startInfo.Arguments}" );
      using ( Process installer = Process.Start( startInfo ) )
      {
        installer?.WaitForExit();
      }
    }
  }
}
