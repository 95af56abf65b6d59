using System;

namespace QUARATOR.Common
{
    /// <summary>
    /// Прерывание пользователем
    /// </summary>
    public class RUserBreakException : RDBSavedException
    {
        /// <summary>
        /// Конструктор - создает исключительную ситуацию
        /// </summary>
        /// <param name="oracleException">Исходное исключение</param>
        public RUserBreakException(Exception oracleException )
            : base(oracleException.Message, oracleException)
        {
        }
    }
}
