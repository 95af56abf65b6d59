namespace QUARATOR.Core.OperationEngine
{
    /// <summary>
    /// Выполняет перечисление поведения механизма копирования параметров.
    /// </summary>
    public enum ParametersCopyMode
    {
        /// <summary>
        /// Копирование не выполняется.
        /// </summary>
        None,
        /// <summary>
        /// Выполняется полное копирование параметров, все параметры копируются из родительского
        /// контекста выполнения сценария в дочерний.
        /// </summary>
        Full,
        /// <summary>
        /// Выполняется копирование только декларированных параметров.
        /// </summary>
        DeclaredOnly
    }

}
