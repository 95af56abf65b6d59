namespace QUARATOR.Activity.Core.LongProcedure
{
  /// <summary>
  /// Определяет состояние длительной процедуры.
  /// </summary>
  public enum LongProcedureProcessState
  {
    /// <summary>
    /// Длительная процедура не существует.
    /// </summary>
    NotExists = -2,

    /// <summary>
    /// Длительная процедура прерывается.
    /// </summary>
    Interrupting = -1,

    /// <summary>
    /// Длительная процедура запускается.
    /// </summary>
    Starting = 0,

    /// <summary>
    /// Длительная процедура выполняется.
    /// </summary>
    Running = 1,

    /// <summary>
    /// Длительная процедура завершена.
    /// </summary>
    Ended = 2
  }

  /// <summary>
  /// Определяет направление длительной процедуры.
  /// </summary>
  public enum LongProcedureDirection
  {
    /// <summary>
    /// Прямое выполнение.
    /// </summary>
    Forward,

    /// <summary>
    /// Откат.
    /// </summary>
    Rollback
  }
}
