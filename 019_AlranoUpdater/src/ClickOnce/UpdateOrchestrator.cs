using System;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using Alrano.Logging.Log4Net;
using Alrano.Updater.ClickOnce.StateMachine;
using Alrano.Utilities;
using Alrano.WPF.Controls;
using ILog = log4net.ILog;
using LogManager = log4net.LogManager;

namespace Alrano.Updater.ClickOnce {
   /// <summary>
   ///    All-in-one updater.  This class handles:
   /// <list type="number">
   /// <item>Finding locally installed copies of the application on the network or the local machine.</item>
   /// <item>Prompts the user if an update is available via a nice user interface.</item>
   /// <item>Downloading, verifying, and installing the latest update by performing all of the above.</item>
   /// <item>Determine compatibility with the user's operating system (Windows XP and Vista no longer receive updates).</item>
   /// </list>
   /// </summary>
   public class UpdateOrchestrator : AUpdaterAsyncBase, IStateMachine {
      /// <summary>
      ///    The static log instance.
      /// </summary>
      private static readonly ILog Log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod()?.DeclaringType);

      private ImageSource _applicationIcon;
      private string _applicationName;
      private string _assemblyName;
      private SynchronizationContext _guiThread;
      private bool _manuallyUninstall;
      private IState<IStateMachine> _state;
      private AUpdaterAsyncBase _updater;
      private string _updateSource;

      /// <summary>
      ///    Initializes a new instance of the <see cref="UpdateOrchestrator"/> class.
      /// </summary>
      /// <param name="updater">The updater type to be used.</param>
      /// <param name="guiThread">The GUI synchronization context used to show dialogs.</param>
      /// <param name="assemblyName">
      ///    The assembly name of the application that will be launched and manually uninstalled.  e.g.
      ///    SystemCalibration
      /// </param>
      /// <param name="applicationName">The name of the application shown to the user.</param>
      /// <param name="updateSource">The location the update is downloaded from, shown to the user.</param>
      /// <param name="applicationIcon">The location of the application icon shown to the user.</param>
      public UpdateOrchestrator(AUpdaterAsyncBase updater, SynchronizationContext guiThread, string assemblyName,
         string applicationName, string updateSource, Uri applicationIcon)
         : this(updater, guiThread, assemblyName, applicationName, updateSource,
            (applicationIcon != null) ? new System.Windows.Media.Imaging.BitmapImage(applicationIcon) : null) {
      }

      /// <summary>
      ///    Initializes a new instance of the <see cref="UpdateOrchestrator"/> class.
      /// </summary>
      /// <param name="updater">The updater type to be used.</param>
      /// <param name="guiThread">The GUI synchronization context used to show dialogs.</param>
      /// <param name="assemblyName">
      ///    The assembly name of the application that will be launched and manually uninstalled.  e.g.
      ///    SystemCalibration
      /// </param>
      /// <param name="applicationName">The name of the application shown to the user.</param>
      /// <param name="updateSource">The location the update is downloaded from, shown to the user.</param>
      /// <param name="applicationIcon">The application icon shown to the user.</param>
      public UpdateOrchestrator(AUpdaterAsyncBase updater, SynchronizationContext guiThread, string assemblyName,
         string applicationName, string updateSource, ImageSource applicationIcon) {
         if(updater == null) {
            throw new ArgumentNullException("updater");
         }

         if(guiThread == null) {
            throw new ArgumentNullException("guiThread");
         }

         // Force windows XP and Vista updates to be checked.
         IsIncompatibleWithUpdatesCheck += CheckUpdateCompatibility;

         _updater = updater;
         _guiThread = guiThread;

         _applicationName = applicationName ?? "Application";
         _applicationIcon = applicationIcon;
         _updateSource = updateSource ?? "Unknown";

         _assemblyName = assemblyName;
      }

      public override bool? UpdateAvailableCached => _updater == null ? false : _updater.UpdateAvailableCached;

      public override void CancelUpdate() {
         _updater?.CancelUpdate();
      }

