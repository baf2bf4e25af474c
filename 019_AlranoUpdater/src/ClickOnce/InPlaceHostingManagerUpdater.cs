using System;
using System.Deployment.Application;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using Alrano.Logging.Log4Net;
using Alrano.Utilities;
using ILog = log4net.ILog;
using LogManager = log4net.LogManager;

namespace Alrano.Updater.ClickOnce {
   /// <summary>
   ///    In-place deployment scenario where the deployment manifest file is located in a different location from the
   ///    application files.
   /// </summary>
   /// <remarks>More info: https://msdn.microsoft.com/en-us/library/ff462061(v=vs.110).aspx</remarks>
   public class InPlaceHostingManagerUpdater : AUpdaterAsyncBase {
      /// <summary>
      ///    The static log instance.
      /// </summary>
      private static readonly ILog Log = LogManager.GetLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

      /// <summary>
      /// Fields stay unset when the process is not network deployed, so every use of the hosting
      /// manager checks for null.
      /// </summary>
      private bool _autoLaunchApplication;
      private Uri _deploymentManifestLocation;
      private InPlaceHostingManager _hostingManager;

      /// <summary>
      ///    Initializes a new instance of the <see cref="InPlaceHostingManagerUpdater"/> class.
      /// </summary>
      public InPlaceHostingManagerUpdater(Uri deployManifestLocation, bool autoLaunchApplication,
         bool performManualUninstall) {
         if(null == deployManifestLocation) {
            throw new ArgumentNullException("deployManifestLocation");
         }

         // If not run over the network, ClickOnce will most likely have issues.  Force debugging locally as a normal app.
         if(!ApplicationDeployment.IsNetworkDeployed) {
            return;
         }

         // Force windows XP and Vista updates to be checked.
         IsIncompatibleWithUpdatesCheck += CheckUpdateCompatibility;

         this.PerformManualUninstall = performManualUninstall;

         _deploymentManifestLocation = deployManifestLocation;
         _autoLaunchApplication = autoLaunchApplication;

         // Hooked before any check can start, so the manifest result is never missed.
         _hostingManager = new InPlaceHostingManager(deployManifestLocation, false);
         _hostingManager.GetManifestCompleted += HostingManagerOnGetManifestCompleted;
      }

      /// <summary>
      ///    The relative file path of the location where the executable will be launched from.  Overrides the registry key
      ///    entries.
      /// </summary>
      /// <example>e.g. Calibration\SystemCalibration.exe</example>
      public string ApplicationLaunchLocation { get; set; }

      /// <summary>
      ///    Gets or sets a value indicating whether or not to remove the previous ClickOnce application version.
      /// </summary>
      public bool PerformManualUninstall { get; set; }

      public override void CancelUpdate() {
         Log?.Info("User cancelled the application update.", true);

         _hostingManager?.CancelAsync();
      }

      /// <summary>
      /// Requirements are asserted before downloading so that an unmet prerequisite returns false
      /// instead of failing partway through.
      /// </summary>
      protected override bool BeginAsyncUpdate() {
         try {
            var hostingManager = _hostingManager;
            if(hostingManager == null) {
               return false;
            }

            try {
               hostingManager.AssertApplicationRequirements(true);
            } catch(Exception e) {
               Log?.Info("An error occurred while verifying the application requirements.", e, true);
               return false;
            }

            // Download and update the application.
            hostingManager.DownloadProgressChanged -= HostingManagerOnDownloadProgressChanged;
            hostingManager.DownloadProgressChanged += HostingManagerOnDownloadProgressChanged;

            hostingManager.DownloadApplicationCompleted -= HostingManagerOnDownloadApplicationCompleted;
            hostingManager.DownloadApplicationCompleted += HostingManagerOnDownloadApplicationCompleted;

            // Returns at once; completion arrives through
            // HostingManagerOnDownloadApplicationCompleted.
            hostingManager.DownloadApplicationAsync();
         } catch(Exception e) {
            Log?.Info("Failed to update application.", e, true);
            return false;
         }

         return true;
      }

      /// <summary>
      /// Returns true once the request is sent; the answer comes through
      /// HostingManagerOnGetManifestCompleted.
      /// </summary>
      protected override bool BeginAsyncUpdateAvailableCheck() {
         var hostingManager = _hostingManager;
         if(hostingManager == null) {
            return false;
         }

         hostingManager.GetManifestAsync();
         return true;
      }

      protected override void Dispose(bool disposing) {
         base.Dispose(disposing);
         if(disposing) {
            _hostingManager?.Dispose();
            _hostingManager = null;
         }
      }

      /// <summary>
      /// True, meaning no updates, on any system older than Windows 7.
      /// </summary>
      private bool CheckUpdateCompatibility() => !OperatingSystemUtilities.IsWindows7OrGreater();

