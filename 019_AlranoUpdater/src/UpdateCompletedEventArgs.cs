using System;
using System.ComponentModel;

namespace Alrano.Updater {
   /// <summary>
   ///    The end of an update, successful or not.
   /// </summary>
   public class UpdateCompletedEventArgs : AsyncCompletedEventArgs {
      public UpdateCompletedEventArgs(Exception error, bool cancelled, object userState, bool hasLaunchedNewVersion)
         : base(error, cancelled, userState) {
         HasLaunchedNewVersion = hasLaunchedNewVersion;
      }

      /// <summary>
      ///    Whether the updater has already started the new version, so the application need not restart itself.
      /// </summary>
      public bool HasLaunchedNewVersion { get; }
   }
}
