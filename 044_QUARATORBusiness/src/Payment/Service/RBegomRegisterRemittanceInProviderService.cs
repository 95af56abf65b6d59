/*
 * Describes one call of the BEGOM_ONLINE.RemittanceAdd service for a remittance. The remittance,
 * operation and employer IDs, the act-at-once value and the new-request flag are marked as inputs.
 * CNR, EXID, an agent fee, a payer fee, one shared fee currency and the error text are marked as
 * outputs. FeeAgent and FeePayer turn the raw fee outputs into RSum objects on first read and
 * cache them. Each fee setter drops the cached sums it affects, so a sum read after a new amount
 * or currency is rebuilt from the current values.
 */
using QUARATOR.Common;
using QUARATOR.Business.Payment.Remittances;
using QUARATOR.Core.OperationEngine;
using QUARATOR.Business.Money;

namespace QUARATOR.Business.Payment.Service
{
    /// <summary>
    /// Error parameters are not added automatically here; p_sError and p_sErrorParam are declared
    /// as properties at the end of the class instead.
    /// </summary>
    [RServiceName("BEGOM_ONLINE.RemittanceAdd", AutoAddErrorParam = false)]
    internal class RBegomRegisterRemittanceInProviderService : RRegisterDualCurrencyRemittanceInProviderService
    {
        private RBaseRemittance objRemittance;
        private IScriptState objSS;
        private decimal? nActAtOnce;
        private bool bSendNewRequest;
        private string sCNR = null;
        private string sEXID = null;
        private decimal nFeeAgentAmount = 0;
        private decimal nFeeCURC = 0;
        private decimal nFeePayerAmount = 0;
        /// <summary>
        /// Cached fee sums built from the raw fields; null means either not built yet or no fee
        /// currency above zero has been set.
        /// </summary>
        private RSum objFeeAgent = null;
        private RSum objFeePayer = null;
        private string sError;
        private string sErrorParams;

        /// <summary>
        /// The online remittance is kept only as an RBaseRemittance, and RemittanceID reads its ID
        /// again on every access.
        /// </summary>
        public RBegomRegisterRemittanceInProviderService(RBaseOnlineRemittance p_objRemittance, IScriptState p_objSS, decimal? p_nActAtOnce, bool p_bSendNewRequest)
        {
            this.objRemittance = p_objRemittance;
            this.objSS = p_objSS;
            this.ActAtOnce = p_nActAtOnce;
            this.SendNewRequest = p_bSendNewRequest;
        }

		#region "Остальные свойства"
		[RNonServicePropertyAttribute()]
        private RBaseRemittance Remittance
        {
            get { return this.objRemittance; }
        }
		[RNonServicePropertyAttribute()]
        private IScriptState ScriptState
        {
            get { return this.objSS; }
        }
        [RServicePropertyAttribute("p_nSEID")]
        private decimal RemittanceID
        {
            get { return ((RObjectReference)this.Remittance).ID; }
        }
        [RServicePropertyAttribute("p_nOPID")]
        private decimal OperationID
        {
            get { return this.ScriptState.OPID; }
        }
        [RServicePropertyAttribute("p_nEMID")]
        private decimal EmployerID
        {
            get { return this.ScriptState.EMID; }
        }

        [RServicePropertyAttribute("p_nActAtOnce")]
        public decimal? ActAtOnce
        {
            get { return this.nActAtOnce; }
            private set { this.nActAtOnce = value; }
        }

        [RServicePropertyAttribute("p_nSendNewRequest")]
        public bool SendNewRequest
        {
            get { return this.bSendNewRequest; }
            // Unlike ActAtOnce, this input has a public setter, so the flag can still be changed
            // after construction.
            set { this.bSendNewRequest = value; }
        }

        [RServicePropertyAttribute("p_sCNR", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 128)]
        public string CNR
        {
            get { return this.sCNR; }
            private set { this.sCNR = value; }
        }

        [RServicePropertyAttribute("p_sEXID", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 128)]
        public string EXID
        {
            get { return this.sEXID; }
            private set { this.sEXID = value; }
        }

        [RServicePropertyAttribute("p_nFeeAgent", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Money)]
        private decimal FeeAgentAmount
        {
            get { return this.nFeeAgentAmount; }
            // Setting the amount drops only the agent sum, so FeeAgent builds a new one with this
            // amount on its next read.
            set { this.nFeeAgentAmount = value; this.objFeeAgent = null; }
        }

        [RServicePropertyAttribute("p_nFeeCURC", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Money)]
        private decimal FeeCURC
        {
            get { return this.nFeeCURC; }
            // Both fees share this currency, so both cached sums are dropped.
            set { this.nFeeCURC = value; this.objFeeAgent = null; this.objFeePayer = null; }
        }

        [RServicePropertyAttribute("p_nFeePayer", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Money)]
        private decimal FeePayerAmount
        {
            get { return this.nFeePayerAmount; }
            set { this.nFeePayerAmount = value; this.objFeePayer = null; }
        }

        [RNonServicePropertyAttribute()]
        public RSum FeeAgent
        {
            // Builds the sum only when nothing is cached and the fee currency is above zero; with
            // the default currency value 0 it returns null. For example, an agent amount of 250
            // with currency value c gives an RSum of 250 minimal units in the currency
            // RCurrency.GetCurrency(c) returns. The same object is returned on later reads until a
            // fee setter clears it.
            get
            {
                if(this.objFeeAgent == null && this.FeeCURC > 0)
                {
                    this.objFeeAgent = new RSum();
                    this.objFeeAgent.AmountInMinimalUnit = this.nFeeAgentAmount;
                    this.objFeeAgent.Currency = RCurrency.GetCurrency(this.nFeeCURC);
                }
                return this.objFeeAgent;
            }
        }

        [RNonServicePropertyAttribute()]
        public RSum FeePayer
        {
            // Same rule as FeeAgent, but built from the payer amount; both sums use nFeeCURC.
            get
            {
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
        /// Error text is limited to 100 characters and its parameters to 4000.
        /// </summary>
        [RServicePropertyAttribute("p_sError", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 100)]
        public string Error
        {
            get { return this.sError; }
            private set { this.sError = value; }
        }
        [RServicePropertyAttribute("p_sErrorParam", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 4000)]
        public string ErrorParams
        {
            get { return this.sErrorParams; }
            private set { this.sErrorParams = value; }
        }

        #endregion


    }
}
