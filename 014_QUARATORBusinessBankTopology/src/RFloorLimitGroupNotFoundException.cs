using System;
using QUARATOR.Common;

namespace QUARATOR.Business.BankTopology
{
    /// <summary>
    /// Не найдена группа общих параметров лимитов
    /// </summary>
    public class RFloorLimitGroupNotFoundException : RGeneralException
    {
        /// <summary>
        /// Добавим значение параметров для этого типа исключений
        /// </summary>
        /// <param name="groupCode">Код группы</param>
        /// <param name="paySys">ПС</param>
        public RFloorLimitGroupNotFoundException(string groupCode, string paySys)
            : base("TRM001", String.Format("{0}^{1}", groupCode, paySys))
        { }
    }
}
