using System;
using QUARATOR.Common;

namespace QUARATOR.Core.OperationEngine
{

    /// <summary>
    /// Исключение связанное с поддерживаемыми языками написания скриптов.
    /// </summary>
    public class RConditionScriptLanguageException : RGeneralException
    {         
        /// <summary>
        /// Создает экземляр класса и инициализирует его переданными параметрами.
        /// </summary>
        /// <param name="language">Язык</param>
        /// <param name="optp">Код типа операции</param>
        /// <param name="phaseNumber">Номер этапа</param>
        public RConditionScriptLanguageException(string language, decimal optp, int phaseNumber)
            : base("OE009", System.String.Format("{0}^{1}^{2}", language, optp, phaseNumber))
        {
        }

    }
}
