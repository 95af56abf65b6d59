/*
 * Describes one call of NORMENO_ONLINE.PayAct for a remittance. The remittance and operation IDs,
 * the unknown-status flag and an error list go in. Session, transaction, authorization code, extra
 * data and the error text are marked as outputs. Every value is fixed at construction, and the
 * outputs and the flag have private setters, so callers can only read them. It sends the same IDs
 * and returns the same outputs as the PayCheck service class, adding only the flag and the error
 * list.
 */
using QUARATOR.Common;
using QUARATOR.Business.Payment.Remittances;
using QUARATOR.Core.OperationEngine;

namespace QUARATOR.Business.Payment.Service
{
    /// <summary>
    /// Carries out the payment through NORMENO_ONLINE.PayAct. The unknown-status flag goes in and
    /// may be changed by the procedure on return.
    /// </summary>
    [RServiceName("NORMENO_ONLINE.PayAct", AutoAddErrorParam = false)]
    internal class RNormeNoActRemittanceInProviderService : RExecServiceAdapter
    {
        private RBaseRemittance objRemittance;
        private IScriptState objSS;
        /// <summary>
        /// Set to 0 or 1 by the constructor; it is a decimal because the parameter it maps to is
        /// typed Money.
        /// </summary>
        private decimal bUnknownStatusFlag;
        private string sUnknownStateErrorList;

        private string sSESSION = null;
        private string sTRANSID = null;
        private string sAUTHCODE = null;
        private string sADDI = null;
        private string sError;
        private string sErrorParams;

        /// <summary>
        /// The error list string is stored as given, null included.
        /// </summary>
        public RNormeNoActRemittanceInProviderService(RBaseOnlineRemittance p_objRemittance, IScriptState p_objSS, bool p_bIsUnknownStatusFlag, string p_sUnknownErrorList)
        {
            this.objRemittance = p_objRemittance;
            this.objSS = p_objSS;
            // true becomes 1 and false becomes 0, so code reading the flag later has to compare
            // numbers rather than test a bool.
            this.UnknownStatusFlag = p_bIsUnknownStatusFlag ? 1 : 0;
            this.UnknownStateErrorList = p_sUnknownErrorList;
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

        /// <summary>
        /// Sent and read back through the same parameter; this class never maps the value back to a
        /// bool.
        /// </summary>
        [RServicePropertyAttribute("p_nUnknownStatusFlag", Direction = System.Data.ParameterDirection.InputOutput, OutDbType = DbParameterType.Money)]
        public decimal UnknownStatusFlag
        {
            get { return this.bUnknownStatusFlag; }
            private set { this.bUnknownStatusFlag = value;}
        }

        [RServicePropertyAttribute("p_sUnknownStateErrorList")]
        public string UnknownStateErrorList
        {
            get { return this.sUnknownStateErrorList; }
            private set { this.sUnknownStateErrorList = value; }
        }

        /// <summary>
        /// Output strings start as null, with size limits of 128 characters for session and
        /// transaction, 100 for the authorization code and 200 for extra data.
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
