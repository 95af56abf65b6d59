namespace QUARATOR.Business.Payment
{
    using QUARATOR.Common;
    using QUARATOR.Core;
    using QUARATOR.ViewModel.Core;

    /// <summary>
    /// Перечисление описывающее способ создания документа
    /// </summary>
    public enum AppearanceSourceType
    {
        /// <summary>
        /// Через операциониста
        /// </summary>
        Teller = 0,

        /// <summary>
        /// Через Удаленку
        /// </summary>
        RemoteAccessSystem = 1,

        /// <summary>
        /// Из файлов
        /// </summary>
        File = 2,

        /// <summary>
        /// Сгенерирован системой (Из разового ПП)
        /// </summary>
        GeneratedBySystem = 3,

        /// <summary>
        /// Из долгих поручений
        /// </summary>
        GeneratedByLongRunOrder = 4
    }
}
