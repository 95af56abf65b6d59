using System;
using System.Collections.Generic;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Core;
using QUARATOR.Business.Core;
using System.Data;

namespace QUARATOR.Common
{
    /// <summary>
    /// Интерфейс подключения к базе данных
    /// </summary>
    public interface IRSaveProvider : IRCommandProviderBase
    {
        /// <summary>
        /// Отменить все изменения, выполненные в текущей транзакции
        /// </summary>
        void Rollback();
        /// <summary>
        /// Сохранить изменения, выполненные в текущей транзакции
        /// </summary>
        void Commit();
        /// <summary>
        /// Отменить изменения от метки
        /// </summary>
        /// <param name="savepointName"></param>
        void RollbackToSavepoint(string savepointName);
        /// <summary>
        /// Создать метку сохранения точки отката транзакции
        /// </summary>
        /// <param name="savepointName">Имя точки</param>
        void Savepoint(string savepointName);

        /// <summary>
        /// Старт транзакции без скрипт-стейта
        /// </summary>
        IRTransaction BeginTransaction();

        /// <summary>
        /// Старт транзакции
        /// </summary>
        IRTransaction BeginTransaction(IScriptState scriptState);

        /// <summary>
        /// Старт транзакции по указанному скрипт-стейту
        /// </summary>
        /// <param name="scriptState"></param>
        /// <param name="ignoreWarnings"></param>
        /// <returns></returns>
        IRTransaction BeginTransaction(IScriptState scriptState, bool ignoreWarnings);

        /// <summary>
        /// Старт транзакции по указанному скрипт-стейту и указанным опциям
        /// </summary>
        /// <param name="scriptState"></param>
        /// <param name="options"></param>
        /// <returns></returns>
        IRTransaction BeginTransaction(IScriptState scriptState, TransactionOptions options);

        /// <summary>
        /// Получить объект типа <c>Common.IRCommandProvider</c> для работы с хранимыми процедурами.
        /// </summary>
        /// <remarks>
        /// Полученный объект исполняет хранимые процедуры в контексте текущей транзакции.
        /// </remarks>
        /// <returns>Объект для выполнения хранимых процедур.</returns>
        IRCommandProvider GetCommand();

        /// <summary>
        /// Показывает, запущена ли текущая транзакция.
        /// </summary>
        bool IsTransactionActive { get; }

        /// <summary>
        /// Показывает, игнорировать ли в текущей транзакции мягкие ошибки (предупреждения).
        /// </summary>
        /// <remarks>
        /// Мягкие ошибки (предупреждения) в текущей транзакции игнорируются, если значение данного параметра равно "true".
        /// </remarks>
        bool IsIgnoreWarnings { get; }

        /// <summary>
        /// Компоненты системы, без которых будет некорректно работать
        /// сессия этого провайдера СУБД
        /// </summary>
        List<ISystemComponent> Components { get; }

        /// <summary>
        /// Событие фиксации транзакции
        /// </summary>
        event EventHandler OnCommit;
        /// <summary>
        /// Событие отката транзакции
        /// </summary>
        event EventHandler OnRollback;

        /// <summary>
        /// Скрипт-стейт текущего провайдера.
        /// </summary>
        IScriptState ScriptState { get; }

        /// <summary>
        /// Коллекция ошибок
        /// </summary>
        IErrorCollection ErrorCollection { get; }

        /// <summary>
        /// Набор объектов для архивирования в истории
        /// </summary>
        ICollection<IObject> HistoryObjects { get; }

        /// <summary>
        /// Сбросить список объекто кеша, которые должны быть забыты при транзакции
        /// </summary>
        /// <param name="cacheName"></param>
        void ResetCache(string cacheName);

        /// <summary>
        /// Исполнить произвольную sql-команду. Возвращает данные в виде DataTable
        /// </summary>
        /// <param name="sql">Текст sql-команды</param>
        /// <returns></returns>
        DataTable ExecuteAndGetTable(string sql);
    }

    /// <summary>
    /// Внутренний интерфейс подключения
    /// </summary>
    internal interface IRSaveProviderInternal : IRSaveProvider
    {
        /// <summary>
        /// Уровень вложенности метода в стеке вызовов
        /// Для корректного вызова Commit/Rollback
        /// </summary>
        int CallStackLevel { get; set; }
        /// <summary>
        /// Признак выполнения валидации
        /// </summary>
        bool IsValidate { get; }
        /// <summary>
        /// Атрибуты, требующие выполнения валидации (в пределах транзакции)
        /// </summary>
        ICollection<long> ValidateableAttributes { get; }
    }


}
