namespace LANVOVO.Financial.DALDAVEL.Service
{
    using System;
    using System.Data;
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Business.TypeManager;
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.Core.OperationEngine;

    /// <summary>
    /// Сервис отката фазы (приход с сервера)
    /// </summary>
    [RServiceName("SOURCEDOC.OperSourceDoc_Remove", AutoAddErrorParam = false)]
    class RBackOffOperPhaseService : RExecServiceAdapter
    {
        /// <summary>
        /// Флаг полного отката
        /// </summary>
        private bool fullRollback;

        /// <summary>
        /// Конструктор 
        /// </summary>
        public RBackOffOperPhaseService(IScriptState scriptState, IOperationDocument document, bool fullRollback)
        {
            this.ScriptState = scriptState;
            this.fullRollback = fullRollback;
            this.Document = document;
        }

        /// <summary>
        /// Состояние скрипта
        /// </summary>
        [RNonServiceProperty]
        public IScriptState ScriptState { get; set; }

        /// <summary>
        /// Документ фазы
        /// </summary>
        [RNonServiceProperty]
        public QUARATOR.Business.BankOperation.IOperationDocument Document { get; set; }

        /// <summary>
        /// Параметр флага полного отката
        /// </summary>
        [RServiceProperty("p_nFullRollback")]
        private decimal RollbackFlag
        {
            get
            {
                // The server expects a numeric flag, 1 for a full rollback and 0 for a partial
                // one.
                return this.fullRollback ? 1 : 0;
            }
        }

        /// <summary>
        /// Параметр
        /// ID платежного документа фазы
        /// </summary>
        [RServiceProperty("p_SEID")]
        private decimal? SEID
        {
            get
            {
                // Document must be set before the service runs, or this getter throws.
                return this.Document.ID;
            }
        }

        /// <summary>
        /// Параметр
        /// ID Операции технологии
        /// </summary>
        [RServiceProperty("p_OPID")]
        private decimal? OPID
        {
            get
            {
                return this.ScriptState.OPID;
            }
        }

        /// <summary>
        /// Параметр
        /// ID фазы операции
        /// </summary>
        [RServiceProperty("p_PHID")]
        private decimal? PHID
        {
            get
            {
                return this.ScriptState.PHID;
            }
        }

        /// <summary>
        /// Параметр
        /// ID типовой фазы
        /// </summary>
        [RServiceProperty("p_PHPV")]
        private decimal? PHPV
        {
            get
            {
                // On a full rollback the typical-phase ID is sent as 0 instead of the current
                // phase, so the server does not limit the rollback to one phase.
                return this.fullRollback ? 0 : this.ScriptState.PHPV;
            }
        }

        /// <summary>
        /// Параметр
        /// ID операции
        /// </summary>
        [RServiceProperty("p_EMID")]
        private decimal? EMID
        {
            get
            {
                return this.ScriptState.EMID;
            }
        }

        /// <summary>
        /// Параметр
        /// ID типовой операции
        /// </summary>
        [RServiceProperty("p_IDTP")]
        private decimal? IDTP
        {
            get
            {
                // The explicit cast expects IDTP to have a value; a null IDTP throws
                // InvalidOperationException before the call.
                return (decimal)this.ScriptState.IDTP;
            }
        }

        /// <summary>
        /// Параметр. Ошибки
        /// </summary>
        private string errors;
        /// <summary>
        /// Параметр. Ошибки
        /// </summary>
        [RServiceProperty("p_sError", Direction = ParameterDirection.Output, OutDbType = DbParameterType.String, Size = 4000)]
        public string Errors
        {
            get 
            {
                // Callers always get an empty string instead of null when the server returned no
                // errors.
                if (String.IsNullOrEmpty(errors))
                {
                    this.errors = String.Empty;
                }

                return errors;
            }

            set
            {
                this.errors = value;
            }
        }

        /// <summary>
        /// Параметр. Параметры ошибок
        /// </summary>
        private string errorPasrameters;
        /// <summary>
        /// Параметр. Параметры ошибок
        /// </summary>
        [RServiceProperty("p_sErrorParameters", Direction = ParameterDirection.Output, OutDbType = DbParameterType.String, Size = 4000)]
        public string ErrorParameters
        {
            get 
            {
                // The same null-to-empty rule as for Errors applies to the error parameters.
                if (String.IsNullOrEmpty(errorPasrameters))
                {
                    this.errorPasrameters = String.Empty;
                }

            return errorPasrameters; }
            set { errorPasrameters = value; }
        }
    }
}
