/*
 * Turns the Windows shell icon for a file into a GDI+ Bitmap, optionally caching one Bitmap per
 * file extension in a static Hashtable shared by every caller in the process. GetIcon checks the
 * cache when UseHash is true and calls GetIconFromSystem on a miss. GetIconFromSystem asks
 * SHGetFileInfo for an icon handle and releases that handle after the conversion.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace QUARATOR.Controls.Xaml
{
    public class RegisteredDocumentIcon
    {
        /// <summary>
        /// Keys are Path.GetExtension results compared as exact strings, so ".TXT" and ".txt" get
        /// separate entries, and files without an extension share one entry.
        /// </summary>
        private static Hashtable _iconHash = new Hashtable();
        /// <summary>
        /// Setting this to false stops cache reads and writes but leaves the existing entries in
        /// place.
        /// </summary>
        private static bool _useHash = true;

        /// <summary>
        /// Marshalled inline, with fixed-size string buffers of 260 and 80 characters.
        /// </summary>
        private struct ShellFileInfoStructure
        {
            public IntPtr hIcon;
            public IntPtr iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll", EntryPoint = "SHGetFileInfo")]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, out ShellFileInfoStructure psfi, uint cbSizeFileInfo, uint uFlags);

        [DllImport("user32.dll", EntryPoint = "DestroyIcon")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        public static bool UseHash
        {
            get { return _useHash; }
            set { _useHash = value; }
        }

        public static Bitmap GetIcon(string fileName)
        {
            Bitmap icon = null;
            if (_useHash)
            {
                string extension = Path.GetExtension(fileName);
                // The cached Bitmap instance itself is returned, so all callers for one extension
                // share one object, and disposing it affects the rest.
                icon = (Bitmap)_iconHash[extension];
                if (icon == null)
                {
                    icon = GetIconFromSystem(fileName);
                    _iconHash[extension] = icon;
                }
            }
            else
            {
                icon = GetIconFromSystem(fileName);
            }
            return icon;
        }

        private static Bitmap GetIconFromSystem(string fileName)
        {
            ShellFileInfoStructure info = default(ShellFileInfoStructure);
            // The return value is not checked; a call that yields no icon leaves hIcon at zero
            // from the default initialisation.
            SHGetFileInfo(fileName, 16384u, out info, (uint)Marshal.SizeOf(info), 273u);
            try
            {
                return Bitmap.FromHicon(info.hIcon);
            }
            finally
            {
                // The finally block frees the native handle once FromHicon has returned or thrown;
                // the zero check skips DestroyIcon when there is no handle.
                if (info.hIcon != IntPtr.Zero)
                {
                    DestroyIcon(info.hIcon);
                }
            }
        }
    }
}
