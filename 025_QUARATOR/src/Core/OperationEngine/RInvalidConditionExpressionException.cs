using System;
using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine
{    
    /// <summary>
    /// Исключение связанное с ObjectEngine.
    /// </summary>
    public class RInvalidConditionExpressionException : RGeneralException
    {
        /// <summary>
        /// Создает экземпляр класса
        /// </summary>
        public RInvalidConditionExpressionException()
            : base("Некорректное условие выполнения этапа")
        {
        }
    }

    /// <summary>
    /// Исключение связанное с ObjectEngine.
    /// </summary>
    public class RInvalidCompiledExpressionException : SystemException
    {
        /// <summary>
        /// Создает экземпляр класса
        /// </summary>
        public RInvalidCompiledExpressionException(string code)
            : base("Выражение не может быть вычислено: " + code + ".")
        {
        }
    }

    /// <summary>
    /// Исключение связанное с запуском этапа.
    /// </summary>
    public class RPhaseNotExecutedException : SystemException
    {
        /// <summary>
        /// Создает экземпляр класса
        /// </summary>
        public RPhaseNotExecutedException(Exception ex)
            : base("Этап не запущен. Причина: " + ex.Message, ex)
        {
        }
    }
}
