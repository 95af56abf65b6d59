using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine.Internal.Service
{
    /// <summary>
    /// Creates the next phase record. The caller's workplace and department go in and may be
    /// replaced by the procedure's values.
    /// </summary>
    [RServiceName("RMON.CreatePhaseExNew3")]
    class RCreatePhaseService : RExecServiceAdapter
    {
        /// <summary>
        /// ID операции
        /// </summary>
        [RServiceProperty("p_nOPID")]
        public long OperationID
        {
            get;
            set;
        }

        /// <summary>
        /// ID типовой операции
        /// </summary>
        [RServiceProperty("p_nOPTP")]
        public long TypicalOperationID
        {
            get;
            set;
        }

        /// <summary>
        /// Идентификатор пользователя из контекста операции
        /// </summary>
        [RServiceProperty("p_nBankOperationEMID")]
        public long BankOperationUserID
        {
            get;
            set;
        }

        /// <summary>
        /// Идентификатор рабочего места из контекста операции
        /// </summary>
        [RServiceProperty("p_nBankOperationOFID")]
        public long BankOperationWorkplaceID
        {
            get;
            set;
        }

        /// <summary>
        /// Идентификатор подразделения из контекста операции
        /// </summary>
        [RServiceProperty("p_nBankOperationOWID")]
        public long BankOperationDepartmentID
        {
            get;
            set;
        }

        /// <summary>
        /// Идентификатор обрабатываемого документа операции
        /// </summary>
        [RServiceProperty("p_nSEID")]
        public long? OperationDocumentID
        {
            get;
            set;
        }

        /// <summary>
        /// дата составления операционного дня
        /// </summary>
        [RServiceProperty("p_dtODDT")]
        public DateTime OperDate
        {
            get;
            set;
        }

        /// <summary>
        /// ID этапа, который должен выполниться
        /// </summary>
        [RServiceProperty("p_nPHID")]
        public int PhaseNumber
        {
            get;
            set;
        }

        /// <summary>
        /// ID этапа, после которого начинает выполняться
        /// данный этап
        /// </summary>
        [RServiceProperty("p_nPHPV")]
        public int PreviousPhaseNumber
        {
            get;
            set;
        }

        /// <summary>
        /// ID пользователя, от имени которого выполняется этап
        /// </summary>
        [RServiceProperty("p_nEMID")]
        public long UserID
        {
            get;
            set;
        }

        //----- input-output

        /// <summary>
        /// ID рабочего места, от имени которого выполняется этап
        /// </summary>
        [RServiceProperty("p_nOFID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Int64)]
        public long WorkplaceID
        {
            get;
            set;
        }

        /// <summary>
        /// ID подразделения, от имени которого выполняется этап
        /// </summary>
        [RServiceProperty("p_nOWID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Int64)]
        public long DepartmentID
        {
            get;
            set;
        }

        /// <summary>
        /// признак того, что операция является фиктивной
        /// </summary>
        [RServiceProperty("p_nVirtual")]
        public int Virtual
        {
            get;
            set;
        }

        //----- output

        /// <summary>
        /// флаг выполнения этапа операции
        /// </summary>
        [RServiceProperty("p_nFLAG", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Integer)]
        public int PhaseFlags
        {
            get;
            set;
        }

        /// <summary>
        /// произвольный комментарий к состоянию выполнения этапа операции
        /// </summary>
        [RServiceProperty("p_sCOMM", Direction = ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 254)]
        public string Comment
        {
            get;
            set;
        }

        /// <summary>
        /// Необходимость авто-запуска этапа
        /// </summary>
        [RServiceProperty("p_nAutoStart", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Integer)]
        private int AutoStart
        {
            get;
            set;
        }

        /// <summary>
        /// Excluded from procedure parameters; any nonzero AutoStart means true.
        /// </summary>
        [RNonServiceProperty]
        public bool IsAutoStart
        {
            get
            {
                return !(this.AutoStart == 0);
            }
        }
    }
}
