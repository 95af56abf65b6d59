using QUARATOR.Collection;

namespace QUARATOR.Common
{
    /// <summary>
    /// Интерфейс получения параметров конфигурации из справочника
    /// пользовательских коллекций.
    /// </summary>
    public interface IConfigBankReader
    {
        /// <summary>
        /// Получение числового значения параметра
        /// </summary>
        /// <param name="ctyp">Тип пользовательской коллекции</param>
        /// <param name="paramName">Имя параметра</param>
        /// <returns></returns>
        int GetNumberValue(RUserCollectionTypes ctyp, string paramName);
        /// <summary>
        /// Получение строкового значения параметра
        /// </summary>
        /// <param name="ctyp">Тип пользовательской коллекции</param>
        /// <returns></returns>
        string GetStringValue(RUserCollectionTypes ctyp);
        /// <summary>
        /// Получение строкового значения параметра
        /// </summary>
        /// <param name="ctyp">Тип пользовательской коллекции</param>
        /// <param name="paramName">Имя параметра</param>
        /// <returns></returns>
        string GetStringValue(RUserCollectionTypes ctyp, string paramName);

        /// <summary>
        /// Получение строкового значения параметра
        /// </summary>
        /// <param name="ctyp">Тип пользовательской коллекции</param>
        /// <param name="paramName">Имя параметра</param>
        /// <returns></returns>
        string GetStringValue(int ctyp, string paramName);

        /// <summary>
        /// Получение числового значения параметра
        /// </summary>
        /// <param name="ctyp">Тип пользовательской коллекции</param>
        /// <param name="paramName">Имя параметра</param>
        /// <returns></returns>
        int GetNumberValue(int ctyp, string paramName);

        /// <summary>
        /// Системое поле of CONV_FAMIL. 
        /// Доступно без указания параметра
        /// </summary>
        int ConvertFamil { get; }
    }
}
