/*
 * Shared base for file-template forms. It fixes Using to Other and exposes the file filter string
 * that each subclass constructor writes into templateFileFilter.
 */
using QUARATOR.Common;
using QUARATOR.Core;

namespace QUARATOR.Business.TypeManager.Report
{
	public abstract class RReportTemplateForm : RReportForm
	{
		internal string templateFileFilter;
		public string TemplateFileFilter
		{
			get { return templateFileFilter; }
		}
		protected RReportTemplateForm(CydaLixReport report) : base(report)
		{
			Using = FormUsing.Other;
		}
	}
}
