using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using System.Threading;
using Alrano.Logging.Log4Net;
using Alrano.Utilities.ExtensionMethods;
using Alrano.WPF;

namespace Alrano.Updater.Driver
{
  /// <summary>
  /// Watches WMI for Plug and Play arrivals and removals, and runs the installers for registered
  /// hardware one at a time on a background thread.
  /// </summary>
  public class PnpDriverManager : IDisposable
  {
    /// <summary>
    /// The default logger for the class.
    /// </summary>
    private static readonly log4net.ILog Log =
      log4net.LogManager.GetLogger(
        System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

    #region Member Variables.

    // Locker which should always be used before accessing any shared resources.  The lock locker also prevents the
    // retreival/possible removal and clearing of update managers.
    private readonly object                  _mutex                               = new object();
    /// <summary>
    /// Set once the updater thread has taken the baseline snapshot of connected hardware.
    /// WaitForInitialization waits on it.
    /// </summary>
    private readonly ManualResetEventSlim    _baselineConnectedHardwareSignal     = new ManualResetEventSlim();
    private          ManagementEventWatcher  _connectedWatcher                    = null;
    /// <summary>
    /// Replaced by the baseline snapshot on the updater thread. It is null if that query failed,
    /// and after disposal.
    /// </summary>
    private          HashSet<string>         _connectedDevices                    = new HashSet<string>();
    private          LinkedList<DriverUpdater> _currentInstallations              = new LinkedList<DriverUpdater>();
    private          DriverUpdater             _currentlyRunningUpdater           = null;
    private          ManagementEventWatcher  _disconnectedWatcher                 = null;
    /// <summary>
    /// Null until Dispose runs. Code tests HasValue, not the value.
    /// </summary>
    private          bool?                   _isDisposed                          = null;
    /// <summary>
    /// Starts set so the updater thread's first Wait returns at once and it checks the queue.
    /// </summary>
    private          ManualResetEventSlim    _mainUpdaterThreadSignal             = new ManualResetEventSlim( true );
    private          Thread                  _updaterThread                       = null;
    private          Dictionary<string, DriverInstallData> _registeredInstallations = 
      new Dictionary<string, DriverInstallData>();
    #endregion  Member Variables.

    #region Constructors and Destructors.

    /// <summary>
    /// Construct a new Pnp driver manager with the default polling interval.
    /// </summary>
    public PnpDriverManager()
      : this( null, TimeSpan.FromSeconds( 5 ) )
    { }


    /// <summary>
    /// Construct a new Pnp driver manager with a specified polling interval.
    /// </summary>
    /// <param name="pollingInterval">
    /// The time between polling for newly connected and disconnected hardware.
    /// </param>
    public PnpDriverManager( TimeSpan pollingInterval )
      : this( null, pollingInterval )
    { }


    /// <summary>
    /// Construct a new pnp driver manager which will automatically run an event callback when the constructor is
    /// finished.
    /// </summary>
    /// <param name="subscription">
    /// The event that the hardware has changed if listening to the event is desired.
    /// </param>
    public PnpDriverManager( PnpHardwareChangedHandler subscription )
      : this( subscription, TimeSpan.FromSeconds( 5 ) )
    { }


    /// <summary>
    /// Construct a new pnp driver manager which will automatically run an event callback when the constructor is
    /// finished.
    /// </summary>
    /// <param name="subscription">
    /// The event that the hardware has changed if listening to the event is desired.
    /// </param>
    /// <param name="pollingInterval">
    /// The time between polling for newly connected and disconnected hardware.
    /// </param>
    public PnpDriverManager( PnpHardwareChangedHandler subscription, TimeSpan pollingInterval )
    {
      // Subscribed before the watchers start so the handler sees the first event. A null
      // subscription adds nothing.
      PnpHardwareChanged += subscription;

      // Start the connected/disconnected listeners.
      try
      {
         // WMI polls for new Win32_PnPEntity instances once per polling interval.
         _connectedWatcher   = new ManagementEventWatcher( new WqlEventQuery(
                                                "__InstanceCreationEvent", pollingInterval, _CLASSNAME_QUERY ) );
         _connectedWatcher.EventArrived += OnConnectedWatcherEventArrived;
         _connectedWatcher.Start();

         _disconnectedWatcher = new ManagementEventWatcher( new WqlEventQuery(
                                                "__InstanceDeletionEvent", pollingInterval, _CLASSNAME_QUERY ) );
         _disconnectedWatcher.EventArrived += OnDisconnectedWatcherEventArrived;
         _disconnectedWatcher.Start();
      }
      catch ( Exception ex )
      {
        Log?.Error( "Unexpected exception when attempting to create connected/disconnected listeners.", ex );
        try
        {
          if ( _connectedWatcher != null )
          {
            _connectedWatcher.EventArrived -= OnConnectedWatcherEventArrived;
            _connectedWatcher.Dispose();
          }
        }
        catch ( Exception ex3 )
        {
          Log?.Error( "Unexpected exception when attempting to dispose connected listener.", ex3 );
        }
        try
        {
          if ( _disconnectedWatcher != null )
          {
            _disconnectedWatcher.EventArrived -= OnDisconnectedWatcherEventArrived;
            _disconnectedWatcher.Dispose();
          }
        }
        catch ( Exception ex3 )
        {
          Log?.Error( "Unexpected exception when attempting to dispose connected listener.", ex3 );
        }

        // After a failure both watchers are null. Registration and the updater thread then treat
        // all registered hardware as connected.
        _connectedWatcher    = null;
        _disconnectedWatcher = null;
      }

      // A background thread, so it does not keep the process alive.
      _updaterThread = new Thread( new ThreadStart( UpdaterThreadMain ) )
      {
        Name = $"{nameof( PnpDriverManager )} Driver Updating Thread",
        IsBackground = true,
      };
      _updaterThread.Start();
    }

    ~PnpDriverManager()
    {
      Dispose( false );
    }

    #endregion  Constructors and Destructors.

    #region Events.


    /// <summary>
    /// Raised on WMI watcher threads and on the updater thread. The updater argument is null when
    /// no new installer was queued.
    /// </summary>
    public event PnpHardwareChangedHandler PnpHardwareChanged;

    #endregion  Events.

    #region Public Methods.

    /// <summary>
    /// Gets all of the devices which are currently connected
    /// </summary>
    public IEnumerable<string> ConnectedDevices
    {
      get
      {
        lock ( _mutex )
        {
          // Returns a copy so callers can enumerate without the lock. It is null after disposal or
          // if the baseline query failed.
          return _connectedDevices?.ToList();
        }
      }
    }


    /// <summary>
    /// Fetch all of the connected devices which are visible to the currently running session.  This returns them
    /// by hardware id mapped to all of the meta data of that device which could include things such as the description
    /// and manufacturer.
    /// </summary>
    /// <returns>
    /// A dictionary where the key is the hardware id and the value is all of the meta data about that hardware.
    /// </returns>
    public static IDictionary<string, ManagementBaseObject> GetConnectedDevices()
    {
      var connectedDevices = new Dictionary<string, ManagementBaseObject>();
      try
      {
        // Each device is stored under every one of its hardware IDs. An ID shared by several
        // devices keeps the last one found.
        var devicesSearcher = new ManagementObjectSearcher( new SelectQuery( "Win32_PnPEntity" ) );
        foreach ( ManagementBaseObject device in devicesSearcher.Get() )
        {
          string[] hardwareIds = null;
          try
          {
            hardwareIds = device?.GetPropertyValue( _PER_DEVICE_HARDWARE_ID ) as string[];
            if ( hardwareIds == null )
            {
              // Devices without a HardwareID array are skipped. If reading it throws, hardwareIds
              // stays null and the device is also skipped.
              continue;
            }
          }
          catch ( Exception ex2 )
          {
            Log?.Error( "Unexpected exception encountered when attempting to query devices for 'HardwareId'", ex2 );
          }
          if ( hardwareIds is object )
          {
            foreach ( string id in hardwareIds )
            {
              connectedDevices[ id ] = device;
            }
          }
        }
      }
      catch ( Exception ex )
      {
        Log?.Error( $"Unexpected exception encountered when attempting to query all connected devices.", ex );
        // Returns null, not an empty dictionary, when the query itself fails, so callers can tell
        // failure from "no devices".
        return null;
      }
      return connectedDevices;
    }


    /// <summary>
    /// Adds a single Hardware ID to installation registration. 
    /// </summary>
    /// <param name="hardwareId">
    /// The identifier of the hardware to register.
    /// </param>
    /// <param name="driverInstallData">
    /// All of the information required to install the driver for the hardware.
    /// </param>
    public bool AddInstallationRegistration( string hardwareId, DriverInstallData driverInstallData )
    {
      if ( string.IsNullOrWhiteSpace( hardwareId ) || string.IsNullOrWhiteSpace( driverInstallData?.ExecutableFilename ) )
      {
        return false;
      }
      bool notifyOfHardware;
      lock ( _mutex )
      {
        // This class has been disposed.
        if ( _registeredInstallations == null )
        {
          return false;
        }
        // Stores a clone rather than the caller's instance. An existing registration for the same
        // ID is replaced.
        _registeredInstallations[ hardwareId ] = driverInstallData.Clone();
        
        // If all of the watchers and data caches weren't populated then this may not be populated so we check to see
        // if any of the hardware associated with the given driver path is currently connected.
        notifyOfHardware = _connectedWatcher == null  ||
                           _disconnectedWatcher == null ||
                           _connectedDevices == null ||
                           _connectedDevices.Contains( hardwareId );
      }
      if ( notifyOfHardware )
      {
        QueueUpdateAndNotify( new[] { hardwareId }, driverInstallData, null );
      }
      return true;
    }


    /// <summary>
    /// Register some installation data as being tied to the hardware whose drivers are provided.
    /// </summary>
    /// <param name="driverInstallData">
    /// All of the information required to update drivers.  This includes the path to the .INF file containing the
    /// hardware IDs of hardware that this driver is meant to install for and the path to the executable.  When a new
    /// hardware ID in the INF is connected to the computer then the updater is run if one doesn't exist that 
    /// contains the same path specified.
    /// </param>
    /// <returns>
    /// True if the driver was successfully registered and false otherwise.
    /// </returns>
    public bool AddInstallationRegistration( DriverInstallData driverInstallData )
    {
      if ( string.IsNullOrWhiteSpace( driverInstallData?.InfFilename ) || 
           string.IsNullOrWhiteSpace( driverInstallData.ExecutableFilename ) )
      {
        return false;
      }
      var driverPackage = new InfDriverPackageFile( driverInstallData.InfFilename );
      // An INF with no hardware IDs cannot be registered.
      if ( driverPackage.HardwareIds == null )
      {
        return false;
      }

      IList<string> currentlyConnectedHardwareIds = new List<string>();
      lock ( _mutex )
      {
        // This class has been disposed.
        if ( _registeredInstallations == null )
        {
          return false;
        }

        foreach ( string hardwareId in driverPackage.HardwareIds )
        {
          _registeredInstallations[ hardwareId ] = driverInstallData.Clone();
        }

        // If all of the watchers and data caches weren't populated then this may not be populated so we check to see
        // if any of the hardware associated with the given driver path is currently connected.
        if ( _connectedDevices != null )
        {
          // Only IDs in both the INF and the connected set are queued here. Later connections
          // arrive through the watcher.
          currentlyConnectedHardwareIds = _connectedDevices.Intersect( driverPackage.HardwareIds ).ToList();
        }
      }

      // If all of the watchers and data caches weren't populated then notify that some hardware is connected and
      // we think that it is installed because we aren't sure.  Make sure to take into account any currently
      // connected hardware that may have been missed before events were being received.
      if ( _connectedWatcher == null || _disconnectedWatcher == null || _connectedDevices == null )
      {
        // Without watchers or a baseline, every hardware ID in the INF is queued.
        QueueUpdateAndNotify( driverPackage.HardwareIds.ToList(), driverInstallData, null );
        return true;
      }
      
      // Assume any hardware currently installed is already installed.
      if( currentlyConnectedHardwareIds.Any() )
      {
        QueueUpdateAndNotify( currentlyConnectedHardwareIds, driverInstallData, null );
      }
      return true;
    }

    /// <inheritdoc />
    public void Dispose()
    {
      Dispose( true );
      GC.SuppressFinalize( this );
    }


    /// <summary>
    /// Remove the installation registration for a given hardware id..
    /// </summary>
    /// <param name="hardwareId">
    /// The identifier of the registration to remove.
    /// </param>
    public void RemoveInstallationRegistration( string hardwareId )
    {
      if ( string.IsNullOrWhiteSpace( hardwareId ) )
      {
        return;
      }
      lock ( _mutex )
      {
        // This class has been disposed.
        if ( _registeredInstallations == null )
        {
          return;
        }

        _registeredInstallations.Remove( hardwareId );
      }
    }
    

    public bool WaitForInitialization( TimeSpan timeout )
    {
      // Returns true once the baseline is known, and false if the timeout passes first.
      return _baselineConnectedHardwareSignal?.Wait( timeout ) ?? false;
    }

    #endregion  Public Methods.

    // Standard dispose pattern, thus the virtual functions and bool.
    protected virtual void Dispose( bool disposing )
    {
      // Any value, true or false, marks the object as disposed, because the updater thread tests
      // only HasValue. A finalizer run therefore stops the loop too.
      _isDisposed = disposing;

      // Start clean up from the bottom up.  Since we start the updater thread last we have to clean it up first so it
      // doesn't pick something up while we are trying to dispose everything else and throw an exception.
      Thread threadPointer = _updaterThread;
      ManualResetEventSlim signalPointer;
      if ( threadPointer != null )
      {
        try
        {
          signalPointer = _mainUpdaterThreadSignal;
          // Wake the updater thread so it sees _isDisposed and returns. It is joined before taking
          // _mutex because the thread takes that lock itself.
          signalPointer?.Set();
          // Wait 30 seconds for a normal exit, then abort and allow a further 5 seconds.
          if ( !threadPointer.Join( 30000 ) && threadPointer.IsAlive )
          {
            threadPointer.Abort();
            threadPointer.Join( 5000 );
          }
        }
        catch ( Exception ex )
        {
          Log?.Error( "Error trying to dispose of updater thread.", ex, true );
        }
      }

      // Acquire the lock so that everything else is also separated from the updater thread earlier in this function.
      // Do all of this within the lock so that no other requests can attempt to access this data while we are clearing
      // it all out.
      lock ( _mutex )
      {
        // Only do managed deallocation of objects if we are manually disposing, not from the finalizer.
        if ( disposing )
        {
          // Stop all of the management object watchers.
          if ( _connectedWatcher != null )
          {
            _connectedWatcher.EventArrived -= OnConnectedWatcherEventArrived;
            _connectedWatcher.Stop();
            _connectedWatcher.Dispose();
          }
          if ( _disconnectedWatcher != null )
          {
            _disconnectedWatcher.EventArrived -= OnDisconnectedWatcherEventArrived;
            _disconnectedWatcher.Stop();
            _disconnectedWatcher.Dispose();
          }

          // Clear out the currently running updater if there is one.
          if ( _currentInstallations != null )
          {
            foreach ( DriverUpdater updater in _currentInstallations )
            {
              updater?.Dispose();
            }
            _currentInstallations.Clear();
          }

          _registeredInstallations?.Clear();
          _connectedDevices?.Clear();
          // Disposed only after the updater thread has been stopped above, since that thread waits
          // on this signal.
          _mainUpdaterThreadSignal?.Dispose();
        }

        // Every other member reads a null field as "disposed" and returns early, so these are
        // cleared even when called from the finalizer.
        _mainUpdaterThreadSignal     = null;
        _updaterThread               = null;
        _connectedWatcher            = null;
        _disconnectedWatcher         = null;
        _currentInstallations        = null;
        _registeredInstallations     = null;
        _connectedDevices            = null;
      }
    }


    private static string[] GetHardwareIdsFromEvent( ManagementBaseObject managementEvent )
    {
      return ( managementEvent?.GetPropertyValue( "TargetInstance" ) as ManagementBaseObject )
            ?.GetPropertyValue( _PER_DEVICE_HARDWARE_ID ) as string[];
    }

    #region Event handlers.

    /// <summary>
    /// Event handler called when a Pnp event is when new hardware is connected.
    /// </summary>
    private void OnConnectedWatcherEventArrived( object sender, EventArrivedEventArgs e )
    {
      if ( e is null )
      {
        return;
      }

      // Fetch the list of Hardware IDs for the new connected hardware.
      string[] connectedHardwareIds = GetHardwareIdsFromEvent( e.NewEvent );
      if ( connectedHardwareIds == null )
      {
        return;
      }

      // Check to see if the device that is connected is one that we don't already have installed and that we have a
      // configuration setup for in the registered installations list.
      var matchedHardware = new List<string>();
      DriverInstallData installInfo = null;
      lock ( _mutex )
      {
        // Make sure that we don't have any of these connected already and that the device we ar registered for
        // should be installed.
        _connectedDevices?.AddRange( connectedHardwareIds );

        // This class has been disposed.
        if ( _registeredInstallations is null )
        {
          return;
        }

        foreach ( string hardwareId in connectedHardwareIds )
        {
          // Null IDs inside the event's array are skipped.
          if ( hardwareId != null &&
               _registeredInstallations.TryGetValue( hardwareId, out installInfo ) )
          {
            matchedHardware.Add( hardwareId );
          }
        }
      }
      if ( matchedHardware.Any() )
      {
        // All matched IDs are queued with the install data of the last ID that matched.
        QueueUpdateAndNotify( matchedHardware, installInfo, e.NewEvent );
      }
      else
      {
        // Unregistered hardware still raises the event, with no updater.
        PnpHardwareChanged?.Invoke( this, new HardwareChangedEventArgs( connectedHardwareIds, true, e.NewEvent, null ) );
      }

    }


    /// <summary>
    /// Event handler called when a Pnp event is for disconnecting new hardware.
    /// </summary>
    private void OnDisconnectedWatcherEventArrived( object sender, EventArrivedEventArgs e )
    {
      if ( e is null )
      {
        return;
      }

      // Fetch the list of Hardware IDs for the disconnected hardware.
      string[] disconnectedHardwareIds = GetHardwareIdsFromEvent( e.NewEvent );
      if ( disconnectedHardwareIds == null )
      {
        return;
      }

      // Remove all of the hardware ids from the connected device watch list.
      lock ( _mutex )
      {
        if ( _connectedDevices != null )
        {
          foreach ( string disconnectedHardwareIdEntry in disconnectedHardwareIds )
          {
            // Queued or running updaters are left alone when their hardware is removed.
            _connectedDevices.Remove( disconnectedHardwareIdEntry );
          }
        }
      }

      // Notify that hardware has changed since a device was disconnected.
      PnpHardwareChanged?.Invoke( this, new HardwareChangedEventArgs( disconnectedHardwareIds, false, e.NewEvent ) );
    }


    /// <summary>
    /// Event handler for when an automatic updater run has completed for a specific driver update.
    /// </summary>
    private void OnUpdateCompleted( object sender, UpdateCompletedEventArgs e )
    {
      // Remove the updater from the list of updaters.
      DriverUpdater completedUpdater;
      lock( _mutex )
      {
        if ( _currentInstallations is null )
        {
          return;
        }

        // The completed updater is found by matching the field set by the updater thread, not by
        // the sender, so only the updater started last is removed here.
        completedUpdater = _currentInstallations.FirstOrDefault( u => u != null && u.Equals( _currentlyRunningUpdater ) );
        if ( completedUpdater != null )
        {
          _currentInstallations.Remove( completedUpdater );
        }
        else
        {
          Log?.Error( $"Received update completed event but it was not in " +
                      $"the {nameof( _currentInstallations )} collection." );
        }
        // Clearing this lets the updater thread start the next queued updater once the signal
        // below wakes it.
        _currentlyRunningUpdater = null;

        // May have hit this during the removal of the update manager we had running.
        _mainUpdaterThreadSignal?.Set();
      }

      // If this object doesn't have the currently running updater flag reset and we think that we are done updating for now,
      // manual dispose to make sure that this object doesn't hang around since no further hardware is using it.
      completedUpdater?.Dispose();
    }

    #endregion  Event handlers.



    /// <summary>
    /// Internal notification system used to configure and notify that the hardware has changed so it can be
    /// aggregated.
    /// </summary>
    /// <param name="hardwareIds">
    /// All of the hardware IDs that need to be configured or updated.
    /// </param>
    /// <param name="driverInstallData">
    /// All of the information required to install the driver for the hardware.
    /// </param>
    /// <param name="managementObject">
    /// The optional meta data supplied generically by the system for details and debugging.
    /// </param>
    private void QueueUpdateAndNotify( IList<string>   hardwareIds,
                                       DriverInstallData driverInstallData,
                                       ManagementBaseObject managementObject )
    {
      // Without an executable there is nothing to run, so no event is raised either.
      if ( hardwareIds == null || string.IsNullOrWhiteSpace( driverInstallData?.ExecutableFilename ) )
      {
        return;
      }

      bool notifyOfHardware = false;
      lock ( _mutex )
      {
        if ( _currentInstallations != null &&
             _currentInstallations.FirstOrDefault( u => u != null &&
                                                        u.ExecutableFilename.Contains( driverInstallData.ExecutableFilename ) ) 
             is null )
        {
          var updater = new DriverUpdater( driverInstallData.InfFilename,
                                           driverInstallData.ExecutableFilename )
          {
            InstallSilently = driverInstallData.InstallSilently
          };
          updater.UpdateCompleted += OnUpdateCompleted;
          // Listeners of this event run while _mutex is held, before the updater is queued.
          PnpHardwareChanged?.Invoke( this, new HardwareChangedEventArgs( hardwareIds, true, managementObject, updater ) );
          // Appended to the end, so installers run one at a time in the order they were queued.
          _currentInstallations.AddLast( updater );
          // Wake the updater thread to check the queue.
          _mainUpdaterThreadSignal?.Set();
        }
        // This updater is already in the updaters list and will be run when appropriate, notify of the hardware
        // change though so the application can react.
        else
        {
          notifyOfHardware = true;
        }
      }
      
      if( notifyOfHardware )
      {
        // Raised outside the lock for hardware whose installer is already queued.
        PnpHardwareChanged?.Invoke( this, new HardwareChangedEventArgs( hardwareIds, true, managementObject, null ) );
      }
    }


    /// <summary>
    /// The thread main which loops executing updaters for a driver.
    /// </summary>
    private void UpdaterThreadMain()
    {
      // Fetch all of the currently connected hardware so we don't have to wait for an event to do driver updates
      // for already connected hardware.
      IDictionary<string, ManagementBaseObject> currentlyConnectedHardware = GetConnectedDevices();
      var registeredDevices = new List<KeyValuePair<string, DriverInstallData>>();

      // Perform initialization with all of the data we need but in a locked context.
      lock( _mutex )
      {
        // Disposal may already have started before this thread ran.
        if ( _isDisposed.HasValue )
        {
          return;
        }

        // A failed query leaves this null, which makes every registration be treated as connected.
        _connectedDevices = ( currentlyConnectedHardware != null )
                          ? new HashSet<string>( currentlyConnectedHardware.Keys )
                          : null;

        if ( _registeredInstallations != null )
        {
          // Without both watchers or the baseline there is no way to tell what is connected, so
          // every registration is queued.
          registeredDevices.AddRange( _registeredInstallations.Where(
            registration => _connectedWatcher    == null    ||
                            _disconnectedWatcher == null    ||
                            _connectedDevices    == null    ||
                            _connectedDevices.Contains( registration.Key ) ) );
        }
      }

      // Notify that the baseline connected hardware is available to everyone who wants to know about it.
      _baselineConnectedHardwareSignal?.Set();

      // Now go through everything we want to automatically update and add them to the installers.
      foreach ( KeyValuePair<string, DriverInstallData> registration in registeredDevices )
      {
        // Queued outside the lock. QueueUpdateAndNotify takes _mutex itself and skips executables
        // already queued.
        QueueUpdateAndNotify( new[] { registration.Key }, registration.Value, null );
      }

      // Just go until we are being disposed.
      while ( !_isDisposed.HasValue )
      {
        // The updater manager manages to take care of the proper flags for signalling in the OnUpdateCompleted.
        _mainUpdaterThreadSignal?.Wait();

        // Since the main thread signal will set in the dispose as well we will want this check to make sure we break
        // from this loop and don't get into a race condition where we need to acquire the lock but can't. Could have
        // just created a ReaderWriterLockSlim, but this isn't done for most of the classes so why do it here?
        if ( _isDisposed.HasValue )
        {
          return;
        }

        lock ( _mutex )
        {
          // Don't do anything if we already have an updater running or don't have any to run.
          if ( _currentlyRunningUpdater != null || 
               _currentInstallations == null    || 
               _currentInstallations.Count == 0 )
          {
            // Reset so the next Wait blocks until a new updater is queued or an update completes.
            _mainUpdaterThreadSignal?.Reset();
            continue;
          }

          // Assume that the _currentInstallation cannot be set to null on another thread since all modifications are
          // done within the lock and we have just checked if it was null within that lock.
          _currentlyRunningUpdater = _currentInstallations?.First?.Value;
          if ( _currentlyRunningUpdater == null )
          {
            // Shouldn't happen with above checks, but just in case.
            continue;
          }

          // The event handler installed when each driver updater is constructed will take care of moving this object
          // from the _currentInstallations list to avoid updating the same driver needlessly.
          _currentlyRunningUpdater?.PerformUpdate();

          // Go ahead and reset since when the installation has finished the OnUpdateCompleted event will take care of
          // raising this signal when it's appropriate.
          _mainUpdaterThreadSignal?.Reset();
        }

      }
    }


    #region Constants.

    // Per Device Meta Data Keys.
    private const string _PER_DEVICE_HARDWARE_ID = "HardwareID";

    // The Windows Management Instrumentation (WMI) condition used to watch for PNP device instances.
    private const string _CLASSNAME_QUERY = "TargetInstance isa \"Win32_PnPEntity\"";

    #endregion  Constants.
  }
}
