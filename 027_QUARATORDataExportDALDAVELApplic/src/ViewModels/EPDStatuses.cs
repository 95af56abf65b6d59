namespace QUARATOR.DataExport.DALDAVEL.Applications.ViewModels
{
    /// <summary>
    /// Values are not contiguous: Delayed is negative, and 7 is unused, so validate by defined
    /// member, not by range.
    /// </summary>
    public enum EPDStatuses
    {
        Delayed = -2,
        /// <summary>
        /// Создан
        /// </summary>
        Created = 0,
        /// <summary>
        /// Подготовлен к выгрузке
        /// </summary>
        PreparedToExport = 1,
        /// <summary>
        /// Выгружен
        /// </summary>
        Exported = 2,
        /// <summary>
        /// Подтвержден
        /// </summary>
        Confirmed = 3,
        /// <summary>
        /// Ошибка выгрузки
        /// </summary>
        ExportError = 4,
        /// <summary>
        /// Отложен на акцепт
        /// </summary>
        PostponedToAccept = 5,
        /// <summary>
        /// Отправлено в картотеку N 2
        /// </summary>
        PutToCardFile = 6,
        /// <summary>
        /// Загружено из АС
        /// </summary>
        Imported = 8
    }
}
