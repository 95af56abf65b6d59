using System;
using QUARATOR.Common;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Common
{
    /// <summary>
    /// Интерфейс транзакции РС
    /// </summary>
    public interface IRTransaction : IDisposable
    {
        /// <summary>
        /// Отменяет транзакцию
        /// </summary>
        void Rollback();

        /// <summary>
        /// Применяет транзакцию
        /// </summary>
        void Commit();
    }
}
