namespace LANVOVO.Financial.DALDAVEL.Service
{
    using QUARATOR.Business.BankOperation;
    using QUARATOR.Business.Core;
    using QUARATOR.Common;

    /// <summary>
    /// Сервис валидации пользователя на операцию обмена
    /// </summary>
    [RServiceName("TREE.ValidExchOperation")]
    class RExchOperationUserValidationService : RExecServiceAdapter
    {
        /// <summary>
        /// Платежный документ
        /// </summary>
        private IObject objOperationDocument;

        /// <summary>
        /// Конструктор 
        /// </summary>
        public RExchOperationUserValidationService(decimal? p_OperationDocumentId)
        {
            // The ID may be null; it is passed to the server as SEID unchanged.
            this.DocumentID = p_OperationDocumentId;
        }

        /// <summary>
        /// Соответствующая фаза документа
        /// </summary>
        [RServiceProperty("SEID")]
        public decimal? DocumentID { 
            get; 
            private set; 
        }
    }
}
