using Microsoft.Win32;

namespace Alrano.Updater.ClickOnce {
   /// <summary>
   ///    The values of one ClickOnce uninstall entry (HKCU\...\Uninstall\&lt;key&gt;).  They are copied when
   ///    constructed, so the instance outlives the registry key.
   /// </summary>
   public class ClickOnceRegistryInfo {
      public ClickOnceRegistryInfo(RegistryKey key) {
         UninstallString = key?.GetValue("UninstallString") as string;
         ShortcutAppId = key?.GetValue("ShortcutAppId") as string;
         ShortcutFolderName = key?.GetValue("ShortcutFolderName") as string;
         ShortcutSuiteName = key?.GetValue("ShortcutSuiteName") as string;
         ShortcutFileName = key?.GetValue("ShortcutFileName") as string;
      }

      public string ShortcutAppId { get; }

      public string ShortcutFileName { get; }

      public string ShortcutFolderName { get; }

      public string ShortcutSuiteName { get; }

      public string UninstallString { get; }
   }
}
