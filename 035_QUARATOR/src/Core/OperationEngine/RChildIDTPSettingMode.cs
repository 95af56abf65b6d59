namespace QUARATOR.Core.OperationEngine
{
    /// <summary>
    /// Представляет режим установки идентификатора документа регистрации, в контексте
    /// выполнения сценария пошаблонной банковской операции в дочернем контексте.
    /// </summary>
    public enum RChildIDTPSettingMode
    {
        /// <summary>
        /// Установка идентификатора документа регистрации в дочернем контексте выполнения
        /// отдельно для каждого учетного документа из родительского контекста.
        /// </summary>
        PARENTELEMENTS = -1,
        /// <summary>
        /// Установка идентификатора документа регистрации в дочернем контексте выполнения в
        /// соответствии с существующей в контексте устанавливаемой операции.
        /// </summary>
        OPERATION = -2,
        /// <summary>
        /// Установка идентификатора документа регистрации в дочернем контексте выполнения в
        /// соответствии с реальным идентификатором документа регистрации.
        /// </summary>
        REALIDTP = 0,
        // A typical operation document was chosen: the service then takes that document's ID in
        // place of the mode; the mode's own code is not given in the code
        SettingIDTP = 1
    }
}
