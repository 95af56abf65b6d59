using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine.Internal.Service
{
    /// <summary>
    /// сервис обновления не проведенных операционных документов в эркаде RWorkspace
    /// </summary>
    [RServiceName("RMON.ResumeOperationNew2")]
    class ROperationResumeService : RExecServiceAdapter
    {
        /// <summary>
        /// ID операции
        /// </summary>
        [RServiceProperty("p_nOPID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal OperationID
        {
            get;
            set;
        }

        /// <summary>
        /// Passed as a number; CreatePhaseService calls the same flag fictitious.
        /// </summary>
        [RServiceProperty("p_nVirtual", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public Int32 IsVirtual
        {
            get;
            set;
        }

        /// <summary>
        /// Количество операционных документов, выделенных из драйвера операции для дальнейшего выполнения
        /// </summary>
        [RServiceProperty("p_nGRFL", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public Int32 OperationDocumentsCount
        {
            get;
            set;
        }

        /// <summary>
        /// первый ID операционного документа, выделенного из драйвера операции для дальнейшего выполнения
        /// </summary>
        [RServiceProperty("p_nSEID", Direction = ParameterDirection.Input, OutDbType = DbParameterType.Number)]
        public decimal? OperationDocumentID
        {
            get;
            set;
        }

        /// <summary>
        /// InputOutput: the procedure may return a changed mask into this property.
        /// </summary>
        [RServiceProperty("p_nFLAG", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public Int32 BankOperationMask
        {
            get;
            set;
        }
    }
}
