using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Card.Service
{
    /// <summary>
    /// Проверка валидации по алгоритму ЛУНА.
    /// </summary>
    [RServiceName("BINSEEK.VALIDLUHN", 
        AutoAddErrorParam = false,
        ThisOnly = true)]
    public class RValidLuhnAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// The card number goes as "IP002" to "BINSEEK.VALIDLUHN"; the function's return value
        /// lands in res, where 0 means the number passes and any other value means it fails.
        /// </summary>
        public RValidLuhnAdapter(string p002)
        {
            this.P002 = p002;
        }

        /// <summary>
        /// Номер карты.
        /// </summary>
        [RServiceProperty("IP002", Direction = ParameterDirection.Input, OutDbType = DbParameterType.VarChar)]
        public string P002 { get; set; }

        /// <summary>
        /// 0 - верный по LUHN, иначе ошибка.
        /// </summary>
        [RServiceProperty("res", Direction = ParameterDirection.ReturnValue, OutDbType = DbParameterType.Decimal)]
        public decimal res { get; set; }
    }
}
