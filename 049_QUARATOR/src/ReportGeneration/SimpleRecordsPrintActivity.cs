/*
 * Prints one named report whose settings arrive as named activity parameters, for example from
 * FinItemPrintViewModel. ConvertParam copies the report name, parameter string, copy count and
 * output mode into the base report settings, substituting defaults for missing values. It also
 * sets the filter display mode and asks for the master window to close after success.
 */
using QUARATOR.CoreActivities;
using QUARATOR.Activity.Core;
using QUARATOR.Common;
using QUARATOR.Core;
using QUARATOR.Core.ReferenceProvider;
using QUARATOR.Business.TypeManager;
using QUARATOR.DataObjects.TypeManager;
using QUARATOR.Core.Tools;
using System.Windows;
using System.Windows.Threading;
using System.Data.SqlTypes;
using QUARATOR.Core.DataBaseEngine;
using QUARATOR.Business.TypeManager.Report;
using QUARATOR.Core.OperationEngine;
using QUARATOR.DataObjects.TypeManager.BankOperation;

namespace QUARATOR.ReportGeneration
{
	/// <summary>
	/// Печать отчета по финдокументам операции
	/// </summary>
	public class SimpleRecordsPrintActivity : RBaseReportActivity
	{
		
		public SimpleRecordsPrintActivity(IScriptState scriptState)
			: base(scriptState)
		{
		}

		#region Параметры

		private StringWrapper _reportName = new StringWrapper();
		
		
        
        /// <summary>
		/// Имя отчета
		/// </summary>
        [ActivityParameter(AlternativeName = "ИмяОтчета")]
		protected virtual StringWrapper ReportName
		{
			get { return _reportName; }
			set  { _reportName = value; }
		}

		private NumberWrapper _outputMode = new NumberWrapper();

		/// <summary>
		/// Режим вывода
		/// </summary>
		[ActivityParameter(AlternativeName = "РежимВывода")]
		public NumberWrapper OutputMode
		{
			get { return _outputMode; }
			set { _outputMode = value; }
		}

		private StringWrapper _outputDevice = new StringWrapper();

		[ActivityParameter(AlternativeName = "OutputDeviceName")]
		public StringWrapper OutputDevice
		{
			get { return _outputDevice; }
			set { _outputDevice = value; }
		}


		/// <summary>
		/// Список параметров отчета
		/// </summary>
		StringWrapper _parametersString = new StringWrapper();
		[ActivityParameter(AlternativeName = "ПараметрыОтчета")]
		protected virtual StringWrapper ParametersString
		{
			get { return _parametersString; }
			set { _parametersString = value; }
		}

		/// <summary>
		/// One copy unless a caller sets another value.
		/// </summary>
		private NumberWrapper _copies = new NumberWrapper(1);
		

		/// <summary>
		/// Количество копий
		/// </summary>
		public NumberWrapper Copies
		{
			get { return _copies; }
			set { _copies = value; }
		}

		#endregion

		protected override void ConvertParam()
		{
			base.ConvertParam();
			// A missing name or parameter string becomes empty, and a missing copy count becomes
			// 1.
			ReportNameBase = ReportName.Value ?? string.Empty;
			ParametersStringBase = ParametersString.Value ?? string.Empty;
			PrintCopiesBase = (int)(Copies.Value ?? 1);
			OutputModeConvert(OutputMode, OutputDevice);
			// The filter mode is fixed to "ShowIfNecessary" for every run of this activity.
			ShowFilterBase = "ShowIfNecessary";
			CloseMasterWindowIfOkBase = true;
		}


	}
}
