// Test-only stand-in for WPF's PresentationCore, which Mono lacks: the bitmap types the flash pattern icons of Alrano.IO
// and Alrano.CanCom.InputOutput are built with (Imaging.CreateBitmapSourceFromHBitmap, BitmapSource,
// BitmapSizeOptions.FromEmptyOptions).
using System.Windows.Media.Imaging;

namespace System.Windows.Media.Imaging
{
    public class BitmapSource
    {
        private readonly System.Drawing.Bitmap _pixels;

        internal BitmapSource(System.Drawing.Bitmap pixels)
        {
            _pixels = pixels;
        }
    }

    public sealed class BitmapSizeOptions
    {
        private BitmapSizeOptions()
        {
        }

        public static BitmapSizeOptions FromEmptyOptions()
        {
            return new BitmapSizeOptions();
        }
    }
}

namespace System.Windows.Interop
{
    public static class Imaging
    {
        /// <summary>
        /// Copies the pixels of a GDI bitmap handle, which the caller still owns and deletes.
        /// </summary>
        public static BitmapSource CreateBitmapSourceFromHBitmap(IntPtr bitmap, IntPtr palette, Int32Rect sourceRect, BitmapSizeOptions sizeOptions)
        {
            return new BitmapSource(System.Drawing.Image.FromHbitmap(bitmap));
        }
    }
}
