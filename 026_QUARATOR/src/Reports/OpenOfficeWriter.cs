using System;
using System.Collections.Generic;
using unoidl.com.sun.star.beans;
using unoidl.com.sun.star.document;
using unoidl.com.sun.star.frame;
using unoidl.com.sun.star.lang;
using unoidl.com.sun.star.text;
using unoidl.com.sun.star.util;
using unoidl.com.sun.star.view;

namespace QUARATOR.Reports
{
    /// <summary>
    /// Text documents of the OpenOffice writer: opening a template, joining filled copies into one
    /// document, saving in the formats of OpenOfficeExportFormatTypes, printing and closing
    /// </summary>
    public static class OpenOfficeWriter
    {
        private const string ServiceManagerProgID = "com.sun.star.ServiceManager";

        /// <summary>
        /// Export filters by the format codes of OpenOfficeExportFormatTypes
        /// </summary>
        private static readonly Dictionary<int, string> Filters = new Dictionary<int, string>
        {
            { 0, "writer8" },
            { 1, "MS Word 97" },
            { 2, "Rich Text Format" },
            { 3, "writer_pdf_Export" },
            { 4, "Text (encoded)" },
        };

        /// <summary>
        /// Character sets of the text format by the encodings of OpenOfficeExportFormatTypes
        /// </summary>
        private static readonly Dictionary<string, string> TextCharsets = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { "windows-1251", "MS_1251" },
            { "cp866", "IBM_866" },
            { "utf-8", "UTF8" },
        };

        private static XComponentLoader m_Desktop;

        /// <summary>
        /// Whether the office program is registered on this computer
        /// </summary>
        public static bool IsOOoInstalled()
        {
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(ServiceManagerProgID + @"\CLSID"))
                return key != null;
        }

        /// <summary>
        /// A new empty text document
        /// </summary>
        public static XComponent NewFile(bool visible)
        {
            return Load("private:factory/swriter", visible);
        }

        /// <summary>
        /// A new document from the template, hidden
        /// </summary>
        public static XComponent OpenFile(string templatePath)
        {
            return Load(ToUrl(templatePath), false, Property("AsTemplate", true));
        }

        /// <summary>
        /// Adds the document saved in the file at the end of the final document
        /// </summary>
        public static void AddDocument(XComponent finalFile, string fileName)
        {
            XTextCursor cursor = ((XTextDocument)finalFile).getText().createTextCursor();
            cursor.gotoEnd(false);
            ((XDocumentInsertable)cursor).insertDocumentFromURL(ToUrl(fileName), new PropertyValue[0]);
        }

        /// <summary>
        /// Saves the document in the writer's own format and closes it
        /// </summary>
        public static void SaveAsAndClose(XComponent document, string fileName)
        {
            SaveAsAndClose(document, fileName, 0, null);
        }

        /// <summary>
        /// Saves the document in the format of the code (OpenOfficeExportFormatTypes) and closes it;
        /// the text format takes the encoding given
        /// </summary>
        public static void SaveAsAndClose(XComponent document, string fileName, int formatCode, string encoding)
        {
            string filter;
            if (!Filters.TryGetValue(formatCode, out filter))
                throw new ArgumentException("Неизвестный формат вывода OpenOffice " + formatCode);
            List<PropertyValue> arguments = new List<PropertyValue> { Property("FilterName", filter), Property("Overwrite", true) };
            string charset;
            if (!string.IsNullOrEmpty(encoding) && TextCharsets.TryGetValue(encoding, out charset))
                arguments.Add(Property("FilterOptions", charset));
            ((XStorable)document).storeToURL(ToUrl(fileName), arguments.ToArray());
            Close(document);
        }

        /// <summary>
        /// Prints the document in the copies given and closes it
        /// </summary>
        public static void PrintDocumentOnTray(XComponent document, int copies)
        {
            ((XPrintable)document).print(new[] { Property("CopyCount", (short)copies), Property("Wait", true) });
            Close(document);
        }

        private static void Close(XComponent document)
        {
            ((XCloseable)document).close(true);
        }

        private static XComponent Load(string url, bool visible, params PropertyValue[] arguments)
        {
            List<PropertyValue> all = new List<PropertyValue>(arguments) { Property("Hidden", !visible) };
            return Desktop.loadComponentFromURL(url, "_blank", 0, all.ToArray());
        }

        /// <summary>
        /// The office program's desktop, started on first use
        /// </summary>
        private static XComponentLoader Desktop
        {
            get
            {
                if (m_Desktop == null)
                {
                    unoidl.com.sun.star.uno.XComponentContext context = uno.util.Bootstrap.bootstrap();
                    m_Desktop = (XComponentLoader)context.getServiceManager().createInstanceWithContext("com.sun.star.frame.Desktop", context);
                }
                return m_Desktop;
            }
        }

        private static PropertyValue Property(string name, object value)
        {
            return new PropertyValue { Name = name, Value = new uno.Any(value) };
        }

        private static string ToUrl(string path)
        {
            return new Uri(System.IO.Path.GetFullPath(path)).AbsoluteUri;
        }
    }
}
