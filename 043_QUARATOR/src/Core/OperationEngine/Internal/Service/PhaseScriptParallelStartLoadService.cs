using System;
using System.Data;
using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine.Internal.Service
{
  /// <summary>
  /// Сервис запуска скрипта в параллельном режиме
  /// </summary>
  [RReadCollectionAttribute("OPERATION_RUNNER.ExecutePhaseScriptParallel", Method = RReadMethod.ExecuteNonQuery)]
  internal class PhaseScriptParallelStartLoadService : RCollectionServiceAdapter
  {
    /// <summary>
    /// Flags come in as bool and are stored as 1 or 0, because the procedure expects integer flags.
    /// </summary>
    public PhaseScriptParallelStartLoadService(string parameterString, long opid, int phid,
      decimal? seid, bool sqlTraceOn, bool doneInCount, bool isRollback, int threadsCount)
    {
      this.ParameterString = parameterString;
      this.OPID = opid;
      this.PHID = phid;
      // Null when there is no operational document. It is passed through as is.
      this.SEID = seid;
      // Convert.ToInt32 turns true into 1 and false into 0.
      this.IsSQLTraceOn = Convert.ToInt32(sqlTraceOn);
      this.IsDoneInCount = Convert.ToInt32(doneInCount);
      this.IsRollback = Convert.ToInt32(isRollback);
      // Passed straight to the procedure without a range check, so zero or negative counts reach
      // the database unchanged.
      this.ThreadsCount = threadsCount;
    }

    /// <summary>
    /// Код выходного сообщения
    /// </summary>
    [RServicePropertyAttribute("p_sError", Direction = ParameterDirection.Output, OutDbType = DbParameterType.NVarchar, Size = 4000)]
    public string Error { get; set; }

    /// <summary>
    /// Параметры выходного сообщения
    /// </summary>
    [RServicePropertyAttribute("p_sErrorParams", Direction = ParameterDirection.Output, OutDbType = DbParameterType.NVarchar, Size = 32000)]
    public string ErrorParam { get; set; }

    /// <summary>
    /// Количество потоков
    /// </summary>
    [RServicePropertyAttribute("p_nThreadsCount")]
    public int ThreadsCount { get; set; }

    /// <summary>
    /// Идентификатор основной операции
    /// </summary>
    [RServicePropertyAttribute("p_nOPID")]
    public long OPID { get; set; }

    /// <summary>
    /// Идентификатор операционного документа 
    /// </summary>
    [RServicePropertyAttribute("p_nSEID")]
    public decimal? SEID { get; set; }

    /// <summary>
    /// Фаза операции 
    /// </summary>
    [RServicePropertyAttribute("p_nPHID")]
    public int PHID { get; set; }

    /// <summary>
    /// Строка параметров для запуска потоков
    /// </summary>
    [RServicePropertyAttribute("p_sParameters")]
    public string ParameterString { get; set; }

    /// <summary>
    /// Выполнять процедуру SQL трейс (1) - да (0) - нет
    /// </summary>
    [RServicePropertyAttribute("p_nIsSQLTraceOn")]
    public int IsSQLTraceOn { get; set; }

    /// <summary>
    /// Признак DoneInCount (1) - да (0) - нет
    /// </summary>
    [RServicePropertyAttribute("p_nIsDoneInCount")]
    public int IsDoneInCount { get; set; }

    /// <summary>
    /// Выполнение на откат (1) - да (0) - нет
    /// </summary>
    [RServicePropertyAttribute("p_nIsRollback")]
    public int IsRollback { get; set; }
  }
}
