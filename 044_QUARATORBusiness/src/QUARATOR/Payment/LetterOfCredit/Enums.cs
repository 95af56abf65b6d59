namespace QUARATOR.Payment.LetterOfCredit
{
    /// <summary>
    /// Тип аккредитива. 
    /// </summary>
    public enum ETypeLeterCredit
    {
        /// <summary>
        /// Внутренний. 
        /// </summary>
        Internal = 1191,

        /// <summary>
        /// Исходящий. 
        /// </summary>
        Outgoing = 1192,

        /// <summary>
        /// Входящий. 
        /// </summary>
        Incoming = 1193
    }

    /// <summary>
    /// Тип клиента. 
    /// </summary>
    public enum EClientType
    {
        /// <summary>
        /// Физ. лицо. 
        /// </summary>
        IndividualPerson = 8,

        /// <summary>
        /// Юр. лицо. 
        /// </summary>
        LegalPerson = 99
    }
}
