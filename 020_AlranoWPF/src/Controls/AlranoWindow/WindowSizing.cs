using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace Alrano.WPF.Controls.AlranoWindow
{
    /// <summary>
    /// Keeps a maximised window inside the work area of the monitor it is on, so that a window
    /// drawing its own chrome does not cover the taskbar. Call from SourceInitialized, once the
    /// window handle exists.
    /// </summary>
    public static class WindowSizing
    {
        private const int WM_GETMINMAXINFO = 0x0024;

        public static void WindowInitialized(Window window)
        {
            AddHook(window);
        }

        public static void DialogWindowInitialized(Window window)
        {
            AddHook(window);
        }

        private static void AddHook(Window window)
        {
            HwndSource source = HwndSource.FromHwnd(new WindowInteropHelper(window).Handle);

            if (source != null)
            {
                source.AddHook(WindowProc);
            }
        }

        private static IntPtr WindowProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_GETMINMAXINFO)
            {
                IntPtr monitor = NativeMethods.MonitorFromWindow(hwnd, NativeMethods.MONITOR_DEFAULTTONEAREST);
                var monitorInfo = new NativeMethods.MONITORINFO { cbSize = Marshal.SizeOf(typeof(NativeMethods.MONITORINFO)) };

                if (monitor != IntPtr.Zero && NativeMethods.GetMonitorInfo(monitor, ref monitorInfo))
                {
                    var minMaxInfo = (NativeMethods.MINMAXINFO)Marshal.PtrToStructure(lParam, typeof(NativeMethods.MINMAXINFO));
                    NativeMethods.RECT work = monitorInfo.rcWork;
                    NativeMethods.RECT bounds = monitorInfo.rcMonitor;

                    // The maximised position is relative to the monitor's own corner.
                    minMaxInfo.ptMaxPosition.x = work.left - bounds.left;
                    minMaxInfo.ptMaxPosition.y = work.top - bounds.top;
                    minMaxInfo.ptMaxSize.x = work.right - work.left;
                    minMaxInfo.ptMaxSize.y = work.bottom - work.top;

                    Marshal.StructureToPtr(minMaxInfo, lParam, true);
                    handled = true;
                }
            }

            return IntPtr.Zero;
        }
    }
}
