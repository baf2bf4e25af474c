using System;
using System.Runtime.InteropServices;

namespace Alrano.IO
{
    /// <summary>
    /// Windows calls the flash pattern icons need.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Frees a GDI object, such as the bitmap handle GetHbitmap returns.
        /// </summary>
        [DllImport("gdi32.dll")]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool DeleteObject(IntPtr hObject);
    }
}
