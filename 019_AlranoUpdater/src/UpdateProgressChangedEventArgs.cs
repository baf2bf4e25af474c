using System.ComponentModel;

namespace Alrano.Updater {
   /// <summary>
   ///    Progress of an update download in bytes.
   /// </summary>
   public class UpdateProgressChangedEventArgs : ProgressChangedEventArgs {
      /// <summary>
      /// The percentage is passed in by the caller, not computed from the byte counts. 50 of 200
      /// bytes would be 25.
      /// </summary>
      public UpdateProgressChangedEventArgs(int progressPercentage, object userState, long bytesCompleted, long bytesTotal)
         : base(progressPercentage, userState) {
         BytesCompleted = bytesCompleted;
         BytesTotal = bytesTotal;
      }

      public long BytesCompleted { get; }

      public long BytesTotal { get; }
   }
}
