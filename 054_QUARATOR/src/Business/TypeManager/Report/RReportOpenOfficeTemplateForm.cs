/*
 * Marks the form as an OpenOffice template, which also sets the file-template bit, and sets its
 * .odt file filter.
 */
using QUARATOR.Common;

namespace QUARATOR.Business.TypeManager.Report
{
	public class RReportOpenOfficeTemplateForm : RReportTemplateForm
	{
		public RReportOpenOfficeTemplateForm(CydaLixReport report) : base(report)
		{
			IsOpenOfficeTemplate = true;
			templateFileFilter = "Шаблон OpenOffice  + |*.odt";
		}
	}
}
