/*
 * Runs the stored procedure REPORT_MANAGER.GenerateTableDataByReport as a long procedure under the
 * unique name TABLE_DATA_GENERATION. OnStarting builds the procedure's caret-separated parameter
 * string from the script state and the two script parameters. It stores the string in sProcParams
 * before handing control to base.OnStarting. GetProcedureParams only returns that cached string,
 * so it is null until OnStarting has run.
 */
using System;
using System.Text;
using QUARATOR.Core;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Activity.Core.LongProcedure
{
    public class RTableDataGenerationActivity : LongProcedureActivityBase
	{
	    public RTableDataGenerationActivity(IScriptState scriptState) : base(scriptState)
	    {
	    }

	    /// <summary>
	    /// Parameter string built by OnStarting and returned unchanged by GetProcedureParams.
	    /// </summary>
	    private string sProcParams;

        #region внешние параметры для логики

        /// <summary>
        /// КраткоеИмяОтчета
        /// </summary>
        [ActivityParameter(AlternativeName = "КраткоеИмяОтчета")]
        public QUARATOR.Core.StringWrapper ReportShortName
        {
            get { return objReportShortName; }
            set { objReportShortName = value; }
        }

        /// <summary>
        /// ТранслироватьВЭтапОшибкиДобавленияЗаписей
        /// </summary>
        [ActivityParameter(AlternativeName = "ТранслироватьВЭтапОшибкиДобавленияЗаписей")]
        public QUARATOR.Core.NumberWrapper ForallErrorsAsPhaseError
        {
            get { return objForallErrorsAsPhaseError; }
            set { objForallErrorsAsPhaseError = value; }
        }

        #region fileds

        private QUARATOR.Core.StringWrapper objReportShortName;

        private QUARATOR.Core.NumberWrapper objForallErrorsAsPhaseError;

        #endregion

        #endregion

        #region protected methods

        /// <summary>
		/// Возвращает имя процедуры выполнения как она регистрируется в системмном каталоге
		/// REPORT_MANAGER.GenerateTableDataByReport
		/// </summary>
		/// <returns>Имя процедуры выполнения</returns>
        protected override string GetProcedureName()
        {
            return "REPORT_MANAGER.GenerateTableDataByReport";
        }

        protected override string GetProcedureUnicName()
		{
			return "TABLE_DATA_GENERATION";
		}

        /// <summary>
        /// Формирование строки параметров для хранимой процедуры расчета
        /// </summary>
        /// <returns>Строка параметров для хранимой процедуры</returns>
        protected override string GetProcedureParams()
        {
			return sProcParams;
        }

        /// <summary>
		/// Задача запуска выполнения расчета
		/// </summary>
		/// <param name="parameters"></param>
        protected override void OnStarting(IActivityParameters parameters)
        {
            // A missing report name records error SM047 and requests termination. There is no
            // return here, so the parameter string is still built afterwards.
            if (ReportShortName.IsNull)
            {
                ScriptState.AddError("SM047", "<null>^КраткоеИмяОтчета");
                Terminate();
            }

			// Field order is OPID, PHID, logging flag, rollback flag, report short name,
			// error-translation flag. For example, OPID 5, PHID 7, logging on, rollback off, name
			// R1 and flag 1 give "5^7^1^0^R1^1".
			var paramBuilder = new StringBuilder();
            //OPID
            paramBuilder.Append(ScriptState.OPID);
            //PHID
            paramBuilder.Append("^" + ScriptState.PHID);
            //Вести лог ошибок
            paramBuilder.Append("^" + (ScriptState.Logging ? 1 : 0));
            //Откатывать транзакции при ошибках
            paramBuilder.Append("^" + (ScriptState.Rollback ? 1 : 0));
			//Краткое имя отчета
			paramBuilder.Append("^" + ReportShortName.Value);

            // An empty flag is sent as 0. Otherwise the number is converted with Convert.ToInt32,
            // which rounds a fractional value to the nearest integer rather than truncating it.
            paramBuilder.Append("^" + (ForallErrorsAsPhaseError.Value == null ? 0 : Convert.ToInt32(ForallErrorsAsPhaseError.Value.Value)));
			
            // The string is cached before base.OnStarting runs, so it is already in place for
            // whatever the base start does next.
            sProcParams = paramBuilder.ToString();
            base.OnStarting(parameters);
        }

        #endregion
	}
}
