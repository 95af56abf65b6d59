namespace QUARATOR.Core
{
    /// <summary>
    /// Именованное значение в котором содержитсо информация об
    /// отключенности значения (тоесть отсутствии его в коллекции)
    /// </summary>
    public interface ICheckedNamedValue : INamedValue
    {
        /// <summary>
        /// Включено ли значение
        /// </summary>
        bool IsEnabled { get; set; }
    }
}
