namespace QUARATOR.ExternalSystem.DALDAVEL.Applications.Activities
{
    using QUARATOR.Core;

    /// <summary>
    /// Деятельность обмена файлами с настройками автоматического заполнения и обработки.
    /// </summary>
    public interface IBaseFileExchangeAutoLoadActivity
    {
        /// <summary>
        /// Автозаполнение
        /// </summary>
        BoolWrapper AutoLoad { get; set; }

        /// <summary>
        /// Автообработка
        /// </summary>
        BoolWrapper AutoSave { get; set; }
    }
}
