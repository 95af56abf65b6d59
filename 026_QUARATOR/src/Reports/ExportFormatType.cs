using System;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;

namespace QUARATOR.Reports
{
    /// <summary>
    /// Формат файла, в который инструмент экспорта выводит отчет.
    /// Value - код формата у своего инструмента, TreeCardRId - имя формата, под которым он
    /// сохраняется в настройках вывода.
    /// </summary>
    public class ExportFormatType
    {
        private readonly string[] m_EncodingNames;
        private ObservableCollection<Encoding> m_EncodingCollection;

        public ExportFormatType(int value, string name, string extension, params string[] encodings)
            : this(value, name, name, extension, encodings)
        {
        }

        public ExportFormatType(int value, string name, string treeCardRId, string extension, params string[] encodings)
        {
            Value = value;
            Name = name;
            TreeCardRId = treeCardRId;
            Extension = extension;
            m_EncodingNames = encodings ?? new string[0];
        }

        public int Value { get; private set; }

        public string Name { get; private set; }

        public string TreeCardRId { get; private set; }

        /// <summary>
        /// Расширение файла с точкой, например ".pdf".
        /// </summary>
        public string Extension { get; private set; }

        /// <summary>
        /// Кодировки, в которых может быть сохранен файл; первая - по умолчанию.
        /// </summary>
        public ObservableCollection<Encoding> EncodingCollection
        {
            get
            {
                if (m_EncodingCollection == null)
                {
                    m_EncodingCollection = new ObservableCollection<Encoding>(m_EncodingNames.Select(Encoding.GetEncoding));
                }
                return m_EncodingCollection;
            }
        }

        /// <summary>
        /// Путь сохранения с расширением этого формата: "C:\a\rep" и "C:\a\rep.tmp" дают
        /// "C:\a\rep.pdf" для PDF; путь с нужным расширением не меняется.
        /// </summary>
        public string GetRealPath(string savePath)
        {
            if (string.IsNullOrEmpty(savePath) || string.IsNullOrEmpty(Extension))
            {
                return savePath;
            }
            if (string.Equals(Path.GetExtension(savePath), Extension, StringComparison.OrdinalIgnoreCase))
            {
                return savePath;
            }
            return Path.ChangeExtension(savePath, Extension);
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// Форматы файла одного инструмента экспорта.
    /// </summary>
    public class ExportFormatTypeCollection : ObservableCollection<ExportFormatType>
    {
        /// <summary>
        /// Формат по имени, под которым он сохранен в настройках (без учета регистра), или null.
        /// </summary>
        public ExportFormatType FindBy3CardRId(string id)
        {
            return this.FirstOrDefault(f => string.Equals(f.TreeCardRId, id, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Формат по коду или null.
        /// </summary>
        public ExportFormatType FindByValue(int value)
        {
            return this.FirstOrDefault(f => f.Value == value);
        }
    }

    /// <summary>
    /// Форматы вывода в файл инструмента ЗCardR.
    /// </summary>
    public class ThreeCardRExportFormatTypes : ExportFormatTypeCollection
    {
        public ThreeCardRExportFormatTypes()
        {
            Add(new ExportFormatType(1, "TXT", ".txt", "windows-1251", "cp866"));
            Add(new ExportFormatType(2, "CSV", ".csv", "windows-1251", "cp866"));
            Add(new ExportFormatType(3, "DBF", ".dbf", "cp866", "windows-1251"));
            Add(new ExportFormatType(4, "WORD", ".doc"));
            Add(new ExportFormatType(6, "HTML", ".html"));
            Add(new ExportFormatType(7, "PDF", ".pdf"));
            Add(new ExportFormatType(8, "RTF", ".rtf"));
            Add(new ExportFormatType(9, "Excel", ".xls"));
        }
    }

    /// <summary>
    /// Форматы вывода в файл отчетов Gupta.
    /// </summary>
    public class GyptaExportFormatTypes : ExportFormatTypeCollection
    {
        public GyptaExportFormatTypes()
        {
            Add(new ExportFormatType(1, "TXT", ".txt", "windows-1251", "cp866"));
            Add(new ExportFormatType(8, "RTF", ".rtf"));
        }
    }

    /// <summary>
    /// Форматы вывода в файл через OpenOffice; код формата передается в OpenOfficeWriter.
    /// </summary>
    public class OpenOfficeExportFormatTypes : ExportFormatTypeCollection
    {
        public OpenOfficeExportFormatTypes()
        {
            Add(new ExportFormatType(0, "ODT", ".odt"));
            Add(new ExportFormatType(1, "Word", "WORD", ".doc"));
            Add(new ExportFormatType(2, "RTF", ".rtf"));
            Add(new ExportFormatType(3, "PDF", ".pdf"));
            Add(new ExportFormatType(4, "TXT", ".txt", "windows-1251", "cp866", "utf-8"));
        }
    }
}
