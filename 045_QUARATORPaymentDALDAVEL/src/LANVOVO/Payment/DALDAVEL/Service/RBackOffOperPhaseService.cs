using System.Data;
using QUARATOR.Business.BankOperation;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;

namespace LANVOVO.Payment.DALDAVEL.Service
{
    /// <summary>
    /// Откат документа доп. информации фазы ОД
    /// </summary>
    [RServiceName("SOURCEDOC.OperSourceDoc_Remove", AutoAddErrorParam = false)]
    public class RBackOffOperPhaseService : RExecServiceAdapter
    {
        /// <summary>
        /// Флаг полный откат
        /// </summary>
        bool fullRollback;
        /// <summary>
        /// Ошибки
        /// </summary>
        private string errors;
        /// <summary>
        /// Параметры ошибки
        /// </summary>
        private string errorPasrameters;

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="scriptState">Состояния выполнения скрипта</param>
        /// <param name="document">Документ операции</param>
        /// <param name="fullRollback">Полный откат</param>
        public RBackOffOperPhaseService(IScriptState scriptState, IOperationDocument document, bool fullRollback)
        {
            ScriptState = scriptState;
            this.fullRollback = fullRollback;
            Document = document;
        }

        /// <summary>
        /// Состояния выполнения скрипта
        /// </summary>
        [RNonServiceProperty()]
        public IScriptState ScriptState { get; set; }

        /// <summary>
        /// Документ операции
        /// </summary>
        [RNonServiceProperty()]
        public IOperationDocument Document { get; set; }

        /// <summary>
        /// Флаг полный откат
        /// </summary>
        [RServiceProperty("p_nFullRollback")]
        decimal RollbackFlag 
        { 
            get
            {
                // The flag is sent to the database as a number, 1 for a full rollback and 0
                // otherwise.
                return (fullRollback) ? 1 : 0;
            }
        }

        /// <summary>
        /// Код документа доп. информации фазы
        /// </summary>
        [RServiceProperty("p_SEID")]
        decimal? SEID
        {
            get
            {
                // The document must be an IDraftOperationDocument; otherwise the cast throws when
                // the parameters are read.
                return ((IDraftOperationDocument)Document).ID;
            }
        }

        /// <summary>
        /// Код операции
        /// </summary>
        [RServiceProperty("p_OPID")]
        decimal? OPID
        {
            get
            {
                return ScriptState.OPID;
            }
        }

        /// <summary>
        /// Код фазы
        /// </summary>
        [RServiceProperty("p_PHID")]
        decimal? PHID
        {
            get
            {
                // These casts throw if PHID, PHPV or IDTP on the script state are null, even
                // though the parameters are nullable.
                return (decimal)ScriptState.PHID;
            }
        }

        /// <summary>
        /// Версия фазы
        /// </summary>
        [RServiceProperty("p_PHPV")]
        decimal? PHPV
        {
            get
            {
                // A full rollback sends phase version 0 instead of the current version.
                return fullRollback ? 0 : (decimal)ScriptState.PHPV;
            }
        }

        /// <summary>
        /// Код события.
        /// </summary>
        [RServiceProperty("p_EMID")]
        decimal? EMID
        {
            get
            {
                return ScriptState.EMID;
            }
        }

        /// <summary>
        /// Тип типового процесса операции
        /// </summary>
        [RServiceProperty("p_IDTP")]
        decimal? IDTP
        {
            get
            {
                return (decimal)ScriptState.IDTP;
            }
        }

        /// <summary>
        /// Ошибки
        /// </summary>
        [RServiceProperty("p_sError", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Clob, Size = 4000)]
        public string Errors
        {
            get 
            { 
                // Output values that are null or empty come back as an empty string, so callers
                // can test length without a null check.
                if (string.IsNullOrEmpty(errors))
                {
                    errors = string.Empty;
                }

                return errors; 
            }

            set 
            { 
                errors = value; 
            }
        }

        /// <summary>
        /// Параметры ошибки
        /// </summary>
        [RServiceProperty("p_sErrorParameters", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Clob, Size = 4000)]
        public string ErrorParameters
        {
            get 
            { 
                if (string.IsNullOrEmpty(errorPasrameters))
                {
                    errorPasrameters = string.Empty;
                }

                return errorPasrameters; 
            }

            set 
            { 
                errorPasrameters = value; 
            }
        }
    }
}
