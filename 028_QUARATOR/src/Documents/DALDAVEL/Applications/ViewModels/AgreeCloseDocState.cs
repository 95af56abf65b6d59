namespace QUARATOR.Documents.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// The application states of the order that closes an agreement, as the closing screen reads them
    /// </summary>
    public static class AgreeCloseDocState
    {
        // The database keys of these states are not given in the code
        public enum EApplicationState
        {
            /// <summary>
            /// Распоряжение подготовлено
            /// </summary>
            PREPARE = -26901,
            /// <summary>
            /// Распоряжение отправлено
            /// </summary>
            ASEND = -26902
        }
    }
}
