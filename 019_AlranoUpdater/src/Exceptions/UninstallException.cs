using System;

namespace Alrano.Updater.Exceptions {
   /// <summary>
   ///    Thrown when the previous version cannot be uninstalled.
   /// </summary>
   public class UninstallException : Exception {
      public UninstallException(string message)
         : base(message) {
      }
   }
}
