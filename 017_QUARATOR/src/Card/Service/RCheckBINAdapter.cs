using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Card.Service
{
    /// <summary>
    /// Проверка ПК.
    /// </summary>
    [RServiceName("TRANZ.CHECK_TRANZ_P002", 
        AutoAddErrorParam = false,
        ThisOnly = true)]
    public class RCheckBINAdapter : RExecServiceAdapter
    {
        /// <summary>
        /// Only the six input parameters are taken here; the output properties stay null until the
        /// procedure "TRANZ.CHECK_TRANZ_P002" has run and filled them from its output parameters.
        /// </summary>
        public RCheckBINAdapter(string p002,
            string srvi,
            decimal? p003,
            string p022,
            string psfl,
            string esh9)
        {
            // P002 is the card number sent as "P_P002"; the same number can also be passed to
            // RValidLuhnAdapter when CLUHN asks for a Luhn check.
            this.P002 = p002;
            this.SRVI = srvi;
            // P003 is a nullable decimal holding the expiry as YYMM, so a card ending December
            // 2025 is passed as 2512, yet its attribute declares VarChar; any change to one side
            // must keep the other in step.
            this.P003 = p003;
            // P022, PSFL and ESH9 describe the authorization code received from the payment
            // system, while OPSFL and OESH9 return the processed result in at most four characters
            // each.
            this.P022 = p022;
            this.PSFL = psfl;
            // AutoAddErrorParam is false, so no error parameter is added for this call and
            // failures are reported only through what the procedure itself returns or raises.
            this.ESH9 = esh9;
        }

        /// <summary>
        /// Номер карты.
        /// </summary>
        [RServiceProperty("P_P002", Direction = ParameterDirection.Input, OutDbType = DbParameterType.VarChar)]
        public string P002 { get; set; }

        /// <summary>
        /// Системный номер платежной системы.
        /// </summary>
        [RServiceProperty("P_SRVI", Direction = ParameterDirection.Input, OutDbType = DbParameterType.VarChar)]
        public string SRVI { get; set; }

        /// <summary>
        /// Срок действия карточки (YYMM).
        /// </summary>
        [RServiceProperty("P_P003", Direction = ParameterDirection.Input, OutDbType = DbParameterType.VarChar)]
        public decimal? P003 { get; set; }

        /// <summary>
        /// Код ошибки полученный из платежной системы.
        /// </summary>
        [RServiceProperty("P_P022", Direction = ParameterDirection.Input, OutDbType = DbParameterType.VarChar)]
        public string P022 { get; set; }            

        /// <summary>
        /// SFLE кода авторизации.
        /// </summary>
        [RServiceProperty("P_PSFL", Direction = ParameterDirection.Input, OutDbType = DbParameterType.VarChar)]
        public string PSFL { get; set; }            

        /// <summary>
        /// ESHA кода авторизации.
        /// </summary>
        [RServiceProperty("P_ESH9", Direction = ParameterDirection.Input, OutDbType = DbParameterType.VarChar)]
        public string ESH9 { get; set; }            

        /// <summary>
        /// SFLE результата обработки кода авторизации.
        /// </summary>
        [RServiceProperty("P_OPSFL", Direction = ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 4)]
        public string OPSFL { get; set; }

        /// <summary>
        /// ESHA результата обработки кода авторизации.
        /// </summary>
        [RServiceProperty("P_OESH9", Direction = ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 4)]
        public string OESH9 { get; set; }

        /// <summary>
        /// Ид. плат. системы.
        /// </summary>
        [RServiceProperty("P_IIDC", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
        public decimal? IIDC { get; set; }

        /// <summary>
        /// Ид. контракта плат. системы.
        /// </summary>
        [RServiceProperty("P_ICON", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Int)]
        public int? ICON { get; set; }

        /// <summary>
        /// Ид. тарифного плана.
        /// </summary>
        [RServiceProperty("P_ADCI", Direction = ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 100)]
        public string ADCI { get; set; }

        /// <summary>
        /// Ид. валюты карты.
        /// </summary>
        [RServiceProperty("P_CURR", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Int)]
        public int? CURR { get; set; }
        
        /// <summary>
        /// Использовать проверку по LUHN.
        /// </summary>
        [RServiceProperty("P_CLUHN", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Int)]
        public int? CLUHN { get; set; }
        
        /// <summary>
        /// Очищать символы не являющиеся буквами и цифрами.
        /// </summary>
        [RServiceProperty("P_CPLEN", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Int)]
        public int? CPLEN { get; set; }
    }
}