      /// <summary>
      /// Launches the new version only after a successful, uncancelled download, then always
      /// reports completion, including after a failed launch.
      /// </summary>
      private void HostingManagerOnDownloadApplicationCompleted(object sender,
         DownloadApplicationCompletedEventArgs e) {
         if(e != null && e.Error == null && !e.Cancelled && _autoLaunchApplication) {
            try {
               // The launch attempt is its own function: a return ends only the attempt, and completion below is
               // still reported.
               void LaunchNewVersion() {
               // Do we have a launch location?
               if(!string.IsNullOrWhiteSpace(this.ApplicationLaunchLocation)) {
                  Log?.Info(
                     $"Attempting to launch newly installed application using supplied launch location: {this.ApplicationLaunchLocation}");
                  // Resolved against the current working directory because the path is relative.
                  Process.Start(this.ApplicationLaunchLocation);
               } else {
                  // Attempt to launch it via the ShortcutAppId.
                  // This is used by the System Calibration application and will perform version and publisher application launches.
                  if(e.ShortcutAppId == null) {
                     // Can't continue.
                     Log?.Error("Failed to automatically launch newly installed application.");
                     return;
                  }

                  // Not the most ideal, but works.
                  var matchingUninstallInfo =
                     ClickOnceUtilities.GetClickOnceUninstallInfo(key => {
                        var shortcutAppId = key?.ShortcutAppId;
                        return e.ShortcutAppId.Equals(shortcutAppId);
                     })?.ToList();

                  if(matchingUninstallInfo == null || matchingUninstallInfo.Count == 0) {
                     // Can't continue.
                     Log?.Error("Failed to automatically launch newly installed application.");
                     return;
                  }

                  // Always get the first one found.
                  if(matchingUninstallInfo.Count > 1) {
                     Log?.Error("Found multiple matching applications in the registry, launching the first one found.");
                  }

                  var info = matchingUninstallInfo.FirstOrDefault(info2 => info2 != null);
                  if(info == null) {
                     // Can't continue.
                     Log?.Error("Failed to automatically launch newly installed application.");
                     return;
                  }

                  string shortcutFolderName = info.ShortcutFolderName ?? string.Empty;
                  string shortcutSuiteName = info.ShortcutSuiteName ?? string.Empty;
                  string shortcutFileName = (info.ShortcutFileName != null) ? (info.ShortcutFileName + ".appref-ms") : string.Empty;

                  // Try both with and without the suite directory structure.
                  string[] searchDirectories = new[] {
                     // With suite directory.
                     Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), shortcutFolderName,
                        shortcutSuiteName, shortcutFileName),

                     // Without suite directory.
                     Path.Combine(
                        Environment.GetFolderPath(Environment.SpecialFolder.Programs), shortcutFolderName,
                        shortcutFileName)
                  };

                  bool success = false;

                  foreach(string file in searchDirectories) {
                     if(File.Exists(file)) {
                        Log?.Info($"Attempting to launch newly installed application using supplied launch location: {file}");
                        Process.Start(file);
                        success = true;
                        break;
                     }
                  }

                  if(!success) {
                     Log?.Error("Failed to automatically launch newly installed application.");
                  }
               }
               }

               LaunchNewVersion();
            } catch(Exception ex) {
               Log?.Error("Failed to automatically launch newly installed application.", ex);
            }
         }

         // Null event args are reported as cancelled so listeners still see the update end.
         UpdateCompletedEventArgs args = e != null
            ? new UpdateCompletedEventArgs(e.Error, e.Cancelled, e.UserState, true)
            : new UpdateCompletedEventArgs(null, true, null, false);

         this.OnUpdateCompleted(this, args);
      }

      private void HostingManagerOnDownloadProgressChanged(object sender, DownloadProgressChangedEventArgs e) {
         // Null args report 0 of 0 bytes, which UpdaterViewModel shows as 0 percent.
         UpdateProgressChangedEventArgs args = e != null
            ? new UpdateProgressChangedEventArgs(e.ProgressPercentage, e.UserState, e.BytesDownloaded,
               e.TotalBytesToDownload)
            : new UpdateProgressChangedEventArgs(0, null, 0L, 0L);

         this.OnUpdateProgressChanged(this, args);
      }

      /// <summary>
      /// Completion is always raised, even when reading the manifest failed and version stays null.
      /// </summary>
      private void HostingManagerOnGetManifestCompleted(object sender, GetManifestCompletedEventArgs e) {
         Version version = null;

         try {
            if(e != null) {
               // Reading Version can throw when the manifest download failed, hence the catch
               // around it.
               version = e.Version;
            }
         } catch(Exception ex) {
            Log?.Info("Failed to download manifest file.", ex, true);
         }

         // Any different version counts as an update, including an older published one.
         UpdateAvailableCached = version != null && version != ApplicationDeployment.CurrentDeployment.CurrentVersion;
         this.OnUpdateAvailableCheckProgressChanged(this,
            new System.ComponentModel.ProgressChangedEventArgs(100, userState: null));
         this.OnUpdateAvailableCheckCompleted(this,
            new UpdateAvailableCheckCompletedEventArgs(UpdateAvailableCached.Value, false, PerformManualUninstall));
      }
   }
}
