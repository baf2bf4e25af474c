using System;

namespace Alrano.Updater {
   /// <summary>
   ///    The result of an update check.
   /// </summary>
   public class UpdateAvailableCheckCompletedEventArgs : EventArgs {
      public UpdateAvailableCheckCompletedEventArgs(bool updateAvailable, bool cancelled, bool manuallyUninstall) {
         UpdateAvailable = updateAvailable;
         Cancelled = cancelled;
         ManuallyUninstall = manuallyUninstall;
      }

      public bool Cancelled { get; }

      /// <summary>
      ///    Whether the previous version is to be removed by hand after the update.
      /// </summary>
      public bool ManuallyUninstall { get; }

      public bool UpdateAvailable { get; }
   }
}
