namespace QUARATOR.BankOperation.Errors
{
    /// <summary>
    /// Тексты ошибок банковских операций
    /// </summary>
    public sealed class ResourceAdapter
    {
        private static readonly ResourceAdapter g_Current = new ResourceAdapter();

        private ResourceAdapter()
        {
        }

        public static ResourceAdapter Current
        {
            get { return g_Current; }
        }

        /// <summary>
        /// Документ принадлежит другой банковской операции
        /// </summary>
        public string OperationDocumentBankOperationMismatchError
        {
            get { return "Операционный документ принадлежит другой банковской операции"; }
        }
    }
}
