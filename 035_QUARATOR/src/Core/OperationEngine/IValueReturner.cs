namespace QUARATOR.Core.OperationEngine
{
    /// <summary>
    /// Представляет программный механизм описания сценария выполнения банковской операции.
    /// </summary>
    public interface IValueReturner
    {
        /// <summary>
        /// Метод выполнения сценария выполнения банковской операции.
        /// </summary>
        /// <param name="SS">Состояние выполненияющегося сценария банковской операции.</param>
        /// <returns>null - если выполнение прошло без ошибок или true, если выполнение
        /// закончилось ошибкой.</returns>
        object GetResult(IScriptState SS);
    }
}
