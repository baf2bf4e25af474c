using System;
using System.ComponentModel;
using System.Linq;

namespace Alrano.Updater {
   /// <summary>
   ///    Base of the updaters: an asynchronous check for an available update and the asynchronous update itself,
   ///    both reported through events.
   /// </summary>
   public abstract class AUpdaterAsyncBase : IDisposable {
      public event UpdateAvailabilityProgressChangedEventHandler UpdateAvailableCheckProgressChanged;
      public event UpdateAvailableCheckCompletedEventHandler UpdateAvailableCheckCompleted;
      public event UpdateProgressChangedEventHandler UpdateProgressChanged;
      public event UpdateCompletedEventHandler UpdateCompleted;

      /// <summary>
      ///    The result of the last update check; null until a check has completed.
      /// </summary>
      public virtual bool? UpdateAvailableCached { get; protected set; }

      /// <summary>
      ///    Checks telling that this system no longer receives updates; any one answering true stops them.
      /// </summary>
      protected Func<bool> IsIncompatibleWithUpdatesCheck { get; set; }

      public virtual void CancelUpdate() {
      }

      public void Dispose() {
         Dispose(true);
         GC.SuppressFinalize(this);
      }

      public bool IsIncompatibleWithUpdates() {
         return IsIncompatibleWithUpdatesCheck?.GetInvocationList().Cast<Func<bool>>().Any(check => check()) == true;
      }

      public virtual void OnUpdateAvailableCheckCompleted(object sender, UpdateAvailableCheckCompletedEventArgs e) {
         UpdateAvailableCheckCompleted?.Invoke(sender, e);
      }

      public virtual void OnUpdateAvailableCheckProgressChanged(object sender, ProgressChangedEventArgs e) {
         UpdateAvailableCheckProgressChanged?.Invoke(sender, e);
      }

      public virtual void OnUpdateCompleted(object sender, UpdateCompletedEventArgs e) {
         UpdateCompleted?.Invoke(sender, e);
      }

      public virtual void OnUpdateProgressChanged(object sender, UpdateProgressChangedEventArgs e) {
         UpdateProgressChanged?.Invoke(sender, e);
      }

      /// <summary>
      ///    Starts the update; false when this system is incompatible with updates or the update could not start.
      ///    Completion arrives through <see cref="UpdateCompleted"/>.
      /// </summary>
      public virtual bool PerformUpdate() {
         return !IsIncompatibleWithUpdates() && BeginAsyncUpdate();
      }

      /// <summary>
      ///    Starts the update check; false when this system is incompatible with updates or the check could not
      ///    start.  The result arrives through <see cref="UpdateAvailableCheckCompleted"/>.
      /// </summary>
      public bool UpdateAvailable() {
         return !IsIncompatibleWithUpdates() && BeginAsyncUpdateAvailableCheck();
      }

      protected abstract bool BeginAsyncUpdate();

      protected abstract bool BeginAsyncUpdateAvailableCheck();

      protected virtual void Dispose(bool disposing) {
         if(disposing) {
            UpdateAvailableCheckProgressChanged = null;
            UpdateAvailableCheckCompleted = null;
            UpdateProgressChanged = null;
            UpdateCompleted = null;
         }
      }
   }
}
