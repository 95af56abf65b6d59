namespace QUARATOR.Core.OperationEngine {
  /// <summary>
  /// Default follows the child operation document's own settings. The other two values force either
  /// one child or one child per parent document.
  /// </summary>
  public enum ChildOperationStartMode {
    /// <summary>
    /// С учетом настроек дочернего операционного документа
    /// </summary>
    Default = 0,
    /// <summary>
    /// Стартовать только одну дочернюю операцию
    /// </summary>
    OnlyOneChildOperation = 1,
    /// <summary>
    /// Стартовать дочернюю операцию для каждого документа родителя
    /// </summary>
    ChildOperationForEveryOperationDocument = 2
  }
}
