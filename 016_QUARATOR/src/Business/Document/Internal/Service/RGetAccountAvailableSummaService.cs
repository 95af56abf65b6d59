using System;
using QUARATOR.Business.Money;
using QUARATOR.Common;

namespace QUARATOR.Business.Document.Internal.Service
{
    /// <summary>
    /// Returns the amount of an account, in the account's currency, that a restriction of the given
    /// priority can still take on the operating date.
    /// </summary>
    [RServiceName("ARREST.Arrest_GetAccountAvailableSumma", AutoAddErrorParam = false)]
    internal class RGetAccountAvailableSummaService : RExecServiceAdapter
    {
        public RGetAccountAvailableSummaService(long restrictionID, long accountID, int priorityOrder, DateTime operDate, long exchangeRateGroupID, CurrencyExchangeDirection exchangeDirection)
        {
            RestrictionID = restrictionID;
            AccountID = accountID;
            PriorityOrder = priorityOrder;
            OperDate = operDate;
            ExchangeRateGroupID = exchangeRateGroupID;
            ExchangeDirection = (int)exchangeDirection;
        }

        #region IN

        [RServiceProperty("p_nRestrictionID")]
        public long RestrictionID { get; set; }

        [RServiceProperty("p_nAccountID")]
        public long AccountID { get; set; }

        [RServiceProperty("p_nPriority")]
        public int PriorityOrder { get; set; }

        [RServiceProperty("p_dtOperDate")]
        public DateTime OperDate { get; set; }

        [RServiceProperty("p_nRateGroupID")]
        public long ExchangeRateGroupID { get; set; }

        [RServiceProperty("p_nExchangeDirection")]
        public int ExchangeDirection { get; set; }

        #endregion

        #region OUT

        /// <summary>
        /// Доступная сумма в минимальных единицах валюты счета
        /// </summary>
        [RServiceProperty("p_nSumma", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Decimal)]
        public decimal Result { get; set; }

        #endregion
    }
}
