namespace QUARATOR.Reports
{
  /// <summary>
  /// Типы ошибки, с которой может столкнуться отчет.
  /// </summary>
  public enum ReportErrorType
  {
    /// <summary>
    /// Ошибка формирования отчета (не разоздена).
    /// </summary>
    ReportError,
    /// <summary>
    /// Недостаток в обеспечении наличия необходимого шаблона для отчета.
    /// </summary>
    TemplateError,
    /// <summary>
    /// Недостаток в обеспечении необходимого пути для сохранения отчета в файл.
    /// </summary>
    SavePathError,
    /// <summary>
    /// Недостаток в необходимых параметрах запроса.
    /// </summary>
    ParameterError,
    /// <summary>
    /// Ошибка выполнения запроса к БД.
    /// </summary>
    SqlError,
    /// <summary>
    /// Types without a description; callers should not assume anything about them beyond the name.
    /// </summary>
    BeginError,
    ExportError
  }
}
