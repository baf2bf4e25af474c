using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Text;

namespace Alrano.Updater {
   /// <summary>
   ///    The user32 calls used to find the uninstaller's windows and click their buttons.
   /// </summary>
   internal static class NativeMethods {
      private delegate bool EnumWindowsProc(IntPtr hWnd, IntPtr lParam);

      /// <summary>
      ///    The top-level windows the predicate accepts.
      /// </summary>
      public static IEnumerable<IntPtr> SearchForWindow(Func<IntPtr, bool> predicate) {
         // EnumWindows calls back synchronously, so the list is complete before it returns.
         var found = new List<IntPtr>();
         EnumWindows((hWnd, lParam) => {
            if(predicate(hWnd)) {
               found.Add(hWnd);
            }
            // Returning true keeps the enumeration going. False would stop it at this window.
            return true;
         }, IntPtr.Zero);
         return found;
      }

      /// <summary>
      ///    The child windows (buttons, labels ...) of the parent the predicate accepts.
      /// </summary>
      public static IEnumerable<IntPtr> SearchForChildWindow(IntPtr parentHandle, Func<IntPtr, bool> predicate) {
         var found = new List<IntPtr>();
         // EnumChildWindows visits all descendants of the parent, not only its direct children.
         EnumChildWindows(parentHandle, (hWnd, lParam) => {
            if(predicate(hWnd)) {
               found.Add(hWnd);
            }
            return true;
         }, IntPtr.Zero);
         return found;
      }

      public static void PerformButtonClick(IntPtr buttonHandle) {
         // SendMessage waits until the button's window has handled the click, so this call blocks
         // while the click is processed.
         SendMessage(buttonHandle, (uint) SendMessageMessages.BM_CLICK, IntPtr.Zero, IntPtr.Zero);
      }

      /// <summary>
      /// SetLastError lets a caller read the failure with Marshal.GetLastWin32Error when this
      /// returns 0.
      /// </summary>
      [DllImport("user32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
      public static extern int GetWindowText(IntPtr hWnd, StringBuilder lpString, int nMaxCount);

      [DllImport("user32.dll")]
      [return: MarshalAs(UnmanagedType.Bool)]
      private static extern bool EnumWindows(EnumWindowsProc lpEnumFunc, IntPtr lParam);

      [DllImport("user32.dll")]
      [return: MarshalAs(UnmanagedType.Bool)]
      private static extern bool EnumChildWindows(IntPtr hWndParent, EnumWindowsProc lpEnumFunc, IntPtr lParam);

      [DllImport("user32.dll", CharSet = CharSet.Unicode)]
      private static extern IntPtr SendMessage(IntPtr hWnd, uint msg, IntPtr wParam, IntPtr lParam);
   }
}
