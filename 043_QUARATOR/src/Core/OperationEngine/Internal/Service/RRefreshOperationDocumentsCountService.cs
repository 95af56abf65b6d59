using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine.Internal.Service
{
    /// <summary>
    /// Обновление документом операции в эркаде RWorkspace
    /// </summary>
    [RServiceName("RMON.ChangeElementsCount", AutoAddErrorParam = false)]
    class RRefreshOperationDocumentsCountService : RExecServiceAdapter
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
        /// Количество операционных документов, выделенных из драйвера операции для дальнейшего выполнения
        /// </summary>
        [RServiceProperty("p_nNewGRFL", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal OperationDocumentsCount
        {
            get;
            set;
        }

        /// <summary>
        /// первый ID операционного документа, выделенного из драйвера операции для дальнейшего выполнения
        /// если операция не была одобрена, то возвращается NULL
        /// </summary>
        [RServiceProperty("p_nNewSEID", Direction = ParameterDirection.InputOutput, OutDbType = DbParameterType.Number)]
        public decimal? OperationDocumentID
        {
            get;
            set;
        }

        /// <summary>
        /// Private, so read only through the service framework.
        /// </summary>
        [RServiceProperty("p_nRet", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Integer)]
        private int Result
        {
            get;
            set;
        }
    }
}
