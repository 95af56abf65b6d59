/*
 * Fills the base report settings from the REPORTGENERATOR parameter of the script's bank
 * operation. ConvertParam runs the base conversion, applies the input-parameter flag, reads the
 * operation's generator text and takes the report name from its header. It then walks the numbered
 * Parameter blocks, joins each block's numbered values with commas and stores the resulting
 * "name=value;" string in ParametersStringBase.
 */
using System;
using QUARATOR.Collection;
using QUARATOR.CoreActivities;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Business.TypeManager;
using QUARATOR.Core.DataBaseEngine;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Core;
using QUARATOR.DataObjects.TypeManager.Report;
using QUARATOR.Business.BankOperation;
using QUARATOR.BankOperation;
using QUARATOR.Core.Tools;
using System.Text.RegularExpressions;
using QUARATOR.ExternalSystem;
using QUARATOR.DataObjects.TypeManager.BankOperation;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.ReportGeneration.ReportExec
{
	/// <summary>
	/// Формирование отчета по настройкам генератора отчетов операции
	/// </summary>
	public class ProgramReportGeneratingActivity : RBaseReportActivity
	{
		public ProgramReportGeneratingActivity(IScriptState ss)
			: base(ss)
		{ }
        
        #region Определение параметров
        
        /// <summary>
        /// Defaults to false; ConvertParam passes it to InputParamConvert.
        /// </summary>
        BoolWrapper _inputParam = new BoolWrapper(false);

        /// <summary>
        /// Ввод параметра 
        /// </summary>
        [ActivityParameter(AlternativeName = "ВводПараметров")]
        public BoolWrapper InputParam
        {
            get
            {
                return _inputParam;
            }
            set
            {
                _inputParam = value;
            }
        }

        #endregion
		
		/// <summary>
		/// Calls the protected ConvertParam from a public method.
		/// </summary>
		public void test()
		{
			ConvertParam();
		}

		protected override void ConvertParam()
		{
			base.ConvertParam();
            InputParamConvert(InputParam);

            string tmp = String.Empty;
            string str = GetReportGeneratorInfo(ScriptState.OPID);

            // Group 2 is the second ¤-separated field after the header's number, e.g.
            // "EndReportGeneratorInfoHeader> 7¤A¤Sales¤" gives the report name "Sales"; with no
            // match the name is an empty string.
            Match rt = Regex.Match(str, @"EndReportGeneratorInfoHeader>\s*\d+¤(.*?)¤(.*?)¤");
            ReportNameBase = rt.Groups[2].Value;

            int p = 1;
            // Blocks are read as Parameter1, Parameter2, … and the loop stops at the first number
            // not present in the text.
            while (str.Contains("Parameter" + p + ">"))
            {
                // Group 1 is the parameter's name, and group 3 is the body between <EndParameter>
                // and the numbered closing tag, which holds its values.
                Match parm = Regex.Match(str, @"<Parameter" + p + @">\d+¤(.*?)¤(.*?)<EndParameter>(.*?)<EndParameter" + p + ">");
                string parmName = parm.Groups[1].Value;

                int i = 1;
                string parmValue = String.Empty;
                // Values are joined in number order with commas, e.g. ParameterValue1 "10" and
                // ParameterValue2 "20" give "10,20".
                while (parm.Groups[3].Value.Contains("ParameterValue" + i + ">"))
                {
                    if (i != 1)
                    {
                        parmValue += ',';
                    }
                    Match mw = Regex.Match(parm.Groups[3].Value, @"<ParameterValue" + i + @">(.*)<EndParameterValue" + i + ">");
                    parmValue += mw.Groups[1].Value;
                    i++;
                }

                p++;
                // A parameter without any values is left out, so for one filled parameter the
                // result is like "Счет=10,20;".
                if (!String.IsNullOrEmpty(parmValue))
                {
                    tmp += parmName + '=' + parmValue + ";";
                }
            }

            ParametersStringBase = tmp;
			CloseMasterWindowIfOkBase = true;
        }

        /// <summary>
        /// Loads the operation by OPID, cast to long, and returns the raw text of its
        /// REPORTGENERATOR parameter.
        /// </summary>
        static string GetReportGeneratorInfo(decimal nOPID)
        {
            IBankOperation op = RBankOperation.GetOperation((long)nOPID);

            RBankOperationParameter rr = new RBankOperationParameter(op, "REPORTGENERATOR");
            return rr.Value;
        }
    }
}
