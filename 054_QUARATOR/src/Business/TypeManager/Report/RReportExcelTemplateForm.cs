/*
 * Template form for Excel files. The constructor sets IsExcelTemplate, which also sets the
 * file-template bit and clears the Crystal, Word and Gupta bits, and then sets the Excel file
 * filter. Its export list is built once and cached.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Reports;

namespace QUARATOR.Business.TypeManager.Report
{
	public class RReportExcelTemplateForm : RReportTemplateForm
	{
		private ReadOnlyCollection<RAvailableExportFormats> _availableExportFormats;

		public RReportExcelTemplateForm(CydaLixReport report) : base(report)
		{
			this.IsExcelTemplate = true;
			templateFileFilter = "Excel  + |*.xls*";
		}

		/// <summary>
		/// Возвращает доступные формы экспорта данных.
		/// </summary>
		public override ReadOnlyCollection<RAvailableExportFormats> AvailableExportFormats
		{
			get
			{
				// Six formats in a fixed order. The list is created on the first read, and the
				// same read-only instance is returned afterwards.
				if (_availableExportFormats == null)
				{
					List<RAvailableExportFormats> result = new List<RAvailableExportFormats>();
					//В формат XLS
					result.Add(RAvailableExportFormats.Xls);

					//В документ обычный
					result.Add(RAvailableExportFormats.Doc);
					result.Add(RAvailableExportFormats.Docx);

					//В документ по шаблону
					result.Add(RAvailableExportFormats.DocPackageByTemplate);
					result.Add(RAvailableExportFormats.DocxPackageByTemplate);

					//Формат rtf
					result.Add(RAvailableExportFormats.Rtf);
					_availableExportFormats = new ReadOnlyCollection<RAvailableExportFormats>(result);
				}
				return _availableExportFormats;
			}
		}
	}
}
