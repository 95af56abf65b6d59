using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine
{
    /// <summary>
    /// Исключение, которое генерируется при попытке выполнения
    /// завершенной операции.
    /// </summary>
    public class RBankOperationFinishedException : RGeneralException
    {
        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="id">Код операции</param>
        public RBankOperationFinishedException(decimal id)
            : base("Недопустимое выполнение. Операция: " + id + " завершена.")
        { }
    }
}
