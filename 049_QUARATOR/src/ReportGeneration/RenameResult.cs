namespace QUARATOR.ReportGeneration
{
    /// <summary>
    /// Результаты переименования
    /// </summary>
    public enum RenameResult
    {
        /// <summary>
        /// Старое имя было переименовано в новое
        /// </summary>
        Rename,

        /// <summary>
        /// Старое имя было удалено
        /// новое имя загружено
        /// </summary>
        Reload,

        /// <summary>
        /// Переименование не было обработано
        /// </summary>
        Cancel,

        /// <summary>
        /// Старое имя было удалено
        /// новое имя открыто
        /// Объединены трансформации
        /// </summary>
        ReloadAndMergeTransitions
    }
}
