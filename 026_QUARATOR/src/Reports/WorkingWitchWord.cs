using System;
using Microsoft.Win32;
using Microsoft.Office.Interop.Word;

namespace QUARATOR.Reports
{
    /// <summary>
    /// The installed Word program: whether it is there, which version, and saving and closing its documents
    /// </summary>
    public static class WorkingWitchWord
    {
        private const string WordProgID = "Word.Application";

        /// <summary>
        /// Word 2010 is version 14 of the program
        /// </summary>
        private const int Word2010Version = 14;

        private static object _fals = false;
        private static object _empty = System.Type.Missing;

        /// <summary>
        /// Whether Word is registered on this computer
        /// </summary>
        public static bool ExistWord()
        {
            using (RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(WordProgID + @"\CLSID"))
                return key != null;
        }

        /// <summary>
        /// Whether the registered Word is Word 2010 or later
        /// </summary>
        public static bool ExistWord2010()
        {
            int version = GetWordVersion();
            return version >= Word2010Version;
        }

        /// <summary>
        /// Major version of the registered Word (the number after the program id in CurVer), 0 when none is registered
        /// </summary>
        private static int GetWordVersion()
        {
            try
            {
                using (RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(WordProgID + @"\CurVer"))
                {
                    string curVer = key == null ? null : key.GetValue(null) as string;
                    int version;
                    if (curVer != null && curVer.StartsWith(WordProgID + ".")
                        && int.TryParse(curVer.Substring(WordProgID.Length + 1), out version))
                        return version;
                }
            }
            catch (Exception)
            {
                // The registry can't be read here: no Word is known
            }
            return 0;
        }

        /// <summary>
        /// Saves the document under the name in the format given
        /// </summary>
        public static void SaveAs(string fileName, Document document, WdSaveFormat format)
        {
            document.SaveAs(fileName, format);
        }

        /// <summary>
        /// Closes the document without saving its changes
        /// </summary>
        public static void Close(Document document)
        {
            document.Close(ref _fals, ref _empty, ref _empty);
        }
    }
}
