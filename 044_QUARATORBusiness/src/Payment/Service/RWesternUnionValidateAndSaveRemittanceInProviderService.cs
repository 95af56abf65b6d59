/*
 * Declares the parameters for validating and saving an online remittance. The remittance ID and
 * the operation ID from the script state go in. A CNR string, the payer fee amount and currency,
 * and an error code with its parameters come back as outputs. FeePayer combines the two fee
 * outputs into an RSum on demand and caches it; writing either fee value clears the cache. The
 * constructor's remittance and script state must be non-null, because the input getters
 * dereference them when read.
 */
using System;

using QUARATOR.Common;

using QUARATOR.Core.OperationEngine;

using QUARATOR.Business.Money;

namespace QUARATOR.Business.Payment.Service
{
    [RServiceNameAttribute("WU_ONLINE.Send_GetValidateAndSave", AutoAddErrorParam = false)]
    internal class RWesternUnionValidateAndSaveRemittanceInProviderService : RRegisterDualCurrencyRemittanceInProviderService
    {
        #region fields

        private RBaseRemittance objRemittance;
        private IScriptState objSS;
        private string sCNR;
        private decimal nFeeCURC;
        private decimal nFeePayerAmount;
        private RSum objFeePayer;
        private string sError;
        private string sErrorParams;

        #endregion

        #region constructors

        public RWesternUnionValidateAndSaveRemittanceInProviderService(RBaseOnlineRemittance p_objRemittance, IScriptState p_objSS)
        {
            this.objRemittance = p_objRemittance;
            this.objSS = p_objSS;
        }

        #endregion

        #region private properties

        [RNonServiceProperty]
        private RBaseRemittance Remittance
        {
            get { return this.objRemittance; }
        }

        [RNonServiceProperty]
        private IScriptState ScriptState
        {
            get { return this.objSS; }
        }

        #endregion

        #region public properties

        [RServiceProperty("p_nSEID")]
        private decimal RemittanceID
        {
            get { return this.Remittance.ID; }
        }

        [RServiceProperty("p_nOPID")]
        private decimal OperationID
        {
            get { return this.ScriptState.OPID; }
        }

        /// <summary>
        /// Output limited to 128 characters and read-only from outside the class.
        /// </summary>
        [RServiceProperty("p_sCNR", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Char, Size = 128)]
        public string CNR
        {
            get { return this.sCNR; }
            private set { this.sCNR = value; }
        }

        [RServiceProperty("p_nFeeCURC", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        private decimal FeeCURC
        {
            get { return this.nFeeCURC; }
            // Writing the currency drops the cached FeePayer, so the next read rebuilds it with
            // the new currency.
            set 
            { 
                this.nFeeCURC = value;
                this.objFeePayer = null;
            }
        }

        [RServiceProperty("p_nFeePayer", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Number)]
        private decimal FeePayerAmount
        {
            get { return this.nFeePayerAmount; }
            // Writing the amount also drops the cache, so FeePayer never pairs a stale amount with
            // a new currency or the reverse.
            set
            {
                this.nFeePayerAmount = value;
                this.objFeePayer = null;
            }
        }

        [RNonServiceProperty]
        public RSum FeePayer
        {
            get
            {
                // Builds the sum only when the fee currency is positive. For example, FeeCURC 0
                // yields null. FeeCURC 5 with an amount of 1500 gives an RSum of 1500 minimal
                // units in the currency looked up for 5, reused until either fee field is set
                // again.
                if (this.objFeePayer == null && this.FeeCURC > 0)
                {
                    this.objFeePayer = new RSum();
                    this.objFeePayer.AmountInMinimalUnit = this.nFeePayerAmount;
                    this.objFeePayer.Currency = RCurrency.GetCurrency(this.nFeeCURC);
                }
                return this.objFeePayer;
            }
        }

        [RServiceProperty("p_sError", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Char, Size = 100)]
        public string Error
        {
            get { return this.sError; }
            private set { this.sError = value; }
        }

        /// <summary>
        /// The same 4000-character error detail output that accompanies the code in Error.
        /// </summary>
        [RServiceProperty("p_sErrorParam", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Char, Size = 4000)]
        public string ErrorParams
        {
            get { return this.sErrorParams; }
            private set { this.sErrorParams = value; }
        }

        #endregion
    }
}
