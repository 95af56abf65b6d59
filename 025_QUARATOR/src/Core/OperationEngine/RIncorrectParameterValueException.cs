using System;
using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine
{    
    /// <summary>
    /// Исключение при некорректном значении параметра операции
    /// </summary>
    public class RIncorrectParameterValueException: RGeneralException
    {                        
        /// <summary>
        /// Создает экземляр класса и инициализирует его переданными параметрами.
        /// </summary>        
        /// <param name="optp">Код типа операции</param>
        /// <param name="phaseNumber">Номер этапа</param>
        /// <param name="value">Устанавливаемое значение</param>
        /// <param name="paramName">Имя параметра</param>
        /// <param name="innerException">Инкапсулированное исключение</param>
        public RIncorrectParameterValueException(decimal optp, int phaseNumber, object value, string paramName, Exception innerException)
            : base("OE007", System.String.Format("{0}^{1}^{2}^{3}", optp, phaseNumber, value, paramName), innerException)
        {            
        }
    }
}
