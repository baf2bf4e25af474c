using System;
using System.Collections.Generic;
using System.Management;

namespace Alrano.Updater.Driver
{
  /// <summary>
  /// Hardware that was connected or disconnected, with the driver updater queued for it, if any.
  /// </summary>
  public class HardwareChangedEventArgs : EventArgs
  {
    public HardwareChangedEventArgs( IList<string> hardwareIds, bool connected, ManagementBaseObject managementObject,
                                     DriverUpdater updater = null )
    {
      HardwareIds      = hardwareIds;
      Connected        = connected;
      ManagementObject = managementObject;
      Updater          = updater;
    }

    public IList<string>        HardwareIds      { get; }
    public bool                 Connected        { get; }

    /// <summary>
    /// The system's meta data of the device, null when the change was not raised by a WMI event.
    /// </summary>
    public ManagementBaseObject ManagementObject { get; }

    /// <summary>
    /// The driver updater queued for this hardware, null when none was queued.
    /// </summary>
    public DriverUpdater        Updater          { get; }
  }
}