      /// <summary>
      /// The manual-uninstall flag reported by the inner updater is kept so the later update state
      /// can remove the old version.
      /// </summary>
      public override void OnUpdateAvailableCheckCompleted(object sender, UpdateAvailableCheckCompletedEventArgs e) {
         // Keep track of this value for deletion later on and pass it down.
         _manuallyUninstall = e != null && e.ManuallyUninstall;
         base.OnUpdateAvailableCheckCompleted(this, e);
      }

      /// <summary>
      /// Null cached state means no check has run yet, so the state machine checks first; false
      /// means nothing to do.
      /// </summary>
      public override bool PerformUpdate() {
         // Did the user perform an update check before calling us?
         // If so, send them directly to the update state.  Otherwise, perform an update check first.
         if(UpdateAvailableCached == null) {
            // Setup the state machine.
            this.SetState(new StateCheckForUpdate(this, _updater, _guiThread, true, _assemblyName, _applicationName,
               _updateSource, _applicationIcon));
            // START THE STATE MACHINE.
            return true;
         }

         if(UpdateAvailableCached == true) {
            // Update is available, do it!
            return BeginAsyncUpdate();
         }

         // No update is available, and none was prompted.
         return false;
      }

      /// <summary>
      /// The old state always exits before the new one enters, and Execute runs synchronously
      /// inside this call, so a state may call SetState again before this returns.
      /// </summary>
      public void SetState(IState<IStateMachine> state) {
         Log?.Debug($"State transition: {_state} -> {state}");

         // Exit the current state.
         _state?.Exit();

         // Enter the new state.
         _state = state;

         if(state != null) {
            state.Enter();

            state.Execute(this);
         }
      }

      /// <summary>
      ///    Checks if the current OS is incompatible and shows a message to the user that they need to update.
      /// </summary>
      /// <param name="owner">The window that owns the dialog.</param>
      public void ShowWindowsXpUpdateMessage(Window owner) {
         // Shows the notice only when the wrapped updater reports the OS as incompatible.
         if(IsIncompatibleWithUpdates()) {
            // Show the user a nice dialog telling them that updates are no longer supported.
            var windowViewModel = new AlranoDialogWindowViewModel();
            var dialog = new AlranoDialogWindowView(windowViewModel, owner);

            windowViewModel.DefaultButton = 1;
            windowViewModel.ButtonOneResult = AlranoDialogWindowResult.OK;
            windowViewModel.ImageSource = new Uri("pack://application:,,,/Images/warningIcon.png", UriKind.Absolute);
            windowViewModel.WindowTitle = "XP/Vista Support Has Ended";
            windowViewModel.WindowHeader = "Please update your operating system and install the latest version of this software.";
            windowViewModel.WindowText =
               "Alrano Engineering has stopped supporting Windows XP and Vista. This means that this application will no longer " +
               $"receive updates and bug fixes and will be out of date with current features.{Environment.NewLine}{Environment.NewLine}" +
               "We apologize for any inconvenience.";

            dialog.ShowDialog();
         }
      }

      protected override bool BeginAsyncUpdate() {
         // Begin the state machine.
         this.SetState(new StateUpdateApplication(
            this, _updater, _guiThread, _assemblyName, _applicationName, _updateSource, _applicationIcon,
            _manuallyUninstall));

         return true;
      }

      protected override bool BeginAsyncUpdateAvailableCheck() {
         // Begin the state machine.
         this.SetState(new StateCheckForUpdate(
            this, _updater, _guiThread, false, _assemblyName, _applicationName, _updateSource, _applicationIcon));

         return true;
      }

      /// <summary>
      /// SetState(null) exits the current state and clears it, so the later Exit call finds no
      /// state.
      /// </summary>
      protected override void Dispose(bool disposing) {
         base.Dispose(disposing);
         if(disposing) {
            this.SetState(null);

            // The orchestrator owns the wrapped updater and disposes it along with itself.
            _updater?.Dispose();
            _state?.Exit();

            _applicationIcon = null;
            _applicationName = null;
            _guiThread = null;
            _state = null;
            _updater = null;
            _updateSource = null;
         }
      }

      /// <summary>
      /// Delegates to the wrapped updater so both objects give the same compatibility answer.
      /// </summary>
      private bool CheckUpdateCompatibility() => _updater?.IsIncompatibleWithUpdates() == true;
   }
}
