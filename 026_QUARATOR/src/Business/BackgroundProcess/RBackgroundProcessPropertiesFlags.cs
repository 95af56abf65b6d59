using System;
using QUARATOR.Activity.Core.BackgroundProcess;
using System.Data.SqlClient;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Utils;
using QUARATOR.Core;
using QUARATOR.Logging;

namespace QUARATOR.Business.BackgroundProcess
{
  /// <summary>
  /// Поля класса.
  /// </summary>
  [Flags]
  internal enum RBackgroundProcessPropertiesFlags : uint
  {
    /// <summary>
    /// Empty set; the value to test against when no option is enabled.
    /// </summary>
    NoBits = 0,
    /// <summary>
    /// Трассировка запросов к БД.
    /// </summary>
    SqlTrace = 0x01,
    /// <summary>
    /// Сделана инициализация BBG.
    /// </summary>
    DoneInCount = 0x02,
    /// <summary>
    /// Every bit of the uint set, usable as a mask to clear or test all options.
    /// </summary>
    AllBits = 0xFFFFFFFF,
  }
}
