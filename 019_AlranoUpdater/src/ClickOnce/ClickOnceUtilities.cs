using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Policy;
using Microsoft.Win32;

namespace Alrano.Updater.ClickOnce {
   /// <summary>
   /// Helpers that read the per-user ClickOnce uninstall entries in the registry and locate the
   /// Start-menu shortcut they describe.
   /// </summary>
   public static class ClickOnceUtilities {
      /// <summary>
      ///    The publicly available token key used in the publisher's identity. Used as the second part of the uninstall
      ///    string registry key for ClickOnce applications.
      /// </summary>
      public const string DEFAULT_PUBLIC_TOKEN_KEY = "0000000000000000";
      public const string REGISTRY_UNINSTALL_KEY = @"Software\Microsoft\Windows\CurrentVersion\Uninstall";

      /// <summary>
      ///    Gets the application reference file, for the in-place host update manager, that is used to launch the supplied
      ///    assembly.
      /// </summary>
      /// <param name="executable">
      ///    The executable with or without an extension that will be used to launch the application when
      ///    the returned file is executed.
      /// </param>
      /// <returns>The absolute file path pointing to the ClickOnce application reference file.</returns>
      public static string GetAppRefFile(string executable) {
         if(executable == null) {
            throw new NullReferenceException("executable");
         }

         // Only the bare lower-cased name is matched, so "App.exe", "app" and "C:\x\App.EXE" all
         // search for "app.application" in the uninstall string.
         executable = Path.GetFileNameWithoutExtension(executable).ToLowerInvariant();

         // The first non-null entry whose uninstall string names this deployment manifest is used;
         // the lookup returns null rather than an empty list when nothing matches.
         var matchingUninstallInfo = GetClickOnceUninstallInfo(
            key => {
               var uninstallValue = key?.UninstallString;
               if(uninstallValue == null) {
                  // Can't continue.
                  return false;
               }

               return uninstallValue.ToLowerInvariant().Contains($"{executable}.application");
            })?.ToList()?.FirstOrDefault(info => info != null);

         if(matchingUninstallInfo == null) {
            return null;
         }

         // Missing shortcut names become empty segments, so Path.Combine still yields a path,
         // though it may point at a folder rather than a .appref-ms file.
         var shortcutFolderName = matchingUninstallInfo.ShortcutFolderName ?? string.Empty;
         var shortcutSuiteName = matchingUninstallInfo.ShortcutSuiteName ?? string.Empty;
         var shortcutFileName = (matchingUninstallInfo.ShortcutFileName != null) ? (matchingUninstallInfo.ShortcutFileName + ".appref-ms") : string.Empty;

         // The suite folder is tried first because a shortcut published under a suite sits one
         // level deeper in the Programs menu.
         var searchDirectories = new[] {
            // With suite directory.
            Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Programs), shortcutFolderName, shortcutSuiteName, shortcutFileName),

            // Without suite directory.
            Path.Combine(
               Environment.GetFolderPath(Environment.SpecialFolder.Programs), shortcutFolderName, shortcutFileName)
         };

         foreach(var file in searchDirectories) {
            // File.Exists is false for a directory, so a path built from empty segments never gets
            // returned.
            if(file != null && File.Exists(file)) {
               return file;
            }
         }

         return null;
      }

      /// <summary>
      ///    Gets the registry key of the specified application if installed as a ClickOnce application.
      /// </summary>
      /// <returns>The <see cref="ClickOnceRegistryInfo"/> instances containing the relevant information from the registry.</returns>
      public static IEnumerable<ClickOnceRegistryInfo> GetClickOnceUninstallInfo(string assemblyName) {
         // The match is a case-insensitive substring test on the uninstall string, so one name can
         // match several entries.
         string applicationFile = Path.GetFileNameWithoutExtension(assemblyName);
         applicationFile += ".application";
         applicationFile = applicationFile.ToLowerInvariant();

         return GetClickOnceUninstallInfo(key => {
            string uninstallValue = key?.UninstallString;
            // Blank uninstall strings are skipped here, while the overload in GetAppRefFile only
            // skips null ones.
            if(string.IsNullOrWhiteSpace(uninstallValue)) {
               // Can't continue.
               return false;
            }

            uninstallValue = uninstallValue.ToLowerInvariant();
            return uninstallValue.Contains(applicationFile);
         });
      }

      /// <summary>
      /// Scans every subkey under the current user's Uninstall key and returns those accepted by
      /// the predicate, or null when the predicate is null, the key is absent or nothing matches;
      /// callers must handle null, not an empty list.
      /// </summary>
      public static IEnumerable<ClickOnceRegistryInfo> GetClickOnceUninstallInfo(Predicate<ClickOnceRegistryInfo> predicate) {
         if(predicate == null) {
            return null;
         }

         List<ClickOnceRegistryInfo> matchingResults = new List<ClickOnceRegistryInfo>();

         // Only HKEY_CURRENT_USER is searched, since ClickOnce installs per user.
         using(RegistryKey keyUninstall = Registry.CurrentUser?.OpenSubKey(REGISTRY_UNINSTALL_KEY)) {
            if(keyUninstall == null) {
               // Can't continue.
               return null;
            }

            foreach(string subKeyName in keyUninstall.GetSubKeyNames()) {
               if(string.IsNullOrWhiteSpace(subKeyName)) {
                  // Someone fed us garbage.  Keep going.
                  continue;
               }

               using(RegistryKey appKey = keyUninstall.OpenSubKey(subKeyName)) {
                  if(appKey == null) {
                     // Continue with the next app if this one is null.
                     continue;
                  }

                  var clickOnceKey = new ClickOnceRegistryInfo(appKey);

                  // Each subkey is wrapped before the predicate runs, and the wrapper is kept
                  // after its key is disposed, so it must not need the open key afterwards.
                  if(predicate(clickOnceKey)) {
                     matchingResults.Add(clickOnceKey);
                  }
               }
            }
         }

         return (matchingResults.Count > 0) ? matchingResults : null;
      }

      /// <summary>
      ///    Gets the ClickOnce publisher's token key. Returns null if not found.
      /// </summary>
      /// <returns>The string containing the public token key.</returns>
      /// <seealso cref="DEFAULT_PUBLIC_TOKEN_KEY"/>
      public static string GetPublicTokenKey() {
         // Get the activation context for the current application.
         // An ActivationContext is used to perform manifest-based activation of applications.
         ActivationContext activationContext = AppDomain.CurrentDomain.ActivationContext;
         // Null when the process was not started through manifest activation, such as a plain
         // local launch.
         if(activationContext == null) {
            return null;
         }

         var securityInfo = new ApplicationSecurityInfo(activationContext);
         byte[] publicKeyToken = securityInfo.ApplicationId?.PublicKeyToken;
         if(publicKeyToken == null) {
            // Can't continue.
            return null;
         }

         // Retrieve the public key token from the application's activation identity in the ActivationContext object.
         // Return the public key token as a string.
         return publicKeyToken.Aggregate(string.Empty, (current, t) => current + t.ToString("X2"));
      }
   }
}
