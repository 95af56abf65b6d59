using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Win32.SafeHandles;

namespace QUARATOR.CoreActivities.DataExport
{
    /// <summary>
    /// Plain text sent straight to the matrix printer on the first parallel port
    /// </summary>
    public static class PrintFactory
    {
        private const string PrinterPort = "LPT1";
        private const uint GENERIC_WRITE = 0x40000000;
        private const uint OPEN_EXISTING = 3;
        private const char FormFeed = '\f';

        /// <summary>
        /// The matrix printer's code page (DOS Cyrillic)
        /// </summary>
        private const int PrinterCodePage = 866;

        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern SafeFileHandle CreateFile(string fileName, uint desiredAccess, uint shareMode,
            IntPtr securityAttributes, uint creationDisposition, uint flagsAndAttributes, IntPtr templateFile);

        /// <summary>
        /// Sends the text to the printer. With page breaks each page of the text (pages end with a form
        /// feed, or every linesPerPage lines when that is above 0) is ejected as a slip, the last one too;
        /// without them the form feeds of the text are dropped and the paper runs on, and ejectAtEnd
        /// ejects the last sheet.
        /// </summary>
        public static void sendTextToLPT1(string text, bool addPageBreaks, int linesPerPage = 0, bool ejectAtEnd = false)
        {
            string output = FormatText(text ?? string.Empty, addPageBreaks, linesPerPage);
            if (ejectAtEnd && (output.Length == 0 || output[output.Length - 1] != FormFeed))
                output += FormFeed;

            byte[] data = Encoding.GetEncoding(PrinterCodePage).GetBytes(output);
            using (SafeFileHandle handle = CreateFile(PrinterPort, GENERIC_WRITE, 0, IntPtr.Zero, OPEN_EXISTING, 0, IntPtr.Zero))
            {
                if (handle.IsInvalid)
                    throw new IOException("Не удалось открыть порт принтера " + PrinterPort, Marshal.GetHRForLastWin32Error());
                using (FileStream stream = new FileStream(handle, FileAccess.Write))
                {
                    stream.Write(data, 0, data.Length);
                }
            }
        }

        private static string FormatText(string text, bool addPageBreaks, int linesPerPage)
        {
            if (!addPageBreaks)
                return text.Replace(FormFeed.ToString(), string.Empty);

            StringBuilder result = new StringBuilder();
            foreach (string page in text.Split(FormFeed))
            {
                string[] lines = page.Split(new[] { "\r\n" }, StringSplitOptions.None);
                int pageSize = linesPerPage > 0 ? linesPerPage : lines.Length;
                for (int i = 0; i < lines.Length; i++)
                {
                    result.Append(lines[i]);
                    if ((i + 1) % pageSize == 0 || i == lines.Length - 1)
                        result.Append(FormFeed);
                    else
                        result.Append("\r\n");
                }
            }
            return result.ToString();
        }
    }
}
