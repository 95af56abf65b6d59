/*
 * Report form of usage Form. It reuses the filter form's parameter-instruction handling and
 * differs only in its kind flags and in building its default instructions with false instead of
 * true.
 */
using System.Data.SqlTypes;
using System.Xml.Serialization;

using QUARATOR.Collection;
using QUARATOR.Core;
using QUARATOR.BusinessFactory;
using QUARATOR.Common;
using QUARATOR.Print;
using QUARATOR.Unity.Core;
using QUARATOR.TypeManager.Report;


namespace QUARATOR.Business.TypeManager.Report
{ 
    public class RReportFormForm : RReportFilterForm
	{
        public RReportFormForm(CydaLixReport report):base(report)
        {
            IsXamlForm = true;
            Using = FormUsing.Form;
        }
		protected override RParameterXamlBildingInstructionCollection GetDefaultInstruction()
		{
			return new RParameterXamlBildingInstructionCollection(Report.Parameters, false);
		}
	}
}
