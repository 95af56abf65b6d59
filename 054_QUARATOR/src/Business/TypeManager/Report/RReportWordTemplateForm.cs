/*
 * Template form for Word documents. The constructor sets IsWordTemplate, which also sets the
 * file-template bit and clears the Excel, Crystal and Gupta bits, and it sets a filter covering
 * .doc, .dot, .docx, .dotx and all files. It adds the NewWordDocumentForEachRecord option, kept as
 * a bit in the shared Flags, and a nullable IsWordDocumentHasWindins value. It offers a cached
 * list of seven export formats.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Reports;

namespace QUARATOR.Business.TypeManager.Report
{
    public class RReportWordTemplateForm : RReportTemplateForm
    {
        private ReadOnlyCollection<RAvailableExportFormats> _availableExportFormats;
        public bool? IsWordDocumentHasWindins { get; set; }

        /// <summary>
        /// Определяет нужно ли создать новый WORD документ начирая с Windings для каждой новой записи
        /// Актуально в режиме реального времени.
        /// </summary>
        public bool NewWordDocumentForEachRecord
        {
            // Kept in the same Flags bit set as the form kind, so it is saved and loaded wherever
            // Flags is.
            get { return BitUtility.BitGet(_flags, RReportFormFlags.NewWordDocumentForEachRecord); }
            set
            {
                Flags = BitUtility.SetFlag(_flags, RReportFormFlags.NewWordDocumentForEachRecord, value);
                NotifyPropertyChanged(() => NewWordDocumentForEachRecord);
            }
        }

        public RReportWordTemplateForm(CydaLixReport report) : base(report)
        {
            IsWordTemplate = true;
            templateFileFilter = "Word 2003  документ |*.Doc|Word 2003 шаблон |*.Dot|Word  документ |*.Docx|Word шаблон |*.Dotx|Все файлы |*.*";
        }

        /// <summary>
        /// Возвращает доступные формы экспорта данных.
        /// </summary>
        public override ReadOnlyCollection<RAvailableExportFormats> AvailableExportFormats
        {
            get
            {
                // Seven formats in a fixed order, built on the first read and returned afterwards
                // as the same read-only instance.
                if (_availableExportFormats == null)
                {
                    List<RAvailableExportFormats> result = new List<RAvailableExportFormats>();

                    //Можно создавать отчет в любом формате
                    result.Add(RAvailableExportFormats.Pdf);
                    result.Add(RAvailableExportFormats.Xml);
                    result.Add(RAvailableExportFormats.Html);
                    result.Add(RAvailableExportFormats.TxtWindows);
                    result.Add(RAvailableExportFormats.Doc);
                    result.Add(RAvailableExportFormats.Rtf);
                    result.Add(RAvailableExportFormats.PackageComplete);

                    _availableExportFormats = new ReadOnlyCollection<RAvailableExportFormats>(result);
                }
                return _availableExportFormats;
            }
        }
    }
}
