/*
 * Client contract that extends IObject with stop-list data: the matches found, the stop lists and
 * their entries, plus a full name.
 */
using System.Collections.Generic;
using QUARATOR.Business.Core;
using QUARATOR.FinancialMonitoring;

namespace QUARATOR.Business.Client
{
    /// <summary>
    /// Интерфейс клиента
    /// </summary>
    public interface IClient : IObject
    {
        IStoplistMatchesList StoplistMatches { get; }

        IList<IStoplist> Stoplists { get; }

        IList<IStoplistEntry> StoplistEntries { get; }

        /// <summary>
        /// Полное имя
        /// </summary>
        string FullName { get; }
    }
}
