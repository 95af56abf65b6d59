using System;
using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine
{    
    /// <summary>
    /// Исключение при вычислении выражения для определения параметра операции
    /// </summary>
    public class RParameterExpressionEvaluateException: RGeneralException
    {        
        /// <summary>
        /// Создает экземляр класса и инициализирует его переданными параметрами.
        /// </summary>
        /// <param name="expression">Выражение для определения значения параметра этапа</param>
        /// <param name="optp">Код типа операции</param>
        /// <param name="phaseNumber">Номер этапа</param>
        /// <param name="paramName">Имя параметра</param>
        /// <param name="innerException">Инкапсулированное исключение</param>
        public RParameterExpressionEvaluateException(string expression, decimal optp, int phaseNumber, string paramName, Exception innerException)
            : base("OE006", System.String.Format("{0}^{1}^{2}^{3}", expression, optp, phaseNumber, paramName), innerException)
        {            
        }
    }
}
