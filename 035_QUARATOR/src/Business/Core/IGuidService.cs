using System;
namespace QUARATOR.Business.Core
{
    /// <summary>
    /// Сервис работы с GUID
    /// </summary>
    /// <remarks>
    /// GUID должен быть уникальным для обекта
    /// </remarks>
    public interface IGuidService
    {
        /// <summary>
        /// Идентификатор по Guid
        /// </summary>
        /// <param name="guid">Guid объекта</param>
        /// <returns>Идентификатор объекта</returns>
        long? GetIdByGuid(string guid, long typ);

        /// <summary>
        /// Guid метаобъекта по его названию
        /// </summary>
        /// <param name="identifider">Название объекта</param>
        /// <returns>Guid объекта</returns>
        string FindGuidByIdentifier(string identifider, long typ);

        /// <summary>
        /// Guid метаобъекта по его идентификатору
        /// </summary>
        /// <param name="identifider">Идентификатор объекта</param>
        /// <returns>Guid объекта</returns>
        string FindGuidByIdentifier(long identifider, long typ);

        /// <summary>
        /// Получить следующий Id метаобъекта
        /// </summary>
        /// <param name="typ">Тип объекта</param>
        /// <param name="standard">Стандартный</param>
        /// <returns>Следующий идентификатор</returns>
        long GetNextId(long typ, bool standard);


        /// <summary>
        /// Guid по имени константы и типу
        /// </summary>
        /// <param name="identifider">Название константы</param>
        /// <param name="typ">Типа</param>
        /// <returns>Guid</returns>
        string GetGuid(string identifider, long typ);

        /// <summary>
        /// Guid по идентификатору и типу
        /// </summary>
        /// <param name="id">Идентификатор константы</param>
        /// <param name="typ">Типа</param>
        /// <returns>Guid</returns>
        string GetGuid(decimal id, long typ);

        /// <summary>
        /// Сохранить образ метаобъекта
        /// </summary>
        /// <param name="guid">Guid</param>
        /// <param name="id">Идентификатор</param>
        /// <param name="typ">Тип</param>
        /// <param name="provider">Провайдер</param>
        void SaveGuid(string guid, object id, long typ, QUARATOR.Common.IRSaveProvider provider);
    }
}
