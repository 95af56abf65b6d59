/*
 * Reads a Windows INI-style configuration file through the Win32 profile API and serves its values
 * by section and key, both matched without regard to case. Load must run first: it records the
 * file's full path and the list of section names. GetSectionValues reads a section's key=value
 * lines on first request and caches them. GetValue and GetNumberValue look up keys through that
 * cache, using COMMON when no section is given.
 */
using System;
using System.Collections.Generic;
using System.Security.Permissions;
using System.IO;
using QUARATOR.WindowsAPI;
using System.Runtime.InteropServices;
using QUARATOR.Common;
namespace QUARATOR.Core.GuptaInterop
{
    [ComVisible(false)]
    public sealed class RConfigFileReader
    {
        public RConfigFileReader() { }
        private string m_sFileName;
        private IDictionary<string, string> m_Sections;
        private IDictionary<string, IDictionary<string, string>> m_SectionsValues;

        /// <summary>
        /// Fills m_Sections from the file's section names; key/value lines are read later, on
        /// demand. Throws RGeneralException if the file does not exist or a section name repeats.
        /// </summary>
        [SecurityPermission(SecurityAction.LinkDemand, Assertion = true)]
        public void Load(string fileName)
        {
            IntPtr pBuffer = IntPtr.Zero;
            const int nBufferSize = 10000;
            try
            {
                FileInfo fiCfgFile = new FileInfo(fileName);
                if (fiCfgFile.Exists == false)
                {
                    throw new QUARATOR.Common.RGeneralException("Не найден конфигурационный файл " + fileName);
                }
                // The full path is kept so later profile API calls do not depend on how the
                // relative name would be resolved.
                m_sFileName = fiCfgFile.FullName;
                // The API writes section names into this unmanaged buffer as null-terminated ANSI
                // strings, one after another, with an empty string at the end.
                pBuffer = Marshal.AllocHGlobal(nBufferSize);
                IntPtr pCur = pBuffer;
                m_Sections = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                m_SectionsValues = new Dictionary<string, IDictionary<string, string>>(StringComparer.InvariantCultureIgnoreCase);
                NativeMethods.GetPrivateProfileSectionNamesA(pCur, nBufferSize, m_sFileName);

                // Walks the packed name list: with names "COMMON" and "DB", pCur moves 7 bytes and
                // then 3 bytes, and the empty string that follows ends the loop.
                for (; ; )
                {
                    string sSectionName = Marshal.PtrToStringAnsi(pCur);
                    if (sSectionName.Length == 0)
                    {
                        break;
                    }
                    try
                    {
                        // The dictionary ignores case, so "Db" and "DB" both count as one section,
                        // and the second Add throws ArgumentException.
                        m_Sections.Add(sSectionName, sSectionName);
                    }
                    catch (ArgumentException)
                    {
                        throw new QUARATOR.Common.RGeneralException("Секция " + sSectionName.ToUpper() + " определена более одного раза в конфигурационном файле " + m_sFileName);
                    }
                    // The extra byte skips the terminating null. This relies on one byte per
                    // character, which holds for the ANSI strings read here.
                    pCur = IntPtr.Add(pCur, sSectionName.Length + 1);
                }
            }
            finally
            {
                // Runs on both success and exception, so the unmanaged buffer is always freed.
                if (pBuffer != IntPtr.Zero)
                {
                    Marshal.FreeHGlobal(pBuffer);
                }
            }
        }
        /// <summary>
        /// An empty or missing value gives 0. Otherwise Int32.Parse throws on text that is not a
        /// number or does not fit in an int.
        /// </summary>
        public int GetNumberValue(string sSectionName, string keyValue)
        {
            string sValue;
            int nValue = 0;
            sValue = GetValue(sSectionName, keyValue);
            if (sValue.Length > 0)
            {
                nValue = Int32.Parse(sValue);
            }
            return nValue;
        }

