/*
 * Marks the form as a Gupta template, which also sets the file-template bit, and sets its .qrp
 * file filter.
 */
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.Report
{
	public class RReportGuptaTemplateForm : RReportTemplateForm
	{
		public RReportGuptaTemplateForm(CydaLixReport report) : base(report)
		{
			IsGuptaTemplate = true;
			templateFileFilter = "Шаблон Gupta  + |*.qrp";
		}
	}
}
