/*
 * Converts a GDI+ Bitmap to a WPF BitmapSource through a GDI bitmap handle.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace QUARATOR.Controls.Utils
{
    internal static class BitmapToBitmapSource
    {
        [DllImport( "gdi32.dll")]
        public static extern bool DeleteObject(IntPtr hObject);
        /// <summary>
        /// GetHbitmap creates a new GDI object on every call, and DeleteObject frees it once the
        /// BitmapSource is built. Int32Rect.Empty takes the whole image.
        /// </summary>
        public static BitmapSource ToBitmapSource(this Bitmap source)
        {
            IntPtr ip = source.GetHbitmap();
            BitmapSource bs = null;
            bs = System.Windows.Interop.Imaging.CreateBitmapSourceFromHBitmap(
                 ip, IntPtr.Zero, Int32Rect.Empty,
                 System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            DeleteObject(ip);
            return bs;
        }
    }
}
