using QUARATOR.Core;
using QUARATOR.Core.Security;
using System.Data;
using System;

namespace QUARATOR.Common
{
    /// <summary>
    /// Базовый интерфес доступа к вызову хранимых процедур и
    /// выполнения прочих запросов к СУБД.
    /// </summary>
    public interface IRCommandProviderBase : IDisposable
    {


        /// <summary>
        /// Произвести декодирование информации из строки в динамические атрибуты объекта.
        /// </summary>
        /// <param name="dataReadProcedure">Имя хранимой процедуры, возвращающей курсор.</param>
        /// <param name="param">Аргументы для запроса.</param>
        /// <returns>Динамическую коллекцию атрибутов объекта.</returns>
        IDynamicPropertyCollection GetObject(
            string dataReadProcedure,
            ISavedParamCollection param);

        /// <summary>
        /// Отдать коллекцию.
        /// </summary>
        /// <param name="collectionReadProcedure">Имя хранимой процедуры, возвращающей курсор.</param>
        /// <param name="param">Аргументы для запроса.</param>
        /// <returns>DataTable с результирующим множеством запроса.</returns>
        DataTable GetCollection(
            string collectionReadProcedure,
            ISavedParamCollection param);

        /// <summary>
        /// Исполнить указанный запрос, отдать DataReader.
        /// </summary>
        /// <param name="collectionReadProcedure">Имя хранимой процедуры, возвращающей курсор.</param>
        /// <param name="param">Аргументы для запроса.</param>
        /// <returns>DataReader с результатом запроса.</returns>
        IRDataReader GetDataReader(
            string collectionReadProcedure,
            ISavedParamCollection param);

        /// <summary>
        /// Выполнить указанный сервис в БД. Сервис может, например,
        /// инкапсулировать содержание процесса регистрации счета.
        /// </summary>
        /// <param name="namedservice">Имя хранимой процедуры.</param>
        /// <param name="param">Аргументы для запроса.</param>
        void Service(
            string namedservice,
            ISavedParamCollection param);

        /// <summary>
        /// Выполнить указанный сервис в БД. Сервис может, например,
        /// инкапсулировать содержание процесса регистрации счета.
        /// </summary>
        /// <param name="namedservice">Имя хранимой процедуры.</param>
        /// <param name="param">Аргументы для запроса.</param>
        /// <param name="securityOptions">Опции безопасности.</param>
        void Service(
            string namedservice,
            ISavedParamCollection param,
            SQLSecurityOptions securityOptions);

        /// <summary>
        /// Исполнить DML-выражение.
        /// </summary>
        /// <param name="dmlstring">Текст DML-выражения.</param>
        /// <param name="bindarray">Аргументы для запроса.</param>
        /// <returns>Количество обработанных строк.</returns>
        int ExecuteDml(
            string dmlstring,
            IDynamicPropertyCollection bindarray);

        /// <summary>
        /// Исполнить DML-выражение.
        /// </summary>
        /// <param name="dmlstring">Текст DML-выражения.</param>
        /// <param name="bindarray">Аргументы для запроса.</param>
        /// <returns>Количество обработанных строк.</returns>
        int ExecuteDml(
            string dmlstring,
            ISavedParamCollection bindarray);

        /// <summary>
        /// Исполнить DML-выражение.
        /// </summary>
        /// <param name="dmlstring">Текст DML-выражения.</param>
        /// <param name="bindarray">Аргументы для запроса.</param>
        /// <param name="securityOptions">Опции безопасности.</param>
        /// <returns>Количество обработанных строк.</returns>
        int ExecuteDml(
            string dmlstring,
            ISavedParamCollection bindarray,
            SQLSecurityOptions securityOptions);

        /// <summary>
        /// Исполнить произвольную sql-команду. Вернуть Ридер данных
        /// </summary>
        /// <param name="sql">Текст sql-команды</param>
        /// <param name="param">Параметры запроса</param>
        /// <returns></returns>
        IRDataReader ExecuteReader(string sql, IDynamicPropertyCollection param);
        /// <summary>
        /// Исполнить произвольную sql-команду. Вернуть Ридер данных
        /// </summary>
        /// <param name="sql">Текст sql-команды</param>
        /// <param name="param">Параметры запроса</param>
        /// <param name="behavior">Режим выполнения команды</param>
        /// <returns></returns>
        IRDataReader ExecuteReader(string sql, IDynamicPropertyCollection param,
            CommandBehavior behavior);


        /// <summary>
        /// Отмена выполнения текущего sql-выражения
        /// </summary>
        void Cancel();
    }
}
