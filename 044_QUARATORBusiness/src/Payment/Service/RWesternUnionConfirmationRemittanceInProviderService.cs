/*
 * Declares the parameters for requesting confirmation of an online remittance: the remittance ID
 * and the current user's ID go in, and an error code and its parameters come back as outputs. The
 * remittance and script state given to the constructor are held privately and read by the ID
 * getters at call time. Both must therefore be non-null, and the script state must carry a user.
 */
using System;

using QUARATOR.Common;

using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Business.Payment.Service
{
    [RServiceNameAttribute("WU_ONLINE.Send_GetConfirmation", AutoAddErrorParam = false)]
    internal class RWesternUnionConfirmationRemittanceInProviderService : RRegisterDualCurrencyRemittanceInProviderService
    {
        #region fields

        private RBaseRemittance objRemittance;
        private IScriptState objSS;
        private string sError;
        private string sErrorParams;

        #endregion

        #region constructors

        public RWesternUnionConfirmationRemittanceInProviderService(RBaseOnlineRemittance p_objRemittance, IScriptState p_objSS)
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

        [RServiceProperty("p_nEMID")]
        private decimal UserID
        {
            get { return this.ScriptState.User.ID; }
        }

        /// <summary>
        /// Output limited to 100 characters. It has no public setter, so callers only read it after
        /// the call.
        /// </summary>
        [RServiceProperty("p_sError", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.Char, Size = 100)]
        public string Error
        {
            get { return this.sError; }
            private set { this.sError = value; }
        }

        /// <summary>
        /// Error details come back in a larger 4000-character output alongside the code in Error.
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
