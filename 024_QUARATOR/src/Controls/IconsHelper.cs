using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using QUARATOR.Controls.Xaml;

namespace QUARATOR.Controls
{
    /// <summary>
    /// The icon the system shows for files of an extension, for WPF.
    /// </summary>
    public static class IconsHelper
    {
        [DllImport("gdi32.dll")]
        private static extern bool DeleteObject(IntPtr hObject);

        public enum SystemIconSize
        {
            Small
        }

        /// <summary>
        /// The extension may come with or without its dot.
        /// </summary>
        public static ImageSource ImageSourceFromExtension(string extension, SystemIconSize size)
        {
            Bitmap bitmap = RegisteredDocumentIcon.GetIcon("file." + extension.TrimStart('.'));
            IntPtr hBitmap = bitmap.GetHbitmap();
            try
            {
                return Imaging.CreateBitmapSourceFromHBitmap(hBitmap, IntPtr.Zero, Int32Rect.Empty, BitmapSizeOptions.FromEmptyOptions());
            }
            finally
            {
                DeleteObject(hBitmap);
            }
        }
    }
}
