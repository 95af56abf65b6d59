/*
 * Abstract base for remittance registration services in which the paid-in and payout amounts can
 * be in different currencies. It adds two output amounts, p_nPayOutAmount and p_nPayInAmount,
 * which a derived service such as the Unistream registration inherits along with its own
 * parameters.
 */
using System;
using QUARATOR.Common;
using System.Data;

namespace QUARATOR.Business.Payment.Service
{
    /// <summary>
    /// Сервис приема денежного перевода (для разно валютных ДП)
    /// </summary>
    internal abstract class RRegisterDualCurrencyRemittanceInProviderService : RExecServiceAdapter
    {
        #region Поля

        private decimal nDualCurrencyRemittanceMinAmount;
        private decimal nDualCurrencyRemittancePaidInMinAmount;
        #endregion

        /// <summary>
        /// Public setters let the returned amount be stored here and read by the derived class or
        /// its callers.
        /// </summary>
        [RServiceProperty("p_nPayOutAmount", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Double)]
        public decimal DualCurrencyRemittanceMinAmount
        {
            get { return this.nDualCurrencyRemittanceMinAmount; }
            set { this.nDualCurrencyRemittanceMinAmount = value; }
        }


        [RServiceProperty("p_nPayInAmount", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Double)]
        public decimal DualCurrencyRemittancePaidInMinAmount
        {
            get { return this.nDualCurrencyRemittancePaidInMinAmount; }
            set { this.nDualCurrencyRemittancePaidInMinAmount = value; }
        }

    }
}
