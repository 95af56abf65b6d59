using System;
using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine
{    
    /// <summary>
    /// Исключение при компиляции условия выполнения операции
    /// </summary>
    public class RConditionCompileException: RGeneralException
    {    
        /// <summary>
        /// Создает экземляр класса и инициализирует его переданными параметрами.
        /// </summary>
        /// <param name="condition">Условие выполнения операции</param>
        /// <param name="optp">Код типа операции</param>
        /// <param name="phaseNumber">Номер этапа</param>        
        /// <param name="innerException">Инкапсулированное исключение</param>
        public RConditionCompileException(string condition, decimal optp, int phaseNumber, Exception innerException)
            : base("OE004", System.String.Format("{0}^{1}^{2}", condition, optp, phaseNumber), innerException)
        {            
        }
    }
}
