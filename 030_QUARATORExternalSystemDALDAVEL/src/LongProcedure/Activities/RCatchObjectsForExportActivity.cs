namespace QUARATOR.ExternalSystem.DALDAVEL.LongProcedure.Activities
{
    using System.Linq;
    using System.Text;
    using System.Windows.Forms;
    using QUARATOR.Activity.Core;
    using QUARATOR.Activity.Core.LongProcedure;
    using QUARATOR.Assistants;
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Business.ExternalSystem;
    using QUARATOR.Business.ReportSupply;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.BusinessOperation.Assistants;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;
    using QUARATOR.Core.UI;
    using QUARATOR.Core.UI.MessageControl;
    using QUARATOR.Core.UI.MessageControl.Providers;
    using QUARATOR.Utility;
    using QUARATOR.Utility.Activity;

    /// <summary>
    /// Обработка длительной процедуры для выгрузки АБС.
    /// </summary>
    public class RCatchObjectsForExportActivity : LongProcedureActivityBase
    {
        /// <summary>
        /// Параметры процедуры.
        /// </summary>
        private string sProcParams;

        /// <summary>
        /// Тип файла обмена.
        /// </summary>
        private StringWrapper objFLTP;

        /// <summary>
        /// Краткое имя отчета.
        /// </summary>
        private StringWrapper objReportShortName;

        /// <summary>
        /// Параметры отчета.
        /// </summary>
        private StringWrapper objReportParams;

        /// <summary>
        /// Ид файла.
        /// </summary>
        private NumberWrapper objFileId;

        /// <summary>
        /// Ид внешней системы.
        /// </summary>
        private NumberWrapper objExternalSystemId;

        /// <summary>
        /// Размер пачки.
        /// </summary>
        private NumberWrapper objBulkSize;

        /// <summary>
        /// Инициализирует новый экземпляр класса <see cref="QUARATOR.ExternalSystem.DALDAVEL.LongProcedure.Activities.RCatchObjectsForExportActivity"/>.
        /// </summary>
        /// <param name="scriptState">Переменные состояния выполнения операции.</param>
        public RCatchObjectsForExportActivity(IScriptState scriptState) : base(scriptState)
        {
        }

        /// <summary>
        ///   <p>Возвращает строку, содержащую имя процедуры.</p>
        /// </summary>
        /// <returns> string – Имя процедуры. </returns>
        protected override string GetProcedureName()
        {
            // The procedure name, the unique stack name and the rollback name are all the same
            // string, so the rollback runs the same procedure. It tells the two modes apart by the
            // rollback flag in the parameters.
            return "FILE_SEND.Export_CatchObjectsByRep_Phase";
        }

        /// <summary>
        ///   <p>Возвращает строку, содержащую уникальное имя процедуры, которое используется в стеке процедур.</p>
        /// </summary>
        /// <returns>string – Уникальное имя процедуры.</returns>
        protected override string GetProcedureUnicName()
        {
            // This name identifies the entry in the procedure stack. It must stay equal to the
            // rollback name so that a rollback finds the entry again.
            return "FILE_SEND.Export_CatchObjectsByRep_Phase";
        }

        /// <summary>
        ///   <p>Возвращает строку, содержащую имя процедуры отката.</p>
        /// </summary>
        /// <returns>string – Имя провцедуры отката.</returns>
        protected override string GetRollbackProcedureName()
        {
            return "FILE_SEND.Export_CatchObjectsByRep_Phase";
        }

        /// <summary>
        ///   <p>Возвращает строку, содержащую параметры процедуры.</p>
        /// </summary>
        /// <returns> string – Параметры процедуры.</returns>
        protected override string GetProcedureParams()
        {
            // This value is only filled in OnStarting, so calling it earlier returns null.
            return this.sProcParams;
        }

        /// <summary>
        ///   <p>Возвращает строку, содержащую параметры процедуры отката.</p>
        /// </summary>
        /// <returns> string – Параметры процедуры отката.</returns>
        protected override string GetRollbackProcedureParams()
        {
            // The rollback gets the exact string built for the forward run, including the rollback
            // flag taken at start time.
            return this.sProcParams;
        }

        /// <summary>
        /// Обрабатывает событие OnStarting.
        /// </summary>
        /// <param name="parameters">Параметры.</param>
        protected override void OnStarting(IActivityParameters parameters)
        {
            // The report short name, exchange file type and external system id are required. Each
            // missing one adds its own SM047 error, so several can be reported at once.
            if (this.ReportShortName == null || this.ReportShortName.IsNull)
            {
                this.ScriptState.AddError("SM047", "<null>^КраткоеИмяОтчета");
                this.Terminate();
            }

            if (this.FLTP == null || this.FLTP.IsNull)
            {
                this.ScriptState.AddError("SM047", "<null>^ТипФайлаОбмена");
                this.Terminate();
            }

            if (this.ExternalSystemId == null || this.ExternalSystemId.IsNull)
            {
                this.ScriptState.AddError("SM047", "<null>^ИдВнешнейСистемы");
                this.Terminate();
            }

            // The procedure reads its parameters by position, so the order of these
            // caret-separated fields must match it.
            StringBuilder paramsBuilded = new StringBuilder();

            paramsBuilded.Append(this.ScriptState.OPID);
            paramsBuilded.Append("^" + this.ScriptState.PHID);
            // FileId is not checked above, so a null wrapper or a null value shows up here.
            paramsBuilded.Append("^" + this.FileId.Value);
            // The rollback flag is sent as 1 or 0.
            paramsBuilded.Append("^" + (this.ScriptState.Rollback ? 1 : 0));
            // The external system id is cast to int, so any fractional part is dropped.
            paramsBuilded.Append("^" + (int)this.ExternalSystemId.Value.Value);
            // This reads the backing field directly. An unset bulk size shows up here, since it is
            // not checked above.
            paramsBuilded.Append("^" + this.objBulkSize.Value);
            // Example: a date of 5 March 2024 is sent as "05032024".
            paramsBuilded.Append("^" + this.ScriptState.ODDT.ToString("ddMMyyyy"));

            paramsBuilded.Append("^" + this.ReportShortName.Value);
            paramsBuilded.Append("^" + this.ReportParams.Value);
            // The exchange file type is the last field. A value containing '^' would shift the
            // positions read by the procedure.
            paramsBuilded.Append("^" + this.FLTP.Value);

            // The string is stored for both GetProcedureParams and GetRollbackProcedureParams.
            this.sProcParams = paramsBuilded.ToString();

            // The base start runs only after the parameters exist, because it may ask for them.
            base.OnStarting(parameters);
        }

        /// <summary>
        /// Gets or sets ТипФайлаОбмена - 25/03/2004 - Выгрузка из ЦПП/ВПП.
        /// </summary>
        [ActivityParameter(AlternativeName = "ТипФайлаОбмена")]
        public StringWrapper FLTP
        {
            get
            {
                return this.objFLTP;
            }

            set
            {
                this.objFLTP = value;
            }
        }

        /// <summary>
        /// Gets or sets КраткоеИмяОтчета - 25/03/2004 - Выгрузка из ЦПП/ВПП.
        /// </summary>
        [ActivityParameter(AlternativeName = "КраткоеИмяОтчета")]
        public StringWrapper ReportShortName
        {
            get
            {
                return this.objReportShortName;
            }

            set
            {
                this.objReportShortName = value;
            }
        }

        /// <summary>
        /// Gets or sets ПараметрыОтчета - 25/03/2004 - Выгрузка из ЦПП/ВПП.
        /// </summary>
        [ActivityParameter(AlternativeName = "ПараметрыОтчета")]
        public StringWrapper ReportParams
        {
            get
            {
                return this.objReportParams;
            }

            set
            {
                this.objReportParams = value;
            }
        }

        /// <summary>
        /// Gets or sets ИдФайла - 25/03/2004 - Выгрузка из ЦПП/ВПП.
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдФайла")]
        public NumberWrapper FileId
        {
            get
            {
                return this.objFileId;
            }

            set
            {
                this.objFileId = value;
            }
        }

        /// <summary>
        /// Gets or sets ИдВнешнейСистемы - 25/03/2004 - Выгрузка из ЦПП/ВПП.
        /// </summary>
        [ActivityParameter(AlternativeName = "ИдВнешнейСистемы")]
        public NumberWrapper ExternalSystemId
        {
            get
            {
                return this.objExternalSystemId;
            }

            set
            {
                this.objExternalSystemId = value;
            }
        }

        /// <summary>
        /// Gets or sets РазмерПачки - 25/03/2004 - Выгрузка из ЦПП/ВПП.
        /// </summary>
        [ActivityParameter(AlternativeName = "РазмерПачки")]
        public NumberWrapper BulkSize
        {
            get
            {
                return this.objBulkSize;
            }

            set
            {
                this.objBulkSize = value;
            }
        }
    }
}
