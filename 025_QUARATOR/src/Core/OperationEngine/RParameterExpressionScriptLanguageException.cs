using System;
using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine
{    
    /// <summary>
    /// Исключение связанное с поддержкой языков написания скриптов для определения значения параметра операции.
    /// </summary>
    public class RParameterExpressionScriptLanguageException : RGeneralException
    {                 
        /// <summary>
        /// Создает экземляр класса и инициализирует его переданными параметрами.
        /// </summary>
        /// <param name="language">Язык</param>
        /// <param name="optp">Код типа операции</param>
        /// <param name="phaseNumber">Номер этапа</param>
        /// <param name="paramName">Наименование параметра</param>
        public RParameterExpressionScriptLanguageException(string language, decimal optp, int phaseNumber, string paramName)
            : base("OE010", System.String.Format("{0}^{1}^{2}^{3}", language, optp, phaseNumber, paramName))
        {
        }
    }
}
