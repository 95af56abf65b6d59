/*
 * Describes one call of NORMENO_ONLINE.PayCheck for a remittance. Both inputs come from the
 * objects given to the constructor and are read from them on each access. The remittance ID is
 * taken through an RObjectReference cast, and the operation ID comes from the script state. Every
 * output property has a private setter and starts as null, so a value appears only once something
 * fills it after the call.
 */
using QUARATOR.Common;
using QUARATOR.Business.Payment.Remittances;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Business.Payment.Service
{
    /// <summary>
    /// Checks a payment through NORMENO_ONLINE.PayCheck. Only the remittance and operation IDs go
    /// in, and session, transaction, authorization and extra data come back with the error outputs.
    /// </summary>
    [RServiceName("NORMENO_ONLINE.PayCheck", AutoAddErrorParam = false)]
    internal class RNormeNoRegisterRemittanceInProviderService : RExecServiceAdapter
    {
        private RBaseRemittance objRemittance;
        private IScriptState objSS;

        private string sSESSION = null;
        private string sTRANSID = null;
        private string sAUTHCODE = null;
        private string sADDI = null;
        private string sError;
        private string sErrorParams;

        /// <summary>
        /// No flag or error list is taken, unlike the PayAct service; the remittance and script
        /// state are only stored.
        /// </summary>
        public RNormeNoRegisterRemittanceInProviderService(RBaseOnlineRemittance p_objRemittance, IScriptState p_objSS)
        {
            this.objRemittance = p_objRemittance;
            this.objSS = p_objSS;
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
            // Read on each access, so the ID reflects the remittance object at that moment.
            get { return ((RObjectReference)this.Remittance).ID; }
        }
        [RServicePropertyAttribute("p_nOPID")]
        private decimal OperationID
        {
            // OPID comes from the script state, not from the remittance.
            get { return this.ScriptState.OPID; }
        }

        /// <summary>
        /// Size limits on the outputs: 128 characters for session and transaction, 100 for the
        /// authorization code, 200 for extra data.
        /// </summary>
        [RServicePropertyAttribute("p_sSESSION", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 128)]
        public string SESSION
        {
            get { return this.sSESSION; }
            private set { this.sSESSION = value; }
        }

        [RServicePropertyAttribute("p_sTRANSID", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 128)]
        public string TRANSID
        {
            get { return this.sTRANSID; }
            private set { this.sTRANSID = value; }
        }

        [RServicePropertyAttribute("p_sAUTHCODE", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 100)]
        public string AUTHCODE
        {
            get { return this.sAUTHCODE; }
            private set { this.sAUTHCODE = value; }
        }

        [RServicePropertyAttribute("p_sADDI", Direction = System.Data.ParameterDirection.Output, OutDbType = DbParameterType.VarChar, Size = 200)]
        public string ADDI
        {
            get { return this.sADDI; }
            private set { this.sADDI = value; }
        }

        /// <summary>
        /// Error text and its parameters are limited to 100 and 4000 characters.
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
