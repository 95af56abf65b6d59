/*
 * Describes a UNISTREAM_ONLINE.PrepareTransfer call that registers a remittance with the provider,
 * sending only the remittance id and the operation id. It inherits the two dual-currency output
 * amounts from its base. It adds outputs for the provider's CNR and external id, the agent and
 * payer fees with their shared currency, and error text. The fee amounts arrive as plain decimals.
 * FeeAgent and FeePayer turn them into RSum objects on first read and keep them until a related
 * setter clears the cache.
 */
using System;
using QUARATOR.Common;
using System.Data;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Payment.Service
{
    /// <summary>
    /// Сервис приема денежного перевода
    /// </summary>
    [RServiceNameAttribute("UNISTREAM_ONLINE.PrepareTransfer", AutoAddErrorParam = false)]
    internal class RUnistreamRegisterRemittanceInProviderService : RRegisterDualCurrencyRemittanceInProviderService
    {
        #region Поля
        /// <summary>
        /// Only ID is read from the remittance, and it is sent as p_nSEID.
        /// </summary>
        private RBaseRemittance objRemittance;
        private IScriptState objSS;
        private string sCNR;
        private string sEXID;
        /// <summary>
        /// Raw fee values; nFeeCURC is the single currency used for both fees.
        /// </summary>
        private decimal nFeeAgentAmount;
        private decimal nFeeCURC;
        private decimal nFeePayerAmount;
        private RSum objFeeAgent;
        private RSum objFeePayer;

        private string sError;
        private string sErrorParams;
        #endregion
        #region Конструктор

        /// <summary>
        /// The remittance and script state are read only when RemittanceID and OperationID are
        /// accessed, so neither may be null by then.
        /// </summary>
        public RUnistreamRegisterRemittanceInProviderService(RBaseOnlineRemittance p_objRemittance, IScriptState p_objSS)
        {
            this.objRemittance = p_objRemittance;
            this.objSS = p_objSS;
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

        [RServiceProperty("p_nOPID")]
        private decimal OperationID
        {
            get
            {
                return this.ScriptState.OPID;
            }
        }
        #endregion

        #region Выходные свойства

        /// <summary>
        /// КНП перевода, выданный провайдером
        /// </summary>
        [RServiceProperty("p_sCNR", Direction = ParameterDirection.Output, OutDbType = DbParameterType.CharWithNLS, Size = 128)]
        public string CNR
        {
            get
            {
                return this.sCNR;
            }
            private set
            {
                this.sCNR = value;
            }
        }

        [RServiceProperty("p_sEXID", Direction = ParameterDirection.Output, OutDbType = DbParameterType.CharWithNLS, Size = 128)]
        public string EXID
        {
            get
            {
                return this.sEXID;
            }
            private set
            {
                this.sEXID = value;
            }
        }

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
                // Dropping objFeeAgent forces FeeAgent to rebuild from the new amount.
                this.nFeeAgentAmount = value;
                this.objFeeAgent = null;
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
                // Both cached sums depend on this currency, so both are cleared.
                this.nFeeCURC = value;
                this.objFeeAgent = null;
                this.objFeePayer = null;
            }
        }

        /// <summary>
        /// Вознаграждение плательщика
        /// </summary>
        [RServiceProperty("p_nFeePayer", Direction = ParameterDirection.Output, OutDbType = DbParameterType.Double)]
        private decimal FeePayerAmount
        {
            get { return this.nFeePayerAmount; }
            set
            {
                // Clears only the payer cache; the payer amount has no effect on the agent sum.
                this.nFeePayerAmount = value;
                this.objFeePayer = null;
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
                // For example, FeeAgentAmount 250 with FeeCURC 3 gives an RSum of 250 minimal
                // units in RCurrency.GetCurrency(3). With FeeCURC 0 the property returns null.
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
        /// Вознаграждение плательщика
        /// </summary>
        [RNonServiceProperty]
        public RSum FeePayer
        {
            get
            {
                // Same rule as FeeAgent, using nFeePayerAmount with the shared fee currency.
                if (this.objFeePayer == null && this.FeeCURC > 0)
                {
                    this.objFeePayer = new RSum();
                    this.objFeePayer.AmountInMinimalUnit = this.nFeePayerAmount;
                    this.objFeePayer.Currency = RCurrency.GetCurrency(this.nFeeCURC);
                }
                return this.objFeePayer;
            }
        }


        /// <summary>
        /// The error code and its parameters, up to 100 and 4000 characters, declared here because
        /// the attribute sets AutoAddErrorParam to false.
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
