using System.Data;

namespace QUARATOR.Common
{
    /// <summary>
    /// Интерфес доступа к подготавливаемой команде
    /// </summary>
    public interface IRCommandProvider : IRCommandProviderBase
    {
        /// <summary>
        /// Текст команды
        /// </summary>
        string CommandText { get; set; }
        /// <summary>
        /// Тип команды
        /// </summary>
        CommandType CommandType { get; set; }
        /// <summary>
        /// Выполняет подготовленную заранее команду и возвращает
        /// DataTable или null в случае, если запрос не вернул резултирующее множество
        /// </summary>
        /// <returns></returns>
        DataTable ExecuteAndGetTable();
        /// <summary>
        /// Выполняет подготовленную заранее команду
        /// и возвращает первое значение, находящееся в столбце 0 резутлирующего множества
        /// </summary>
        /// <returns></returns>
        object ExecuteScalar();

    }
}