        public int GetNumberValue(string keyValue)
        {
            int nValue = 0;
            nValue = GetNumberValue(string.Empty, keyValue);
            return nValue;
        }


        public string GetValue(string keyValue)
        {
            return GetValue(string.Empty, keyValue);
        }

        public string GetValue(string fileSectionName, string fileKeyValue)
        {
            IDictionary<string, string> sectionValues;
            string value = string.Empty;
            string sectionName = fileSectionName;
            if (string.IsNullOrEmpty(sectionName))
            {
                sectionName = "COMMON";
            }
            sectionValues = GetSectionValues(sectionName, false);

            if (sectionValues != null)
            {
                // TryGetValue sets value to null when the key is absent, so it is reset to empty.
                // Callers get an empty string, never null.
                if (!sectionValues.TryGetValue(fileKeyValue, out value))
                {
                    value = string.Empty;
                }
            }
            return value;
        }

        /// <summary>
        /// Returns null for a section not found by Load, and that null is not cached.
        /// ignoreDuplicate only takes effect on the first call for a section, because later calls
        /// return the cached dictionary.
        /// </summary>
        public IDictionary<string, string> GetSectionValues(string sSectionName, bool ignoreDuplicate)
        {
            IntPtr pBuffer = IntPtr.Zero;
            int nDubKeyNum = 0;
            IDictionary<string, string> sectionValues = null;
            string sSection;
            // Reads from the file only when the section is known but not yet cached. Calling this
            // before Load fails, because both dictionaries are still null.
            if (!m_SectionsValues.TryGetValue(sSectionName, out sectionValues) && m_Sections.TryGetValue(sSectionName, out sSection))
            {
                sectionValues = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);
                const int nBufferSize = 32767;
                try
                {
                    pBuffer = Marshal.AllocHGlobal(nBufferSize);
                    IntPtr pCur = pBuffer;
                    NativeMethods.GetPrivateProfileSectionA(sSection, pCur, nBufferSize, m_sFileName);
                    for (; ; )
                    {
                        string sValueLine = Marshal.PtrToStringAnsi(pCur);
                        string sKeyName;
                        if (sValueLine.Length == 0)
                        {
                            break;
                        }
                        // Each line must contain exactly one '='. A line with none, or a value
                        // such as "a=b=c", throws.
                        string[] parts = sValueLine.Split(new char[] { '=' });
                        if (parts.Length != 2)
                        {
                            throw new QUARATOR.Common.RGeneralException(string.Format("Ошибка чтения конфигурационного файла: секция = {0}, значение = {1}", sSection, sValueLine));
                        }
                        try
                        {
                            sKeyName = parts[0];
                            // One counter covers the whole section: if A appears three times and
                            // then B twice, the keys stored are A, A1, A2, B, B3. If a generated
                            // name already exists, Add throws.
                            if (ignoreDuplicate && sectionValues.ContainsKey(sKeyName))
                            {
                                nDubKeyNum++;
                                sKeyName += nDubKeyNum.ToString();
                            }
                            sectionValues.Add(sKeyName, parts[1]);
                        }
                        catch (Exception ex)
                        {
                            throw new QUARATOR.Common.RGeneralException("Ошибка чтения конфигурационного файла: ключ = " + parts[0].ToUpper() + ", значение = " + parts[1] + ", ошибка = " + ex.Message);
                        }
                        pCur = IntPtr.Add(pCur, sValueLine.Length + 1);
                    }
                }
                finally
                {
                    if (pBuffer != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(pBuffer);
                    }
                }
                // Cached under the name the caller passed. The dictionary's comparer ignores case,
                // so other spellings of the name hit the same entry.
                m_SectionsValues.Add(sSectionName, sectionValues);
            }
            return sectionValues;
        }
        /// <summary>
        /// Getter for configuration file path
        /// </summary>
        public string ConfigFileName
        {
            get
            {
                return m_sFileName;
            }
        }
    }
}
