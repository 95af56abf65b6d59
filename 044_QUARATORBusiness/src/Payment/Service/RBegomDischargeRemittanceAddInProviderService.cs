/*
 * Describes one BEGOM_ONLINE.DischargeRemittanceAdd service call that pays out a remittance. The
 * remittance, script state and point of service given to the constructor supply the input
 * parameters. The output properties receive the agent and recipient fees with their shared
 * currency, the payout amount and currency, and error text. Raw output numbers are kept in decimal
 * fields. The public RSum properties build money objects from them on first read and cache each
 * one until a setter for its amount or currency clears it. The output setters are private and are
 * not called anywhere in this class.
 */
using System;
using QUARATOR.Common;
using System.Data;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.BankTopology;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Payment.Service
{
    /// <summary>
    /// Сервис выдачи денежного перевода
    /// </summary>
	[RServiceNameAttribute("BEGOM_ONLINE.DischargeRemittanceAdd", AutoAddErrorParam = false)]
    internal class RBegomDischargeRemittanceAddInProviderService : RExecServiceAdapter
    {
        #region Поля
        /// <summary>
        /// Declared as RBaseRemittance, though the constructor accepts only RBaseOnlineRemittance;
        /// only its ID is read, as p_nSEID.
        /// </summary>
        private RBaseRemittance objRemittance;
        private IScriptState objSS;
        private RPointOfService objPointOfService;

        /// <summary>
        /// Raw fee values from the output parameters. FeeAgent and FeeRecipient wrap them, with the
        /// currency in nFeeCURC, into the RSum objects cached in objFeeAgent and objFeeRecipient.
        /// </summary>
        private decimal nFeeAgentAmount;
        private decimal nFeeRecipientAmount;
        private decimal nFeeCURC;
        private RSum objFeeAgent;
        private RSum objFeeRecipient;

        /// <summary>
        /// Payout amount and its currency, wrapped on demand into the RSum cached in objPaidInSum.
        /// </summary>
        private decimal nPaidInMinAmount;
        private decimal nPaidInCURC;
        private RSum objPaidInSum;

        private string sError;
        private string sErrorParams;
        #endregion
        #region Конструктор

        /// <summary>
        /// The point of service may be null, and PointOfServiceID then sends null for p_nOBID. The
        /// remittance and script state are dereferenced whenever the input properties are read, so
        /// neither may be null at that point.
        /// </summary>
        public RBegomDischargeRemittanceAddInProviderService(RBaseOnlineRemittance p_objRemittance, IScriptState p_objSS
            , RPointOfService p_objPointOfServiceID)
        {
            this.objRemittance = p_objRemittance;
            this.objSS = p_objSS;
            this.PointOfService = p_objPointOfServiceID;
        }

        #endregion

        #region Не сервисные свойства

        [RNonServiceProperty]
        private RBaseRemittance Remittance
        {
            get
            {
                return this.objRemittance;
            }
        }

        [RNonServiceProperty]
        private IScriptState ScriptState
        {
            get
            {
                return this.objSS;
            }
        }
        #endregion

        #region Входные свойства

        [RServiceProperty("p_nSEID")]
        private decimal RemittanceID
        {
            get
            {
                return this.Remittance.ID;
            }
        }

        [RServiceProperty("p_nEMID")]
        private decimal EmployerID
        {
            get
            {
                return this.ScriptState.EMID;
            }
        }

        [RServiceProperty("p_nOPID")]
        private decimal OperationID
        {
            get
            {
                return this.ScriptState.OPID;
            }
        }

        [RServiceProperty("p_nOBID")]
        private decimal? PointOfServiceID
        {
            get
            {
                // A missing point of service gives a null p_nOBID instead of a null-reference
                // failure.
                if (this.PointOfService == null)
                {
                    return null;
                }
                return this.PointOfService.ID;
            }
        }

        [RNonServiceProperty]
        public RPointOfService PointOfService
        {
            get { return this.objPointOfService; }
            private set { this.objPointOfService = value; }
        }
        #endregion

        #region Выходные свойства
        /// <summary>
        /// Вознаграждение агента
        /// </summary>
        [RServiceProperty("p_nFeeAgent", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Double)]
        private decimal FeeAgentAmount
        {
            get
            {
                return this.nFeeAgentAmount;
            }
            set
            {
                // Clearing the cached RSum makes FeeAgent rebuild it from the new amount on its
                // next read.
                this.nFeeAgentAmount = value;
                this.objFeeAgent = null;
            }
        }

        /// <summary>
        /// Вознаграждение выплачивающей стороны
        /// </summary>
        [RServiceProperty("p_nFeeRecipient", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Double)]
        private decimal nFeeRecipient
        {
            get
            {
                return this.nFeeRecipientAmount;
            }
            set
            {
                // Clears only the recipient cache; the agent sum keeps its cached value.
                this.nFeeRecipientAmount = value;
                this.objFeeRecipient = null;
            }
        }

        /// <summary>
        /// Валюта вознаграждений
        /// </summary>
        [RServiceProperty("p_nFeeCURC", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Double)]
        private decimal FeeCURC
        {
            get { return this.nFeeCURC; }
            set
            {
                // Only objFeeAgent is cleared here; objFeeRecipient is cleared only by the
                // recipient amount setter.
                this.nFeeCURC = value;
                this.objFeeAgent = null;
            }
        }

        /// <summary>
        /// Вознаграждение агента
        /// </summary>
        [RNonServiceProperty]
        public RSum FeeAgent
        {
            get
            {
                // No sum is built while the currency is 0 or negative, so FeeAgent returns null
                // until a positive currency arrives. For example, amount 1500 with currency 5
                // yields an RSum of 1500 minimal units in whatever RCurrency.GetCurrency(5)
                // returns.
                if (this.objFeeAgent == null && this.FeeCURC > 0)
                {
                    this.objFeeAgent = new RSum();
                    this.objFeeAgent.AmountInMinimalUnit = this.nFeeAgentAmount;
                    this.objFeeAgent.Currency = RCurrency.GetCurrency(this.nFeeCURC);
                }
                return this.objFeeAgent;
            }
        }

        /// <summary>
        /// Вознаграждение выплачивающего банка
        /// </summary>
        [RNonServiceProperty]
        public RSum FeeRecipient
        {
            get
            {
                // Same rule as FeeAgent: null while FeeCURC is not positive, otherwise built once
                // from nFeeRecipientAmount and the shared fee currency.
                if (this.objFeeRecipient == null && this.FeeCURC > 0)
                {
                    this.objFeeRecipient = new RSum();
                    this.objFeeRecipient.AmountInMinimalUnit = this.nFeeRecipientAmount;
                    this.objFeeRecipient.Currency = RCurrency.GetCurrency(this.nFeeCURC);
                }
                return this.objFeeRecipient;
            }
        }

        /// <summary>
        /// Сумма выдачи (пересчет при сроспе комиссии на получателя)
        /// </summary>
        [RServiceProperty("p_nPaidInAmount", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Double)]
        private decimal PaidInMinAmount
        {
            get
            {
                return this.nPaidInMinAmount;
            }
            set
            {
                this.nPaidInMinAmount = value;
                this.objPaidInSum = null;
            }
        }

        /// <summary>
        /// Валюта выдачи (пересчет при сроспе комиссии на получателя)
        /// </summary>
        [RServiceProperty("p_nPaidInCURC", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Double)]
        private decimal PaidInCURC
        {
            get
            {
                return this.nPaidInCURC;
            }
            set
            {
                this.nPaidInCURC = value;
                this.objPaidInSum = null;
            }
        }

        /// <summary>
        /// Сумма выдачи (пересчет при сроспе комиссии на получателя)
        /// </summary>
        [RNonServiceProperty]
        public RSum PaidInSum
        {
            get
            {
                // Built only when PaidInCURC is positive. The PaidInMinAmount and PaidInCURC
                // setters both drop the cache, so a change to either one rebuilds the sum on the
                // next read.
                if (this.objPaidInSum == null && this.PaidInCURC > 0)
                {
                    this.objPaidInSum = new RSum();
                    this.objPaidInSum.AmountInMinimalUnit = this.nPaidInMinAmount;
                    this.objPaidInSum.Currency = RCurrency.GetCurrency(this.PaidInCURC);
                }
                return this.objPaidInSum;
            }
        }

        /// <summary>
        /// Size fixes the output text length: 100 characters for the error and 4000 for its
        /// parameters.
        /// </summary>
        [RServiceProperty("p_sError", Direction = ParameterDirection.Output, OutDbType = DbParameterType.CharWithNLS, Size = 100)]
        public string Error
        {
            get { return this.sError; }
            private set { this.sError = value; }
        }

        [RServiceProperty("p_sErrorParam", Direction = ParameterDirection.Output, OutDbType = DbParameterType.CharWithNLS, Size = 4000)]
        public string ErrorParams
        {
            get { return this.sErrorParams; }
            private set { this.sErrorParams = value; }
        }

        #endregion
    }
}
